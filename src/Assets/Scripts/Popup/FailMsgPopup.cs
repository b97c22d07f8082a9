/*
 * Shows the stage-mode defeat screen and lets the player quit, or continue by watching an ad or
 * paying two rubies. Show stops the stage music, registers AD_Reward as the shared rewarded-ad
 * callback and starts FailAnim. FailAnim animates the title and backdrop, chooses which of the
 * main, ad and ruby buttons appear, then pauses the game. Both continue paths end in Revive, which
 * unpauses, closes the popup and hands control to MainSceneCtrl.Revive; GoMain instead unpauses
 * and loads the lobby through the loading scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.SceneManagement;
using BackEnd;
using UnityEngine.UI;

public class FailMsgPopup : Popup {
    public GameObject imgFont;
    public GameObject FailBoard;
    public GameObject Board;

    public static FailMsgPopup instance = null;

    public MainSceneCtrl main;

    void Awake()
    {
        instance = this;
    }
    public override void Show()
    {
        // Music is stopped only in stage mode, so main must be assigned for that mode.
        if (AppData.eMainMode == AppData.MAIN_MODE.Main_StageMode)
        {
            SoundManager.Instance.Stop(main.strBGM);
            SoundManager.Instance.Stop("bgm_boss_01");
        }
        imgFont.SetActive(false);
        FailBoard.SetActive(false);
        Board.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);

        // 광고 보상 등록
        AdMobManager.Instance.actRewarded = AD_Reward;

        base.Show();
        StartCoroutine(FailAnim());
    }
    IEnumerator FailAnim()
    {
        // Same timing as the day-dungeon defeat animation; the time scale is restored so
        // Time.deltaTime can advance the loops.
        Time.timeScale = 1f;
        Vector2 start = new Vector2(0f, 670f);
        Vector2 end = new Vector2(0f, 90f);
        Vector2 end2 = new Vector2(0f, 100f);
        imgFont.SetActive(true);
        float timer = 0f;
        float mtimer = 0.5f;

        while (timer < mtimer)
        {
            imgFont.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(start, end, timer / mtimer);
            yield return null;
            timer += Time.deltaTime;
        }
        timer = 0f;
        mtimer = 0.35f;
        while (timer < mtimer)
        {
            imgFont.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(end, end2, timer / mtimer);
            yield return null;
            timer += Time.deltaTime;
        }
        timer = 0f;
        mtimer = 0.15f;
        while (timer < mtimer)
        {
            imgFont.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(end2, end, timer / mtimer);
            yield return null;
            timer += Time.deltaTime;
        }
        FailBoard.SetActive(true);
        imgFont.GetComponent<RectTransform>().anchoredPosition = end;
        Color colStart = new Color(0f, 0f, 0f, 0f);
        Color colEnd = new Color(0f, 0f, 0f, 1f);
        timer = 0f;
        mtimer = 0.15f;
        while (timer < mtimer)
        {
            Board.GetComponent<Image>().color = Color.Lerp(colStart, colEnd, timer / mtimer);
            yield return null;
            timer += Time.deltaTime;
        }
        Board.GetComponent<Image>().color = colEnd;
        // With all three buttons shown they keep their layout positions; when the ad button is
        // hidden, main and ruby move to x -99 and 99, and when only main remains it is centred at
        // x 0.
        GameObject btnMain = FailBoard.transform.Find("btnMain").gameObject;
        GameObject btnAD = FailBoard.transform.Find("btnAD").gameObject;
        GameObject btnRuby = FailBoard.transform.Find("btnRuby").gameObject;
        btnMain.SetActive(true);
        btnAD.SetActive(true);
        btnRuby.SetActive(true);

        // 광고 로드 실패 시에 예외 처리
        if (AdMobManager.Instance.bADLoadFailed)
        {
            btnAD.SetActive(false);
            btnMain.GetComponent<RectTransform>().anchoredPosition = new Vector2(-99f, -40f);
            btnRuby.GetComponent<RectTransform>().anchoredPosition = new Vector2(99f, -40f);
        }
        // 광고 로드가 성공 했을 때
        else
        {
            // 광고 삽입 시간 및 리워드 이용 조건 체크
            if (CustomADDateUser.Instance.GetSpan("reward_stage_die").TotalMinutes < 30
                && CustomADDateUser.Instance.IsVaild("reward_stage_die") == false)
            {
                // Reached while the reward_stage_die span is under 30 minutes and IsVaild is
                // false.
                btnAD.SetActive(false);
                btnMain.GetComponent<RectTransform>().anchoredPosition = new Vector2(-99f, -40f);
                btnRuby.GetComponent<RectTransform>().anchoredPosition = new Vector2(99f, -40f);
            }
            // 첫 번째 까지 죽은 상황 일 때만 광고와 루비가 출력하도록 함
            if (GameObject.Find("MainScene").GetComponent<MainSceneCtrl>().nDie == 2)
            {
                btnAD.SetActive(false);
                btnMain.GetComponent<RectTransform>().anchoredPosition = new Vector2(-99f, -40f);
                btnRuby.GetComponent<RectTransform>().anchoredPosition = new Vector2(99f, -40f);
            }
            // 두 번째 이상 죽은 상황이라면 광고와 루비 버튼은 비노출
            else if (GameObject.Find("MainScene").GetComponent<MainSceneCtrl>().nDie > 2)
            {
                btnAD.SetActive(false);
                btnRuby.SetActive(false);
                btnMain.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -40f);
            }
         }

        // Freezes gameplay behind the popup; Revive and GoMain both undo this.
        AppData.bPause = true;
        Time.timeScale = 0f;
    }

    public void OnBtnClose()
    {
        Close();
    }
    public void GoMain()
    {
        // Resets the monster-death sound's base volume before leaving, then has the sound source
        // reapply it.
        SoundManager.Instance.SetOriginalVolume("sfx_mon_die_01", 0.65f);
        SoundManager.Instance.GetComponent<CustomSoundSource>().RefleshSFXVolum();

        AppData.bPause = false;
        Time.timeScale = 1f;
        OnBtnClose();
        if (AppData.eLoginState > AppData.LOGIN_STATE.LOGIN_GUEST)
        {
            ServerlessManager.Instance.Update_In_Server_UserInfomation(null, null);
        }
        AppData.strNextScene = "roby";
        SceneManager.LoadSceneAsync("loading");
    }
    /// <summary>
    /// Uses the same 30-minute and IsVaild rule that FailAnim uses to show the button; the revive
    /// happens later in AD_Reward, not here.
    /// </summary>
    public void Watching()
    {
        // 광고 로드가 성공 했을 때
        if (!AdMobManager.Instance.bADLoadFailed)
        {
            // 광고 삽입 시간 및 리워드 이용 조건 확인
            if (CustomADDateUser.Instance.GetSpan("reward_stage_die").TotalMinutes >= 30
                || CustomADDateUser.Instance.IsVaild("reward_stage_die") == true)
            {
                // 광고가 정상적으로 로드 돼어 있는지 확인
                if (AdMobManager.Instance.IsLoadedRewardAD())
                {
                    AdMobManager.Instance.ShowRewardAD();
                }
                else
                {
                    // 로드가 됐다는 가정하에 로드 시도
                    AdMobManager.Instance.LoadRewardAD();
                    MainSceneMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_AD_Find_Caution"));
                }
            }
        }
        // 광고 로드에 실패 했을 때
        else
        {
            MainSceneMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_AD_NotFound_Caution"));
        }
    }
    public void RubyRestart()
    {
        // Checked on a copy so rubies never go negative: 2 rubies leave 0 and revive, while 1 ruby
        // only shows the warning.
        int ruby = AppData.nRuby;
        ruby -= 2;
        if (ruby >= 0)
        {
            AppData.nRuby -= 2; //2 차감
            Revive();
        }
        else
        {
            MainSceneMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Ruby_Caution"));
        }
    }
    public void Revive()
    {
        // Resets the camera zoom to 5 before play resumes.
        Camera.main.orthographicSize = 5f;

        AppData.bPause = false;
        Time.timeScale = 1f;
        OnBtnClose();
        MainSceneCtrl main = GameObject.Find("MainScene").GetComponent<MainSceneCtrl>();
        main.Revive();
    }

    public void AD_Reward()
    {
        // Counts the view, records it for the 30-minute check and marks stage mode as the previous
        // mode before reviving.
        ArchiveDatas.dicArchiveParams["viewadcount"]++;
        //업적용 보상
        CustomFlagUser.Instance.Counting("ad_stage_connect");
        CustomFlagUser.Instance.Counting_Buy("ad_stage_connect");


        //광고 리워드 기준 시간
        CustomADDateUser.Instance.View("reward_stage_die");
        AppData.ePrevMainMode = AppData.MAIN_MODE.Main_StageMode;

        if (AppData.eLoginState > AppData.LOGIN_STATE.LOGIN_GUEST)
        {
            ServerlessManager.Instance.Update_To_Server_UserADDate(null, null);
        }

        Revive();
    }
}
