/*
 * Wraps the Google Mobile Ads SDK in a singleton that stays loaded across scenes and owns one
 * bottom banner, one interstitial and the shared rewarded-video object. Start initializes the SDK
 * with the app id and then creates and loads each ad. Every Set, Del and Show helper does nothing
 * until its ad object exists. Load results come back through the AD_* handlers, which set or clear
 * the three failure flags. Two coroutines poll those flags every frame and request the ad again
 * while a failure is recorded. Closing an interstitial runs actInterClosed and then rebuilds it,
 * and closing a rewarded video reloads it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GoogleMobileAds.Api;


public class AdMobManager : MonoBehaviour
{

    /// <summary>
    /// Set in Awake, so any other script's Start can already reach the manager; a second instance
    /// would overwrite it.
    /// </summary>
    public static AdMobManager Instance = null;

    /// <summary>
    /// Single callbacks that other code assigns. AD_Reward invokes actRewarded when the SDK grants
    /// a reward, and AD_InterClosed invokes actInterClosed before the interstitial is rebuilt.
    /// </summary>
    public Action actRewarded;
    public Action actInterClosed;

    private BannerView banner;
    private InterstitialAd inter;        // 광고성 배너
    private RewardBasedVideoAd reward;        // 보상형 동영상...

    /// <summary>
    /// True only between ShowBanner and the next HideBanner, DelBanner or banner request;
    /// IsShowBanner reports it.
    /// </summary>
    private bool bShowBanner;
    /// <summary>
    /// Written by the AD_* handlers: true after a failure event, false after a load event. The
    /// banner and interstitial flags drive the retry coroutines, and bADLoadFailed belongs to the
    /// rewarded video.
    /// </summary>
    public bool bBannerLoadFailed;
    public bool bInterLoadFailed;
    public bool bADLoadFailed;

    /// <summary>
    /// Non-null while the matching retry coroutine runs; the coroutines clear them on exit, so only
    /// one of each is started at a time.
    /// </summary>
    private Coroutine procBannerLoading;
    private Coroutine procInterLoading;

    private void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    private void Start()
    {
        // Initialize the Google Mobile Ads SDK.
        MobileAds.Initialize(AppData.strAdmobID);
        // Ads are created only after MobileAds.Initialize; the interstitial must exist before
        // LoadInterstitial, which does nothing while it is null.
        InitBanner(AdSize.Banner, AdPosition.Bottom);
        InitInterstitial();
        LoadInterstitial();
        InitRewardAD();
        LoadRewardAD();

        // Keeps the manager, and the ad objects it holds, alive across scene loads.
        DontDestroyOnLoad(this.gameObject);
    }

    /// <summary>
    /// Requests the banner again once per frame for as long as bBannerLoadFailed stays true. It
    /// ends on the first pass that finds the flag false, which is the very first pass if no failure
    /// has been reported yet.
    /// </summary>
    private IEnumerator ProcBannerLoading()
    {
        while (true)
        {
            if (bBannerLoadFailed)
            {
                banner.LoadAd(RequestAd());
                // The shown flag is cleared on every retry, as it is after the first request in
                // InitBanner.
                bShowBanner = false;
            }
            else
                break;

            yield return null;
        }

        // Clearing the handle lets InitBanner start a new loop later.
        procBannerLoading = null;
    }

    /// <summary>
    /// Same retry pattern for the interstitial, driven by bInterLoadFailed, which
    /// AD_InterFailedLoad sets and AD_InterLoaded clears.
    /// </summary>
    private IEnumerator ProcInterLoading()
    {
        while (true)
        {
            if (bInterLoadFailed)
            {
                LoadInterstitial();
            }
            else
                break;

            yield return null;
        }

        procInterLoading = null;
    }

    /// <summary>
    /// Creates the banner only once. Later calls while a banner exists ignore the new size and
    /// position, so DelBanner must run first to change them.
    /// </summary>
    public void InitBanner(AdSize _size, AdPosition _pos)
    {
        if (banner == null)
        {
            string strBanner = AppData.strAdmob_Banner;
            banner = new BannerView(strBanner, _size, _pos);
            banner.OnAdLoaded += AD_BannerLoaded;
            banner.OnAdFailedToLoad += AD_BannerFailedLoad;
            // Handlers are attached before the first request so that its outcome already updates
            // bBannerLoadFailed.
            banner.LoadAd(RequestAd());

            bShowBanner = false;

            if (procBannerLoading == null)
                procBannerLoading = StartCoroutine(ProcBannerLoading());
        }
    }

    /// <summary>
    /// Builds the interstitial only when none exists and attaches the three internal handlers
    /// through the Set* helpers, which need inter to be assigned first.
    /// </summary>
    public void InitInterstitial()
    {
        if (inter == null)
        {
            string strInter = AppData.strAdmob_InterBanner;
            inter = new InterstitialAd(strInter);

            SetCompleteLoad(AD_InterLoaded);
            SetFailedLoad(AD_InterFailedLoad);
            SetClosed(AD_InterClosed); // 인터럽트 광고의 닫힘 이벤트 처리
        }
    }

    public void InitRewardAD()
    {
        if (reward == null)
        {
            // The rewarded-video object is an SDK-wide singleton, so handlers added here stay on
            // that shared object.
            reward = RewardBasedVideoAd.Instance;

            // Reloads after every close, whether or not a reward was granted, so a new video is
            // requested for the next ShowRewardAD.
            reward.OnAdClosed += delegate (object o, EventArgs e)
            {
                LoadRewardAD();

            };
            SetRewardEvent_ADRewarded(AD_Reward);
            SetRewardEvent_FailedLoaded(AD_FailedLoad);
            SetRewardEvent_Loaded(AD_Loaded);
        }
    }

    public void LoadInterstitial()
    {
        if (inter != null)
        {
            inter.LoadAd(RequestAd());
        }
    }

    /// <summary>
    /// Starts the interstitial retry loop unless one is already running.
    /// </summary>
    public void StartInterLoading()
    {
        if (procInterLoading == null)
            procInterLoading = StartCoroutine(ProcInterLoading());
    }

    /// <summary>
    /// These helpers add or remove extra listeners on the current interstitial and do nothing when
    /// it is null. Anything added here is lost when AD_InterClosed replaces the object.
    /// </summary>
    public void SetFailedLoad(EventHandler<AdFailedToLoadEventArgs> _failed)
    {
        if (inter != null)
        {
            inter.OnAdFailedToLoad += _failed;
        }
    }

    public void SetClosed(EventHandler<EventArgs> _closed)
    {
        if (inter != null)
        {
            inter.OnAdClosed += _closed;
        }
    }

    public void SetCompleteLoad(EventHandler<EventArgs> _loaded)
    {
        if (inter != null)
        {
            inter.OnAdLoaded += _loaded;
        }
    }

    public void DelFailedLoad(EventHandler<AdFailedToLoadEventArgs> _failed)
    {
        if (inter != null)
        {
            inter.OnAdFailedToLoad -= _failed;
        }
    }

    public void DelClosed(EventHandler<EventArgs> _closed)
    {
        if (inter != null)
        {
            inter.OnAdClosed -= _closed;
        }
    }

    public void DelCompleteLoad(EventHandler<EventArgs> _loaded)
    {
        if (inter != null)
        {
            inter.OnAdLoaded -= _loaded;
        }
    }

    /// <summary>
    /// The rewarded-video unit id is passed with each request, unlike the banner and interstitial
    /// ids, which are fixed at construction.
    /// </summary>
    public void LoadRewardAD()
    {
        if (reward != null)
        {
            string strRV = AppData.strAdmob_RewardedVideo;
            reward.LoadAd(RequestAd(), strRV);
        }
    }

    /// <summary>
    /// Same add/remove pattern for the rewarded-video events, guarded on reward existing.
    /// </summary>
    public void SetRewardEvent_Loaded(EventHandler<EventArgs> _handler)
    {
        if (reward != null)
        {
            reward.OnAdLoaded += _handler;
        }
    }

    public void DelRewardEvent_Loaded(EventHandler<EventArgs> _handler)
    {
        if (reward != null)
        {
            reward.OnAdLoaded -= _handler;
        }
    }

    public void SetRewardEvent_FailedLoaded(EventHandler<AdFailedToLoadEventArgs> _handler)
    {
        if (reward != null)
        {
            reward.OnAdFailedToLoad += _handler;
        }
    }

    public void DelRewardEvent_FailedLoaded(EventHandler<AdFailedToLoadEventArgs> _handler)
    {
        if (reward != null)
        {
            reward.OnAdFailedToLoad -= _handler;
        }
    }

    public void SetRewardEvent_ADRewarded(EventHandler<Reward> _handler)
    {
        if (reward != null)
        {
            reward.OnAdRewarded += _handler;
        }
    }

    public void DelRewardEvent_ADRewarded(EventHandler<Reward> _handler)
    {
        if (reward != null)
        {
            reward.OnAdRewarded -= _handler;
        }
    }

    /// <summary>
    /// Builds a fresh request on every call; the two AddTestDevice entries make those devices
    /// receive test ads instead of live ones.
    /// </summary>
    public AdRequest RequestAd()
    {
        AdRequest request = new AdRequest.Builder()
            .AddTestDevice("2017570fd0c0f95dadc09cd42fb7da04")
            .AddTestDevice("3F9C55E96735BF6C")
            .Build();
        return request;
    }

    public bool IsEmptyBanner()
    {
        return (banner == null) ? true : false;
    }

    public bool IsEmptyInterstitial()
    {
        return (inter == null) ? true : false;
    }

    public bool IsEmptyRewardAD()
    {
        return (reward == null) ? true : false;
    }

    public bool IsShowBanner()
    {
        return bShowBanner;
    }

    public void ShowBanner()
    {
        if (banner != null)
        {
            bShowBanner = true;
            banner.Show();
        }
    }

    public void ShowInterstitial()
    {
        if (inter != null)
            inter.Show();
    }

    public void ShowRewardAD()
    {
        if (reward != null)
            reward.Show();
    }

    /// <summary>
    /// Returns false both when no interstitial exists and when it has not finished loading, so
    /// callers check this before ShowInterstitial.
    /// </summary>
    public bool IsLoadedInterstitial()
    {
        if (inter != null)
            return inter.IsLoaded();
        return false;
    }

    public bool IsLoadedRewardAD()
    {
        if (reward != null)
            return reward.IsLoaded();
        return false;
    }

    public void SetBannerPosition(AdPosition _pos)
    {
        if (banner != null)
            banner.SetPosition(_pos);
    }

    public void SetBannerPosition(int _x, int _y)
    {
        if (banner != null)
            banner.SetPosition(_x, _y);
    }

    public void HideBanner()
    {
        if (banner != null)
        {
            banner.Hide();
            bShowBanner = false;
        }
    }

    /// <summary>
    /// Destroys the native banner and drops the reference, so IsEmptyBanner turns true and
    /// InitBanner can build a new one.
    /// </summary>
    public void DelBanner()
    {
        if (banner != null)
        {
            bShowBanner = false;
            banner.Destroy();
            banner = null;
        }
    }

    /// <summary>
    /// Without a banner these return 320 by 50, the dimensions of AdSize.Banner, rather than a
    /// measured size.
    /// </summary>
    public float GetBannerWidth()
    {
        if (banner != null)
            return banner.GetWidthInPixels();
        return 320.0f;
    }

    public float GetBannerHeight()
    {
        if (banner != null)
            return banner.GetHeightInPixels();
        return 50.0f;
    }

    /// <summary>
    /// Clearing the reference is what lets InitInterstitial construct a new object.
    /// </summary>
    public void DelInterstitial()
    {
        if (inter != null)
        {
            inter.Destroy();
            inter = null;
        }
    }

    public InterstitialAd GetInterstitialAD()
    {
        if (inter != null)
            return inter;
        return null;
    }

    public void AD_BannerLoaded(object _o, EventArgs _args)
    {
        bBannerLoadFailed = false;
    }

    public void AD_InterLoaded(object _o, EventArgs _args)
    {
        bInterLoadFailed = false;
    }

    public void AD_Loaded(object _o, EventArgs _args)
    {
        bADLoadFailed = false;
    }

    public void AD_BannerFailedLoad(object _o, AdFailedToLoadEventArgs _args)
    {
        bBannerLoadFailed = true;
    }

    public void AD_InterFailedLoad(object _o, AdFailedToLoadEventArgs _args)
    {
        bInterLoadFailed = true;
    }

    /// <summary>
    /// Besides setting the flag, shows a localized caution followed on a new line by the SDK's
    /// failure message. It prefers SecMessagePopup and falls back to MainSceneMessagePopup; with
    /// neither present, only the flag changes.
    /// </summary>
    public void AD_FailedLoad(object _o, AdFailedToLoadEventArgs _args)
    {
        bADLoadFailed = true;
        if (SecMessagePopup.instance != null)
        {
            SecMessagePopup.instance.ShowMsg(
                string.Format("{0}\n{1}",
                    LocalizedDiscription.GetDiscript("disc_AD_NotFound_Caution"),
                    _args.Message));
        }
        else if (MainSceneMessagePopup.instance != null)
        {
            MainSceneMessagePopup.instance.ShowMsg(
                string.Format("{0}\n{1}",
                    LocalizedDiscription.GetDiscript("disc_AD_NotFound_Caution"),
                    _args.Message));
        }
    }

    public void AD_Reward(object _o, Reward _reward)
    {
        if (actRewarded != null)
            actRewarded();
    }

    /// <summary>
    /// An interstitial is used once: after the callback runs, the old object is destroyed and a new
    /// one is built, loaded and given a retry loop. Only the three handlers from InitInterstitial
    /// are attached to the new object; listeners added earlier through SetClosed and the like are
    /// dropped.
    /// </summary>
    public void AD_InterClosed(object _o, EventArgs _arg)
    {
        if (actInterClosed != null)
            actInterClosed();

        // DelInterstitial must come first, because InitInterstitial builds nothing while inter is
        // still set.
        DelInterstitial();
        InitInterstitial();
        LoadInterstitial();
        StartInterLoading();
    }
}
