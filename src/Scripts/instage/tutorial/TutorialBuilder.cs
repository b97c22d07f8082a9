/*
 * Builds the tutorial stage from prefab data and then runs its waves. Start finds the scene object
 * that Init and the wave coroutines use. Init fills six wave slots from the monster data, picks
 * one monster prefab per type, places pooled walls, and creates stage objects linked to walls by
 * UUID. StartWave runs Wave coroutines in a chain: each waits its slot's timer, spawns that slot's
 * monsters and starts the next slot. When the last slot holds data, the chain ends in WaveBoss.
 * WaveTimer, Tris and ProcSecond drive the timer bars, the triangle pulse and the countdown.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class TutorialBuilder : MonoBehaviour {
  /// <summary>
  /// One wave slot. bStart marks a slot whose timer is running, fTimer is the wait in seconds
  /// before its monsters spawn, and liPos, liDatas and liTypes are parallel lists read by the same
  /// spawn index.
  /// </summary>
  [Serializable]
  public class WaveInfo {
    public bool bStart = false;
    public float fTimer = 0.0f;
    public List<Vector2> liPos = new List<Vector2>();
    public List<MonsterBase.InfoFromEditor> liDatas = new List<MonsterBase.InfoFromEditor>();
    public List<string> liTypes = new List<string>();
  }

  public List<GameObject> liOris = new List<GameObject>();
  public List<GameObject> liWallOris = new List<GameObject>();
  public List<GameObject> liStageObjOris = new List<GameObject>();

  public int nCurrentStageNum = 1;
  /// <summary>
  /// Six slots, matching nMaxWaveCount. The last slot (index 5) is the boss wave when bBossStage is
  /// set.
  /// </summary>
  public WaveInfo[] waves = new WaveInfo[] {
    new WaveInfo(), new WaveInfo(), new WaveInfo(), new WaveInfo(), new WaveInfo(), new WaveInfo()
  };
  /// <summary>
  /// Indexed by wave. Wave calls an entry after the wait and before spawning, and WaveBoss calls
  /// the last entry after spawning.
  /// </summary>
  public List<Action> liBeforeWave = new List<Action>();
  private int nMaxWaveCount = 6;
  /// <summary>
  /// Counts only slots with at least one spawn position. It is the total shown in the "WAVE x/y"
  /// label.
  /// </summary>
  private int nMaxRealWaveCount = 0;
  private GameObject main = null;

  private GameObject stage_in_obj = null;
  private GameObject step_in_statics = null;
  private GameObject stage_in_mob = null;

  private bool bBossStage = false;

  public Image[] imgTimer;
  public Image[] imgTri;
  public GameObject BossHP;
  public Sprite[] sprStageBG;
  public SpriteRenderer[] StageBG;
  public GameObject[] Warrings;
  public Sprite[] sprWarringSec;
  public Sprite[] sprWarringWave;
  public GameObject Second;
  public Text txtCurWave;
  /// <summary>
  /// Seconds of warning shown before the boss spawns. WaveBoss takes this out of the boss slot's
  /// timer.
  /// </summary>
  private float warrdt = 3f;

  public GameObject Cinematic;
  public BossCinematic CurrentCinematic;
  /// <summary>
  /// One prefab per monster type used in this stage, chosen from liOris by comparing the
  /// component's type name with the data's type string.
  /// </summary>
  private List<GameObject> liUsingType = new List<GameObject>();
  public ObjectPool Woods = new ObjectPool();
  public ObjectPool Stones = new ObjectPool();
  public ObjectPool Irons = new ObjectPool();
  public ObjectPool Invisiables = new ObjectPool();
  public ObjectPool Normals = new ObjectPool();
  public ObjectPool DontAreas = new ObjectPool();

  private Coroutine procWave;

  void Start () {
    main = GameObject.Find("TutorialScene");
    Warrings[0].GetComponent<Renderer>().sortingLayerName = "UIs";
    Warrings[1].GetComponent<Renderer>().sortingLayerName = "UIs";
    Warrings[0].SetActive(false);
    Warrings[1].SetActive(false);
    Second.SetActive(false);
  }
	
  public void Init(int _stagenum) {
    int _stage = _stagenum;
    
    // Monster and statics data use the tutorial variant, while stage objects are picked by stage
    // number.
    stage_in_mob = Resources.Load<GameObject>(string.Format("Prefabs/instage/StageMonsterData/stage_in_mob_{0}", "tutorial"));
    stage_in_obj = Resources.Load<GameObject>(string.Format("Prefabs/instage/StageObjs/stage_in_obj_{0}", _stage));
    step_in_statics = Resources.Load<GameObject>(string.Format("Prefabs/instage/StageSteps/step_in_statics_{0}", "tutorial"));

    // If any of the three prefabs fails to load, nothing is built and the background, timers and
    // boss bar are left as they are.
    if(stage_in_mob && stage_in_obj && step_in_statics) {
      StageData data = stage_in_mob.GetComponent<StageData>();
      // It is a boss stage when slot index 5 has monster entries, so data.liWaves needs at least
      // six entries.
      bBossStage = data.liWaves[nMaxWaveCount - 1] != null && data.liWaves[nMaxWaveCount - 1].liDataInWave.Count > 0;
      for(int i = 0; i < data.liWaves.Count; ++i) {
        StageData.WaveData wdata = data.liWaves[i];
        if(wdata != null) {
          waves[i].bStart = false;
          // The slot takes the data's list objects themselves, not copies of them.
          waves[i].liPos = wdata.liPosInWave;
          waves[i].liDatas = wdata.liDataInWave;
          waves[i].liTypes = wdata.liTypes;
          waves[i].fTimer = wdata.fThum;

          if(waves[i].liPos.Count > 0) ++nMaxRealWaveCount;
        }
      }

      // When the data lists no types, they are gathered from every wave's type strings. Otherwise
      // the listed names are used. In both cases a name already in liUsingType is not added twice.
      if(data.liUsingType.Count <= 0) {
        for(int i = 0; i < data.liWaves.Count; ++i) {
          for(int j = 0; data.liWaves[i] != null && j < data.liWaves[i].liDataInWave.Count; ++ j) {
            if(liUsingType.Find(
              (type) => {
                return (type.GetComponent<MonsterBase>()).GetType().ToString().Equals(data.liWaves[i].liTypes[j]);
              }) == null)
            {
              liUsingType.Add(liOris.Find(
                (ori) => {
                  return (ori.GetComponent<MonsterBase>()).GetType().ToString().Equals(data.liWaves[i].liTypes[j]);
                }));
            }
          }
        }
      }else {
        for(int i = 0; i < data.liUsingType.Count; ++i) {
          if(liUsingType == null || liUsingType.Count <= 0 || liUsingType.Find(
            (type) => {
              return (type.GetComponent<MonsterBase>()).GetType().ToString().Equals(data.liUsingType[i]);
            }) == null)
          {
            var item = data.liUsingType[i];
            liUsingType.Add(liOris.Find(
              (ori) => {
                return (ori.GetComponent<MonsterBase>()).GetType().ToString().Equals(item);
              }));
          }
        }
      }

      // Sizes the coin pool to the spawn total. With slots of 3, 4, 0, 0, 0 and a boss slot of 1,
      // this gives 8 on a boss stage and 7 otherwise.
      int nSum = 0;
      for(int i = 0; i < waves.Length - 1; ++i) {
        nSum += waves[i].liPos.Count;
      }

      if(bBossStage) {
        nSum += waves[nMaxWaveCount - 1].liPos.Count;
      }
      main.GetComponent<TutorialSceneCtrl>().Coins.Init(nSum,
        Resources.Load<GameObject>("Prefabs/Coin"), null);

      #region load Wall, StageObj
      StaticsData step_in_statics_data = step_in_statics.GetComponent<StaticsData>();

      // liWallOris is read by position: 0 wood, 1 stone, 2 iron, 3 invisible, 4 normal, 5
      // no-ground area.
      Woods.Init(step_in_statics_data.nWoods, liWallOris[0], null);
      Stones.Init(step_in_statics_data.nStones, liWallOris[1], null);
      Irons.Init(step_in_statics_data.nIrons, liWallOris[2], null);
      Invisiables.Init(step_in_statics_data.nInvisialbes, liWallOris[3], null);
      Normals.Init(step_in_statics_data.nNormals, liWallOris[4], null);
      DontAreas.Init(step_in_statics_data.nDontAreas, liWallOris[5], null);

      for(int i = 0; i < step_in_statics_data.liWalls.Count; ++i) {
        StaticsData.WallData wall_data = step_in_statics_data.liWalls[i];

        GameObject go = null;

        // The type string picks the pool. An unknown type leaves go null, and that wall is
        // skipped. Each wall keeps a reference to the pool it came from.
        switch(wall_data.strType) {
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
        if(go) {
          // The stored UUID lets the stage objects below find the wall they connect to.
          go.GetComponent<StoneBaseCtrl>().strUUID = wall_data.strUUID;
          go.GetComponent<StoneBaseCtrl>().nSpr = wall_data.nSpr;
          go.transform.position = wall_data.vPos;
          go.transform.localScale = wall_data.vScale;
        }
      }

      StageObjsData stage_in_obj_data = stage_in_obj.GetComponent<StageObjsData>();
      List<GameObject> liUsingStageObjs = new List<GameObject>();
      for(int i = 0; i < stage_in_obj_data.liObjs.Count; ++i) {
        StageObjsData.StageObjData obj_data = stage_in_obj_data.liObjs[i];
        // Collects one prefab per stage object type. While the list holds at most one prefab, an
        // entry is added without the duplicate check.
        if(liUsingStageObjs == null || liUsingStageObjs.Count <= 1 || liUsingStageObjs.Find(
          (obj) => {
            return (obj.GetComponent<StageObjBaseCtrl>()).GetType().ToString().Equals(obj_data.strType);
          }) == null)
        {
          liUsingStageObjs.Add(liStageObjOris.Find(
            (ori) => {
              return (ori.GetComponent<StageObjBaseCtrl>()).GetType().ToString().Equals(obj_data.strType);
            }));
        }
      }
      for(int i = 0; i < stage_in_obj_data.liObjs.Count; ++i) {
        StageObjsData.StageObjData obj_data = stage_in_obj_data.liObjs[i];
        // Each stage object is a new instance of the collected prefab whose component type name
        // matches the entry's type.
        var go = GameObject.Instantiate(liUsingStageObjs.Find(
            (so) => {
              return (so.GetComponent<StageObjBaseCtrl>()).GetType().ToString().Equals(obj_data.strType);
            }));
 
        go.GetComponent<StageObjBaseCtrl>().strUUID = stage_in_obj_data.liObjs[i].strUUID;
        go.transform.rotation = Quaternion.Euler(0, 0, obj_data.fDeg);
        go.transform.position = obj_data.vPos;
        // The connected type picks which wall pool to scan. The first wall whose UUID matches
        // becomes ConnectObj. If none matches, ConnectObj is not set.
        switch(obj_data.strConnectedType) {
        case "WoodWallCtrl":
          for(int j = 0; j < Woods.Count; ++ j) {
            if(Woods.Get(j).GetComponent<StoneBaseCtrl>().strUUID.Equals(obj_data.strConnectedUUID)) {
              go.GetComponent<StageObjBaseCtrl>().ConnectObj = Woods.Get(j);
              break;
            }
          }    
          break;
        case "StoneWallCtrl":
          for(int j = 0; j < Stones.Count; ++ j) {
            if(Stones.Get(j).GetComponent<StoneBaseCtrl>().strUUID.Equals(obj_data.strConnectedUUID)) {
              go.GetComponent<StageObjBaseCtrl>().ConnectObj = Stones.Get(j);
              break;
            }
          }    
          break;
        case "IronWallCtrl":
          for(int j = 0; j < Irons.Count; ++ j) {
            if(Irons.Get(j).GetComponent<StoneBaseCtrl>().strUUID.Equals(obj_data.strConnectedUUID)) {
              go.GetComponent<StageObjBaseCtrl>().ConnectObj = Irons.Get(j);
              break;
            }
          }
          break;
        case "InvisiableWallCtrl":
          for(int j = 0; j < Invisiables.Count; ++ j) {
            if(Invisiables.Get(j).GetComponent<StoneBaseCtrl>().strUUID.Equals(obj_data.strConnectedUUID)) {
              go.GetComponent<StageObjBaseCtrl>().ConnectObj = Invisiables.Get(j);
              break;
            }
          }
          break;
        case "NormalWallCtrl":
          for(int j = 0; j < Normals.Count; ++ j) {
            if(Normals.Get(j).GetComponent<StoneBaseCtrl>().strUUID.Equals(obj_data.strConnectedUUID)) {
              go.GetComponent<StageObjBaseCtrl>().ConnectObj = Normals.Get(j);
              break;
            }
          }
          break;
        case "DontGroundCtrl":
          for(int j = 0; j < DontAreas.Count; ++ j) {
            if(DontAreas.Get(j).GetComponent<StoneBaseCtrl>().strUUID.Equals(obj_data.strConnectedUUID)) {
              go.GetComponent<StageObjBaseCtrl>().ConnectObj = DontAreas.Get(j);
              break;
            }
          }    
          break;
        }
      }
      #endregion

      var objCinematic = Instantiate(Cinematic);
      CurrentCinematic = objCinematic.GetComponent<BossCinematic>();

      for(int i = 0; i < StageBG.Length; ++i) {
        // Ten stages share a background: stages 1 to 10 use sprite 0 and stages 11 to 20 use
        // sprite 1.
        StageBG[i].sprite = sprStageBG[(_stage - 1) / 10];
      }

      for(int i = 0; i < imgTimer.Length; ++i) {
        imgTimer[i].gameObject.SetActive(false);
      }

      BossHP.SetActive(false);
    }
  }

  /// <summary>
  /// Starts nothing unless slot 0 has monster data. Otherwise it starts the wave chain, the timer
  /// bars and the triangle pulse together.
  /// </summary>
  public void StartWave() {
    if(waves[0].liDatas.Count > 0) {
      imgTimer[0].gameObject.SetActive(true);
      waves[0].bStart = true;
      procWave = StartCoroutine(Wave(0));
      StartCoroutine(WaveTimer());
      StartCoroutine(Tris());
    }
  }

  /// <summary>
  /// Stops only the wave coroutine last stored in procWave. The timer bars, triangles and countdown
  /// keep running.
  /// </summary>
  public void StopWave() {
    if(procWave != null) StopCoroutine(procWave);
  }

  public void CountAnim() {
    StartCoroutine(ProcSecond(0));
  }

  /// <summary>
  /// An empty slot skips the label, the wait and the spawns, but still hands off to the next slot.
  /// So the chain always moves through to index 4, or to index 5 on a stage without a boss.
  /// </summary>
  IEnumerator Wave(int _idx) {
    if(waves[_idx].liPos.Count > 0) {
      txtCurWave.text = string.Format("WAVE {0}/{1}", _idx + 1, nMaxRealWaveCount);

      var wait = new WaitForSeconds(waves[_idx].fTimer);
      StartCoroutine(ProcSecond(_idx));
      yield return wait;
      // When liBeforeWave is not empty, it needs an entry at every wave index that spawns.
      if(liBeforeWave.Count > 0 && liBeforeWave[_idx] != null) liBeforeWave[_idx]();
      for(int i = 0; i < waves[_idx].liPos.Count; ++i) {
        var ori = liUsingType.Find(
          (o) => {
            return (o.GetComponent<MonsterBase>()).GetType().ToString().Equals(waves[_idx].liTypes[i]);
          });
          
        // The prefab is switched on first so that each instance made from it starts active.
        if(ori.activeInHierarchy == false) ori.SetActive(true);
        var mob = GameObject.Instantiate(ori);

        // The type string must resolve through Type.GetType, because its Init method is called by
        // reflection with no arguments on the component of that exact type.
        Type mobType = Type.GetType(waves[_idx].liTypes[i]);

        mob.transform.position = waves[_idx].liPos[i];
        mob.GetComponent<MonsterBase>().info.nState = -1;
        mob.GetComponent<MonsterBase>().LoadData = waves[_idx].liDatas[i];
        mob.GetComponent<MonsterBase>().LoadData.fMaxHP *= 1f;
        mob.GetComponent<MonsterBase>().LoadData.bDirty = true;
        mob.GetComponent<MonsterBase>().vInitPos = waves[_idx].liPos[i];

        var init = mobType.GetMethod("Init");
        init.Invoke(mob.GetComponent(mobType), null);

        main.GetComponent<TutorialSceneCtrl>().Monsters.Add(mob);
        // Spawns one monster per frame rather than all of them in a single frame.
        yield return null;
      }
    }

    // Shows the next slot's timer bar and moves bStart to it, so WaveTimer counts only the running
    // slots. When the next slot is the boss slot on a boss stage, WaveBoss takes over instead of
    // Wave.
    if(_idx < nMaxWaveCount - 1) {
      imgTimer[_idx + 1].gameObject.SetActive(true);
      waves[_idx].bStart = false;
      waves[_idx + 1].bStart = true;
      if(bBossStage && (_idx + 1) == (nMaxWaveCount - 1)) {
        procWave = StartCoroutine(WaveBoss());
      }else {
        procWave = StartCoroutine(Wave(_idx + 1));
      }
    }
  }

  /// <summary>
  /// Waits the boss slot's timer minus warrdt, then shows the warnings for warrdt seconds, so the
  /// boss appears after the full slot timer. For example, a 10 s timer gives 7 s of waiting and 3 s
  /// of warning. It then swaps the music, spawns each boss with a camera shake, runs the last
  /// before-wave action, and hands the bosses to the cinematic and the boss HP bar.
  /// </summary>
  IEnumerator WaveBoss() {
    txtCurWave.text = string.Format("WAVE {0}/{1}", nMaxRealWaveCount, nMaxRealWaveCount);

    var wait = new WaitForSeconds(warrdt);
    var warring = new WaitForSeconds(waves[nMaxWaveCount - 1].fTimer - warrdt);
    yield return warring;
    Warrings[0].gameObject.SetActive(true);
    Warrings[1].gameObject.SetActive(true);
    SoundManager.Instance.Loop("sfx_stage_warning_01", true);
    SoundManager.Instance.Play("sfx_stage_warning_01");
    main.GetComponent<TutorialSceneCtrl>().WarringGlow(warrdt);
    CurrentCinematic.SetStopAction();
    yield return wait;
    Warrings[0].gameObject.SetActive(false);
    Warrings[1].gameObject.SetActive(false);
    SoundManager.Instance.Loop("sfx_stage_warning_01", false);
    SoundManager.Instance.Stop("sfx_stage_warning_01");

    List<GameObject> bosses = new List<GameObject>();

    SoundManager.Instance.Stop("bgm_stage_01");
    SoundManager.Instance.Play("bgm_boss_01");

    List<GameObject> mobs = new List<GameObject>();
    for(int i = 0; i < waves[nMaxWaveCount - 1].liPos.Count; ++i) {
      var ori = liUsingType.Find(
        (o) => {
          return (o.GetComponent<MonsterBase>()).GetType().ToString().Equals(waves[nMaxWaveCount - 1].liTypes[i]);
        });
          
      if(ori.activeInHierarchy == false) ori.SetActive(true);
      var mob = GameObject.Instantiate(ori);
      Type mobType = Type.GetType(waves[nMaxWaveCount - 1].liTypes[i]);

      mob.transform.position = waves[nMaxWaveCount - 1].liPos[i];
      mob.GetComponent<MonsterBase>().info.nState = -1;
      mob.GetComponent<MonsterBase>().LoadData = waves[nMaxWaveCount - 1].liDatas[i];
      mob.GetComponent<MonsterBase>().LoadData.fMaxHP *= 1f;
      mob.GetComponent<MonsterBase>().LoadData.bDirty = true;
      mob.GetComponent<MonsterBase>().vInitPos = waves[nMaxWaveCount - 1].liPos[i];

      var init = mobType.GetMethod("Init");
      init.Invoke(mob.GetComponent(mobType), null);

      main.GetComponent<TutorialSceneCtrl>().Monsters.Add(mob);

      bosses.Add(mob);
      mobs.Add(mob);

      Camera.main.GetComponent<CamCtrl>().Wave(Vector2.left, 0.25f, 0.1f);
      yield return null;
    }

    if(liBeforeWave.Count > 0 && liBeforeWave[liBeforeWave.Count - 1] != null) {
      liBeforeWave[liBeforeWave.Count - 1]();
    }

    CurrentCinematic.SetActors(main.GetComponent<TutorialSceneCtrl>().Player, mobs.ToArray(), BossHP, main.GetComponent<TutorialSceneCtrl>(), this);
    CurrentCinematic.ActionBeforeBattle();

    BossHP.GetComponent<BossHP>().Init(bosses);
  }

  /// <summary>
  /// Slides each slot's bar left from its start x by the elapsed share of that slot's timer. For
  /// example, 5 s into a 10 s slot with a parent 210 wide moves the bar to x - 100. A bar is hidden
  /// when its slot is not running or its time is up. Six slots are tracked on a boss stage and five
  /// otherwise.
  /// </summary>
  IEnumerator WaveTimer() {
    float[] timer = new float[] { 0f, 0f, 0f, 0f, 0f, 0f };
    var x = imgTimer[0].GetComponent<RectTransform>().anchoredPosition.x;
    var size = imgTimer[0].transform.parent.GetComponent<RectTransform>().sizeDelta;
    var realtimer = bBossStage?timer[nMaxWaveCount - 1]:timer[2];
    var realmtimer = bBossStage?waves[nMaxWaveCount - 1].fTimer:waves[2].fTimer;

    int _maxcount = bBossStage?nMaxWaveCount:nMaxWaveCount - 1;

    while(realtimer < realmtimer) {
      for(int i = 0; i < _maxcount; ++i) {
        if(waves[i].bStart) timer[i] += Time.deltaTime;
        else imgTimer[i].gameObject.SetActive(false);

        if(timer[i] < waves[i].fTimer) {
          float per = (timer[i] / waves[i].fTimer);
          var rec = imgTimer[i].gameObject.GetComponent<RectTransform>().anchoredPosition;
          rec.x = x - (per * (size.x - 10));
          imgTimer[i].gameObject.GetComponent<RectTransform>().anchoredPosition = rec;
        }else imgTimer[i].gameObject.SetActive(false);
      }
      yield return null;
    }
  }

  /// <summary>
  /// The five triangles' alphas follow one sine, each a further 45° ahead, so a pulse runs across
  /// them. At 180° per second, one full cycle takes 2 s.
  /// </summary>
  IEnumerator Tris() {
    float timer = 0;
    while(true) {
      float rtimer1 = timer + 180;
      float rtimer2 = timer + 135;
      float rtimer3 = timer + 90;
      float rtimer4 = timer + 45;
      float rtimer5 = timer;
      var ratio1 = Mathf.Sin(rtimer1 * Mathf.Deg2Rad);
      var ratio2 = Mathf.Sin(rtimer2 * Mathf.Deg2Rad);
      var ratio3 = Mathf.Sin(rtimer3 * Mathf.Deg2Rad);
      var ratio4 = Mathf.Sin(rtimer4 * Mathf.Deg2Rad);
      var ratio5 = Mathf.Sin(rtimer5 * Mathf.Deg2Rad);

      imgTri[0].color = new Color(1f, 1f, 1f, ratio1);
      imgTri[1].color = new Color(1f, 1f, 1f, ratio2);
      imgTri[2].color = new Color(1f, 1f, 1f, ratio3);
      imgTri[3].color = new Color(1f, 1f, 1f, ratio4);
      imgTri[4].color = new Color(1f, 1f, 1f, ratio5);

      timer += Time.deltaTime * 180;
      yield return null;
    }
  }
  /// <summary>
  /// Waits until 2.75 s before the slot's timer ends, then shows three number sprites, each
  /// starting 0.55 s after the last, followed by that wave's label. Each number stays visible for
  /// the tween duration.
  /// </summary>
  IEnumerator ProcSecond(int _idx) {
    float dt = 2.75f;
    float dur = Second.GetComponent<UITweenColor>().duration;
    var wait = new WaitForSeconds(dt + dur);
    var during_num = new WaitForSeconds(dur);
    var during_str = new WaitForSeconds(dur + 0.5f);
    var wait1s = new WaitForSeconds(0.55f - dur);
    var waitstr = new WaitForSeconds(0.55f - (dur + 0.5f));
    var warring = new WaitForSeconds(waves[_idx].fTimer - dt);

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
    // The label's tween runs 0.5 s longer, and the same amount is taken off afterwards, so the
    // shared tween goes back to the duration read at the start.
    Second.GetComponent<UITweenColor>().duration += 0.5f;
    Second.GetComponent<UITweenColor>().Restart();
    yield return during_str;
    Second.GetComponent<UITweenColor>().duration -= 0.5f;
    Second.SetActive(false);

    yield return wait;
  }

  /// <summary>
  /// Shows one countdown number on its own, outside the timed sequence. HideSec clears it.
  /// </summary>
  public void ShowSec(int _idx) {
    Second.SetActive(true);
    Second.GetComponent<Image>().overrideSprite = sprWarringSec[_idx];
    Second.GetComponent<RectTransform>().sizeDelta = sprWarringSec[_idx].rect.size;
    Second.GetComponent<UITweenColor>().Restart();
  }

  public void HideSec() {
    Second.SetActive(false);
  }

}
