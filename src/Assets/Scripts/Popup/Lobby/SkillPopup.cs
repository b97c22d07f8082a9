/*
 * Drives the lobby skill popup: skill pages, a detail panel for the selected skill, and level-ups
 * paid from AppData.nRoon. Show sets the lobby state, opens page 0 and then fills the detail
 * panel. OnBtnPage, UnlockAnim and a confirmed level-up all go through RightPage, which reads the
 * skill's SkillButton data and AppData.GetSkillState. A confirmed level-up plays an effect,
 * deducts the cost, saves, and syncs with the server for non-guest logins. While the tutorial runs
 * unskipped, several methods move roby.tutomark, refocus the screen and lock or unlock the
 * Btns_Lock buttons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using CodeStage.AntiCheat.ObscuredTypes;

public class SkillPopup : Popup
{
    /// <summary>
    /// Set in Awake so other popups can reach this one; the last instance to wake replaces any
    /// earlier one.
    /// </summary>
    public static SkillPopup instance = null;

    public GameObject[]     pages;
    /// <summary>
    /// Index into pages, btns, btnOn, btnOff and sprBG alike, so those arrays must line up by page.
    /// </summary>
    public int              nCurPage;
    /// <summary>
    /// The skill icon whose SkillButton RightPage reads; it is null only during OnBtnPage, before
    /// the page's first icon is picked.
    /// </summary>
    public GameObject       curSelIcon;
    public GameObject       cursor;

    public GameObject Right;
    public Text         txtCoin;
    public Text         txtRoon;
    public Text         txtRuby;

    public Sprite[] sprBG;
    public RobySceneCtrl    roby;

    public Sprite[] btnOn;
    public Sprite[] btnOff;
    public Sprite[] sprArrow;
    public GameObject[] btns;
    /// <summary>
    /// Raised when a confirmed level-up starts its effect and cleared when SkillLevupAnim ends.
    /// </summary>
    public bool bSkillUpgradeProc = false;
    public Material[] matIcon;

    public GameObject here_post;
    public GameObject new_post;

    public GameObject EvolutionEffect;

    public Button[] Btns_Lock;

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        // Runs every frame so the currency labels and the post marker follow AppData without
        // explicit refresh calls.
        RefleshData();
    }

    public override void Show()
    {
        AppData.eLobbyState = AppData.LOBBY_STATE.Lobby_Skill;

        base.Show();
        // OnBtnPage empties the panel and then picks the page's first icon without redrawing, so
        // the RightPage call after it is what fills the panel on open.
        OnBtnPage(0);
        RightPage();

        // Tutorial-only hints: the marker bobs between the two anchored positions and focus is set
        // on the skill area.
        if (AppData.ePrevMainMode == AppData.MAIN_MODE.Main_Tutorial && !AppData.bTutorialSkip)
        {
            GameObject mark = roby.tutomark;

            mark.GetComponent<RectTransform>().anchoredPosition = new Vector2(-315.5f, 237f);
            mark.GetComponent<UIPositionAction>().Start = new Vector2(-315.5f, 237f);
            mark.GetComponent<UIPositionAction>().End = new Vector2(-315.5f, 253f);
            mark.GetComponent<UIPositionAction>().Play();

            roby.SetFocusUI(new Vector2(-1.77f, -2.64f), new Vector2(9.0f, 4.5f));

            TutoBtnLock();
        }
    }

    /// <summary>
    /// Does nothing outside an unskipped tutorial, so it can be called from any flow.
    /// </summary>
    public void TutoBtnLock()
    {
        if (AppData.ePrevMainMode == AppData.MAIN_MODE.Main_Tutorial && !AppData.bTutorialSkip)
        {
            foreach (var btn in Btns_Lock)
                btn.interactable = false;
        }
    }

    /// <summary>
    /// Same tutorial condition as TutoBtnLock, so it only restores buttons that mode could have
    /// locked.
    /// </summary>
    public void TutoBtnUnLock()
    {
        if (AppData.ePrevMainMode == AppData.MAIN_MODE.Main_Tutorial && !AppData.bTutorialSkip)
        {
            foreach (var btn in Btns_Lock)
                btn.interactable = true;
        }
    }

    public override void Close()
    {
        base.Close();
        SoundManager.Instance.Stop("bgm_skillshop_01");
        SoundManager.Instance.Play("bgm_lobi_01");
        AppData.eLobbyState = AppData.LOBBY_STATE.Lobby_Main;
    }

    /// <summary>
    /// All three sections are hidden first, so the panel stays empty when no icon is selected or
    /// the skill's state is 0 (not unlocked).
    /// </summary>
    public void RightPage()
    {
        GameObject top = Right.transform.Find("top").gameObject;
        GameObject mid = Right.transform.Find("mid").gameObject;
        GameObject btm = Right.transform.Find("btm").gameObject;
        top.SetActive(false);
        mid.SetActive(false);
        btm.SetActive(false);

        if (curSelIcon != null)
        {
            SkillButton btn = curSelIcon.GetComponent<SkillButton>();
            int step = AppData.GetSkillState(btn.strName);

            if (step > 0)
            {
                top.SetActive(true);
                mid.SetActive(true);
                btm.SetActive(true);

                List<Sprite> skillicons = new List<Sprite>(SkillStates.Instance.skillicons);
                // Picks the icon whose name contains the lowercased skill name after its first
                // character: "fire" matches "icon_fire" (index 5) but not "fire_icon" (index 0).
                // Find yields null when nothing matches.
                Sprite spr = skillicons.Find(idx => idx.name.IndexOf(btn.strName.ToLower()) > 0);

                top.transform.Find("skill").gameObject.GetComponent<Image>().overrideSprite = spr;
                // The {1:00} format pads the level to two digits, so level 3 shows as "Lv.03".
                top.transform.Find("name").gameObject.GetComponent<Text>().text = string.Format("{0} (Lv.{1:00})", LocalizedDiscription.GetDiscript(string.Format("disc_{0}", btn.strName)), AppData.GetSkillState(btn.strName));
                mid.transform.Find("disc").gameObject.GetComponent<Text>().text = LocalizedDiscription.GetDiscript(btn.strDisc);
                // Current values use fRatios[step-1] shown as a percent: step 3 with fRatios[2] =
                // 0.25 prints 25.0%.
                mid.transform.Find("current").gameObject.GetComponent<Text>().text =
                    string.Format("<color=#00fffc>{0}\n{1} : {2:0} / {3} : {4:0.0}\n{5} {6:0.0}%</color>",
                                    LocalizedDiscription.GetDiscript("disc_CurrentSkillLev"), 
                                    LocalizedDiscription.GetDiscript("disc_ManaCost"), btn.nMP, 
                                    LocalizedDiscription.GetDiscript("disc_CoolTime"), btn.fCooltime,
                                    LocalizedDiscription.GetDiscript(btn.strSkillDisc), btn.fRatios[step-1] * 100.0f
                                    );
                // Levels run 1 to 5; the next-level text uses fRatios[step] only while step is 4
                // or lower and is blank at level 5.
                if (step + 1 <= 5)
                    mid.transform.Find("next").gameObject.GetComponent<Text>().text =
                        string.Format("{0}\n{1} : {2:0} / {3} : {4:0.0}\n{5} {6:0.0}%", 
                                        LocalizedDiscription.GetDiscript("disc_NextSkillLev"),
                                        LocalizedDiscription.GetDiscript("disc_ManaCost"), btn.nMP,
                                        LocalizedDiscription.GetDiscript("disc_CoolTime"), btn.fCooltime,
                                        LocalizedDiscription.GetDiscript(btn.strSkillDisc), btn.fRatios[step] * 100.0f);
                else
                    mid.transform.Find("next").gameObject.GetComponent<Text>().text = string.Empty;
                // The cost label always reads nCosts[step-1], the same entry SkillLevelup charges.
                mid.transform.Find("levup").Find("cost").gameObject.GetComponent<Text>().text = string.Format("{0:0}", btn.nCosts[step - 1]);

                if (AppData.ePrevMainMode == AppData.MAIN_MODE.Main_Tutorial && !AppData.bTutorialSkip)
                {
                    GameObject mark = roby.tutomark;

                    mark.GetComponent<RectTransform>().anchoredPosition = new Vector2(472f, -220f);
                    mark.GetComponent<UIPositionAction>().Start = new Vector2(472f, -220f);
                    mark.GetComponent<UIPositionAction>().End = new Vector2(472f, -196f);
                    mark.GetComponent<UIPositionAction>().Play();

                    roby.SetFocusUI(new Vector2(-2.97f, -0.13f), new Vector2(4.0f, 6.0f));
                }
            }
        }
    }

    /// <summary>
    /// Wrapped so UI events can start the coroutine; the caller must have set curSelIcon, since the
    /// coroutine reads its "cover" child.
    /// </summary>
    public void UnLockAnim()
    {
        StartCoroutine(UnlockAnim());
    }
    IEnumerator UnlockAnim()
    {
        // Fades the cover's alpha from 0 to 1 over 0.5 s, then back to 0 over 0.5 s. Color.Lerp
        // clamps t, so a frame past 0.5 s just lands on the end colour.
        float timer = 0.0f;
        float mtimer = 0.5f;
        Color colStart = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        Color colEnd = new Color(1.0f, 1.0f, 1.0f, 1.0f);

        GameObject cover = curSelIcon.transform.Find("cover").gameObject;
        Image img = cover.GetComponent<Image>();

        cover.SetActive(true);
        img.color = colStart;
        while (timer < mtimer)
        {
            yield return null;

            timer += Time.deltaTime;
            img.color = Color.Lerp(colStart, colEnd, timer / mtimer);
        }

        timer = 0.0f;
        mtimer = 0.5f;
        while (timer < mtimer)
        {
            yield return null;

            timer += Time.deltaTime;
            img.color = Color.Lerp(colEnd, colStart, timer / mtimer);
        }
        // Forces alpha to 0, since the loop may stop with the last Lerp value short of the target.
        img.color = colStart;

        cover.SetActive(false);

        // Redraws the panel after the fade, so a skill unlocked meanwhile now shows its details.
        RightPage();

        // 스킬 해금을 서버에 등록
        if(AppData.eLoginState > AppData.LOGIN_STATE.LOGIN_GUEST)
        {
            // Only logged-in (above guest) players sync; the caution popup flag is cleared right
            // before the call.
            ServerlessManager.Instance.bUsingCautionPopup = false;
            ServerlessManager.Instance.Update_To_Server_UserInfomation(null, null);
        }

        SkillUnLockPopup.instance.RefleshAfterUnLock();
    }

    public void SkillLevelup()
    {
        if (curSelIcon != null)
        {
            SkillButton btn = curSelIcon.GetComponent<SkillButton>();

            int step = AppData.GetSkillState(btn.strName);
            // Cost for the next level is nCosts[step-1]. With nRoon 500 and a cost of 300, result
            // is 200, so the confirmation is offered.
            int cost = btn.nCosts[step - 1];
            int result = (int)AppData.nRoon - cost;
            if (result >= 0)
            {
                // At level 5 no dialog is offered and the max-upgrade caution is shown.
                if (step + 1 <= 5)
                {
                    string name_and_level = string.Format("{0} Lv.{1:00}", LocalizedDiscription.GetDiscript(string.Format("disc_{0}", btn.strName)), step);
                    string nextlevel = string.Format("Lv.{0:00}", step + 1);
                    string str = string.Format(LocalizedDiscription.GetDiscript("disc_SkillLev_Ask"), name_and_level, nextlevel);

                    // The callback runs only on confirmation and uses the step and cost captured
                    // here: confirming at level 2 sets level 3 and subtracts that cost.
                    MessagePopup.instance.ShowMsg(str, () =>
                    {
                        bSkillUpgradeProc = true;
                        // Effect slot is the button's nLevel minus one, indexing the 12 positions
                        // in SkillLevupAnim.
                        SkillLevup(btn.nLevel - 1);
                        AppData.nRoon -= cost;
                        AppData.SetSkillState(btn.strName, step + 1);
                        // Saved locally before the server calls, so the new level and balance
                        // persist even for guests who skip the sync.
                        AppData.Save();

                        // 서버에 동기화
                        if(AppData.eLoginState > AppData.LOGIN_STATE.LOGIN_GUEST)
                        {
                            ServerlessManager.Instance.bUsingCautionPopup = false;
                            ServerlessManager.Instance.Update_To_Server_UserCurrency(null, null);
                            ServerlessManager.Instance.bUsingCautionPopup = false;
                            ServerlessManager.Instance.Update_To_Server_UserSkillState(null, null);
                        }
                        
                        // Redraws the panel with the new level's values and next cost.
                        RightPage();
                    }, null, false);
                }
                else
                {
                    MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_MaxUpgrade_Caution"));
                }
            }
            else
                MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_SkillLoon_Caution"));
        }
    }

    public void SkillLevup(int _what)
    {
        StartCoroutine(SkillLevupAnim(_what));
    }
    IEnumerator SkillLevupAnim(int _what)
    {
        // Slot positions for 12 icons in three rows, listed in a snake order: first row left to
        // right, second right to left, third left to right again.
        Vector2[] poss =
        {
            new Vector2(-316f, 143f),
            new Vector2(-147f, 143f),
            new Vector2(25f, 143f),
            new Vector2(191f, 143f),
            new Vector2(191f, -34f),
            new Vector2(25f, -34f),
            new Vector2(-147f, -34f),
            new Vector2(-316f, -34f),
            new Vector2(-316f, -206f),
            new Vector2(-147f, -206f),
            new Vector2(25f, -206f),
            new Vector2(191f, -206f),
        };

        EvolutionEffect.SetActive(true);
        GameObject par = EvolutionEffect.transform.Find("petshop_eff").gameObject;
        par.SetActive(true);
        par.transform.localPosition = poss[_what];
        par.GetComponent<ParticleSystem>().Play();
        // Waits one full particle duration before hiding the effect and clearing
        // bSkillUpgradeProc.
        yield return new WaitForSeconds(par.GetComponent<ParticleSystem>().main.duration);
        par.SetActive(false);
        EvolutionEffect.SetActive(false);

        bSkillUpgradeProc = false;
    }

    /// <summary>
    /// Shows only the chosen page, swaps tab sprites and background, hides the cursor, clears the
    /// panel, then selects the page's first icon without redrawing it.
    /// </summary>
    public void OnBtnPage(int _page)
    {
        nCurPage = _page;
        for (int i = 0; i < pages.Length; i++)
            pages[i].SetActive(i == nCurPage);
        for (int i = 0; i < btns.Length; i++)
            btns[i].GetComponent<Image>().sprite = i == nCurPage ? btnOn[i] : btnOff[i];
        this.transform.Find("bg").gameObject.GetComponent<Image>().overrideSprite = sprBG[_page];

        cursor.SetActive(false);
        curSelIcon = null;
        RightPage();

        // The first icon is taken as the first grandchild of the page object, so each page needs
        // that hierarchy.
        GameObject tempobject = pages[nCurPage].transform.GetChild(0).GetChild(0).gameObject;

        curSelIcon = tempobject;
    }

    public void OnBtnCurrentSkillSlotReady()
    {
        if (AppData.ePrevMainMode == AppData.MAIN_MODE.Main_Tutorial && !AppData.bTutorialSkip)
        {
            GameObject mark = roby.tutomark;
            mark.GetComponent<RectTransform>().anchoredPosition = new Vector2(-188f, 168f);


            roby.SetFocusUI(new Vector2(-1.74f, -1.39f), new Vector2(6.30f, 3.30f));
        }

        // The selected skill's name, or an empty string when none is selected, is passed before
        // Show so the slot popup opens with it.
        SkillSelectPopup.instance.strName = curSelIcon != null ? curSelIcon.GetComponent<SkillButton>().strName : string.Empty;
        SkillSelectPopup.instance.Show();
    }

    public void RefleshData()
    {
        txtCoin.text = string.Format("{0}", AppData.nCoin);
        txtRoon.text = string.Format("{0}", AppData.nRoon);
        txtRuby.text = string.Format("{0}", AppData.nRuby);

        // Mirrors the new-post marker: here_post is active exactly when new_post is active in the
        // hierarchy.
        here_post.SetActive(new_post.activeInHierarchy);
    }
}
