using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The rules the lobby's start-up jobs rest on: attendance once a day, the offline-gold cap, the notices' 24 hours.
public class LobbyRuleTests : GameTest
{
	static string Stamp(DateTime _time)
	{
		return _time.ToString("yyyy-MM-dd HH:mm:ss");
	}

	// The present of the post that pressing a check button sends, or null.
	static string Rewarded(GameObject _button)
	{
		AppData.liPosts.Clear();
		_button.GetComponent<Button>().onClick.Invoke();
		return AppData.liPosts.Count == 0 ? null : AppData.liPosts.Values.Single().present;
	}

	[Fact]
	public void AttendanceRewardsOncePerCalendarDayAndStartsOverAfterTwentyEightDays()
	{
		RobySceneCtrl roby = RobyBoot.QuietLobby();
		DateTime now = GameTime.Now;
		Func<int, string> reward = (_day) => string.Format("{0}+{1}/", DailyInfo.liDailyIDCount[_day][0], DailyInfo.liDailyIDCount[_day][1]);

		Assert.Equal(reward(0), Rewarded(roby.DailyBtn));
		Assert.Null(Rewarded(roby.DailyBtn));

		AppData.strPrevCheckedDate = Stamp(now.AddDays(-1));
		Assert.Equal(reward(1), Rewarded(roby.DailyBtn));

		// last checked a month ago, on the same day of the month
		AppData.strPrevCheckedDate = Stamp(now.AddMonths(-1));
		Assert.Equal(reward(2), Rewarded(roby.DailyBtn));

		// all 28 days checked: the next day starts again at the first
		for (int i = 0; i < 28; i++)
			AppData.liDayChecks[i] = 1;
		AppData.strPrevCheckedDate = Stamp(now.AddDays(-1));
		Assert.Equal(reward(0), Rewarded(roby.DailyBtn));
		Assert.Equal(1, AppData.liDayChecks.Count(d => d != 0));
		Assert.Equal(1, (int)AppData.nCheck_Days);

		// the special week: started yesterday and checked then, today is its second day, once
		AppData.strSpecialDailyStartDate = Stamp(now.AddDays(-1));
		AppData.strSpecialDailyDate = Stamp(now.AddDays(-1));
		for (int i = 0; i < 7; i++)
			AppData.liSpecialDayChecks[i] = i == 0 ? 1 : 0;
		Assert.Equal("9002+3/", Rewarded(roby.SDailyBtn));
		Assert.Null(Rewarded(roby.SDailyBtn));

		// eight days after its start the special week is over
		AppData.strSpecialDailyStartDate = Stamp(now.AddDays(-8));
		AppData.strSpecialDailyDate = Stamp(now.AddDays(-1));
		for (int i = 0; i < 7; i++)
			AppData.liSpecialDayChecks[i] = 1;
		Assert.Null(Rewarded(roby.SDailyBtn));

		// a week that starts forty days ahead (the clock set back) has no day to give yet
		AppData.strSpecialDailyStartDate = Stamp(now.AddDays(40));
		for (int i = 0; i < 7; i++)
			AppData.liSpecialDayChecks[i] = 0;
		Assert.Null(Rewarded(roby.SDailyBtn));
		Assert.True(SpecialDateCheckPopup.instance.gameObject.activeSelf);
	}

	[Fact]
	public void OfflineGoldIsCappedAtTheLimitThatRubyRaisesStepByStepUpToAHundredThousand()
	{
		RobySceneCtrl roby = RobyBoot.QuietLobby();

		// the first visit only notes the time
		Assert.True(Engine.RunUntil(() => AppData.LastPlay_Time != DateTime.MinValue, 1f));
		Assert.True((GameTime.Now - AppData.LastPlay_Time).TotalSeconds < 2);
		Assert.False(OffCoinPopup.instance.gameObject.activeSelf);

		// three days away: 43200 earned, 20000 paid
		AppData.LastPlay_Time = GameTime.Now.AddDays(-3).AddSeconds(-30);
		roby.CheckOfflineGold();
		OffCoinPopup off = OffCoinPopup.instance;
		Assert.Equal("43200", off.txtCoin.text);
		Assert.Equal("/ 20000", off.txtMax.text);
		Assert.Equal(20000, off.nGetCoin);

		// not enough ruby: refused
		AppData.nRuby = 14;
		RobyBoot.Click(off, "btnUpgrade");
		Assert.Equal("20000 > 25000", OffCoinUpgradePopup.instance.txtBody.text);
		Assert.Equal("15", OffCoinUpgradePopup.instance.txtCost.text);
		RobyBoot.Click(OffCoinUpgradePopup.instance, "btnOk");
		Assert.True(MessagePopup.instance.gameObject.activeSelf);
		Assert.Equal(20000, (int)AppData.nMaxOffGoldCount);
		Assert.Equal(14, (int)AppData.nRuby);

		// 15 ruby a step: 25000, then 30000 of the 43200
		AppData.nRuby = 30;
		RobyBoot.Click(off, "btnUpgrade");
		RobyBoot.Click(OffCoinUpgradePopup.instance, "btnOk");
		RobyBoot.Click(off, "btnUpgrade");
		RobyBoot.Click(OffCoinUpgradePopup.instance, "btnOk");
		Assert.Equal(0, (int)AppData.nRuby);
		Assert.Equal(30000, (int)AppData.nMaxOffGoldCount);
		Assert.Equal("/ 30000", off.txtMax.text);
		int nCoin = AppData.nCoin;
		RobyBoot.Click(off, "btnOk");
		Assert.Equal(nCoin + 30000, (int)AppData.nCoin);

		// at the top the limit stays
		AppData.nMaxOffGoldCount = 100000;
		AppData.nRuby = 100;
		AppData.LastPlay_Time = GameTime.Now.AddDays(-100);
		roby.CheckOfflineGold();
		Assert.Equal(100000, off.nGetCoin);
		RobyBoot.Click(off, "btnUpgrade");
		Assert.Equal(string.Empty, OffCoinUpgradePopup.instance.txtCost.text);
		RobyBoot.Click(OffCoinUpgradePopup.instance, "btnOk");
		Assert.Equal(100000, (int)AppData.nMaxOffGoldCount);
		Assert.Equal(100, (int)AppData.nRuby);

		// 15000 already counted of 20000, 1000 minutes away: only the 5000 left to the limit is paid
		RobyBoot.Click(off, "btnOk");
		AppData.nMaxOffGoldCount = 20000;
		AppData.nCurrOffGoldCount = 15000;
		AppData.LastPlay_Time = GameTime.Now.AddMinutes(-1000).AddSeconds(-30);
		roby.CheckOfflineGold();
		Assert.Equal(5000, off.nGetCoin);
		Assert.Equal("10000", off.txtCoin.text);
	}

	[Fact]
	public void NoticesPutOffComeBackAfterTwentyFourHoursAndOnlyInKorean()
	{
		RobySceneCtrl roby = RobyBoot.QuietLobby();
		DateTime now = GameTime.Now;

		foreach (DateTime put in new[] { DateTime.MinValue, now.AddHours(-23.9), now.AddHours(-24) })
		{
			bool bShown = put == DateTime.MinValue || (now - put).TotalHours >= 24;

			OpenEventPopup.instance.Hide();
			OpenEventPopup.instance.nState = 0;
			AppData.DontView_Day = put;
			roby.AutoOpenEventShow();
			Assert.Equal(bShown, OpenEventPopup.instance.gameObject.activeSelf);
			Assert.Equal(bShown ? 1 : 2, OpenEventPopup.instance.nState);
			Assert.Equal(bShown ? DateTime.MinValue : put, AppData.DontView_Day);

			BugReportPopup.instance.Hide();
			BugReportPopup.instance.nState = 0;
			AppData.DontBugReportView_Day = put;
			roby.AutoBugReportEventShow();
			Assert.Equal(bShown, BugReportPopup.instance.gameObject.activeSelf);
			Assert.Equal(bShown ? 1 : 2, BugReportPopup.instance.nState);
		}

		// another language: no notice at the start, no event button
		Engine.Reset();
		Engine.SetSystemLanguage(SystemLanguage.English);
		RobyBoot.Logo();
		roby = RobyBoot.Lobby();
		Assert.True(Engine.RunUntil(() => SpecialDateCheckPopup.instance.gameObject.activeSelf, 1f));
		Assert.False(OpenEventPopup.instance.gameObject.activeSelf);
		Assert.False(BugReportPopup.instance.gameObject.activeSelf);
		Assert.False(roby.EventBtn.activeInHierarchy);
	}
}
