/*
 * Builds stage 1 from two waves and checks when, where and as what their monsters appear, together
 * with the HP, coins and wave text StageBuilder gives them.
 */
using Play;
using UnityEngine;
using Xunit;

public class StageBuilderTests : GameTest
{
	[Fact]
	public void WavesSpawnTheirNamedMonstersAtTheirPlacesAfterTheirTimers()
	{
		var waves = new Prefabs.StageWaves();
		waves.Wave(0, 1f, new[] { "GoblinWrrCtrl", "OrcWrrCtrl" }, 2, 10f, 1f, 5);
		waves.Wave(1, 2f, "GoblinWrrCtrl", 1, 10f, 1f, 5);
		MainSceneCtrl main = StagePlay.Stage(1, TStageData.STATE.Complete, waves);
		StageBuilder builder = main.builder.GetComponent<StageBuilder>();

		// Three to kill: the two named in the first wave plus the one in the second.
		Assert.Equal(3, main.nWantKillCount);
		Engine.Run(0.9f);
		Assert.Empty(main.Monsters);

		// The first wave's monsters appear between 0.9 s and 1.4 s, in the order their names were
		// given.
		Assert.True(Engine.RunUntil(() => main.Monsters.Count == 2, 0.5f));
		MonsterBase goblin = main.Monsters[0].GetComponent<MonsterBase>();
		MonsterBase orc = main.Monsters[1].GetComponent<MonsterBase>();
		Assert.IsType<GoblinWrrCtrl>(goblin);
		Assert.IsType<OrcWrrCtrl>(orc);
		Assert.Equal(new Vector3(5f, 0f, 0f), goblin.vInitPos);
		Assert.Equal(-5f, orc.vInitPos.x, 3);
		// stages 1-10 halve the data's HP, every stage adds a fifth of it; coins are 0.8 of the data's
		Assert.Equal(6f, (float)goblin.info.fMaxHP, 3);
		// Worked: HP 10 halved is 5, plus a fifth of that gives 6; coin 5 times 0.8 gives 4.
		Assert.Equal(4, (int)goblin.info.nHaveCoin);
		Assert.True(goblin.gameObject.activeInHierarchy);

		Engine.Run(1.8f);
		Assert.Equal(2, main.Monsters.Count);
		// The second wave's goblin appears between about 2.7 s and 3.2 s, after which the wave
		// text reads 2/2.
		Assert.True(Engine.RunUntil(() => main.Monsters.Count == 3, 0.5f));
		Assert.IsType<GoblinWrrCtrl>(main.Monsters[2].GetComponent<MonsterBase>());
		Assert.Equal("WAVE 2/2", builder.txtCurWave.text);
	}
}
