using System.Collections.Generic;
using Play;
using UnityEngine;
using Xunit;

public class PetTests : GameTest
{
	// The stage with the pet equipped (AppData.nPet: PetStates' item ids, Prefabs.PetNames' order): PlayerCtrl.Init makes
	// it (PetBase.CreatePet).
	static PetBase Pet(string _pet, out MainSceneCtrl _main)
	{
		// The pet id is set inside the data callback, so after InitData's defaults and before the
		// first frame builds the player. It is the pet base id plus the name's index in
		// Prefabs.PetNames, so the name must be listed there; an unlisted name gives index -1.
		_main = Arena.Stage(() => AppData.nPet = ItemData.nPetID + System.Array.IndexOf(Prefabs.PetNames, _pet));
		GameObject go = GameObject.FindGameObjectWithTag("Pet");
		Assert.NotNull(go);
		PetBase pet = go.GetComponent<PetBase>();
		// The object tagged "Pet" must be the pet asked for, not another one.
		Assert.Equal(_pet, pet.strName);
		return pet;
	}

	// Each pet stays by the player wherever he goes and shoots the nearest monster (PetBulletCtrl: the player's attack times
	// the pet's normal ratio).
	[Theory]
	[InlineData("FireDragonLv1Pet")]
	[InlineData("IceSpiritLv1Pet")]
	[InlineData("FairyLv1Pet")]
	[InlineData("GoldPigLv1Pet")]
	public void PetsFollowThePlayerAndShootTheNearestMonster(string _pet)
	{
		MainSceneCtrl main;
		PetBase pet = Pet(_pet, out main);
		PlayerCtrl player = Arena.Player(main);
		// Both monsters have speed 0 and 1000 HP, so they never move and any hit shows as lost HP.
		// The far one is about 14.4 units from the start and the near one about 6.7, and moving
		// right only brings the near one closer.
		MonsterBase far = Arena.Spawn(main, "GoblinWrrCtrl", new Vector2(-12f, -8f), 1000f, 0f);
		MonsterBase near = Arena.Spawn(main, "GoblinWrrCtrl", new Vector2(6f, 3f), 1000f, 0f);

		GameObject.Find("VPad").GetComponent<VirtualPad>().OnPad(Vector2.right);
		Engine.Run(1f);
		GameObject.Find("VPad").GetComponent<VirtualPad>().OnRelease();
		// After a second of running, the pet is still about one unit from the player.
		Assert.InRange(Vector2.Distance(pet.transform.position, player.transform.position), 0.9f, 1.1f);
		Assert.Same(near.gameObject, pet.Target);
		Assert.True(Engine.RunUntil(() => near.info.fHP < 1000f, 3f));
		// The far monster is untouched, so the shots went only to the nearest target.
		Assert.Equal(1000f, (float)far.info.fHP);
	}

	// The fire dragons throw a fireball at their target every skill cool time (AppData.GetPetSkillCooltime).
	[Theory]
	[InlineData("FireDragonLv1Pet")]
	[InlineData("FireDragonLv2Pet")]
	[InlineData("FireDragonLv3Pet")]
	public void FireDragonsThrowFireballsAtTheirTarget(string _pet)
	{
		MainSceneCtrl main;
		PetBase pet = Pet(_pet, out main);
		MonsterBase mob = Arena.Spawn(main, "GoblinWrrCtrl", new Vector2(6f, 0f), 1000f, 0f);
		FireDragon_FireBallCtrl ball = null;
		// The wait is one cool time plus half a second, so a first fireball any later than that
		// fails the test.
		Assert.True(Engine.RunUntil(() => (ball = Object.FindObjectOfType<FireDragon_FireBallCtrl>()) != null, AppData.GetPetSkillCooltime(_pet) + 0.5f));
		Assert.Equal(AppData.GetPetSkillRatio(_pet), ball.fRatio);
		// The ball goes inactive once it has hit, and by then the monster has lost HP.
		Assert.True(Engine.RunUntil(() => !ball.gameObject.activeSelf, 3f));
		Assert.True(mob.info.fHP < 1000f);
	}

	// The ice spirits raise a shield on the player every cool time; it takes as many monster shots for him as the spirit's
	// level, then breaks.
	[Theory]
	[InlineData("IceSpiritLv1Pet", 1)]
	[InlineData("IceSpiritLv2Pet", 2)]
	[InlineData("IceSpiritLv3Pet", 3)]
	public void IceSpiritsShieldThePlayerFromTheirLevelOfShots(string _pet, int _shots)
	{
		MainSceneCtrl main;
		PetBase pet = Pet(_pet, out main);
		PlayerCtrl player = Arena.Player(main);
		GameObject shield = null;
		Assert.True(Engine.RunUntil(() => (shield = GameObject.FindGameObjectWithTag("PetsShield")) != null, AppData.GetPetSkillCooltime(_pet) + 0.5f));
		// One more frame lets the shield move onto the player before the two positions are
		// compared.
		Engine.Step();
		Assert.Equal((Vector2)player.transform.position, (Vector2)shield.transform.position);

		float hp = player.info.fHP;
		MonsterBase mage = Arena.Spawn(main, "GoblinWrrCtrl", new Vector2(-15f, 9f), 1000f, 0f);
		for (int i = 0; i < _shots; i++)
		{
			Assert.True(shield.activeSelf);
			// Each shot lands 0.9 units right of the player. After exactly _shots hits the shield
			// is gone, and the player has lost no HP.
			MonsterBulletTests.Shot(mage, "BulletCtrl", (Vector2)player.transform.position + new Vector2(0.9f, 0f));
			Engine.Run(0.1f);
		}
		Assert.False(shield.activeSelf);
		Assert.Equal(hp, (float)player.info.fHP);
	}

	// The fairies heal the hurt player by a share of his full HP (AppData.GetPetSkillRatio) every cool time.
	[Theory]
	[InlineData("FairyLv1Pet")]
	[InlineData("FairyLv2Pet")]
	[InlineData("FairyLv3Pet")]
	public void FairiesHealTheHurtPlayer(string _pet)
	{
		MainSceneCtrl main;
		PetBase pet = Pet(_pet, out main);
		PlayerCtrl player = Arena.Player(main);
		player.info.fMaxHP = 100f;
		player.info.fHP = 10f;
		Assert.True(Engine.RunUntil(() => player.info.fHP > 10f, AppData.GetPetSkillCooltime(_pet) + 0.5f));
		// The heal is cut to a whole number. For example, a ratio of 0.15 on 100 max HP heals 15,
		// taking the player from 10 to 25.
		Assert.Equal(10f + (int)(100f * AppData.GetPetSkillRatio(_pet)), (float)player.info.fHP);
	}

	// The gold pigs shoot three at a time, fanned out.
	[Theory]
	[InlineData("GoldPigLv1Pet")]
	[InlineData("GoldPigLv2Pet")]
	[InlineData("GoldPigLv3Pet")]
	public void GoldPigsShootThreeAtATime(string _pet)
	{
		MainSceneCtrl main;
		PetBase pet = Pet(_pet, out main);
		Arena.Spawn(main, "GoblinWrrCtrl", new Vector2(8f, 0f), 1000f, 0f);
		Assert.True(Engine.RunUntil(() => pet.Bullets.GetUsingCount() > 0, 3f));
		List<GameObject> shots = Arena.Active(pet.Bullets);
		Assert.Equal(3, shots.Count);
		// Different velocities show that the shots are fanned out, not stacked on one line.
		Assert.NotEqual(shots[0].GetComponent<LinearMovable>().velocity, shots[1].GetComponent<LinearMovable>().velocity);
	}
}
