using System.Collections.Generic;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// The game's jobs that run through the outside libraries' stand-ins: JsonFx, Navigation4Tilemap, Reporter, the store, ObscuredPrefs.
public class LibraryStandInTests : GameTest
{
	const string strRuby20 = "com.quavovel.littlemage.ruby20";

	// A row of "View" / "FromSocial" as the server sends it: numbers as numbers, dates as KST strings.
	const string strUserRow = """
		[{"UserID":"u-77","InServer":1,"Tutorial":0,"DelAD":1,"AddSkillSlot2":0,"OpenSkillADSlot":1,"PVPRank":2,"RankPoint":1500,
		"Coin":12345,"Ruby":321,"Loon":17,"RevolutionStone":4,"Wins":9,"Draws":1,"Loses":3,"StatusPoint":2,
		"StatusAttackPointStep":5,"StatusCriticalStep":1,"StatusHPStep":2,"UpgradeRunSpeedStep":3,"UpgradeMPRetentionStep":0,
		"UpgradeBlinkCoolStep":1,"UpgradeGoldRatioStep":2,"UpgradeRangeStep":0,"UpgradeHPPotionStep":1,"UpgradeReloadStep":4,
		"Nickname":"마법사","SkillSlot1":"FireBolt","SkillSlot2":"","SkillSlot3":"","SkillSlot4":"","SkillSlot5":"","SkillSlot6":"",
		"WeaponSlot":1003,"ClothSlot":2004,"PetSlot":-1,"Weapon_Idx":0,"Cloth_Idx":1,"Pet_Idx":-1,
		"DamageToWorldBoss":1234.5,"DamageToLoonGolem":0,"SocialID":"g-1","WeaponCard":0,"ClothCard":0,"PetCard":0,
		"ClothNormalCard":0,"WeaponNormalCard":0,"DailyPackOffset":-1,"OpenPackageState":-1,
		"LobbyDoubleGoldDate":"2020-05-01 12:00:00","DailyPackState":"0000000000","DailyPackPrevGetDate":"2020-05-02 09:30:00",
		"CurrOffGoldCount":0,"MaxOffGoldCount":20000,"CreateDate":"2020-05-01 12:00:00"}]
		""";

	[Fact]
	public void ServerAnswersAreReadThroughJsonFxIntoAppData()
	{
		Engine.Build(LocalBoot.DataManagers);
		AppData.InitData();
		ServerlessManager server = ServerlessManager.Instance;

		Assert.True(server.StringToServerCheckState("{\"state\":\"y\"}"));
		Assert.False(server.StringToServerCheckState("{\"state\":\"n\"}"));
		Assert.False(server.StringToServerCheckState("{}"));

		server.StringToUserInfomation("{\"error\":\"no such user\"}");
		Assert.Equal(0, (int)AppData.nRuby);

		server.StringToUserInfomation(strUserRow);
		Assert.Equal("u-77", AppData.strUserID.GetDecrypted());
		Assert.Equal(321, (int)AppData.nRuby);
		Assert.Equal(12345, (int)AppData.nCoin);
		Assert.True((bool)AppData.bDelAD);
		Assert.False((bool)AppData.bTutorial);
		Assert.Equal(AppData.PVP_RANK.RANK_Gold, AppData.ePVPRanking);
		Assert.Equal(4, (int)AppData.dicSteps[(ObscuredString)"ReloadStep"]);
		Assert.Equal(1234.5f, (float)AppData.fDamageToWorldBoss);
		Assert.Equal("마법사", AppData.strNickName.GetDecrypted());
		Assert.Equal("2020-05-01 03:00:00", AppData.strCreateDate.GetDecrypted());
		Assert.Equal(321, ObscuredPrefs.GetInt("Ruby"));
	}

	[Fact]
	public void LobbyPlayerWalksThePathThroughTheNavigator()
	{
		GameObject player = null;
		Vector2 vPoint = new Vector2(3f, 4f);
		Engine.RegisterPrefab("Prefabs/RobyDetect", new GameObject("RobyDetect"));
		Engine.Build(() =>
		{
			// the lobby's controller only as AutoPlayerInRoby reads it (no boxes), not started
			RobySceneCtrl roby = new GameObject("RobyScene").AddComponent<RobySceneCtrl>();
			roby.enabled = false;
			roby.LobbyBoxArea = new GameObject("LobbyBoxArea");
			new GameObject("MemoryMap").AddComponent<Navigation4Tilemap.Navigation4Tilemap>().smoothMoveSpeed = 4f;
			new GameObject("Starts");
			GameObject point = new GameObject("p0");
			point.transform.SetParent(new GameObject("Ends").transform);
			point.transform.position = vPoint;
			player = new GameObject("Player");
			player.AddComponent<PlayerCtrl>();
			player.AddComponent<AutoPlayerInRoby>();
		});

		Engine.Run(0.4f);
		Assert.Equal(Vector3.zero, player.transform.position);
		Engine.Run(0.6f);
		float fLeft = Vector2.Distance((Vector2)player.transform.position, vPoint);
		Assert.InRange(fLeft, 3f, 4.5f);
		Assert.True(Engine.RunUntil(() => (Vector2)player.transform.position == vPoint, 2f));
	}

	[Fact]
	public void LogViewerShowsTheReportersLines()
	{
		Text txt = null;
		Engine.Build(() =>
		{
			new GameObject("Reporter").AddComponent<Reporter>();
			GameObject view = new GameObject("CheckLog");
			view.AddComponent<CheckLogInRuntime>();
			GameObject child = new GameObject("Text");
			child.transform.SetParent(view.transform);
			txt = child.AddComponent<Text>();
			txt.text = "-";
		});
		Engine.Step();
		Assert.Equal("-", txt.text);

		Debug.Log("first line");
		Debug.LogWarning("second line");
		Engine.Step();
		Engine.Step();
		Assert.Equal(1, CountOf(txt.text, "first line"));
		Assert.True(txt.text.IndexOf("first line") < txt.text.IndexOf("second line"));
	}

	[Fact]
	public void PurchaseRewardsOnlyWhatTheStoreWasPaidFor()
	{
		Engine.Build(LocalBoot.DataManagers);
		Engine.Build(() =>
		{
			new GameObject("SocialManager").AddComponent<SocialManager>();
			new GameObject("IgaworksManager").AddComponent<IgaworksManager>();
			new GameObject("InAppManager").AddComponent<InAppManager>().strProducts = new List<string> { strRuby20 };
			GameObject popup = new GameObject("SecMessagePopup");
			popup.AddComponent<SecMessagePopup>();
			Engine.FillBlanks(popup);
			GameObject canvas = new GameObject("Canvas");
			GameObject logo = new GameObject("imgLogo");
			logo.transform.SetParent(canvas.transform);
			new GameObject("LogoScene").AddComponent<LogoSceneCtrl>().imgLogo = logo.AddComponent<Image>();
		});
		Engine.Step();
		Assert.False(SecMessagePopup.instance.gameObject.activeSelf);
		AppData.nRuby = 7;

		InAppManager.Instance.Buy(strRuby20);
		Assert.Equal(7, (int)AppData.nRuby);
		Assert.True(SecMessagePopup.instance.gameObject.activeSelf);

		FakeStore.PayNext(strRuby20);
		InAppManager.Instance.Buy(strRuby20);
		Assert.Equal(27, (int)AppData.nRuby);
		Assert.Equal(27, ObscuredPrefs.GetInt("Ruby"));

		InAppManager.Instance.Buy(strRuby20);
		Assert.Equal(27, (int)AppData.nRuby);
	}

	[Fact]
	public void SavedCurrencyIsStoredEncryptedAndReadBack()
	{
		Engine.Build(LocalBoot.DataManagers);
		AppData.InitData();
		AppData.nRuby = 987654321;
		AppData.DataSave();
		AppData.OnlySave();

		string strFile = File.ReadAllText(Path.Combine(strDataPath, "PlayerPrefs.txt"));
		Assert.DoesNotContain("987654321", strFile);
		Assert.DoesNotContain("Ruby", strFile);

		Engine.SetPersistentDataPath(strDataPath);
		AppData.nRuby = 0;
		AppData.Load();
		Assert.Equal(987654321, (int)AppData.nRuby);
	}

	static int CountOf(string _text, string _part)
	{
		int nCount = 0;
		for (int i = _text.IndexOf(_part); i >= 0; i = _text.IndexOf(_part, i + 1))
			nCount++;
		return nCount;
	}
}
