/*
 * Checks stage rules seen from the lobby and in play: which steps start and what marks they show,
 * what a replay of a cleared stage pays and records, and how boss and later-stage HP and coins
 * follow from the wave data.
 */
using Play;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StageRuleTests : GameTest
{
	[Fact]
	public void OnlyOpenStepsStartAndTheStepsShowTheirLockAndClearMarks()
	{
		StagePlay.Lobby();
		AppData.SetStageStage(1, (int)TStageData.STATE.Uncomplete);
		AppData.SetStageStage(2, (int)TStageData.STATE.Complete);
		GameObject.Find("btnStart").GetComponent<Button>().onClick.Invoke();
		GameObject.Find("chapter1").GetComponent<Button>().onClick.Invoke();
		StageStep[] steps = new StageStep[3];
		for (int i = 0; i < steps.Length; i++)
			steps[i] = StageStepPopup.instance.Steps[i].GetComponent<StageStep>();
		// The first step shows its clear mark, the second shows neither mark, and the third shows
		// its lock.
		Assert.True(steps[0].Clear.activeSelf);
		Assert.False(steps[0].Lock.activeSelf);
		Assert.False(steps[1].Clear.activeSelf);
		Assert.False(steps[1].Lock.activeSelf);
		Assert.True(steps[2].Lock.activeSelf);

		// Pressing the locked third step starts nothing: 3 s later the lobby scene is still loaded
		// and the current stage is still 1.
		steps[2].GetComponent<Button>().onClick.Invoke();
		Engine.Run(3f);
		Assert.Equal("roby", Engine.CurrentScene);
		Assert.Equal(1, (int)AppData.nCurrentStageNum);
	}

	[Fact]
	public void ReplayingAClearedStagePaysNoFirstClearCoinsAndKeepsABetterTime()
	{
		var waves = new Prefabs.StageWaves();
		waves.Wave(0, 0.5f, "GoblinWrrCtrl", 2, 1f, 1f, 10);
		AppData.SetStageClearRec(5, 1f);
		MainSceneCtrl main = StagePlay.Stage(5, TStageData.STATE.Uncomplete, waves);
		AppData.SetStageStage(6, (int)TStageData.STATE.Uncomplete);
		AppData.nCoin = 1000;

		Assert.True(StagePlay.KillUntil(main, () => ClearMsgPopup.instance.gameObject.activeSelf, 10f));
		// Only the two goblins' coins are added: 10 each times 0.8 gives 8, 16 in all.
		Assert.Equal(1000 + 2 * 8, (int)AppData.nCoin);
		Assert.Equal((int)TStageData.STATE.Uncomplete, AppData.GetStageState(6));
		Assert.Equal(1f, AppData.GetStageClearRec(5));
		// Stage 6 stays uncomplete, the stored record of 1 stays, and no new record is flagged.
		Assert.False(ClearMsgPopup.instance.bNewRec);
	}

	[Fact]
	public void BossesKeepTheirWholeHPInTheFirstChapterAndLaterStagesAreNotHalved()
	{
		var waves = new Prefabs.StageWaves();
		waves.Wave(0, 0.5f, "GoblinWrrCtrl", 1, 10f, 1f, 5);
		waves.Wave(5, 3.5f, "BossTreeCtrl", 1, 100f, 1f, 50);
		MainSceneCtrl main = StagePlay.Stage(10, TStageData.STATE.Uncomplete, waves);
		Assert.True(Engine.RunUntil(() => main.Monsters.Count == 2, 6f));
		MonsterBase boss = main.Monsters[1].GetComponent<MonsterBase>();
		// The boss is not halved: 100 times 1.2 gives 120, and its 50 coins times 0.8 give 40.
		Assert.Equal(120f, (float)boss.info.fMaxHP, 3);
		Assert.Equal(40, (int)boss.info.nHaveCoin);

		waves = new Prefabs.StageWaves();
		waves.Wave(0, 0.5f, "GoblinWrrCtrl", 1, 10f, 1f, 5);
		main = StagePlay.Stage(11, TStageData.STATE.Complete, waves);
		Assert.True(Engine.RunUntil(() => main.Monsters.Count == 1, 2f));
		// Stage 11 is not halved either: 10 times 1.2 gives 12.
		Assert.Equal(12f, (float)main.Monsters[0].GetComponent<MonsterBase>().info.fMaxHP, 3);
	}
}
