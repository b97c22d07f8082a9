/*
 * Drives the world boss scene end to end through the engine and a local GameServer. The first test
 * enters from the lobby with button clicks, keeps the player alive, moves and fires, then checks
 * the cleared result, the play time and that the damage dealt reaches AppData, ObscuredPrefs and
 * the server row. The second test loads the scene directly, lets the player fall, then presses
 * retry. Scene finds the controller by object name, and Press clicks a named child button on a
 * result board.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using Play;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WorldBossTests : GameTest
{
	static WorldBossSceneCtrl Scene()
	{
		GameObject go = GameObject.Find("WorldBossScene");
		// Returns null when no object has that name, so the retry wait can poll safely while the
		// scene reloads.
		return go != null ? go.GetComponent<WorldBossSceneCtrl>() : null;
	}

	static void Press(GameObject _board, string _name)
	{
		_board.transform.Find(_name).GetComponent<Button>().onClick.Invoke();
	}

	[Fact]
	public void SurvivingTheBlackDragonsMinuteClearsTheWorldBossAndRecordsTheDamageDealt()
	{
		using GameServer server = new GameServer();
		server.Start();
		StagePlay.Lobby();
		ServerSetting.Apply(ServerlessManager.Instance, server.BaseUrl);
		AppData.eLoginState = AppData.LOGIN_STATE.LOGIN_ANDROID;
		// Seeds the row with zero damage, so the later server check can only pass from this run's
		// damage.
		server.Put("/userinfomation", "", new { UserID = (string)AppData.strUserID, DamageToWorldBoss = 0f });
		GameObject.Find("btnBattle").GetComponent<Button>().onClick.Invoke();
		GameObject.Find("btnWorldBoss").GetComponent<Button>().onClick.Invoke();
		Assert.True(Engine.RunUntil(() => Engine.CurrentScene == "worldboss", 5f));
		Assert.Equal("BlackDragon", (string)AppData.strWorldBossName);
		WorldBossSceneCtrl wb = Scene();

		Assert.True(Engine.RunUntil(() => wb.Monsters.Count == 1, 5f));
		MonsterBase dragon = wb.Monsters.Get(0).GetComponent<MonsterBase>();
		Assert.IsType<BlackDragonCtrl>(dragon);
		// A huge HP keeps the player alive for the whole fight, so the result is a clear (1)
		// instead of a fail.
		wb.Player.GetComponent<PlayerCtrl>().info.fHP = 1000000f;
		// the player steps up within range of the dragon and shoots at it
		VirtualPad pad = GameObject.Find("VPad").GetComponent<VirtualPad>();
		pad.OnPad(Vector2.up);
		Engine.Run(1f);
		pad.OnRelease();
		GameObject.Find("pad_att").GetComponent<VirtualPad_att>().OnPad(Vector2.up);
		// With one second already spent moving, the popup must stay hidden through 55 seconds and
		// then appear within six more, which brackets the one-minute fight.
		Engine.Run(54f, 0.1f);
		Assert.False(WorldBossResultMsgPopup.instance.gameObject.activeSelf);
		Assert.True(Engine.RunUntil(() => WorldBossResultMsgPopup.instance.gameObject.activeSelf, 6f, 0.1f));
		Assert.Equal(1, WorldBossResultMsgPopup.instance.Result);

		GameObject board = WorldBossResultMsgPopup.instance.ResultBoard;
		Assert.True(Engine.RunUntil(() => board.activeSelf && Time.timeScale == 0f, 10f));
		Assert.Equal("게임 플레이 시간 : 01:00", board.transform.Find("txtPlayTime").GetComponent<Text>().text);
		// Damage is derived from HP lost, for example a max of 1000 with 400 left gives 600.
		float dealt = dragon.info.fMaxHP - dragon.info.fHP;
		Assert.True(dealt > 0f);
		Assert.Equal(dealt, (float)AppData.fDamageToWorldBoss, 3);
		Press(board, "btnMain");
		Assert.True(Engine.RunUntil(() => Engine.CurrentScene == "roby", 5f));
		Assert.Equal(dealt, ObscuredPrefs.GetFloat("DamageToWorldBoss", 0f), 3);
		// Polled with a 0.001 tolerance because the server row may update only after the scene
		// change.
		Assert.True(Engine.RunUntil(() => Math.Abs((float)server.Rows("/userinfomation")[0]["DamageToWorldBoss"] - dealt) < 0.001f, 3f));
		Assert.DoesNotContain(Reporter.Instance.liLogs, l => l.Contains("Exception"));
	}

	[Fact]
	public void FallingToTheBossFailsAndTheRewardedRetryStartsItAgain()
	{
		StagePlay.Boot();
		AppData.strWorldBossName = "BlackDragon";
		AppData.eMainMode = AppData.MAIN_MODE.Main_WorldBoss;
		Engine.LoadScene("worldboss");
		WorldBossSceneCtrl wb = Scene();
		// the player stands still where the scene puts him: the dragon's shots bring him down within its minute
		Assert.True(Engine.RunUntil(() => WorldBossResultMsgPopup.instance.FailBoard.activeSelf && Time.timeScale == 0f, 58f, 0.1f));
		Assert.Equal(0, WorldBossResultMsgPopup.instance.Result);
		Assert.False(SoundManager.Instance.IsPlaying("sfx_character_heartbeat_01"));

		Press(WorldBossResultMsgPopup.instance.FailBoard, "btnReStart");
		// Comparing with the old controller ensures a fresh scene instance has loaded.
		Assert.True(Engine.RunUntil(() => Scene() != null && Scene() != wb, 5f));
		Assert.Equal(1f, Time.timeScale);
	}
}
