using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class PackageRuleTests : GameTest
{
	[Fact]
	public void DoubleGoldHoldsUntilItsDateAndIsClearedAfter()
	{
		AppData.Lobby_Double_Gold_Date = DateTime.MinValue;
		Assert.False(AppData.IsDoubleGold());

		DateTime dtEnd = GameTime.Now.AddHours(1);
		AppData.Lobby_Double_Gold_Date = dtEnd;
		Assert.True(AppData.IsDoubleGold());
		Assert.Equal(dtEnd, AppData.Lobby_Double_Gold_Date);

		AppData.Lobby_Double_Gold_Date = GameTime.Now.AddMinutes(-1);
		Assert.False(AppData.IsDoubleGold());
		Assert.Equal(DateTime.MinValue, AppData.Lobby_Double_Gold_Date);
	}

	[Fact]
	public void DailyPackageSendsOnePostOnANewDayAndNoneAgainThatDay()
	{
		LocalBoot.Logo();
		Engine.Build(() =>
		{
			MessagePopup msg = new GameObject("MessagePopup").AddComponent<MessagePopup>();
			Engine.FillBlanks(msg.gameObject);
		});
		AppData.liPosts.Clear();
		AppData.nDailyPackOffset = 0;
		AppData.strDailyPackState = "1000000000";
		AppData.strDailyPackPrevGetDate = GameTime.Now.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss");

		AppData.CheckDailyPackage();
		Assert.Single(AppData.liPosts);
		Assert.Equal(string.Format("{0}+10000/{1}+7/", ItemData.nCoinID, ItemData.nRubyID), AppData.liPosts.Values[0].present);
		Assert.Equal(1, (int)AppData.nDailyPackOffset);
		Assert.Equal("1100000000", (string)AppData.strDailyPackState);
		Assert.Equal(1, ObscuredPrefs.GetInt("DailyPackOffset", -1));

		AppData.CheckDailyPackage();
		Assert.Single(AppData.liPosts);
		Assert.Equal(1, (int)AppData.nDailyPackOffset);
	}
}
