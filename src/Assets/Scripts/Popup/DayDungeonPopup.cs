/*
 * Runs the lobby popup for two day-of-week dungeons. Slot 0 opens on Monday, Wednesday and Friday,
 * slot 1 on Tuesday, Thursday and Saturday, and both open on Sunday. It shows each slot's normal
 * and extra entry counts from AppData and runs a per-slot coroutine that counts down to midnight
 * and to the next ad entry. A play button spends a normal entry, saves and fades into the
 * "loading" scene; when only extra entries remain, a sub-popup offers a rewarded ad or two rubies,
 * and both paths add one normal entry and call the same play handler again. Show must run first so
 * the ad reward callback reaches AD_Reward.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;
using BackEnd;

public class DayDungeonPopup : Popup {

    /// <summary>
    /// Each Awake overwrites this, so it refers to the most recently awakened popup.
    /// </summary>
    public static DayDungeonPopup instance = null;

    /// <summary>
    /// Index 0 is the gold dungeon and index 1 the loon dungeon; every entry needs the
    /// "black/Text", "lock", "go/left" and "go/mid" children, because the Find results are used
    /// without null checks.
    /// </summary>
    public GameObject[] day_contents;

    public GameObject adruBack;
    public GameObject adrubypopup;
    public Text txtRemainAR;

    GameObject effect;
    AsyncOperation async_op;
    DateTime now;
    DateTime dtView_Ad = DateTime.MinValue;
    TimeSpan dt;
    /// <summary>
    /// Set by ViewAd and RubyUse; picks whose normal count AfterRubyUse and AfterAd raise and which
    /// play handler they call.
    /// </summary>
    int nDD;  //day_dg : gold, day_dl : loon
    /// <summary>
    /// Set only in OnBtnDDAdRubyPopup; picks the slot whose extra count the ad and ruby buttons
    /// spend, so that popup must open before those buttons run.
    /// </summary>
    int nDD_AR;  //day_dg : gold, day_dl : loon
    public Text txtRemainAD;
    /// <summary>
    /// One countdown per slot; RefleshTimer stops the previous one first so two coroutines never
    /// write the same label.
    /// </summary>
    Coroutine[] procCheck = new Coroutine[2];
    Coroutine[] procADTimer = new Coroutine[2];
    void Awake()
    {
        instance = this;
    }
    public override void Show()
    {
        AppData.eLobbyState = AppData.LOBBY_STATE.Lobby_DayDungeonSelect;
        // Reassigned on every Show so a completed rewarded ad is routed to this popup's AD_Reward.
        AdMobManager.Instance.actRewarded = AD_Reward;
        base.Show();
        adruBack.SetActive(false);
        adrubypopup.SetActive(false);
        Reflesh();
    }
    public override void Close()
    {
        base.Close();
        AppData.eLobbyState = AppData.LOBBY_STATE.Lobby_Main;
    }
    IEnumerator CheckTime(int _idx)
    {
        // content -> black -> txt 찾기
        GameObject btn = day_contents[_idx];
        GameObject timer = btn.transform.Find("black").Find("Text").gameObject;

        Text txt = timer.GetComponent<Text>();
        DateTime day = DateTime.Today;
        // Midnight starting tomorrow, computed once when the coroutine starts.
        day = new DateTime(day.Year, day.Month, day.Day, 0, 0, 0);
        day = day.AddDays(1);

        while (true)
        {
            yield return null;
            TimeSpan ad_span = CustomADDateUser.Instance.GetSpan("reward_daydg");
            DateTime now = GameTime.Now;
            TimeSpan remain_dt = day - now;

            string re = LocalizedDiscription.GetDiscript("disc_RemainTime");
            // Example: at 21:15:30 the span to midnight is 2:44:30, shown as "02:44:30".
            txt.text = string.Format("{0}\n{1:00}:{2:00}:{3:00}", re, remain_dt.Hours, remain_dt.Minutes, remain_dt.Seconds);

            // The ad label is written only while IsVaild reports false; otherwise it keeps its
            // last text.
            if (CustomADDateUser.Instance.IsVaild("reward_daydg") == false)
            {
                // Thirty minutes minus the time since the last ad, so 12 minutes elapsed shows
                // 00:18:00; once the span is negative at least one component is negative and the
                // re-entry text is shown instead.
                TimeSpan play_span = new TimeSpan(0, 30, 0) - ad_span;
                if (play_span.Hours >= 0 && play_span.Minutes >= 0 &&
                    play_span.Seconds >= 0)
                {
                    string re2 = LocalizedDiscription.GetDiscript("disc_RemainLineTime");
                    txtRemainAD.text = string.Format("{0}\n{1:00}:{2:00}:{3:00}", re2, play_span.Hours, play_span.Minutes, play_span.Seconds);
                }
                else
                    txtRemainAD.text = LocalizedDiscription.GetDiscript("disc_ADDGEnter"); //재진입 가능 문구
            }
        }
    }
    public void Reflesh()
    {
        // Looked up on each refresh; LoadStageScene fades this image, so Reflesh must have run
        // before any play handler.
        effect = GameObject.Find("MainCanvas").transform.Find("imgLoading").gameObject;
        // Uses the device date, while the countdowns use GameTime.Now.
        DayOfWeek now = DateTime.Today.DayOfWeek;
        if (now == DayOfWeek.Sunday)
        {
            SetContent(0, true);
            SetContent(1, true);
            // Only slots open today get a countdown coroutine.
            RefleshTimer(0);
            RefleshTimer(1);
        }
        else if (now == DayOfWeek.Monday || now == DayOfWeek.Wednesday || now == DayOfWeek.Friday)
        {
            SetContent(0, true);
            SetContent(1, false);
            RefleshTimer(0);
        }
        else if (now == DayOfWeek.Tuesday || now == DayOfWeek.Thursday || now == DayOfWeek.Saturday)
        {
            SetContent(0, false);
            SetContent(1, true);
            RefleshTimer(1);
        }
    }
    public void RefleshTimer(int _idx)
    {
        if (procCheck[_idx] != null)
        {
            StopCoroutine(procCheck[_idx]);
            procCheck[_idx] = null;
        }
        if (procCheck[_idx] == null)
        {
            procCheck[_idx] = StartCoroutine(CheckTime(_idx));
        }
    }
    public void SetContent(int _idx, bool _b)
    {
        GameObject black = day_contents[_idx].transform.Find("lock").gameObject;
        // The lock overlay covers the slot on days it is closed.
        black.SetActive(!_b);

        GameObject btn = day_contents[_idx].transform.Find("go").gameObject;

        GameObject txt_heading = btn.transform.Find("left").gameObject;
        GameObject txt_count = btn.transform.Find("mid").gameObject;

        // Hidden first; each branch below shows it again with its own text.
        txt_count.SetActive(false);

        // Normal entries take priority; the added-count text appears only at zero or below.
        // Example: nRemainDD 0 and nRemainDD_AR 2 shows the added-count label with 2.
        if (AppData.nRemainDD[_idx] >= 1)
        {
            txt_count.SetActive(true);
            txt_count.GetComponent<Text>().text = string.Format("{0} {1}", LocalizedDiscription.GetDiscript("disc_RemainCount"), AppData.nRemainDD[_idx]);
        }
        // 0회이하인 경우
        else if (AppData.nRemainDD[_idx] <= 0)
        {
            // 광고를 보고 입장하는 횟수만큼은 입장 가능하도록 처리
            if (AppData.nRemainDD_AR[_idx] > 0)
            {
                txt_count.SetActive(true);
                txt_count.GetComponent<Text>().text = string.Format("{0} {1}", LocalizedDiscription.GetDiscript("disc_AddedCount"), AppData.nRemainDD_AR[_idx]);
            }
            else
            {
                // Only this branch writes the heading; the others leave it as it was.
                txt_heading.GetComponent<UnityEngine.UI.Text>().text = LocalizedDiscription.GetDiscript("disc_DG_DontEnter");

                txt_count.SetActive(true);
                txt_count.GetComponent<Text>().text = string.Format("{0} {1}", LocalizedDiscription.GetDiscript("disc_RemainCount"), "0");
            }
        }
    }
    // 데일리 던전 광고용 루비 사용 팝업 창 오픈
    public void OnBtnDDAdRubyPopup(int _idx)
    {
        // Opens only when an extra entry exists for the slot.
        if(AppData.nRemainDD_AR[_idx] > 0)
        {
            nDD_AR = _idx;

            adruBack.SetActive(true);
            adrubypopup.SetActive(true);

            this.txtRemainAR.text = string.Format("{0} {1}", LocalizedDiscription.GetDiscript("disc_RemainCount"), AppData.nRemainDD_AR[nDD_AR]);
        }
    }
    public void CloseAdRubyPopup()
    {
        adrubypopup.SetActive(false);
        adruBack.SetActive(false);
    }
    public void OnBtnViewAD()
    {
        // 광고 로드가 성공 했을 때
        if (!AdMobManager.Instance.bADLoadFailed)
        {
            // The ad is shown when 30 minutes have passed since the last one or IsVaild is true;
            // otherwise the button does nothing and shows no message.
            if (CustomADDateUser.Instance.GetSpan("reward_daydg").TotalMinutes >= 30
                || CustomADDateUser.Instance.IsVaild("reward_daydg") == true)
            {
                ViewAd(nDD_AR);
            }
        }
        // 광고 로드가 실패 했을 때
        else
        {
            SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_AD_Find_Caution"));
        }
    }
    public void OnBtnUsedRuby()
    {
        if (AppData.nRemainDD_AR[nDD_AR] > 0)
        {
            // The check runs on a copy so the balance is untouched when it would drop below zero,
            // e.g. 1 ruby gives -1 and the warning.
            int ruby = AppData.nRuby;
            ruby -= 2;
            if (ruby >= 0)
            {
                AppData.nRuby -= 2; //2 차감
                AppData.nRemainDD_AR[nDD_AR]--;
                // Only logins above guest push the new currency to the server.
                if (AppData.eLoginState > AppData.LOGIN_STATE.LOGIN_GUEST)
                {
                    ServerlessManager.Instance.bUsingCautionPopup = false;
                    ServerlessManager.Instance.Update_To_Server_UserCurrency(null, null);
                }
                // Adds a normal entry that the play handler spends at once, so the paid entry goes
                // straight into the dungeon.
                RubyUse(nDD_AR);
            }
            else
            {
                MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Ruby_Caution"));
            }
        }
    }

    public void OnBtnPlayDayDungeon_gold()
    {
        GameObject btn = day_contents[0].transform.Find("go").gameObject;
        GameObject txt_count = btn.transform.Find("mid").gameObject;
        if (AppData.nRemainDD[0] > 0)
        {
            AppData.eMainMode = AppData.MAIN_MODE.Main_DayDungeon_gold;
            AppData.strNextScene = "daydungeon";
            // The count is lowered and saved before the scene load starts.
            AppData.nRemainDD[0]--;

            float _duration = 1f;
            AppData.Save();
            StartCoroutine(LoadStageScene(_duration));
        }
        else if(AppData.nRemainDD_AR[0] > 0)
        {
            // With no normal entries left, the extra-entry popup opens instead of the dungeon.
            OnBtnDDAdRubyPopup(0);
        }
        else
        {
            MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_DG_NotCount"));
        }
    }
    public void OnBtnPlayDayDungeon_loon()
    {
        GameObject btn = day_contents[1].transform.Find("go").gameObject;
        GameObject txt_count = btn.transform.Find("mid").gameObject;

        if (AppData.nRemainDD[1] > 0)
        {
            AppData.eMainMode = AppData.MAIN_MODE.Main_DayDungeon_loon;
            AppData.strNextScene = "daydungeon";
            AppData.nRemainDD[1]--;

            float _duration = 1f;
            AppData.Save();
            StartCoroutine(LoadStageScene(_duration));
        }
        else if (AppData.nRemainDD_AR[1] > 0)
        {
            OnBtnDDAdRubyPopup(1);
        }
        else
        {
            MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_DG_NotCount"));
        }
    }
    IEnumerator LoadStageScene(float _dur)
    {
        AppData.eLobbyState = AppData.LOBBY_STATE.Lobby_None;
        AppData.ePrevMainMode = AppData.MAIN_MODE.Main_Lobby;
        float timer = 0f;
        float speed = 90f;
        float mtimer = 90f;
        async_op = SceneManager.LoadSceneAsync("loading");
        // Activation waits until the fade below has finished.
        async_op.allowSceneActivation = false;
        effect.SetActive(true);
        // The timer rises 90 per second, so the loop takes about one second while alpha =
        // sin(timer degrees) climbs from 0 to 1, leaving the screen black when the scene
        // activates.
        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime * speed;
            effect.GetComponent<Image>().color = new Color(0f, 0f, 0f, Mathf.Sin(timer * Mathf.Deg2Rad));
        }
        async_op.allowSceneActivation = true;

    }
    IEnumerator IsViewingAd()
    {
        while (true)
        {
            yield return null;
            now = GameTime.Now;
            // now is set only here, and ViewAd copies it into dtView_Ad.
            dt = (now - AppData.View_Ad_DD_ToDay);
        }
    }
    public void ViewAd(int _idx)
    {
        if (AdMobManager.Instance.IsLoadedRewardAD())
        {
            // Stored as the ad start time; AfterAd writes it to AppData.View_Ad_DD_ToDay.
            dtView_Ad = now;
            nDD = _idx;

            AdMobManager.Instance.ShowRewardAD();
        }
        else
        {
            // When no ad is ready, a load is requested and the player must press again.
            AdMobManager.Instance.LoadRewardAD();
            SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_AD_Find_Caution"));
        }
    }
    public void RubyUse(int _idx)
    {
        nDD = _idx;
        AfterRubyUse();
    }
    public void AfterRubyUse()
    {
        // The play handler spends this entry immediately, so the normal count ends where it began.
        AppData.nRemainDD[nDD]++;
        if (nDD == 0)//gold
            OnBtnPlayDayDungeon_gold();
        else
            OnBtnPlayDayDungeon_loon();
    }
    public void AfterAd()
    {
        // Achievement counter for watched ads; the rest moves one extra entry of slot nDD_AR into
        // a normal entry of slot nDD and starts the ad timer.
        ArchiveDatas.dicArchiveParams["viewadcount"]++;
        // 광고 시청 시 시청 기준시간
        AppData.View_Ad_DD_ToDay = dtView_Ad;
        // 각 데일리던전 별로 남은 횟수 증감 (광고)
        AppData.nRemainDD_AR[nDD_AR]--;
        // 각 데일리던전 별로 남은 횟수 증감 (일반)
        AppData.nRemainDD[nDD]++;

        // 광고 리워드 조건 처리
        CustomADDateUser.Instance.View("reward_daydg");
        // 업적용
        if (nDD == 0)
        {
            // Per-slot achievement keys, then the same play handler spends the entry just added.
            CustomFlagUser.Instance.Counting("ad_goblin_once");
            CustomFlagUser.Instance.Counting_Buy("ad_goblin_once");
            OnBtnPlayDayDungeon_gold();
        }
        else
        {
            CustomFlagUser.Instance.Counting("ad_golem_once");
            CustomFlagUser.Instance.Counting_Buy("ad_golem_once");
            OnBtnPlayDayDungeon_loon();
        }
    }

    public void AD_Reward()
    {
        // Only logins above guest report the ad date to the server; AfterAd runs for every login
        // state.
        if (AppData.eLoginState > AppData.LOGIN_STATE.LOGIN_GUEST)
        {
            ServerlessManager.Instance.Update_To_Server_UserADDate(null, null);
        }
        AfterAd();
    }
}
