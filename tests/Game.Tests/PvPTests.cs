using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PvPTests : ServedGameTest
{
	// Another player's row as the server keeps it: a gold-tier player with a weapon, a cloth and his skills (a fire bolt unless named).
	void Rival(int _rankPoint, string _skill1 = "FireBolt", string _skill2 = "", string _skill3 = "", int _mpStep = 1)
	{
		server.Put("/userinfomation", "", new
		{
			UserID = "rival", PVPRank = (int)AppData.PVP_RANK.RANK_Gold, RankPoint = _rankPoint,
			WeaponSlot = 3, ClothSlot = 1004, PetSlot = -1,
			SkillSlot1 = _skill1, SkillSlot2 = _skill2, SkillSlot3 = _skill3, SkillSlot4 = "", SkillSlot5 = "", SkillSlot6 = "",
			StatusAttackPointStep = 2, StatusCriticalStep = 1, StatusHPStep = 3,
			UpgradeRunSpeedStep = 1, UpgradeMPRetentionStep = _mpStep, UpgradeBlinkCoolStep = 2, UpgradeRangeStep = 0, UpgradeReloadStep = 0,
		});
	}

	static MultizoneSceneCtrl Scene()
	{
		GameObject go = GameObject.Find("MultizoneScene");
		return go != null ? go.GetComponent<MultizoneSceneCtrl>() : null;
	}

	// The PvP zone entered from the lobby's battle chooser; runs until the opponent stands in it.
	static MultizoneSceneCtrl Enter()
	{
		GameObject.Find("btnBattle").GetComponent<Button>().onClick.Invoke();
		GameObject.Find("btnMultizone").GetComponent<Button>().onClick.Invoke();
		Assert.True(Engine.RunUntil(() => Engine.CurrentScene == "multi_zone" && Scene().Enemy != null, 10f));
		return Scene();
	}

	// The copy comes in on the player's own spot: he steps aside and lets it fight a while, then chases it and shoots it
	// down (his attack points raised, his life kept up).
	static void ShootDown(MultizoneSceneCtrl _mz)
	{
		AppData.nStatusAttackPointStep = 1000;
		_mz.Player.GetComponent<PlayerCtrl>().info.fHP = 1000000f;
		VirtualPad pad = GameObject.Find("VPad").GetComponent<VirtualPad>();
		pad.OnPad(Vector2.right);
		Engine.Run(1f);
		pad.OnRelease();
		Engine.Run(8f);
		GameObject.Find("pad_att").GetComponent<VirtualPad_att>().OnPad(Vector2.right);
		Assert.True(Engine.RunUntil(() =>
		{
			Vector2 to = _mz.Enemy.transform.position - _mz.Player.transform.position;
			pad.OnPad(to);
			if (to.magnitude < 4f)
				pad.OnRelease();
			return ClearMsgPopup.instance.gameObject.activeSelf;
		}, 120f));
		Assert.Equal(0f, (float)_mz.Enemy.GetComponent<PlayerCtrl>().info.fHP);
	}

	// A top rival takes three skills a turn; its MP comes back fast enough for the chain lightning in the first seconds.
	[Fact]
	public void ShootingDownTheAICopyWhileItCastsItsSkillsWinsTwentyPoints()
	{
		Rival(4600, "ChainLighting", "IceBolt", "FireBall", 4);
		StagePlay.Lobby();
		AppData.nRankPoint = 1010;
		ShootDown(Enter());
		Assert.Equal(1030, (int)AppData.nRankPoint);
		Assert.Equal(AppData.PVP_RANK.RANK_Silver, AppData.ePVPRanking);
		Assert.Equal(1, (int)AppData.nPVPWins);
		Assert.DoesNotContain(Reporter.Instance.liLogs, l => l.Contains("Exception"));
	}

	[Fact]
	public void TheZoneFightsAnAICopyOfAnotherPlayerAndALossCostsThirtyPoints()
	{
		Rival(2250);
		StagePlay.Lobby();
		AppData.nRankPoint = 1010;
		MultizoneSceneCtrl mz = Enter();

		PvPAICtrl ai = mz.Enemy.GetComponent<PvPAICtrl>();
		Assert.Equal("Enemy", mz.Enemy.tag);
		Assert.Equal(2250, ai.nRankPoint);
		Assert.Equal(1004, ai.nCloth);
		// its life: 25 and its own cloth's bonus (not the player's cloth)
		Assert.Equal(25f + (float)AppData.GetItemData(1004).fMaxHP, (float)mz.Enemy.GetComponent<PlayerCtrl>().info.fMaxHP);
		Assert.Equal(3, ai.nWeapon);
		Assert.Equal(5.5f, ai.fAICheckRatio, 3);
		Assert.Equal(5, ai.nStrategicStep);
		Assert.IsType<FireBoltCtrl>(mz.Enemy.GetComponent<PlayerCtrl>().Skills[0]);

		mz.Player.GetComponent<PlayerCtrl>().info.fHP = 0f;
		Assert.True(Engine.RunUntil(() => FailMsgPopup.instance.gameObject.activeSelf, 3f));
		Assert.Equal(980, (int)AppData.nRankPoint);
		Assert.Equal(AppData.PVP_RANK.RANK_Bronze, AppData.ePVPRanking);
		Assert.Equal(1, (int)AppData.nPVPLoses);
	}

	[Fact]
	public void RankPointsStopAtZeroAndFiveThousandAndSetTheTier()
	{
		Rival(100);
		StagePlay.Lobby();
		AppData.nRankPoint = 4990;
		ShootDown(Enter());
		Assert.Equal(5000, (int)AppData.nRankPoint);
		Assert.Equal(AppData.PVP_RANK.RANK_GrandMaster, AppData.ePVPRanking);

		Engine.LoadScene("roby");
		Engine.Step();
		AppData.nRankPoint = 20;
		MultizoneSceneCtrl mz = Enter();
		mz.Player.GetComponent<PlayerCtrl>().info.fHP = 0f;
		Assert.True(Engine.RunUntil(() => FailMsgPopup.instance.gameObject.activeSelf, 3f));
		Assert.Equal(0, (int)AppData.nRankPoint);

		int[] points = { 999, 1000, 1999, 2000, 2499, 2500, 2999, 3000, 3499, 3500, 3999, 4000 };
		AppData.PVP_RANK[] tiers =
		{
			AppData.PVP_RANK.RANK_Bronze, AppData.PVP_RANK.RANK_Silver, AppData.PVP_RANK.RANK_Silver, AppData.PVP_RANK.RANK_Gold,
			AppData.PVP_RANK.RANK_Gold, AppData.PVP_RANK.RANK_Platinum, AppData.PVP_RANK.RANK_Platinum, AppData.PVP_RANK.RANK_Dia,
			AppData.PVP_RANK.RANK_Dia, AppData.PVP_RANK.RANK_Master, AppData.PVP_RANK.RANK_Master, AppData.PVP_RANK.RANK_GrandMaster,
		};
		for (int i = 0; i < points.Length; i++)
			Assert.Equal(tiers[i], AppData.GetTier(points[i]));
	}
}
