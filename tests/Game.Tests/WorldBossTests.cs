using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WorldBossTests : GameTest
{
	static WorldBossSceneCtrl Scene()
	{
		GameObject go = GameObject.Find("WorldBossScene");
		return go != null ? go.GetComponent<WorldBossSceneCtrl>() : null;
	}

	static void Press(GameObject _board, string _name)
	{
		_board.transform.Find(_name).GetComponent<Button>().onClick.Invoke();
	}

	[Fact]
	public void SurvivingTheBlackDragonsMinuteClearsTheWorldBoss()
	{
		StagePlay.Lobby();
		GameObject.Find("btnBattle").GetComponent<Button>().onClick.Invoke();
		GameObject.Find("btnWorldBoss").GetComponent<Button>().onClick.Invoke();
		Assert.True(Engine.RunUntil(() => Engine.CurrentScene == "worldboss", 5f));
		Assert.Equal("BlackDragon", (string)AppData.strWorldBossName);
		WorldBossSceneCtrl wb = Scene();

		Assert.True(Engine.RunUntil(() => wb.Monsters.Count == 1, 5f));
		Assert.IsType<BlackDragonCtrl>(wb.Monsters.Get(0).GetComponent<MonsterBase>());
		wb.Player.GetComponent<PlayerCtrl>().info.fHP = 1000000f;
		Engine.Run(55f, 0.1f);
		Assert.False(WorldBossResultMsgPopup.instance.gameObject.activeSelf);
		Assert.True(Engine.RunUntil(() => WorldBossResultMsgPopup.instance.gameObject.activeSelf, 6f, 0.1f));
		Assert.Equal(1, WorldBossResultMsgPopup.instance.Result);

		Assert.True(Engine.RunUntil(() => WorldBossResultMsgPopup.instance.ResultBoard.activeSelf && Time.timeScale == 0f, 10f));
		Press(WorldBossResultMsgPopup.instance.ResultBoard, "btnMain");
		Assert.True(Engine.RunUntil(() => Engine.CurrentScene == "roby", 5f));
	}

	[Fact]
	public void FallingToTheBossFailsAndTheRewardedRetryStartsItAgain()
	{
		StagePlay.Boot();
		AppData.strWorldBossName = "BlackDragon";
		AppData.eMainMode = AppData.MAIN_MODE.Main_WorldBoss;
		Engine.LoadScene("worldboss");
		Engine.Run(5f);
		WorldBossSceneCtrl wb = Scene();
		wb.Player.GetComponent<PlayerCtrl>().info.fHP = 0f;
		Assert.True(Engine.RunUntil(() => WorldBossResultMsgPopup.instance.FailBoard.activeSelf && Time.timeScale == 0f, 10f));
		Assert.Equal(0, WorldBossResultMsgPopup.instance.Result);

		Press(WorldBossResultMsgPopup.instance.FailBoard, "btnReStart");
		Assert.True(Engine.RunUntil(() => Scene() != null && Scene() != wb, 5f));
		Assert.Equal(1f, Time.timeScale);
	}
}
