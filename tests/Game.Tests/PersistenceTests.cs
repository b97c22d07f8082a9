using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static PetDB.PetDatas;
using static UserInventory.Inventory;

// The managers that live for the whole run, made as the logo scene makes them; one frame runs LogoSceneCtrl.Start
// (AppData.InitData, the counters' and dates' Init and Load).
public static class LocalBoot
{
	public static void Logo()
	{
		Engine.Build(() =>
		{
			DataManagers();
			new GameObject("SocialManager").AddComponent<SocialManager>();
			new GameObject("InAppManager").AddComponent<InAppManager>();
			new GameObject("IgaworksManager").AddComponent<IgaworksManager>();
			new GameObject("postbox").AddComponent<PostBox>();
			new GameObject("PetDB").AddComponent<PetDB>();
			new GameObject("LogoScene").AddComponent<LogoSceneCtrl>().imgLogo = new GameObject("imgLogo").AddComponent<Image>();
		});
		// One frame runs LogoSceneCtrl.Start on the objects built above.
		Engine.Step();
		// Set after that frame, so every test begins logged out, whatever Start left.
		AppData.eLoginState = AppData.LOGIN_STATE.LOGIN_NONE;
	}

	// The boot's data managers (as LogoSceneCtrl and AppData.InitData reach them), each on its own object; inside Engine.Build.
	public static void DataManagers()
	{
		new GameObject("ServerlessManager").AddComponent<ServerlessManager>();
		new GameObject("SoundManager").AddComponent<SoundManager>();
		new GameObject("CustomFlagUser").AddComponent<CustomFlagUser>();
		new GameObject("CustomADDateUser").AddComponent<CustomADDateUser>();
		new GameObject("ItemStates").AddComponent<ItemStates>();
		new GameObject("SkillStates").AddComponent<SkillStates>();
		new GameObject("PetStates").AddComponent<PetStates>();
		new GameObject("HiddenStatus").AddComponent<HiddenStatus>();
		new GameObject("LocalizedDiscription").AddComponent<LocalizedDiscription>();
	}

	// The lobby's controller, holding the postbox as the roby scene does; disabled, so the lobby's own Start isn't run.
	public static RobySceneCtrl Lobby()
	{
		RobySceneCtrl roby = null;
		Engine.Build(() =>
		{
			roby = new GameObject("RobyScene").AddComponent<RobySceneCtrl>();
			roby.postbox = GameObject.Find("postbox");
			// Disabled before any frame, so Start never runs on it.
			roby.enabled = false;
		});
		return roby;
	}
}

public class PersistenceTests : ServedGameTest
{
	// After the tutorial and the lobby the player quits from the settings; a new start on the same data folder goes from the
	// title to the lobby with the game as it was saved, and pays the gold earned in the two hours away.
	[Fact]
	public void ReturningPlayerGoesFromTheTitleToTheLobbyWithTheSavedGameAndItsOfflineGold()
	{
		TutorialTests.SkipToLobby(TitleTests.BootToTutorial(), "Merlin");
		AppData.nCoin = 12345;
		AppData.SetSkillState("IceBolt", 2);
		ItemStates.liInven.Clear();
		ItemStates.liInven.Add(new InventoryCell() { nIdx = 0, nID = ItemData.nWeaponID + 3, Upgrade = 2, nCount = 1, Critical = 1.5f });
		AppData.SetPetInfo("FairyLv1Pet", new PetData() { nLevel = 1, nAddAttackStep = 7 });
		RobyBoot.Click(GameObject.Find("Menu").transform, "btnSetting");
		RobyBoot.Click(SettingPoup.instance.TabBody[0].transform, "btnQuit");
		RobyBoot.Click(MessagePopup.instance, "btnOk");
		Assert.True(Engine.QuitRequested);
		// Written after the quit's save, which would otherwise put back the real time; it sets
		// 120.5 minutes away.
		ObscuredPrefs.SetString("LastPlay_Time", DateTime.Now.AddMinutes(-120.5).ToString("yyyy-MM-dd HH:mm:ss"));
		// Flushed to disk so the restart after Engine.Reset reads it.
		PlayerPrefs.Save();

		Engine.Reset();
		Play.Scenes.RegisterAll();
		Engine.LoadScene(Play.Scenes.LogoScene);
		Assert.True(Engine.RunUntil(() => Engine.CurrentScene == "loading", 10f));
		RobyBoot.Lobby();

		Assert.Equal("Merlin", (string)AppData.strNickName);
		Assert.Equal(12345, (int)AppData.nCoin);
		Assert.Equal(3, (int)AppData.nRoon);
		Assert.Equal(2, AppData.GetSkillState("IceBolt"));
		Assert.Equal(0, AppData.GetSkillState("FireBolt"));
		Assert.Single(ItemStates.liInven);
		Assert.Equal(2, ItemStates.liInven[0].Upgrade);
		Assert.Equal(7, AppData.GetPetInfo("FairyLv1Pet").nAddAttackStep);
		// These dates were never put off in this run, so each notice opens in turn.
		foreach (Popup notice in new Popup[] { OpenEventPopup.instance, BugReportPopup.instance, SpecialDateCheckPopup.instance, DateCheckPopup.instance })
		{
			Assert.True(Engine.RunUntil(() => notice.gameObject.activeSelf, 2f));
			RobyBoot.Click(notice, "btnClose");
		}
		Assert.True(Engine.RunUntil(() => OffCoinPopup.instance.gameObject.activeSelf, 2f));
		// 1200 gold for the 120.5 minutes away.
		Assert.Equal("1200", OffCoinPopup.instance.txtCoin.text);
		RobyBoot.Click(OffCoinPopup.instance, "btnOk");
		Assert.Equal(12345 + 1200, (int)AppData.nCoin);
		Assert.Equal(0, (int)AppData.nCurrOffGoldCount);
		// Paying the offline gold stamps the play time anew.
		Assert.True((GameTime.Now - AppData.LastPlay_Time).TotalSeconds < 2);
	}
}
