using UnityEngine;
using Xunit;

public class SkillTests : GameTest
{
	// The lobby with the skill shop open on the fire page, the first two fire skills locked.
	static SkillPopup Open()
	{
		RobySceneCtrl roby = RobyBoot.QuietLobby();
		AppData.SetSkillState("FireBolt", 0);
		AppData.SetSkillState("FireBall", 0);
		roby.OnBtnSkill();
		Engine.Step();
		return SkillPopup.instance;
	}

	static SkillButton Skill(SkillPopup _popup, int _tier)
	{
		return _popup.pages[_popup.nCurPage].transform.GetChild(0).GetChild(_tier).GetComponent<SkillButton>();
	}

	[Fact]
	public void ASkillIsUnlockedThenLevelledUpForRunes()
	{
		SkillPopup popup = Open();
		AppData.nRoon = 1000;

		Skill(popup, 0).OnBtnBuyMe();
		SkillUnLockPopup.instance.OnBtnBuy();
		Engine.Run(1.5f);
		Assert.Equal(1, AppData.GetSkillState("FireBolt"));
		Assert.Equal(900, (int)AppData.nRoon);

		popup.SkillLevelup();
		MessagePopup.instance.OnBtnOk();
		Assert.Equal(2, AppData.GetSkillState("FireBolt"));
		Assert.Equal(800, (int)AppData.nRoon);
	}

	[Fact]
	public void SkillsUnlockOnlyAfterThePreviousOneAndLevelUpToFive()
	{
		SkillPopup popup = Open();
		AppData.nRoon = 100000;

		Skill(popup, 1).OnBtnBuyMe();
		SkillUnLockPopup.instance.OnBtnBuy();
		Assert.Equal(0, AppData.GetSkillState("FireBall"));
		Assert.Equal(LocalizedDiscription.GetDiscript("disc_PrevSkill_Caution"), SecMessagePopup.instance.txtBody.text);

		AppData.SetSkillState("FireBolt", 5);
		Skill(popup, 0).OnBtnBuyMe();
		popup.SkillLevelup();
		Assert.Equal(LocalizedDiscription.GetDiscript("disc_MaxUpgrade_Caution"), MessagePopup.instance.txtBody.text);
		Assert.Equal(5, AppData.GetSkillState("FireBolt"));

		AppData.nRoon = 100;
		Skill(popup, 1).OnBtnBuyMe();
		SkillUnLockPopup.instance.OnBtnBuy();
		Assert.Equal(0, AppData.GetSkillState("FireBall"));
		Assert.Equal(100, (int)AppData.nRoon);
	}

	[Fact]
	public void SkillsGoIntoTheSlotsOfBothPresetsAndTheSecondCostsFiftyRuby()
	{
		SkillPopup popup = Open();
		AppData.SetSkillState("FireBolt", 1);
		AppData.nRuby = 60;

		Skill(popup, 0).OnBtnBuyMe();
		popup.OnBtnCurrentSkillSlotReady();
		SkillSelectPopup select = SkillSelectPopup.instance;
		select.OnBtnSlot(0);
		select.OnBtnOk();
		Assert.Equal("FireBolt", (string)AppData.strSkillSlot1);

		popup.OnBtnCurrentSkillSlotReady();
		select.OnBtnBuyOrChangeSlot();
		MessagePopup.instance.OnBtnOk();
		Assert.True(AppData.bAddSkillSlot2);
		Assert.Equal(10, (int)AppData.nRuby);
		select.OnBtnBuyOrChangeSlot();
		select.OnBtnSlot(2);
		select.OnBtnOk();
		Assert.Equal("FireBolt", (string)AppData.strSkillSlot6);
		Assert.Equal("FireBolt", (string)AppData.strSkillSlot1);
	}

	[Fact]
	public void TheAdSlotStaysShutWhenNoAdCanBeShown()
	{
		SkillPopup popup = Open();
		AppData.bOpenSkillADSlot = false;

		popup.OnBtnCurrentSkillSlotReady();
		SkillSelectPopup.instance.OnBtnOpenSkillSlot();
		MessagePopup.instance.OnBtnOk();
		Engine.Step();

		Assert.False(AppData.bOpenSkillADSlot);
		Assert.Equal(LocalizedDiscription.GetDiscript("disc_AD_Find_Caution"), SecMessagePopup.instance.txtBody.text);
		Assert.True(SkillSelectPopup.instance.btnAd.activeSelf);
	}
}
