/*
 * Builds one stage from three prefabs loaded by stage number: monster wave data, stage objects and
 * static walls. Init fills the six wave slots, gathers the monster prototypes the stage needs,
 * sizes the coin and wall pools, places walls and then stage objects (linking objects to walls by
 * UUID), picks the cinematic and background, and starts the first wave. Each Wave coroutine runs a
 * countdown through ProcSecond, waits out its slot's timer, spawns that slot's monsters one per
 * frame, then chains to the next slot, or to WaveBoss for the final slot on a boss stage.
 * WaveTimer and Tris animate the timer bars and triangle fades, and they share the waves array and
 * its bStart flags with the wave coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StageBuilder : MonoBehaviour
{
	/// <summary>
	/// Data for one wave slot. liPos, liDatas and liTypes are parallel lists indexed per monster,
	/// and fTimer is the delay in seconds before the slot spawns. bStart marks the slot whose timer
	/// bar is running.
	/// </summary>
	[Serializable]
	public class WaveInfo
	{
		public bool bStart;

		public float fTimer;

		public List<Vector2> liPos = new List<Vector2>();

		public List<MonsterBase.InfoFromEditor> liDatas = new List<MonsterBase.InfoFromEditor>();

		public List<string> liTypes = new List<string>();
	}

	/// <summary>
	/// Set by Init. Its block of ten picks the cinematic prefab.
	/// </summary>
	public int nCurrentStageNum;

	/// <summary>
	/// One timer bar per wave slot, indexed like waves.
	/// </summary>
	public Image[] imgTimer;

	public Image[] imgTri;

	/// <summary>
	/// WaveBoss binds entry i to the i-th monster of the final slot.
	/// </summary>
	public GameObject[] BossHP;

	public Sprite[] sprStageBG;

	public SpriteRenderer[] StageBG;

	/// <summary>
	/// Shown together for warrdt seconds before the boss spawns.
	/// </summary>
	public GameObject[] Warrings;

	/// <summary>
	/// Countdown sprites. ProcSecond shows indices 0, 1 and 2 in that order, and ShowSec can show
	/// any index.
	/// </summary>
	public Sprite[] sprWarringSec;

	/// <summary>
	/// Indexed by wave slot and shown after the countdown numbers.
	/// </summary>
	public Sprite[] sprWarringWave;

	/// <summary>
	/// One UI image reused for every countdown frame and wave label.
	/// </summary>
	public GameObject Second;

	public Text txtCurWave;

	public GameObject[] CinematicObjects;

	public BossCinematic CurrentCinematic;

	public GameObject StartFont;

	/// <summary>
	/// Monster prototypes, matched by the concrete MonsterBase type name.
	/// </summary>
	public List<GameObject> liOris = new List<GameObject>();

	/// <summary>
	/// Fixed order matching the pools in Init: 0 wood, 1 stone, 2 iron, 3 invisible, 4 normal, 5
	/// no-ground area.
	/// </summary>
	public List<GameObject> liWallOris = new List<GameObject>();

	/// <summary>
	/// Stage object prototypes, matched by the concrete StageObjBaseCtrl type name.
	/// </summary>
	public List<GameObject> liStageObjOris = new List<GameObject>();

	private GameObject main;

	private GameObject stage_in_obj;

	private GameObject step_in_statics;

	private GameObject stage_in_mob;

	/// <summary>
	/// Six fixed slots. Index 5 is the boss slot when StageData gives it monster data.
	/// </summary>
	public WaveInfo[] waves = new WaveInfo[6]
	{
		new WaveInfo(),
		new WaveInfo(),
		new WaveInfo(),
		new WaveInfo(),
		new WaveInfo(),
		new WaveInfo()
	};

	/// <summary>
	/// Must equal waves.Length, because the code uses it as the index of the last slot.
	/// </summary>
	private int nMaxWaveCount = 6;

	/// <summary>
	/// Count of slots with at least one spawn position. It is the denominator in the wave label.
	/// </summary>
	private int nMaxRealWaveCount;

	private bool bBossStage;

	/// <summary>
	/// Length of the boss warning. WaveBoss first waits fTimer minus warrdt, so the boss still
	/// spawns at fTimer: with fTimer 10, that is 7 s quiet and then 3 s of warning.
	/// </summary>
	private float warrdt = 3f;

	/// <summary>
	/// Prototypes this stage spawns from. Wave and WaveBoss search it by type name.
	/// </summary>
	private List<GameObject> liUsingType = new List<GameObject>();

	/// <summary>
	/// Wall pools. Init sizes each one from the statics prefab, and every allocated wall keeps a
	/// reference to its own pool.
	/// </summary>
	public ObjectPool Woods = new ObjectPool();

	public ObjectPool Stones = new ObjectPool();

	public ObjectPool Irons = new ObjectPool();

	public ObjectPool Invisiables = new ObjectPool();

	public ObjectPool Normals = new ObjectPool();

	public ObjectPool DontAreas = new ObjectPool();

	private List<List<GameObject>> liUsingMonster = new List<List<GameObject>>();

	/// <summary>
	/// Caches the scene root, which Init and the wave coroutines use for coins, monsters, the kill
	/// target and music.
	/// </summary>
	private void Start()
	{
		main = GameObject.Find("MainScene");
		// Moves both warning renderers to the UIs sorting layer, then hides them and the countdown
		// image until a wave needs them.
		Warrings[0].GetComponent<Renderer>().sortingLayerName = "UIs";
		Warrings[1].GetComponent<Renderer>().sortingLayerName = "UIs";
		Warrings[0].SetActive(false);
		Warrings[1].SetActive(false);
		Second.SetActive(false);
	}

	/// <summary>
	/// Loads the three stage prefabs by number. If any of them is missing, nothing else runs: no
	/// walls, objects or waves are created.
	/// </summary>
	public void Init(int _stagenum)
	{
		nCurrentStageNum = _stagenum;
		stage_in_mob = Resources.Load<GameObject>($"Prefabs/instage/StageMonsterData/stage_in_mob_{_stagenum}");
		stage_in_obj = Resources.Load<GameObject>($"Prefabs/instage/StageObjs/stage_in_obj_{_stagenum}");
		step_in_statics = Resources.Load<GameObject>($"Prefabs/instage/StageSteps/step_in_statics_{_stagenum}");
		if (!(stage_in_mob == null) && !(stage_in_obj == null) && !(step_in_statics == null))
		{
			StageData data = stage_in_mob.GetComponent<StageData>();
			// A boss stage is one whose sixth StageData slot exists and has monster data. This
			// requires liWaves to have at least six entries.
			bBossStage = data.liWaves[nMaxWaveCount - 1] != null && data.liWaves[nMaxWaveCount - 1].liDataInWave.Count > 0;
			// The slot takes the StageData lists by reference rather than copying them. Null slots
			// keep their defaults from the waves initializer.
			for (int i = 0; i < data.liWaves.Count; i++)
			{
				StageData.WaveData waveData = data.liWaves[i];
				if (waveData != null)
				{
					waves[i].bStart = false;
					waves[i].liPos = waveData.liPosInWave;
					waves[i].liDatas = waveData.liDataInWave;
					waves[i].liTypes = waveData.liTypes;
					waves[i].fTimer = waveData.fThum;
					// Only slots with positions count as real waves. For example, slots holding 3,
					// 0, 4, 0, 0 and 2 monsters give a count of 3.
					if (waves[i].liPos.Count > 0)
					{
						nMaxRealWaveCount++;
						liUsingMonster.Add(null);
					}
				}
			}
			// With no declared type list, every monster's type name across all slots is scanned,
			// and a prototype is added only when none with that name is already present.
			if (data.liUsingType.Count <= 0)
			{
				for (int j = 0; j < data.liWaves.Count; j++)
				{
					for (int k = 0; data.liWaves[j] != null && k < data.liWaves[j].liDataInWave.Count; k++)
					{
						if (liUsingType.Find((GameObject type) => type.GetComponent<MonsterBase>().GetType().ToString().Equals(data.liWaves[j].liTypes[k])) == null)
						{
							liUsingType.Add(liOris.Find((GameObject ori) => ori.GetComponent<MonsterBase>().GetType().ToString().Equals(data.liWaves[j].liTypes[k])));
						}
					}
				}
			}
			else
			{
				// Otherwise the stage's declared list of type names decides which prototypes are
				// used.
				for (int l = 0; l < data.liUsingType.Count; l++)
				{
					if (liUsingType == null || (liUsingType != null && liUsingType.Count <= 0) || liUsingType.Find((GameObject type) => type.GetComponent<MonsterBase>().GetType().ToString().Equals(data.liUsingType[l])) == null)
					{
						string strType = data.liUsingType[l];
						liUsingType.Add(liOris.Find((GameObject ori) => ori.GetComponent<MonsterBase>().GetType().ToString().Equals(strType)));
					}
				}
			}
			// The coin pool covers the monsters in slots 0 to 4, plus slot 5 only on a boss stage.
			// For example, 10 + 8 + 6 + 0 + 0 and one boss gives 25.
			int count = 0;
			for (int m = 0; m < waves.Length - 1; m++)
			{
				count += waves[m].liPos.Count;
			}
			if (bBossStage)
			{
				count += waves[nMaxWaveCount - 1].liPos.Count;
			}
			// The same count becomes the kill target further down, so coin capacity and the kill
			// goal stay equal.
			main.GetComponent<MainSceneCtrl>().Coins.Init(count, Resources.Load<GameObject>("Prefabs/Coin"), null);
			StaticsData step_in_statics_data = step_in_statics.GetComponent<StaticsData>();
			Woods.Init(step_in_statics_data.nWoods, liWallOris[0], null);
			Stones.Init(step_in_statics_data.nStones, liWallOris[1], null);
			Irons.Init(step_in_statics_data.nIrons, liWallOris[2], null);
			Invisiables.Init(step_in_statics_data.nInvisialbes, liWallOris[3], null);
			Normals.Init(step_in_statics_data.nNormals, liWallOris[4], null);
			DontAreas.Init(step_in_statics_data.nDontAreas, liWallOris[5], null);
			for (int n = 0; n < step_in_statics_data.liWalls.Count; n++)
			{
				StaticsData.WallData wallData = step_in_statics_data.liWalls[n];
				GameObject go = null;
				// The stored controller type name picks the pool. An unknown name leaves go null,
				// and that wall is skipped.
				switch (wallData.strType)
				{
				case "WoodWallCtrl":
					go = Woods.Alloc();
					go.GetComponent<StoneBaseCtrl>().Pool = Woods;
					break;
				case "StoneWallCtrl":
					go = Stones.Alloc();
					go.GetComponent<StoneBaseCtrl>().Pool = Stones;
					break;
				case "IronWallCtrl":
					go = Irons.Alloc();
					go.GetComponent<StoneBaseCtrl>().Pool = Irons;
					break;
				case "InvisiableWallCtrl":
					go = Invisiables.Alloc();
					go.GetComponent<StoneBaseCtrl>().Pool = Invisiables;
					break;
				case "NormalWallCtrl":
					go = Normals.Alloc();
					go.GetComponent<StoneBaseCtrl>().Pool = Normals;
					break;
				case "DontGroundCtrl":
					go = DontAreas.Alloc();
					go.GetComponent<StoneBaseCtrl>().Pool = DontAreas;
					break;
				}
				if (go)
				{
					// The UUID is stored so the stage-object pass below can find this wall.
					go.GetComponent<StoneBaseCtrl>().strUUID = wallData.strUUID;
					go.GetComponent<StoneBaseCtrl>().nSpr = wallData.nSpr;
					go.transform.position = wallData.vPos;
					go.transform.localScale = wallData.vScale;
				}
			}
			// The first pass collects the prototypes matching each object's type name. The second
			// pass instantiates from that list.
			StageObjsData stage_in_obj_data = stage_in_obj.GetComponent<StageObjsData>();
			List<GameObject> liUsingStageObjs = new List<GameObject>();
			for (int i = 0; i < stage_in_obj_data.liObjs.Count; i++)
			{
				StageObjsData.StageObjData obj_data = stage_in_obj_data.liObjs[i];
				bool bNewType = true;
				if (liUsingStageObjs != null && liUsingStageObjs.Count > 1)
				{
					bNewType = liUsingStageObjs.Find((GameObject obj) => obj.GetComponent<StageObjBaseCtrl>().GetType().ToString().Equals(obj_data.strType)) == null;
				}
				if (bNewType)
				{
					liUsingStageObjs.Add(liStageObjOris.Find((GameObject ori) => ori.GetComponent<StageObjBaseCtrl>().GetType().ToString().Equals(obj_data.strType)));
				}
			}
			for (int i = 0; i < stage_in_obj_data.liObjs.Count; i++)
			{
				StageObjsData.StageObjData obj_data = stage_in_obj_data.liObjs[i];
				// Each object is cloned from its matching prototype, rotated about Z by fDeg
				// degrees and moved to its saved position.
				GameObject obj = UnityEngine.Object.Instantiate(liUsingStageObjs.Find((GameObject so) => so.GetComponent<StageObjBaseCtrl>().GetType().ToString().Equals(obj_data.strType)));
				obj.GetComponent<StageObjBaseCtrl>().strUUID = stage_in_obj_data.liObjs[i].strUUID;
				obj.transform.rotation = Quaternion.Euler(0f, 0f, obj_data.fDeg);
				obj.transform.position = obj_data.vPos;
				// strConnectedType picks the pool to search. The pool is scanned by index for the
				// first wall with a matching UUID; if none matches, ConnectObj stays unset.
				switch (obj_data.strConnectedType)
				{
				case "WoodWallCtrl":
				{
					for (int j = 0; j < Woods.Count; j++)
					{
						if (Woods.Get(j).GetComponent<StoneBaseCtrl>().strUUID.Equals(obj_data.strConnectedUUID))
						{
							obj.GetComponent<StageObjBaseCtrl>().ConnectObj = Woods.Get(j);
							break;
						}
					}
					break;
				}
				case "StoneWallCtrl":
				{
					for (int j = 0; j < Stones.Count; j++)
					{
						if (Stones.Get(j).GetComponent<StoneBaseCtrl>().strUUID.Equals(obj_data.strConnectedUUID))
						{
							obj.GetComponent<StageObjBaseCtrl>().ConnectObj = Stones.Get(j);
							break;
						}
					}
					break;
				}
				case "IronWallCtrl":
				{
					for (int j = 0; j < Irons.Count; j++)
					{
						if (Irons.Get(j).GetComponent<StoneBaseCtrl>().strUUID.Equals(obj_data.strConnectedUUID))
						{
							obj.GetComponent<StageObjBaseCtrl>().ConnectObj = Irons.Get(j);
							break;
						}
					}
					break;
				}
				case "InvisiableWallCtrl":
				{
					for (int j = 0; j < Invisiables.Count; j++)
					{
						if (Invisiables.Get(j).GetComponent<StoneBaseCtrl>().strUUID.Equals(obj_data.strConnectedUUID))
						{
							obj.GetComponent<StageObjBaseCtrl>().ConnectObj = Invisiables.Get(j);
							break;
						}
					}
					break;
				}
				case "NormalWallCtrl":
				{
					for (int j = 0; j < Normals.Count; j++)
					{
						if (Normals.Get(j).GetComponent<StoneBaseCtrl>().strUUID.Equals(obj_data.strConnectedUUID))
						{
							obj.GetComponent<StageObjBaseCtrl>().ConnectObj = Normals.Get(j);
							break;
						}
					}
					break;
				}
				case "DontGroundCtrl":
				{
					for (int j = 0; j < DontAreas.Count; j++)
					{
						if (DontAreas.Get(j).GetComponent<StoneBaseCtrl>().strUUID.Equals(obj_data.strConnectedUUID))
						{
							obj.GetComponent<StageObjBaseCtrl>().ConnectObj = DontAreas.Get(j);
							break;
						}
					}
					break;
				}
				}
			}
			main.GetComponent<MainSceneCtrl>().nWantKillCount = count;
			GameObject objCinematic = null;
			// Cinematics are grouped by blocks of ten, with the multiple of ten closing its block:
			// stages 1 to 10 use index 0 and stages 11 to 20 use index 1.
			if (nCurrentStageNum % 10 == 0)
			{
				objCinematic = UnityEngine.Object.Instantiate(CinematicObjects[nCurrentStageNum / 10 - 1]);
			}
			else
			{
				objCinematic = UnityEngine.Object.Instantiate(CinematicObjects[nCurrentStageNum / 10]);
			}
			CurrentCinematic = objCinematic.GetComponent<BossCinematic>();
			for (int i = 0; i < StageBG.Length; i++)
			{
				// (_stagenum - 1) / 10 gives the same grouping: 10 maps to 0 and 11 maps to 1.
				StageBG[i].sprite = sprStageBG[(_stagenum - 1) / 10];
			}
			for (int i = 0; i < imgTimer.Length; i++)
			{
				imgTimer[i].gameObject.SetActive(false);
			}
			BossHP[0].SetActive(false);
			BossHP[1].SetActive(false);
			// Waves run only if slot 0 has monster data. Its bar is enabled, and the wave chain
			// and both UI animations start together.
			if (waves[0].liDatas.Count > 0)
			{
				imgTimer[0].gameObject.SetActive(true);
				waves[0].bStart = true;
				StartCoroutine(Wave(0));
				StartCoroutine(WaveTimer());
				StartCoroutine(Tris());
			}
		}
	}

	/// <summary>
	/// Replays the slot-0 countdown without spawning anything.
	/// </summary>
	public void CountAnim()
	{
		StartCoroutine(ProcSecond(0));
	}

	/// <summary>
	/// Spawns one slot after its timer and then moves on. A slot with no positions spawns nothing
	/// and hands over within the same frame, so empty slots add no delay.
	/// </summary>
	private IEnumerator Wave(int _idx)
	{
		if (waves[_idx].liPos.Count > 0)
		{
			txtCurWave.text = string.Format("WAVE {0}/{1}", _idx + 1, nMaxRealWaveCount);
			WaitForSeconds warring = new WaitForSeconds(waves[_idx].fTimer);
			// The countdown runs in parallel and ends shortly before this wait finishes, so
			// spawning follows the wave label.
			StartCoroutine(ProcSecond(_idx));
			yield return warring;
			int i = 0;
			while (i < waves[_idx].liPos.Count)
			{
				// The prototype is activated first if needed, so the clone starts active.
				GameObject ori = liUsingType.Find((GameObject o) => o.GetComponent<MonsterBase>().GetType().ToString().Equals(waves[_idx].liTypes[i]));
				if (!ori.activeInHierarchy)
				{
					ori.SetActive(true);
				}
				GameObject mob = UnityEngine.Object.Instantiate(ori);
				// The stored type name resolves the concrete component, and its public Init is
				// invoked through reflection.
				Type mobType = Type.GetType(waves[_idx].liTypes[i]);
				mob.transform.position = waves[_idx].liPos[i];
				mob.GetComponent<MonsterBase>().info.nState = -1;
				mob.GetComponent<MonsterBase>().LoadData = waves[_idx].liDatas[i];
				float fMaxHP = mob.GetComponent<MonsterBase>().LoadData.fMaxHP;
				int nHaveCoin = mob.GetComponent<MonsterBase>().LoadData.nHaveCoin;
				// On global stage numbers up to 10, HP is halved before the 1.2 multiplier, giving
				// 0.6 overall: 100 becomes 60 on stage 5 and 120 on stage 15. Coins are cut to 80%
				// and truncated, so 7 becomes 5.
				if (AppData.nCurrentStageNum <= 10)
				{
					fMaxHP *= 0.5f;
				}
				mob.GetComponent<MonsterBase>().LoadData.nHaveCoin = (int)((float)nHaveCoin * 0.8f);
				mob.GetComponent<MonsterBase>().LoadData.fMaxHP = fMaxHP * 1.2f;
				mob.GetComponent<MonsterBase>().LoadData.bDirty = true;
				mob.GetComponent<MonsterBase>().vInitPos = waves[_idx].liPos[i];
				System.Reflection.MethodInfo method = mobType.GetMethod("Init");
				method.Invoke(mob.GetComponent(mobType), null);
				main.GetComponent<MainSceneCtrl>().Monsters.Add(mob);
				// Spawns one monster per frame.
				yield return null;
				i++;
			}
		}
		// The last slot ends the chain. Otherwise the next slot's timer bar is shown and bStart
		// passes to it.
		if (_idx >= nMaxWaveCount - 1)
		{
			yield break;
		}
		imgTimer[_idx + 1].gameObject.SetActive(true);
		waves[_idx].bStart = false;
		waves[_idx + 1].bStart = true;
		// On a boss stage, slot 4 hands over to WaveBoss instead of Wave. On other stages, Wave(5)
		// runs with no positions and stops at the check above.
		if (bBossStage && _idx + 1 == nMaxWaveCount - 1)
		{
			StartCoroutine(WaveBoss());
		}
		else
		{
			StartCoroutine(Wave(_idx + 1));
		}
	}

	private IEnumerator WaveBoss()
	{
		txtCurWave.text = $"WAVE {nMaxRealWaveCount}/{nMaxRealWaveCount}";
		WaitForSeconds wait = new WaitForSeconds(warrdt);
		WaitForSeconds warring = new WaitForSeconds(waves[nMaxWaveCount - 1].fTimer - warrdt);
		// Whether the boss cinematic plays is decided here, from a stage state below 2, before the
		// wait.
		AppData.bBossAction = AppData.GetStageState(AppData.nCurrentStageNum) < 2;
		yield return warring;
		Warrings[0].gameObject.SetActive(true);
		Warrings[1].gameObject.SetActive(true);
		SoundManager.Instance.Loop("sfx_stage_warning_01", true);
		SoundManager.Instance.Play("sfx_stage_warning_01");
		main.GetComponent<MainSceneCtrl>().WarringGlow(warrdt);
		// Both branches stop the cinematic the same way. The first applies in stage mode with the
		// boss action enabled, and the second when the cinematic is flagged bNoTalkAndCinematic.
		if (AppData.eMainMode == AppData.MAIN_MODE.Main_StageMode && AppData.bBossAction)
		{
			CurrentCinematic.SetStopAction();
			if (AppData.bBossStopAction)
			{
				CurrentCinematic.FadeAction(1f);
			}
		}
		else if (CurrentCinematic.bNoTalkAndCinematic)
		{
			CurrentCinematic.SetStopAction();
			if (AppData.bBossStopAction)
			{
				CurrentCinematic.FadeAction(1f);
			}
		}
		yield return wait;
		// After the warning, the looped sound is cleared and the music switches to the boss track.
		// The new name is stored so a later stop call targets the right clip.
		Warrings[0].gameObject.SetActive(false);
		Warrings[1].gameObject.SetActive(false);
		SoundManager.Instance.Loop("sfx_stage_warning_01", false);
		SoundManager.Instance.Stop("sfx_stage_warning_01");
		SoundManager.Instance.Stop(main.GetComponent<MainSceneCtrl>().strBGM);
		SoundManager.Instance.Play("bgm_boss_01");
		main.GetComponent<MainSceneCtrl>().strBGM = "bgm_boss_01";
		List<GameObject> mobs = new List<GameObject>();
		int i = 0;
		while (i < waves[nMaxWaveCount - 1].liPos.Count)
		{
			// A new list on each pass gives each BossHP bar only its own boss, while mobs collects
			// every boss for the cinematic. Bosses get the 1.2 HP and 0.8 coin factors, but not
			// the early-stage halving.
			List<GameObject> bosses = new List<GameObject>();
			GameObject ori = liUsingType.Find((GameObject o) => o.GetComponent<MonsterBase>().GetType().ToString().Equals(waves[nMaxWaveCount - 1].liTypes[i]));
			if (!ori.activeInHierarchy)
			{
				ori.SetActive(true);
			}
			GameObject mob = UnityEngine.Object.Instantiate(ori);
			Type mobType = Type.GetType(waves[nMaxWaveCount - 1].liTypes[i]);
			mob.transform.position = waves[nMaxWaveCount - 1].liPos[i];
			mob.GetComponent<MonsterBase>().info.nState = -1;
			mob.GetComponent<MonsterBase>().LoadData = waves[nMaxWaveCount - 1].liDatas[i];
			float fMaxHP = mob.GetComponent<MonsterBase>().LoadData.fMaxHP;
			int nHaveCoin = mob.GetComponent<MonsterBase>().LoadData.nHaveCoin;
			mob.GetComponent<MonsterBase>().LoadData.nHaveCoin = (int)((float)nHaveCoin * 0.8f);
			mob.GetComponent<MonsterBase>().LoadData.fMaxHP = fMaxHP * 1.2f;
			mob.GetComponent<MonsterBase>().LoadData.bDirty = true;
			mob.GetComponent<MonsterBase>().vInitPos = waves[nMaxWaveCount - 1].liPos[i];
			System.Reflection.MethodInfo method = mobType.GetMethod("Init");
			method.Invoke(mob.GetComponent(mobType), null);
			main.GetComponent<MainSceneCtrl>().Monsters.Add(mob);
			bosses.Add(mob);
			mobs.Add(mob);
			mob.GetComponentInChildren<BossTolk>().Hide();
			BossHP[i].GetComponent<BossHP>().Init(bosses);
			Camera.main.GetComponent<CamCtrl>().Wave(Vector2.left, 0.25f, 0.1f);
			yield return null;
			i++;
		}
		// Actors go to the cinematic under the same conditions that stopped it above.
		if (AppData.eMainMode == AppData.MAIN_MODE.Main_StageMode && AppData.bBossAction)
		{
			CurrentCinematic.SetActors(main.GetComponent<MainSceneCtrl>().Player, mobs.ToArray(), StartFont, BossHP, main.GetComponent<MainSceneCtrl>(), this);
			CurrentCinematic.ActionBeforeBattle();
		}
		else if (CurrentCinematic.bNoTalkAndCinematic)
		{
			CurrentCinematic.SetActors(main.GetComponent<MainSceneCtrl>().Player, mobs.ToArray(), StartFont, BossHP, main.GetComponent<MainSceneCtrl>(), this);
			CurrentCinematic.ActionBeforeBattle();
		}
	}

	/// <summary>
	/// Moves each running slot's bar left from its start x by the elapsed fraction times the parent
	/// width minus 10. With a parent width of 210 and half the time gone, the bar sits at x - 100.
	/// Bars are hidden once their slot is not started or its time is up.
	/// </summary>
	private IEnumerator WaveTimer()
	{
		float[] timer = new float[6];
		float x = imgTimer[0].GetComponent<RectTransform>().anchoredPosition.x;
		Vector2 size = imgTimer[0].transform.parent.GetComponent<RectTransform>().sizeDelta;
		float realtimer = ((!bBossStage) ? timer[2] : timer[nMaxWaveCount - 1]);
		float realmtimer = ((!bBossStage) ? waves[2].fTimer : waves[nMaxWaveCount - 1].fTimer);
		// Non-boss stages track slots 0 to 4; boss stages also track slot 5.
		int count = ((!bBossStage) ? (nMaxWaveCount - 1) : nMaxWaveCount);
		for (int j = 0; j < imgTimer.Length; j++)
		{
			imgTimer[j].gameObject.SetActive(false);
		}
		while (realtimer < realmtimer)
		{
			for (int i = 0; i < count; i++)
			{
				if (waves[i].bStart)
				{
					timer[i] += Time.deltaTime;
				}
				else
				{
					imgTimer[i].gameObject.SetActive(false);
				}
				if (timer[i] < waves[i].fTimer)
				{
					float per = timer[i] / waves[i].fTimer;
					Vector2 anchoredPosition = imgTimer[i].gameObject.GetComponent<RectTransform>().anchoredPosition;
					anchoredPosition.x = x - per * (size.x - 10f);
					imgTimer[i].gameObject.GetComponent<RectTransform>().anchoredPosition = anchoredPosition;
				}
				else
				{
					imgTimer[i].gameObject.SetActive(false);
				}
			}
			yield return null;
		}
	}

	/// <summary>
	/// timer advances 180 per second and is used as degrees, so each sine completes a cycle every 2
	/// s. The five images are offset by 45 degrees each, so the fade sweeps across them in
	/// sequence.
	/// </summary>
	private IEnumerator Tris()
	{
		float timer = 0f;
		while (true)
		{
			float rtimer1 = timer + 180f;
			float rtimer2 = timer + 135f;
			float rtimer3 = timer + 90f;
			float rtimer4 = timer + 45f;
			float rtimer5 = timer;
			imgTri[0].color = new Color(1f, 1f, 1f, Mathf.Sin(rtimer1 * Mathf.Deg2Rad));
			imgTri[1].color = new Color(1f, 1f, 1f, Mathf.Sin(rtimer2 * Mathf.Deg2Rad));
			imgTri[2].color = new Color(1f, 1f, 1f, Mathf.Sin(rtimer3 * Mathf.Deg2Rad));
			imgTri[3].color = new Color(1f, 1f, 1f, Mathf.Sin(rtimer4 * Mathf.Deg2Rad));
			imgTri[4].color = new Color(1f, 1f, 1f, Mathf.Sin(rtimer5 * Mathf.Deg2Rad));
			timer += Time.deltaTime * 180f;
			yield return null;
		}
	}

	/// <summary>
	/// Waits until 2.75 s before the slot's timer ends. It then shows three number sprites, each
	/// visible for dur and started 0.55 s after the previous one, and then the wave sprite for dur
	/// + 0.5.
	/// </summary>
	private IEnumerator ProcSecond(int _idx)
	{
		float dt = 2.75f;
		float dur = Second.GetComponent<UITweenColor>().duration;
		WaitForSeconds wait = new WaitForSeconds(dt + dur);
		WaitForSeconds during_num = new WaitForSeconds(dur);
		WaitForSeconds during_str = new WaitForSeconds(dur + 0.5f);
		WaitForSeconds wait1s = new WaitForSeconds(0.55f - dur);
		WaitForSeconds waitstr = new WaitForSeconds(0.55f - (dur + 0.5f));
		WaitForSeconds warring = new WaitForSeconds(waves[_idx].fTimer - dt);
		yield return warring;
		SoundManager.Instance.Play("sfx_stage_count_number_01");
		Second.SetActive(true);
		Second.GetComponent<Image>().overrideSprite = sprWarringSec[0];
		Second.GetComponent<RectTransform>().sizeDelta = sprWarringSec[0].rect.size;
		Second.GetComponent<UITweenColor>().Restart();
		yield return during_num;
		Second.SetActive(false);
		yield return wait1s;
		SoundManager.Instance.Play("sfx_stage_count_number_01");
		Second.SetActive(true);
		Second.GetComponent<Image>().overrideSprite = sprWarringSec[1];
		Second.GetComponent<RectTransform>().sizeDelta = sprWarringSec[1].rect.size;
		Second.GetComponent<UITweenColor>().Restart();
		yield return during_num;
		Second.SetActive(false);
		yield return wait1s;
		SoundManager.Instance.Play("sfx_stage_count_number_01");
		Second.SetActive(true);
		Second.GetComponent<Image>().overrideSprite = sprWarringSec[2];
		Second.GetComponent<RectTransform>().sizeDelta = sprWarringSec[2].rect.size;
		Second.GetComponent<UITweenColor>().Restart();
		yield return during_num;
		Second.SetActive(false);
		yield return waitstr;
		SoundManager.Instance.Play("sfx_stage_count_text_01");
		Second.SetActive(true);
		Second.GetComponent<Image>().overrideSprite = sprWarringWave[_idx];
		Second.GetComponent<RectTransform>().sizeDelta = sprWarringWave[_idx].rect.size;
		// The tween duration is extended only for the wave label and reduced again afterwards.
		// Stopping this coroutine between those two lines would leave it 0.5 s longer.
		Second.GetComponent<UITweenColor>().duration += 0.5f;
		Second.GetComponent<UITweenColor>().Restart();
		yield return during_str;
		Second.GetComponent<UITweenColor>().duration -= 0.5f;
		Second.SetActive(false);
		yield return wait;
	}

	/// <summary>
	/// Waits for the length of the actor's current animator state on layer 0.
	/// </summary>
	private IEnumerator Action(GameObject _actor)
	{
		yield return new WaitForSeconds(_actor.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
	}

	/// <summary>
	/// Shows a single countdown sprite by index with the same steps ProcSecond uses. HideSec hides
	/// it again.
	/// </summary>
	public void ShowSec(int _idx)
	{
		Second.SetActive(true);
		Second.GetComponent<Image>().overrideSprite = sprWarringSec[_idx];
		Second.GetComponent<RectTransform>().sizeDelta = sprWarringSec[_idx].rect.size;
		Second.GetComponent<UITweenColor>().Restart();
	}

	public void HideSec()
	{
		Second.SetActive(false);
	}
}
