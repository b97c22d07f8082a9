/*
 * Drives the game's server jobs through ServerlessManager against a local GameServer. Tests seed
 * tables with server.Put and read them back with server.Rows. They step the engine with RunUntil
 * until an asynchronous answer arrives, and call server.Dispose to make the server unreachable.
 * Lobby repoints ServerlessManager's URLs at the local server and adds the message popups; Shown
 * checks that a popup is open with a given localized text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static UserInventory.Inventory;

// The jobs that go through the game's server (ServerlessManager), against the server's stand-in on this machine.
public class ServerTests : ServedGameTest
{
	// The boot's managers with ServerlessManager's URLs on the stand-in (the start program's server setting), the message
	// popups, and the lobby's controller.
	RobySceneCtrl Lobby()
	{
		// The logo boot creates ServerlessManager, and only then can its URLs be repointed before
		// any request goes out.
		LocalBoot.Logo();
		Play.ServerSetting.Apply(ServerlessManager.Instance, server.BaseUrl);
		Engine.Build(() =>
		{
			// The two message popups are added in the build step so that the lobby scene finds
			// them, and server callbacks have something to show their results in.
			Engine.FillBlanks(new GameObject("MessagePopup").AddComponent<MessagePopup>().gameObject);
			Engine.FillBlanks(new GameObject("SecMessagePopup").AddComponent<SecMessagePopup>().gameObject);
		});
		Engine.Step();
		return LocalBoot.Lobby();
	}

	/// <summary>
	/// This is true only while the popup is active and its body equals the localized text for the
	/// key. That lets RunUntil wait for one particular answer rather than any message.
	/// </summary>
	static bool Shown(Popup _popup, Text _body, string _key)
	{
		return _popup.gameObject.activeSelf && _body.text == LocalizedDiscription.GetDiscript(_key);
	}

	[Fact]
	public void CloudSaveThenLoadOnANewDeviceBringsBackProfileInventoryPetsSkillsAndStages()
	{
		RobyBoot.QuietLobby();
		// Signing in gives the account its user id, which the save is stored under and the load
		// must bring back.
		Engine.SignIn("google-42");
		string strUser = AppData.strUserID;
		AppData.nCoin = 4321;
		AppData.nRuby = 77;
		AppData.strNickName = "Merlin";
		AppData.nStatusAttackPointStep = 3;
		AppData.strCreateDate = "2019-03-04 05:06:07";
		AppData.Lobby_Double_Gold_Date = new DateTime(2099, 4, 5, 6, 7, 8);
		ItemStates.liInven.Clear();
		// Upgrade level and acquisition date are set to values a restore must carry back exactly;
		// the load checks them field by field.
		ItemStates.liInven.Add(new InventoryCell() { nIdx = 0, nID = ItemData.nWeaponID + 3, Upgrade = 2, nCount = 1, UserID = strUser, dtGet = "2019-02-03 04:05:06" });
		ItemStates.liInven.Add(new InventoryCell() { nIdx = 1, nID = ItemData.nPetID, nCount = 1, UserID = strUser });
		PetDB.InitPetInfos();
		AppData.GetPetInfo("FireDragonLv1Pet").nLevel = 4;
		AppData.SetSkillState("FireBall", 2);
		AppData.SetStageStage(7, (int)TStageData.STATE.Uncomplete);
		AppData.liPosts.Clear();
		AppData.SendPost_LocalToLocal("gift", "9001+500/");

		RobyBoot.Click(GameObject.Find("Menu").transform, "btnSetting");
		RobyBoot.Click(SettingPoup.instance, "account/btnSave");
		RobyBoot.Click(MessagePopup.instance, "btnOk");
		// The save finishes asynchronously; success is reported on the first message popup.
		Assert.True(Engine.RunUntil(() => Shown(MessagePopup.instance, MessagePopup.instance.txtBody, "disc_SaveServer_Success"), 5f));

		// a new device: nothing kept, the account signs in again
		RobyBoot.Click(SettingPoup.instance, "account/btnReset");
		Engine.SignOut();
		Engine.SignIn("google-42");
		Assert.Equal(0, (int)AppData.nCoin);
		Assert.Empty(ItemStates.liInven);
		Assert.NotEqual(4, AppData.GetPetInfo("FireDragonLv1Pet").nLevel);

		RobyBoot.Click(SettingPoup.instance, "account/btnLoad");
		RobyBoot.Click(MessagePopup.instance, "btnOk");
		// The load reports success on the second popup, and its OK asks the game to quit rather
		// than continue with the replaced data.
		Assert.True(Engine.RunUntil(() => Shown(SecMessagePopup.instance, SecMessagePopup.instance.txtBody, "disc_LoadServer_Success"), 5f));
		RobyBoot.Click(SecMessagePopup.instance, "btnOk");
		Assert.True(Engine.QuitRequested);

		Assert.Equal(strUser, (string)AppData.strUserID);
		Assert.Equal(4321, (int)AppData.nCoin);
		Assert.Equal(77, (int)AppData.nRuby);
		Assert.Equal("Merlin", (string)AppData.strNickName);
		Assert.Equal(3, (int)AppData.nStatusAttackPointStep);
		Assert.Equal("2019-03-04 05:06:07", (string)AppData.strCreateDate);
		Assert.Equal(new DateTime(2099, 4, 5, 6, 7, 8), AppData.Lobby_Double_Gold_Date);
		Assert.Equal(2, ItemStates.liInven.Count);
		Assert.Equal(ItemData.nWeaponID + 3, ItemStates.liInven[0].nID);
		Assert.Equal(2, ItemStates.liInven[0].Upgrade);
		Assert.Equal("2019-02-03 04:05:06", ItemStates.liInven[0].dtGet);
		Assert.Equal(4, AppData.GetPetInfo("FireDragonLv1Pet").nLevel);
		Assert.Equal(2, AppData.GetSkillState("FireBall"));
		Assert.Equal((int)TStageData.STATE.Uncomplete, AppData.GetStageState(7));
		Assert.Equal("9001+500/", AppData.liPosts.Values[0].present);
	}

	[Fact]
	public void PostsSentToTheUserAndToEveryPlayerAreListedByThePostBoxAndReceivedOnce()
	{
		RobySceneCtrl roby = RobyBoot.QuietLobby();
		Engine.SignIn("google-7");
		SocialManager.Instance.Login(null);
		AppData.nCoin = 100;
		AppData.liPosts.Clear();
		// This post is addressed to the signed-in user through Reciver. The three game posts have
		// no receiver and so go to every player.
		server.Put("postoffice", "mypost", new { PostID = 1, IsRecv = 0, Sender = "GM", Reciver = (string)AppData.strUserID, Body = "sorry for the wait", Present = ItemData.nCoinID + "+1000/" + ItemData.nPetID + "+1/" });
		// three posts to every player, in one answer
		for (int i = 0; i < 3; i++)
			server.Put("postoffice", "gamepost", new { PostID = 2 + i, IsRecv = 0, Sender = "GM", Body = "event", Present = "9001+10/", CreateDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") });

		RobyBoot.Click(GameObject.Find("Menu").transform, "btnPost");
		PostBoxPopup popup = PostBoxPopup.instance;
		// Four rows are expected: the user's own post and the three game posts, which arrive in
		// one answer.
		Assert.True(Engine.RunUntil(() => popup.contents.transform.childCount == 4, 2f));
		Assert.Contains(popup.contents.GetComponentsInChildren<PostContent>(), c => c.txtBody.text == "sorry for the wait");
		// the game goes to the background with the posts unread (the lobby saves the box), then each row is received
		Assert.Empty(LoggedErrors(() =>
		{
			// Pausing and resuming makes the lobby save the box while posts are still unread.
			// LoggedErrors must stay empty through that save and through all four receives.
			Engine.Pause(true);
			Engine.Pause(false);
			for (int i = 0; i < 4; i++)
			{
				// A received row is removed from the list, so taking child 0 four times reaches
				// every post.
				popup.contents.transform.GetChild(0).GetComponent<PostContent>().btnRecv.onClick.Invoke();
				Engine.Step();
			}
		}));
		// 100 starting coins + 1000 from the user's post + 3 × 10 from the game posts = 1130.
		Assert.Equal(1130, (int)AppData.nCoin);
		// the pet that came by post gets its add-ons, sent with its row
		string strPet = AppData.GetItemData(ItemData.nPetID).strName;
		PetDB.PetDatas.PetData pet = AppData.GetPetInfo(strPet);
		Assert.NotEqual(0, pet.nAddAttackStep + pet.nAddNormalRatioStep + pet.nAddCooldownStep);
		// The pet's add-ons are written to the server asynchronously, so the test waits for its
		// petinfo row before comparing the attack step.
		Assert.True(Engine.RunUntil(() => server.Rows("userinfomation", "petinfo").Exists(r => (string)r["PetName"] == strPet), 2f));
		Assert.Equal(pet.nAddAttackStep, (int)server.Rows("userinfomation", "petinfo").Find(r => (string)r["PetName"] == strPet)["PetAddAttackStep"]);

		RobyBoot.Click(popup, "btnClose");
		Engine.Step();
		RobyBoot.Click(GameObject.Find("Menu").transform, "btnPost");
		Engine.Run(0.5f);
		// Reopening the box lists nothing and the balance is unchanged, so no post is received
		// twice.
		Assert.Equal(0, popup.contents.transform.childCount);
		Assert.Equal(1130, (int)AppData.nCoin);
	}

	[Fact]
	public void HiddenItemClaimedWithItsMineIsSeenAsTakenByTheNextLoad()
	{
		RobyBoot.QuietLobby();
		server.Put("presentingame", "", new { Name = "hidden_5", State = 0 });
		// Before the claim, a State of 0 loads as HIDDEN_NONE.
		ServerlessManager.Instance.Load_From_Server_HWIGState();
		Engine.Step();
		Assert.Equal((int)AppData.eHidden.HIDDEN_NONE, AppData.CheckHWIGState("hidden_5"));

		GameObject.Find("HiddenBox").GetComponent<Button>().onClick.Invoke();
		RobyBoot.Click(HiddenBoxResultPopup.instance, "btnOk");
		Engine.Step();

		// the lobby's Start loads the hidden items' states
		ServerlessManager.Instance.Load_From_Server_HWIGState();
		Engine.Step();
		// After the box is opened and its result confirmed, a fresh load reports the item as
		// already taken.
		Assert.Equal((int)AppData.eHidden.HIDDEN_HAS, AppData.CheckHWIGState("hidden_5"));
	}

	[Fact]
	public void GameTimeTakesTheServersTimeAndTheDeviceClockWhenTheServerIsGone()
	{
		Lobby();
		DateTime serverTime = new DateTime(2019, 6, 1, 12, 0, 0);
		server.Clock = () => serverTime;
		Engine.Build(() => new GameObject("GameTime").AddComponent<GameTime>());
		Engine.Run(1f);
		// The first sync takes the server's clock, allowing up to 2 seconds of drift for the time
		// the engine has run.
		Assert.InRange(GameTime.Now, serverTime, serverTime.AddSeconds(2));

		// the next sync, 30 s later, fails
		server.Dispose();
		// Thirty seconds of engine time reaches the next sync. With the server gone, GameTime has
		// to fall back to the device clock, checked here within a minute either way.
		Engine.Run(30f);
		Assert.InRange(GameTime.Now, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
	}

	[Fact]
	public void UnreachableServerCallsTheFailureCallbackAndAReadWithNoRowAnswersNothing()
	{
		Lobby();
		bool bDone = false;
		bool bFailed = false;
		object drawn = "none yet";
		// This time request is sent first with no callbacks; its answer must not reach the weapon
		// callback.
		ServerlessManager.Instance.Get_From_Server_KSTTime(null, null);
		ServerlessManager.Instance.Get_From_Server_Weapon(0, 10, 0, (_result) => { drawn = _result; }, () => { bFailed = true; });
		Engine.Run(0.2f);
		// no shop table on the server: the gacha gets no item (and draws on the device), not the time read before
		Assert.Null(drawn);
		Assert.False(bFailed);

		server.Dispose();
		ServerlessManager.Instance.Load_From_Server_UserInfomation(() => { bDone = true; }, () => { bFailed = true; });
		// An unreachable server calls only the failure callback, and does so within 2 seconds.
		Assert.True(Engine.RunUntil(() => bFailed, 2f));
		Assert.False(bDone);
	}
}
