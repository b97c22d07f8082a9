/*
 * Snaps the background to a grid of tiles each frame so it stays under the player; the cell size
 * comes from the absolute position of the second child, read in Start.
 */
using UnityEngine;

public class BG : MonoBehaviour
{
	[SerializeField]
	private GameObject Player;
	private Vector2 moveunit = Vector2.zero;
	int nbgXidx, nbgYidx, nPrevbgXidx = -1, nPrevbgYidx = -1;

	void Start ()
	{
		Player = AppData.FindPlayer();
		moveunit.x = Mathf.Abs(transform.GetChild(1).position.x);
		moveunit.y = Mathf.Abs(transform.GetChild(1).position.y);
	}

	public void CheckPlayer()
	{
		if (Player == null)
		{
			Player = AppData.FindPlayer();
		}
	}

	void Update ()
	{
		// 먼저 플레이어 유.무 파악
		if (Player == null)
		{
			return;
		}
		
		// The int cast truncates toward zero. With a cell of 10, a player at x = 23 gives index 2
		// and a background at 20, while x = -7 gives index 0.
		nbgXidx = (int)(Player.transform.position.x / moveunit.x);
		nbgYidx = (int)(Player.transform.position.y / moveunit.y);


		Vector2 bgpos = new Vector3(nbgXidx * moveunit.x, nbgYidx * moveunit.y, 0.0f);
		transform.position = bgpos;
		nPrevbgXidx = nbgXidx;
		nPrevbgYidx = nbgYidx;

		Vector2 dir = Player.GetComponent<PlayerCtrl>().info.vDir;
		bool[] actives = new bool[9]{ true, false, false, false, false, false, false, false, false };

		actives[1] = dir.x < 0 && dir.y > 0; //LU
		actives[2] = dir.y > 0;//up
		actives[3] = dir.x > 0 && dir.y > 0; //RU
		actives[4] = dir.x < 0; //left
		actives[5] = dir.x > 0; //right
		actives[6] = dir.x < 0 && dir.y < 0; //LD
		actives[7] = dir.y < 0; //down
		actives[8] = dir.x > 0 && dir.y < 0; //RD
	}
}
