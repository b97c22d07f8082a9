/*
 * Checks what each status ailment does to a goblin warrior spawned in an arena stage: burn's
 * damage over time, freeze holding it still, slow and faint halving its speed, and shock turning
 * hits critical. Each test spawns the monster, lands the ailment through Afflict, runs the engine
 * clock past the ailment's time and checks that it has cleared. EffectOn reads whether the
 * ailment's effect object under the monster's GetStatusAilments is showing.
 */
using UnityEngine;
using Xunit;

public class StatusAilmentTests : GameTest
{
	// A skill's ailment (HitPoint.ProcessStatusAilments -> MonsterBase.SA_*) lands one time in ten: the hit is repeated
	// until it does.
	static void Afflict(MonsterBase _mob, PlayerCtrl _player, StatusAilments.StatusAilmentsType _type, int _level = 1)
	{
		HitPoint hit = _mob.transform.Find("HitPoint").GetComponent<HitPoint>();
		// The 300-try cap keeps the loop finite; if the ailment never lands, the assert below
		// fails instead of the test hanging.
		for (int i = 0; i < 300 && !_mob.IsStatusAilments(_type); i++)
			hit.ProcessStatusAilments(_player.gameObject, _type, _level);
		Assert.True(_mob.IsStatusAilments(_type));
	}

	static bool EffectOn(MonsterBase _mob, string _effect)
	{
		// Transform.Find returns null for a missing child, so a wrong effect name fails here with
		// a null reference rather than a false.
		return _mob.GetStatusAilments().transform.Find(_effect).gameObject.activeSelf;
	}

	[Fact]
	public void BurnTakesAThirdOfAHitEverySecondForFiveSeconds()
	{
		MainSceneCtrl main = Arena.Stage();
		PlayerCtrl player = Arena.Player(main);
		// The arguments are the spawn place, 100 HP and a run speed of 0, so the monster stays put
		// while only its HP changes.
		MonsterBase mob = Arena.Spawn(main, "GoblinWrrCtrl", new Vector2(8f, 0f), 100f, 0f);
		// Each burn tick takes 0.3 of the player's damage: with damage 10, a tick is 3, so HP is
		// 94 after 2.1 s and 85 after 5 more.
		float tick = AppData.GetPlayerDm(player.gameObject) * 0.3f;

		Afflict(mob, player, StatusAilments.StatusAilmentsType.StatusAilments_Burnning);
		Assert.True(EffectOn(mob, "SA_Burn_Effect"));
		// 2.1 s takes in the ticks at 1 s and 2 s but not the one at 3 s.
		Engine.Run(2.1f);
		Assert.Equal(100f - 2 * tick, (float)mob.info.fHP, 3);
		Engine.Run(3f);
		Assert.Equal(100f - 5 * tick, (float)mob.info.fHP, 3);
		Assert.False(mob.IsStatusAilments(StatusAilments.StatusAilmentsType.StatusAilments_Burnning));
		Assert.False(EffectOn(mob, "SA_Burn_Effect"));
	}

	[Fact]
	public void FreezeHoldsTheMonsterStillThenLetsItGo()
	{
		MainSceneCtrl main = Arena.Stage();
		PlayerCtrl player = Arena.Player(main);
		MonsterBase mob = Arena.Spawn(main, "GoblinWrrCtrl", new Vector2(8f, 0f), 100f, 2f);
		// The half second lets the goblin start moving, so a still position afterwards comes from
		// the freeze.
		Engine.Run(0.5f);

		Afflict(mob, player, StatusAilments.StatusAilmentsType.StatusAilments_Freezing, 3);
		Vector3 held = mob.transform.position;
		Assert.True(EffectOn(mob, "SA_Freeze_Effect"));
		Engine.Run(2f);
		Assert.Equal(held, mob.transform.position);
		Assert.False(mob.GetComponent<Animator>().enabled);
		// frozen monsters are not aimed at
		Assert.Null(player.FindMonster_ByDistance());

		// 2.5 s in total after the hit: the level-3 freeze ends between 2 and 2.5 s.
		Engine.Run(0.5f);
		Assert.False(mob.IsStatusAilments(StatusAilments.StatusAilmentsType.StatusAilments_Freezing));
		Assert.True(mob.GetComponent<Animator>().enabled);
		Assert.True(Engine.RunUntil(() => Vector2.Distance(held, mob.transform.position) > 0.5f, 4f));
	}

	[Fact]
	public void SlowAndFaintHalveTheSpeedForTheirTime()
	{
		MainSceneCtrl main = Arena.Stage();
		PlayerCtrl player = Arena.Player(main);
		MonsterBase mob = Arena.Spawn(main, "GoblinWrrCtrl", new Vector2(8f, 0f), 100f, 2f);

		Afflict(mob, player, StatusAilments.StatusAilmentsType.StatusAilments_Slow, 2);
		// Run speed 2 halved by the slow gives 1; the same halving is checked for faint below.
		Assert.Equal(1f, (float)mob.info.fRunSpeed, 3);
		Assert.True(EffectOn(mob, "SA_Slow_Effect"));
		Engine.Run(3.3f);
		Assert.False(mob.IsStatusAilments(StatusAilments.StatusAilmentsType.StatusAilments_Slow));
		Assert.Equal(2f, (float)mob.info.fRunSpeed, 3);
		Assert.False(EffectOn(mob, "SA_Slow_Effect"));

		Afflict(mob, player, StatusAilments.StatusAilmentsType.StatusAilments_Fainting);
		Assert.Equal(1f, (float)mob.info.fRunSpeed, 3);
		Engine.Run(3.1f);
		Assert.False(mob.IsStatusAilments(StatusAilments.StatusAilmentsType.StatusAilments_Fainting));
		Assert.Equal(2f, (float)mob.info.fRunSpeed, 3);
	}

	[Fact]
	public void ShockMakesEveryHitOnTheMonsterCritical()
	{
		MainSceneCtrl main = Arena.Stage();
		PlayerCtrl player = Arena.Player(main);
		// With no critical chance of its own, any critical hit after the shock comes from the
		// ailment, and 20 checks in a row rule out luck.
		player.info.fCritical = 0f;
		MonsterBase mob = Arena.Spawn(main, "GoblinWrrCtrl", new Vector2(8f, 0f), 100f, 0f);
		Assert.False(AppData.IsPlayerCriticalAttack(mob.gameObject, player.gameObject));

		Afflict(mob, player, StatusAilments.StatusAilmentsType.StatusAilments_ElectricShock, 5);
		Assert.True(EffectOn(mob, "SA_Electric_Effect"));
		for (int i = 0; i < 20; i++)
			Assert.True(AppData.IsPlayerCriticalAttack(mob.gameObject, player.gameObject));
		Engine.Run(2.1f);
		Assert.False(AppData.IsPlayerCriticalAttack(mob.gameObject, player.gameObject));
		Assert.False(EffectOn(mob, "SA_Electric_Effect"));
	}
}
