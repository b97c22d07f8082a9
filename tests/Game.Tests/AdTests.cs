using System;
using GoogleMobileAds.Api;
using Play;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// AdMob as the game starts it (AdMobManager.Start: the banner, the interstitial and the rewarded video, each loaded), with
// ads made available by the test; the consumers' cooldowns kept by CustomADDateUser.
public class AdTests : GameTest
{
	[Fact]
	public void AdsLoadAtStartAndTheLobbyShowsTheBannerThatTheShopHides()
	{
		// Ads are made available before the lobby boots, because AdMobManager.Start does the
		// loading.
		AdsTestHook.MakeAvailable(true);
		StagePlay.Lobby();
		AdMobManager ads = AdMobManager.Instance;
		Assert.True(ads.IsLoadedInterstitial());
		Assert.True(ads.IsLoadedRewardAD());
		Assert.False(ads.bBannerLoadFailed);
		Assert.True(ads.IsShowBanner());

		RobyBoot.Click(GameObject.Find("Menu").transform, "btnShop");
		Assert.False(ads.IsShowBanner());
		RobyBoot.Click(ShopPopup.instance, "btnClose");
		Assert.True(ads.IsShowBanner());
	}

	[Fact]
	public void StageClearShowsAnInterstitialAtMostEveryHundredFiftySecondsAndNeverAfterRemoveAds()
	{
		AdsTestHook.MakeAvailable(true);
		ClearStage();
		DateTime dtBefore = GameTime.Now;
		Press("btnMain");
		DateTime dtShown = CustomADDateUser.Instance.Get("inter_banner");
		// The window reaches a second below the press time, so a stored time that loses part of a
		// second still passes.
		Assert.InRange(dtShown, dtBefore.AddSeconds(-1), GameTime.Now);
		Assert.True(Engine.RunUntil(() => Engine.CurrentScene == "roby", 5f));
		// After an interstitial is shown, another one is loaded for the next clear.
		Assert.True(AdMobManager.Instance.IsLoadedInterstitial());

		// 100 s later: no ad, the player goes on
		DateTime dtEarlier = GameTime.Now.AddSeconds(-100);
		// 100 s is under the 150 s gap, so the stored date must stay as set, showing that no ad
		// ran.
		CustomADDateUser.Instance.Set("inter_banner", dtEarlier);
		ClearStage();
		Press("btnMain");
		Assert.Equal(dtEarlier, CustomADDateUser.Instance.Get("inter_banner"));
		Assert.True(Engine.RunUntil(() => Engine.CurrentScene == "roby", 5f));

		// 151 s is past the gap, so only bDelAD keeps the ad away here.
		dtEarlier = GameTime.Now.AddSeconds(-151);
		CustomADDateUser.Instance.Set("inter_banner", dtEarlier);
		AppData.bDelAD = true;
		ClearStage();
		Press("btnMain");
		// An unchanged date means no interstitial was shown.
		Assert.Equal(dtEarlier, CustomADDateUser.Instance.Get("inter_banner"));
	}

	// A short stage (one weak wave) played to its clear popup.
	static void ClearStage()
	{
		var waves = new Prefabs.StageWaves();
		waves.Wave(0, 0.5f, "GoblinWrrCtrl", 1, 1f, 1f, 1);
		MainSceneCtrl main = StagePlay.Stage(5, TStageData.STATE.Uncomplete, waves);
		Assert.True(StagePlay.KillUntil(main, () => ClearMsgPopup.instance.gameObject.activeSelf, 10f));
	}

	static void Press(string _button)
	{
		ClearMsgPopup.instance.ResultBoard.transform.Find(_button).GetComponent<Button>().onClick.Invoke();
	}
}
