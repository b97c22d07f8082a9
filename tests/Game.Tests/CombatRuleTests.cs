using UnityEngine;
using Xunit;
using static PetDB.PetDatas;
using static UserInventory.Inventory;

public class CombatRuleTests : GameTest
{
	// The player's power: (base HP + cloth HP + 2 a HP step) * 0.4 + (base attack + weapon attack + 0.1 an attack step) * 3 +
	// (weapon critical + 0.5 a critical step); a hit is a twentieth of it (10 in the tutorial), a skill's hit that times the
	// damage ratio of its step. Nothing to measure: 1.
	[Fact]
	public void DamageComesFromThePowerOfEquipmentAndStatusAndTheSkillsStep()
	{
		MainSceneCtrl main = Arena.Stage(() =>
		{
			ItemStates.liInven.Clear();
			ItemStates.liInven.Add(new InventoryCell { nIdx = 0, nID = ItemData.nWeaponID + 3, Upgrade = 2, nCount = 1, Critical = 1.5f });
			AppData.nWeapon = ItemData.nWeaponID + 3;
			AppData.nWeapon_Idx = 0;
			AppData.nStatusAttackPointStep = 5;
			AppData.nStatusHPStep = 3;
			AppData.nStatusCriticalStep = 2;
		}, "FireBolt");
		PlayerCtrl player = Arena.Player(main);

		// weapon level 0, upgrade 2: 3 + 2 * 0.3
		float power = (20f + 3 * 2) * 0.4f + (4f + 3.6f + 5 * 0.1f) * 3f + 1.5f + 2 * 0.5f;
		Assert.Equal(power, AppData.GetPlayerPower(player.gameObject), 3);
		Assert.Equal(power * 0.05f, AppData.GetPlayerDm(player.gameObject), 3);
		Assert.Equal(1f, AppData.GetPlayerPower(null));
		Assert.Equal(1f, AppData.GetPlayerDm(null));
		// PlayerCtrl.Init put the same into the player: attack, HP, critical share
		Assert.Equal(4f + 3.6f + 0.5f, (float)player.info.fAtt, 3);
		Assert.Equal(20f + 6f, (float)player.info.fMaxHP, 3);
		// The critical share is (1.5 + 2 × 0.5) / 100 = 0.025.
		Assert.Equal(0.025f, (float)player.info.fCritical, 4);

		FireBolt bolt = player.Skills[0].pool[0].GetComponent<FireBolt>();
		bolt.nStep = 2;
		// Step 2 reads DamageRatioSteps[1]: steps count from 1.
		Assert.Equal(AppData.GetPlayerDm(player.gameObject) * bolt.DamageRatioSteps[1], AppData.GetPlayerSkillDm(player.gameObject, bolt), 3);

		AppData.eMainMode = AppData.MAIN_MODE.Main_Tutorial;
		Assert.Equal(10f, AppData.GetPlayerDm(player.gameObject));
		// The mode is put back so later tests play in stage mode.
		AppData.eMainMode = AppData.MAIN_MODE.Main_StageMode;
	}

	// A hit is critical with the player's critical share plus the monster's (a shocked one: all of it), never without a
	// player; a critical hit takes half as much again, and shows in the monster's damage font.
	[Fact]
	public void CriticalHitsFollowThePlayersShareAndTheMonstersAndTakeHalfAgain()
	{
		MainSceneCtrl main = Arena.Stage("FireBolt");
		PlayerCtrl player = Arena.Player(main);
		MonsterBase mob = Arena.Spawn(main, "GoblinWrrCtrl", new Vector2(4f, 0f), 1000f, 0f);
		Arena.Ready(player);

		player.info.fCritical = 0f;
		Assert.False(AppData.IsPlayerCriticalAttack(mob.gameObject, player.gameObject));
		// With no player there is never a critical hit.
		Assert.False(AppData.IsPlayerCriticalAttack(mob.gameObject, null));
		player.info.fCritical = 1f;
		Assert.True(AppData.IsPlayerCriticalAttack(mob.gameObject, player.gameObject));
		// With no monster, the player's share alone decides.
		Assert.True(AppData.IsPlayerCriticalAttack(null, player.gameObject));
		player.info.fCritical = 0f;
		mob.info.fUnCritical = 1f;
		Assert.True(AppData.IsPlayerCriticalAttack(mob.gameObject, player.gameObject));

		FireBolt bolt = player.Skills[0].pool[0].GetComponent<FireBolt>();
		float hit = AppData.GetPlayerSkillDm(player.gameObject, bolt);
		main.skillbuttons[0].onClick.Invoke();
		Assert.True(Engine.RunUntil(() => mob.info.fHP < 1000f, 1f));
		// The fUnCritical of 1 makes this hit critical: 1.5 times the plain hit.
		Assert.Equal(1000f - hit * 1.5f, (float)mob.info.fHP, 3);

		mob.info.fUnCritical = 0f;
		// The skill's cool time passes before the second cast.
		Engine.Run(player.Skills[0].fCoolTime);
		float hp = mob.info.fHP;
		main.skillbuttons[0].onClick.Invoke();
		Assert.True(Engine.RunUntil(() => mob.info.fHP < hp, 1f));
		Assert.Equal(hp - hit, (float)mob.info.fHP, 3);
	}

	// Bosses shrug off every ailment (MonsterBase.SA_*), which land on other monsters one time in ten.
	[Fact]
	public void BossesAreImmuneToEveryAilment()
	{
		MainSceneCtrl main = Arena.Stage();
		PlayerCtrl player = Arena.Player(main);
		MonsterBase boss = Arena.Spawn(main, "BossTreeCtrl", new Vector2(6f, 0f), 1000f, 0f);
		MonsterBase mob = Arena.Spawn(main, "GoblinWrrCtrl", new Vector2(-6f, 0f), 1000f, 0f);
		Assert.True((bool)boss.info.bBoss);
		HitPoint bossHit = boss.transform.Find("HitPoint").GetComponent<HitPoint>();
		HitPoint mobHit = mob.transform.Find("HitPoint").GetComponent<HitPoint>();

		for (var type = StatusAilments.StatusAilmentsType.StatusAilments_Burnning; type < StatusAilments.StatusAilmentsType.StatusAilmentsType_End; type++)
		{
			// Up to 300 tries at one in ten each: all of them fail only about once in 10^13 runs.
			for (int i = 0; i < 300 && !mob.IsStatusAilments(type); i++)
			{
				bossHit.ProcessStatusAilments(player.gameObject, type, 1);
				mobHit.ProcessStatusAilments(player.gameObject, type, 1);
			}
			Assert.True(mob.IsStatusAilments(type));
			Assert.False(boss.IsStatusAilments(type));
		}
		// After 1.1 s, the ailments have hurt the monster and not the boss.
		Engine.Run(1.1f);
		Assert.Equal(1000f, (float)boss.info.fHP);
		Assert.True(mob.info.fHP < 1000f);
	}

	// A pet's skill ratio grows with its step; its cool time shrinks with its step and its cool-down add-on (up to a fifth);
	// its add-ons give tenths of extra attack and of faster shots. A pet not owned has none of it. A pet's shot hurts by the
	// player's attack times its normal ratio and its attack add-on.
	[Fact]
	public void PetBonusesComeFromTheirStepAndAddOns()
	{
		// Emptied so that GoldPigLv2Pet is the only pet owned; the finally block restores the
		// table.
		AppData.liPets.Clear();
		try
		{
			AppData.SetPetInfo("GoldPigLv2Pet", new PetData
			{
				nLevel = 2, nStep = 3, fNormalRatio = 0.5f, fSkillRatio = 0.2f, fSkillRatioStep = 0.005f, fCooltime = 10f, fCooltimeStep = 0.5f,
				nAddCooldownStep = 5, nAddAttackStep = 4, nAddNormalRatioStep = 10,
			});
			// 0.2 + 3 × 0.005 = 0.215.
			Assert.Equal(0.215f, AppData.GetPetSkillRatio("GoldPigLv2Pet"), 4);
			// 10 − 3 × 0.5 = 8.5. Five cool-down steps take a tenth off: 8.5 × 0.9 = 7.65.
			Assert.Equal(8.5f, AppData.GetPetSkillCooltime("GoldPigLv2Pet", false), 4);
			Assert.Equal(8.5f * 0.9f, AppData.GetPetSkillCooltime("GoldPigLv2Pet"), 4);
			// 4 attack steps give 0.4, and 10 faster-shot steps give 1.
			Assert.Equal(0.4f, AppData.GetPetAddAttackRatio("GoldPigLv2Pet"), 4);
			Assert.Equal(1f, AppData.GetPetAddNormalAttackRatio("GoldPigLv2Pet"), 4);
			// FairyLv1Pet was never set, so everything reads 0.
			Assert.Equal(0f, AppData.GetPetSkillRatio("FairyLv1Pet"));
			Assert.Equal(0f, AppData.GetPetSkillCooltime("FairyLv1Pet"));
			Assert.Equal(0f, AppData.GetPetAddAttackRatio("FairyLv1Pet"));

			PetData data = AppData.GetPetInfo("GoldPigLv2Pet");
			MainSceneCtrl main = Arena.Stage(() =>
			{
				// The pet's data, read before, is set again inside the stage's setup, so the stage
				// starts with it.
				AppData.SetPetInfo("GoldPigLv2Pet", data);
				AppData.nPet = ItemData.nPetID + System.Array.IndexOf(Play.Prefabs.PetNames, "GoldPigLv2Pet");
			});
			PlayerCtrl player = Arena.Player(main);
			PetBase pet = GameObject.FindGameObjectWithTag("Pet").GetComponent<PetBase>();
			MonsterBase mob = Arena.Spawn(main, "GoblinWrrCtrl", new Vector2(5f, 0f), 1000f, 0f);
			Assert.True(Engine.RunUntil(() => mob.info.fHP < 1000f, 2f));
			// One shot is attack × 0.5 normal ratio × (1 + 0.4 attack add-on).
			float shot = (float)player.info.fAtt * 0.5f * 1.4f;
			float lost = 1000f - mob.info.fHP;
			// The HP lost must be a whole number of shots.
			Assert.Equal(System.Math.Round(lost / shot) * shot, lost, 2);
		}
		finally
		{
			// the pet table is the boot's, shared by the run
			PetDB.InitPetInfos();
		}
	}
}
