/*
 * Stage-clear result screen. Show resets the title images and result board and starts ClearAnim,
 * which reveals the play time, new-record badge, up to four rewards and the buttons in timed
 * steps, then freezes the game with timeScale 0. Each button stores its choice in nWhat. When an
 * interstitial is due and loaded, it is shown, and SetMainReNext runs the matching procedure after
 * it closes; otherwise MainProc, ReProc or NextProc runs at once. Each procedure unpauses, closes
 * the popup, syncs user info for non-guests and loads the target scene through the loading scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;

public class ClearMsgPopup : Popup
{
    public GameObject ImgFont_f;
    public GameObject ImgFont_l;

    public GameObject Sparks;
    public GameObject ResultBoard;
    public GameObject[] Icons;
    public GameObject[] Counts;

    /// <summary>
    /// When true, ClearAnim plays the new-record sound and slides in the badge. Each procedure
    /// resets it to false.
    /// </summary>
    public bool bNewRec = false;

    /// <summary>
    /// 아이템 id, -1 is nothing.
    /// {id, id, id, id}
    /// </summary>
    public int[] nResultCodes = { -1, -1, -1, -1 };

    /// <summary>
    /// 아이템 획득량, 0 is nothing.
    /// </summary>
    public int[] nResultCounts = { 0, 0, 0, 0 };

    /// <summary>
    /// Supplies strBGM, which Show stops in stage mode. TimeAnim looks up its own MainSceneCtrl by
    /// name instead.
    /// </summary>
    public MainSceneCtrl main = null;

    /// <summary>
    /// Choice stored by GoMain (0), ReStart (1) or Next (2) and read by SetMainReNext after an ad
    /// closes. -1 or any other value leads to MainProc.
    /// </summary>
    public int nWhat = -1;

	/// <summary>
	/// 싱글톤 설정
	/// </summary>
	private void Awake()
	{
	    instance   = this;
	}
   
    /// <summary>
    /// 팝업창 활성화 
    /// </summary>
    public override void Show()
    {
        // In stage mode both the scene BGM and the boss BGM are stopped.
        if (AppData.eMainMode == AppData.MAIN_MODE.Main_StageMode)
        {
            SoundManager.Instance.Stop(main.strBGM);
            SoundManager.Instance.Stop("bgm_boss_01");
        }

        // Title images start hidden and fully transparent so ClearAnim can fade them in from alpha
        // 0.
        ImgFont_f.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
        ImgFont_l.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);

        ImgFont_f.SetActive(false);
        ImgFont_l.SetActive(false);

        ResultBoard.SetActive(false);
        Sparks.SetActive(false);

        for (int i = 0; i < Icons.Length; i++)
        {
            Icons[i].SetActive(false);
        }

        // Clears four count labels, so Counts needs at least four entries.
        for (int i = 0; i < 4; i++)
        {
             Counts[i].GetComponent<Text>().text = string.Empty;
        }

        base.Show();
        
        // Without ad removal, closing an interstitial routes to SetMainReNext.
        if(AppData.bDelAD == false)
            AdMobManager.Instance.actInterClosed = SetMainReNext;

        StartCoroutine(ClearAnim());
	}

    private IEnumerator ClearAnim()
    {
        // Forces timeScale to 1 because deltaTime and WaitForSeconds depend on scaled time. The
        // game is frozen again at the end.
        Time.timeScale = 1;

        float timer = 0;
        float mtimer = 0.5f;

        // Over 0.5 s both halves slide inward (x -768 to -148, and 777 to 149) while alpha goes
        // from 0 to 1. At timer 0.25 the left half is at x -458.
        Vector2 f_start_pos = new Vector2(-768, 208);
        Vector2 f_end_pos = new Vector2(-148, 208);
        Vector2 l_start_pos = new Vector2(777, 206);
        Vector2 l_end_pos = new Vector2(149, 206);

        Color colStart = new Color(1f, 1f, 1f, 0);
        Color colEnd = new Color(1f, 1f, 1f, 1);
        
        ImgFont_f.SetActive(true);
        ImgFont_l.SetActive(true);

        //1. Font
        while (timer < mtimer)
        {
            ImgFont_f.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(f_start_pos, f_end_pos, timer / mtimer);
            ImgFont_l.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(l_start_pos, l_end_pos, timer / mtimer);

            ImgFont_f.GetComponent<Image>().color = Color.Lerp(colStart, colEnd, timer / mtimer);
            ImgFont_l.GetComponent<Image>().color = Color.Lerp(colStart, colEnd, timer / mtimer);

            yield return null;

            timer += Time.deltaTime;
        }

        // End values are set explicitly because the loop exits before the blend factor reaches 1.
        ImgFont_f.GetComponent<RectTransform>().anchoredPosition = f_end_pos;
        ImgFont_l.GetComponent<RectTransform>().anchoredPosition = l_end_pos;

        ImgFont_f.GetComponent<Image>().color = colEnd;
        ImgFont_l.GetComponent<Image>().color = colEnd;

        Sparks.SetActive(true);
        ResultBoard.SetActive(true);

        GameObject txtPlayTime = ResultBoard.transform.Find("txtPlayTime").gameObject;
        GameObject clock = ResultBoard.transform.Find("clock").gameObject;
        GameObject txtTotalItem = ResultBoard.transform.Find("txtTotalItem").gameObject;
        GameObject btnMain = ResultBoard.transform.Find("btnMain").gameObject;
        GameObject btnReStart = ResultBoard.transform.Find("btnReStart").gameObject;
        GameObject btnNext = ResultBoard.transform.Find("btnNext").gameObject;
        GameObject imgREC = ResultBoard.transform.Find("imgREC").gameObject;

        // Board children are hidden so they can be revealed one by one.
        txtPlayTime.SetActive(false);
        clock.SetActive(false);
        txtTotalItem.SetActive(false);
        btnMain.SetActive(false);
        btnReStart.SetActive(false);
        btnNext.SetActive(false);
        imgREC.SetActive(false);

        // Steps are 0.15 s apart, with 0.075 s before the clock. The time and badge animations run
        // alongside as separate coroutines.
        yield return new WaitForSeconds(0.15f);

        StartCoroutine(TimeAnim(txtPlayTime));
        if (bNewRec)
        {
            SoundManager.Instance.Play("sfx_stage_newrecord_01");
            StartCoroutine(RecAnim(imgREC));
        }

        yield return new WaitForSeconds(0.075f);
        clock.SetActive(true);

        yield return new WaitForSeconds(0.15f);
        txtTotalItem.SetActive(true);

        yield return new WaitForSeconds(0.15f);
        for (int i = 0; i < 4; i++)
        {
            // Slot i is shown only when its code is not -1, and its count comes from nResultCounts
            // at the same index.
            if (nResultCodes[i] != -1)
            {
                //ICON
                Icons[i].SetActive(true);
                Counts[i].SetActive(true);

                // The icon is replaced from the etc icon dictionary only for codes at or above
                // nCoinID. Lower codes keep the sprite the icon already has.
                if (nResultCodes[i] >= ItemData.nCoinID)
                {
                    Icons[i].GetComponent<Image>().overrideSprite = ItemStates.Instance.GetEtcIconFromDictionary(nResultCodes[i].ToString());
                }

                Counts[i].GetComponent<Text>().text = string.Format("{0}", nResultCounts[i]);

                StartCoroutine(ScaleAnim(Icons[i]));
            }
            else
            {
                Icons[i].SetActive(false);
                Counts[i].SetActive(false);
            }
        }

        yield return new WaitForSeconds(0.15f);
        btnMain.SetActive(true);

        // Below stage 100 all three buttons show, at x -200, 0 and 200. From stage 100 on, only
        // the main button shows, at x 0.
        if (AppData.nCurrentStageNum < 100)
        {
            btnMain.GetComponent<RectTransform>().anchoredPosition = new Vector3(-200f, -210f, 0);
            btnReStart.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, -210f, 0);
            btnNext.GetComponent<RectTransform>().anchoredPosition = new Vector3(200f, -210f, 0);

            btnReStart.SetActive(true);
            btnNext.SetActive(true);
        }
        else
        {
            btnMain.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, -210f, 0);
            btnReStart.SetActive(false);
            btnNext.SetActive(false);
        }

        // Freezes the game once everything is revealed. Each procedure restores timeScale 1.
        AppData.bPause = true;
        Time.timeScale = 0;
    }

    /// <summary>
    /// Shrinks the element from scale 10 to 1 while fading alpha from 0 to 1 over 0.15 s, then sets
    /// the end values.
    /// </summary>
    private IEnumerator ScaleAnim(GameObject _ui)
    {
        float timer = 0f;
        float mtimer = 0.15f;

        Vector3 start = new Vector3(10, 10, 1f);
        Vector3 end = new Vector3(1f, 1f, 1f);

        Color colStart = new Color(1, 1, 1, 0);
        Color colEnd = new Color(1, 1, 1, 1);

        while (timer < mtimer)
        {
            _ui.GetComponent<RectTransform>().localScale = Vector3.Lerp(start, end, timer / mtimer);
            _ui.GetComponent<Image>().color = Color.Lerp(colStart, colEnd, timer / mtimer);

            yield return null;

            timer += Time.deltaTime;
        }

        _ui.GetComponent<RectTransform>().localScale = end;
        _ui.GetComponent<Image>().color = colEnd;
    }


    /// <summary>
    /// Counts the shown time up from 0 to fStagePlayTime over 0.15 s, in mm:ss form.
    /// </summary>
    private IEnumerator TimeAnim(GameObject _time)
    {
        MainSceneCtrl main = GameObject.Find("MainScene").GetComponent<MainSceneCtrl>();

        float timer = 0f;
        float mtimer = 0.15f;

        float start = 0;
        float end = main.fStagePlayTime;

        float m = 0f;
        float s = 0f;

        _time.SetActive(true);

        while (timer < mtimer)
        {
            float curr = Mathf.Lerp(start, end, timer / mtimer);

            // Minutes are the float quotient truncated, and seconds the remainder truncated. 125.7
            // s gives 2.095 and 5.7, shown as 02:05.
            m = curr / 60;
            s = curr % 60;

            _time.GetComponent<Text>().text = string.Format("{0:00}:{1:00}", (int)m, (int)s);

            yield return null;

            timer += Time.deltaTime;
        }

        yield return null;

        m = end / 60;
        s = end % 60;

        _time.GetComponent<Text>().text = string.Format("{0:00}:{1:00}", (int)m, (int)s);
    }

    /// <summary>
    /// Slides the record badge from x 1500 to x 297 at y 268 over 0.075 s.
    /// </summary>
    private IEnumerator RecAnim(GameObject _REC)
    {
        _REC.SetActive(true);

        Vector2 start = new Vector2(1500f, 268f);
        Vector2 end = new Vector2(297f, 268f);

        float timer = 0f;
        float mtimer = 0.075f;

        while (timer < mtimer)
        {
            _REC.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(start, end, timer / mtimer);

            yield return null;

            timer += Time.deltaTime;
        }

        _REC.GetComponent<RectTransform>().anchoredPosition = end;
    }

	public void OnBtnClose()
	{
		Close();
	}

    private void MainProc()
    {
        // Restores sfx_mon_die_01 to volume 0.65 and refreshes the SFX volume before returning to
        // the lobby.
        SoundManager.Instance.SetOriginalVolume("sfx_mon_die_01", 0.65f);
        SoundManager.Instance.GetComponent<CustomSoundSource>().RefleshSFXVolum();

        bNewRec = false;
        // Unpausing here undoes the timeScale 0 set at the end of ClearAnim.
        AppData.bPause = false;
        Time.timeScale = 1;
        OnBtnClose();

        if (AppData.eLoginState != AppData.LOGIN_STATE.LOGIN_GUEST)
        {
            ServerlessManager.Instance.Update_In_Server_UserInfomation(null, null);
        }

        // The target scene goes through AppData.strNextScene, which is set before the loading
        // scene is requested.
        AppData.strNextScene = "roby";
        SceneManager.LoadSceneAsync("loading");
    }

    private void ReProc()
    {
        bNewRec = false;

        // Below stage 100 the stage number drops by one, floored at 1, before main reloads: 12
        // becomes 11, and 1 stays 1. From 100 on it is kept.
        if (AppData.nCurrentStageNum < 100)
            AppData.nCurrentStageNum = Mathf.Max(1, AppData.nCurrentStageNum - 1);
        else
            AppData.nCurrentStageNum = Mathf.Max(1, AppData.nCurrentStageNum);

        AppData.bPause = false;
        Time.timeScale = 1;
        OnBtnClose();

        if (AppData.eLoginState != AppData.LOGIN_STATE.LOGIN_GUEST)
        {
            ServerlessManager.Instance.Update_In_Server_UserInfomation(null, null);
        }

        AppData.strNextScene = "main";
        SceneManager.LoadSceneAsync("loading");
    }

    /// <summary>
    /// Same steps as ReProc, but nCurrentStageNum is left unchanged.
    /// </summary>
    private void NextProc()
    {

        bNewRec = false;
        AppData.bPause = false;
        Time.timeScale = 1;
        OnBtnClose();

        if (AppData.eLoginState != AppData.LOGIN_STATE.LOGIN_GUEST)
        {
            ServerlessManager.Instance.Update_In_Server_UserInfomation(null, null);
        }

        AppData.strNextScene = "main";
        SceneManager.LoadSceneAsync("loading");
    }

    /// <summary>
    /// With ads removed, MainProc runs at once. Otherwise an interstitial is due when IsVaild says
    /// so or at least 150 s have passed since the last one. If one is loaded, its view is logged
    /// and it is shown, and MainProc runs later through SetMainReNext. If none is loaded, loading
    /// starts and MainProc runs now.
    /// </summary>
    public void GoMain()
    {
        nWhat = 0;

        if (AppData.bDelAD == true)
        {
            MainProc();
        }
        else
        {
            TimeSpan t = CustomADDateUser.Instance.GetSpan("inter_banner");

            if (CustomADDateUser.Instance.IsVaild("inter_banner") || t.TotalSeconds >= 150)
            {
                if (AdMobManager.Instance.IsLoadedInterstitial() == true)
                {
                    CustomADDateUser.Instance.View("inter_banner");
                    AdMobManager.Instance.actInterClosed = SetMainReNext;
                    AdMobManager.Instance.ShowInterstitial();
                }
                else
                {
                    AdMobManager.Instance.LoadInterstitial();
                    AdMobManager.Instance.StartInterLoading();
                    MainProc();
                }
            }
            else
            {
                MainProc();
            }
        }
    }

    /// <summary>
    /// Same ad gate as GoMain, ending in ReProc; nWhat 1 lets SetMainReNext resume it.
    /// </summary>
    public void ReStart()
    {
        nWhat = 1;

        if (AppData.bDelAD == true)
        {
            ReProc();
        }
        else
        {
            TimeSpan t = CustomADDateUser.Instance.GetSpan("inter_banner");

            if (CustomADDateUser.Instance.IsVaild("inter_banner") || t.TotalSeconds >= 150)
            {
                if (AdMobManager.Instance.IsLoadedInterstitial() == true)
                {
                    CustomADDateUser.Instance.View("inter_banner");
                    AdMobManager.Instance.actInterClosed = SetMainReNext;
                    AdMobManager.Instance.ShowInterstitial();
                }
                else
                {
                    AdMobManager.Instance.LoadInterstitial();
                    AdMobManager.Instance.StartInterLoading();
                    ReProc();
                }
            }
            else
            {
                ReProc();
            }
        }
    }

    /// <summary>
    /// Same ad gate as GoMain, ending in NextProc; nWhat 2 lets SetMainReNext resume it.
    /// </summary>
    public void Next()
    {
        nWhat = 2;

        if (AppData.bDelAD == true)
        {
            NextProc();
        }
        else
        {
            TimeSpan t = CustomADDateUser.Instance.GetSpan("inter_banner");

            if (CustomADDateUser.Instance.IsVaild("inter_banner") || t.TotalSeconds >= 150)
            {
                if (AdMobManager.Instance.IsLoadedInterstitial() == true)
                {
                    CustomADDateUser.Instance.View("inter_banner");
                    AdMobManager.Instance.actInterClosed = SetMainReNext;
                    AdMobManager.Instance.ShowInterstitial();
                }
                else
                {
                    AdMobManager.Instance.LoadInterstitial();
                    AdMobManager.Instance.StartInterLoading();
                    NextProc();
                }
            }
            else
            {
                NextProc();
            }
        }
    }

    /// <summary>
    /// Ad-close callback. It marks the previous main mode as stage mode, then dispatches on nWhat
    /// read through the static instance.
    /// </summary>
    public void SetMainReNext()
    {
        AppData.ePrevMainMode = AppData.MAIN_MODE.Main_StageMode;
        switch (instance.nWhat)
        {
            case 0:
                MainProc();
                break;
            case 1:
                ReProc();
                break;
            case 2:
                NextProc();
                break;
            default:
                MainProc();
                break;
        }
    }

    /// <summary>
    /// Assigned in Awake; SetMainReNext reads nWhat through it.
    /// </summary>
    public static ClearMsgPopup instance = null;
}
