/*
 * Plays the weekday dungeons end to end. The tests cover entry from the lobby popup, the
 * one-minute gold and loon rounds and their payouts, failure by death, the weekday lock, and the
 * ad and ruby entries once free entries run out. Helpers choose today's open dungeon, press
 * buttons by child path, and load the dungeon scene directly with a given mode.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DayDungeonTests : GameTest
{
	// The dungeon the weekday opens (Sunday both): gold on Monday, Wednesday, Friday; loon on Tuesday, Thursday, Saturday.
	static bool IsOpenToday(int _mode)
	{
		// Uses the real calendar day, so the results of these tests depend on the weekday they
		// run.
		DayOfWeek d = DateTime.Today.DayOfWeek;
		if (d == DayOfWeek.Sunday)
			return true;
		bool gold = d == DayOfWeek.Monday || d == DayOfWeek.Wednesday || d == DayOfWeek.Friday;
		// Mode 0 is gold and mode 1 is loon. Loon is open exactly when gold is not, except on
		// Sunday.
		return _mode == 0 ? gold : !gold;
	}

	static int OpenMode()
	{
		// Gold on Sunday and Monday, Wednesday and Friday; loon on the other days.
		return IsOpenToday(0) ? 0 : 1;
	}

	static void Press(GameObject _parent, string _path)
	{
		// Throws if no child lies at that path.
		_parent.transform.Find(_path).GetComponent<Button>().onClick.Invoke();
	}

	static DayDungeonSceneCtrl Dungeon(AppData.MAIN_MODE _mode)
	{
		StagePlay.Boot();
		// The mode is set before loading so the scene picks up which dungeon to build.
		AppData.eMainMode = _mode;
		Engine.LoadScene("daydungeon");
		// One step brings the loaded scene's objects into existence for GameObject.Find.
		Engine.Step();
		return GameObject.Find("DayDungeonScene").GetComponent<DayDungeonSceneCtrl>();
	}

	[Fact]
	public void TheDungeonOpenTodayIsEnteredFromTheLobbyForOneEntry()
	{
		StagePlay.Lobby();
		int mode = OpenMode();
		// Two entries, so the assertion below shows that entering uses exactly one.
		AppData.nRemainDD[mode] = 2;
		GameObject.Find("btnBattle").GetComponent<Button>().onClick.Invoke();
		GameObject.Find("btnDayDungeon").GetComponent<Button>().onClick.Invoke();
		Assert.True(DayDungeonPopup.instance.gameObject.activeSelf);

		Press(DayDungeonPopup.instance.day_contents[mode], "go");
		Assert.True(Engine.RunUntil(() => Engine.CurrentScene == "daydungeon", 10f));
		Assert.Equal(1, (int)AppData.nRemainDD[mode]);
		Assert.Equal(mode == 0 ? AppData.MAIN_MODE.Main_DayDungeon_gold : AppData.MAIN_MODE.Main_DayDungeon_loon, AppData.eMainMode);
	}

	[Fact]
	public void GoldGoblinsPayAHundredCoinsEachWhenTheMinuteIsUp()
	{
		DayDungeonSceneCtrl dd = Dungeon(AppData.MAIN_MODE.Main_DayDungeon_gold);
		AppData.nCoin = 1000;
		Engine.Run(3f);
		Assert.Equal(12, dd.Monsters.Count);
		for (int i = 0; i < 3; i++)
			dd.Monsters.Get(i).GetComponent<GoldGoblinCtrl>().info.fHP = 0f;
		Engine.Run(1f);
		Assert.Equal(3, dd.nGoldKillCount);

		Assert.True(Engine.RunUntil(() => DayDClearMsgPopup.instance.gameObject.activeSelf, 62f, 0.1f));
		// Three kills at 100 each add 300 to the starting 1000.
		Assert.Equal(1000 + 300, (int)AppData.nCoin);
		Assert.Equal(300, DayDClearMsgPopup.instance.nResultCounts[0]);
		Engine.Run(3f);
		Press(DayDClearMsgPopup.instance.ResultBoard, "btnMain");
		Assert.True(Engine.RunUntil(() => Engine.CurrentScene == "roby", 5f));
	}

	[Fact]
	public void TheLoonGolemsDamagePaysLoonsWhenTheMinuteIsUp()
	{
		DayDungeonSceneCtrl dd = Dungeon(AppData.MAIN_MODE.Main_DayDungeon_loon);
		AppData.nRoon = 10;
		AppData.fDamageToLoonGolem = 0f;
		Engine.Run(4f);
		// Raised so the player survives the golem for the whole minute.
		dd.Player.GetComponent<PlayerCtrl>().info.fHP = 1000000f;
		LoonGolemCtrl golem = dd.Monsters.Get(0).GetComponent<LoonGolemCtrl>();
		// Taking exactly 500 off max HP should show up as 500 in both damage counters.
		golem.info.fHP = (float)golem.info.fMaxHP - 500f;
		Engine.Run(0.1f);
		Assert.Equal(500f, golem.fYourDmg);
		Assert.Equal(500f, (float)AppData.fDamageToLoonGolem);

		Assert.True(Engine.RunUntil(() => DayDClearMsgPopup.instance.gameObject.activeSelf, 62f, 0.1f));
		// The loon payout varies between runs, so only its range and its addition to the balance
		// are checked.
		Assert.InRange((int)AppData.nLoonInStage, 3, 5);
		Assert.Equal(10 + (int)AppData.nLoonInStage, (int)AppData.nRoon);
	}

	// The loon golem's shots bring down a player who stands still: the failure, and back to the lobby with no loons.
	[Fact]
	public void DyingInTheDungeonShowsTheFailureAndGoesBackToTheLobby()
	{
		Dungeon(AppData.MAIN_MODE.Main_DayDungeon_loon);
		AppData.nRoon = 10;
		// The 58 s limit ends before the minute is up, so the popup seen here comes from the
		// player's death, not the timer.
		Assert.True(Engine.RunUntil(() => DayDFailMsgPopup.instance.gameObject.activeSelf && Time.timeScale == 0f, 58f, 0.1f));
		Assert.False(DayDClearMsgPopup.instance.gameObject.activeSelf);

		Press(DayDFailMsgPopup.instance.FailBoard, "btnMain");
		Assert.True(Engine.RunUntil(() => Engine.CurrentScene == "roby", 5f));
		// A failure pays no loons.
		Assert.Equal(10, (int)AppData.nRoon);
	}

	[Fact]
	public void TheWeekdayLocksTheOtherDungeonAndEntriesRunOutIntoAdOrRubyEntries()
	{
		StagePlay.Lobby();
		DayDungeonPopup popup = DayDungeonPopup.instance;
		AppData.nRemainDD[0] = 0;
		AppData.nRemainDD[1] = 0;
		AppData.nRemainDD_AR[0] = 0;
		// Gold has no entries of any kind left; loon has one ad or ruby entry.
		AppData.nRemainDD_AR[1] = 1;
		AppData.nRuby = 3;
		GameObject.Find("btnBattle").GetComponent<Button>().onClick.Invoke();
		GameObject.Find("btnDayDungeon").GetComponent<Button>().onClick.Invoke();
		for (int i = 0; i < 2; i++)
			Assert.Equal(!IsOpenToday(i), popup.day_contents[i].transform.Find("lock").gameObject.activeSelf);

		Press(popup.day_contents[0], "go");
		Assert.True(MessagePopup.instance.gameObject.activeSelf);
		// With no ad or ruby entries left, gold shows a message instead of the purchase popup.
		Assert.False(popup.adrubypopup.activeSelf);

		Press(popup.day_contents[1], "go");
		Assert.True(popup.adrubypopup.activeSelf);
		Press(popup.adrubypopup, "btnRuby");
		// The ruby entry costs 2 rubies (3 to 1) and uses the ad or ruby entry, not a free one.
		Assert.Equal(1, (int)AppData.nRuby);
		Assert.Equal(0, (int)AppData.nRemainDD_AR[1]);
		Assert.Equal(0, (int)AppData.nRemainDD[1]);
		Assert.True(Engine.RunUntil(() => Engine.CurrentScene == "daydungeon", 10f));
		Assert.Equal(AppData.MAIN_MODE.Main_DayDungeon_loon, AppData.eMainMode);
	}

	[Fact]
	public void AnAdEntryWaitsHalfAnHourAfterTheLastOne()
	{
		AdsTestHook.MakeAvailable(true);
		StagePlay.Lobby();
		DayDungeonPopup popup = DayDungeonPopup.instance;
		AppData.nRemainDD[0] = 0;
		AppData.nRemainDD_AR[0] = 2;
		// 20 minutes since the last ad entry is too soon, so pressing btnAD keeps the lobby and
		// the count.
		CustomADDateUser.Instance.Set("reward_daydg", GameTime.Now.AddMinutes(-20));
		GameObject.Find("btnBattle").GetComponent<Button>().onClick.Invoke();
		GameObject.Find("btnDayDungeon").GetComponent<Button>().onClick.Invoke();
		Press(popup.day_contents[0], "go");
		Assert.True(popup.adrubypopup.activeSelf);
		Press(popup.adrubypopup, "btnAD");
		Engine.Run(3f);
		Assert.Equal("roby", Engine.CurrentScene);
		Assert.Equal(2, (int)AppData.nRemainDD_AR[0]);

		// At 31 minutes the wait is over, so the popup shows the enter text again.
		CustomADDateUser.Instance.Set("reward_daydg", GameTime.Now.AddMinutes(-31));
		Engine.Step();
		Assert.Equal(LocalizedDiscription.GetDiscript("disc_ADDGEnter"), popup.txtRemainAD.text);
		Press(popup.adrubypopup, "btnAD");
		Assert.True(Engine.RunUntil(() => Engine.CurrentScene == "daydungeon", 10f));
		Assert.Equal(1, (int)AppData.nRemainDD_AR[0]);
		// Entering through an ad resets its timestamp to now.
		Assert.True(CustomADDateUser.Instance.GetSpan("reward_daydg").TotalMinutes < 1);
	}
}
