/*
 * Drives two lobby menus: the info popup, where status points are spent on stats, and the upgrade
 * popup, where coins buy run speed. Stored values are set before the clicks so each result can be
 * traced from them.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class UpgradeTests : GameTest
{
	[Fact]
	public void StatusPointsRaiseTheChosenStatsAndTheInfoShowsThem()
	{
		RobyBoot.QuietLobby();
		// Two status points meet three presses, so AP and HP each take one and the CP press finds
		// none left, giving 1, 0, 1, 0.
		AppData.nStatusPoint = 2;
		AppData.nRankPoint = 2100;
		// World boss rank 7 among 100 users is the 7.0% the info text ends with.
		AppData.nWorldBoss_RANK = 7;
		AppData.nMAXUser = 100;

		RobyBoot.Click(GameObject.Find("Menu").transform, "btnInfo");
		UserInfomationPopup info = UserInfomationPopup.instance;
		Assert.EndsWith(" : 7.0%", info.txtWBPercent.text);
		RobyBoot.Click(info, "UserStatusPanel/btnDetail");
		RobyBoot.Click(info, "UserStatusPanel/btnUpAP");
		RobyBoot.Click(info, "UserStatusPanel/btnUpHP");
		RobyBoot.Click(info, "UserStatusPanel/btnUpCP");

		Assert.Equal(new[] { 1, 0, 1, 0 }, new[] { (int)AppData.nStatusAttackPointStep, (int)AppData.nStatusCriticalStep,
		                                           (int)AppData.nStatusHPStep, (int)AppData.nStatusPoint });
		Assert.Equal(1, ObscuredPrefs.GetInt("StatusAttackPointStep", 0));
		Assert.Equal("1", info.txtAP.text);
		Assert.EndsWith(": 0", info.txtHaveSP.text);
		Assert.Equal(LocalizedDiscription.GetDiscript("disc_Tier_3"), info.txtTier.text);
		object[] status = AppData.GetPlayerStatus();
		Assert.Contains(string.Format("{0:0.0}", (float)status[0]), info.UserInfoDetailPanel.transform.Find("txtBody").GetComponent<UnityEngine.UI.Text>().text);
	}

	[Fact]
	public void AnUpgradeBoughtForCoinSpeedsThePlayerUp()
	{
		RobyBoot.QuietLobby();
		AppData.nCoin = 1500;

		RobyBoot.Click(GameObject.Find("Menu").transform, "btnUpgrade");
		UpgradeButton run = UpgradePopup.instance.btns[0].GetComponent<UpgradeButton>();
		RobyBoot.Click(run, "btnUp");
		RobyBoot.Click(run, "btnUp");
		RobyBoot.Click(UpgradePopup.instance, "btnClose");

		// Two presses leave one step and 500 of 1500 coins: one purchase of 1000 went through and
		// the second did not.
		Assert.Equal(500, (int)AppData.nCoin);
		Assert.Equal(1, (int)AppData.nUpgradeRunSpeedStep);
		Assert.Equal("1 / 10", run.txtStep.text);
		PlayerCtrl player = AppData.FindPlayer().GetComponent<PlayerCtrl>();
		// The upgrade was bought in the lobby, so it is applied to the player before step 1 gives
		// a default speed of 4.2.
		player.ApplyUpgradeContent();
		Assert.Equal(4.2f, (float)player.info.fDefaultModeSpeed, 3);
	}
}
