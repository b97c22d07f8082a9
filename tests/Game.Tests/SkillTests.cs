/*
 * Checks the lobby's skill popup: unlocking and levelling skills for runes, the rule that a skill
 * unlocks only after the previous one and stops at level five, putting a skill into the slots of
 * both presets, and the ad slot when no ad is found. Open starts a quiet lobby with FireBolt and
 * FireBall at state 0 and opens the popup. Each test then drives the popup by button paths.
 */
using UnityEngine;
using Xunit;

public class SkillTests : GameTest
{
	// The lobby with the skill shop open on the fire page, the first two fire skills locked.
	static SkillPopup Open()
	{
		RobyBoot.QuietLobby();
		// As the asserts read it, state 0 is locked, 1 is unlocked, 2 is after one level-up, and 5
		// is the top.
		AppData.SetSkillState("FireBolt", 0);
		AppData.SetSkillState("FireBall", 0);
		RobyBoot.Click(GameObject.Find("Menu").transform, "btnSkill");
		Engine.Step();
		return SkillPopup.instance;
	}

	[Fact]
	public void ASkillIsUnlockedThenLevelledUpForRunes()
	{
		SkillPopup popup = Open();
		AppData.nRoon = 1000;

		RobyBoot.Click(popup, "page0/skills/FireBolt");
		RobyBoot.Click(SkillUnLockPopup.instance, "unlock");
		// Unlock takes 100 runes (1000 to 900) and sets state 1, read after 1.5 s of play.
		Engine.Run(1.5f);
		Assert.Equal(1, AppData.GetSkillState("FireBolt"));
		Assert.Equal(900, (int)AppData.nRoon);

		RobyBoot.Click(popup, "Right/mid/levup");
		// Level-up asks first; on OK it takes another 100 runes and moves the state to 2.
		RobyBoot.Click(MessagePopup.instance, "btnOk");
		Assert.Equal(2, AppData.GetSkillState("FireBolt"));
		Assert.Equal(800, (int)AppData.nRoon);
	}

	[Fact]
	public void SkillsUnlockOnlyAfterThePreviousOneAndLevelUpToFive()
	{
		SkillPopup popup = Open();
		AppData.nRoon = 100000;

		RobyBoot.Click(popup, "page0/skills/FireBall");
		// Refused even with 100000 runes, because FireBolt is still at state 0.
		RobyBoot.Click(SkillUnLockPopup.instance, "unlock");
		Assert.Equal(0, AppData.GetSkillState("FireBall"));
		Assert.Equal(LocalizedDiscription.GetDiscript("disc_PrevSkill_Caution"), SecMessagePopup.instance.txtBody.text);

		AppData.SetSkillState("FireBolt", 5);
		RobyBoot.Click(popup, "page0/skills/FireBolt");
		RobyBoot.Click(popup, "Right/mid/levup");
		Assert.Equal(LocalizedDiscription.GetDiscript("disc_MaxUpgrade_Caution"), MessagePopup.instance.txtBody.text);
		Assert.Equal(5, AppData.GetSkillState("FireBolt"));

		// FireBolt is now at 5, but FireBall's unlock needs more than the 100 runes left, so
		// nothing is spent and it stays locked.
		AppData.nRoon = 100;
		RobyBoot.Click(popup, "page0/skills/FireBall");
		RobyBoot.Click(SkillUnLockPopup.instance, "unlock");
		Assert.Equal(0, AppData.GetSkillState("FireBall"));
		Assert.Equal(100, (int)AppData.nRoon);
	}

	[Fact]
	public void SkillsGoIntoTheSlotsOfBothPresetsAndTheSecondCostsFiftyRuby()
	{
		SkillPopup popup = Open();
		AppData.SetSkillState("FireBolt", 1);
		AppData.nRuby = 60;

		RobyBoot.Click(popup, "page0/skills/FireBolt");
		RobyBoot.Click(popup, "Right/btm/btnSlot");
		SkillSelectPopup select = SkillSelectPopup.instance;
		RobyBoot.Click(select, "slot0");
		RobyBoot.Click(select, "btnOk");
		Assert.Equal("FireBolt", (string)AppData.strSkillSlot1);

		RobyBoot.Click(popup, "Right/btm/btnSlot");
		// The first press buys the second preset's slots: OK takes 50 ruby (60 to 10) and sets
		// bAddSkillSlot2. A second press of the same button then lets slot2 be picked.
		RobyBoot.Click(select, "btnBuyOrChangeSlot");
		RobyBoot.Click(MessagePopup.instance, "btnOk");
		Assert.True(AppData.bAddSkillSlot2);
		Assert.Equal(10, (int)AppData.nRuby);
		RobyBoot.Click(select, "btnBuyOrChangeSlot");
		RobyBoot.Click(select, "slot2");
		RobyBoot.Click(select, "btnOk");
		// The second preset's slot2 is stored in strSkillSlot6, while slot 1 of the first preset
		// keeps FireBolt.
		Assert.Equal("FireBolt", (string)AppData.strSkillSlot6);
		Assert.Equal("FireBolt", (string)AppData.strSkillSlot1);
	}

	[Fact]
	public void TheAdSlotStaysShutWhenNoAdCanBeShown()
	{
		SkillPopup popup = Open();
		AppData.bOpenSkillADSlot = false;

		RobyBoot.Click(popup, "Right/btm/btnSlot");
		RobyBoot.Click(SkillSelectPopup.instance, "btnAd");
		// With no ad found, bOpenSkillADSlot stays false, the caution shows, and btnAd stays
		// active.
		RobyBoot.Click(MessagePopup.instance, "btnOk");
		Engine.Step();

		Assert.False(AppData.bOpenSkillADSlot);
		Assert.Equal(LocalizedDiscription.GetDiscript("disc_AD_Find_Caution"), SecMessagePopup.instance.txtBody.text);
		Assert.True(SkillSelectPopup.instance.btnAd.activeSelf);
	}
}
