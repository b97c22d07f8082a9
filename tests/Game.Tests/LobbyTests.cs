/*
 * RobyBoot walks a returning player's boot into the lobby and gives helpers (QuietLobby, Click)
 * that other test classes reuse. Logo has to run before Lobby: it writes the save flag, registers
 * scenes and stops at the loading scene. Between the two calls AppData can be set before the lobby
 * starts, and NoNoticesOrAttendance uses that gap. LobbyTests then checks the loading scene, the
 * HUD, the order of the start-up popups, auto-save to a GameServer, idle hunting and boxes,
 * attendance and the notices. Popups are reached through their static instance fields.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using Play;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The way a player who has done the tutorial (its save says so) comes back to the lobby: the logo scene (the managers,
// AppData.InitData), the title (the saved data loaded) on to the loading scene, then the "roby" scene and its first frame
// (RobySceneCtrl.Start: AfterLoad, the pools, the player, the start-up popups).
public static class RobyBoot
{
	public static void Logo()
	{
		// Written before the logo scene starts so the boot reads it; with this value the boot ends
		// in the lobby that Lobby waits for.
		ObscuredPrefs.SetBool("Tutorial", false);
		Scenes.RegisterAll();
		Engine.LoadScene(Scenes.LogoScene);
		// Stops at the loading scene, before the lobby starts.
		Assert.True(Engine.RunUntil(() => Engine.CurrentScene == "loading", 10f));
	}

	public static RobySceneCtrl Lobby()
	{
		Assert.True(Engine.RunUntil(() => Engine.CurrentScene == "roby", 10f));
		// One Step runs RobySceneCtrl.Start.
		Engine.Step();
		return GameObject.Find("RobyScene").GetComponent<RobySceneCtrl>();
	}

	// The notices put off and the attendance seen today: the lobby opens no start-up popup but the offline gold.
	public static void NoNoticesOrAttendance()
	{
		// Stamping now makes each put-off or once-a-day check see today.
		AppData.DontView_Day = GameTime.Now;
		AppData.DontBugReportView_Day = GameTime.Now;
		AppData.DailyView_Once = GameTime.Now;
	}

	public static RobySceneCtrl QuietLobby()
	{
		Logo();
		NoNoticesOrAttendance();
		return Lobby();
	}

	public static void Click(Component _popup, string _button)
	{
		// Finds the button by child name under the popup.
		_popup.transform.Find(_button).GetComponent<Button>().onClick.Invoke();
	}
}

public class LobbyTests : GameTest
{
	[Fact]
	public void LoadingSceneHidesTheBannerFillsItsGageAndOpensTheNextScene()
	{
		// Ads available, so the lobby shows the banner.
		GoogleMobileAds.Api.AdsTestHook.MakeAvailable(true);
		RobyBoot.Logo();
		RobyBoot.Lobby();
		Assert.True(AdMobManager.Instance.IsShowBanner());

		// The loading scene reads this name to know what to open next.
		AppData.strNextScene = "roby";
		UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("loading");
		Assert.True(Engine.RunUntil(() => Engine.CurrentScene == "loading", 1f));
		Image gage = GameObject.Find("LoadingScene").GetComponent<LoadingSceneCtrl>().gage;
		// One frame in the loading scene is enough to hide the banner.
		Engine.Step();
		Assert.False(AdMobManager.Instance.IsShowBanner());

		Assert.True(Engine.RunUntil(() => Engine.CurrentScene == "roby", 5f));
		// The gage is nearly full when the next scene opens.
		Assert.InRange(gage.fillAmount, 0.99f, 1f);
	}

	[Fact]
	public void LobbyBootShowsTheHudAndTheHuntingPlayerThenTheStartUpPopupsInTurn()
	{
		GoogleMobileAds.Api.AdsTestHook.MakeAvailable(true);
		RobyBoot.Logo();
		AppData.nCoin = 1234;
		AppData.nRuby = 56;
		RobySceneCtrl roby = RobyBoot.Lobby();
		Engine.Step();

		Assert.Equal("1234", roby.txtCoin.text);
		Assert.Equal("56", roby.txtRuby.text);
		Assert.NotNull(AppData.FindPlayer().GetComponent<AutoPlayerInRoby>());
		Assert.Equal(roby.nMaxBoxCount, GameObject.FindGameObjectsWithTag("RndBox").Length);
		Assert.Equal(roby.nMaxMobCount, GameObject.FindGameObjectsWithTag("RobyMob").Length);
		Assert.True(AdMobManager.Instance.IsShowBanner());

		Popup[] order = { OpenEventPopup.instance, BugReportPopup.instance, SpecialDateCheckPopup.instance, DateCheckPopup.instance };
		foreach (Popup popup in order)
		{
			Assert.True(popup.gameObject.activeSelf, popup.name);
			Assert.Single(order, p => p.gameObject.activeSelf);
			RobyBoot.Click(popup, "btnClose");
			// Two frames pass before the next popup is expected open.
			Engine.Step();
			Engine.Step();
		}
		Assert.DoesNotContain(order, p => p.gameObject.activeSelf);
	}

	[Fact]
	public void AutoSaverSendsTheCurrencyEveryThirtySecondsOnlyWhileLoggedIn()
	{
		using (GameServer server = new GameServer())
		{
			server.Start();
			RobyBoot.Logo();
			RobyBoot.NoNoticesOrAttendance();
			AppData.eLoginState = AppData.LOGIN_STATE.LOGIN_GUEST;
			// Sends the save to the local server; the row is seeded with Ruby −1 so the first save
			// of 0 can be seen.
			ServerlessManager.Instance.strUserInfomationCtrlURL = server.BaseUrl + "/userinfomation";
			server.Put("userinfomation", "", new { UserID = (string)AppData.strUserID, Ruby = -1 });
			Func<int> saved = () => (int)server.Rows("userinfomation")[0]["Ruby"];

			RobyBoot.Lobby();
			Assert.True(Engine.RunUntil(() => saved() == 0, 2f));
			AppData.nRuby = 42;
			// After 28 seconds the changed ruby is not sent yet; by about 31 it is, which is the
			// 30-second interval.
			Engine.Run(28f);
			Assert.Equal(0, saved());
			Assert.True(Engine.RunUntil(() => saved() == 42, 3f));

			// signed out: nothing more is sent
			AppData.eLoginState = AppData.LOGIN_STATE.LOGIN_NONE;
			AppData.nRuby = 7;
			// More than one interval passes while signed out.
			Engine.Run(35f);
			Assert.Equal(42, saved());
		}
	}

	[Fact]
	public void IdleHuntKillsGoblinsForGoldAndAnOpenedBoxPaysItsCoinAndRuby()
	{
		RobySceneCtrl roby = RobyBoot.QuietLobby();
		int nCoin = AppData.nCoin;

		// the player walks its path, the detector picks goblins, each kill drops a coin
		Engine.Run(20f);
		Assert.True(AppData.nCoin > nCoin);

		// near a box the box area opens; its button opens the box
		Assert.True(Engine.RunUntil(() => roby.LobbyBoxArea.activeSelf, 20f));
		RobyBoot.Click(roby.LobbyBoxArea.transform, "btnOpen");
		Assert.True(Engine.RunUntil(() => LobbyBoxPopup.instance.gameObject.activeSelf, 3f));
		int nBoxCoin = LobbyBoxPopup.instance.nCounts[0];
		int nBoxRuby = LobbyBoxPopup.instance.nCounts[1];
		// A box pays 5 to 10 coins.
		Assert.InRange(nBoxCoin, 5, 10);
		nCoin = AppData.nCoin;
		int nRuby = AppData.nRuby;

		RobyBoot.Click(LobbyBoxPopup.instance, "btnOk");
		Assert.True(Engine.RunUntil(() => !LobbyBoxPopup.instance.gameObject.activeSelf, 2f));
		// At least, since hunting keeps adding coin meanwhile.
		Assert.True(AppData.nCoin >= nCoin + nBoxCoin);
		Assert.Equal(nRuby + nBoxRuby, (int)AppData.nRuby);
		Assert.False(roby.LobbyBoxArea.activeSelf);
		Assert.Empty(GameObject.FindGameObjectsWithTag("RndBox"));
	}

	[Fact]
	public void ABoxLeftShutClosesItsAreaAndGoesAway()
	{
		RobySceneCtrl roby = RobyBoot.QuietLobby();
		// The area opens within 40 seconds and, with the box left shut, closes within 6, leaving
		// no box in use in the pool.
		Assert.True(Engine.RunUntil(() => roby.LobbyBoxArea.activeSelf, 40f));
		Assert.True(Engine.RunUntil(() => !roby.LobbyBoxArea.activeSelf, 6f));
		Assert.Equal(0, roby.boxs.GetUsingCount());
	}

	[Fact]
	public void DailyButtonGivesTheFirstDaysAttendanceRewardByPost()
	{
		RobySceneCtrl roby = RobyBoot.QuietLobby();
		AppData.liPosts.Clear();

		roby.DailyBtn.GetComponent<Button>().onClick.Invoke();

		Assert.True(DateCheckPopup.instance.gameObject.activeSelf);
		Assert.Equal(1, (int)AppData.liDayChecks[0]);
		Assert.Equal(0, (int)AppData.liDayChecks[1]);
		Assert.True(DateCheckPopup.instance.cells[0].transform.Find("check").gameObject.activeSelf);
		Assert.Single(AppData.liPosts);
		string[] reward = DailyInfo.liDailyIDCount[0];
		// The post's present is the first day's reward as "id+count/".
		Assert.Equal(string.Format("{0}+{1}/", reward[0], reward[1]), AppData.liPosts.Values[0].present);
	}

	[Fact]
	public void SpecialAttendanceOpensOnTheFirstVisitOfTheDayAndGivesTheFirstDaysRewardByPost()
	{
		RobyBoot.Logo();
		// Notices are put off but attendance isn't, so the special attendance popup opens.
		AppData.DontView_Day = GameTime.Now;
		AppData.DontBugReportView_Day = GameTime.Now;
		AppData.liPosts.Clear();
		RobyBoot.Lobby();

		Assert.True(Engine.RunUntil(() => SpecialDateCheckPopup.instance.gameObject.activeSelf, 1f));
		Assert.Equal(GameTime.Now.Date, AppData.DailyView_Once.Date);
		Assert.Equal(1, (int)AppData.liSpecialDayChecks[0]);
		Assert.Single(AppData.liPosts);
		Assert.Equal("9001+3000/", AppData.liPosts.Values[0].present);
	}

	[Fact]
	public void EventAndBugReportNoticesCanBePutOffForADayOrOpenTheCommunity()
	{
		RobyBoot.Logo();
		RobyBoot.Lobby();
		Engine.Step();

		Assert.True(OpenEventPopup.instance.gameObject.activeSelf);
		RobyBoot.Click(OpenEventPopup.instance, "btnDontView");
		Engine.Step();
		Assert.True((GameTime.Now - AppData.DontView_Day).TotalSeconds < 2);
		// The put-off time is kept in memory and in ObscuredPrefs as a formatted string.
		Assert.Equal(AppData.DontView_Day.ToString("yyyy-MM-dd HH:mm:ss"), CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("DontView_Day", ""));

		Assert.True(BugReportPopup.instance.gameObject.activeSelf);
		string strOpened = null;
		// Captures the URL the game logs; 14 is the length of the "[app] OpenURL " prefix.
		Application.LogCallback log = (condition, stack, type) => { if (condition.StartsWith("[app] OpenURL ")) strOpened = condition.Substring(14); };
		Application.logMessageReceived += log;
		RobyBoot.Click(BugReportPopup.instance, "btnCafe");
		Application.logMessageReceived -= log;
		// Only the scheme is checked.
		Assert.StartsWith("https://", strOpened);
		Assert.Equal(2, BugReportPopup.instance.nState);
		// Opening the community does not put the notice off: its day stays MinValue.
		Assert.Equal(DateTime.MinValue, AppData.DontBugReportView_Day);
	}
}
