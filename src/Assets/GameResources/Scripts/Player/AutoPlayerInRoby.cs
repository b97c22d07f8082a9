/*
 * Drives the lobby player automatically. Init adds a RobyDetect child if there is none, gives this
 * transform to the Navigation4Tilemap on "MemoryMap", and starts the auto-fire loop and the AI
 * loop. MoveToTarget points vDir at Target every frame and opens the lobby box area when box 0 is
 * within 6 units. Meanwhile MoveOnPath walks the map through the children of Ends in order.
 */
using UnityEngine;
using System.Collections;
using Navigation4Tilemap;

public class AutoPlayerInRoby : MonoBehaviour
{
	public GameObject Target;
	PlayerCtrl playerctrl;
	GameObject roby;
	public int tarIdx;
	/// <summary>
	/// Kept so AI() can stop an earlier MoveToTarget before starting a new one, leaving only one
	/// steering loop.
	/// </summary>
	Coroutine procAI = null;
	Coroutine procPath = null;
	public GameObject TargetBox;
	Navigation4Tilemap.Navigation4Tilemap NavMap;
	/// <summary>
	/// Index of the Ends child being walked to, so GoBox can pick up the route at that waypoint.
	/// </summary>
	int nPathIdx = 0;
	[SerializeField] GameObject Starts;
	[SerializeField] GameObject Ends;
    // Start is called before the first frame update
    void Start()
    {
		Init();
    }

    public void Init()
    {
		playerctrl = GetComponent<PlayerCtrl>();
		roby = GameObject.Find("RobyScene");

		if(transform.Find("RobyDetect") == null)
		{
			GameObject objtmp = Instantiate(Resources.Load<GameObject>("Prefabs/RobyDetect"), gameObject.transform);
			objtmp.name = "RobyDetect";
			objtmp.transform.localPosition = Vector3.zero;
		}

		GameObject memory = GameObject.Find("MemoryMap");
        if(memory != null)
        {
            NavMap = memory.GetComponent<Navigation4Tilemap.Navigation4Tilemap>();
            NavMap.player = gameObject.transform;
        }

		StartCoroutine(AutoFire());
		AI();
	}

	public void AI()
    {
		if(procAI != null)
		{
			StopCoroutine(procAI);
		}
		procAI = StartCoroutine(MoveToTarget());
    }

	IEnumerator CachePathProc()
    {
		Starts = GameObject.Find("Starts");
		Ends = GameObject.Find("Ends");

		yield return null;
    }

	IEnumerator AutoFire()
    {
		// Built once, so a later change to fAttRatio does not change the fire interval.
		WaitForSeconds fireratio = new WaitForSeconds((float)playerctrl.info.fAttRatio);
		while (true)
		{
			// Fires only at a RobyMob with HP left; otherwise it checks again next frame instead
			// of waiting a full interval.
			if(Target && Target.CompareTag("RobyMob") && (float)Target.GetComponent<RobyGoblinWrrCtrl>().info.fHP > 0f)
			{
				if(playerctrl.info.vDir != Vector2.zero && AppData.eMainMode == AppData.MAIN_MODE.Main_Lobby && AppData.eLobbyState < AppData.LOBBY_STATE.Lobby_BattleSelect)
				{
					playerctrl.baseAttack.Fire();
				}

				yield return fireratio;
			}
			else { yield return null; }
		}
    }

    IEnumerator MoveToTarget()
    {
		WaitForSeconds wait = new WaitForSeconds(1f);

		playerctrl = GetComponent<PlayerCtrl>();
		playerctrl.bAuto = true;

		if(procPath != null)
		{
			StopCoroutine(procPath);
		}
		
		//CachePath
		StartCoroutine(CachePathProc());
		//End CachePath

		procPath = StartCoroutine(MoveOnPath(0));

		RobySceneCtrl robyscene = roby.GetComponent<RobySceneCtrl>();
		while (true)
		{
			if(Target)
			{
				playerctrl.info.vDir = (Target.transform.position - transform.position).normalized;
			}
			
			// Only box 0 is looked at, and only while it is active and no box is targeted yet.
			if(TargetBox == null && robyscene.boxs.Get(0) && robyscene.boxs.Get(0).activeSelf)
			{
				TargetBox = robyscene.boxs.Get(0);
			}

			if(TargetBox && Vector2.Distance((Vector2)TargetBox.transform.position, (Vector2)transform.position) < 6f && !AppData.bTutorial && !robyscene.LobbyBoxArea.activeSelf)
			{
				robyscene.OnLobbyBoxArea();
				TargetBox = null;
			}

			yield return null;
		}
    }

	IEnumerator MoveOnPath(int _start)
    {
		int p = _start;

        while (true)
		{
			// Wraps the route: with 3 Ends children, p goes 0, 1, 2, 0, 1, and so on.
			if(p >= Ends.transform.childCount)
            {
				p = 0;
            }

			nPathIdx = p;
			NavMap.SetDest((Vector2)Ends.transform.GetChild(p).position);

			yield return new WaitForSeconds(0.5f);

			NavMap.Walking();

			// Goes on to the next waypoint only after NavMap reports isDone.
			yield return new WaitUntil(() => NavMap.isDone);

			p++;
		}
    }

	IEnumerator GoBox()
    {
		NavMap.SetDest((Vector2)TargetBox.transform.position);

		yield return new WaitForSeconds(0.5f);

		NavMap.Walking();

		yield return new WaitUntil(() => NavMap.isDone);

		if(procPath != null)
		{
			StopCoroutine(procPath);
		}

		// Goes back to the waypoint that was active before the detour, not to 0.
		procPath = StartCoroutine(MoveOnPath(nPathIdx));

    }

}
