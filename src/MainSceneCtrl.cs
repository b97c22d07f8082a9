/*
 * Runs one stage of play and its on-screen HUD. Start resets the shared AppData stage flags,
 * starts music and the banner ad, and creates the player; InitAfterPlayerCreate then builds the
 * stage, wires the skill buttons and starts two per-frame coroutines. RefleshPlayerInfo reads
 * PlayerCtrl.info every frame to draw coin, bullet, HP and MP, and to detect defeat (calling
 * Failed) or reaching nWantKillCount, setting AppData.bClearProc so the end is handled once. Clear
 * grants rewards, advances AppData.nCurrentStageNum, saves and shows ClearMsgPopup; Revive undoes
 * a defeat and restarts the polling loop. The hit, low-HP, trap and warning glows all drive the
 * one UITweenColor on imgHit, so their coroutine handles are checked and stopped against each
 * other.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Scene controller that keeps no state of its own between stages; progress, currency and flags are
/// read from and written to the static AppData.
/// </summary>
public class MainSceneCtrl : MonoBehaviour
{
    //! [Inspector] Rank Info
    public Text txtCoin;
    public Text txtHP;
    public Text txtRoon;
    public Text txtStage;
    public Text txtTotalTimer;
    public Text txtBullet;
    public GameObject HWIGState;
    /// <summary>
    /// Each refresh scales the child named "H" on its x axis by the HP ratio, so the object needs
    /// that child.
    /// </summary>
    public GameObject objHPGage;            //! HP게이지
    /// <summary>
    /// Child i is shown while i &lt; nMP; there must be at least info.nMaxMP children.
    /// </summary>
    public GameObject objMPGage;            //! MP게이지
    public Sprite noneSelected;
    public Image imgHit;
    public Image imgDie;
    /// <summary>
    /// Indexed by debuff kind: 0 weapon slow, 1 river slow, 2 reverse, 3 skill lock, 4 lava, as set
    /// by the CautionDebuff_ methods.
    /// </summary>
    public Sprite[] sprDeBuffIcon;
    public GameObject Debuff;

    //! [Inspector] Player Info
    public GameObject Player;
    public GameObject clearfail;
    public GameObject builder;

    //! [Inspector] Skill Slot
    public Image[] imgSlots;
    public Image imgBulletGage;
    /// <summary>
    /// Entries 0 to 2 fire preset skills through CoolDown, and entry 3 is the blink button; each
    /// button's parent must hold the "Cool" overlay objects that CoolDown and SwapSlot look up.
    /// </summary>
    public Button[] skillbuttons;
    public GameObject Slot_swap;
    public GameObject Check_Reload;

    //! [Inspector] etc
    public int nWantKillCount;

    //! [Inspector] Popup (ComboView)
    public GameObject ComboView;
    public GameObject PlayerDieAnim;

    //! [Inspector] Popup (CautionPopup)
    public GameObject CautionPopup;

    //! [Inspector] MiniMap
    public GameObject minimap_s;
    public Button btnMini;

    //! [Inspector] Auto Mode
    public Sprite[] sprAutoButtonOnOff;
    public Sprite[] sprAutoFontOnOff;
    public Image imgButton;
    public Image imgFont;
    public UIColorAction actAutoFontCol;

    //! [Inspector] VPad
    public GameObject VPad;

    //! Hit
    Coroutine procHit;
    /// <summary>
    /// Handles for coroutines that fade imgHit or imgDie. Each is kept so a later effect can stop
    /// it, and each coroutine sets its own handle back to null when it ends, which is how the
    /// others tell it is still running.
    /// </summary>
    Coroutine procDie;
    /// <summary>
    /// Non-null while the low-HP heartbeat glow runs; hit flashes are suppressed during it, and
    /// trap glows stop it first.
    /// </summary>
    Coroutine procEmergency;
    /// <summary>
    /// The running trap countdown or wait started by a CautionDebuff_ method; only one runs at a
    /// time.
    /// </summary>
    Coroutine procDebuff;
    /// <summary>
    /// The YouInTrap glow tied to the current debuff; while set, RefleshPlayerInfo will not start
    /// the low-HP glow.
    /// </summary>
    Coroutine procDebuffGlow;

    public int nMaxMonsterCount = 10;       //! 현재 몬스터수 리프래시를 위한 몬스터 최대 수
    public int nMaxCoinCount = 10;          //! 현재 코인수 리프래시를 위한 코인 최대 수
    public int nMaxBulletCount = 10;        //! 현재 보유 탄수 리프래시를 위한 탄의 최대 수
    public List<GameObject> Monsters = new List<GameObject>();      //! 현재 씬에 있는 몬스터
    public ObjectPool Coins = new ObjectPool();                     //! Once Gain Gold in a Round

    public int nDie = 0;                    //! 이번 스테이지에 몇 번 죽었나

    /// <summary>
    /// Read by Clear for the stage-46 hidden check; stays true unless code outside this class
    /// clears it.
    /// </summary>
    public bool bDontSkill = true;          //! Hidden related No Skill
    /// <summary>
    /// Read by Clear for the stage-90 hidden check, in the same way as bDontSkill.
    /// </summary>
    public bool bDontCloth = true;          //! Hidden related No Cloth

    /// <summary>
    /// Counted up by TotalTimerInStage and compared in Clear with the stored best time for this
    /// stage.
    /// </summary>
    public float fStagePlayTime;            //! get time to clear stage
    //! First clear reward coin per stage
    int [] FirstClearCoin = new int [] { 100, 110, 121, 133, 146, 161, 177, 195, 214, 236,
                                        130, 143, 157, 173, 190, 209, 230, 253, 279, 307,
                                        160, 176, 194, 213, 234, 258, 283, 312, 343, 377,
                                        190, 209, 230, 253, 278, 306, 337, 370, 407, 448,
                                        220, 242, 266, 293, 322, 354, 390, 429, 472, 519,
                                        250, 275, 303, 333, 366, 403, 443, 487, 536, 589,
                                        280, 308, 339, 373, 410, 451, 496, 546, 600, 660,
                                        310, 341, 375, 413, 454, 499, 549, 604, 665, 731,
                                        340, 374, 411, 453, 498, 548, 602, 663, 729, 802,
                                        370, 407, 448, 492, 542, 596, 655, 721, 793, 872};

    public string strBGM = "";         //! now playing BGM;

    void Start()
    {
        // Sets the monster-death sound to full volume, then has the sound source reapply its SFX
        // volume so the change takes effect.
        SoundManager.Instance.SetOriginalVolume("sfx_mon_die_01", 1f);
        SoundManager.Instance.GetComponent<CustomSoundSource>().RefleshSFXVolum();

        string[] Temp = new string[] { "bgm_stage_02", "bgm_stage_02" };
        // Random.Range with int arguments excludes the upper bound, so this picks index 0 or 1.
        strBGM = Temp[Random.Range(0, 2)];
        // Stops the lobby and stage-select music so only the stage BGM plays.
        SoundManager.Instance.Stop("bgm_lobi_01");
        SoundManager.Instance.Stop("bgm_stage_choice_01");
        SoundManager.Instance.Play(strBGM);

        //! [Inspector] Off
        CautionPopup.SetActive(false);
        // Hands the caution popup to ServerlessManager, so server calls made from this scene can
        // show it.
        ServerlessManager.Instance.CautionPopup = CautionPopup;

        // The banner is shown only when ads are not removed, no banner is already up, and the
        // tutorial is not running.
        if(AppData.bDelAD == false)
        {
            if(AdMobManager.Instance.IsShowBanner() == false)
            {
                if(AppData.bTutorial == false)
                    AdMobManager.Instance.ShowBanner();
            }
        }

        //! 보스 액션 초기화
        //! 보스 액션 OFF
        AppData.bBossAction = false;
        //! Auto Mode OFF
        AppData.bAutoMode = false;
        AppData.bCancelBoomAction = false;
        AppData.bBossStopAction = false;
        AppData.bBossActionBeforeBattle = false;
        AppData.bBossActionAfterBattle = false;
        AppData.bCancelBoomAction = false;

        //! 현재 스테이지에서 획득한 골드
        AppData.nGoldInStage = 0;
        //! 현재 스테이지에서의 연킬
        AppData.nComboInStage = -1;
        //! 연킬 초기화
        AppData.prevHitTime = System.DateTime.MinValue;
        AppData.currHitTime = System.DateTime.Now;

        //! 게임 모드 구분
        AppData.eMainMode = AppData.MAIN_MODE.Main_StageMode;

        //! 스테이지 몇 번 죽었나
        nDie = 0;
        //! Player 생성
        //! 네트워크 연결 상태가 아니라는 가정
        if (AppData.bNetMode == false)
        {
            // Builds the player from the item name of the equipped cloth (AppData.nCloth).
            Player = AppData.CreatePlayer(AppData.GetItemData(AppData.nCloth).strName, false);

            Player.GetComponent<PlayerCtrl>().bAuto = false;
            // Manual control is set before Init, and the player is placed at the origin before the
            // stage is built around it.
            Player.GetComponent<PlayerCtrl>().Init();

            Player.transform.position = Vector3.zero;

            // Must come after Player is assigned, because the navigation map, camera and minimap
            // all take Player from here.
            InitAfterPlayerCreate();
        }
        //! [Inspector] Off
        Debuff.SetActive(false);
        HWIGState.SetActive(false);

        // Applies the saved minimap and auto-mode states to the HUD; auto mode was just turned
        // off, so the off sprites show.
        RefleshMinimap();

        RefleshAutoMode();
    }

    /// <summary>
    /// Second half of setup, run once a player exists. It starts the HUD polling loop, plays the
    /// load effect, builds the stage for AppData.nCurrentStageNum, labels it, hooks up the skill
    /// buttons, tells the camera about the player and starts the stage timer.
    /// </summary>
    public void InitAfterPlayerCreate()
    {
        StartCoroutine(RefleshPlayerInfo());

        // Requires a scene object named "LoadEffect" with a ToMainLoadingEffect component.
        GameObject.Find("LoadEffect").GetComponent<ToMainLoadingEffect>().Fire();

        //! 게임 모드 구분
        if(AppData.eMainMode == AppData.MAIN_MODE.Main_StageMode)
        {
            // The stage builder and tile navigation are set up only in stage mode; Start sets that
            // mode just before this runs.
            builder.GetComponent<StageBuilder>().Init(AppData.nCurrentStageNum);
            builder.gameObject.GetComponent<Navigation4Tilemap.Navigation4Tilemap>().initNavigationMap();
            // The navigation map is built first and then given the player's transform to track.
            builder.gameObject.GetComponent<Navigation4Tilemap.Navigation4Tilemap>().player = Player.transform;
        }

        // Turns the flat stage number into chapter and step, ten steps per chapter: stage 23 gives
        // (22/10)+1 = 3 and (22%10)+1 = 3, so "Stage 3-3"; stage 10 gives "Stage 1-10".
        int n_S = ((AppData.nCurrentStageNum - 1) / 10) + 1;
        int n_T = ((AppData.nCurrentStageNum - 1) % 10) + 1;
        txtStage.text = string.Format("Stage {0}-{1}", n_S, n_T);
        //! 스킬 슬롯 초기화
        //! 보유스킬 > 장착스킬 메~~로 설정하여 스킬을 발동케 해야한다..
        //! 현재는 3개의 스킬 버튼이 보유 스킬의 1~3으로 등록 되어있는 상태
        //! 스킬 슬롯
        RefleshSkillSlot();

        //! 1번 스킬 슬롯 등록
        skillbuttons[0].onClick.AddListener(() => { CoolDown(0); });
        skillbuttons[1].onClick.AddListener(() => { CoolDown(1); });
        skillbuttons[2].onClick.AddListener(() => { CoolDown(2); });

        // The blink button has its own handler because its cooldown comes from
        // info.fBlinkCooltime, not from a skill entry.
        skillbuttons[3].onClick.AddListener(() => { OnBlinkCoolTimer(); });

        //! FSM 초기화에 카메라 연동이 필요한 것 같아서 카메라에 한 번 더 해줌..
        Camera.main.gameObject.GetComponent<CamCtrl>().CheckPlayer();

        //! [MiniMap] Player 생성
        AddMiniPlayer(Player);
        
        // ! Stage Total Timer
        StartCoroutine(TotalTimerInStage());
    }

    /// <summary>
    /// Picks the three skill names of the active preset (slots 1 to 3 for preset 0, slots 4 to 6
    /// otherwise) and finds an icon for each by name in SkillStates.Instance.skillicons.
    /// </summary>
    public void RefleshSkillSlot()
    {
        //! [Image] 스킬아이콘
        string[] skillname = new string[3] { "", "", "" };
        //! 현재 프리셋의 스킬슬롯 이미지를 넣어준다.
        if (AppData.nCurrentSkillPreset == 0)
        {
            skillname[0] = AppData.strSkillSlot1;
            skillname[1] = AppData.strSkillSlot2;
            skillname[2] = AppData.strSkillSlot3;
        }
        else
        {
            skillname[0] = AppData.strSkillSlot4;
            skillname[1] = AppData.strSkillSlot5;
            skillname[2] = AppData.strSkillSlot6;
        }

        //! 스킬 아이콘을 받아와서 스킬이름과 같은 이미지 객체를 스킬버튼 Image에 적용
        List<Sprite> ilist = new List<Sprite>(SkillStates.Instance.skillicons);

        // A sprite matches when its name contains the lowercased skill name at a position greater
        // than 0; a name that starts with the skill name does not match. List.Find returns the
        // first match, or null if there is none.
        Sprite spr_1 = ilist.Find((idx) => { return idx.name.IndexOf(skillname[0].ToString().ToLower()) > 0; });
        Sprite spr_2 = ilist.Find((idx) => { return idx.name.IndexOf(skillname[1].ToString().ToLower()) > 0; });
        Sprite spr_3 = ilist.Find((idx) => { return idx.name.IndexOf(skillname[2].ToString().ToLower()) > 0; });

        //! 찾으려는 이름이 없을 경우 보여주는 이미지를 기본 없음 이미지로 대체
        imgSlots[0].overrideSprite = spr_1 != null ? spr_1 : noneSelected;
        imgSlots[1].overrideSprite = spr_2 != null ? spr_2 : noneSelected;
        imgSlots[2].overrideSprite = spr_3 != null ? spr_3 : noneSelected;
    }

    /// <summary>
    /// Fires preset skill _idx (0 to 2) if the player allows it and its cooldown overlay reads
    /// RECHARGED, then starts that overlay's cooldown. Otherwise it only plays the cooldown sound.
    /// </summary>
    public void CoolDown(int _idx)
    {
        //! 오브젝트 찾기
        GameObject coolslot = null;
        // Each preset has its own overlay under the button's parent ("Cool" for preset 0, "Cool
        // (1)" for preset 1), so cooldowns run separately per preset.
        if (AppData.nCurrentSkillPreset == 0)
        {
            coolslot = skillbuttons[_idx].transform.parent.transform.Find("Cool").gameObject;
        }
        else
        {
            coolslot = skillbuttons[_idx].transform.parent.transform.Find("Cool (1)").gameObject;
        }
        //! [TempCode]
        if (Player.GetComponent<PlayerCtrl>().IsFirable(_idx, AppData.nCurrentSkillPreset) &&
            coolslot.GetComponent<SkillCooltime>().nState == (int)SkillCooltime.SKILL_STATE.RECHARGED)
        {
            //! [TempCode]
            float _cooltime = 0.0f;
            // The cooldown length comes from the same preset's skill array that SkillFire will
            // use: Skills for preset 0, Skills_slot2 otherwise.
            if (AppData.nCurrentSkillPreset == 0)
            {
                _cooltime = Player.GetComponent<PlayerCtrl>().Skills[_idx].fCoolTime;
            }
            else
            {
                _cooltime = Player.GetComponent<PlayerCtrl>().Skills_slot2[_idx].fCoolTime;
            }
            //! [Cooltime]
            coolslot.GetComponent<SkillCooltime>().CoolDown(_cooltime);
            //! [Player] Skill Function
            Player.GetComponent<PlayerCtrl>().SkillFire(_idx, AppData.nCurrentSkillPreset);
        }
        else
        {
            SoundManager.Instance.Play("sfx_stage_cooltime_01");
        }
    }

    /// <summary>
    /// Toggles AppData.nCurrentSkillPreset between 0 and 1, swapping which cooldown overlay is
    /// active on each of the three buttons. Does nothing while its own 0.5 s swap cooldown runs.
    /// </summary>
    public void SwapSlot()
    {
        if (Slot_swap.GetComponent<SkillSwapCooltime>().nState == (int)SkillSwapCooltime.SKILL_STATE.RECHARGED)
        {
            //! 프리셋 Switch
            if (AppData.nCurrentSkillPreset == 0)
            {
                AppData.nCurrentSkillPreset = 1;

                // The outgoing preset's overlays are turned Off and the incoming ones On; the Off
                // overlays are not reset here.
                for (int _n = 0; _n < 3; _n++)
                {
                    GameObject coolslot = skillbuttons[_n].transform.parent.transform.Find("Cool").gameObject;
                    GameObject coolslot_2 = skillbuttons[_n].transform.parent.transform.Find("Cool (1)").gameObject;

                    coolslot.GetComponent<SkillCooltime>().Off();
                    coolslot_2.GetComponent<SkillCooltime>().On();
                }
            }
            else
            {
                AppData.nCurrentSkillPreset = 0;

                for (int _n = 0; _n < 3; _n++)
                {
                    GameObject coolslot = skillbuttons[_n].transform.parent.transform.Find("Cool").gameObject;
                    GameObject coolslot_2 = skillbuttons[_n].transform.parent.transform.Find("Cool (1)").gameObject;

                    coolslot.GetComponent<SkillCooltime>().On();
                    coolslot_2.GetComponent<SkillCooltime>().Off();
                }
            }

            // The icons and the "slotN" label follow the new preset: preset 1 shows "slot2".
            RefleshSkillSlot();

            Slot_swap.GetComponentInChildren<Text>().text = string.Format("slot{0}", AppData.nCurrentSkillPreset + 1);
            Slot_swap.GetComponent<SkillSwapCooltime>().CoolDown(0.5f);
        }
    }

    //! 스테이지 누적시간 체크
    IEnumerator TotalTimerInStage()
    {
        //! 초기화
        fStagePlayTime = 0f;

        // Loops until the scene unloads. It also feeds the "stagein100sec" hidden counter with
        // frame time until that counter reaches 100.
        while (true)
        {
            yield return null;

            fStagePlayTime += Time.deltaTime;

            // Minutes and seconds are truncated by the int casts: 125.4 s gives 2.09 min and 5.4
            // s, so "02:05".
            float n_Min = fStagePlayTime / 60f;
            float n_Sec = fStagePlayTime % 60f;
            txtTotalTimer.text = string.Format("{0:00}:{1:00}", (int)n_Min, (int)n_Sec);

            if (HiddenStatus.Instance.GetValue("stagein100sec") < 100)
            {
                HiddenStatus.Instance.AddValue("stagein100sec", Time.deltaTime);
            }
        }
    }

    //! 플레이어 정보 갱신 코루틴
    IEnumerator RefleshPlayerInfo()
    {
        while (true)
        {
            // While Player is null the loop only waits a frame, so the coroutine can start before
            // the player exists.
            if (Player != null)
            {
                PlayerCtrl player = Player.GetComponent<PlayerCtrl>();
                PlayerCtrl.PlayerInfo info = Player.GetComponent<PlayerCtrl>().info;
                
                //! [Text] Coin / Roon / HP
                int n_Bullet = AppData.nMaxBasicAttackCount - AppData.nCurrentBasicAttackCount;
                txtCoin.text = string.Format("{0}", AppData.nGoldInStage);
                txtRoon.text = string.Format("{0}", AppData.nLoonInStage);
                txtBullet.text = string.Format("{0}/{1}", n_Bullet, AppData.nMaxBasicAttackCount);
                imgBulletGage.fillAmount = ((float)n_Bullet / (float)AppData.nMaxBasicAttackCount);

                //! [CautionPopup] Reload?
                Check_Reload.SetActive(player.IsReload_AllBullet());

                //! [GUI] HP
                GameObject tempgage = objHPGage.transform.Find("H").gameObject;
                Vector2 tg_2 = tempgage.transform.localScale;
                // The HP bar is a localScale.x ratio: 45 of 150 HP gives 0.3.
                tg_2.x = ((float)info.fHP / (float)info.fMaxHP);
                txtHP.text = string.Format("{0:N0}/{1:N0}", info.fHP, info.fMaxHP);
                tempgage.transform.localScale = tg_2;
                // At 30% HP or below, the heartbeat glow starts once, taking over from any hit
                // flash. It is skipped while a trap glow holds imgHit; once started, AreYouOk
                // clears the handle when HP rises above 30%.
                if (tg_2.x <= 0.3f && procEmergency == null)
                {
                    if (procDebuffGlow == null)
                    {
                        if (procHit != null)
                            StopCoroutine(procHit);
                        procEmergency = StartCoroutine(AreYouOk());
                    }
                }
                else if (tg_2.x <= 0f && procEmergency != null)
                {
                    StopCoroutine(procEmergency);
                }

                //! [GUI] MP
                for (int i = 0; i < info.nMaxMP; i++)
                {
                    if (i < info.nMP)
                    {
                        objMPGage.transform.GetChild(i).gameObject.SetActive(true);
                    }
                    else if (i >= info.nMP)
                    {
                        objMPGage.transform.GetChild(i).gameObject.SetActive(false);
                    }
                }

                //! [Ratio] HP
                //! 플레이어 쥬금 == 게임 오버
                if (AppData.bClearProc == false && info.fHP <= 0)
                {
                    AppData.bClearProc = true;

                    //! 패배
                    Failed();

                    SoundManager.Instance.Stop("sfx_character_heartbeat_01");
                    
                    // The loop ends here; Revive must start a new RefleshPlayerInfo for the HUD to
                    // update again.
                    break;
                }
                //! 목표 처치 수 달성
                else if (AppData.bClearProc == false && Monsters.Count > 0 && info.nCurrentKillCount >= nWantKillCount)
                {
                    AppData.bClearProc = true;

                    SoundManager.Instance.Stop("sfx_character_heartbeat_01");

                    //! 승리
                    break;
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Shows the combo counter, if a ComboView is assigned.
    /// </summary>
    public void PrintComboView()
    {
        if (ComboView != null)
        {
            ComboView.GetComponent<ComboView>().View();
        }
    }

    //! 게임 클리어
    public void Clear()
    {
        CamReset();
        
        //! 1스테이지 깼을 때만 보상 지급
        if (AppData.GetStageState(AppData.nCurrentStageNum) == (int)TStageData.STATE.Complete)
        {
            //! clear된 스테이지는 uncomplete로 설정
            AppData.SetStageStage(AppData.nCurrentStageNum, (int)TStageData.STATE.Uncomplete);

            //! [Memo]
            //! 현재 스테이지에서 획득한 골드를 제일 최상단에 표시해주려다 보니 ResultPopup.cs의 코인과 
            //! 첫 클리어 골드를 합산함.(이후 MainScene으로 Dirty Code 다시 수정)
            //! 첫 클리어 보상의 골드를 현재 스테이지 획득 골드에 합산
            AppData.nGoldInStage += FirstClearCoin[AppData.nCurrentStageNum - 1];

            //! 100레벨 최초 클리어 에적
            if(AppData.nCurrentStageNum == 100)
                ++ArchiveDatas.dicArchiveParams["stage100clear"];
        }
        //! 보스스테이지
        if ((AppData.nCurrentStageNum % 10) == 0)
        {
            ++ArchiveDatas.dicArchiveParams["bosskill"];

            int _stagenum = AppData.nCurrentStageNum - 1;
            int _stagenum01 = (AppData.nCurrentStageNum / 10) + 1;
            int _stagenum02 = (AppData.nCurrentStageNum % 10) + 1;

            string _key01 = string.Format("stage{0}-{1}", _stagenum01, _stagenum02);
            // This key is seeded with 10 only if its value is not yet above 0.
            if(HiddenStatus.Instance.GetValue(_key01) <= 0)
            {
                HiddenStatus.Instance.AddValue(_key01, 10f);
            }

            //! hidden HP 100%
            if(HiddenStatus.Instance.GetValue("hp100clear_1") < 1 && Player.GetComponent<PlayerCtrl>().info.fHP >= Player.GetComponent<PlayerCtrl>().info.fMaxHP)
            {
                HiddenStatus.Instance.AddValue("hp100clear_1", 1f);
            }
            else if(HiddenStatus.Instance.GetValue("hp100clear_5") < 5 && Player.GetComponent<PlayerCtrl>().info.fHP >= Player.GetComponent<PlayerCtrl>().info.fMaxHP)
            {
                HiddenStatus.Instance.AddValue("hp100clear_5", 1f);
            }
            else if (HiddenStatus.Instance.GetValue("hp100clear_10") < 10 && Player.GetComponent<PlayerCtrl>().info.fHP >= Player.GetComponent<PlayerCtrl>().info.fMaxHP)
            {
                HiddenStatus.Instance.AddValue("hp100clear_10", 1f);
            }

            // Per-chapter boss kill counter, capped at 5: stage 30 gives key "boss5kill_4" since
            // 30/10+1 = 4.
            string _key02 = string.Format("boss5kill_{0}", _stagenum01);
            if (HiddenStatus.Instance.GetValue(_key02) < 5)
            {
                HiddenStatus.Instance.AddValue(_key02, 1f);
            }
        }

        //! 클리어 횟수 증가
        ++ArchiveDatas.dicArchiveParams["stageclear"];
        //! 체력 1 남기고 클리어
        if (HiddenStatus.Instance.GetValue("hp1clear") < 1 && Player.GetComponent<PlayerCtrl>().info.fHP <= 1)
        {
            HiddenStatus.Instance.AddValue("hp1clear", 1f);
        }
        //! 스킬 없이 던전 5-7 클리어
        if (AppData.nCurrentStageNum == 46 && bDontSkill == true && HiddenStatus.Instance.GetValue("noskill5-7clear") < 1)
        {
            HiddenStatus.Instance.AddValue("noskill5-7clear", 1f);
        }
        //! 옷 미치브라우니 입고 던전 9-1 클리어
        if (AppData.nCurrentStageNum == 90 && bDontCloth == true && HiddenStatus.Instance.GetValue("nocloth9-1clear") < 1)
        {
            HiddenStatus.Instance.AddValue("nocloth9-1clear", 1f);
        }

        // A lower play time than the stored record replaces it, and the result popup is told to
        // show a new record.
        float time = (float)AppData.GetStageClearRec(AppData.nCurrentStageNum);
        if (time > fStagePlayTime)
        {
            AppData.SetStageClearRec(AppData.nCurrentStageNum, fStagePlayTime);
            ClearMsgPopup.instance.bNewRec = true;
        }

        CustomFlagUser.Instance.Counting(string.Format("play_stage{0}", AppData.nCurrentStageNum));
        // Stages 1 to 10 are also counted as first-experience events; every stage is counted for
        // retention.
        if(AppData.nCurrentStageNum <= 10)
        {
            CustomFlagUser.Instance.Counting_FirstExp(string.Format("play_stage{0}", AppData.nCurrentStageNum));
            CustomFlagUser.Instance.Counting_Retention(string.Format("play_stage{0}", AppData.nCurrentStageNum));
        }
        else
        {
            CustomFlagUser.Instance.Counting_Retention(string.Format("play_stage{0}", AppData.nCurrentStageNum));
        }

        //! 클리어 하였음으로 다음 스테이지 설정
        AppData.nCurrentStageNum = Mathf.Min(AppData.nMaxStageNum, AppData.nCurrentStageNum + 1);
        if (AppData.GetStageState(AppData.nCurrentStageNum) == (int)TStageData.STATE.Lock)
        {
            AppData.SetStageStage(AppData.nCurrentStageNum, (int)TStageData.STATE.Complete);
        }

        //! 클리어로 획득한 코인을 보유재화로 적용
        AppData.nCoin += AppData.nGoldInStage;

        SoundManager.Instance.Play("sfx_stage_clear_01");

        // HiddenStatus.Reflesh returns the number of new status points earned; any are shown in
        // result slot 1 and added to AppData.nStatusPoint.
        int n_StatusPoint = HiddenStatus.Instance.Reflesh();

        if (n_StatusPoint > 0)
        {
            ClearMsgPopup.instance.nResultCodes[1] = ItemData.nStatusPointID;
            ClearMsgPopup.instance.nResultCounts[1] = n_StatusPoint;
            AppData.nStatusPoint += n_StatusPoint;
        }

        //! 텔미에에 숨겨진 아이템 획득 요청
        if (AppData.CheckHWIGState("hidden_1") == (int)AppData.eHidden.HIDDEN_NONE
            && Player.GetComponent<PlayerCtrl>().bUseAllReload == false)
        {
            SoundManager.Instance.Play("sfx_hidden_reward_01");

            // bUsingCautionPopup is cleared before each server call, so that call does not use the
            // caution popup.
            ServerlessManager.Instance.bUsingCautionPopup = false;
            ServerlessManager.Instance.Update_To_Server_HWIGState("hidden_1", (int)AppData.eHidden.HIDDEN_HAS, null, null);

            AppData.SendPost_LocalToLocal(LocalizedDiscription.GetDiscript("disc_HiddenReward_Title"), "1020 +1/");
            GameObject.Find("postbox").GetComponent<PostBox>().Save_Bin();

            if (AppData.eLoginState != AppData.LOGIN_STATE.LOGIN_GUEST)
            {
                ServerlessManager.Instance.bUsingCautionPopup = false;
                ServerlessManager.Instance.Insert_In_Server_UserPostBoxLasted(null, null);
            }
        }
        // Hidden reward 2 uses the same steps, granted once PlayerCtrl.nFallRiverCount reaches 3
        // or more during this stage.
        if (AppData.CheckHWIGState("hidden_2") == (int)AppData.eHidden.HIDDEN_NONE
            && Player.GetComponent<PlayerCtrl>().nFallRiverCount >= 3)
        {
            ServerlessManager.Instance.bUsingCautionPopup = false;
            ServerlessManager.Instance.Update_To_Server_HWIGState("hidden_2", (int)AppData.eHidden.HIDDEN_HAS, null, null);

            AppData.SendPost_LocalToLocal(LocalizedDiscription.GetDiscript("disc_HiddenReward_Title"), "10 +1/");
            GameObject.Find("postbox").GetComponent<PostBox>().Save_Bin();

            if (AppData.eLoginState != AppData.LOGIN_STATE.LOGIN_GUEST)
            {
                ServerlessManager.Instance.bUsingCautionPopup = false;
                ServerlessManager.Instance.Insert_In_Server_UserPostBoxLasted(null, null);
            }
        }

        // Saves after the stage advance, the coin gain and the hidden states, so these are stored
        // before the popup shows.
        AppData.Save();

        //! 결과창에 코인정보 세팅
        ClearMsgPopup.instance.nResultCodes[0] = ItemData.nCoinID;
        ClearMsgPopup.instance.nResultCounts[0] = AppData.nGoldInStage;
        //! 클리어메세지
        ClearMsgPopup.instance.Show();
    }

    //! 게임 패배
    private void Failed()
    {
        ++nDie;

        CamReset();
        ++ArchiveDatas.dicArchiveParams["stagefailed"];

        SoundManager.Instance.Play("sfx_stage_fail_01");

        int n_StatusPoint = HiddenStatus.Instance.Reflesh();

        if (n_StatusPoint > 0)
        {
            ClearMsgPopup.instance.nResultCodes[1] = ItemData.nStatusPointID;
            ClearMsgPopup.instance.nResultCounts[1] = n_StatusPoint;
            AppData.nStatusPoint += n_StatusPoint;
        }

        PlayerDieAnim.GetComponent<PlayerDieAnim>().Init(Player);
    }

    /// <summary>
    /// Moves the main camera to the position CamPosModulate derives from the player and sets its
    /// orthographic size back to 5.
    /// </summary>
    private void CamReset()
    {
        //! 나왔던 카메라가 다시 들어가는 애니메이션이다. 몇초동안 이걸 보고있어야함.
        Vector3 camTarget = Camera.main.transform.position;

        Camera.main.GetComponent<CamCtrl>().CamPosModulate(ref camTarget, Player.transform.position);
        Camera.main.transform.position = camTarget;
        Camera.main.orthographicSize = 5;
    }

    public void Revive()
    {
        StartCoroutine(ProcRevive());
    }

    /// <summary>
    /// Revives the player after a three-step countdown: the game is frozen with timeScale 0, so
    /// realtime waits are used, and each step shows for 0.9 s and hides for 0.1 s. It then restores
    /// full HP, clears the end and pause flags, clears the red glows and restarts
    /// RefleshPlayerInfo, which had exited on death.
    /// </summary>
    IEnumerator ProcRevive()
    {
        Time.timeScale = 0;

        for (int i = 0; i < 3; i++)
        {
            builder.GetComponent<StageBuilder>().ShowSec(i);
            yield return new WaitForSecondsRealtime(0.9f);
            builder.GetComponent<StageBuilder>().HideSec();
            yield return new WaitForSecondsRealtime(0.1f);
        }

        Time.timeScale = 1;
        // HP must be full before bClearProc is cleared; otherwise the restarted loop would see HP
        // 0 and fail again.
        Player.GetComponent<PlayerCtrl>().info.fHP = Player.GetComponent<PlayerCtrl>().info.fMaxHP;

        AppData.bClearProc = false;
        AppData.bPause = false;

        // The hit tween is switched off and its coroutine stopped, and a running heartbeat is
        // stopped, so no red glow carries over.
        UITweenColor col = imgHit.GetComponent<UITweenColor>();
        col.enabled = false;
        if (procHit != null)
            StopCoroutine(procHit);
        if (procEmergency != null)
            StopEmergency();

        StartCoroutine(RefleshPlayerInfo());
    }

    /// <summary>
    /// Blink uses button 3 and its "Cool" overlay in both presets. Readiness is checked with the
    /// current preset, but the skill always fires under the Basic preset.
    /// </summary>
    public void OnBlinkCoolTimer()
    {
        //! 오브젝트 찾기
        GameObject coolslot = null;

        coolslot = skillbuttons[3].transform.parent.transform.Find("Cool").gameObject;
        //! [TempCode]
        if (Player.GetComponent<PlayerCtrl>().IsFirable(3, AppData.nCurrentSkillPreset) &&
            coolslot.GetComponent<SkillCooltime>().nState == (int)SkillCooltime.SKILL_STATE.RECHARGED)
        {
            //! [TempCode]
            float _cooltime = 0.0f;

            _cooltime = Player.GetComponent<PlayerCtrl>().info.fBlinkCooltime;
            //! [Cooltime]
            coolslot.GetComponent<SkillCooltime>().CoolDown(_cooltime);
            //! [Player] Skill Function
            Player.GetComponent<PlayerCtrl>().SkillFire(3, (int)AppData.SKILL_PRESET.Basic);
        }
        else
        {
            SoundManager.Instance.Play("sfx_stage_cooltime_01");
        }
    }

    /// <summary>
    /// A hit flash starts only when the imgHit tween is idle and no low-HP glow runs, so hits never
    /// cut into the heartbeat or a trap glow.
    /// </summary>
    public void OnHitUIAnim()
    {
        if (imgHit.GetComponent<UITweenColor>().enabled == false)
        {
            if (procEmergency == null)
            {
                procHit = StartCoroutine(HitUIProc());
            }
        }
    }

    /// <summary>
    /// A new flash starts only when the imgDie tween is idle, so kills in quick succession do not
    /// restart the flash.
    /// </summary>
    public void OnMobDieUIAnim()
    {
        if (imgDie.GetComponent<UITweenColor>().enabled == false)
        {
            procDie = StartCoroutine(MobDieUIProc());
        }
    }

    //! [Coroutine] 몬스터 죽었을 때
    IEnumerator MobDieUIProc()
    {
        // Starts a 0.1 s white fade to clear on imgDie, waits twice that, then switches the tween
        // off and leaves the image fully transparent.
        UITweenColor col = imgDie.GetComponent<UITweenColor>();
        col.duration = 0.1f;
        col.enabled = true;
        col.startColor = Color.white;
        col.endColor = new Color(1, 1, 1, 0);
        col.Restart();

        // Scaled time is used, so a frozen game (timeScale 0) holds the flash on screen.
        yield return new WaitForSeconds(col.duration * 2);

        col.enabled = false;

        Color ori = new Color(1, 1, 1, 0);
        imgDie.color = ori;

        procDie = null;
    }

    //! [Coroutine] 몬스터 공격받았을 때
    IEnumerator HitUIProc()
    {
        // Same pattern in red on imgHit: a 0.1 s fade, a 0.2 s wait, then transparent red.
        UITweenColor col = imgHit.GetComponent<UITweenColor>();
        col.duration = 0.1f;
        col.enabled = true;
        col.startColor = Color.red;
        col.endColor = new Color(1, 0, 0, 0);
        col.Restart();

        yield return new WaitForSeconds(col.duration * 2);

        col.enabled = false;

        Color ori = new Color(1, 0, 0, 0);
        imgHit.color = ori;

        procHit = null;
    }

    //! [Coroutine] HP 30%
    IEnumerator AreYouOk()
    {
        // A slower 1 s red tween plus a looping heartbeat. It polls each frame until HP is above
        // 30%, then stops both and clears procEmergency.
        UITweenColor col = imgHit.GetComponent<UITweenColor>();
        col.duration = 1.0f;
        col.enabled = true;
        col.startColor = Color.red;
        col.endColor = new Color(1, 0, 0, 0);
        col.Restart();

        SoundManager.Instance.Loop("sfx_character_heartbeat_01", true);
        SoundManager.Instance.Play("sfx_character_heartbeat_01");

        while (true)
        {
            yield return null;

            // Player is fetched every frame, so the ratio always reflects current HP.
            PlayerCtrl player = Player.GetComponent<PlayerCtrl>();
            float ratio = (float)player.info.fHP / (float)player.info.fMaxHP;

            if (ratio > 0.30f)
            {
                break;
            }
        }
        SoundManager.Instance.Loop("sfx_character_heartbeat_01", false);
        SoundManager.Instance.Stop("sfx_character_heartbeat_01");

        col.enabled = false;

        Color ori = new Color(1, 0, 0, 0);
        imgHit.color = ori;

        procEmergency = null;
    }

    //! [Coroutine] YouInTrap
    IEnumerator YouInTrap(float _during, System.Func<bool> _func)
    {
        UITweenColor col = imgHit.GetComponent<UITweenColor>();
        col.duration = 1.0f;
        col.enabled = true;
        col.startColor = Color.red;
        col.endColor = new Color(1, 0, 0, 0);
        col.Restart();

        //! _during != -1 -> Sec
        if (_during != -1)
        {
            yield return new WaitForSeconds(_during);
        }
        //! _during == -1 -> wait for _func
        else
        {
            // WaitUntil needs a non-null predicate on this path; only the lava and river callers
            // pass -1.
            yield return new WaitUntil(_func);
        }

        col.enabled = false;
        Color ori = new Color(1, 0, 0, 0);
        imgHit.color = ori;

        procDebuffGlow = null;
    }

    //! [Awake] YouInTrap
    public void StopDebuffGlow()
    {
        UITweenColor col = imgHit.GetComponent<UITweenColor>();
        col.enabled = false;
        Color ori = new Color(1, 0, 0, 0);
        imgHit.color = ori;

        if (procDebuffGlow != null)
        {
            StopCoroutine(procDebuffGlow);
            procDebuffGlow = null;
        }
    }

    /// <summary>
    /// Plays a red glow for _timer seconds at three times the tween's current duration, then
    /// restores that duration; this coroutine's handle is not kept, so StopDebuffGlow does not stop
    /// it.
    /// </summary>
    public void WarringGlow(float _timer)
    {
        StartCoroutine(WarringGlowProc(_timer));
    }

    //! [Coroutine] 
    IEnumerator WarringGlowProc(float _timer)
    {
        UITweenColor col = imgHit.GetComponent<UITweenColor>();
        float orid = col.duration;

        col.enabled = true;
        col.duration = orid * 3;
        col.startColor = Color.red;
        col.endColor = new Color(1, 0, 0, 0);
        col.Restart();

        yield return new WaitForSeconds(_timer);

        col.enabled = false;
        col.duration = orid;
        Color ori = new Color(1, 0, 0, 0);
        imgHit.color = ori;
    }

    /// <summary>
    /// Flips the stored minimap-open flag and moves the panel to match.
    /// </summary>
    public void OnBtnMiniMap()
    {
        AppData.bMinimap = !AppData.bMinimap;

        RefleshMinimap();
    }

    /// <summary>
    /// Opened: panel at x -7.22, arrow at 0°, button at x 217.7. Closed: panel at x -9.83, arrow
    /// turned 180°, button at x 32.3.
    /// </summary>
    public void RefleshMinimap()
    {
        GameObject arr_obj = minimap_s.transform.Find("Cover").Find("arr").gameObject;

        if (AppData.bMinimap == true)
        {
            minimap_s.transform.localPosition = new Vector3(-7.22f, 2.46f, 100);
            arr_obj.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);

            btnMini.GetComponent<RectTransform>().anchoredPosition = new Vector2(217.7f, 174.7001f);
        }
        else
        {
            minimap_s.transform.localPosition = new Vector3(-9.83f, 2.46f, 100);
            arr_obj.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 180.0f);

            btnMini.GetComponent<RectTransform>().anchoredPosition = new Vector2(32.3f, 174.7001f);
        }
    }

    /// <summary>
    /// Toggles auto mode. On boss stages (stage number a multiple of 10) this is allowed only while
    /// the stage state is Uncomplete; in any other state a caution message shows instead. Normal
    /// stages always toggle.
    /// </summary>
    public void OnOffAutoMode()
    {
        bool autooff = false;
        if ((AppData.nCurrentStageNum % 10) == 0) //! 드레곤 스테이지니?
        {
            if (AppData.GetStageState(AppData.nCurrentStageNum) == (int)TStageData.STATE.Uncomplete) //! 클리어를 하니?
            {
                autooff = true;
            }
            else //! 재도전
            {
                MainSceneMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_CantAutoMode_Caution"), null, null, true);
            }
        }
        else //! 일반 스테이지
        {
            autooff = true;
        }


        if (autooff)
        {
            // AppData.bAutoMode and the player's auto routine are switched together, then the
            // button art is refreshed.
            if (AppData.bAutoMode == true)
            {
                AppData.bAutoMode = false;
                Player.GetComponent<PlayerCtrl>().StopAutoStage();
            }
            else
            {
                AppData.bAutoMode = true;
                Player.GetComponent<PlayerCtrl>().StartAutoStage();
            }

            RefleshAutoMode();
        }

        // Runs on every press, whether or not auto mode changed, and hides the virtual pad when
        // bMoveVPad is set.
        if(AppData.bMoveVPad == true)
        {
            VPad.SetActive(false);
        }
    }

    /// <summary>
    /// Index 1 of the sprite arrays is the off art and index 0 the on art; the font image is
    /// resized to its sprite's texture size, and the colour effect runs only while auto mode is on.
    /// </summary>
    public void RefleshAutoMode()
    {
        if (AppData.bAutoMode == false)
        {
            imgButton.overrideSprite = sprAutoButtonOnOff[1];

            imgFont.overrideSprite = sprAutoFontOnOff[1];
            imgFont.gameObject.GetComponent<RectTransform>().sizeDelta = sprAutoFontOnOff[1].textureRect.size;

            actAutoFontCol.Stop();
            actAutoFontCol.gameObject.SetActive(false);
        }
        else
        {
            imgButton.overrideSprite = sprAutoButtonOnOff[0];

            imgFont.overrideSprite = sprAutoFontOnOff[0];
            imgFont.gameObject.GetComponent<RectTransform>().sizeDelta = sprAutoFontOnOff[0].textureRect.size;

            actAutoFontCol.gameObject.SetActive(true);
            actAutoFontCol.Play(true);
        }
    }

    /// <summary>
    /// Each AddMini method spawns a marker prefab from Resources under minimap_s and sets its
    /// target to follow and its board.
    /// </summary>
    public void AddMiniPlayer(GameObject _player)
    {
        GameObject board = minimap_s;
        GameObject shape = Instantiate(Resources.Load<GameObject>("Prefabs/Minimap/MiniPlayer_S"), board.transform);
        shape.GetComponent<MiniMapTracker_S>().Target = _player;
        shape.GetComponent<MiniMapTracker_S>().Board = board;
    }

    public void AddMiniMob(GameObject _mob)
    {
        GameObject board = minimap_s;
        GameObject shape = Instantiate(Resources.Load<GameObject>("Prefabs/Minimap/MiniMob_S"), board.transform);
        shape.GetComponent<MiniMapTracker_S>().Target = _mob;
        shape.GetComponent<MiniMapTracker_S>().Board = board;
    }

    public void AddMiniBoss(GameObject _boss)
    {
        GameObject board = minimap_s;
        GameObject shape = Instantiate(Resources.Load<GameObject>("Prefabs/Minimap/MiniBoss_S"), board.transform);
        shape.GetComponent<MiniMapTracker_S>().Target = _boss;
        shape.GetComponent<MiniMapTracker_S>().Board = board;
    }

    /// <summary>
    /// Each CautionDebuff method first ends any running debuff, then shows the banner with its own
    /// icon and text and starts its coroutine. The weapon debuff counts down 1 s.
    /// </summary>
    public void CautionDebuff_wep()
    {
        StopCautionDebuff();
        Debuff.SetActive(true);
        Image img = Debuff.GetComponentInChildren<Image>();
        Text txt = Debuff.GetComponentInChildren<Text>();
        img.overrideSprite = sprDeBuffIcon[0];
        txt.text = string.Format(LocalizedDiscription.GetDiscript("disc_Trap_Slow"));
        procDebuff = StartCoroutine(ProcCautionDebuff_wep(txt, 1));
    }
    /// <summary>
    /// The river slow has no fixed time; the banner stays until PlayerCtrl.info.bSlow turns false.
    /// </summary>
    public void CautionDebuff_slow()
    {
        StopCautionDebuff();
        Debuff.SetActive(true);
        Image img = Debuff.GetComponentInChildren<Image>();
        Text txt = Debuff.GetComponentInChildren<Text>();
        img.overrideSprite = sprDeBuffIcon[1];
        txt.text = string.Format(LocalizedDiscription.GetDiscript("disc_Trap_River"));
        procDebuff = StartCoroutine(ProcCautionDebuff_slow());
    }
    /// <summary>
    /// The reverse debuff counts down 3 s.
    /// </summary>
    public void CautionDebuff_reverse()
    {
        
        StopCautionDebuff();
        Debuff.SetActive(true);
        Image img = Debuff.GetComponentInChildren<Image>();
        Text txt = Debuff.GetComponentInChildren<Text>();
        img.overrideSprite = sprDeBuffIcon[2];
        txt.text = string.Format(LocalizedDiscription.GetDiscript("disc_Trap_Reverse"));
        procDebuff = StartCoroutine(ProcCautionDebuff_reverse(txt, 3));
    }
    /// <summary>
    /// The skill lock counts down 5 s.
    /// </summary>
    public void CautionDebuff_lockskill()
    {
        StopCautionDebuff();
        Debuff.SetActive(true);
        Image img = Debuff.GetComponentInChildren<Image>();
        Text txt = Debuff.GetComponentInChildren<Text>();
        img.overrideSprite = sprDeBuffIcon[3];
        txt.text = string.Format(LocalizedDiscription.GetDiscript("disc_Trap_LockSkill"));
        procDebuff = StartCoroutine(ProcCautionDebuff_lockskill(txt, 5));
    }
    /// <summary>
    /// The lava debuff stays until PlayerCtrl.info.bInLava turns false.
    /// </summary>
    public void CautionDebuff_burn()
    {
        StopCautionDebuff();
        Debuff.SetActive(true);
        Image img = Debuff.GetComponentInChildren<Image>();
        Text txt = Debuff.GetComponentInChildren<Text>();
        img.overrideSprite = sprDeBuffIcon[4];
        txt.text = string.Format(LocalizedDiscription.GetDiscript("disc_Trap_Lava"));
        procDebuff = StartCoroutine(ProcCautionDebuff_flame());
    }
    /// <summary>
    /// Stops the countdown, then the glow, then hides the banner. Safe to call with nothing
    /// running.
    /// </summary>
    public void StopCautionDebuff()
    {
        if (procDebuff != null)
            StopCoroutine(procDebuff);
        StopDebuffGlow();
        procDebuff = null;
        Debuff.SetActive(false);
    }

    /// <summary>
    /// Shows the given text in the hidden-reward label and plays its colour effect; nothing here
    /// hides the label again.
    /// </summary>
    public void PrintHidden(string _text)
    {
        HWIGState.SetActive(true);
        HWIGState.GetComponent<Text>().text = _text;
        HWIGState.GetComponent<UITextColorAction>().Play(true);
    }

    /// <summary>
    /// Callers check procEmergency first, because StopCoroutine needs the handle. The looping
    /// heartbeat is turned off and stopped with it.
    /// </summary>
    private void StopEmergency()
    {
        StopCoroutine(procEmergency);
        procEmergency = null;
        SoundManager.Instance.Loop("sfx_character_heartbeat_01", false);
        SoundManager.Instance.Stop("sfx_character_heartbeat_01");
    }

    /// <summary>
    /// Countdown shared by the weapon, reverse and lock debuffs. It stops any heartbeat, starts a
    /// matching timed glow, and each frame shows the time left. The "00" format rounds to whole
    /// seconds, so 2.4 s left reads "02".
    /// </summary>
    IEnumerator ProcCautionDebuff_wep(Text _txt, float _during)
    {
        float timer = 0;
        float mtimer = _during;
        if (procEmergency != null)
            StopEmergency();
        procDebuffGlow = StartCoroutine(YouInTrap(_during, null));
        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            _txt.text = string.Format("{0} {1:00}{2}.", LocalizedDiscription.GetDiscript("disc_Trap_Slow"),
                mtimer - timer, LocalizedDiscription.GetDiscript("disc_Timer_Second"));
        }
        StopDebuffGlow();
        Debuff.SetActive(false);
        procDebuff = null;
    }
    IEnumerator ProcCautionDebuff_reverse(Text _txt, float _during)
    {
        float timer = 0;
        float mtimer = _during;
        if (procEmergency != null)
            StopEmergency();
        procDebuffGlow = StartCoroutine(YouInTrap(_during, null));
        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            _txt.text = string.Format("{0} {1:00}{2}.", LocalizedDiscription.GetDiscript("disc_Trap_Reverse"),
                mtimer - timer, LocalizedDiscription.GetDiscript("disc_Timer_Second"));
        }
        StopDebuffGlow();
        Debuff.SetActive(false);
        procDebuff = null;
    }
    IEnumerator ProcCautionDebuff_lockskill(Text _txt, float _during)
    {
        float timer = 0;
        float mtimer = _during;
        if (procEmergency != null)
            StopEmergency();
        procDebuffGlow = StartCoroutine(YouInTrap(_during, null));
        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            _txt.text = string.Format("{0} {1:00}{2}.", LocalizedDiscription.GetDiscript("disc_Trap_LockSkill"),
                mtimer - timer, LocalizedDiscription.GetDiscript("disc_Timer_Second"));
        }
        StopDebuffGlow();
        Debuff.SetActive(false);
        procDebuff = null;
    }
    /// <summary>
    /// Stops any heartbeat, then waits on the same not-slowed predicate as its glow before clearing
    /// the banner.
    /// </summary>
    IEnumerator ProcCautionDebuff_slow()
    {
        if (procEmergency != null)
            StopEmergency();
        System.Func<bool> func = () => !Player.GetComponent<PlayerCtrl>().info.bSlow;
        procDebuffGlow = StartCoroutine(YouInTrap(-1, func));
        yield return new WaitUntil(func);
        StopDebuffGlow();
        Debuff.SetActive(false);
        procDebuff = null;
    }
    /// <summary>
    /// Same as the river wait, but ends when the player leaves lava.
    /// </summary>
    IEnumerator ProcCautionDebuff_flame()
    {
        if (procEmergency != null)
            StopEmergency();
        System.Func<bool> func = () => !Player.GetComponent<PlayerCtrl>().info.bInLava;
        procDebuffGlow = StartCoroutine(YouInTrap(-1, func));
        yield return new WaitUntil(func);
        StopDebuffGlow();
        Debuff.SetActive(false);
        procDebuff = null;
    }

    /// <summary>
    /// When the app goes to the background, opens the pause popup unless it is already open.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause == true && PausePopup.instance.bEnable == false)
        {
            PausePopup.instance.Show();
        }
    }

    /// <summary>
    /// Stores the quit time from GameTime and saves with OnlySave rather than Save.
    /// </summary>
    private void OnApplicationQuit()
    {
        AppData.SaveLastedTime(GameTime.Now);
        AppData.OnlySave();
    }
}
