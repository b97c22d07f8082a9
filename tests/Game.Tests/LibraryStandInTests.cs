/*
 * Feeds ServerlessManager's parsing methods hand-written JSON and checks what lands in AppData and
 * ObscuredPrefs. The cases are the server-check flag, an error answer that leaves data untouched,
 * and a full user row mapped onto currencies, flags, rank, upgrade steps, nickname and dates.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

// The server's answers read by the game's parsers through the JsonFx replacement.
public class LibraryStandInTests : GameTest
{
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
		// Managers are built and AppData initialized first, so values untouched by the parse keep
		// their defaults.
		Engine.Build(LocalBoot.DataManagers);
		AppData.InitData();
		ServerlessManager server = ServerlessManager.Instance;

		// Only "y" gives true; "n" or a missing state gives false.
		Assert.True(server.StringToServerCheckState("{\"state\":\"y\"}"));
		Assert.False(server.StringToServerCheckState("{\"state\":\"n\"}"));
		Assert.False(server.StringToServerCheckState("{}"));

		// An error object sets nothing: ruby stays at its initial 0.
		server.StringToUserInfomation("{\"error\":\"no such user\"}");
		Assert.Equal(0, (int)AppData.nRuby);

		server.StringToUserInfomation(strUserRow);
		// Obscured values are compared through GetDecrypted.
		Assert.Equal("u-77", AppData.strUserID.GetDecrypted());
		Assert.Equal(321, (int)AppData.nRuby);
		Assert.Equal(12345, (int)AppData.nCoin);
		Assert.True((bool)AppData.bDelAD);
		Assert.False((bool)AppData.bTutorial);
		// PVPRank 2 maps to RANK_Gold.
		Assert.Equal(AppData.PVP_RANK.RANK_Gold, AppData.ePVPRanking);
		// The row's UpgradeReloadStep lands under the key "ReloadStep".
		Assert.Equal(4, (int)AppData.dicSteps[(ObscuredString)"ReloadStep"]);
		Assert.Equal(1234.5f, (float)AppData.fDamageToWorldBoss);
		Assert.Equal("마법사", AppData.strNickName.GetDecrypted());
		// The stored create date is nine hours earlier than the row's string.
		Assert.Equal("2020-05-01 03:00:00", AppData.strCreateDate.GetDecrypted());
		// Parsing also writes ruby into ObscuredPrefs.
		Assert.Equal(321, ObscuredPrefs.GetInt("Ruby"));
	}
}
