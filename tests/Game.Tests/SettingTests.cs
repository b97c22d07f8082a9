using CodeStage.AntiCheat.ObscuredTypes;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

public class SettingTests : GameTest
{
	// The lobby with the settings open.
	public static SettingPoup Open()
	{
		RobyBoot.QuietLobby();
		RobyBoot.Click(GameObject.Find("Menu").transform, "btnSetting");
		return SettingPoup.instance;
	}

	[Fact]
	public void SettingsTurnTheSoundAndPushOffAndFixThePadAndAreKeptOnLeaving()
	{
		SettingPoup setting = Open();

		RobyBoot.Click(setting, "account/btnPushOff");
		// The account button is clicked before tab1 is chosen, and the option buttons after it.
		RobyBoot.Click(setting, "tab1");
		RobyBoot.Click(setting, "option/btnSFX");
		RobyBoot.Click(setting, "option/btnBGM");
		RobyBoot.Click(setting, "option/btnFixedPad");
		Assert.Equal("OFF", setting.btnSFX.GetComponentInChildren<UnityEngine.UI.Text>().text);
		RobyBoot.Click(setting, "btnClose");
		// Leaving the app: the four prefs below must still hold the OFF states after the pause.
		Engine.Pause(true);

		Assert.All(SoundManager.Instance.gameObject.GetComponents<AudioSource>(), s => Assert.Equal(0f, s.volume));
		// The default is true, so a key that was never written fails here; each setting must have
		// been saved as false.
		Assert.False(ObscuredPrefs.GetBool("SFX", true));
		Assert.False(ObscuredPrefs.GetBool("BGM", true));
		Assert.False(ObscuredPrefs.GetBool("Push", true));
		Assert.False(ObscuredPrefs.GetBool("MoveVPad", true));
	}

	[Fact]
	public void DataResetStartsTheLocalPlayerOver()
	{
		SettingPoup setting = Open();
		AppData.nCoin = 500;
		ItemStates.liInven.Add(new UserInventory.Inventory.InventoryCell() { nID = ItemData.nWeaponID + 1, nCount = 1 });
		ArchiveDatas.dicArchiveParams["bosskill"] = 7;
		AppData.Save();

		RobyBoot.Click(setting, "account/btnReset");

		Assert.Equal(0, (int)AppData.nCoin);
		// The default is -1, so the reset must write the coin as 0 rather than only dropping the
		// key.
		Assert.Equal(0, ObscuredPrefs.GetInt("Coin", -1));
		// Reloaded from its file so the check sees the saved inventory, not only the list in
		// memory.
		AppData.UserInventoryCtrl.LoadInventory_Bin();
		Assert.Empty(ItemStates.liInven);
		Assert.All(ArchiveDatas.strArchiveParams, p => Assert.Equal(0, ArchiveDatas.dicArchiveParams[p]));
		// Unlike deleting the account, a reset keeps the app running.
		Assert.False(Engine.QuitRequested);
	}

	[Fact]
	public void DeletingTheAccountAsksThenClearsTheDataAndQuits()
	{
		SettingPoup setting = Open();
		AppData.nCoin = 500;
		AppData.Save();

		RobyBoot.Click(setting, "account/btnDelete");
		Assert.False(Engine.QuitRequested);
		RobyBoot.Click(MessagePopup.instance, "btnOk");
		// The default is 0 here, so a deleted key passes as well as one written as 0.
		Assert.Equal(0, ObscuredPrefs.GetInt("Coin", 0));
		// The quit comes only after the second popup's OK.
		RobyBoot.Click(SecMessagePopup.instance, "btnOk");

		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void ACouponIsRefusedInTheSettingsOnceACodeOfItsSignWasUsed()
	{
		SettingPoup setting = Open();
		CouponDB.ReSet();
		CouponPopup coupon = setting.coupon;

		RobyBoot.Click(setting, "account/btnCoupon");
		coupon.iptCoupon.text = "1234-2844-ABCD-EFGH";
		RobyBoot.Click(coupon, "btnOk");
		RobyBoot.Click(coupon.present, "btnOk");
		Assert.False(coupon.present.gameObject.activeSelf);

		// This code shares its second group with the first one; it is refused although its other
		// groups differ.
		coupon.iptCoupon.text = "5678-2844-WXYZ-QRST";
		RobyBoot.Click(coupon, "btnOk");
		Assert.Equal("사용한 쿠폰번호입니다.", coupon.txtAsk.text);
		Assert.False(coupon.present.gameObject.activeSelf);
	}

	[Fact]
	public void CreditsHideTheBannerAndCloseASecondAfterTheirScrollEndsOrIsSkipped()
	{
		AdsTestHook.MakeAvailable(true);
		SettingPoup setting = Open();
		Assert.True(AdMobManager.Instance.IsShowBanner());

		RobyBoot.Click(setting, "account/btnCredit");
		Assert.False(AdMobManager.Instance.IsShowBanner());
		// The scroll's end plus the one-second wait falls between 90.5 s and 91.5 s, so the popup
		// is still open here and shut after the next second.
		Engine.Run(90.5f);
		Assert.True(CreditPopup.instance.gameObject.activeSelf);
		Engine.Run(1f);
		Assert.False(CreditPopup.instance.gameObject.activeSelf);
		Assert.True(AdMobManager.Instance.IsShowBanner());

		RobyBoot.Click(setting, "account/btnCredit");
		RobyBoot.Click(CreditPopup.instance, "btnSkip");
		// Skip puts the credits straight at their end position; the popup then closes within 1.2
		// s.
		Assert.Equal(CreditPopup.instance.act.End, CreditPopup.instance.Credit.GetComponent<RectTransform>().anchoredPosition3D);
		Engine.Run(1.2f);
		Assert.False(CreditPopup.instance.gameObject.activeSelf);
	}

	[Fact]
	public void TheAppQuitsOnlyWhenAPopupConfirmsIt()
	{
		SettingPoup setting = Open();

		RobyBoot.Click(setting, "account/btnQuit");
		RobyBoot.Click(MessagePopup.instance, "btnCancel");
		Assert.False(Engine.QuitRequested);
		// The update popup's OK does not quit; only its Cancel does, further down.
		CheckUpdatePopup.instance.Show();
		RobyBoot.Click(CheckUpdatePopup.instance, "btnOK");
		Assert.False(Engine.QuitRequested);

		RobyBoot.Click(setting, "account/btnQuit");
		RobyBoot.Click(MessagePopup.instance, "btnOk");
		Assert.True(Engine.QuitRequested);
		// Reset between cases so a QuitRequested left over from the previous case can't make the
		// next assert pass.
		Engine.Reset();
		RobyBoot.QuietLobby();
		InternetCautionPopup.instance.Show();
		RobyBoot.Click(InternetCautionPopup.instance, "btnOK");
		Assert.True(Engine.QuitRequested);
		Engine.Reset();
		RobyBoot.QuietLobby();
		CheckUpdatePopup.instance.Show();
		RobyBoot.Click(CheckUpdatePopup.instance, "btnCancel");
		Assert.True(Engine.QuitRequested);
	}
}
