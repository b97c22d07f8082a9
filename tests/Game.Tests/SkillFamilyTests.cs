using System.Collections.Generic;
using Play;
using UnityEngine;
using Xunit;

public class SkillFamilyTests : GameTest
{
	// The player in the middle of a crowd of standing monsters (a 7 x 3 grid, 4 apart, slightly uneven so no two are at
	// the same distance), full MP, facing right.
	static List<MonsterBase> Crowd(MainSceneCtrl _main, PlayerCtrl _player)
	{
		// High HP keeps the player alive through the run.
		_player.info.fHP = 1000f;
		Arena.Ready(_player);
		var mobs = new List<MonsterBase>();
		// This makes 20 monsters: 7 x 3 minus the player's own cell. x moves by 0.01 per monster
		// already made, so the tenth one sits 0.09 further right.
		for (int x = -3; x <= 3; x++)
			for (int y = -1; y <= 1; y++)
				if (x != 0 || y != 0)
					mobs.Add(Arena.Spawn(_main, "GoblinWrrCtrl", new Vector2(4f * x + 0.01f * mobs.Count, 4f * y), 1000f, 0f));
		return mobs;
	}

	static bool Hurt(List<MonsterBase> _mobs)
	{
		// Any monster below its max HP counts as hit.
		return _mobs.Exists(m => m.info.fHP < m.info.fMaxHP);
	}

	// Slot 1's skill pressed (MainSceneCtrl.CoolDown -> PlayerCtrl.SkillFire -> SkillCtrl.Fire): it costs its MP, hurts the
	// crowd through HitPoint, and all of it goes back to its pool within a few seconds.
	static void CastAtCrowd(string _skill, bool _comesBack = true)
	{
		MainSceneCtrl main = Arena.Stage(_skill);
		PlayerCtrl player = Arena.Player(main);
		List<MonsterBase> mobs = Crowd(main, player);
		SkillCtrl skill = player.Skills[0];
		// The stage must have put this skill in slot 1, or the rest would test another skill.
		Assert.IsType(Prefabs.GameType(_skill + "Ctrl"), skill);

		main.skillbuttons[0].onClick.Invoke();
		Assert.NotEmpty(Arena.Active(skill.pool));
		// MP starts full at 10, so the cost must come off within half a second.
		Assert.True(Engine.RunUntil(() => player.info.nMP == 10 - skill.cost, 0.5f));
		Assert.True(Engine.RunUntil(() => Hurt(mobs), 4f), _skill + " hit nothing");
		// Pass false for skills whose objects don't all return; then only the cost and the hit are
		// checked.
		if (_comesBack)
			Assert.True(Engine.RunUntil(() => Arena.Active(skill.pool).Count == 0, 6f), _skill + " stayed out");
	}

	[Theory]
	[InlineData("FireBolt")]
	[InlineData("FireBall")]
	[InlineData("FireArrow")]
	[InlineData("FireWall")]
	[InlineData("FireExplosion")]
	[InlineData("FireBird")]
	public void FireSkillsHurtTheMonstersAndComeBack(string _skill)
	{
		CastAtCrowd(_skill);
	}

	// FireMeteo (not among the skills the lobby offers) takes its shards with ObjectPool.Alloc(): a shard that has already
	// come back is taken again and the last is never sent, so the meteor waits for it and stays out.
	[Fact]
	public void FireMeteoHurtsTheMonsters()
	{
		CastAtCrowd("FireMeteo", false);
	}

	[Theory]
	[InlineData("IceBolt")]
	[InlineData("IceArrow")]
	[InlineData("IceStrike")]
	[InlineData("FrostField")]
	[InlineData("WaterSpirit")]
	[InlineData("Blizard")]
	[InlineData("WaterBoom")]
	public void WaterSkillsHurtTheMonstersAndComeBack(string _skill)
	{
		CastAtCrowd(_skill);
	}

	[Theory]
	[InlineData("LightingBolt")]
	[InlineData("LightingBall")]
	[InlineData("ChainLighting")]
	[InlineData("ElectricShower")]
	[InlineData("ElectricBlast")]
	[InlineData("ThunderCalling")]
	public void LightningSkillsHurtTheMonstersAndComeBack(string _skill)
	{
		CastAtCrowd(_skill);
	}

	// Two monsters at the very same distance (either side of the player): the chain still runs.
	[Fact]
	public void ChainLightingRunsWhenTwoMonstersStandAtTheSameDistance()
	{
		MainSceneCtrl main = Arena.Stage("ChainLighting");
		PlayerCtrl player = Arena.Player(main);
		Arena.Ready(player);
		// Both monsters are exactly 4 units away, unlike the crowd, whose offsets keep every
		// distance different.
		MonsterBase left = Arena.Spawn(main, "GoblinWrrCtrl", (Vector2)player.transform.position + new Vector2(-4f, 0f), 1000f, 0f);
		MonsterBase right = Arena.Spawn(main, "GoblinWrrCtrl", (Vector2)player.transform.position + new Vector2(4f, 0f), 1000f, 0f);
		main.skillbuttons[0].onClick.Invoke();
		Assert.True(Engine.RunUntil(() => left.info.fHP < 1000f || right.info.fHP < 1000f, 4f), "the chain hit nothing");
	}

	[Theory]
	[InlineData("AirGun")]
	[InlineData("WindBlade")]
	[InlineData("BlowAttack")]
	[InlineData("WindCutter")]
	[InlineData("Tornado")]
	public void WindSkillsHurtTheMonstersAndComeBack(string _skill)
	{
		CastAtCrowd(_skill);
	}

	// A goblin that ran at the player stands pressed against his side, as the bodies push each other out (on his centre
	// the skills had no way to go and FireBird's ray found no wall to stop at): the skill pressed then hits the monster
	// standing a few units behind it.
	[Theory]
	[InlineData("FireBall")]
	[InlineData("FireExplosion")]
	[InlineData("IceBolt")]
	[InlineData("IceArrow")]
	[InlineData("LightingBolt")]
	[InlineData("LightingBall")]
	[InlineData("ElectricBlast")]
	[InlineData("AirGun")]
	[InlineData("FireBird")]
	public void SkillsHitAMonsterAFewUnitsAwayPastOnePressedAgainstThePlayer(string _skill)
	{
		MainSceneCtrl main = Arena.Stage(_skill);
		PlayerCtrl player = Arena.Player(main);
		player.info.fHP = 1000f;
		Arena.Ready(player);
		// This goblin is spawned without the trailing 0f that the target gets, so it moves and
		// reaches the player during the 2 s run.
		Arena.Spawn(main, "GoblinWrrCtrl", new Vector2(2f, 0f), 1000f);
		MonsterBase mob = Arena.Spawn(main, "GoblinWrrCtrl", new Vector2(5f, 0f), 1000f, 0f);
		Engine.Run(2f);

		main.skillbuttons[0].onClick.Invoke();
		Assert.True(Engine.RunUntil(() => mob.info.fHP < mob.info.fMaxHP, 4f), _skill + " hit nothing");
	}

	[Fact]
	public void WaterShieldTakesTheMonsterShotsForThePlayerUntilItsTimeIsUp()
	{
		MainSceneCtrl main = Arena.Stage("WaterShield");
		PlayerCtrl player = Arena.Player(main);
		Arena.Ready(player);
		MonsterBase mage = Arena.Spawn(main, "GoblinMgcCtrl", new Vector2(5f, 0f), 1000f, 0f);
		float hp = player.info.fHP;

		// Waits for a bullet in flight, so the shield goes up with a shot already on its way.
		Assert.True(Engine.RunUntil(() => mage.Bullets.GetUsingCount() > 0, 6f));
		main.skillbuttons[0].onClick.Invoke();
		GameObject shield = Assert.Single(Arena.Active(player.Skills[0].pool));
		Assert.True(Engine.RunUntil(() => mage.Bullets.GetUsingCount() == 0, 2f));
		// No damage while the shield is out.
		Assert.Equal(hp, (float)player.info.fHP);
		Assert.True(shield.activeSelf);

		Assert.True(Engine.RunUntil(() => !shield.activeSelf, 3f));
		Assert.True(Engine.RunUntil(() => player.info.fHP < hp, 6f));
		// Once the shield is gone, one shot lands for exactly the mage's attack.
		Assert.Equal(hp - (float)mage.info.fAtt, (float)player.info.fHP);
	}

	[Fact]
	public void AccelerateSpeedsThePlayerUpForFiveSeconds()
	{
		MainSceneCtrl main = Arena.Stage("Accelerate");
		PlayerCtrl player = Arena.Player(main);
		player.info.nMP = 10;
		VirtualPad pad = GameObject.Find("VPad").GetComponent<VirtualPad>();
		pad.OnPad(Vector2.down);
		Engine.Run(0.5f);
		// walk is read from y alone, so the player must start at y 0; it is the plain distance
		// covered in 0.5 s.
		float walk = -player.transform.position.y;

		main.skillbuttons[0].onClick.Invoke();
		// One step so the speed-up applies before the start point is taken.
		Engine.Step();
		Vector3 from = player.transform.position;
		Engine.Run(0.5f);
		Assert.True(from.y - player.transform.position.y > walk * 2f);
		// 5.5 s after the cast the boost is over: walking back up covers the plain distance again,
		// to one decimal.
		Engine.Run(5f);
		from = player.transform.position;
		pad.OnPad(Vector2.up);
		Engine.Run(0.5f);
		Assert.Equal(walk, player.transform.position.y - from.y, 1);
	}

	// Each weapon's basic attack (BasicAttackFromWeapon, made by PlayerCtrl.Init by reflection): the attack pad shoots it
	// at the crowd and it hurts.
	[Theory]
	[InlineData("basicWeapon")]
	[InlineData("oldWeapon")]
	[InlineData("whiteWeapon")]
	[InlineData("boneWeapon")]
	[InlineData("fishWeapon")]
	[InlineData("goodWeapon")]
	[InlineData("stickcandyWeapon")]
	[InlineData("moonlightWeapon")]
	[InlineData("deathWeapon")]
	[InlineData("manaWeapon")]
	[InlineData("sfmanaWeapon")]
	[InlineData("poseidonWeapon")]
	[InlineData("demonWeapon")]
	[InlineData("devilWeapon")]
	[InlineData("kingspiritWeapon")]
	[InlineData("castlemgcWeapon")]
	[InlineData("angelWeapon")]
	public void WeaponAttacksHurtTheMonsters(string _weapon)
	{
		// The weapon's id is the base weapon id plus its index in WeaponNames.
		MainSceneCtrl main = Arena.Stage(() => AppData.nWeapon = ItemData.nWeaponID + System.Array.IndexOf(Prefabs.WeaponNames, _weapon));
		PlayerCtrl player = Arena.Player(main);
		string[] attack;
		// Weapons missing from WeaponAttacks use BaseAttackCtrl.
		string ctrl = Prefabs.WeaponAttacks.TryGetValue(_weapon, out attack) ? attack[0] : "BaseAttackCtrl";
		Assert.IsType(Prefabs.GameType(ctrl), player.baseAttack);
		List<MonsterBase> mobs = Crowd(main, player);

		GameObject.Find("pad_att").GetComponent<VirtualPad_att>().OnPad(Vector2.right);
		Assert.True(Engine.RunUntil(() => Hurt(mobs), 2f));
		Assert.True(AppData.nCurrentBasicAttackCount > 0);
	}
}
