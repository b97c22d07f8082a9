using UnityEngine;
using Xunit;

public class MonsterFamilyTests : GameTest
{
	// A monster of the class put into the stage as a wave puts it (MonsterBase.Init): its patterns move it and turn it to
	// attack (info.nState 2: a swing, which the animation would carry to the player, or a shot) or hurt the player; hit down
	// through its HitPoint it dies (MonsterBase.Death -> ProcDeath -> ImDie): gone, its coin dropped where it fell, one more
	// kill and its coins times the player's gold ratio in the stage's gold.
	static void ActsThenDiesForItsGold(string _type)
	{
		MainSceneCtrl main = Arena.Stage();
		PlayerCtrl player = Arena.Player(main);
		player.info.fHP = 1000f;
		Vector2 from = new Vector2(4f, 1f);
		MonsterBase mob = Arena.Spawn(main, _type, from, 30f, 2f, 1f, 5);
		bool attacked = false;
		// "attacked" keeps an attack seen in any frame, even once nState has moved on; the monster
		// must also have moved more than 0.5 from where it began.
		Assert.True(Engine.RunUntil(() => (attacked |= mob.info.nState == 2 || player.info.fHP < 1000f)
		                                  && Vector2.Distance(from, mob.transform.position) > 0.5f, 8f), _type + " did not act");

		// Read before the hit, so only this kill's gold is counted.
		int gold = AppData.nGoldInStage;
		mob.transform.Find("HitPoint").GetComponent<HitPoint>().ProcessHit(player.gameObject, 30f);
		Assert.True(Engine.RunUntil(() => !mob.gameObject.activeSelf, 3f), _type + " did not die");
		Assert.Equal(1, (int)player.info.nCurrentKillCount);
		// The 5 given to Spawn times the gold ratio, cut to a whole number: a ratio of 1.5 gives
		// 7.
		Assert.Equal(gold + (int)(5 * (float)player.info.fGoldRatio), (int)AppData.nGoldInStage);
		GameObject coin = Assert.Single(Arena.Active(main.Coins));
		// The coin lies where the monster fell, not where it began.
		Assert.Equal((Vector2)mob.transform.position, (Vector2)coin.transform.position);
	}

	[Theory]
	[InlineData("GoblinWrrCtrl")]
	[InlineData("GoblinNgtCtrl")]
	[InlineData("OrcWrrCtrl")]
	[InlineData("OrcNgtCtrl")]
	[InlineData("SkeletonWrr2Ctrl")]
	[InlineData("SpecterWrrCtrl")]
	[InlineData("LizardWrrCtrl")]
	[InlineData("TrollWrrCtrl")]
	[InlineData("GoblinChpCtrl")]
	[InlineData("OrcChpCtrl")]
	[InlineData("MermanWrrCtrl")]
	[InlineData("BerserkerZombieCtrl")]
	[InlineData("SkeletonWrrCtrl")]
	[InlineData("RedOrcWrrCtrl")]
	[InlineData("MinotaursCtrl")]
	[InlineData("Minotaurs2Ctrl")]
	[InlineData("WyvernCtrl")]
	[InlineData("LavaGolemCtrl")]
	public void MeleeMonstersCloseInStrikeAndDie(string _type)
	{
		ActsThenDiesForItsGold(_type);
	}

	[Theory]
	[InlineData("GoblinArcCtrl")]
	[InlineData("GoblinArc2Ctrl")]
	[InlineData("OrcArcCtrl")]
	[InlineData("OrcArc2Ctrl")]
	[InlineData("SkeletonArcCtrl")]
	[InlineData("HarpyCtrl")]
	[InlineData("Harpy2Ctrl")]
	[InlineData("Harpy3Ctrl")]
	[InlineData("BigBeeCtrl")]
	[InlineData("BigBee2Ctrl")]
	[InlineData("BigBee3Ctrl")]
	[InlineData("FireBearCtrl")]
	[InlineData("StoneGolemCtrl")]
	[InlineData("GryphonCtrl")]
	[InlineData("CrapmanCtrl")]
	[InlineData("DropBugCtrl")]
	public void ArchersAndShootersShootAndDie(string _type)
	{
		ActsThenDiesForItsGold(_type);
	}

	[Theory]
	[InlineData("GoblinMgcCtrl")]
	[InlineData("GoblinMgc2Ctrl")]
	[InlineData("OrcMgcCtrl")]
	[InlineData("OrcMgc2Ctrl")]
	[InlineData("SkeletonMgcCtrl")]
	[InlineData("SpecterMgcCtrl")]
	[InlineData("TrollMgcCtrl")]
	[InlineData("TrollMgc2Ctrl")]
	[InlineData("OgreCtrl")]
	[InlineData("Ogre2Ctrl")]
	[InlineData("Ogre3Ctrl")]
	[InlineData("SeerCtrl")]
	[InlineData("MermanMgcCtrl")]
	[InlineData("MermanSprCtrl")]
	[InlineData("LizardSprCtrl")]
	[InlineData("FallenMgcCtrl")]
	[InlineData("FallenFireMgcCtrl")]
	[InlineData("DragonianCtrl")]
	[InlineData("Dragonian2Ctrl")]
	[InlineData("DragonPrayerCtrl")]
	[InlineData("DragonPrayer2Ctrl")]
	[InlineData("FireSpiritCtrl")]
	[InlineData("FireSpirit2Ctrl")]
	[InlineData("BeholderCtrl")]
	[InlineData("Beholder2Ctrl")]
	[InlineData("RockSpiritCtrl")]
	[InlineData("RedOrcMgcCtrl")]
	public void CastersCastAndDie(string _type)
	{
		ActsThenDiesForItsGold(_type);
	}

	// With the player inside its detection range (2, MonsterBase.Init) a shooter keeps acting: its shots hurt him and, if it
	// is one that runs away or closes in, it moves (its detection check lets the pattern it started run to its end).
	[Theory]
	[InlineData("OrcMgcCtrl", true)]
	[InlineData("OrcMgc2Ctrl", true)]
	[InlineData("DragonianCtrl", true)]
	[InlineData("FallenFireMgcCtrl", true)]
	[InlineData("TrollMgcCtrl", true)]
	[InlineData("BigBeeCtrl", true)]
	[InlineData("BigBee3Ctrl", true)]
	[InlineData("RedOrcMgcCtrl", true)]
	[InlineData("SkeletonMgcCtrl", true)]
	[InlineData("SpecterMgcCtrl", true)]
	[InlineData("FireBearCtrl", false)]
	[InlineData("TrollWrrCtrl", false)]
	[InlineData("SkeletonWrrCtrl", false)]
	[InlineData("WyvernCtrl", false)]
	public void ShootersWithThePlayerInRangeKeepShootingHim(string _type, bool _moves)
	{
		MainSceneCtrl main = Arena.Stage();
		PlayerCtrl player = Arena.Player(main);
		player.info.fHP = 1000f;
		// 1.5 from the player, inside the detection range of 2.
		Vector2 from = new Vector2(1.5f, 0f);
		MonsterBase mob = Arena.Spawn(main, _type, from, 30f, 0.5f, 1f, 5);
		Assert.True(Engine.RunUntil(() => mob.info.bDetected, 1f), _type + " did not see the player");
		// Starts true for those that don't move, so for them only the damage is waited for.
		bool moved = !_moves;
		Assert.True(Engine.RunUntil(() => (moved |= Vector2.Distance(from, mob.transform.position) > 0.5f) && player.info.fHP < 1000f, 10f),
		            _type + " stopped acting");
	}

	// A monster the player stands next to (inside its detect range) reacts, shooting or backing off, and lets that run
	// to its end: it does not freeze on the spot, and it backs off again and again.
	[Theory]
	[InlineData("OgreCtrl")]
	[InlineData("Ogre2Ctrl")]
	[InlineData("Ogre3Ctrl")]
	[InlineData("OrcArcCtrl")]
	[InlineData("OrcArc2Ctrl")]
	[InlineData("GoblinArcCtrl")]
	[InlineData("GoblinArc2Ctrl")]
	[InlineData("FireSpiritCtrl")]
	[InlineData("FireSpirit2Ctrl")]
	[InlineData("DragonPrayerCtrl")]
	[InlineData("DragonPrayer2Ctrl")]
	[InlineData("Dragonian2Ctrl")]
	[InlineData("OrcMgcCtrl")]
	[InlineData("DragonianCtrl")]
	[InlineData("FallenFireMgcCtrl")]
	[InlineData("TrollMgcCtrl")]
	[InlineData("BigBeeCtrl")]
	[InlineData("BigBee3Ctrl")]
	[InlineData("RedOrcMgcCtrl")]
	[InlineData("SpecterMgcCtrl")]
	public void MonstersThePlayerStandsNearKeepActing(string _type)
	{
		MainSceneCtrl main = Arena.Stage();
		PlayerCtrl player = Arena.Player(main);
		player.info.fHP = 1000f;
		// 1.5 to the right and 0.3 up, next to the player.
		Vector2 from = (Vector2)player.transform.position + new Vector2(1.5f, 0.3f);
		MonsterBase mob = Arena.Spawn(main, _type, from, 1000f, 2f, 1f, 5);
		Assert.True(Engine.RunUntil(() => mob.info.bRunAway, 5f), _type + " did not back off");
		// RunUntil must fail: bRunAway stays set for the whole second.
		Assert.False(Engine.RunUntil(() => !mob.info.bRunAway, 1f), _type + " was cut short backing off");
		Assert.True(Engine.RunUntil(() => Vector2.Distance(from, mob.transform.position) > 1f, 5f), _type + " froze next to the player");
		int runs = 0;
		bool running = true;
		// Counts each new start of a back-off. "running" starts true, so the one already seen
		// doesn't count and two more are needed.
		Assert.True(Engine.RunUntil(() => { if (mob.info.bRunAway && !running) runs++; running = mob.info.bRunAway; return runs >= 2; }, 25f),
		            _type + " backed off again " + runs + " times");
	}

	// A shooter with the player inside its detect range still shoots (its detect check must not cut its shot short).
	[Theory]
	[InlineData("BigBee2Ctrl")]
	[InlineData("HarpyCtrl")]
	[InlineData("Harpy2Ctrl")]
	[InlineData("Harpy3Ctrl")]
	public void ShootersShootAtAPlayerInTheirRange(string _type)
	{
		MainSceneCtrl main = Arena.Stage();
		PlayerCtrl player = Arena.Player(main);
		player.info.fHP = 1000f;
		MonsterBase mob = Arena.Spawn(main, _type, (Vector2)player.transform.position + new Vector2(1.5f, 0f), 30f, 2f, 1f, 5);
		Assert.True(Engine.RunUntil(() => Arena.Active(mob.Bullets).Count > 0, 8f), _type + " never shot");
	}

	// A swordsman that reaches the player plays its swing sound (a 1 s clip) through once, not again each frame, and keeps attacking.
	[Theory]
	[InlineData("GoblinWrrCtrl", "sfx_mon_cut_01")]
	[InlineData("GoblinNgtCtrl", "sfx_mon_cut_01")]
	[InlineData("SpecterWrrCtrl", "sfx_mon_cut_01")]
	[InlineData("LizardWrrCtrl", "sfx_mon_spin_01")]
	[InlineData("OrcWrrCtrl", "sfx_mon_cut_01")]
	[InlineData("OrcNgtCtrl", "sfx_mon_cut_01")]
	[InlineData("RedOrcWrrCtrl", "sfx_mon_scratch_01")]
	public void SwordsmenPlayTheirSwingSoundOnceAndKeepAttacking(string _type, string _sound)
	{
		MainSceneCtrl main = Arena.Stage();
		PlayerCtrl player = Arena.Player(main);
		player.info.fHP = 1000f;
		MonsterBase mob = Arena.Spawn(main, _type, (Vector2)player.transform.position + new Vector2(1.5f, 0f), 30f, 2f, 1f, 5);
		Assert.True(Engine.RunUntil(() => SoundManager.Instance.IsPlaying(_sound), 3f));
		// The clip lasts 1 s; 3 s later it would only still be playing if it had been started
		// again.
		Engine.Run(3f);
		Assert.True((bool)mob.info.bDetected);
		Assert.False(SoundManager.Instance.IsPlaying(_sound), _type + " restarts its sound each frame");
		// Still in its attack state (2) with the player in reach.
		Assert.Equal(2, (int)mob.info.nState);
	}

	// A monster with no shots hurts by its swing: its weapon hits the player it reaches while it attacks.
	[Fact]
	public void AGoblinsSwingHurtsThePlayerItReaches()
	{
		MainSceneCtrl main = Arena.Stage();
		PlayerCtrl player = Arena.Player(main);
		float hp = player.info.fHP;
		Arena.Spawn(main, "GoblinWrrCtrl", new Vector2(3f, 0f), 30f, 2f, 3f, 5);
		// Exactly the 3 given to Spawn: one swing's worth. A second hit landing in the same frame
		// would skip past this value.
		Assert.True(Engine.RunUntil(() => player.info.fHP == hp - 3f, 8f));
	}

	[Fact]
	public void TongsBugGoesForThePlayerAndDies()
	{
		ActsThenDiesForItsGold("TongsBugCtrl");
	}

	// The bomb bug runs at the player and blows itself up (BombProc): its blast of shots hurts him, and it dies for its gold.
	[Fact]
	public void BombBugBlowsItselfUpAtThePlayer()
	{
		MainSceneCtrl main = Arena.Stage();
		PlayerCtrl player = Arena.Player(main);
		player.info.fHP = 1000f;
		MonsterBase bug = Arena.Spawn(main, "BombBugCtrl", new Vector2(4f, 1f), 30f, 2f, 1f, 5);

		Assert.True(Engine.RunUntil(() => !bug.gameObject.activeSelf, 8f));
		// The bug is gone first; its blast of shots reaches the player after.
		Assert.True(Engine.RunUntil(() => player.info.fHP < 1000f, 2f));
		Assert.Equal(1, (int)player.info.nCurrentKillCount);
		// No value is read before: a new stage's gold starts at 0 here.
		Assert.Equal((int)(5 * (float)player.info.fGoldRatio), (int)AppData.nGoldInStage);
	}

	// The daily dungeon's gold goblins wander about; one hit down counts a kill for the dungeon, goes back to its pool and
	// another comes back five seconds later.
	[Fact]
	public void GoldGoblinsWanderAndComeBackFiveSecondsAfterEachKill()
	{
		StagePlay.Boot();
		AppData.eMainMode = AppData.MAIN_MODE.Main_DayDungeon_gold;
		Engine.LoadScene("daydungeon");
		Engine.Step();
		DayDungeonSceneCtrl dd = GameObject.Find("DayDungeonScene").GetComponent<DayDungeonSceneCtrl>();
		// The daily dungeon keeps 12 gold goblins out at once.
		Assert.True(Engine.RunUntil(() => dd.Monsters.GetUsingCount() == 12, 4f));
		GoldGoblinCtrl goblin = dd.Monsters.Get(0).GetComponent<GoldGoblinCtrl>();
		Vector3 from = goblin.transform.position;
		Assert.True(Engine.RunUntil(() => Vector2.Distance(goblin.transform.position, from) > 0.1f, 5f));

		// A hit of its full HP kills it at once.
		goblin.transform.Find("HitPoint").GetComponent<HitPoint>().ProcessHit(dd.Player, (float)goblin.info.fMaxHP);
		Engine.Step();
		Assert.Equal(1, dd.nGoldKillCount);
		Assert.False(goblin.gameObject.activeSelf);
		Assert.Equal(11, dd.Monsters.GetUsingCount());
		// Still 11 at 4.5 s, then back to 12 within the next second: about five seconds after the
		// kill.
		Engine.Run(4.5f);
		Assert.Equal(11, dd.Monsters.GetUsingCount());
		Assert.True(Engine.RunUntil(() => dd.Monsters.GetUsingCount() == 12, 1f));
		// The same object comes back from the pool, with its HP full again.
		Assert.True(goblin.gameObject.activeSelf);
		Assert.Equal(goblin.info.fMaxHP, goblin.info.fHP);
	}
}
