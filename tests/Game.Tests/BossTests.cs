using System.Collections.Generic;
using Play;
using UnityEngine;
using Xunit;

public class BossTests : GameTest
{
	// A monster of a wave, at its place, with its data.
	static void AddMob(StageData.WaveData _wave, string _type, Vector2 _pos, float _hp, int _coin = 1)
	{
		// The three lists are parallel: index i of each describes the same monster, so they must
		// grow together.
		_wave.liPosInWave.Add(_pos);
		_wave.liDataInWave.Add(new MonsterBase.InfoFromEditor { bDirty = true, fMaxHP = _hp, nHaveCoin = _coin, fMoveSpeed = 1f });
		_wave.liTypes.Add(_type);
	}

	// Stage _stage as StageBuilder plays it: a goblin in the first wave, the bosses in the boss wave (the sixth), the
	// chapter's cinematic (CinematicObjects[_stage / 10 - 1]) played before the fight as on a first try.
	internal static MainSceneCtrl BossStage(int _stage, params string[] _bosses)
	{
		Scenes.RegisterAll();
		Engine.LoadScene("main");
		AppData.InitData();
		AppData.nCurrentStageNum = _stage;
		StageBuilder builder = GameObject.Find("StageBuilder").GetComponent<StageBuilder>();
		GameObject data = new GameObject("stage_in_mob_" + _stage);
		StageData waves = data.AddComponent<StageData>();
		// Six waves; index 5 is the boss wave.
		for (int i = 0; i < 6; i++)
			waves.liWaves.Add(new StageData.WaveData { fThum = 1f });
		AddMob(waves.liWaves[0], "GoblinWrrCtrl", new Vector2(-15f, 9f), 1f);
		waves.liWaves[5].fThum = 4f;
		for (int i = 0; i < _bosses.Length; i++)
		{
			AddMob(waves.liWaves[5], _bosses[i], new Vector2(-3f + 6f * i, 4f), 500f, 50);
			// Each boss's original joins the builder's liOris next to its wave entry.
			builder.liOris.Add(Prefabs.MonsterOriginal(_bosses[i]));
		}
		// Wave 5 starts empty, so boss i sits at index i of its liDataInWave; this loop only runs
		// once AddMob has made those entries.
		for (int i = 0; i < _bosses.Length; i++)
		{
			waves.liWaves[5].liDataInWave[i].liPattern_Kor.AddRange(Patterns[_bosses[i]]);
			waves.liWaves[5].liDataInWave[i].liSeq.Add(Sequence(_bosses[i]));
		}
		// The data is registered under the path the builder loads for the stage; stage 10, for
		// example, uses "stage_in_mob_10".
		Engine.RegisterPrefab("Prefabs/instage/StageMonsterData/stage_in_mob_" + _stage, data);
		// the arenas of Cerberus and the red dragon have a gate that their cinematics open
		GameObject statics = new GameObject("step_in_statics_" + _stage);
		StaticsData walls = statics.AddComponent<StaticsData>();
		// Only stages 80 and 100 get the gate wall, counted in nDontAreas.
		if (_stage == 80 || _stage == 100)
		{
			walls.nDontAreas = 1;
			walls.liWalls.Add(new StaticsData.WallData { strType = "DontGroundCtrl", strUUID = "gate", vPos = new Vector3(0f, 9f, 0f), vScale = new Vector3(6f, 1f, 1f) });
		}
		Engine.RegisterPrefab("Prefabs/instage/StageSteps/step_in_statics_" + _stage, statics);
		// One step lets the scene start and the builder read the registered prefabs.
		Engine.Step();
		return GameObject.Find("MainScene").GetComponent<MainSceneCtrl>();
	}

	// The boss's patterns by the names its stage data gives them (liPattern_Kor), each for 5 s in one sequence
	// (liSeq: "(name:time),...").
	static readonly Dictionary<string, string[]> Patterns = Prefabs.BossPatterns;

	static string Sequence(string _boss)
	{
		var li = new List<string>();
		foreach (string name in Patterns[_boss])
			li.Add("(" + name + ":5)");
		return string.Join(",", li.ToArray());
	}

	static bool EnemyShotsOut()
	{
		return GameObject.FindGameObjectsWithTag("EnemyBullet").Length > 0;
	}

	// The boss comes with its wave, its cinematic runs, then it fights (hurts the player or has its shots out); hit down, it
	// dies after the last-kill explosion and counts as a kill.
	[Theory]
	[InlineData(10, "GoblinRoadCtrl")]
	[InlineData(20, "OrcRoadCtrl")]
	[InlineData(30, "MantismanCtrl")]
	[InlineData(40, "HammerCtrl", "SawCtrl")]
	[InlineData(50, "CyclopsCtrl")]
	[InlineData(60, "GrimReaperCtrl")]
	[InlineData(70, "BossTreeCtrl")]
	[InlineData(80, "CerberusCtrl")]
	[InlineData(90, "BalrogCtrl")]
	[InlineData(100, "RedDragonCtrl")]
	public void BossesComeAfterTheirCinematicFightAndDie(int _stage, params string[] _bosses)
	{
		MainSceneCtrl main = BossStage(_stage, _bosses);
		PlayerCtrl player = main.Player.GetComponent<PlayerCtrl>();
		// The cinematic type follows the chapter: stage 40 expects "Stage4Cinematic".
		Assert.IsType(Prefabs.GameType("Stage" + (_stage / 10) + "Cinematic"), GameObject.Find("StageBuilder").GetComponent<StageBuilder>().CurrentCinematic);
		// The monsters in play are the goblin plus each boss, so stage 40 waits for 3.
		Assert.True(Engine.RunUntil(() => main.Monsters.Count == 1 + _bosses.Length, 12f));
		var bosses = new List<MonsterBase>();
		foreach (GameObject mob in main.Monsters)
			if (mob.GetComponent<MonsterBase>().info.bBoss)
				bosses.Add(mob.GetComponent<MonsterBase>());
		Assert.Equal(_bosses.Length, bosses.Count);
		// The fight is only checked once bBossActionBeforeBattle shows the cinematic is over.
		Assert.True(Engine.RunUntil(() => (bool)AppData.bBossActionBeforeBattle, 20f), "the cinematic never ended");

		// The HP is reset to 1000 so any drop below it proves the boss attacked.
		player.info.fHP = 1000f;
		Assert.True(Engine.RunUntil(() => player.info.fHP < 1000f || EnemyShotsOut(), 10f), "the boss never fought");
		if (_stage == 60)
		{
			// the grim reaper's ghosts only mark where their shots start: the player walks into one, and nothing throws
			Assert.Empty(LoggedErrors(() =>
			{
				GameObject ghost = null;
				Assert.True(Engine.RunUntil(() => (ghost = GameObject.Find("GrimReaperCtrl_b6(Clone)")) != null, 20f));
				player.transform.position = ghost.transform.position;
				Engine.Run(1f);
			}));
		}

		// Monsters[0], taken for the first wave's goblin, is put to zero HP so every monster
		// counts as a kill.
		main.Monsters[0].GetComponent<MonsterBase>().info.fHP = 0f;
		foreach (MonsterBase boss in bosses)
			boss.transform.Find("HitPoint").GetComponent<HitPoint>().ProcessHit(main.Player, (float)boss.info.fMaxHP);
		Assert.True(Engine.RunUntil(() => bosses.TrueForAll(b => !b.gameObject.activeSelf), 20f), "the boss never died");
		Assert.Equal(1 + _bosses.Length, (int)player.info.nCurrentKillCount);
	}

	// The bosses read their pattern times ("(name:time)") with a decimal point whatever the device's language (German here).
	[Theory]
	[InlineData("OrcRoadCtrl")]
	[InlineData("GrimReaperCtrl")]
	[InlineData("BalrogCtrl")]
	[InlineData("SawCtrl")]
	[InlineData("MantismanCtrl")]
	[InlineData("RedDragonCtrl")]
	[InlineData("CerberusCtrl")]
	[InlineData("CyclopsCtrl")]
	[InlineData("GoblinRoadCtrl")]
	[InlineData("BossTreeCtrl")]
	[InlineData("LoonGolemCtrl")]
	[InlineData("HammerCtrl")]
	[InlineData("BlackDragonCtrl")]
	public void PatternTimesKeepTheirDecimalPointInAGermanLocale(string _boss)
	{
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		// German writes decimals with a comma, so "2.5" read by the current culture would not give
		// 2.5.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try
		{
			Arena.Stage();
			MonsterBase boss = Object.Instantiate(Prefabs.MonsterOriginal(_boss)).GetComponent<MonsterBase>();
			boss.LoadData = new MonsterBase.InfoFromEditor { bDirty = true, fMaxHP = 500f, fMoveSpeed = 1f };
			boss.LoadData.liPattern_Kor.AddRange(Patterns[_boss]);
			boss.LoadData.liSeq.Add("(" + Patterns[_boss][0] + ":2.5)");
			// Init is called by reflection, found by name on the boss's own type.
			boss.GetType().GetMethod("Init").Invoke(boss, null);
			// The sequence added last holds one entry whose time must be 2.5.
			Assert.Equal(2.5f, (float)boss.info.liSeq[boss.info.liSeq.Count - 1][0].Value);
		}
		finally
		{
			// The culture is restored even on failure, because the tests share the process one at
			// a time.
			System.Globalization.CultureInfo.CurrentCulture = culture;
		}
	}
}
