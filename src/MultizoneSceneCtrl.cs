/*
 * Runs a PVP match against an AI opponent and keeps its HUD up to date. When bNetMode is false,
 * Start spawns the local player and asks ServerlessManager for an opponent. On success the
 * opponent's settings are copied onto a newly spawned AI; on failure the match goes on with no
 * enemy. Both paths end in InitAfterPlayerCreate, which starts RefleshPlayerInfo. That coroutine
 * redraws HP, MP and currency every frame and ends the match through Clear, Failed or Draw, each
 * of which updates PVP records and shows a result popup. The hit flash, low-HP pulse and warning
 * glow all drive imgHit's UITweenColor, so its enabled flag decides whether a new flash may start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MultizoneSceneCtrl : MonoBehaviour
{
    /// <summary>
    /// Kill target that ends the match as a win. CreatePVPEnemy always adds 1 and adds 1 more when
    /// an opponent is spawned, so a value of 0 becomes 2 with an enemy and 1 without.
    /// </summary>
    public int nWantKillCount;
    public Text txtCoin;
    public Text txtHP;
    public Text txtRoon;
    public Text txtStage;
    public GameObject objHPGage;
    public GameObject objMPGage;
    public Sprite noneSelected;
    public Image imgHit;
    public Image imgDie;
    public GameObject Player;
    public GameObject Enemy;
    public Image[] imgSlots;
    public Button[] skillbuttons;
    public GameObject blink_slot;
    public GameObject ComboView;

    /// <summary>
    /// Handles to the effect coroutines. Each coroutine sets its handle back to null when it
    /// finishes, so null means the effect is not running.
    /// </summary>
    Coroutine procHit = null;
    Coroutine procDie = null;
    Coroutine procEmergency = null;
    Coroutine procBlinkCool = null;

    // Use this for initialization
    void Start()
    {
        AppData.nGoldInStage = 0;
        // The mode is set before the enemy request because CreatePVPEnemy only spawns an opponent
        // while the mode is Main_PVP.
        AppData.eMainMode = AppData.MAIN_MODE.Main_PVP;
        // When bNetMode is true, Start does nothing beyond the two resets above.
        if(AppData.bNetMode == false)
        {
            Player = AppData.CreatePlayer((string)(AppData.GetItemData((int)(AppData.nCloth)).strName), false);
            Player.GetComponent<PlayerCtrl>().bAuto = false;
            Player.GetComponent<PlayerCtrl>().Init();

            Player.transform.position = Vector3.zero;

            ServerlessManager.Instance.Get_From_Server_PVPEnemyInfo(new ServerlessManager.Getter(CreatePVPEnemy), FailedCreateFromServer);
        }
    }

    public void FailedCreateFromServer()
    {
        // Passing null skips the enemy branch, so the match runs with Enemy null and a kill target
        // one lower.
        CreatePVPEnemy(null);
    }

    public void CreatePVPEnemy(System.Object _ori_ai_ctrl)
    {
        if (AppData.eMainMode == AppData.MAIN_MODE.Main_PVP && _ori_ai_ctrl != null)
        {
            // The server result is cast to PvPAICtrl. Its tuning fields are copied one by one onto
            // a new PvPAICtrl on the spawned object, and Init runs only after the copy so it sees
            // those values.
            var original = (PvPAICtrl)(_ori_ai_ctrl);
            GameObject objAI = AppData.CreatePVPPlayer((string)(AppData.GetItemData(original.nCloth)).strName);
            objAI.GetComponent<PlayerCtrl>().bAuto = false;

            var copyctrl = objAI.AddComponent<PvPAICtrl>();
            copyctrl.fAICheckRatio = original.fAICheckRatio;
            copyctrl.nDeliberationStep = original.nDeliberationStep;
            copyctrl.nPositivenessStep = original.nPositivenessStep;
            copyctrl.nStrategicStep = original.nStrategicStep;
            copyctrl.nWeapon = original.nWeapon;
            copyctrl.nCloth = original.nCloth;
            copyctrl.nPet = original.nPet;
            copyctrl.strSkill1 = original.strSkill1;
            copyctrl.strSkill2 = original.strSkill2;
            copyctrl.strSkill3 = original.strSkill3;
            copyctrl.nRunSpeedStep = original.nRunSpeedStep;
            copyctrl.nMPRetetionStep = original.nMPRetetionStep;
            copyctrl.nBlinkCoolStep = original.nBlinkCoolStep;
            copyctrl.nRankPoint = original.nRankPoint;
            objAI.tag = "Enemy";
            objAI.GetComponent<PvPAICtrl>().Init();
            Enemy = objAI;
            // Together with the increment that always runs below, spawning an opponent raises the
            // target by 2.
            nWantKillCount++;

        }
        nWantKillCount++;

        InitAfterPlayerCreate();
    }

    public void InitAfterPlayerCreate()
    {
        StartCoroutine(RefleshPlayerInfo());

        txtStage.text = string.Format("Stage {0}", AppData.nCurrentStageNum);

        // A slot icon is the first sprite whose name contains the slot value in lowercase at an
        // index above 0. For example, slot "Fireball" matches a sprite named "icon_fireball" at
        // index 5, but not one whose name starts with "fireball".
        List<Sprite> list = new List<Sprite>(SkillStates.Instance.skillicons);
        Sprite slot1 = list.Find(idx => idx.name.IndexOf(AppData.strSkillSlot1.ToString().ToLower()) > 0);
        Sprite slot2 = list.Find(idx => idx.name.IndexOf(AppData.strSkillSlot2.ToString().ToLower()) > 0);
        Sprite slot3 = list.Find(idx => idx.name.IndexOf(AppData.strSkillSlot3.ToString().ToLower()) > 0);
        // Slots with no matching icon show noneSelected.
        imgSlots[0].overrideSprite = slot1 != null ? slot1 : noneSelected;
        imgSlots[1].overrideSprite = slot2 != null ? slot2 : noneSelected;
        imgSlots[2].overrideSprite = slot3 != null ? slot3 : noneSelected;

        // Four buttons are wired but only three slot images are set; button i calls SkillFire(i).
        // AddListener adds a handler on every call, so running this method twice would fire each
        // skill twice per click.
        skillbuttons[0].onClick.AddListener(() => {
            Player.GetComponent<PlayerCtrl>().SkillFire(0);
        });
        skillbuttons[1].onClick.AddListener(() => {
            Player.GetComponent<PlayerCtrl>().SkillFire(1);
        });
        skillbuttons[2].onClick.AddListener(() => {
            Player.GetComponent<PlayerCtrl>().SkillFire(2);
        });
        skillbuttons[3].onClick.AddListener(() => {
            Player.GetComponent<PlayerCtrl>().SkillFire(3);
        });

        Camera.main.gameObject.GetComponent<CamCtrl>().CheckPlayer();
    }

    /// <summary>
    /// Polls once per frame until a result is decided, then breaks and ends. Nothing else in this
    /// class calls Clear, Failed or Draw.
    /// </summary>
    IEnumerator RefleshPlayerInfo()
    {
        while (true)
        {
            if (Player != null)
            {
                var p = Player.GetComponent<PlayerCtrl>().info;

                txtCoin.text = string.Format("{0}", (int)AppData.nCoin);
                txtRoon.text = string.Format("{0}", (int)AppData.nRoon);

                var barH = objHPGage.transform.Find("H").gameObject;
                Vector2 scaleH = barH.transform.localScale;
                // The HP bar's x scale is the HP ratio; for example, 45 of 150 HP gives 0.3, which
                // is low enough to start the emergency pulse.
                scaleH.x = (float)p.fHP / (float)p.fMaxHP;
                txtHP.text = string.Format("{0:N0}/{1:N0}", p.fHP, p.fMaxHP);

                barH.transform.localScale = scaleH;

                // Starts the low-HP pulse once and stops any hit flash, because both animate
                // imgHit. The else-if only runs while the pulse is already active; at 0 HP it
                // cancels the pulse and clears the overlay.
                if (scaleH.x <= 0.3f && procEmergency == null)
                {
                    if (procHit != null)
                    {
                        StopCoroutine(procHit);
                    }
                    procEmergency = StartCoroutine( AreYouOk() );
                }
                else if(scaleH.x <= 0f && procEmergency != null)
                {
                    StopCoroutine(procEmergency);
                    imgHit.GetComponent<UITweenColor>().enabled = false;
                    imgHit.color = new Color(1f, 0f, 0f, 0f);
                    procEmergency = null;
                }

                // MP pips: child i turns white when i is below nMP and gray otherwise, so
                // objMPGage needs at least nMaxMP children. For example, nMP 2 of 5 gives 2 white
                // and 3 gray.
                for (int i = 0; i < p.nMaxMP; ++i)
                {
                    if (i < p.nMP)
                    {
                        objMPGage.transform.GetChild(i).gameObject.GetComponent<Image>().color = Color.white;
                    }
                    else if (i >= p.nMP)
                    {
                        objMPGage.transform.GetChild(i).gameObject.GetComponent<Image>().color = Color.gray;
                    }
                }

                // A player at 0 HP loses if there is no enemy or the enemy is still alive, and
                // draws if the enemy is also at 0. This check runs before the win test, so a
                // mutual knockout never counts as a win.
                if ((float)p.fHP <= 0f)
                {
                    if (Enemy == null || (float)Enemy.GetComponent<PlayerCtrl>().info.fHP > 0f)
                        Failed();
                    else
                        Draw();
                    break;
                }
                else if (p.nCurrentKillCount >= nWantKillCount || (Enemy != null && (float)Enemy.GetComponent<PlayerCtrl>().info.fHP <= 0f))
                {
                    Clear();
                    break;
                }
            }
            yield return null;
        }
    }

    void Draw()
    {
        CamReset();
        AppData.nPVPDraws = AppData.nPVPDraws + 1;
        // A draw leaves rank points unchanged and only refreshes the tier. It shows the same popup
        // as a win.
        AppData.ePVPRanking = AppData.GetTier(AppData.nRankPoint);
        ClearMsgPopup.instance.Show();
    }

    void Clear()
    {
        CamReset();
        // The winfromupper hidden stat is set once, the first time the player beats an opponent
        // with more rank points.
        if (HiddenStatus.Instance.GetValue("winfromupper") < 1f)
            if (Enemy != null && (int)AppData.nRankPoint < Enemy.GetComponent<PvPAICtrl>().nRankPoint)
                HiddenStatus.Instance.AddValue("winfromupper", 1f);

        AppData.nPVPWins = AppData.nPVPWins + 1;
        // A win adds 20 rank points, capped at 5000; for example, 4990 becomes 5000.
        AppData.nRankPoint = Mathf.Min(5000, AppData.nRankPoint + 20);
        AppData.ePVPRanking = AppData.GetTier(AppData.nRankPoint);

        ArchiveDatas.dicArchiveParams["pvpwincount"]++;

        ClearMsgPopup.instance.Show();
    }

    void Failed()
    {
        CamReset();
        AppData.nPVPLoses = AppData.nPVPLoses + 1;
        // A loss subtracts 30 rank points, floored at 0; for example, 20 becomes 0.
        AppData.nRankPoint = Mathf.Max(0, AppData.nRankPoint - 30);
        AppData.ePVPRanking = AppData.GetTier(AppData.nRankPoint);

        ArchiveDatas.dicArchiveParams["pvpdefeatcount"]++;

        FailMsgPopup.instance.Show();
    }

    void CamReset()
    {
        Vector3 camMOVpos = Camera.main.transform.position;
        // CamPosModulate receives the camera position by ref along with the player position, and
        // the adjusted value is written back to the camera.
        Camera.main.GetComponent<CamCtrl>().CamPosModulate(ref camMOVpos, Player.transform.position);
        Camera.main.transform.position = camMOVpos;
    }

    public void OnBlinkCoolTimer()
    {
        // Calls made while a cooldown is already running are ignored.
        if (procBlinkCool == null)
            procBlinkCool = StartCoroutine(BlinkCool());
    }

    IEnumerator BlinkCool()
    {
        float timer = 0f;

        float mtimer = Player.GetComponent<PlayerCtrl>().info.fBlinkCooltime;

        var glow = blink_slot.transform.Find("glow").gameObject;
        var spark = blink_slot.transform.Find("spark").gameObject;
        var icon = blink_slot.transform.Find("Skill_blink").gameObject;
        glow.SetActive(false);
        while (timer < mtimer)
        {
            var col = blink_slot.GetComponent<Image>().color;
            // The slot and icon alpha rise from 0 to 1 over the cooldown; for example, with a 2 s
            // cooldown, alpha is 0.5 after 1 s.
            col.a = (timer / mtimer);
            blink_slot.GetComponent<Image>().color = col;
            icon.GetComponent<Image>().color = col;
            yield return null;
            timer += Time.deltaTime;
        }
        blink_slot.GetComponent<Image>().color = Color.white;
        icon.GetComponent<Image>().color = Color.white;

        spark.SetActive(true);
        spark.GetComponent<UITweenColor>().Restart();
        // After the spark starts, the coroutine waits the glow tween's duration plus 0.4 s before
        // swapping in the glow. procBlinkCool is cleared only after that, so blink calls stay
        // ignored until the glow starts.
        yield return new WaitForSeconds(glow.GetComponent<UITweenColor>().duration + 0.4f);

        glow.SetActive(true);
        spark.SetActive(false);
        glow.GetComponent<UITweenColor>().Restart();

        procBlinkCool = null;

        yield break;
    }

    public void OnHitUIAnim()
    {
        // No new flash starts while imgHit's tween is enabled, which is also true during the
        // low-HP pulse or the warning glow.
        if (imgHit.GetComponent<UITweenColor>().enabled == false)
            procHit = StartCoroutine(HitUIProc());
    }

    public void OnMobDieUIAnim()
    {
        if (imgDie.GetComponent<UITweenColor>().enabled == false)
            procDie = StartCoroutine(MobDieUIProc());
    }

    IEnumerator MobDieUIProc()
    {
        UITweenColor col = imgDie.GetComponent<UITweenColor>();
        col.duration = 0.1f;
        col.enabled = true;
        col.startColor = Color.white;
        col.endColor = new Color(1f, 1f, 1f, 0f);
        col.Restart();
        // Waits twice the tween length, then disables the tween and leaves the image fully
        // transparent.
        yield return new WaitForSeconds(col.duration * 2f);
        col.enabled = false;

        Color ori = new Color(1f, 1f, 1f, 0f);
        imgDie.color = ori;

        procDie = null;
        yield break;
    }

    IEnumerator HitUIProc()
    {
        UITweenColor col = imgHit.GetComponent<UITweenColor>();
        col.duration = 0.1f;
        col.enabled = true;
        col.startColor = Color.red;
        col.endColor = new Color(1f, 0f, 0f, 0f);
        col.Restart();
        yield return new WaitForSeconds(col.duration * 2f);
        col.enabled = false;

        Color ori = new Color(1f, 0f, 0f, 0f);
        imgHit.color = ori;

        procHit = null;
        yield break;
    }

    IEnumerator AreYouOk()
    {
        UITweenColor col = imgHit.GetComponent<UITweenColor>();
        col.duration = 1f;
        col.enabled = true;
        col.startColor = Color.red;
        col.endColor = new Color(1f, 0f, 0f, 0f);
        col.Restart();

        while (true)
        {
            yield return null;
            // The pulse keeps running until the HP ratio rises above 0.3. RefleshPlayerInfo also
            // stops it when HP reaches 0.
            float ratio = (float)Player.GetComponent<PlayerCtrl>().info.fHP / (float)Player.GetComponent<PlayerCtrl>().info.fMaxHP;
            if (ratio > 0.3f)
                break;
        }

        col.enabled = false;

        Color ori = new Color(1f, 0f, 0f, 0f);
        imgHit.color = ori;

        procEmergency = null;
        yield break;
    }

    public void WarringGlow(float _timer)
    {
        StartCoroutine(WarringGlowProc(_timer));
    }

    IEnumerator WarringGlowProc(float _timer)
    {
        UITweenColor col = imgHit.GetComponent<UITweenColor>();
        // The warning plays the tween at three times its stored duration and restores the original
        // value after _timer seconds. Its coroutine handle is not stored, so nothing else in this
        // class can stop it.
        var orid = col.duration;
        col.enabled = true;
        col.duration = orid*3f;
        col.startColor = Color.red;
        col.endColor = new Color(1f, 0f, 0f, 0f);
        col.Restart();
        yield return new WaitForSeconds(_timer);
        col.enabled = false;

        col.duration = orid;

        Color ori = new Color(1f, 0f, 0f, 0f);
        imgHit.color = ori;
    }

    public void PrintComboView()
    {
        if (ComboView != null) ComboView.GetComponent<ComboView>().View();
    }
}
