/*
 * Runs the tutorial scene. When not in net mode, Start builds a fixed player loadout, creates the
 * speech bubble and hides the guidance widgets, then InitAfterPlayerCreate wires the skill buttons
 * and starts the HUD refresh, the play timer and the scripted intro. The script moves through
 * chained coroutines tracked by nTutoState: intro illustrations (1), guided move, attack, blink
 * and skill lessons (2), a boss-wave cutscene (3) and a village epilogue (4). Each lesson waits on
 * a flag that a button listener sets (bDash, bSkills) while raycast locks on liTouchable leave
 * only the expected control touchable. A skip jumps to GoQuestion; the final buttons save, take
 * the guest or platform path and load the lobby through the loading scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Scene controller; the coroutine handles below double as "is running" flags, being non-null only
/// while their coroutine is active, and several button handlers check them before they react.
/// </summary>
public class TutorialSceneCtrl : MonoBehaviour {
	public Text txtCoin; //<!아이템 개수
	public Text txtHP; //<!hp
	public Text txtRoon; //<!스테이지내에서 얻은 룬
    public Text txtStage; //<!현재 스테이지
    public Text txtTotalTimer; //<!총 플레이시간
    /// <summary>
    /// Narration line for the intro and epilogue, typed out by its UITypewritterAction and shown or
    /// hidden around those sequences.
    /// </summary>
    public Text txtDiscript;
    /// <summary>
    /// Shows remaining and maximum basic attacks as "left/max", refreshed every frame by
    /// RefleshPlayerInfo.
    /// </summary>
    public Text txtBullet;
    //
    public GameObject objHPGage; //<!HP Gauge Object
    public GameObject objMPGage; //<!MP Gauge Object
    public Sprite noneSelected;
    public Image imgHit; //<!hit ui
    public Image imgDie; //<!mob die ui
    public Button btnSkip;
    /// <summary>
    /// Closing question panel, shown at the end of the epilogue or right away by GoQuestion.
    /// </summary>
    public GameObject Ques;
    /// <summary>
    /// Movement and attack pads; both are disabled in GoQuestion and in the cutscene so the player
    /// can no longer steer.
    /// </summary>
    public VirtualPad pad;
    public VirtualPad_att pad_att;
    public GameObject Player; //<!플레이어
    public GameObject clearfail;
    [HideInInspector]
    public List<GameObject> Monsters = new List<GameObject>();
    public ObjectPool Coins = new ObjectPool();
    public GameObject CautionPopup;
    public GameObject builder;
    /// <summary>
    /// Three skill slot icons whose overrideSprite is set by RefleshSkillSlot.
    /// </summary>
    public Image[] imgSlots;
    public Image imgBulletGage;
    /// <summary>
    /// Indices 0 to 2 are the three skill buttons and index 3 is blink; InitAfterPlayerCreate
    /// indexes all four, so the array needs at least four entries.
    /// </summary>
    public Button[] skillbuttons;
    /// <summary>
    /// Shown while PlayerCtrl.IsReload_AllBullet reports true.
    /// </summary>
    public GameObject Check_Reload;
    public GameObject flash;
    public GameObject ComboView;
    public GameObject PlayerDieAnim;
    /// <summary>
    /// Spotlight overlay; ProcSetFocusUI moves the "_Alpha" texture offset and tiling of its
    /// material to frame one region of the UI.
    /// </summary>
    public GameObject Focus;
    /// <summary>
    /// Sprite that fades in and out on top of the player during the cutscene's teleport.
    /// </summary>
    public GameObject PlayerComeHere;
    /// <summary>
    /// Bouncing pointer; HereTouch animates its anchored position between two points.
    /// </summary>
    public GameObject Here;
    /// <summary>
    /// Text that ProcDragonMal fades in and out.
    /// </summary>
    public GameObject DragonMal;
    /// <summary>
    /// Large instruction text set by BigMal and hidden by StopBigMal.
    /// </summary>
    public GameObject BigTutoDisc;
    /// <summary>
    /// Touch gates by index, going by the lessons that unlock them: 0 for the attack lesson, 1 to 3
    /// for the skills in order, 4 for blink and 5 for movement, so at least six entries are needed.
    /// </summary>
    public List<Graphic> liTouchable = new List<Graphic>();
    #region MiniMap
    public GameObject minimap_s;
    public Button btnMini;
    /// <summary>
    /// True while the minimap is expanded; OnBtnMiniMap flips it.
    /// </summary>
    bool bMinimap = true;
    #endregion
    //
    private int nTutoState;
    /// <summary>
    /// Counts presses of the refuse button and picks which strPlz line OnBtnNope shows.
    /// </summary>
    private int nClickNope;
    /// <summary>
    /// Illustrations for the loading image: indices 0 to 2 in the intro, index 3 in the epilogue.
    /// </summary>
    public Sprite[] sprBegins;
	/// <summary>
	/// WorldUI speech bubble created in Start and reused by every WaveMal call.
	/// </summary>
	private GameObject mal;
    /// <summary>
    /// Read once in Start so the spotlight offset and tiling can be changed later without looking
    /// up the Image again.
    /// </summary>
    private Material matFocus;
    /// <summary>
    /// Movement check state: the player must get fMaxDist (3 units) away from vCheckStartPos in a
    /// straight line; fDist keeps the last measured distance and is never reset.
    /// </summary>
    private Vector2 vCheckStartPos = Vector2.zero;
    private float fMaxDist = 3.0f;
    private float fDist;
    /// <summary>
    /// One flag per skill, set in order 0, 1, 2 by OnBtnSkill; UsingSkills waits until all three
    /// are true.
    /// </summary>
    private bool[] bSkills = new bool[3];
    /// <summary>
    /// Set by the blink button listener, and only while procDash is running, so a blink before the
    /// blink lesson does not count.
    /// </summary>
    private bool bDash;
    /// <summary>
    /// Refusal lines: the first five presses read entries 0 to 4 in order, later presses take a
    /// random entry from index 5 to the end.
    /// </summary>
    public string[] strPlz;
    private Coroutine procHit;
    private Coroutine procDie;
    private Coroutine procEmergency;
    private Coroutine procFocus;
    private Coroutine procMal;
    private Coroutine procTuto;
    private Coroutine procAttMob;
    private Coroutine procDash;
    private Coroutine procCheckMoveDist;
    private Coroutine procSkill;
    /// <summary>
    /// Seconds since the scene started, advanced each frame by TotalTimerInStage.
    /// </summary>
    public float fStagePlayTime;
    private Coroutine procAllCancelOrDontActions;
    // Use this for initialization
    void Start () {
        // The popup is hidden first and handed to ServerlessManager so server calls can show it;
        // the stage counters are cleared before any HUD refresh reads them.
        CautionPopup.SetActive(false);
        ServerlessManager.Instance.CautionPopup = CautionPopup;
        AppData.nGoldInStage = 0;
        AppData.nComboInStage = -1;
        AppData.prevHitTime = DateTime.MinValue;
        AppData.currHitTime = GameTime.Now;
        AppData.eMainMode = AppData.MAIN_MODE.Main_Tutorial;
        // Only the offline path builds a player and starts the tutorial; with bNetMode true
        // nothing further runs here.
        if (!AppData.bNetMode)
        {
            // Item ids for cloth, weapon and pet come from the ItemData ids plus fixed offsets.
            AppData.nCloth = (int)ItemData.nClothID + 24;
            AppData.nWeapon = (int)ItemData.nWeaponID + 21;
            AppData.nPet = (int)ItemData.nPetID + 2;
            // Unlocks the three tutorial skills and puts them in preset-0 slots, which
            // RefleshSkillSlot reads when nCurrentSkillPreset is 0.
            AppData.SetSkillState("FireExplosion", 1);
            AppData.SetSkillState("FrostField", 1);
            AppData.SetSkillState("ElectricBlast", 1);
            AppData.strSkillSlot1 = "FireExplosion";
            AppData.strSkillSlot2 = "FrostField";
            AppData.strSkillSlot3 = "ElectricBlast";
            Player = AppData.CreatePlayer(AppData.GetItemData(AppData.nCloth).strName, false);
            Player.GetComponent<PlayerCtrl>().bAuto = false;
            Player.GetComponent<PlayerCtrl>().Init();
            Player.transform.position = Vector3.zero;
            Player.GetComponent<PlayerCtrl>().info.vDir = Vector2.right;
            Player.GetComponent<PlayerCtrl>().info.vMoveDir = Vector2.right;
            // RefleshPlayerInfo rewrites fRunSpeed every frame with fDefaultModeSpeed unless
            // nState is 32, so this zero holds only until the first refresh.
            Player.GetComponent<PlayerCtrl>().info.fRunSpeed = 0.0f;
            Player.GetComponent<PlayerCtrl>().info.fMPRatio = 0.1f;
            // A large HP pool (1000 of 1000) keeps the low-HP warning, which starts at 30 percent
            // or less, out of the way during the lessons.
            Player.GetComponent<PlayerCtrl>().info.fMaxHP = 1000.0f;
            Player.GetComponent<PlayerCtrl>().info.fHP = 1000.0f;
            // The bubble follows Player through PlayerMalUI.Parent and stays hidden until WaveMal
            // shows it.
            mal = (GameObject)Instantiate(Resources.Load("Prefabs/WorldUI"));
            mal.name = "WorldUI";
            mal.GetComponent<PlayerMalUI>().Parent = Player;
            mal.SetActive(false);
            // The guidance widgets start hidden; each lesson turns on only the ones it needs.
            matFocus = Focus.GetComponent<Image>().material;
            Focus.SetActive(false);
            PlayerComeHere.SetActive(false);
            Here.SetActive(false);
            DragonMal.SetActive(false);
            BigTutoDisc.SetActive(false);
            // Needs Player to be set, since the steps that follow read its PlayerCtrl and track
            // it.
            InitAfterPlayerCreate();
        }
    }
    /// <summary>
    /// Starts the HUD refresh, fades the load effect, builds the tutorial stage, sets up the skill
    /// slots and buttons, adds the player to the minimap, then starts the timer and the intro.
    /// </summary>
    public void InitAfterPlayerCreate()
    {
        StartCoroutine(RefleshPlayerInfo());
        GameObject.Find("LoadEffect").GetComponent<ToMainLoadingEffect>().OnColor(Color.black);
        if (AppData.eMainMode == AppData.MAIN_MODE.Main_Tutorial)
        {
            // Only in tutorial mode does the builder set up the stage for nCurrentStageNum.
            builder.GetComponent<TutorialBuilder>().Init((int)AppData.nCurrentStageNum);
        }
        txtStage.text = LocalizedDiscription.GetDiscript("disc_TutorialName");
        RefleshSkillSlot();
        // Each skill button gets two listeners; UnityEvent calls them in the order they were
        // added, so CoolDown casts the skill before OnBtnSkill advances the lesson.
        this.skillbuttons[0].onClick.AddListener(() => CoolDown(0));
        this.skillbuttons[1].onClick.AddListener(() => CoolDown(1));
        this.skillbuttons[2].onClick.AddListener(() => CoolDown(2));
        this.skillbuttons[3].onClick.AddListener(() => OnBlinkCoolTimer());
        this.skillbuttons[0].onClick.AddListener(() => OnBtnSkill(0));
        this.skillbuttons[1].onClick.AddListener(() => OnBtnSkill(1));
        this.skillbuttons[2].onClick.AddListener(() => OnBtnSkill(2));
        // bDash is set whether or not the blink actually fired, but only while the blink lesson
        // coroutine procDash is waiting.
        this.skillbuttons[3].onClick.AddListener(() => {
            if (procDash != null && !bDash)
            {
                bDash = true;
            }
        });
        // Tells the camera controller to look up the player now that it exists.
        Camera.main.gameObject.GetComponent<CamCtrl>().CheckPlayer();
		// 미니맵 플레이어 추가
		AddMiniPlayer (Player);
        StartCoroutine(TotalTimerInStage());
        // The handle is kept so TutorialAnim_Second can stop this coroutine when the tutorial is
        // skipped.
        procTuto = StartCoroutine(TutorialAnim_First());
    }
    /// <summary>
    /// Finds an icon for each equipped skill and shows noneSelected where none matches.
    /// </summary>
    public void RefleshSkillSlot()
    {
        string[] skillname = new string[] { string.Empty, string.Empty, string.Empty };
        // Preset 0 uses slots 1 to 3 and any other preset uses slots 4 to 6.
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
        // A sprite matches when its name contains the lowercased skill name after index 0. For
        // "FireExplosion", a sprite named "icon_fireexplosion" matches at index 5, but one named
        // "fireexplosion" returns 0 and is skipped. The sprite name itself is not lowercased.
        List<Sprite> tSite = new List<Sprite>(SkillStates.Instance.skillicons);
        Sprite spr1 = tSite.Find(idx => idx.name.IndexOf(skillname[0].ToString().ToLower()) > 0);
        Sprite spr2 = tSite.Find(idx => idx.name.IndexOf(skillname[1].ToString().ToLower()) > 0);
        Sprite spr3 = tSite.Find(idx => idx.name.IndexOf(skillname[2].ToString().ToLower()) > 0);
        imgSlots[0].overrideSprite = spr1 != null ? spr1 : noneSelected;
        imgSlots[1].overrideSprite = spr2 != null ? spr2 : noneSelected;
        imgSlots[2].overrideSprite = spr3 != null ? spr3 : noneSelected;
    }
    /// <summary>
    /// Fires skill _idx only when the player can fire it and the "Cool" sibling under the button's
    /// parent reports nState 2; the cooldown display starts before SkillFire.
    /// </summary>
    public void CoolDown(int _idx)
    {
        GameObject objCool = skillbuttons[_idx].transform.parent.transform.Find("Cool").gameObject;
        // Always checks preset 0, while OnBlinkCoolTimer passes nCurrentSkillPreset.
        if(Player.GetComponent<PlayerCtrl>().IsFirable(_idx, 0)&&objCool.GetComponent<SkillCooltime>().nState == 2)
        {
            float fTime = Player.GetComponent<PlayerCtrl>().Skills[_idx].fCoolTime;
            objCool.GetComponent<SkillCooltime>().CoolDown(fTime);
            Player.GetComponent<PlayerCtrl>().SkillFire(_idx);
        }
    }
    /// <summary>
    /// Counts up forever and shows minutes and seconds.
    /// </summary>
    IEnumerator TotalTimerInStage()
    {
        fStagePlayTime = 0.0f;
        float mtimer = 0.0f;
        float stimer = 0.0f;
        while (true)
        {
            yield return null;
            fStagePlayTime += Time.deltaTime;
            mtimer = fStagePlayTime / 60.0f;
            // For 125.7 s: 125.7 / 60 = 2.095, shown as 2; (int)125.7 % 60 = 5; result "02:05".
            // Minutes have no upper bound, so 6000 s shows "100:00".
            stimer = (float)((int)fStagePlayTime % 60);
            txtTotalTimer.text = string.Format("{0:00}:{1:00}", (int)mtimer, (int)stimer);
        }
    }
    /// <summary>
    /// Each frame, copies the player's ammo, gold, rune, HP and MP into the HUD, manages the low-HP
    /// warning, applies the cutscene freeze and detects death.
    /// </summary>
    IEnumerator RefleshPlayerInfo()
    {
        while (true)
        {
            if (Player != null)
            {
                PlayerCtrl plsc = Player.GetComponent<PlayerCtrl>();
                PlayerCtrl.PlayerInfo pi = Player.GetComponent<PlayerCtrl>().info;
                //
                int ntemp = AppData.nMaxBasicAttackCount - AppData.nCurrentBasicAttackCount;
                // Remaining shots are maximum minus used basic attacks; for 7 used of 10 the text
                // reads "3/10" and the gauge fills 0.3.
                txtCoin.text = string.Format("{0}", AppData.nGoldInStage);//<!아이템 개수
                txtRoon.text = string.Format("{0}", AppData.nLoonInStage);
                txtBullet.text = string.Format("{0}/{1}", ntemp, AppData.nMaxBasicAttackCount);
                imgBulletGage.fillAmount = (float)ntemp / (float)AppData.nMaxBasicAttackCount;
                Check_Reload.SetActive(plsc.IsReload_AllBullet());
                //
                GameObject hpObj = objHPGage.transform.Find("H").gameObject;
                // HP is shown by scaling the "H" child along x; 250 of 1000 gives 0.25.
                Vector2 hpScale = hpObj.transform.localScale;
                hpScale.x = pi.fHP / pi.fMaxHP;
                txtHP.text = string.Format("{0:N0}/{1:N0}", pi.fHP, pi.fMaxHP);
                hpObj.transform.localScale = hpScale;
                // At 30 percent or less the heartbeat warning starts once; a running hit flash is
                // stopped first because both drive imgHit's tween.
                if (hpScale.x <= 0.3f && procEmergency == null)
                {
                    if (procHit != null)
                    {
                        StopCoroutine(procHit);
                    }
                    procEmergency = StartCoroutine(AreYouOk());
                }else if(hpScale.x <= 0.0f && procEmergency != null)
                {
                    // Reached only when HP is at or below zero while the warning still runs, so
                    // the warning is stopped and the same cleanup as AreYouOk's exit is done here.
                    StopCoroutine(procEmergency);
                    SoundManager.Instance.Loop("sfx_character_heartbeat_01", false);
                    SoundManager.Instance.Stop("sfx_character_heartbeat_01");
                    imgHit.GetComponent<UITweenColor>().enabled = false;
                    imgHit.color = new Color(1f, 0f, 0f, 0f);
                    procEmergency = null;
                }
                //
                for (int a = 0; a < pi.nMaxMP; a++)
                {
                    // The first nMP of nMaxMP pips are shown: with nMaxMP 5 and nMP 2, children 0
                    // and 1 are on and 2 to 4 are off. objMPGage needs at least nMaxMP children.
                    if (a < pi.nMP)
                    {
                        objMPGage.transform.GetChild(a).gameObject.SetActive(true);
                    }
                    else if (a >= pi.nMP)
                    {
                        objMPGage.transform.GetChild(a).gameObject.SetActive(false);
                    }
                }
                //
                if (pi.bAtt == true)
                {
                    // While the player is attacking, lets the attack lesson hide its spotlight.
                    IsFirstAtt();
                }
                //
                if(pi.nState == 32)
                {
                    // nState 32 is the freeze set by TutorialAnim_Third: movement, attacks and
                    // animation are held off every frame. Any other state restores default speed
                    // and the animator.
                    pi.bMove = false;
                    pi.bAtt = false;
                    pi.fRunSpeed = 0.0f;
                    Player.GetComponent<Animator>().enabled = false;
                }
                else
                {
                    pi.fRunSpeed = pi.fDefaultModeSpeed;
                    Player.GetComponent<Animator>().enabled = true;
                }
                //
                if (pi.fHP <= 0)
                {
                    // Death starts the fail animation and ends this loop, so the HUD stops
                    // updating afterwards.
                    Failed();
                    break;
                }
            }
            yield return null;
        }
    }
    #region Player Attack
    /// <summary>
    /// Shows the combo counter if one is assigned.
    /// </summary>
    public void PrintComboView()
    {
        if(ComboView != null)
        {
            this.ComboView.GetComponent<ComboView>().View();
        }
    }
    void Failed()
    {
        // The camera is put back on the player before the death animation starts.
        CamReset();
        PlayerDieAnim.GetComponent<PlayerDieAnim>().Init(Player);
    }
    void CamReset()
    {
        Vector3 pos = Camera.main.transform.position;
        // CamPosModulate adjusts pos through ref from the player position; the zoom is then reset
        // to 5.
        Camera.main.GetComponent<CamCtrl>().CamPosModulate(ref pos, Player.transform.position);
        Camera.main.transform.position = pos;
        Camera.main.orthographicSize = 5.0f;
    }
    /// <summary>
    /// Blink uses fBlinkCooltime and the current preset; when blink is not ready a cooldown sound
    /// plays instead.
    /// </summary>
    public void OnBlinkCoolTimer()
    {
        GameObject objCool = null;
        objCool = skillbuttons[3].transform.parent.transform.Find("Cool").gameObject;
        if (Player.GetComponent<PlayerCtrl>().IsFirable(3, AppData.nCurrentSkillPreset) && objCool.GetComponent<SkillCooltime>().nState == 2)
        {
            float ntime = 0;
            ntime = Player.GetComponent<PlayerCtrl>().info.fBlinkCooltime;
            objCool.GetComponent<SkillCooltime>().CoolDown(ntime);
            Player.GetComponent<PlayerCtrl>().SkillFire(3);
        }
        else
        {
            SoundManager.Instance.Play("sfx_stage_cooltime_01");
        }
    }
    #endregion
    #region UI Action
    public void OnHitUIAnim()
    {
        // A hit flash is skipped while imgHit's tween is already on, which also covers the low-HP
        // warning and WarringGlow holding it.
        if (!imgHit.GetComponent<UITweenColor>().enabled)
        {
            procHit = StartCoroutine(HitUIProc());
        }
    }
    public void OnMobDieUIAnim()
    {
        if (!imgDie.GetComponent<UITweenColor>().enabled)
        {
            procDie = StartCoroutine(MobDieUIProc());
        }
    }
    /// <summary>
    /// Flashes imgDie from white to clear over 0.1 s, waits twice that (0.2 s), then leaves it
    /// clear and releases the tween.
    /// </summary>
    IEnumerator MobDieUIProc()
    {
        UITweenColor col = imgDie.GetComponent<UITweenColor>();
        col.duration = 0.1f;
        col.enabled = true;
        col.startColor = Color.white;
        col.endColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        col.Restart();

        yield return new WaitForSeconds(col.duration * 2);
        col.enabled = false;
        Color ori = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        imgDie.color = ori;

        procDie = null;
    }
    /// <summary>
    /// The same 0.1 s fade and 0.2 s wait as MobDieUIProc, in red on imgHit; procHit is cleared so
    /// the emergency warning can stop a later flash.
    /// </summary>
    IEnumerator HitUIProc()
    {
        UITweenColor col = imgHit.GetComponent<UITweenColor>();
        col.duration = 0.1f;
        col.enabled = true;
        col.startColor = Color.red;
        col.endColor = new Color(1.0f,0.0f,0.0f,0.0f);
        col.Restart();

        yield return new WaitForSeconds(col.duration*2);
        col.enabled = false;
        Color ori = new Color(1.0f, 0.0f, 0.0f, 0.0f);
        imgHit.color = ori;

        procHit = null;
    }
    /// <summary>
    /// Loops a 1 s red pulse and heartbeat until the HP ratio rises above 0.3, then clears both.
    /// Death is handled by RefleshPlayerInfo stopping it from outside.
    /// </summary>
    IEnumerator AreYouOk()
    {
        UITweenColor col = imgHit.GetComponent<UITweenColor>();
        col.duration = 1.0f;
        col.enabled = true;
        col.startColor = Color.red;
        col.endColor = new Color(1.0f, 0.0f, 0.0f, 0.0f);
        col.Restart();
        SoundManager.Instance.Loop("sfx_character_heartbeat_01", true);
        SoundManager.Instance.Play("sfx_character_heartbeat_01");
        while (true)
        {
            yield return null;
            float ratio = Player.GetComponent<PlayerCtrl>().info.fHP / Player.GetComponent<PlayerCtrl>().info.fMaxHP;
            if(ratio > 0.3f)
            {
                break;
            }
        }
        SoundManager.Instance.Loop("sfx_character_heartbeat_01", false);
        SoundManager.Instance.Stop("sfx_character_heartbeat_01");
        col.enabled = false;
        Color ori = new Color(1.0f, 0.0f, 0.0f, 0.0f);
        imgHit.color = ori;

        procEmergency = null;
    }
    public void WarringGlow(float _timer)
    {
        StartCoroutine(WarringGlowProc(_timer));
    }
    /// <summary>
    /// Triples the tween duration for _timer seconds and then puts back the value read at the
    /// start; with duration 0.1 the pulse runs at 0.3 until it ends.
    /// </summary>
    IEnumerator WarringGlowProc(float _timer)
    {
        UITweenColor col = imgHit.GetComponent<UITweenColor>();
        float orid = col.duration;
        col.enabled = true;
        col.duration = orid * 3.0f;
        col.startColor = Color.red;
        col.endColor = new Color(1.0f, 0.0f, 0.0f, 0.0f);
        col.Restart();

        yield return new WaitForSeconds(_timer);
        col.enabled = false;
        col.duration = orid;
        Color ori = new Color(1.0f, 0.0f, 0.0f, 0.0f);
        imgHit.color = ori;
    }
    #endregion
    #region MiniMap
    /// <summary>
    /// Expanding and collapsing slides the minimap and its button to fixed positions, and the arrow
    /// turns 180 degrees while collapsed.
    /// </summary>
    public void OnBtnMiniMap()
    {
        bMinimap = !bMinimap;
        GameObject miniarr = minimap_s.transform.Find("Cover").Find("arr").gameObject;
        if (bMinimap)
        {
            minimap_s.transform.localPosition = new Vector3(-7.22f, 2.46f, 100.0f);
            miniarr.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
            btnMini.GetComponent<RectTransform>().anchoredPosition = new Vector2(217.7f, 174.7001f);
        }
        else
        {
            minimap_s.transform.localPosition = new Vector3(-9.83f, 2.46f, 100.0f);
            miniarr.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 180.0f);
            btnMini.GetComponent<RectTransform>().anchoredPosition = new Vector2(32.3f, 174.7001f);
        }
    }
	/// <summary>
	/// Each minimap marker is a tracker prefab placed under minimap_s with Target set to the
	/// followed object and Board to the map.
	/// </summary>
	public void AddMiniPlayer(GameObject _player)
	{
        GameObject parent = minimap_s;
		GameObject player = (GameObject)Instantiate(Resources.Load ("Prefabs/Minimap/MiniPlayer_S"), parent.transform);
		player.GetComponent<MiniMapTracker_S> ().Target = _player;
		player.GetComponent<MiniMapTracker_S> ().Board = parent;	
	}
	public void AddMiniMob(GameObject _mob)
	{
        GameObject parent = minimap_s;
        GameObject mob = (GameObject)Instantiate(Resources.Load("Prefabs/Minimap/MiniMob_S"), parent.transform);
		mob.GetComponent<MiniMapTracker_S> ().Target = _mob;
		mob.GetComponent<MiniMapTracker_S> ().Board = parent;
	}
	public void AddMiniBoss(GameObject _boss)
	{
        GameObject parent = minimap_s;
        GameObject boss = (GameObject)Instantiate(Resources.Load("Prefabs/Minimap/MiniBoss_S"), parent.transform);
		boss.GetComponent<MiniMapTracker_S> ().Target = _boss;
		boss.GetComponent<MiniMapTracker_S> ().Board = parent;
	}
	#endregion
	#region Scenerio
	/// <summary>
	/// Counts skill presses only while UsingSkills is waiting, and only in order 0, 1, 2; any other
	/// press is ignored here but the skill is still cast by CoolDown.
	/// </summary>
	public void OnBtnSkill(int _idx)
    {
        if(procSkill != null)
        {
            // After skill 0 all touches lock, and 1.5 s later the spotlight moves to the next
            // button, liTouchable 2 unlocks and the pointer points at it; skill 1 does the same
            // with index 3.
            if (_idx == 0 && !bSkills[0] && !bSkills[1] && !bSkills[2])
            {
                bSkills[_idx] = true;
                StopFocus();
                StopHere();
                StopBigMal();
                AllLock(-1);
                StartCoroutine(NextSkillUsing(LocalizedDiscription.GetDiscript("disc_Tuto_NextSkillTry"), 1.5f, new Vector2(-5.92f, -1.21f), new Vector2(8.0f, 4.5f), 2));
                StartCoroutine(NextHere(1.5f, new Vector2(262.0f, -81.0f), new Vector2(242.0f, -81.0f)));
            }
            else if (_idx == 1 && bSkills[0] && !bSkills[1] && !bSkills[2])
            {
                bSkills[_idx] = true;
                StopFocus();
                StopHere();
                StopBigMal();
                AllLock(-1);
                StartCoroutine(NextSkillUsing(LocalizedDiscription.GetDiscript("disc_Tuto_NextSkillTry"), 1.5f, new Vector2(-6.86f, -1.21f), new Vector2(8.0f, 4.5f), 3));
                StartCoroutine(NextHere(1.5f, new Vector2(414.0f, -81.0f), new Vector2(394.0f, -81.0f)));
            }
            else if (_idx == 2 && bSkills[0] && bSkills[1] && !bSkills[2])
            {
                bSkills[_idx] = true;
                StopFocus();
                StopHere();
                StopBigMal();
                AllLock(-1);
            }
        }
    }
    /// <summary>
    /// Shows the prompt at once, then after _delay sets the spotlight, the big text and unlocks one
    /// touch index.
    /// </summary>
    IEnumerator NextSkillUsing(string _mal, float _delay, Vector2 _offset, Vector2 _tiling, int _idx)
    {
        procMal = StartCoroutine(WaveMal(_mal, 1.5f));
        yield return new WaitForSeconds(_delay);
        SetFocusUI(_offset, _tiling);
        BigMal(LocalizedDiscription.GetDiscript("disc_Tuto_WhereSkill"));
        UnLockTouch(_idx);
    }
    /// <summary>
    /// Moves the pointer after the same delay so it appears together with the spotlight.
    /// </summary>
    IEnumerator NextHere(float _delay, Vector2 _start, Vector2 _end)
    {
        yield return new WaitForSeconds(_delay);
        HereTouch(_start, _end);
    }
    /// <summary>
    /// Intro (state 1): three illustrations, each faded in from black, with narration typed line by
    /// line. Every line waits for the typewriter to finish and then 2 s; the last waits 1.5 s
    /// before the white flash, after which the scene moves on to TutorialAnim_Second.
    /// </summary>
    IEnumerator TutorialAnim_First()
    {
        nTutoState = 1;
        SoundManager.Instance.Play("bgm_tutorial_front_illust_01");
        yield return new WaitForSeconds(1.0f);
        txtDiscript.gameObject.SetActive(true);
        GameObject img = GameObject.Find("Canvas").transform.Find("imgLoading").gameObject;
        UIColorAction actColor = img.GetComponent<UIColorAction>();
        UITypewritterAction actWritter = txtDiscript.gameObject.GetComponent<UITypewritterAction>();
        // Picks the typewriter mode from the current language.
        if(LocalizedDiscription.eType == LocalizedDiscription.Local_Type.Local_Kor)
        {
            actWritter.eCodeType = UITypewritterAction.CodeType.Code_Kor;
        }
        else
        {
            actWritter.eCodeType = UITypewritterAction.CodeType.Code_NoneKor;
        }
        img.GetComponent<Image>().overrideSprite = sprBegins[0];
        actColor.Start = new Color(0.0f, 0.0f, 0.0f, 1.0f);
        actColor.End = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        actColor.During = 0.5f;
        actColor.Play();
        actWritter.End = LocalizedDiscription.GetDiscript("disc_Tuto_Ment1");
        actWritter.Play();
        yield return new WaitUntil(()=> { return actWritter.IsDone; });
        yield return new WaitForSeconds(2.0f);
        actWritter.End = LocalizedDiscription.GetDiscript("disc_Tuto_Ment2");
        actWritter.Play();
        yield return new WaitUntil(() => { return actWritter.IsDone; });
        yield return new WaitForSeconds(2.0f);
        // Between illustrations the image fades to black for 0.5 s before the sprite is swapped
        // and faded back in.
        actColor.Start = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        actColor.End = new Color(0.0f, 0.0f, 0.0f, 1.0f);
        actColor.During = 0.5f;
        actColor.Play();
        yield return new WaitForSeconds(actColor.During);
        img.GetComponent<Image>().overrideSprite = sprBegins[1];
        actColor.Start = new Color(0.0f, 0.0f, 0.0f, 1.0f);
        actColor.End = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        actColor.During = 0.5f;
        actColor.Play();
        actWritter.End = LocalizedDiscription.GetDiscript("disc_Tuto_Ment3");
        actWritter.Play();
        yield return new WaitUntil(() => { return actWritter.IsDone; });
        yield return new WaitForSeconds(2.0f);
        actWritter.End = LocalizedDiscription.GetDiscript("disc_Tuto_Ment4");
        actWritter.Play();
        yield return new WaitUntil(() => { return actWritter.IsDone; });
        yield return new WaitForSeconds(2.0f);
        actWritter.End = LocalizedDiscription.GetDiscript("disc_Tuto_Ment5");
        actWritter.Play();
        yield return new WaitUntil(() => { return actWritter.IsDone; });
        yield return new WaitForSeconds(2.0f);
        actWritter.End = LocalizedDiscription.GetDiscript("disc_Tuto_Ment6");
        actWritter.Play();
        yield return new WaitUntil(() => { return actWritter.IsDone; });
        yield return new WaitForSeconds(2.0f);
        actColor.Start = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        actColor.End = new Color(0.0f, 0.0f, 0.0f, 1.0f);
        actColor.During = 0.5f;
        actColor.Play();
        yield return new WaitForSeconds(actColor.During);
        img.GetComponent<Image>().overrideSprite = sprBegins[2];
        actColor.Start = new Color(0.0f, 0.0f, 0.0f, 1.0f);
        actColor.End = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        actColor.During = 0.5f;
        actColor.Play();
        actWritter.End = LocalizedDiscription.GetDiscript("disc_Tuto_Ment7");
        actWritter.Play();
        yield return new WaitUntil(() => { return actWritter.IsDone; });
        yield return new WaitForSeconds(2.0f);
        actWritter.End = LocalizedDiscription.GetDiscript("disc_Tuto_Ment8");
        actWritter.Play();
        yield return new WaitUntil(() => { return actWritter.IsDone; });
        yield return new WaitForSeconds(1.5f);
        txtDiscript.gameObject.SetActive(false);
        flash.SetActive(true);
        flash.GetComponent<UIColorAction>().Play();
        // The illustration is hidden only after the flash has finished, so the cut happens behind
        // the flash.
        yield return new WaitUntil(() => { return flash.GetComponent<UIColorAction>().IsDone; });
        flash.SetActive(false);
        img.SetActive(false);
        SoundManager.Instance.Stop("bgm_tutorial_front_illust_01");
        StartCoroutine(TutorialAnim_Second());
    }
    /// <summary>
    /// Stops the intro music and opens the skip popup; in either state, confirming locks all
    /// touches and goes to the closing question.
    /// </summary>
    public void SkipFirstAnim()
    {
        SoundManager.Instance.Stop("bgm_tutorial_front_illust_01");
        if (nTutoState == 1)
        {
            TutorialSkipPopup.instance.actSkip = () =>
            {
                AllLock(-1);
                GoQuestion();
            };
            TutorialSkipPopup.instance.actGo = null;
            TutorialSkipPopup.instance.Show();
        }
        else
        {
            TutorialSkipPopup.instance.actSkip = () =>
             {
                 AllLock(-1);
                 GoQuestion();
             };
            TutorialSkipPopup.instance.actGo = null;
            TutorialSkipPopup.instance.Show();
        }
    }
    /// <summary>
    /// Ends the tutorial early: the pads go off, all enemies are removed, a watcher keeps the
    /// guidance hidden, and the player is put at the origin facing down before the question panel
    /// opens.
    /// </summary>
    void GoQuestion()
    {
        pad.enabled = false;
        pad_att.enabled = false;

        StartCoroutine(ByeMobs(false));
        StartCoroutine(ByeMobs(true));
        procAllCancelOrDontActions = StartCoroutine(ProcAllCancelOrDontActions());
        // From state 4 on the epilogue has been reached, so the skip flag is left unchanged.
        if (nTutoState != 4)
        {
            AppData.bTutorialSkip = true;
        }
        Player.GetComponent<PlayerCtrl>().info.bMove = false;//!잠시 체크를 위해 꺼놓자!
        Player.GetComponent<PlayerCtrl>().info.vDir = Vector2.down;
        Player.GetComponent<PlayerCtrl>().info.vMoveDir = Vector2.down;
        Player.transform.position = Vector3.zero;
        Player.transform.rotation = Quaternion.Euler(0.0f, 0.0f, -90.0f);
        Ques.SetActive(true);
        btnSkip.gameObject.SetActive(false);
    }
    /// <summary>
    /// Loops with no exit and hides narration, illustration, pointer, flash, spotlight and big text
    /// every frame, so coroutines still running after a skip cannot show them again.
    /// </summary>
    IEnumerator ProcAllCancelOrDontActions()
    {
        GameObject img = GameObject.Find("Canvas").transform.Find("imgLoading").gameObject;
        UIColorAction actimg = img.GetComponent<UIColorAction>();
        UITypewritterAction actWritter = txtDiscript.gameObject.GetComponent<UITypewritterAction>();
        UIPositionAction actPos = Here.GetComponent<UIPositionAction>();
        UIColorAction actFlash = flash.GetComponent<UIColorAction>();
        while (true)
        {
            yield return null;
            actimg.Stop();
            img.SetActive(false);
            actWritter.Stop();
            txtDiscript.gameObject.SetActive(false);
            actPos.Stop();
            Here.SetActive(false);
            actFlash.Stop();
            flash.SetActive(false);
            StopFocus();
            BigTutoDisc.SetActive(false);
        }
    }
    /// <summary>
    /// Plays the epilogue's closing lines with timed gaps, turns the player to face down and then
    /// opens the question panel.
    /// </summary>
    IEnumerator QueAnim()
    {
        UITypewritterAction actWritter = txtDiscript.gameObject.GetComponent<UITypewritterAction>();
        actWritter.Stop();
        actWritter.gameObject.SetActive(false);
        SoundManager.Instance.Play("bgm_stage_01");
        procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_AfterMent1"), 1.5f));
        yield return new WaitForSeconds(2.5f);
        procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_AfterMent2"), 1.5f));
        yield return new WaitForSeconds(2.5f);
        Player.GetComponent<PlayerCtrl>().info.vDir = Vector2.down;
        Player.GetComponent<PlayerCtrl>().info.vMoveDir = Vector2.down;
        Player.transform.rotation = Quaternion.Euler(0.0f, 0.0f, -90.0f);
        yield return new WaitForSeconds(2.5f);
        procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_AfterMent3"), 1.5f));
        yield return new WaitForSeconds(1.5f);
        procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_AfterMent4"), 1.5f));
        yield return new WaitForSeconds(2.5f);
        Ques.SetActive(true);
    }
    /// <summary>
    /// Shows the skip popup with no callbacks and waits for its nState to reach 1. If bTutorialSkip
    /// is set by then, the nickname popup opens and the scene jumps to the question.
    /// </summary>
    IEnumerator TutorialAnim_Second()
    {
        TutorialSkipPopup.instance.actSkip = null;
        TutorialSkipPopup.instance.actGo = null;
        TutorialSkipPopup.instance.Show();
        yield return new WaitUntil(() => { return TutorialSkipPopup.instance.nState == 1; });
        if (AppData.bTutorialSkip)
        {
            SoundManager.Instance.Stop("bgm_tutorial_front_illust_01");
            NicknamePopup.instance.Show();
            if(procTuto != null)
            {
                StopCoroutine(procTuto);
            }
            GoQuestion();
            yield break;
        }
        // Lesson start (state 2): the player stands in its normal state at default speed and only
        // the movement gate (index 5) unlocks, after the first prompt.
        nTutoState = 2;
        Player.GetComponent<PlayerCtrl>().info.bMove = false;//!잠시 체크를 위해 꺼놓자!
        Player.GetComponent<PlayerCtrl>().info.fRunSpeed = Player.GetComponent<PlayerCtrl>().info.fDefaultModeSpeed;
        Player.GetComponent<PlayerCtrl>().info.nState = 0;
        AllLock(-1);
        procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_FirstMove"), 1.5f));
        yield return new WaitForSeconds(1.5f);
        SoundManager.Instance.Play("bgm_stage_01");
        UnLockTouch(5);
        procCheckMoveDist = StartCoroutine(ProcCheckMove());
        yield return null;
    }
    public void BigMal(string _mal)
    {
        BigTutoDisc.SetActive(true);
        BigTutoDisc.GetComponent<Text>().text = _mal;
    }
    public void StopBigMal()
    {
        BigTutoDisc.SetActive(false);
    }
    /// <summary>
    /// Applies tiling and offset to the "_Alpha" texture of the spotlight material; it finishes in
    /// the first step, so the spotlight is set the moment it is started.
    /// </summary>
    IEnumerator ProcSetFocusUI(Vector2 _offset, Vector2 _tiling)
    {
        Focus.SetActive(true);
        matFocus.SetTextureScale("_Alpha", _tiling);
        matFocus.SetTextureOffset("_Alpha", _offset);
        yield break;
    }
    /// <summary>
    /// Any earlier spotlight coroutine is stopped before the new one starts, so only one holds
    /// procFocus.
    /// </summary>
    public void SetFocusUI(Vector2 _offset, Vector2 _tiling)
    {
        if (procFocus != null)
        {
            StopCoroutine(procFocus);
        }
        procFocus = StartCoroutine(ProcSetFocusUI(_offset, _tiling));
    }
    /// <summary>
    /// A Graphic with raycastTarget false ignores touches, which keeps its control from being
    /// pressed.
    /// </summary>
    public void LockTouch(int _idx)
    {
        liTouchable[_idx].raycastTarget = false;
    }
    public void UnLockTouch(int _idx)
    {
        liTouchable[_idx].raycastTarget = true;
    }
    /// <summary>
    /// Locks every gate, then reopens one when _unlock is 0 or more; -1 leaves all locked.
    /// </summary>
    public void AllLock(int _unlock)
    {
        liTouchable.ForEach((gr) => { gr.raycastTarget = false; });
        if (_unlock > -1)
        {
            UnLockTouch(_unlock);
        }
    }
    public void AllUnLock()
    {
        liTouchable.ForEach((gr) => { gr.raycastTarget = true; });
    }
    public void StopFocus()
    {
        if (procFocus != null)
        {
            StopCoroutine(procFocus);
        }
        Focus.SetActive(false);
    }
    /// <summary>
    /// Hides the spotlight on attack only while the attack lesson is waiting for the goblin
    /// (procAttMob set) in state 2.
    /// </summary>
    public void IsFirstAtt()
    {
        if (procAttMob != null && nTutoState == 2)
        {
            StopFocus();
        }
    }
    /// <summary>
    /// Waits until the player is fMaxDist from where this started; from (0,0), reaching (2,2.5)
    /// gives about 3.2 and passes.
    /// </summary>
    IEnumerator ProcCheckMove()
    {
        vCheckStartPos = Player.transform.position;
        while (fDist < fMaxDist)
        {
            yield return null;
            fDist = Vector2.Distance(vCheckStartPos, Player.transform.position);
        }
        procCheckMoveDist = null;
        procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_CheckMove"), 1.5f));
        // Once the move check passes, everything locks while the next prompts play, then the
        // goblin spawns and only the attack gate (index 0) unlocks with spotlight and pointer.
        AllLock(-1);
        yield return new WaitForSeconds(1.5f);
        procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_ThereGBL"), 1.5f));
        StartCoroutine(SommonGBL());
        yield return new WaitForSeconds(1.5f);
        procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_HowAttack1"), 1.5f));
        yield return new WaitForSeconds(1.5f);
        procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_AttackTry"), 1.5f));
        SetFocusUI(new Vector2(-4.63f, -0.21f), new Vector2(6.0f, 3.3f));
        HereTouch(new Vector2(330.0f, -218.0f), new Vector2(310.0f, -218.0f));
        BigMal(LocalizedDiscription.GetDiscript("disc_Tuto_HowAttack2"));
        UnLockTouch(0);
    }
    /// <summary>
    /// Spawns a practice goblin 2 s after the call at (5, 0.25).
    /// </summary>
    IEnumerator SommonGBL()
    {
        yield return new WaitForSeconds(2.0f);
        GameObject wrr = (GameObject)Instantiate(Resources.Load("Prefabs/Monsters/GoblinWrr"));
        MonsterBase.InfoFromEditor tempData = new MonsterBase.InfoFromEditor();
        tempData.bDirty = true;
        // With fAtt 0 the goblin deals no damage; its HP is five times the player's attack, so
        // fAtt 20 gives 100 HP.
        tempData.fAtt = 0.0f;
        tempData.fMaxHP = Player.GetComponent<PlayerCtrl>().info.fAtt * 5;
        tempData.fMoveSpeed = 1.0f;
        wrr.transform.position = new Vector3(5.0f, 0.25f);
        wrr.GetComponent<GoblinWrrCtrl>().LoadData = tempData;
        wrr.GetComponent<GoblinWrrCtrl>().Init();
        yield return new WaitForSeconds(1.0f);
        // When the tutorial was skipped in the meantime, the lesson chain stops here.
        if (AppData.bTutorialSkip)
        {
            //!skip is true->do not proc anymore
        }
        else
        {
            procAttMob = StartCoroutine(KillTempMob(wrr));
        }
    }
    /// <summary>
    /// Shows the pointer at _start and plays its motion toward _end.
    /// </summary>
    void HereTouch(Vector2 _start, Vector2 _end)
    {
        Here.SetActive(true);
        Here.GetComponent<RectTransform>().anchoredPosition = _start;
        Here.GetComponent<UIPositionAction>().Start = _start;
        Here.GetComponent<UIPositionAction>().End = _end;
        Here.GetComponent<UIPositionAction>().Play();
    }
    public void StopHere()
    {
        Here.GetComponent<UIPositionAction>().Stop();
        Here.SetActive(false);
    }
    /// <summary>
    /// Polls the goblin's HP each frame; at zero or below it praises, clears guidance, locks all,
    /// then starts the blink lesson and unlocks index 4.
    /// </summary>
    IEnumerator KillTempMob(GameObject _mob)
    {
        yield return new WaitUntil(() => { return _mob.GetComponent<MonsterBase>().info.fHP <= 0; });
        procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_Easy"), 1.5f));
        StopHere();
        StopBigMal();
        AllLock(-1);
        yield return new WaitForSeconds(1.5f);
        // Clearing procAttMob stops IsFirstAtt from hiding the blink lesson's spotlight.
        procAttMob = null;
        procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_Blink"), 1.5f));
        yield return new WaitForSeconds(1.5f);
        procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_HowBlink1"), 1.5f));
        SetFocusUI(new Vector2(-8.85f, -0.10f), new Vector2(12.0f, 7.0f));
        HereTouch(new Vector2(252.0f, -295.0f), new Vector2(232.0f, -295.0f));
        BigMal(LocalizedDiscription.GetDiscript("disc_Tuto_HowBlink2"));
        UnLockTouch(4);
        if (AppData.bTutorialSkip)
        {
            //!skip is true->do not proc anymore
        }
        else
        {
            procDash=StartCoroutine(Daaaaaaaaaash());
        }
    }
    /// <summary>
    /// Waits for the blink listener to set bDash, then clears the guidance and starts the skill
    /// lesson, with only liTouchable 1 unlocked.
    /// </summary>
    IEnumerator Daaaaaaaaaash()
    {
        yield return new WaitUntil(() => { return bDash == true; });
        StopFocus();
        StopHere();
        AllLock(-1);
        procDash = null;
        procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_CheckBlink"), 1.5f));
        StopBigMal();
        yield return new WaitForSeconds(1.5f);
        procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_Skill"), 1.5f));
        yield return new WaitForSeconds(1.5f);
        procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_SkillTry"), 1.5f));
        if (AppData.bTutorialSkip)
        {
            //!skip is true->do not proc anymore
        }
        else
        {
            // UsingSkills starts before the first skill button unlocks, so OnBtnSkill already sees
            // procSkill set on the first press.
            procSkill = StartCoroutine(UsingSkills());
        }
        SetFocusUI(new Vector2(-5.39f, -0.68f), new Vector2(8.0f, 4.5f));
        HereTouch(new Vector2(180.0f, -170.0f), new Vector2(160.0f, -170.0f));
        BigMal(LocalizedDiscription.GetDiscript("disc_Tuto_WhereSkill"));
        UnLockTouch(1);
    }
    /// <summary>
    /// After all three skills, spotlights the minimap and then HP/MP for 3 s each, unlocks every
    /// control and starts the wave.
    /// </summary>
    IEnumerator UsingSkills()
    {
        yield return new WaitUntil(() => { return bSkills[0] == true && bSkills[1] == true && bSkills[2] == true; });
        procSkill = null;
        AllLock(-1);
        procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_AllTry"), 1.5f));
        yield return new WaitForSeconds(1.5f);
        StopBigMal();
        procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_Minimap1"), 3.0f));
        SetFocusUI(new Vector2(0.16f, -1.63f), new Vector2(4.0f, 3.0f));
        BigMal(LocalizedDiscription.GetDiscript("disc_Tuto_Minimap2"));
        yield return new WaitForSeconds(3.0f);
        StopFocus();
        StopBigMal();
        procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_HPMP1"), 3.0f));
        SetFocusUI(new Vector2(-0.50f, 0.16f), new Vector2(2.0f, 6.0f));
        BigMal(LocalizedDiscription.GetDiscript("disc_Tuto_HPMP2"));
        yield return new WaitForSeconds(3.0f);
        StopFocus();
        StopBigMal();
        AllUnLock();
        // Queues four callbacks on the builder's liBeforeWave, each showing one wave line; the
        // fourth also starts the cutscene and replaces procTuto.
        builder.GetComponent<TutorialBuilder>().liBeforeWave.Add(() => { procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_Wave1"), 1.5f)); });
        builder.GetComponent<TutorialBuilder>().liBeforeWave.Add(() => { procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_Wave2"), 1.5f)); });
        builder.GetComponent<TutorialBuilder>().liBeforeWave.Add(() => { procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_Wave3"), 1.5f)); });
        builder.GetComponent<TutorialBuilder>().liBeforeWave.Add(() => { procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_Wave4"), 1.5f)); procTuto = StartCoroutine(TutorialAnim_Third()); });
        builder.GetComponent<TutorialBuilder>().StartWave();
    }
    /// <summary>
    /// Shows the shared bubble 1.5 units above the player, turned to the camera, for _during
    /// seconds; it is placed once and not moved while shown.
    /// </summary>
    IEnumerator WaveMal(string _mal,float _during = 1.5f)
    {
        mal.SetActive(true);
        mal.transform.position = Player.transform.position + new Vector3(0.0f, 1.5f, 0.0f);
        mal.transform.rotation = Camera.main.transform.rotation;
        Text txt = mal.transform.Find("tolk_s").Find("Text").gameObject.GetComponent<Text>();
        txt.text = _mal;
        yield return new WaitForSeconds(_during);
        mal.SetActive(false);
    }
    /// <summary>
    /// Fades the dragon text in over 1.5 s and out over 0.5 s, so it is visible about 2 s.
    /// </summary>
    IEnumerator ProcDragonMal(string _text)
    {
        DragonMal.SetActive(true);
        Color colStart = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        Color colEnd = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        float timer = 0.0f;
        float mtimer = 1.5f;
        DragonMal.GetComponent<Text>().text = _text;
        DragonMal.GetComponent<Text>().color = colStart;
        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            DragonMal.GetComponent<Text>().color = Color.Lerp(colStart, colEnd, timer / mtimer);
        }
        DragonMal.GetComponent<Text>().color = colEnd;
        timer = 0.0f;
        mtimer = 0.5f;
        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            DragonMal.GetComponent<Text>().color = Color.Lerp(colEnd, colStart, timer / mtimer);
        }
        DragonMal.GetComponent<Text>().color = colStart;
        DragonMal.SetActive(false);
    }
    /// <summary>
    /// Only sets up and starts a 1 s white-to-clear fade; the fade runs on its own after this
    /// coroutine ends.
    /// </summary>
    IEnumerator FlashDown(UIColorAction actFlash)
    {
        actFlash.Start = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        actFlash.End = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        actFlash.During = 1.0f;
        actFlash.Play();
        yield return null;
    }
    /// <summary>
    /// Cutscene (state 3): the dragon speaks, the player is frozen and teleported, normal mobs are
    /// removed, a white flash hides the boss removal, then the epilogue (state 4) plays and opens
    /// the question panel.
    /// </summary>
    IEnumerator TutorialAnim_Third()
    {
        //드래곤 나오기, 마을가기
        nTutoState = 3;
        StartCoroutine(ProcDragonMal(LocalizedDiscription.GetDiscript("disc_Tuto_Dragon1")));
        yield return new WaitForSeconds(12.0f);

        //마왕 당하는 애니
        Player.GetComponent<PlayerCtrl>().info.bSkillLock = true;
        SoundManager.Instance.Play("sfx_tutorial_magiccircle_sommon_01");
        StartCoroutine(ProcDragonMal(LocalizedDiscription.GetDiscript("disc_Tuto_Dragon2")));
        yield return new WaitForSeconds(1.5f);
        // nState 32 makes RefleshPlayerInfo freeze the player each frame from here on.
        Player.GetComponent<PlayerCtrl>().info.nState = 32;
        PlayerComeHere.SetActive(true);
        Color colStart = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        Color colEnd = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        float timer = 0.0f;
        float mtimer = 1.0f;
        // The marker fades in over 1 s while staying on the player.
        while (timer < mtimer)
        {
            PlayerComeHere.GetComponent<SpriteRenderer>().color = Color.Lerp(colStart, colEnd, timer / mtimer);
            PlayerComeHere.transform.position = Player.transform.position;
            yield return null;
            timer += Time.deltaTime;
        }
        Camera.main.GetComponent<CamCtrl>().MoveTo(new Vector2(0.0f, -3.12f), 1.0f, true);
        // Non-boss enemies are removed while the camera moves, before the player is placed at (0,
        // -3.12).
        StartCoroutine(ByeMobs(false));
        yield return new WaitForSeconds(1.0f);
        PlayerComeHere.transform.position = new Vector3(0.0f, -3.12f, 0.0f);
        Player.transform.position = new Vector3(0.0f, -3.12f, 0.0f);
        procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_BeforeDie"), 1.5f));
        timer = 0.0f;
        while (timer < mtimer)
        {
            PlayerComeHere.GetComponent<SpriteRenderer>().color = Color.Lerp(colEnd, colStart, timer / mtimer);
            PlayerComeHere.transform.position = Player.transform.position;
            yield return null;
            timer += Time.deltaTime;
        }
        PlayerComeHere.SetActive(false);
        yield return new WaitForSeconds(0.1f);
        procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_Scream"), 1.5f));
        pad.enabled = false;
        pad_att.enabled = false;
        Player.GetComponent<PlayerCtrl>().info.bMove = false;
        Player.GetComponent<PlayerCtrl>().info.bAtt = false;
        Player.GetComponent<PlayerCtrl>().info.fRunSpeed = 0.0f;
        Player.GetComponent<PlayerCtrl>().info.bSkillLock = true;
        Player.GetComponent<Animator>().enabled = false;
        // The three tutorial skills are locked again for the rest of the game.
        AppData.SetSkillState("FireExplosion", 0);
        AppData.SetSkillState("FrostField", 0);
        AppData.SetSkillState("ElectricBlast", 0);
        // Needs an object tagged "Pet"; it is placed at a fixed offset from the player, spun
        // randomly and Cold is called on it.
        GameObject pet = GameObject.FindGameObjectWithTag("Pet");
        pet.transform.position = Player.transform.position + new Vector3(7.5f, 3.5f);
        pet.transform.rotation = Quaternion.Euler(0.0f, 0.0f, UnityEngine.Random.Range(0.0f, 360.0f));
        pet.GetComponent<PetBase>().Cold();
        yield return new WaitForSeconds(1.0f);
        SoundManager.Instance.Stop("bgm_boss_01");
        flash.SetActive(true);
        UIColorAction actFlash = flash.GetComponent<UIColorAction>();
        actFlash.Start = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        actFlash.End = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        actFlash.During = 0.5f;
        actFlash.Play();
        yield return new WaitForSeconds(actFlash.During);
        Player.GetComponent<PlayerCtrl>().info.vDir = Vector2.right;
        Player.GetComponent<PlayerCtrl>().info.vMoveDir = Vector2.right;
        // Bosses and the boss HP bar are removed while the screen is fully white.
        StartCoroutine(ByeMobs(true));
        builder.GetComponent<TutorialBuilder>().BossHP.SetActive(false);
        yield return new WaitForSeconds(1.0f);

        //마을사람들 등장
        txtDiscript.gameObject.SetActive(true);
        txtDiscript.GetComponent<Text>().text = string.Empty;
        StartCoroutine(FlashDown(actFlash));
        // From here a skip no longer marks the tutorial as skipped, since GoQuestion checks for
        // state 4.
        nTutoState = 4;
        GameObject img = GameObject.Find("Canvas").transform.Find("imgLoading").gameObject;
        UIColorAction actimg = img.GetComponent<UIColorAction>();
        UITypewritterAction actWritter = txtDiscript.gameObject.GetComponent<UITypewritterAction>();
        if (LocalizedDiscription.eType == LocalizedDiscription.Local_Type.Local_Kor)
        {
            actWritter.eCodeType = UITypewritterAction.CodeType.Code_Kor;
        }
        else
        {
            actWritter.eCodeType = UITypewritterAction.CodeType.Code_NoneKor;
        }
        img.SetActive(true);
        img.GetComponent<Image>().overrideSprite = sprBegins[3];
        img.GetComponent<Image>().color = Color.black;
        actWritter.End = LocalizedDiscription.GetDiscript("disc_Tuto_Ment9");
        actWritter.Play();
        yield return new WaitUntil(() => { return actWritter.IsDone; });
        yield return new WaitForSeconds(2.0f);
        // Start and end are both opaque black, so this is a 0.5 s hold on black before the sprite
        // is removed.
        actimg.Start = new Color(0.0f, 0.0f, 0.0f, 1.0f);
        actimg.End = new Color(0.0f, 0.0f, 0.0f, 1.0f);
        actimg.During = 0.5f;
        actimg.Play();
        yield return new WaitForSeconds(actimg.During);
        img.GetComponent<Image>().overrideSprite = null;
        actWritter.End = LocalizedDiscription.GetDiscript("disc_Tuto_Ment10");
        actWritter.Play();
        yield return new WaitUntil(() => { return actWritter.IsDone; });
        yield return new WaitForSeconds(2.0f);
        // Fades the black image to clear over 1 s, showing the scene again for the closing lines.
        actimg.Start = new Color(0.0f, 0.0f, 0.0f, 1.0f);
        actimg.End = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        actimg.During = 1.0f;
        actimg.Play();
        yield return new WaitForSeconds(actimg.During);
        img.SetActive(false);
        actWritter.Stop();
        actWritter.gameObject.SetActive(false);
        SoundManager.Instance.Play("bgm_stage_01");
        procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_AfterMent1"), 1.5f));
        yield return new WaitForSeconds(2.5f);
        procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_AfterMent2"), 1.5f));
        yield return new WaitForSeconds(2.5f);
        Player.GetComponent<PlayerCtrl>().info.vDir = Vector2.down;
        Player.GetComponent<PlayerCtrl>().info.vMoveDir = Vector2.down;
        Player.transform.rotation = Quaternion.Euler(0.0f, 0.0f, -90.0f);
        yield return new WaitForSeconds(2.5f);
        procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_AfterMent3"), 1.5f));
        yield return new WaitForSeconds(1.5f);
        procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_AfterMent4"), 1.5f));
        yield return new WaitForSeconds(2.5f);
        Ques.SetActive(true);
    }
    /// <summary>
    /// Removes active "Enemy"-tagged objects whose bBoss equals _boss, calling ActionBeforeDie
    /// first; each needs a MonsterBase.
    /// </summary>
    IEnumerator ByeMobs(bool _boss)
    {
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
        for (int a = 0; a < enemies.Length; a++)
        {
            if (enemies[a].GetComponent<MonsterBase>().info.bBoss == _boss)
            {
                enemies[a].GetComponent<MonsterBase>().ActionBeforeDie();
                enemies[a].SetActive(false);
            }
        }
        yield return null;
    }
    #endregion
    #region After Socail
    public void AfterSetup()
    {
        AppData.Load();
    }
    /// <summary>
    /// Stores the nickname from the caution popup in ObscuredPrefs and then runs the lobby
    /// sequence.
    /// </summary>
    public void OnBtnLogin()
    {
        AppData.strNickName = NicknameCautionPopup.instance.strNick;
        ObscuredPrefs.SetString("NickName", AppData.strNickName);
        GoLobby();
    }
    /// <summary>
    /// Guest path: registers the user with IgaworksManager and leaves without a server save.
    /// </summary>
    public void AfterSocial_Guest()
    {
        IgaworksManager.Instance.SetUserID();
        IgaworksManager.Instance.InitLiveOps();
        NextScene();
    }
    /// <summary>
    /// A finished tutorial gives FireBolt state 1; a skipped one records the skip event, sets
    /// FireBolt to 0 and adds 3 to nRoon. Then the loading scene opens with "roby" as the next
    /// scene.
    /// </summary>
    public void NextScene()
    {
        AppData.bTutorial = false;
        if (AppData.bTutorialSkip == false)
        {
            AppData.SetSkillState("FireBolt", 1);
        }
        else
        {
            IgaworksManager.Instance.FirstTimeExperience("tutorial_skip");
            AppData.SetSkillState("FireBolt", 0);
            AppData.nRoon = AppData.nRoon + 3;
        }
        AppData.strNextScene = "roby";
        AppData.ePrevMainMode = AppData.MAIN_MODE.Main_Tutorial;

        SoundManager.Instance.Stop("bgm_stage_01");
        SceneManager.LoadSceneAsync("loading");
    }
    /// <summary>
    /// Both outcomes of the server save run the same steps: save locally, register with
    /// IgaworksManager and leave, so the scene moves on whether the save succeeded or failed.
    /// </summary>
    public void AfterSocial_AndroidOrIOS()
    {
        ActionAfterSuccessConvertData action_Success_SaveInfo =
                 new ActionAfterSuccessConvertData(
                         () =>
                         {
                             AppData.Save();
                             IgaworksManager.Instance.SetUserID();
                             IgaworksManager.Instance.InitLiveOps();
                             NextScene();
                         });
        ActionAfterFailed action_Failed_SaveInfo =
            new ActionAfterFailed(
                () =>
                {
                    AppData.Save();
                    IgaworksManager.Instance.SetUserID();
                    IgaworksManager.Instance.InitLiveOps();
                    NextScene();
                });
        ActionAfterSuccessConvertData action_Success_Tutorial =
                 new ActionAfterSuccessConvertData(
                         () =>
                         {
                             AppData.Save();
                             IgaworksManager.Instance.SetUserID();
                             IgaworksManager.Instance.InitLiveOps();
                             NextScene();
                         });
        ActionAfterFailed action_Failed_Tutorial =
            new ActionAfterFailed(
                () =>
                {
                    AppData.Save();
                    IgaworksManager.Instance.SetUserID();
                    IgaworksManager.Instance.InitLiveOps();
                    NextScene();
                });
        // Only the _Tutorial pair of callbacks is passed to the server save.
        ServerlessManager.Instance.Save_In_Server_UserInfomation(action_Success_Tutorial, action_Failed_Tutorial);
    }
    /// <summary>
    /// Fades in the black cover, stores the skip flag, saves and reloads AppData, refreshes the
    /// daily counters, then takes the guest or platform path.
    /// </summary>
    public void GoLobby()
    {
        GameObject ob = GameObject.Find("Canvas").transform.Find("last_black").gameObject;
        ob.SetActive(true);
        ob.GetComponent<UIColorAction>().Play();

        ObscuredPrefs.SetBool("TutorialSkip", AppData.bTutorialSkip);
        AppData.OnlySave();
        this.AfterSetup();
        DateTime tTime = GameTime.Now;
        // When at least a whole day has passed since Playing_FirstTime (say 10:00 one day to 11:00
        // the next, 1.04 days), the day start and the nRemainDD and nRemainDD_AR counters are
        // reset.
        if ((tTime - AppData.Playing_FirstTime).TotalDays >= 1.0)
        {
            AppData.Playing_FirstTime = tTime;
            AppData.nRemainDD[0] = 1;
            AppData.nRemainDD[1] = 1;
            AppData.nRemainDD_AR[0] = 2;
            AppData.nRemainDD_AR[1] = 2;
        }
        AppData.Playing_Time = tTime;
        // 게스트로그인이면 어드레스 없어도 넘어간다
        if (AppData.eLoginState == 0)
        {
            // eLoginState 0 takes the guest path; any other value saves on the server first.
            this.AfterSocial_Guest();
        }
        else
        {
            // 가능하면 여기로
            this.AfterSocial_AndroidOrIOS();
        }
    }
    public void OnBtnNope()
    {
        // Presses 1 to 5 show strPlz[0] to strPlz[4]; the third press, with nClickNope at 2, shows
        // strPlz[2].
        if (nClickNope < 5)
        {
            procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript(strPlz[nClickNope]), 1.5f));
        }
        else
        {
            procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript(strPlz[UnityEngine.Random.Range(5, strPlz.Length)]), 1.5f));
        }
        // The counter keeps rising after five, and from then on every press takes the random
        // branch.
        nClickNope++;
    }
    #endregion
}
