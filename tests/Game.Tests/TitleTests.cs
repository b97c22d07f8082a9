using System;
using CodeStage.AntiCheat.ObscuredTypes;
using Play;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TitleTests : GameTest
{
	static void BootToTitle()
	{
		Scenes.RegisterAll();
		Engine.LoadScene(Scenes.LogoScene);
		Assert.True(Engine.RunUntil(() => Engine.CurrentScene == "title", 10f));
	}

	[Fact]
	public void LogoBootReachesTitleWithPurchaseRewardsAndDataInitialised()
	{
		ObscuredPrefs.SetInt("flag_play_stage1", 3);
		ObscuredPrefs.SetString("date_inter_banner", "2020-05-06 07:08:09");
		AppData.nCoin = 999;
		AppData.bTutorial = false;

		BootToTitle();

		Assert.Equal(23, InAppManager.Instance.liBuyFuncs.Count);
		Assert.True(InAppManager.Instance.liBuyFuncs.ContainsKey("com.quavovel.littlemage.ruby20"));
		Assert.True(InAppManager.Instance.liBuyFuncs.ContainsKey("com.quavovel.littlemage.petwowpack"));
		Assert.Equal(0, (int)AppData.nCoin);
		Assert.True(AppData.bTutorial);
		Assert.Equal(40, (int)AppData.nInventoryCapacity);
		Assert.Equal(AppData.LOGIN_STATE.LOGIN_NONE, AppData.eLoginState);
		Assert.Equal(new DateTime(2020, 5, 6, 7, 8, 9), CustomADDateUser.Instance.Get("inter_banner"));
		CustomFlagUser.Instance.Counting("play_stage1");
		CustomFlagUser.Instance.Save();
		Assert.Equal(4, ObscuredPrefs.GetInt("flag_play_stage1", 0));
	}

	[Fact]
	public void GuestLoginTakesNewPlayerToLoadingWithRobyNext()
	{
		BootToTitle();
		Engine.Step();
		LoginPopup login = LoginPopup.instance;
		login.Show();

		login.transform.Find("btnGuest").GetComponent<Button>().onClick.Invoke();
		Assert.True(login.Caution.activeSelf);
		login.Caution.transform.Find("btnOk").GetComponent<Button>().onClick.Invoke();

		Assert.True(Engine.RunUntil(() => Engine.CurrentScene == "loading", 5f));
		Assert.Equal("roby", AppData.strNextScene);
		Assert.False(AppData.bTutorial);
		Assert.Equal(AppData.LOGIN_STATE.LOGIN_GUEST, AppData.eLoginState);
		Assert.Equal((int)AppData.LOGIN_STATE.LOGIN_GUEST, ObscuredPrefs.GetInt("LoginState", -1));
		Assert.Equal(1, AppData.GetSkillState("FireBolt"));
	}
}
