/*
 * Boots the game from the logo scene to the title against a served backend whose responses a test
 * can set through server. BootToTitle registers the scenes and waits for the title; BootToLogin
 * then waits for the login popup; BootToTutorial takes the guest path into the tutorial scene and
 * is shared with the tutorial tests. The tests cover the data set up at boot, the guest login, a
 * refused social sign-in and the server's maintenance check.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using Play;
using UnityEngine;
using Xunit;

public class TitleTests : ServedGameTest
{
	static void BootToTitle()
	{
		// The scenes are registered first so that the logo scene can load the title by name.
		Scenes.RegisterAll();
		Engine.LoadScene(Scenes.LogoScene);
		Assert.True(Engine.RunUntil(() => Engine.CurrentScene == "title", 10f));
	}

	// A new player: the logo, then the title, which shows the login popup.
	static LoginPopup BootToLogin()
	{
		BootToTitle();
		Assert.True(Engine.RunUntil(() => LoginPopup.instance.gameObject.activeSelf, 5f));
		return LoginPopup.instance;
	}

	// A new player as far as the tutorial: the login popup's guest, and its caution's OK.
	public static TutorialSceneCtrl BootToTutorial()
	{
		LoginPopup login = BootToLogin();
		RobyBoot.Click(login, "btnGuest");
		RobyBoot.Click(login.Caution.transform, "btnOk");
		Assert.True(Engine.RunUntil(() => Engine.CurrentScene == "tutorial", 5f));
		Engine.Step();
		return GameObject.Find("TutorialScene").GetComponent<TutorialSceneCtrl>();
	}

	[Fact]
	public void LogoBootReachesTitleWithPurchaseRewardsAndDataInitialised()
	{
		// Values are stored before the boot so the test can see which ones the boot reads back and
		// which it resets.
		ObscuredPrefs.SetInt("flag_play_stage1", 3);
		ObscuredPrefs.SetString("date_inter_banner", "2020-05-06 07:08:09");
		AppData.nCoin = 999;

		BootToTitle();

		Assert.Equal(23, InAppManager.Instance.liBuyFuncs.Count);
		Assert.True(InAppManager.Instance.liBuyFuncs.ContainsKey("com.quavovel.littlemage.ruby20"));
		Assert.True(InAppManager.Instance.liBuyFuncs.ContainsKey("com.quavovel.littlemage.petwowpack"));
		// The 999 coins set before the boot are gone: the data setup zeroes them.
		Assert.Equal(0, (int)AppData.nCoin);
		Assert.Equal(40, (int)AppData.nInventoryCapacity);
		Assert.Equal(AppData.LOGIN_STATE.LOGIN_NONE, AppData.eLoginState);
		Assert.Equal(new DateTime(2020, 5, 6, 7, 8, 9), CustomADDateUser.Instance.Get("inter_banner"));
		CustomFlagUser.Instance.Counting("play_stage1");
		CustomFlagUser.Instance.Save();
		// The flag count stored as 3 was loaded at boot, so one Counting and a Save write 4.
		Assert.Equal(4, ObscuredPrefs.GetInt("flag_play_stage1", 0));
	}

	[Fact]
	public void NewPlayerChoosesGuestOnTheTitlesLoginPopupAndGoesToTheTutorial()
	{
		LoginPopup login = BootToLogin();

		RobyBoot.Click(login, "btnGuest");
		Assert.True(login.Caution.activeSelf);
		RobyBoot.Click(login.Caution.transform, "btnOk");

		Assert.True(Engine.RunUntil(() => Engine.CurrentScene == "tutorial", 5f));
		Assert.True(AppData.bTutorial);
		Assert.Equal(AppData.LOGIN_STATE.LOGIN_GUEST, AppData.eLoginState);
		Assert.Equal((int)AppData.LOGIN_STATE.LOGIN_GUEST, ObscuredPrefs.GetInt("LoginState", -1));
	}

	[Fact]
	public void GoogleSignInRefusedByTheDeviceGoesOnWithoutAnAccountToTheTutorial()
	{
		LoginPopup login = BootToLogin();

		login.btnSocial.onClick.Invoke();

		// The getters' defaults differ from the values expected, so passing shows the keys were
		// actually written.
		Assert.Equal(AppData.LOGIN_STATE.LOGIN_GUEST, AppData.eLoginState);
		Assert.Equal("", ObscuredPrefs.GetString("SocialID", "none"));
		Assert.Equal((int)AppData.LOGIN_STATE.LOGIN_GUEST, ObscuredPrefs.GetInt("LoginState", -2));
		Assert.True(Engine.RunUntil(() => Engine.CurrentScene == "tutorial", 5f));
	}

	[Fact]
	public void TitleGoesNoFurtherWhileTheServerIsUnderMaintenance()
	{
		// The servercheck response is set before the boot, so the title reads it on its first
		// check.
		server.Put("servercheck", "", new { state = "y" });
		BootToTitle();
		// Five seconds give the title time to move on if it would; it must still be the title with
		// no login popup.
		Engine.Run(5f);

		Assert.Equal("title", Engine.CurrentScene);
		Assert.False(LoginPopup.instance.gameObject.activeSelf);
	}
}
