// Replacement for the open-source Navigation4Tilemap component (with the game's own path-follow additions): working, headless — there is no tilemap, so the path is the straight line to the goal.
using UnityEngine;

namespace Navigation4Tilemap
{
	// SetDest sets the goal (the straight path is found at once); Walking starts moving `player` there at smoothMoveSpeed
	// units per second, frame by frame in Update; isDone turns true on arrival.
	public class Navigation4Tilemap : MonoBehaviour
	{
		public Transform player;
		public float smoothMoveSpeed = 5f;
		public bool isDone;

		private Vector2 vDest;
		private bool bHasDest;
		private bool bFinding;
		private bool bWalking;

		public void initNavigationMap()
		{
			bFinding = false;
			bWalking = false;
			bHasDest = false;
			isDone = false;
		}

		public void SetDest(Vector2 _dest)
		{
			vDest = _dest;
			bHasDest = true;
			isDone = false;
			// No tiles to search around: the path is the straight line, found at once.
			bFinding = false;
		}

		public bool IsFindFinished()
		{
			return !bFinding;
		}

		public void StopFinding()
		{
			bFinding = false;
		}

		public void Walking()
		{
			if (!bHasDest) { return; }
			bWalking = true;
		}

		public void StopWalk()
		{
			bWalking = false;
		}

		void Update()
		{
			if (!bWalking || player == null) { return; }

			Vector3 vPos = player.position;
			float fDx = vDest.x - vPos.x;
			float fDy = vDest.y - vPos.y;
			float fDist = Mathf.Sqrt(fDx * fDx + fDy * fDy);
			float fStep = smoothMoveSpeed * Time.deltaTime;

			if (fDist <= fStep)
			{
				player.position = new Vector3(vDest.x, vDest.y, vPos.z);
				bWalking = false;
				isDone = true;
			}
			else
			{
				player.position = new Vector3(vPos.x + fDx / fDist * fStep, vPos.y + fDy / fDist * fStep, vPos.z);
			}
		}
	}
}
