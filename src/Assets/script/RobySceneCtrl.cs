/*
 * Drives the lobby scene: it sets up music, tracking, the server caution popup and game-mode
 * flags, then builds the player, pooled treasure boxes and goblins, and runs a per-frame loop that
 * mirrors AppData into the HUD and badge markers. The lobby's startup popups (event, bug report,
 * special and normal daily check, offline gold) run one after another through ProcPopups, each
 * waiting for its popup's nState to reach 2. A ten-step tutorial script in actTutoDisc is advanced
 * by NextTutoDisc, and its final step leads to the present popup and then to ProcPopups. Buttons
 * open popups, switch scenes through the loading scene, and chain ServerlessManager calls to save
 * or restore the account. Local data is saved on pause and quit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MoreMountains.NiceVibrations;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;

using NaughtyAttributes;
using static AppData;

public class RobySceneCtrl : MonoBehaviour
{
    public Text txtCoin;
    public Text txtRuby;
    public Text txtNick;
    public Text txtRP;
    public Text txtWBRank;
    public Text txtDouble;

    public Button btnStatus;

    public Button btnInfo;

    public GameObject postcheck;
    public GameObject archcheck;

    public GameObject CautionServer;
    public GameObject Player;

    public GameObject postbox;

    public GameObject tutomark;
    public GameObject Focus;
    Material matFocus;

    public GameObject TutoDisc;
    public GameObject TutoPresentPopup;

    public GameObject DailyBtn;
    public GameObject SDailyBtn;
    public GameObject EventBtn;
    public GameObject PackBtn;

    public GameObject LobbyBoxArea;
    public GameObject LobbyBox_Gage;
    public GameObject LobbyBox_Glow;

    public Text txtTemp;

    /// <summary>
    /// Index of the next actTutoDisc step to run; NextTutoDisc increments it, so each step runs at
    /// most once per scene.
    /// </summary>
    private int nTutoDiscIdx;
    /// <summary>
    /// Ordered tutorial steps built in Start; each entry moves the focus cut-out and sets the
    /// description text, and the last one ends the tutorial.
    /// </summary>
    System.Action[] actTutoDisc;

    /// <summary>
    /// Handle of the running ProcOnLobbyBox coroutine, or null when no unlock is in progress; it is
    /// the guard that makes UnlockBox start at most one reward sequence and keeps
    /// AutoLobbyBoxDispose and FuckingScaleBug from acting during one.
    /// </summary>
    Coroutine procUnLockbox;

    /// <summary>
    /// Pool sizes: boxes use nMaxBoxCount, while both the goblin and drop pools use nMaxMobCount,
    /// so that each goblin can be paired with a drop.
    /// </summary>
    public int nMaxBoxCount = 10;
    public int nMaxMobCount = 10;
    /// <summary>
    /// Min/max ranges for random spawn positions; Random.Range with floats is inclusive, so spawns
    /// fall in x -6..6 and y -5..5 by default.
    /// </summary>
    public Vector2 vSpawnRangeX = new Vector2(-6f, 6f);
    public Vector2 vSpawnRangeY = new Vector2(-5f, 5f);

    /// <summary>
    /// Buttons that the tutorial locks and unlocks by index; AllLock and LockTouch address entries
    /// by position, so their order in the inspector matters.
    /// </summary>
    public List<Button> liTouchable = new List<Button>();

    /// <summary>
    /// Pools for lobby boxes, goblin drops and goblins, filled in AfterLoad and emptied and
    /// refilled by JupJup.
    /// </summary>
    [SerializeField] public ObjectPool boxs = new ObjectPool();
    [SerializeField] public ObjectPool drops = new ObjectPool();
    [SerializeField] public ObjectPool mobs = new ObjectPool();

    private void Start()
    {
        // Turns the caution popup off before the state request so this load does not show it.
        ServerlessManager.Instance.bUsingCautionPopup = false;
        ServerlessManager.Instance.Load_From_Server_HWIGState();

        // bgm
        SoundManager.Instance.Play("bgm_lobi_01");

        // igaworks
        IgaworksManager.Instance.FirstTimeExperience("home");
        IgaworksManager.Instance.Retention("home");

        // server caution popup
        CautionServer.SetActive(false);
        // The popup is hidden first and then handed to ServerlessManager, which keeps it for its
        // own use.
        ServerlessManager.Instance.CautionPopup = CautionServer;

        // game mode
        AppData.bNetMode = false;
        AppData.eMainMode = AppData.MAIN_MODE.Main_Lobby;
        AppData.eLobbyState = AppData.LOBBY_STATE.Lobby_Main;

        // focus
        matFocus = Focus.GetComponent<Image>().material;

        // tuto
        tutomark.GetComponent<UIPositionAction>().actAfter.AddListener(() =>
        {
            SoundManager.Instance.Play("sfx_tutorial_guide_01");
        });
        tutomark.SetActive(false);
        Focus.SetActive(false);
        TutoDisc.SetActive(false);
        TutoPresentPopup.SetActive(false);

        // disc
        actTutoDisc = new System.Action[]
        {
            () =>
            {
                SetFocusUI(new Vector2(0.12f, -2.63f), new Vector2(2.2f, 4f));
                // The first scripted step turns on the check mark that AfterLoad hid for the
                // opening screen.
                TutoDisc.transform.Find("check").gameObject.SetActive(true);
                SetDisc(LocalizedDiscription.GetDiscript("disc_Tuto_Lobby2"),
                        Vector2.zero, new Vector2(1000f,100f)); 
            },
            () =>
            {
                SetFocusUI(new Vector2(-0.51f, -4.25f), new Vector2(1.4f, 5f));
                SetDisc(LocalizedDiscription.GetDiscript("disc_Tuto_Lobby3"),
                        Vector2.zero, new Vector2(1000f, 100f));
            },
            () =>
            {
                SetFocusUI(new Vector2(0.075f, -0.1f), new Vector2(6.5f, 3.6f));
                SetDisc(LocalizedDiscription.GetDiscript("disc_Tuto_Lobby4"),
                        Vector2.zero, new Vector2(1000f, 100f));
            },
            () =>
            {
                SetFocusUI(new Vector2(-0.65f, -0.01f), new Vector2(7.2f, 4.2f));
                SetDisc(LocalizedDiscription.GetDiscript("disc_Tuto_Lobby5"),
                        Vector2.zero, new Vector2(1000f, 100f));
            },
            () =>
            {
                SetFocusUI(new Vector2(-1.37f, -0.01f), new Vector2(7.2f, 4.2f));
                SetDisc(LocalizedDiscription.GetDiscript("disc_Tuto_Lobby6"),
                        Vector2.zero, new Vector2(1000f, 100f));
            },
            () =>
            {
                SetFocusUI(new Vector2(-2.09f, -0.01f), new Vector2(7.2f, 4.2f));
                SetDisc(LocalizedDiscription.GetDiscript("disc_Tuto_Lobby7"),
                        Vector2.zero, new Vector2(1000f, 100f));
            },
            () =>
            {
                SetFocusUI(new Vector2(-2.81f, -0.01f), new Vector2(7.2f, 4.2f));
                SetDisc(LocalizedDiscription.GetDiscript("disc_Tuto_Lobby8"),
                        Vector2.zero, new Vector2(1000f, 100f));
            },
            () =>
            {
                SetFocusUI(new Vector2(-1.1f, 0f), new Vector2(2f, 4.2f));
                SetDisc(LocalizedDiscription.GetDiscript("disc_Tuto_Lobby9"),
                        Vector2.zero, new Vector2(1000f, 100f));
            },
            () =>
            {
                // Zero tiling for this step, after which the text is left-aligned for the longer
                // closing message.
                SetFocusUI(Vector2.zero, Vector2.zero);
                Text txt = TutoDisc.GetComponentInChildren<Text>();
                txt.alignment = TextAnchor.MiddleLeft;
                SetDisc(LocalizedDiscription.GetDiscript("disc_Tuto_Lobby10"),
                        Vector2.zero, new Vector2(1000f, 100f));
            },
            () =>
            {
                IgaworksManager.Instance.FirstTimeExperience("tutorial");

                // Setting the previous mode to title makes ProcPopups, which starts after the
                // present popup closes, run CheckOfflineGold.
                AppData.ePrevMainMode = AppData.MAIN_MODE.Main_Tittle;
                AppData.nRuby += 10;

                AppData.strCreateDate = GameTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                AppData.Save();

                StopFocusUI();
                AllUnLock();
                TutoDisc.SetActive(false);

                if (AppData.eLoginState != LOGIN_STATE.LOGIN_NONE)
                {//로그인 상태
                    ServerlessManager.Instance.bUsingCautionPopup = false;
                    ServerlessManager.Instance.Update_In_Server_UserInfomation();

                    ServerlessManager.Instance.bUsingCautionPopup = false;
                    ServerlessManager.Instance.Insert_In_Server_UserADDate();
                }

                OnTutorialPresent();
            }
        };

        // Picks and lays out a random tip; GetTip itself also starts the scroll animation.
        GetTip();
        if (txtTip != null)
        {
            txtTip.gameObject.GetComponent<UIPositionAction>().Play(true);
        }

        // Outside the Korean locale the event button group is stopped and hidden, which also makes
        // AfterLoad skip the event button animation because activeSelf is false.
        if (LocalizedDiscription.eType != LocalizedDiscription.Local_Type.Local_Kor)
        {
            EventBtn.transform.parent.gameObject.GetComponent<UIScaleAction>().Stop();
            EventBtn.GetComponent<UIScaleAction>().Stop();
            EventBtn.transform.parent.gameObject.SetActive(false);
        }

        LobbyBoxArea.SetActive(false);

        // Init must come after the tutorial array and focus material are set, since AfterLoad may
        // use both.
        Init();

        // Starts the periodic currency sync for the whole time the lobby is loaded.
        StartCoroutine(AutoSaver());
    }

    /// <summary>
    /// Shows the startup popups one after another; each WaitUntil holds until that popup's nState
    /// reaches 2, which the Auto*Show methods also set directly when they skip a popup, so a
    /// skipped popup does not block the chain.
    /// </summary>
    IEnumerator ProcPopups()
    {
        if (LocalizedDiscription.eType == LocalizedDiscription.Local_Type.Local_Kor)
        {
            AutoOpenEventShow();
            yield return new WaitUntil(() => OpenEventPopup.instance.nState == 2);
            AutoBugReportEventShow();
            yield return new WaitUntil(() => BugReportPopup.instance.nState == 2);
        }

        System.DateTime curr = GameTime.Now;
        // Daily checks run when the stored view date is unset or its day-of-month differs from
        // today; for example a stored day of 4 and a current day of 5 runs them.
        if (AppData.DailyView_Once.Equals(System.DateTime.MinValue) || 
            curr.Day != AppData.DailyView_Once.Day)
        {
            // Clears the stored view date before showing the popups.
            AppData.DailyView_Once = System.DateTime.MinValue;
            OnBtnSpecialDailyCheck();
            yield return new WaitUntil(() => SpecialDateCheckPopup.instance.nState == 2);
            OnDateCheck();
            yield return new WaitUntil(() => DateCheckPopup.instance.nState == 2);
        }

        // Offline gold is only credited when the lobby was entered from the title screen.
        if (AppData.ePrevMainMode == MAIN_MODE.Main_Tittle)
        {
            CheckOfflineGold();
        }
    }
    /// <summary> event
    /// 숨겨진 보물상자
    /// </summary>
    public void HiddenBox()
    {
        SoundManager.Instance.Play("sfx_hidden_reward_01");
        HiddenBoxResultPopup.instance.Show();
    }
    /// <summary> event
    /// 로비 보물상자 입장
    /// </summary>
    public void OnLobbyBoxArea()
    {
        // Opens the box overlay with an empty gauge and a reset glow, and starts a 5-second timer
        // that closes it again unless an unlock has begun by then.
        LobbyBoxArea.SetActive(true);
        LobbyBox_Glow.GetComponent<UIColorAction>().ReSet();
        LobbyBox_Gage.GetComponent<Image>().fillAmount = 0f;
        StartCoroutine(AutoLobbyBoxDispose());
    }
    /// <summary> event
    /// 로비 보물상자 퇴장
    /// </summary>
    public void OffLobbyBoxArea()
    {
        LobbyBoxArea.SetActive(false);
        // Stops an unlock that is still waiting and clears the handle, so a later UnlockBox can
        // start a new one.
        if (procUnLockbox != null)
        {
            StopCoroutine(procUnLockbox);
        }
        procUnLockbox = null;
    }
    /// <summary> event
    /// 보물이 등장하며 보물상자 자동 언락
    /// </summary>
    public void UnlockBox()
    {
        // The null check keeps repeated calls from stacking reward sequences.
        if (procUnLockbox == null)
        {
            procUnLockbox = StartCoroutine(ProcOnLobbyBox());
        }
    }
    /// <summary> event
    /// 보물상자 자동 닫힘
    /// </summary>
    /// <returns></returns>
    IEnumerator AutoLobbyBoxDispose()
    {
        // After 5 seconds the box is recycled and a respawn is scheduled, but only if no unlock
        // started; otherwise ProcOnLobbyBox's close handler does this work.
        yield return new WaitForSeconds(5f);

        if (procUnLockbox == null)
        {
            boxs.AllFree();
            RobyBoxRevive();
            OffLobbyBoxArea();
        }
    }
    /// <summary> event
    /// 보물상자 글로우 연출
    /// </summary>
    /// <returns></returns>
    IEnumerator LobbyBoxEff()
    {
        // The glow starts one second after the trigger.
        yield return new WaitForSeconds(1f);
        LobbyBox_Glow.GetComponent<UIColorAction>().Play(true);
    }
    /// <summary> event
    /// 보물상자 열리는 애니메이션 이벤트
    /// </summary>
    public void FuckingAmount()
    {
        // Called as an animation event; it only starts the gauge fill.
        StartCoroutine(GageFill());
    }
    /// <summary> event
    /// 게이지 채우기
    /// </summary>
    IEnumerator GageFill()
    {
        // Since mtimer is 1, the elapsed time in seconds is used directly as the fill amount, so
        // the gauge fills over about one second; Clamp01 caps the last frame's overshoot at 1.
        float timer = 0f;
        float mtimer = 1f;

        SoundManager.Instance.Play("sfx_box_loading_01");
        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            LobbyBox_Gage.GetComponent<Image>().fillAmount 
                = Mathf.Clamp01(timer);
        }

        // Played once the loop ends, i.e. when the gauge is full.
        SoundManager.Instance.Play("sfx_box_open_01");
    }
    /// <summary> event
    /// 버그 제어용 연출 시작 트리거
    /// </summary>
    public void FuckingScaleBug()
    {
        // Skips the glow when an unlock is already running.
        if (procUnLockbox == null)
        {
            StartCoroutine(LobbyBoxEff());
        }
    }
    /// <summary> event
    /// 보물상자 보상 팝업
    /// </summary>
    IEnumerator ProcOnLobbyBox()
    {
        // Rolls rewards into the popup's four slots after a 2-second wait: slot 0 is always 5 to
        // 10 coins (the int Random.Range upper bound 11 is exclusive), slot 1 is one ruby with 90%
        // chance, and slots 2 and 3 each give one item with about 10% chance.
        yield return new WaitForSeconds(2f);

        LobbyBoxPopup.instance.nCodes[0] = (int)ItemData.nCoinID;
        LobbyBoxPopup.instance.nCounts[0] = Random.Range(5, 11);

        if (Random.value >= 0.1f)
        {
            LobbyBoxPopup.instance.nCodes[1] = (int)ItemData.nRubyID;
            LobbyBoxPopup.instance.nCounts[1] = 1;
        }

        if (Random.value <= 0.1f)
        {
            LobbyBoxPopup.instance.nCodes[2] = (int)ItemData.nPetRStone;
            LobbyBoxPopup.instance.nCounts[2] = 1;
        }

        if (Random.value <= 0.1f)
        {
            LobbyBoxPopup.instance.nCodes[3] = (int)ItemData.nLoonID;
            LobbyBoxPopup.instance.nCounts[3] = 1;
        }

        // When the reward popup closes, boxes are freed, a respawn is scheduled and the overlay is
        // closed; OffLobbyBoxArea also clears procUnLockbox so the next box can be unlocked.
        LobbyBoxPopup.instance.actClose = () =>
        {
            boxs.AllFree();
            RobyBoxRevive();
            OffLobbyBoxArea();
        };
        LobbyBoxPopup.instance.Show();
    }
    /// <summary>
    /// Credits 10 gold per whole offline minute, up to nMaxOffGoldCount; minutes are truncated
    /// before multiplying, so 95.5 minutes gives 950.
    /// </summary>
    public void CheckOfflineGold()
    {
        System.DateTime now = GameTime.Now;
        System.TimeSpan dif = now - LastPlay_Time;

        // With no recorded last play time, the current time is stored and nothing is credited.
        if (LastPlay_Time.Equals(System.DateTime.MinValue))
        {
            AppData.SaveLastedTime(now);
            AppData.OnlySave();
            return;
        }

        if (dif.TotalSeconds > 0)
        {
            int OfflineGold = (int)dif.TotalMinutes * 10;
            // When the credit would reach the cap, only the remainder fits: with 600 already
            // counted, a cap of 1000 and 950 earned, nowGold is 400, eventGold is 550 and the
            // counter ends at 1000.
            if (nCurrOffGoldCount + OfflineGold >= nMaxOffGoldCount)
            {
                int nowGold = (int)nMaxOffGoldCount - (int)nCurrOffGoldCount;
                int eventGold = OfflineGold - nowGold;

                nCurrOffGoldCount += (ObscuredInt)nowGold;
                OffCoinPopup.instance.ShowCoin(nowGold, eventGold);
            }
            else
            {
                nCurrOffGoldCount += (ObscuredInt)OfflineGold;
                OffCoinPopup.instance.ShowCoin(OfflineGold, 0);
            }
        }
    }
    /// <summary>
    /// Every 30 seconds, while the tutorial is not active and an account is logged in, pushes the
    /// currency to the server; the first push happens immediately, before the first wait.
    /// </summary>
    IEnumerator AutoSaver()
    {
        WaitForSeconds wait = new WaitForSeconds(30f);

        while (true)
        {
            if (!AppData.bTutorial)
            {
                if (AppData.eLoginState != LOGIN_STATE.LOGIN_NONE)
                {//로그인 상태
                    ServerlessManager.Instance.bUsingCautionPopup = false;
                    ServerlessManager.Instance.Update_To_Server_UserCurrency();
                }
            }

            yield return wait;
        }    
    }
    /// <summary>
    /// 플레이어 게임오브젝트 삭제
    /// </summary>
    public void DeletePlayer()
    {
        // Destroy takes effect at the end of the frame, so the object is deactivated first to hide
        // it at once.
        if (AppData.FindPlayer() != null)
        {
            var _player = AppData.FindPlayer();

            _player.SetActive(false);
            Destroy(_player);
        }
    }
    /// <summary>
    /// 플레이어 프리팹생성 - 양육장의 그것을 기본으로 한다
    /// </summary>
    public void CreatePlayer()
    {
        // Builds the player from the name of the item data for the equipped cloth id, falling back
        // to "basicCloth" when no item data is found.
        if (AppData.GetItemData(nCloth) != null)
        {
            Player = AppData.CreatePlayer(AppData.GetItemData(nCloth).strName);
        }
        else
        {
            Player = AppData.CreatePlayer("basicCloth");
        }
        // The player is initialized, placed at the origin, and then the main camera's CamCtrl is
        // told to pick it up.
        Player.GetComponent<PlayerCtrl>().Init();

        Player.transform.position = Vector3.zero;

        Camera.main.GetComponent<CamCtrl>().CheckPlayer();
    }

    /// <summary>
    /// Sets up pools, the post box and the player, starts the HUD loop, and then chooses the entry
    /// path: tutorial not skipped, tutorial skipped, or a normal entry.
    /// </summary>
    public void AfterLoad()
    {
        GameObject obj = GameObject.Find("Stones");
        GameObject map = GameObject.Find("MemoryMap");

        // Pools must be filled before JupJup, which Init calls right after this method, allocates
        // from them.
        boxs.Init(nMaxBoxCount, 
                  Resources.Load<GameObject>("Prefabs/Box"));
        drops.Init(nMaxMobCount, Resources.Load<GameObject>
                  ("Prefabs/DropItem"));
        mobs.Init(nMaxMobCount, Resources.Load<GameObject>
                  ("Prefabs/RobyMonster"));

        postbox.GetComponent<PostBox>().Load_Bin();

        // CreatePlayer must run before JupJup, which reads Player.transform and its
        // AutoPlayerInRoby component.
        CreatePlayer();
        StartCoroutine(RefleshPlayerInfo());
        if (!AppData.bDelAD)
        {
            AdMobManager.Instance.ShowBanner();
        }            

        if (txtWBRank != null)
        {
            // The world boss rank label is always shown as "TOP 100.0%".
            float pert = 100f;
            txtWBRank.text = string.Format("TOP {0:0.0}%", pert);
        }
        btnStatus.gameObject.SetActive(false);

        // Coming straight from the tutorial: without a skip the lobby tutorial begins; with a skip
        // the creation date is set and the popups start at once.
        if (AppData.ePrevMainMode == MAIN_MODE.Main_Tutorial)
        {

            if (AppData.bTutorialSkip == false)
            {
                // Disables every touchable button except index 3, the only one the player can
                // press during the opening step.
                AllLock(3);
                tutomark.SetActive(true);
                tutomark.GetComponent<UIPositionAction>().Play(true);

                SetFocusUI(new Vector2(-2.36f, -0.05f), new Vector2(8f, 4.5f));

                TutoDisc.SetActive(true);
                // The check mark stays hidden on the first screen; the first scripted step turns
                // it back on.
                TutoDisc.transform.Find("check").gameObject.SetActive(false);
                SetDisc(LocalizedDiscription.GetDiscript("disc_Tuto_Lobby1"), 
                        Vector2.zero, new Vector2(1000f, 100f));

                // 루비 선물 비활성화 
                if (txtRuby)
                {
                    txtRuby.gameObject.SetActive(false);
                }
            }
            else if (AppData.bTutorialSkip == true)
            {
                AppData.strCreateDate = GameTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                AppData.Save();

                if (AppData.eLoginState != LOGIN_STATE.LOGIN_NONE)
                {//로그인 상태
                    ServerlessManager.Instance.bUsingCautionPopup = false;
                    ServerlessManager.Instance.Update_In_Server_UserInfomation();

                    ServerlessManager.Instance.bUsingCautionPopup = false;
                    ServerlessManager.Instance.Insert_In_Server_UserADDate();
                }

                if (!AppData.bDelAD)
                {
                    AdMobManager.Instance.ShowBanner();
                }

                // On the skip path the popups start here, while the non-skipped path starts them
                // later from TutorialPresentClose.
                StartCoroutine(ProcPopups());
            }
        }
        // Places the info button according to whether ads are removed.
        RefleshShortInfo();

        DailyBtn.GetComponent<UIRotateAction>().Play(true);
        SDailyBtn.GetComponent<UIRotateAction>().Play(true);

        if (LocalizedDiscription.eType == LocalizedDiscription.Local_Type.Local_Kor)
        {
            if (EventBtn.activeSelf)
            {
                EventBtn.GetComponent<UIScaleAction>().Play(true);
            }
        }

        // package
        PackBtn.GetComponent<UIRotateAction>().Play(true);
        // Runs the daily package check from AppData.
        AppData.CheckDailyPackage();


        // Normal entry: popups start only when not coming from the tutorial and no tutorial is
        // active.
        if (AppData.ePrevMainMode != MAIN_MODE.Main_Tutorial)
        {
            if (!AppData.bTutorial)
            {
                StartCoroutine(ProcPopups());
            }
        }        
    }
    /// <summary>
    /// Places the info button at y -70 when bDelAD is set and at y -156 when it is not; x stays at
    /// 210.
    /// </summary>
    public void RefleshShortInfo()
    {
        if (bDelAD)
        {
            btnInfo.gameObject.GetComponent<RectTransform>().anchoredPosition = 
                new Vector2(210, -70);
        }
        else
        {
            btnInfo.gameObject.GetComponent<RectTransform>().anchoredPosition =
                new Vector2(210, -156);
        }
    }
    /// <summary>
    /// 초기화
    /// </summary>
    public void Init()
    {
        // Order matters: AfterLoad creates the player and pools that JupJup uses.
        AfterLoad();
        JupJup();
    }
    /// <summary>
    /// 로비 보물상자, 몬스터 배치
    /// </summary>
    public void JupJup()
    {
        // 동적 생성
        boxs.AllFree();
        drops.AllFree();
        mobs.AllFree();

        GameObject map = GameObject.Find("MemoryMap");
        // Hands the player transform to the map's navigation component.
        map.GetComponent<Navigation4Tilemap.Navigation4Tilemap>().player = Player.transform;
        for (int i = 0; i < nMaxBoxCount; i++)
        {
            GameObject _box = boxs.Alloc(i);
            if (_box)
            {
                _box.transform.position = new Vector3(Random.Range(vSpawnRangeX.x, vSpawnRangeX.y), 
                                                      Random.Range(vSpawnRangeY.x, vSpawnRangeY.y),0f);
                // Each allocated box overwrites TargetBox, so the player ends up targeting the
                // last box allocated.
                Player.GetComponent<AutoPlayerInRoby>().TargetBox = _box;
            }
        }


        // Picks one loop index at random; only the goblin at that index gets nState 1, so at most
        // one does in the first layout.
        int index = Random.Range(0, mobs.Count);
        for (int i = 0; i < nMaxMobCount; i++)
        {
            GameObject mob  = mobs.Alloc(i);
            GameObject drp = drops.Alloc(i);

            if (mob && drp)
            {
                mob.transform.position = new Vector3(Random.Range(vSpawnRangeX.x, vSpawnRangeX.y),
                                                     Random.Range(vSpawnRangeY.x, vSpawnRangeY.y), 0f);

                drp.SetActive(false);
                // Each goblin's drop callback moves its paired hidden drop to where the goblin is,
                // shows it and calls GetItem(2); the drop stays inactive until then.
                mob.GetComponent<RobyGoblinWrrCtrl>().dropanim = () =>
                {
                    drp.transform.position = mob.transform.position;
                    drp.SetActive(true);
                    drp.GetComponent<DropItem>().GetItem(2);
                };

                mob.GetComponent<RobyGoblinWrrCtrl>().nState 
                    = (index == i) ? 1 : 0 ;
                mob.GetComponent<RobyGoblinWrrCtrl>().Init();
            }
        }
    }
    /// <summary>
    /// 로비내 고블린 부활기
    /// </summary>
    public void RobyGBLRevive(GameObject _gbl)
    {
        // Returns the defeated goblin to the pool and schedules a replacement 5 seconds later.
        mobs.Free(_gbl);
        StartCoroutine(ProcRobyGBLRevive());
    }

    /// <summary>
    /// 로비내 고블린 부활 프로세스
    /// </summary>
    /// <returns></returns>
    IEnumerator ProcRobyGBLRevive()
    {
        //5초 대기후 부활
        yield return new WaitForSeconds(5f);

        //위치 조정
        var mob = mobs.Alloc();
        var drp = drops.Alloc();
        if (mob && drp)
        {
            mob.transform.position = new Vector3(Random.Range(vSpawnRangeX.x, vSpawnRangeX.y),
                                                    Random.Range(vSpawnRangeY.x, vSpawnRangeY.y), 0f);

            drp.SetActive(false);
            mob.GetComponent<RobyGoblinWrrCtrl>().dropanim = () =>
            {
                drp.transform.position = mob.transform.position;
                drp.SetActive(true);
                drp.GetComponent<DropItem>().GetItem(2);
            };

            // Unlike the first layout, a respawned goblin gets nState 1 with a 10% chance each
            // time.
            mob.GetComponent<RobyGoblinWrrCtrl>().nState = 
                (Random.value < 0.1f) ? 1 : 0;
            mob.GetComponent<RobyGoblinWrrCtrl>().Init();
        }
    }
    /// <summary>
    /// 로비내 보물상자 부활기
    /// </summary>
    public void RobyBoxRevive()
    {
        // Each call starts its own independent respawn attempt.
        StartCoroutine(ProcRobyBoxRevive());
    }
    /// <summary>
    ///  로비내 보물상자 부활 프로세스
    /// </summary>
    /// <returns></returns>
    IEnumerator ProcRobyBoxRevive()
    {
        //5초 대기후 부활
        yield return new WaitForSeconds(5f);
        // 확률1/2~
        if (Random.value > 0.5f)
        {

            GameObject obj = GameObject.Find("MemoryMap");

            var _box = boxs.Alloc();
            //위치 조정
            if (_box)
            {
                _box.transform.position = new Vector3(Random.Range(vSpawnRangeX.x, vSpawnRangeX.y),
                                                      Random.Range(vSpawnRangeY.x, vSpawnRangeY.y), 0f);
                // The new box becomes the player's auto target.
                Player.GetComponent<AutoPlayerInRoby>().TargetBox = _box; 
            }
        }
        else
        {
            RobyBoxRevive();
        }
    }

    /// <summary>
    /// Shows the focus overlay and moves its cut-out by changing the offset and scale of the
    /// "_Alpha" texture on the shared material.
    /// </summary>
    public void SetFocusUI(Vector2 _offset, Vector2 _tiling)
    {
        Focus.SetActive(true);

        matFocus.SetTextureOffset("_Alpha", _offset);
        matFocus.SetTextureScale("_Alpha", _tiling);
    }
    public void StopFocusUI()
    {
        Focus.SetActive(false);
    }

    public void OnBtnStart_Infinity()
    {
        // The stage popup only opens when the collection popup is closed, but the music switches
        // either way.
        if (!CollectionPopup.instance.bEnable)
        {
            StagePopup.instance.Show();
        }

        SoundManager.Instance.Stop("bgm_lobi_01");
        SoundManager.Instance.Play("bgm_stage_choice_01");
    }

    /// <summary>
    /// Runs every frame for the life of the scene, copying AppData into the HUD texts and updating
    /// the post, achievement and status markers.
    /// </summary>
    IEnumerator RefleshPlayerInfo()
    {
        while (true)
        {
            txtCoin.text = $"{AppData.nCoin}";
            txtRuby.text = $"{AppData.nRuby}";
            txtNick.text = AppData.strNickName;
            txtRP.text = $"{AppData.nRankPoint}";
            // While double gold is active, shows the remaining days, hours and minutes; otherwise
            // the label is cleared.
            if (AppData.IsDoubleGold())
            {
                var dif = AppData.GetDoubleGoldRemainTime();
                txtDouble.text = $"{LocalizedDiscription.GetDiscript("disc_LobbyDoubleGold")}\n" +
                                 $"{LocalizedDiscription.GetDiscript("disc_RemainTime")} : " +
                                 $"{dif.Days}{LocalizedDiscription.GetDiscript("disc_Timer_Days")} " +
                                 $"{dif.Hours}{LocalizedDiscription.GetDiscript("disc_Timer_Hour2")} " +
                                 $"{dif.Minutes}{LocalizedDiscription.GetDiscript("disc_Timer_Minute")}";
            }
            else
            {
                txtDouble.text = string.Empty;
            }

            #region Achievement
            var clothes = ItemStates.liInven.Where(cell =>
                       AppData.GetItemData(cell.nID).eType == ItemData.ItemType.Item_Cloth);
            var pets = ItemStates.liInven.Where(cell =>
                       AppData.GetItemData(cell.nID).eType == ItemData.ItemType.Item_Pet);

            // Achievement params are only written once the dictionary has entries; the costume and
            // pet counts take the max with the stored value, so they never go down.
            if (ArchiveDatas.dicArchiveParams.Count > 0)
            {
                ArchiveDatas.dicArchiveParams["goldcheck"] = AppData.nCoin;
                ArchiveDatas.dicArchiveParams["costumecount"] = 
                    Mathf.Max(clothes.ToList().Count, 
                              ArchiveDatas.dicArchiveParams["costumecount"]);
                ArchiveDatas.dicArchiveParams["petcount"] =
                    Mathf.Max(pets.ToList().Count,
                              ArchiveDatas.dicArchiveParams["petcount"]);
            }
            #endregion

            // The loop stops at the first unread post, so notyet is only ever 0 or 1.
            int notyet = 0;
            foreach(var post in AppData.liPosts)
            {
                if (post.Value.bRecv == false) 
                { 
                    notyet ++;
                    break;
                }
            }
            // News counts are rebuilt from zero each frame: for each archive tab, the entries
            // whose arc.nState is 1 are counted.
            ArchivePopup.instance.news = new int[3]; 
            for (int j = 0; j < ArchivePopup.instance.nContentCount.Length; j++)
            {
                for (int i = 0; i < ArchivePopup.instance.nContentCount[j]; i++)
                {
                    GameObject _go = ArchivePopup.instance.sclArchive[j].
                        GetComponent<ScrollRect>().content.GetChild(i).gameObject;

                    if (_go.GetComponent<ArchiveContent>().arc != null)
                        ArchivePopup.instance.news[j] +=
                            (_go.GetComponent<ArchiveContent>().arc.nState
                                    == 1) ? 1 : 0;
                }
            }

            postcheck.SetActive(notyet != 0);
            archcheck.SetActive(ArchivePopup.instance.news.ToList().
                        FindAll(li => li > 0).Count>0);

            // The status button's visibility is left unchanged while the box overlay is open.
            if (LobbyBoxArea.activeInHierarchy == false)
            {
                btnStatus.gameObject.SetActive(AppData.nStatusPoint > 0);
            }

            // 튜토리얼 종료시...
            if (AppData.ePrevMainMode == MAIN_MODE.Main_Tutorial)
            {
                // On a skipped tutorial, the guide mark and focus are forced off each frame.
                if (AppData.bTutorialSkip == true)
                {
                    tutomark.SetActive(false);
                    StopFocusUI();
                }
            }
            yield return null;
        }    
    }

    public void OnBtnShop()
    {
        // Closes the collection popup first, then swaps to shop music and opens the shop.
        if (CollectionPopup.instance.bEnable)
        {
            CollectionPopup.instance.OnBtnClose();
        }

        SoundManager.Instance.Stop("bgm_lobi_01");
        SoundManager.Instance.Play("bgm_shop_01");
        ShopPopup.instance.Show();
    }
    public void OnBtnSkill()
    {
        if (CollectionPopup.instance.bEnable)
        {
            CollectionPopup.instance.OnBtnClose();
        }

        SoundManager.Instance.Stop("bgm_lobi_01");
        SoundManager.Instance.Play("bgm_skillshop_01");
        // Opening skills also hides the tutorial text box.
        TutoDisc.SetActive(false);
        SkillPopup.instance.Show();
    }

    public void OnBtnUpgrade()
    {
        if (CollectionPopup.instance.bEnable)
        {
            CollectionPopup.instance.OnBtnClose();
        }

        UpgradePopup.instance.Show();
    }

    public void OnBtnSetting()
    {
        SettingPoup.instance.Show();
    }

    public void OnBtnCollection()
    {
        // Toggles the collection popup.
        if (CollectionPopup.instance.bEnable)
        {
            CollectionPopup.instance.OnBtnClose();
        }
        else
        {
            CollectionPopup.instance.Show();
        }
    }
    public void OnBtnArchive()
    {
        if (CollectionPopup.instance.bEnable)
        {
            CollectionPopup.instance.OnBtnClose();
        }

        ArchivePopup.instance.Show();
    }
    public void OnBtnUserInfo()
    {
        if (CollectionPopup.instance.bEnable)
        {
            CollectionPopup.instance.OnBtnClose();
        }

        UserInfomationPopup.instance.Show();
    }

    public void OnBtnDayDG()
    {
        if (CollectionPopup.instance.bEnable)
        {
            CollectionPopup.instance.OnBtnClose();
        }

        SelectBattlePopup.instance.Close();
        DayDungeonPopup.instance.Show();
    }

    /// <summary>
    /// Decides whether today's daily check can be claimed by comparing the stored last-check date
    /// with today, then shows the popup.
    /// </summary>
    public void OnDateCheck()
    {
        System.DateTime now = GameTime.Now;
        System.DateTime dataTime = System.DateTime.MinValue;

        // An unparsable date is replaced with now, which makes bOnce false because now is not
        // earlier than itself.
        if (System.DateTime.TryParse(AppData.strPrevCheckedDate, out dataTime) == false)
        {
            dataTime = now;
            AppData.strPrevCheckedDate = now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        // A stored minimum date is treated as yesterday, so bOnce comes out true.
        if (dataTime.Equals(System.DateTime.MinValue))
        {
            dataTime = now.AddDays(-1);
            AppData.strPrevCheckedDate = now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        // Once every daily slot is checked, all counters and the 28 day slots are reset and the
        // date is set to the minimum, so bOnce is true and a new cycle can begin.
        if (AppData.IsAllDailyCheck())
        {
            AppData.nCheck_Days = 0;
            AppData.nCheck_Weeks = 0;
            AppData.nCheck_Months = 0;
            AppData.liDayChecks = new List<ObscuredInt>(new ObscuredInt[28]);

            dataTime = System.DateTime.MinValue;
            System.DateTime vMin = System.DateTime.MinValue;
            AppData.strPrevCheckedDate = vMin.ToString("yyyy-MM-dd HH:mm:ss");
        }

        // Claimable only when the last check is earlier and on a different calendar date; a check
        // at 23:00 yesterday and now at 00:10 gives true.
        DateCheckPopup.instance.bOnce = (dataTime < now && dataTime.Date != now.Date);
        DateCheckPopup.instance.Show();
    }

    public void OnPostBox()
    {
        if (CollectionPopup.instance.bEnable)
        {
            CollectionPopup.instance.OnBtnClose();
        }

        PostBoxPopup.instance.Show();
    }

    public void OnPetInfo()
    {
    }

    /// <summary>
    /// multi_zone 씬으로 이동
    /// </summary>
    public void OnMultizone()
    {
        SelectBattlePopup.instance.Close();

        // 미션 체크용
        AppData.eMainMode = AppData.MAIN_MODE.Main_PVP;

        // The target scene goes into AppData.strNextScene and the shared "loading" scene is loaded
        // asynchronously.
        AppData.strNextScene = "multi_zone"; //강제 할당
        SceneManager.LoadSceneAsync("loading");
    }

    /// <summary>
    /// Open 월드보스
    /// </summary>
    public void OnWorldBoss()
    {
        SelectBattlePopup.instance.Close();

        AppData.eMainMode = MAIN_MODE.Main_WorldBoss;

        AppData.strNextScene = "worldboss"; //강제 할당
        // The world boss name is set to a fixed value before loading.
        AppData.strWorldBossName = "BlackDragon"; //강제 할당

        SceneManager.LoadSceneAsync("loading");
    }

    /// <summary>
    /// 일반모드, 멀티모드, 월드보스 선택팝업
    /// </summary>
    public void OnSelectBattle()
    {
        SelectBattlePopup.instance.Show();
    }

    public void OnBtnDataReset()
    {
        AppData.ResetData();
        AppData.Save();
    }

    public void OnBtnQuit()
    {
        MessagePopup.instance.ShowMsg
            (LocalizedDiscription.GetDiscript("disc_GameExit_Ask"), 
            () => { Application.Quit(); });
    }

    /// <summary>
    /// After confirmation, deletes the account on the server when logged in and then logs the
    /// deletion, resets local data and asks the user to quit; a guest skips the server delete and
    /// goes straight to logging and resetting.
    /// </summary>
    public void DeleteGame()
    {
        MessagePopup.instance.ShowMsg
            ($"{LocalizedDiscription.GetDiscript("disc_GameDelete_Ask")}",
            () =>
            {
                if (AppData.eLoginState != AppData.LOGIN_STATE.LOGIN_NONE)
                {//로그인 연동 상태라면
                    // The log, reset and quit happen only in the success callback, so a failed
                    // server delete leaves local data untouched.
                    ServerlessManager.Instance.Delete_User(new ActionAfterSuccessConvertData(() =>
                    {
                        string userID = AppData.strUserID;
                        string nick = AppData.strNickName;
                        string account = "none";
                        if (AppData.eLoginState == LOGIN_STATE.LOGIN_NONE)
                        {
                            account = "guest";
                        }
                        else if (AppData.eLoginState == LOGIN_STATE.LOGIN_ANDROID)
                        {
                            account = "android";
                        }
                        else if (AppData.eLoginState == LOGIN_STATE.LOGIN_IOS)
                        {
                            account = "ios";
                        }
                        ServerlessManager.Instance.Insert_In_Server_UserDeletedLog
                        (userID, nick, account);

                        AppData.ResetData();
                        AppData.OnlySave();

                        SecMessagePopup.instance.ShowMsg(
                            LocalizedDiscription.GetDiscript("disc_GameDelete_Complete"),
                            () => { Application.Quit(); },
                            () => { Application.Quit(); },
                            true);
                    }));
                    // Returns so the guest path below does not run as well.
                    return;
                }

                {
                    string userID = AppData.strUserID;
                    string nick = AppData.strNickName;
                    // On this path the login state is none, so the account label becomes "guest".
                    string account = "none";
                    if (AppData.eLoginState == LOGIN_STATE.LOGIN_NONE)
                    {
                        account = "guest";
                    }
                    else if (AppData.eLoginState == LOGIN_STATE.LOGIN_ANDROID)
                    {
                        account = "android";
                    }
                    else if (AppData.eLoginState == LOGIN_STATE.LOGIN_IOS)
                    {
                        account = "ios";
                    }
                    ServerlessManager.Instance.Insert_In_Server_UserDeletedLog
                    (userID, nick, account);
                }

                AppData.ResetData();
                AppData.OnlySave();

                SecMessagePopup.instance.ShowMsg(
                    LocalizedDiscription.GetDiscript("disc_GameDelete_Complete"),
                    () => { Application.Quit(); },
                    () => { Application.Quit(); },
                    true);
            });
    }

    private void OnApplicationPause(bool pause)
    {
        // Only the move to the background saves; resuming does nothing here.
        if (pause)
        {//Pause
            BeforeQuit();
            if (AppData.eLoginState != LOGIN_STATE.LOGIN_NONE)
            {//로그인 상태
                ServerlessManager.Instance.bUsingCautionPopup = false;
                ServerlessManager.Instance.Update_To_Server_UserInfomation();
            }
        }
    }

    private void OnApplicationQuit()
    {
        BeforeQuit();
        if (AppData.eLoginState != LOGIN_STATE.LOGIN_NONE)
        {//로그인 상태
            ServerlessManager.Instance.bUsingCautionPopup = false;
            ServerlessManager.Instance.Update_To_Server_UserInfomation();
        }
    }
    /// <summary>
    /// Writes the post box and pet binary files if their objects exist, and then saves AppData.
    /// </summary>
    public void BeforeQuit()
    {
        if (postbox)
            postbox.GetComponent<PostBox>().Save_Bin();
        if (GameObject.Find("PetDB"))
            GameObject.Find("PetDB").GetComponent<PetDB>().Save_Bin();

        AppData.Save();
    }

    public void OnBtnSaveInServer()
    {
        string disc;
        disc = ("disc_SaveServer_AOS_Ask");
        disc = ("disc_SaveServer_AOS_Ask");
            
        // Uploads account data as a chain: user info, then special daily state, post box,
        // inventory and pet infos, each started from the previous success; any failure shows the
        // failed message and stops the chain.
        System.Action actSave = () =>
        {
            AppData.Save();

            ServerlessManager.Instance.Save_In_Server_UserInfomation(
            new ActionAfterSuccessConvertData(() =>
            {
                ServerlessManager.Instance.Set_To_Server_SpecialDailyState(
                new ActionAfterSuccessConvertData(() =>
                {
                    ServerlessManager.Instance.Insert_In_Server_UserPostBox(
                    new ActionAfterSuccessConvertData(() =>
                    {
                        ServerlessManager.Instance.Insert_In_Server_UserInventory(
                        new ActionAfterSuccessConvertData(()=>
                        {
                            ServerlessManager.Instance.Insert_In_Server_UserPetInfos
                            (new ActionAfterSuccessConvertData(() =>
                            {
                                MessagePopup.instance.ShowMsg(
                                    LocalizedDiscription.GetDiscript("disc_SaveServer_Success"),
                                    () => {
                                        SettingPoup.instance.RefleshInfo(0);
                                    },
                                    null, true
                                );
                            }),
                            new ActionAfterFailed(() =>
                            {
                                MessagePopup.instance.ShowMsg(
                                               LocalizedDiscription.GetDiscript("disc_SaveServer_Failed"),
                                               null, null, true);
                            }));
                        }), new ActionAfterFailed(() =>
                        {
                            MessagePopup.instance.ShowMsg(
                                           LocalizedDiscription.GetDiscript("disc_SaveServer_Failed"),
                                           null, null, true);
                        }));
                    }), new ActionAfterFailed(() =>
                    {//포스트박스 인서트 실패
                        MessagePopup.instance.ShowMsg(
                                       LocalizedDiscription.GetDiscript("disc_SaveServer_Failed"),
                                       null, null, true);
                    }));
                }), new ActionAfterFailed(() =>
                {
                    MessagePopup.instance.ShowMsg(
                                   LocalizedDiscription.GetDiscript("disc_SaveServer_Failed"),
                                   null, null, true);
                }));
            }), new ActionAfterFailed(() =>
              {
                  MessagePopup.instance.ShowMsg(
                                 LocalizedDiscription.GetDiscript("disc_SaveServer_Failed"),
                                 null, null, true);
              }));
        };

        // For a taken nickname, opens the rename popup and runs the save once the caution popup
        // confirms the new name.
        System.Action actDuNick = () =>
        {
            NicknameChangeCautionPopup.instance.procOK = () =>
            {
                AppData.strNickName = NicknameChangeCautionPopup.instance.strNick;
                actSave.Invoke();
            };
            NicknameChangePopup.instance.Show();
        };

        MessagePopup.instance.ShowMsg(
            LocalizedDiscription.GetDiscript(disc), () =>
            {
                // Only a guest continues: it logs in, and if an account was already logged in the
                // duplicate-login message is shown instead.
                if (AppData.eLoginState == LOGIN_STATE.LOGIN_NONE)
                {
                    SocialManager.Instance.Login(() =>
                    {
                        // The login callback checks the state again, since login may have failed.
                        if (AppData.eLoginState != LOGIN_STATE.LOGIN_NONE)
                        {
                            //파일저장하고감
                            if (postbox)
                                postbox.GetComponent<PostBox>().Save_Bin();
                            if (GameObject.Find("PetDB"))
                                GameObject.Find("PetDB").GetComponent<PetDB>().Save_Bin();

                            // Local files are written first, then the nickname is checked; a
                            // duplicate leads to the rename flow, otherwise the save runs at once.
                            ServerlessManager.Instance.Check_To_Server_DuplicateNickname(
                                AppData.strNickName, (check) => {//true
                                    if (check == true)
                                    {
                                        MessagePopup.instance.ShowMsg(
                                        LocalizedDiscription.GetDiscript("disc_DuplicateNickCaution"),
                                        actDuNick);
                                    }
                                    else
                                    {
                                        actSave.Invoke();
                                    } },
                                null);
                            return;
                        }

                        SecMessagePopup.instance.ShowMsg(
                            LocalizedDiscription.GetDiscript("disc_SocialLogin_Failed"),
                            null, null, true);
                    });
                    return;
                }

                SecMessagePopup.instance.ShowMsg(
                    LocalizedDiscription.GetDiscript("disc_SocialLogin_Duplicated"),
                    null, null, true);
            });
    }

    public void OnBtnLoadFromServer()
    {
        MessagePopup.instance.ShowMsg(
            LocalizedDiscription.GetDiscript("disc_LoadServer_Caution"), () =>
            {
                // As with saving, only a guest proceeds, logging in first and rechecking the state
                // afterwards.
                if (AppData.eLoginState == LOGIN_STATE.LOGIN_NONE)
                {
                    SocialManager.Instance.Login(() =>
                    {
                        if (AppData.eLoginState != LOGIN_STATE.LOGIN_NONE)
                        {
                            // Restores the account in eight dependent steps: user info, inventory,
                            // archive params, archive states, stage clears, post box, pet data and
                            // skill state; any failure stops the chain with the failed message.
                            ServerlessManager.Instance.Load_From_Server_UserInfomation_By_SocialLogin(
                                new ActionAfterSuccessConvertData(() =>
                            {
                                ServerlessManager.Instance.Get_From_Server_MyInventory(
                                    new ActionAfterSuccessConvertData(() =>
                                    {
                                        ServerlessManager.Instance.Get_From_Server_UserArchiveParams
                                        (new ActionAfterSuccessConvertData(() =>
                                        {
                                            ServerlessManager.Instance.Get_From_Server_UserArchiveStates
                                            (new ActionAfterSuccessConvertData(() =>
                                            {
                                                ServerlessManager.Instance.Load_From_Server_NormalStageClear
                                                (new ActionAfterSuccessConvertData(() =>
                                                {
                                                    ServerlessManager.Instance.Get_From_Server_UserPostBoxCell
                                                    (new ActionAfterSuccessConvertData(() =>
                                                    {
                                                        ServerlessManager.Instance.Get_From_Server_UserPetDatas
                                                        (new ActionAfterSuccessConvertData(() =>
                                                        {
                                                            ServerlessManager.Instance.Load_From_Server_UserSkillState
                                                            (new ActionAfterSuccessConvertData(() =>
                                                            {
                                                                // After every load succeeds, the restored data is
                                                                // written to local files and the user is asked to
                                                                // quit; both buttons quit.
                                                                if (postbox)
                                                                    postbox.GetComponent<PostBox>().Save_Bin();
                                                                if (GameObject.Find("PetDB"))
                                                                    GameObject.Find("PetDB").GetComponent<PetDB>().Save_Bin();
                                                                AppData.Save();

                                                                SecMessagePopup.instance.ShowMsg(
                                                                    LocalizedDiscription.GetDiscript("disc_LoadServer_Success"),
                                                                    () => { Application.Quit(); },
                                                                    () => { Application.Quit(); },
                                                                    true);
                                                            }), new ActionAfterFailed(() =>
                                                            {
                                                                SecMessagePopup.instance.ShowMsg(
                                                                    LocalizedDiscription.GetDiscript("disc_LoadServer_Failed"),
                                                                    null, null, true);
                                                            }));
                                                        }), new ActionAfterFailed(() => SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_LoadServer_Failed"), null, null, true)));
                                                    }), new ActionAfterFailed(() => SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_LoadServer_Failed"), null, null, true)));
                                                }), new ActionAfterFailed(() => SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_LoadServer_Failed"), null, null, true)));
                                            }), new ActionAfterFailed(() => SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_LoadServer_Failed"), null, null, true)));
                                        }), new ActionAfterFailed(() => SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_LoadServer_Failed"), null, null, true)));
                                    }), new ActionAfterFailed(() => SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_LoadServer_Failed"), null, null, true)));
                            }), new ActionAfterFailed(() =>
                            {
                                SecMessagePopup.instance.ShowMsg(
                                    LocalizedDiscription.GetDiscript("disc_LoadServer_Failed"),
                                    null, null, true);
                            }));
                            return;
                        }

                        SecMessagePopup.instance.ShowMsg(
                            LocalizedDiscription.GetDiscript("disc_SocialLogin_Failed"),
                            null, null, true);
                    });
                    return;
                }

                SecMessagePopup.instance.ShowMsg(
                    LocalizedDiscription.GetDiscript("disc_SocialLogin_Duplicated"),
                    null, null, true);
            });
    }

    public void OnBtnGoRubyShopPage()
    {
        // Opens the shop and then selects page 1, sub tab 0.
        OnBtnShop();
        ShopPopup.instance.OnBtnPage(1);
        ShopPopup.instance.OnBtnSubTab(0);
    }
    public void OnBtnGoGoldShopPage()
    {
        // Opens the shop and then selects page 1, sub tab 1.
        OnBtnShop();
        ShopPopup.instance.OnBtnPage(1);
        ShopPopup.instance.OnBtnSubTab(1);
    }
    public void OnBtnPackageShopPage()
    {
        // Opens the shop and then selects page 0, sub tab 0.
        OnBtnShop();
        ShopPopup.instance.OnBtnPage(0);
        ShopPopup.instance.OnBtnSubTab(0);
    }
    /// <summary>
    /// Resumes the scripted tutorial: shows the text box, makes the focus image block raycasts, and
    /// runs the next step.
    /// </summary>
    public void StartLastTutoDisc()
    {
        TutoDisc.SetActive(true);
        Focus.GetComponent<Image>().raycastTarget = true;
        NextTutoDisc();
    }
    /// <summary>
    /// Sets the tutorial text and places its rect at the given position and size.
    /// </summary>
    public void SetDisc(string _txt, Vector2 _pos, Vector2 _size)
    {
        Text txt = TutoDisc.GetComponentInChildren<Text>();
        txt.text = _txt;
        txt.gameObject.GetComponent<RectTransform>().anchoredPosition = _pos;
        txt.gameObject.GetComponent<RectTransform>().sizeDelta = _size;
    }
    public void NextTutoDisc()
    {
        // Past the last step nothing happens, so extra calls are ignored.
        if (actTutoDisc.Length > nTutoDiscIdx)
        {
            actTutoDisc[nTutoDiscIdx].Invoke();
            ++nTutoDiscIdx;
        }
    }
    public void OnTutorialPresent()
    {
        TutoPresentPopup.SetActive(true);
    }
    /// <summary>
    /// Ends the present popup: shows the ruby counter that the tutorial hid, shows the banner when
    /// ads are not removed, and starts the startup popups.
    /// </summary>
    public void TutorialPresentClose()
    {
        // 루비 선물 활성화 
        if (txtRuby)
        {
            txtRuby.gameObject.SetActive(true);
        }

        TutoPresentPopup.SetActive(false);
        if (!AppData.bDelAD)
        {
            AdMobManager.Instance.ShowBanner();
        }

        StartCoroutine(ProcPopups());
    }

    /// <summary>
    /// Indexes into liTouchable, so the index must be inside the list.
    /// </summary>
    public void LockTouch(int _idx)
    {
        liTouchable[_idx].interactable = false;
    }
    public void UnLockTouch(int _idx)
    {
        liTouchable[_idx].interactable = true;
    }

    /// <summary>
    /// Disables every touchable button and then re-enables the one at _unlock; -1 leaves them all
    /// locked.
    /// </summary>
    public void AllLock(int _unlock)
    {
        liTouchable.ForEach(gr => gr.interactable = false);
        if (_unlock > -1) UnLockTouch(_unlock);
    }
    public void AllUnLock()
    {
        liTouchable.ForEach(gr => gr.interactable = true);
    }

    /// <summary>
    /// Picks a random tip key, shows its localized text after a colored "TIP!" prefix, and sizes
    /// the scroll by 24 per non-whitespace character; a tip with 10 such characters gives 240, so
    /// it starts at x 240 and the animation runs from 240 to -240.
    /// </summary>
    public void GetTip()
    {
        string target = LocalizedDiscription.GetDiscript(strTips[UnityEngine.Random.Range(0,strTips.Length)]);
        float result = 0f;
        float px = 24f;
        result = px * target.Count(c=>!char.IsWhiteSpace(c));
        txtTip.text = $"<color=#FFD84FFF>TIP!</color> {target}";
        txtTip.gameObject.GetComponent<RectTransform>().anchoredPosition =
            new Vector2(result, 0f);
        txtTip.GetComponent<UIPositionAction>().Start = new Vector3(0, result, 0);
        txtTip.GetComponent<UIPositionAction>().End = new Vector3(0, -result, 0);
        txtTip.GetComponent<UIPositionAction>().Play(true);        
    }

    /// <summary>
    /// Keys of the localized tips GetTip picks from; GetTip draws an index with Random.Range(0,
    /// Length), so the list needs at least one key.
    /// </summary>
    public string[] strTips = new string[0];
    public Text txtTip;

    /// <summary>
    /// Shows both event popups in order, waiting for the first to reach nState 2 before opening the
    /// second.
    /// </summary>
    public void OnBtnOpenEventShow()
    {
        StartCoroutine(ViewEventpopups());
    }
    IEnumerator ViewEventpopups()
    {
        OpenEventPopup.instance.Show();
        yield return new WaitUntil(() => 
                    OpenEventPopup.instance.nState == 2);
        BugReportPopup.instance.Show();
        yield return new WaitUntil(() =>
                    BugReportPopup.instance.nState == 2);
    }
    /// <summary>
    /// Shows the event popup when it was never suppressed or at least 24 hours have passed, and
    /// clears the suppression; otherwise it sets nState to 2 so that ProcPopups moves on.
    /// </summary>
    public void AutoOpenEventShow()
    {
        System.DateTime now = GameTime.Now;
        System.TimeSpan dif = now - AppData.DontView_Day;

        if (AppData.DontView_Day.Equals(System.DateTime.MinValue) || dif.TotalHours >= 24)
        {
            AppData.DontView_Day = System.DateTime.MinValue;
            OpenEventPopup.instance.Show();
            return;
        }

        OpenEventPopup.instance.nState = 2;
    }
    /// <summary>
    /// Same rule as the event popup, using its own suppression time.
    /// </summary>
    public void AutoBugReportEventShow()
    {
        System.DateTime now = GameTime.Now;
        System.TimeSpan dif = now - AppData.DontBugReportView_Day;

        if (AppData.DontBugReportView_Day.Equals(System.DateTime.MinValue) 
            || dif.TotalHours >= 24)
        {
            AppData.DontBugReportView_Day = System.DateTime.MinValue;
            BugReportPopup.instance.Show();
            return;
        }

        BugReportPopup.instance.nState = 2;
    }
    public void OnBtnSpecialDailyCheck()
    {
        // On the first visit ever, the special daily start is stamped with now, day 0 is marked as
        // checked, and the state is pushed when logged in.
        if (AppData.strSpecialDailyStartDate.Equals(System.DateTime.MinValue.ToString("yyyy-MM-dd HH:mm:ss")))
        {
            AppData.strSpecialDailyStartDate = GameTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            AppData.liSpecialDayChecks[0] = 1;
            if (AppData.eLoginState != LOGIN_STATE.LOGIN_NONE)
            {
                ServerlessManager.Instance.Set_To_Server_SpecialDailyState();
            }
        }

        System.DateTime now = GameTime.Now;
        System.DateTime dataTime = System.DateTime.MinValue;

        // Same date handling as OnDateCheck: a bad date becomes now, and a minimum date becomes
        // yesterday.
        if (System.DateTime.TryParse(AppData.strSpecialDailyDate, out dataTime) == false)
        {
            dataTime = now;
            AppData.strSpecialDailyDate = now.ToString();
        }

        if (dataTime.Equals(System.DateTime.MinValue))
        {
            dataTime = now.AddDays(-1);
            AppData.strSpecialDailyDate = now.ToString();
        }

        AppData.Save();

        // Unlike OnDateCheck, this compares only the day of the month, so the same day number in
        // different months counts as the same day.
        SpecialDateCheckPopup.instance.bOnce = (dataTime < now && dataTime.Day != now.Day);
        SpecialDateCheckPopup.instance.Show();
    }
}
