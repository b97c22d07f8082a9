using System;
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
		Engine.Step();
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
			roby.enabled = false;
		});
		return roby;
	}
}

public class PersistenceTests : GameTest
{
	[Fact]
	public void LobbyPauseSavesAndLoadBringsBackCurrencyInventoryPetsAndPosts()
	{
		LocalBoot.Logo();
		LocalBoot.Lobby();
		AppData.nCoin = 12345;
		AppData.nRuby = 67;
		ItemStates.liInven.Clear();
		ItemStates.liInven.Add(new InventoryCell() { nIdx = 0, nID = ItemData.nWeaponID + 3, Upgrade = 2, nCount = 1, Critical = 1.5f });
		AppData.SetPetInfo("FairyLv1Pet", new PetData() { nLevel = 1, nAddAttackStep = 7 });
		AppData.liPosts.Clear();
		AppData.SendPost_LocalToLocal("gift", string.Format("{0}+{1}/", ItemData.nCoinID, 500));

		// the lobby saves everything when the app is paused (RobySceneCtrl.OnApplicationPause -> BeforeQuit)
		Engine.Pause(true);

		// a new run: the boot starts from its defaults, the values in memory changed
		Engine.Reset();
		LocalBoot.Logo();
		ItemStates.liInven.Clear();
		AppData.liPets["FairyLv1Pet"] = new PetData();
		AppData.liPosts.Clear();
		Assert.Equal(0, (int)AppData.nCoin);

		AppData.Load();
		GameObject.Find("postbox").GetComponent<PostBox>().Load_Bin();
		GameObject.Find("PetDB").GetComponent<PetDB>().Load_Bin();

		Assert.Equal(12345, (int)AppData.nCoin);
		Assert.Equal(67, (int)AppData.nRuby);
		Assert.Single(ItemStates.liInven);
		Assert.Equal(ItemData.nWeaponID + 3, ItemStates.liInven[0].nID);
		Assert.Equal(2, ItemStates.liInven[0].Upgrade);
		Assert.Equal(1, AppData.GetItemState(AppData.GetItemData(ItemData.nWeaponID + 3).strName));
		Assert.Equal(7, AppData.GetPetInfo("FairyLv1Pet").nAddAttackStep);
		Assert.Single(AppData.liPosts);
		Assert.Equal("9001+500/", AppData.liPosts.Values[0].present);
	}
}
