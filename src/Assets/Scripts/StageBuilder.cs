using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StageBuilder : MonoBehaviour
{
	[Serializable]
	public class WaveInfo
	{
		public bool bStart;

		public float fTimer;

		public List<Vector2> liPos = new List<Vector2>();

		public List<MonsterBase.InfoFromEditor> liDatas = new List<MonsterBase.InfoFromEditor>();

		public List<string> liTypes = new List<string>();
	}

	public int nCurrentStageNum;

	public Image[] imgTimer;

	public Image[] imgTri;

	public GameObject[] BossHP;

	public Sprite[] sprStageBG;

	public SpriteRenderer[] StageBG;

	public GameObject[] Warrings;

	public Sprite[] sprWarringSec;

	public Sprite[] sprWarringWave;

	public GameObject Second;

	public Text txtCurWave;

	public GameObject[] CinematicObjects;

	public BossCinematic CurrentCinematic;

	public GameObject StartFont;

	public List<GameObject> liOris = new List<GameObject>();

	public List<GameObject> liWallOris = new List<GameObject>();

	public List<GameObject> liStageObjOris = new List<GameObject>();

	private GameObject main;

	private GameObject stage_in_obj;

	private GameObject step_in_statics;

	private GameObject stage_in_mob;

	public WaveInfo[] waves = new WaveInfo[6]
	{
		new WaveInfo(),
		new WaveInfo(),
		new WaveInfo(),
		new WaveInfo(),
		new WaveInfo(),
		new WaveInfo()
	};

	private int nMaxWaveCount = 6;

	private int nMaxRealWaveCount;

	private bool bBossStage;

	private float warrdt = 3f;

	private List<GameObject> liUsingType = new List<GameObject>();

	public ObjectPool Woods = new ObjectPool();

	public ObjectPool Stones = new ObjectPool();

	public ObjectPool Irons = new ObjectPool();

	public ObjectPool Invisiables = new ObjectPool();

	public ObjectPool Normals = new ObjectPool();

	public ObjectPool DontAreas = new ObjectPool();

	private List<List<GameObject>> liUsingMonster = new List<List<GameObject>>();

	private void Start()
	{
		main = GameObject.Find("MainScene");
		Warrings[0].GetComponent<Renderer>().sortingLayerName = "UIs";
		Warrings[1].GetComponent<Renderer>().sortingLayerName = "UIs";
		Warrings[0].SetActive(false);
		Warrings[1].SetActive(false);
		Second.SetActive(false);
	}

	public void Init(int _stagenum)
	{
		int num = _stagenum;
		nCurrentStageNum = _stagenum;
		stage_in_mob = Resources.Load<GameObject>($"Prefabs/instage/StageMonsterData/stage_in_mob_{num}");
		stage_in_obj = Resources.Load<GameObject>($"Prefabs/instage/StageObjs/stage_in_obj_{num}");
		step_in_statics = Resources.Load<GameObject>($"Prefabs/instage/StageSteps/step_in_statics_{num}");
		if (!(stage_in_mob == null) && !(stage_in_obj == null) && !(step_in_statics == null))
		{
			StageData component = stage_in_mob.GetComponent<StageData>();
			bBossStage = component.liWaves[nMaxWaveCount - 1] != null && component.liWaves[nMaxWaveCount - 1].liDataInWave.Count > 0;
			for (int i = 0; i < component.liWaves.Count; i++)
			{
				StageData.WaveData waveData = component.liWaves[i];
				if (waveData != null)
				{
					waves[i].bStart = false;
					waves[i].liPos = waveData.liPosInWave;
					waves[i].liDatas = waveData.liDataInWave;
					waves[i].liTypes = waveData.liTypes;
					waves[i].fTimer = waveData.fThum;
					if (waves[i].liPos.Count > 0)
					{
						nMaxRealWaveCount++;
						liUsingMonster.Add(null);
					}
				}
			}
			if (component.liUsingType.Count <= 0)
			{
				for (int j = 0; j < component.liWaves.Count; j++)
				{
					for (int k = 0; component.liWaves[j] != null && k < component.liWaves[j].liDataInWave.Count; k++)
					{
						if (liUsingType.Find((GameObject type) => type.GetComponent<MonsterBase>().GetType().ToString().Equals(component.liWaves[j].liTypes[k])) == null)
						{
							liUsingType.Add(liOris.Find((GameObject ori) => ori.GetComponent<MonsterBase>().GetType().ToString().Equals(component.liWaves[j].liTypes[k])));
						}
					}
				}
			}
			else
			{
				for (int l = 0; l < component.liUsingType.Count; l++)
				{
					if (liUsingType == null || (liUsingType != null && liUsingType.Count <= 0) || liUsingType.Find((GameObject type) => type.GetComponent<MonsterBase>().GetType().ToString().Equals(component.liUsingType[l])) == null)
					{
						string strType = component.liUsingType[l];
						liUsingType.Add(liOris.Find((GameObject ori) => ori.GetComponent<MonsterBase>().GetType().ToString().Equals(strType)));
					}
				}
			}
			int count = 0;
			for (int m = 0; m < waves.Length - 1; m++)
			{
				count += waves[m].liPos.Count;
			}
			if (bBossStage)
			{
				count += waves[nMaxWaveCount - 1].liPos.Count;
			}
			main.GetComponent<MainSceneCtrl>().Coins.Init(count, Resources.Load<GameObject>("Prefabs/Coin"), null);
			StaticsData component2 = step_in_statics.GetComponent<StaticsData>();
			Woods.Init(component2.nWoods, liWallOris[0], null);
			Stones.Init(component2.nStones, liWallOris[1], null);
			Irons.Init(component2.nIrons, liWallOris[2], null);
			Invisiables.Init(component2.nInvisialbes, liWallOris[3], null);
			Normals.Init(component2.nNormals, liWallOris[4], null);
			DontAreas.Init(component2.nDontAreas, liWallOris[5], null);
			for (int n = 0; n < component2.liWalls.Count; n++)
			{
				StaticsData.WallData wallData = component2.liWalls[n];
				GameObject gameObject = null;
				switch (wallData.strType)
				{
				case "WoodWallCtrl":
					gameObject = Woods.Alloc();
					gameObject.GetComponent<StoneBaseCtrl>().Pool = Woods;
					break;
				case "StoneWallCtrl":
					gameObject = Stones.Alloc();
					gameObject.GetComponent<StoneBaseCtrl>().Pool = Stones;
					break;
				case "IronWallCtrl":
					gameObject = Irons.Alloc();
					gameObject.GetComponent<StoneBaseCtrl>().Pool = Irons;
					break;
				case "InvisiableWallCtrl":
					gameObject = Invisiables.Alloc();
					gameObject.GetComponent<StoneBaseCtrl>().Pool = Invisiables;
					break;
				case "NormalWallCtrl":
					gameObject = Normals.Alloc();
					gameObject.GetComponent<StoneBaseCtrl>().Pool = Normals;
					break;
				case "DontGroundCtrl":
					gameObject = DontAreas.Alloc();
					gameObject.GetComponent<StoneBaseCtrl>().Pool = DontAreas;
					break;
				}
				if ((bool)gameObject)
				{
					gameObject.GetComponent<StoneBaseCtrl>().strUUID = wallData.strUUID;
					gameObject.GetComponent<StoneBaseCtrl>().nSpr = wallData.nSpr;
					gameObject.transform.position = wallData.vPos;
					gameObject.transform.localScale = wallData.vScale;
				}
			}
			StageObjsData stageObjsData = stage_in_obj.GetComponent<StageObjsData>();
			List<GameObject> list = new List<GameObject>();
			for (int num3 = 0; num3 < stageObjsData.liObjs.Count; num3++)
			{
				StageObjsData.StageObjData data = stageObjsData.liObjs[num3];
				bool flag = true;
				if (list != null && list.Count > 1)
				{
					flag = list.Find((GameObject obj) => obj.GetComponent<StageObjBaseCtrl>().GetType().ToString().Equals(data.strType)) == null;
				}
				if (flag)
				{
					list.Add(liStageObjOris.Find((GameObject ori) => ori.GetComponent<StageObjBaseCtrl>().GetType().ToString().Equals(data.strType)));
				}
			}
			for (int num4 = 0; num4 < stageObjsData.liObjs.Count; num4++)
			{
				StageObjsData.StageObjData data = stageObjsData.liObjs[num4];
				GameObject obj = UnityEngine.Object.Instantiate(list.Find((GameObject so) => so.GetComponent<StageObjBaseCtrl>().GetType().ToString().Equals(data.strType)));
				obj.GetComponent<StageObjBaseCtrl>().strUUID = stageObjsData.liObjs[num4].strUUID;
				obj.transform.rotation = Quaternion.Euler(0f, 0f, data.fDeg);
				obj.transform.position = data.vPos;
				switch (data.strConnectedType)
				{
				case "WoodWallCtrl":
				{
					for (int k = 0; k < Woods.Count; k++)
					{
						if (Woods.Get(k).GetComponent<StoneBaseCtrl>().strUUID.Equals(data.strConnectedUUID))
						{
							obj.GetComponent<StageObjBaseCtrl>().ConnectObj = Woods.Get(k);
							break;
						}
					}
					break;
				}
				case "StoneWallCtrl":
				{
					for (int j = 0; j < Stones.Count; j++)
					{
						if (Stones.Get(j).GetComponent<StoneBaseCtrl>().strUUID.Equals(data.strConnectedUUID))
						{
							obj.GetComponent<StageObjBaseCtrl>().ConnectObj = Stones.Get(j);
							break;
						}
					}
					break;
				}
				case "IronWallCtrl":
				{
					for (int i = 0; i < Irons.Count; i++)
					{
						if (Irons.Get(i).GetComponent<StoneBaseCtrl>().strUUID.Equals(data.strConnectedUUID))
						{
							obj.GetComponent<StageObjBaseCtrl>().ConnectObj = Irons.Get(i);
							break;
						}
					}
					break;
				}
				case "InvisiableWallCtrl":
				{
					for (int num5 = 0; num5 < Invisiables.Count; num5++)
					{
						if (Invisiables.Get(num5).GetComponent<StoneBaseCtrl>().strUUID.Equals(data.strConnectedUUID))
						{
							obj.GetComponent<StageObjBaseCtrl>().ConnectObj = Invisiables.Get(num5);
							break;
						}
					}
					break;
				}
				case "NormalWallCtrl":
				{
					for (int m = 0; m < Normals.Count; m++)
					{
						if (Normals.Get(m).GetComponent<StoneBaseCtrl>().strUUID.Equals(data.strConnectedUUID))
						{
							obj.GetComponent<StageObjBaseCtrl>().ConnectObj = Normals.Get(m);
							break;
						}
					}
					break;
				}
				case "DontGroundCtrl":
				{
					for (int l = 0; l < DontAreas.Count; l++)
					{
						if (DontAreas.Get(l).GetComponent<StoneBaseCtrl>().strUUID.Equals(data.strConnectedUUID))
						{
							obj.GetComponent<StageObjBaseCtrl>().ConnectObj = DontAreas.Get(l);
							break;
						}
					}
					break;
				}
				}
			}
			main.GetComponent<MainSceneCtrl>().nWantKillCount = count;
			GameObject gameObject2 = null;
			if (nCurrentStageNum % 10 == 0)
			{
				gameObject2 = UnityEngine.Object.Instantiate(CinematicObjects[nCurrentStageNum / 10 - 1]);
			}
			else
			{
				gameObject2 = UnityEngine.Object.Instantiate(CinematicObjects[nCurrentStageNum / 10]);
			}
			CurrentCinematic = gameObject2.GetComponent<BossCinematic>();
			for (int num6 = 0; num6 < StageBG.Length; num6++)
			{
				StageBG[num6].sprite = sprStageBG[(num - 1) / 10];
			}
			for (int num7 = 0; num7 < imgTimer.Length; num7++)
			{
				imgTimer[num7].gameObject.SetActive(value: false);
			}
			BossHP[0].SetActive(value: false);
			BossHP[1].SetActive(value: false);
			if (waves[0].liDatas.Count > 0)
			{
				imgTimer[0].gameObject.SetActive(value: true);
				waves[0].bStart = true;
				StartCoroutine(Wave(0));
				StartCoroutine(WaveTimer());
				StartCoroutine(Tris());
			}
		}
	}

	public void CountAnim()
	{
		StartCoroutine(ProcSecond(0));
	}

	private IEnumerator Wave(int _idx)
	{
		if (waves[_idx].liPos.Count > 0)
		{
			txtCurWave.text = string.Format("WAVE {0}/{1}", _idx + 1, nMaxRealWaveCount);
			WaitForSeconds warring = new WaitForSeconds(waves[_idx].fTimer);
			StartCoroutine(ProcSecond(_idx));
			yield return warring;
			int i = 0;
			while (i < waves[_idx].liPos.Count)
			{
				GameObject ori = liUsingType.Find((GameObject o) => o.GetComponent<MonsterBase>().GetType().ToString().Equals(waves[_idx].liTypes[i]));
				if (!ori.activeInHierarchy)
				{
					ori.SetActive(value: true);
				}
				GameObject mob = UnityEngine.Object.Instantiate(ori);
				Type mobType = Type.GetType(waves[_idx].liTypes[i]);
				mob.transform.position = waves[_idx].liPos[i];
				mob.GetComponent<MonsterBase>().info.nState = -1;
				mob.GetComponent<MonsterBase>().LoadData = waves[_idx].liDatas[i];
				float num = mob.GetComponent<MonsterBase>().LoadData.fMaxHP;
				int nHaveCoin = mob.GetComponent<MonsterBase>().LoadData.nHaveCoin;
				if (AppData.nCurrentStageNum <= 10)
				{
					num *= 0.5f;
				}
				mob.GetComponent<MonsterBase>().LoadData.nHaveCoin = (int)((float)nHaveCoin * 0.8f);
				mob.GetComponent<MonsterBase>().LoadData.fMaxHP = num * 1.2f;
				mob.GetComponent<MonsterBase>().LoadData.bDirty = true;
				mob.GetComponent<MonsterBase>().vInitPos = waves[_idx].liPos[i];
				System.Reflection.MethodInfo method = mobType.GetMethod("Init");
				method.Invoke(mob.GetComponent(mobType), null);
				main.GetComponent<MainSceneCtrl>().Monsters.Add(mob);
				yield return null;
				i++;
			}
		}
		if (_idx >= nMaxWaveCount - 1)
		{
			yield break;
		}
		imgTimer[_idx + 1].gameObject.SetActive(value: true);
		waves[_idx].bStart = false;
		waves[_idx + 1].bStart = true;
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
		AppData.bBossAction = AppData.GetStageState(AppData.nCurrentStageNum) < 2;
		yield return warring;
		Warrings[0].gameObject.SetActive(value: true);
		Warrings[1].gameObject.SetActive(value: true);
		SoundManager.Instance.Loop("sfx_stage_warning_01", flag: true);
		SoundManager.Instance.Play("sfx_stage_warning_01");
		main.GetComponent<MainSceneCtrl>().WarringGlow(warrdt);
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
		Warrings[0].gameObject.SetActive(value: false);
		Warrings[1].gameObject.SetActive(value: false);
		SoundManager.Instance.Loop("sfx_stage_warning_01", flag: false);
		SoundManager.Instance.Stop("sfx_stage_warning_01");
		SoundManager.Instance.Stop(main.GetComponent<MainSceneCtrl>().strBGM);
		SoundManager.Instance.Play("bgm_boss_01");
		main.GetComponent<MainSceneCtrl>().strBGM = "bgm_boss_01";
		List<GameObject> mobs = new List<GameObject>();
		int i = 0;
		while (i < waves[nMaxWaveCount - 1].liPos.Count)
		{
			List<GameObject> bosses = new List<GameObject>();
			GameObject ori = liUsingType.Find((GameObject o) => o.GetComponent<MonsterBase>().GetType().ToString().Equals(waves[nMaxWaveCount - 1].liTypes[i]));
			if (!ori.activeInHierarchy)
			{
				ori.SetActive(value: true);
			}
			GameObject mob = UnityEngine.Object.Instantiate(ori);
			Type mobType = Type.GetType(waves[nMaxWaveCount - 1].liTypes[i]);
			mob.transform.position = waves[nMaxWaveCount - 1].liPos[i];
			mob.GetComponent<MonsterBase>().info.nState = -1;
			mob.GetComponent<MonsterBase>().LoadData = waves[nMaxWaveCount - 1].liDatas[i];
			float num = mob.GetComponent<MonsterBase>().LoadData.fMaxHP;
			int nHaveCoin = mob.GetComponent<MonsterBase>().LoadData.nHaveCoin;
			mob.GetComponent<MonsterBase>().LoadData.nHaveCoin = (int)((float)nHaveCoin * 0.8f);
			mob.GetComponent<MonsterBase>().LoadData.fMaxHP = num * 1.2f;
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

	private IEnumerator WaveTimer()
	{
		float[] timer = new float[6];
		float x = imgTimer[0].GetComponent<RectTransform>().anchoredPosition.x;
		Vector2 size = imgTimer[0].transform.parent.GetComponent<RectTransform>().sizeDelta;
		float realtimer = ((!bBossStage) ? timer[2] : timer[nMaxWaveCount - 1]);
		float realmtimer = ((!bBossStage) ? waves[2].fTimer : waves[nMaxWaveCount - 1].fTimer);
		int count = ((!bBossStage) ? (nMaxWaveCount - 1) : nMaxWaveCount);
		for (int j = 0; j < imgTimer.Length; j++)
		{
			imgTimer[j].gameObject.SetActive(value: false);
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
					imgTimer[i].gameObject.SetActive(value: false);
				}
				if (timer[i] < waves[i].fTimer)
				{
					float num = timer[i] / waves[i].fTimer;
					Vector2 anchoredPosition = imgTimer[i].gameObject.GetComponent<RectTransform>().anchoredPosition;
					anchoredPosition.x = x - num * (size.x - 10f);
					imgTimer[i].gameObject.GetComponent<RectTransform>().anchoredPosition = anchoredPosition;
				}
				else
				{
					imgTimer[i].gameObject.SetActive(value: false);
				}
			}
			yield return null;
		}
	}

	private IEnumerator Tris()
	{
		float timer = 0f;
		while (true)
		{
			float num = timer + 180f;
			float num2 = timer + 135f;
			float num3 = timer + 90f;
			float num4 = timer + 45f;
			float num5 = timer;
			imgTri[0].color = new Color(1f, 1f, 1f, Mathf.Sin(num * Mathf.Deg2Rad));
			imgTri[1].color = new Color(1f, 1f, 1f, Mathf.Sin(num2 * Mathf.Deg2Rad));
			imgTri[2].color = new Color(1f, 1f, 1f, Mathf.Sin(num3 * Mathf.Deg2Rad));
			imgTri[3].color = new Color(1f, 1f, 1f, Mathf.Sin(num4 * Mathf.Deg2Rad));
			imgTri[4].color = new Color(1f, 1f, 1f, Mathf.Sin(num5 * Mathf.Deg2Rad));
			timer += Time.deltaTime * 180f;
			yield return null;
		}
	}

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
		Second.SetActive(value: true);
		Second.GetComponent<Image>().overrideSprite = sprWarringSec[0];
		Second.GetComponent<RectTransform>().sizeDelta = sprWarringSec[0].rect.size;
		Second.GetComponent<UITweenColor>().Restart();
		yield return during_num;
		Second.SetActive(value: false);
		yield return wait1s;
		SoundManager.Instance.Play("sfx_stage_count_number_01");
		Second.SetActive(value: true);
		Second.GetComponent<Image>().overrideSprite = sprWarringSec[1];
		Second.GetComponent<RectTransform>().sizeDelta = sprWarringSec[1].rect.size;
		Second.GetComponent<UITweenColor>().Restart();
		yield return during_num;
		Second.SetActive(value: false);
		yield return wait1s;
		SoundManager.Instance.Play("sfx_stage_count_number_01");
		Second.SetActive(value: true);
		Second.GetComponent<Image>().overrideSprite = sprWarringSec[2];
		Second.GetComponent<RectTransform>().sizeDelta = sprWarringSec[2].rect.size;
		Second.GetComponent<UITweenColor>().Restart();
		yield return during_num;
		Second.SetActive(value: false);
		yield return waitstr;
		SoundManager.Instance.Play("sfx_stage_count_text_01");
		Second.SetActive(value: true);
		Second.GetComponent<Image>().overrideSprite = sprWarringWave[_idx];
		Second.GetComponent<RectTransform>().sizeDelta = sprWarringWave[_idx].rect.size;
		Second.GetComponent<UITweenColor>().duration += 0.5f;
		Second.GetComponent<UITweenColor>().Restart();
		yield return during_str;
		Second.GetComponent<UITweenColor>().duration -= 0.5f;
		Second.SetActive(value: false);
		yield return wait;
	}

	private IEnumerator Action(GameObject _actor)
	{
		yield return new WaitForSeconds(_actor.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
	}

	public void ShowSec(int _idx)
	{
		Second.SetActive(value: true);
		Second.GetComponent<Image>().overrideSprite = sprWarringSec[_idx];
		Second.GetComponent<RectTransform>().sizeDelta = sprWarringSec[_idx].rect.size;
		Second.GetComponent<UITweenColor>().Restart();
	}

	public void HideSec()
	{
		Second.SetActive(value: false);
	}
}
