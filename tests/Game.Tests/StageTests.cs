using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Play;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StageTests : GameTest
{
	[Fact]
	public void StageSelectLoadsTheChosenStepIntoTheMainScene()
	{
		StagePlay.Lobby();
		// Stage 10 is cleared and 12 is open. Chapter 2 opens and chapter 3 stays locked.
		AppData.SetStageStage(10, (int)TStageData.STATE.Uncomplete);
		AppData.SetStageStage(12, (int)TStageData.STATE.Complete);

		GameObject.Find("btnStart").GetComponent<Button>().onClick.Invoke();
		Assert.True(StagePopup.instance.gameObject.activeSelf);
		Assert.False(GameObject.Find("chapter2").GetComponent<StageSelectButton>().LockMode.activeSelf);
		Assert.True(GameObject.Find("chapter3").GetComponent<StageSelectButton>().LockMode.activeSelf);
		GameObject.Find("chapter2").GetComponent<Button>().onClick.Invoke();
		Assert.False(StagePopup.instance.gameObject.activeSelf);
		Assert.True(StageStepPopup.instance.gameObject.activeSelf);
		// Steps[1] is step 2 of chapter 2, which is stage (2 - 1) * 10 + 2 = 12.
		StageStepPopup.instance.Steps[1].GetComponent<Button>().onClick.Invoke();

		Assert.True(Engine.RunUntil(() => Engine.CurrentScene == "main", 10f));
		// One frame lets the main scene's start fill in the stage number and label.
		Engine.Step();
		Assert.Equal(12, (int)AppData.nCurrentStageNum);
		Assert.Equal(12, ObscuredPrefs.GetInt("CurrentStage", 0));
		Assert.Equal("Stage 2-2", StagePlay.Scene().txtStage.text);
	}

	// Stage 40 from the stage select: the map, the waves of chapter 4, then Saw and Hammer (in the order Stage4Cinematic reads
	// them) after the warning, the cinematic that holds the player up to the battle, and the clear.
	[Fact]
	public void ChapterFourEndFromTheStageSelectBringsSawAndHammerThroughTheirCinematicToTheClear()
	{
		StagePlay.Lobby();
		// the status points of the stages cleared so far
		AppData.nStatusHPStep = 30;
		AppData.SetStageStage(30, (int)TStageData.STATE.Uncomplete);
		AppData.SetStageStage(40, (int)TStageData.STATE.Complete);
		// Step 10 of chapter 4 is stage 40.
		MainSceneCtrl main = StagePlay.FromSelect(4, 10);
		StageBuilder builder = main.builder.GetComponent<StageBuilder>();
		PlayerCtrl player = main.Player.GetComponent<PlayerCtrl>();

		Assert.Equal(new Vector3(-7f, 0f, 0f), builder.Woods[0].transform.position);
		Assert.Equal(new Vector3(1f, 3f, 1f), builder.Stones[0].transform.localScale);
		Assert.Same(builder.Stones[0], UnityEngine.Object.FindObjectOfType<LavaTrap>().ConnectObj);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<HPDrink>());
		// The three chapter 4 waves plus the two bosses make up the kill target.
		Assert.Equal(5 + 6 + 7 + 2, main.nWantKillCount);
		// The 18 regular monsters have all come before the warning.
		Assert.True(StagePlay.KillUntil(main, () => main.Monsters.Count == 18, 25f));

		Assert.True(Engine.RunUntil(() => builder.Warrings[0].activeSelf, 10f));
		// The bosses join the list after the 18, Saw at 18 and Hammer at 19.
		Assert.True(Engine.RunUntil(() => main.Monsters.Count == 20, 4f));
		Assert.IsType<SawCtrl>(main.Monsters[18].GetComponent<MonsterBase>());
		Assert.IsType<HammerCtrl>(main.Monsters[19].GetComponent<MonsterBase>());
		Assert.Equal("bgm_boss_01", main.strBGM);
		Assert.IsType<Stage4Cinematic>(builder.CurrentCinematic);
		// The cinematic holds the player at run speed 0, and the battle start gives him back his
		// default mode speed.
		Assert.True(Engine.RunUntil(() => player.info.fRunSpeed == 0f, 1f));
		Assert.True(Engine.RunUntil(() => AppData.bBossActionBeforeBattle, 10f));
		Assert.True(builder.BossHP[0].activeSelf && builder.BossHP[1].activeSelf);
		Assert.Equal((float)player.info.fDefaultModeSpeed, (float)player.info.fRunSpeed);

		Assert.True(StagePlay.KillUntil(main, () => ClearMsgPopup.instance.gameObject.activeSelf, 20f));
		// Clearing flips stage 40 to the cleared state, and its record is this play's time.
		Assert.Equal((int)TStageData.STATE.Uncomplete, AppData.GetStageState(40));
		Assert.Equal(main.fStagePlayTime, AppData.GetStageClearRec(40));
	}

	// Every monster controller a stage can hold is named by the stage data; each chapter's first stage sends all its
	// families from the builder's originals, and nothing logs an error.
	[Fact]
	public void EachChapterSendsItsFamiliesFromTheOriginals()
	{
		Assert.Empty(LoggedErrors(() =>
		{
			// Stages 1, 11, ..., 91 are the first stage of each of the ten chapters.
			for (int stage = 1; stage <= 100; stage += 10)
			{
				MainSceneCtrl main = StagePlay.Stage(stage, TStageData.STATE.Complete);
				// Monsters keeps the fallen as well, so its count reaches the kill target once
				// every wave has come.
				Assert.True(StagePlay.KillUntil(main, () => main.Monsters.Count == main.nWantKillCount, 25f), "stage " + stage);
				// The comparison uses sets of class names, so repeats and order do not count.
				Assert.Equal(Named(stage), new SortedSet<string>(main.Monsters.Select(m => m.GetComponent<MonsterBase>().GetType().Name)));
			}
		}));

		var named = new SortedSet<string>(Enumerable.Range(1, 100).SelectMany(Named));
		var controllers = typeof(MonsterBase).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(MonsterBase))).Select(t => t.Name)
			.Except(new[] { "GoldGoblinCtrl", "LoonGolemCtrl", "BlackDragonCtrl", "RobyGoblinWrrCtrl" });
		// Every other MonsterBase subclass must be named by some stage from 1 to 100, and no stage
		// may name anything else.
		Assert.Equal(new SortedSet<string>(controllers), named);
	}

	// The classes a stage's waves name.
	static SortedSet<string> Named(int _stage)
	{
		// StagePlay.Stage registers given waves under this same path.
		GameObject data = Resources.Load<GameObject>("Prefabs/instage/StageMonsterData/stage_in_mob_" + _stage);
		return new SortedSet<string>(data.GetComponent<StageData>().liWaves.SelectMany(w => w.liTypes));
	}

	[Fact]
	public void ClearingAStageTheFirstTimePaysItsCoinsKeepsTheTimeAndOpensTheNext()
	{
		MainSceneCtrl main = StagePlay.Stage(1, TStageData.STATE.Complete);
		AppData.nCoin = 1000;

		Assert.True(StagePlay.KillUntil(main, () => ClearMsgPopup.instance.gameObject.activeSelf, 40f));
		// The first clear of stage 1 pays 100 coins.
		Assert.Equal(1000 + 100, (int)AppData.nCoin);
		Assert.Equal((int)TStageData.STATE.Uncomplete, AppData.GetStageState(1));
		Assert.Equal((int)TStageData.STATE.Complete, AppData.GetStageState(2));
		Assert.Equal(2, (int)AppData.nCurrentStageNum);
		Assert.Equal(main.fStagePlayTime, AppData.GetStageClearRec(1));
		// Stage 1 held no record before, so this time counts as new.
		Assert.True(ClearMsgPopup.instance.bNewRec);
		Assert.Equal(1, ObscuredPrefs.GetInt("Stage_2_State", 0));
	}

	[Fact]
	public void FailedStageRefusesTheAdRevivalWithoutAnAdAndRevivesForTwoRubies()
	{
		MainSceneCtrl main = StagePlay.Stage(1, TStageData.STATE.Complete);
		PlayerCtrl player = main.Player.GetComponent<PlayerCtrl>();
		AppData.nRuby = 5;
		// HP passes through a low value for one frame before 0, so the low-HP warning is already
		// running at the death.
		player.info.fHP = player.info.fMaxHP * 0.2f;
		Engine.Step();
		player.info.fHP = 0f;
		// The failure popup stops time.
		Assert.True(Engine.RunUntil(() => FailMsgPopup.instance.gameObject.activeSelf && Time.timeScale == 0f, 10f));
		Assert.Equal(1, main.nDie);

		// With no ad to show, a message popup opens and the player stays dead.
		FailMsgPopup.instance.FailBoard.transform.Find("btnAD").GetComponent<Button>().onClick.Invoke();
		Engine.Run(1f);
		Assert.True(FailMsgPopup.instance.gameObject.activeSelf);
		Assert.True(MainSceneMessagePopup.instance.gameObject.activeSelf);
		Assert.Equal(0f, (float)player.info.fHP);

		FailMsgPopup.instance.FailBoard.transform.Find("btnRuby").GetComponent<Button>().onClick.Invoke();
		// The revival costs 2 rubies: 5 - 2 = 3.
		Assert.Equal(3, (int)AppData.nRuby);
		Assert.False(FailMsgPopup.instance.gameObject.activeSelf);
		Assert.True(Engine.RunUntil(() => Time.timeScale == 1f, 4f));
		Assert.Equal((float)player.info.fMaxHP, (float)player.info.fHP);
		Assert.False(AppData.bClearProc);

		// the low-HP warning works again after the revival
		player.info.fHP = player.info.fMaxHP * 0.2f;
		Engine.Step();
		Assert.True(SoundManager.Instance.IsPlaying("sfx_character_heartbeat_01"));
	}

	[Fact]
	public void ThePlayerWalkingIntoTheStoneWallStopsAtItsSide()
	{
		StagePlay.Lobby();
		MainSceneCtrl main = StagePlay.FromSelect(1, 1);
		GameObject.Find("VPad").GetComponent<VirtualPad>().OnPad(Vector2.right);
		Engine.Run(2.5f);
		// each fixed step puts him back at the wall's side (6.15), and the pad moves him on a frame's walk after it
		Assert.InRange(main.Player.transform.position.x, 6.1f, 6.3f);
	}

	[Fact]
	public void PauseStopsTimeAndResumesRestartsOrGoesToTheLobby()
	{
		MainSceneCtrl main = StagePlay.Stage(1, TStageData.STATE.Complete);
		Engine.Pause(true);
		Assert.True(PausePopup.instance.gameObject.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		PausePopup.instance.transform.Find("btnResume").GetComponent<Button>().onClick.Invoke();
		Assert.False(PausePopup.instance.gameObject.activeSelf);
		Assert.Equal(1f, Time.timeScale);

		Engine.Pause(true);
		PausePopup.instance.transform.Find("btnRestart").GetComponent<Button>().onClick.Invoke();
		// Restart loads a new main scene, so Scene() returns a different controller.
		Assert.True(Engine.RunUntil(() => StagePlay.Scene() != main, 2f));
		Assert.Equal("main", Engine.CurrentScene);

		// One frame lets the reloaded scene set itself up before the pause.
		Engine.Step();
		Engine.Pause(true);
		PausePopup.instance.transform.Find("btnMain").GetComponent<Button>().onClick.Invoke();
		Assert.True(Engine.RunUntil(() => Engine.CurrentScene == "roby", 2f));
		// Going to the lobby sets time back to 1.
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void AutoBattleRunsOnAStageButIsRefusedOnABossStageNotYetCleared()
	{
		MainSceneCtrl main = StagePlay.Stage(1, TStageData.STATE.Complete);
		PlayerCtrl player = main.Player.GetComponent<PlayerCtrl>();
		GameObject.Find("btnAuto").GetComponent<Button>().onClick.Invoke();
		Assert.True(AppData.bAutoMode);
		Assert.True(Engine.RunUntil(() => main.Monsters.Count > 0, 4f));
		Vector3 start = player.transform.position;
		Engine.Run(2f);
		Assert.NotEqual(start, player.transform.position);

		// auto off: the pad is hidden until the player touches the left half of the screen, then it moves him
		GameObject.Find("btnAuto").GetComponent<Button>().onClick.Invoke();
		Assert.False(main.VPad.activeSelf);
		Engine.SetTouches(new Touch { phase = TouchPhase.Began, position = new Vector2(0.75f, 0.5f) });
		Engine.Step();
		Assert.False(main.VPad.activeSelf);
		Engine.SetTouches(new Touch { phase = TouchPhase.Began, position = new Vector2(0.25f, 0.5f) });
		Engine.Step();
		// Clearing the touches keeps the began touch from being handled again on later frames.
		Engine.SetTouches();
		Assert.True(main.VPad.activeSelf);
		start = player.transform.position;
		main.VPad.GetComponent<VirtualPad>().OnPad(Vector2.down);
		Engine.Run(0.5f);
		Assert.True(player.transform.position.y < start.y);

		// Stage 20 is a boss stage, and its Complete state means not cleared yet.
		StagePlay.Stage(20, TStageData.STATE.Complete);
		GameObject.Find("btnAuto").GetComponent<Button>().onClick.Invoke();
		Assert.False(AppData.bAutoMode);
		Assert.True(MainSceneMessagePopup.instance.gameObject.activeSelf);
	}
}

// The game started as the start program starts it (RobyBoot: the logo scene's first frame), then the scene a job runs in,
// loaded by name.
internal static class StagePlay
{
	// StagePopup.Show sets its chapter buttons up before it shows itself, and StageSelectButton.Init takes the second Image
	// under the button: the engine stand-in finds nothing under a hidden parent.

	public static void Boot()
	{
		RobyBoot.Logo();
	}

	public static void Lobby()
	{
		RobyBoot.QuietLobby();
		Engine.Run(1f);
	}

	// Stage _stage in that state (with other waves than the start program's when given), its "main" scene started.
	public static MainSceneCtrl Stage(int _stage, TStageData.STATE _state, Prefabs.StageWaves _waves = null)
	{
		if (ServerlessManager.Instance == null)
			Boot();
		AppData.nCurrentStageNum = _stage;
		AppData.SetStageStage(_stage, (int)_state);
		Engine.LoadScene("main");
		if (_waves != null)
			Engine.RegisterPrefab("Prefabs/instage/StageMonsterData/stage_in_mob_" + _stage, _waves.Build("stage_in_mob_" + _stage));
		Engine.Step();
		return Scene();
	}

	// Step _step of chapter _chapter pressed in the lobby's stage select, its "main" scene started.
	public static MainSceneCtrl FromSelect(int _chapter, int _step)
	{
		GameObject.Find("btnStart").GetComponent<Button>().onClick.Invoke();
		GameObject.Find("chapter" + _chapter).GetComponent<Button>().onClick.Invoke();
		StageStepPopup.instance.Steps[_step - 1].GetComponent<Button>().onClick.Invoke();
		Assert.True(Engine.RunUntil(() => Engine.CurrentScene == "main", 10f));
		Engine.Step();
		return Scene();
	}

	public static MainSceneCtrl Scene()
	{
		GameObject go = GameObject.Find("MainScene");
		return go != null ? go.GetComponent<MainSceneCtrl>() : null;
	}

	// The monsters fall as they come (their HP drops to 0 and their own state check lets them die), until _done.
	public static bool KillUntil(MainSceneCtrl _main, Func<bool> _done, float _maxSeconds)
	{
		return Engine.RunUntil(() =>
		{
			foreach (GameObject mob in _main.Monsters)
				if (mob.activeSelf)
					mob.GetComponent<MonsterBase>().info.fHP = 0f;
			return _done();
		}, _maxSeconds);
	}
}
