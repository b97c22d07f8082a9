using System;
using System.Collections.Generic;
using Play;
using UnityEngine;
using Xunit;

public class PlayerTests : GameTest
{
	[Fact]
	public void PadMovesThePlayerAndTheAttackPadShootsTwentyThenReloadsThemAll()
	{
		MainSceneCtrl main = Arena.Stage();
		PlayerCtrl player = Arena.Player(main);
		VirtualPad pad = GameObject.Find("VPad").GetComponent<VirtualPad>();
		VirtualPad_att att = GameObject.Find("pad_att").GetComponent<VirtualPad_att>();

		pad.OnPad(Vector2.right);
		Engine.Run(1f);
		Assert.InRange(player.transform.position.x, 3.5f, 4.5f);
		Engine.Run(5f);
		// One second moves about four units, so six seconds would reach about 24. The player stops
		// at 18.15 (checked to two decimals).
		Assert.Equal(18.15f, player.transform.position.x, 2);
		pad.OnPad(Vector2.left);
		Engine.Run(4.5f);
		pad.OnRelease();
		Engine.Run(0.5f);
		// After 4.5 s to the left and half a second of stopping, the player is back near the start
		// (checked to one decimal).
		Assert.Equal(0.15f, player.transform.position.x, 1);

		// a shot at a time: the next goes when the last is done (at the end of its range)
		att.OnPad(Vector2.left);
		Engine.Run(1f);
		// Holding the pad for a second fires only 2 to 4 shots, because each waits for the last to
		// end.
		Assert.InRange((int)AppData.nCurrentBasicAttackCount, 2, 4);
		Assert.True(Engine.RunUntil(() => player.IsReload_AllBullet(), 6f));
		// The counter counts shots fired. When it reaches the maximum, the full reload starts.
		Assert.Equal((int)AppData.nMaxBasicAttackCount, (int)AppData.nCurrentBasicAttackCount);
		Engine.Step();
		Assert.True(main.Check_Reload.activeSelf);
		Assert.Equal("0/20", main.txtBullet.text);
		Assert.True(player.baseAttack.IsUsing());
		int shots = Arena.Active(player.baseAttack.pool).Count;
		Engine.Run(0.5f);
		// No new shots start during the reload, so the number of active shots can only stay the
		// same or fall.
		Assert.True(Arena.Active(player.baseAttack.pool).Count <= shots);

		// the reload takes fReloadTimer (3 s at no upgrade), the pad still held fires nothing meanwhile
		Assert.False(Engine.RunUntil(() => !player.IsReload_AllBullet(), 2f));
		Assert.True(Engine.RunUntil(() => !player.IsReload_AllBullet(), 1.2f));
		att.OnRelease();
		// The full reload sets the counter back to 0; the text shows 20/20 a frame later.
		Assert.Equal(0, (int)AppData.nCurrentBasicAttackCount);
		Engine.Step();
		Assert.Equal("20/20", main.txtBullet.text);
		Assert.False(main.Check_Reload.activeSelf);

		// a few shots come back one by one, a second after the pad is let go
		att.OnPad(Vector2.left);
		Engine.Run(1f);
		att.OnRelease();
		int fired = AppData.nCurrentBasicAttackCount;
		Assert.InRange(fired, 2, 4);
		Engine.Run(0.9f);
		// At 0.9 s no shot has come back yet. Within one more second all of them have.
		Assert.Equal(fired, (int)AppData.nCurrentBasicAttackCount);
		Assert.True(Engine.RunUntil(() => AppData.nCurrentBasicAttackCount == 0, 1f));
		// Getting back a partial load never starts the full reload.
		Assert.False(player.IsReload_AllBullet());
	}

	[Fact]
	public void BlinkDashesFiveUnitsOrStopsShortOfAWallAndWaitsForItsCooldown()
	{
		MainSceneCtrl main = Arena.Stage();
		PlayerCtrl player = Arena.Player(main);
		player.info.vMoveDir = Vector2.up;
		// Facing up and standing still, so the blink goes straight up from the origin.
		player.info.bMove = false;

		main.skillbuttons[3].onClick.Invoke();
		Engine.Run(0.5f);
		Assert.Equal(new Vector3(0f, 5f, 0f), player.transform.position);
		// The collider is on again once the blink ends.
		Assert.True(player.GetComponent<CircleCollider2D>().enabled);

		// the cooldown: a press now does nothing
		main.skillbuttons[3].onClick.Invoke();
		Engine.Run(0.5f);
		Assert.Equal(5f, player.transform.position.y, 3);
		// Waiting out the whole cooldown makes the next press count.
		Engine.Run((float)player.info.fBlinkCooltime);

		Arena.Wall("NormalWallCtrl", new Vector2(0f, 7.5f));
		main.skillbuttons[3].onClick.Invoke();
		Engine.Run(0.5f);
		// The wall at y 7.5 stops the blink between 6.5 and 7 instead of at 10.
		Assert.InRange(player.transform.position.y, 6.5f, 7f);
	}

	[Fact]
	public void ManaComesBackOverTimeAndASkillSpendsItOnlyWhenThereIsEnough()
	{
		MainSceneCtrl main = Arena.Stage("FireBall");
		PlayerCtrl player = Arena.Player(main);
		player.info.vMoveDir = Vector2.right;
		player.info.bMove = false;
		Assert.Equal(0, (int)player.info.nMP);
		// MP starts at 0 and comes back one point per 3 s, so 3.1 s gives exactly 1.
		Assert.Equal(3f, (float)player.info.fMPRatio, 3);

		Engine.Run(3.1f);
		Assert.Equal(1, (int)player.info.nMP);
		Assert.False(player.IsFirable(0));
		// With too little MP, the press casts nothing and spends nothing.
		main.skillbuttons[0].onClick.Invoke();
		Engine.Step();
		Assert.Equal(1, (int)player.info.nMP);
		Assert.False(player.Skills[0].IsUsing());

		player.info.nMP = player.info.nMaxMP;
		Engine.Run(3.1f);
		Assert.Equal(10, (int)player.info.nMP);
		Assert.True(player.IsFirable(0));
		main.skillbuttons[0].onClick.Invoke();
		Engine.Step();
		Assert.True(player.Skills[0].IsUsing());
		// The skill's cost is taken once, when it is cast.
		Assert.Equal(10 - player.Skills[0].cost, (int)player.info.nMP);
	}

	[Fact]
	public void AutoModeWalksToTheNearestMonsterAndShootsItDown()
	{
		MainSceneCtrl main = Arena.Stage();
		PlayerCtrl player = Arena.Player(main);
		MonsterBase far = Arena.Spawn(main, "GoblinWrrCtrl", new Vector2(-15f, 8f), 1000f, 0f);
		// The near monster has 6 HP and the far one 1000. Auto mode must walk right (x over 4) to
		// kill the near one and never touch the far one.
		MonsterBase near = Arena.Spawn(main, "GoblinWrrCtrl", new Vector2(12f, 0f), 6f, 0f);

		main.OnOffAutoMode();
		Assert.True((bool)AppData.bAutoMode);
		// While auto mode is on, the button shows sprite 0.
		Assert.Same(main.sprAutoButtonOnOff[0], main.imgButton.overrideSprite);
		Assert.True(Engine.RunUntil(() => near.info.fHP <= 0f, 6f));
		Assert.True(player.transform.position.x > 4f);
		Assert.Equal((float)far.info.fMaxHP, (float)far.info.fHP);

		main.OnOffAutoMode();
		Assert.False((bool)AppData.bAutoMode);
		Vector3 stopped = player.transform.position;
		Engine.Run(1f);
		// Turning auto mode off leaves the player exactly where he stopped.
		Assert.Equal(stopped, player.transform.position);
	}

	[Fact]
	public void PlayerHitDownToNothingDiesAndTheFailPopupComesUp()
	{
		MainSceneCtrl main = Arena.Stage();
		PlayerCtrl player = Arena.Player(main);
		// The popup is hidden first so that the wait below sees it come up.
		FailMsgPopup.instance.gameObject.SetActive(false);
		HitPoint hit = player.transform.Find("HitPoint").GetComponent<HitPoint>();
		MonsterBase mob = Arena.Spawn(main, "GoblinWrrCtrl", new Vector2(8f, 0f), 10f);

		// A hit of max HP minus 1 leaves 1 HP. The 5 that follows is more than enough to kill.
		hit.ProcessHit(mob.gameObject, (float)player.info.fMaxHP - 1f);
		Engine.Run(0.5f);
		Assert.Equal(1f, (float)player.info.fHP, 3);
		Assert.False((bool)AppData.bClearProc);
		hit.ProcessHit(mob.gameObject, 5f);
		Engine.Step();
		Assert.True((bool)AppData.bClearProc);
		// The death is counted once.
		Assert.Equal(1, main.nDie);
		Assert.True(Engine.RunUntil(() => FailMsgPopup.instance.gameObject.activeSelf, 5f));
		player.info.vMoveDir = Vector2.right;
		player.BaseAttack();
		// A dead player's attack starts nothing.
		Assert.False(player.baseAttack.IsUsing());
	}
}

// The stage scene ("main") as the game loads it, its stage data emptied (no waves, walls or traps) so that a test puts in its
// own monsters the way StageBuilder's waves do; the player is made by MainSceneCtrl.Start (AppData.CreatePlayer, PlayerCtrl.Init).
internal static class Arena
{
	// The stage with the skills of slots 1-3 (slots 4-6: the second preset).
	public static MainSceneCtrl Stage(params string[] _slots)
	{
		return Stage(null, _slots);
	}

	// The same, with the saved data a test sets (equipment, upgrades...) put in after the boot's defaults, and the stage
	// data it registers in place of the empty one.
	public static MainSceneCtrl Stage(Action _data, params string[] _slots)
	{
		// Order matters: InitData resets the saved data, then the slots and skill levels are set.
		// The Step below runs Start, which reads them, so they must be set before it.
		Scenes.RegisterAll();
		Engine.LoadScene("main");
		AppData.InitData();
		AppData.nCurrentStageNum = 1;
		// Every slot is written, with unused ones empty, so only the given skills are equipped.
		AppData.strSkillSlot1 = _slots.Length > 0 ? _slots[0] : string.Empty;
		AppData.strSkillSlot2 = _slots.Length > 1 ? _slots[1] : string.Empty;
		AppData.strSkillSlot3 = _slots.Length > 2 ? _slots[2] : string.Empty;
		AppData.strSkillSlot4 = _slots.Length > 3 ? _slots[3] : string.Empty;
		AppData.strSkillSlot5 = _slots.Length > 4 ? _slots[4] : string.Empty;
		AppData.strSkillSlot6 = _slots.Length > 5 ? _slots[5] : string.Empty;
		foreach (string slot in _slots)
			AppData.SetSkillState(slot, 1);

		GameObject data = new GameObject("stage_in_mob_1");
		StageData waves = data.AddComponent<StageData>();
		// Six waves with no monsters, so nothing spawns unless a test puts it in.
		for (int i = 0; i < 6; i++)
			waves.liWaves.Add(new StageData.WaveData { fThum = 1f });
		// The prefabs are registered under the paths of stage 1, the stage set above.
		Engine.RegisterPrefab("Prefabs/instage/StageMonsterData/stage_in_mob_1", data);
		GameObject walls = new GameObject("step_in_statics_1");
		walls.AddComponent<StaticsData>();
		Engine.RegisterPrefab("Prefabs/instage/StageSteps/step_in_statics_1", walls);
		GameObject objs = new GameObject("stage_in_obj_1");
		objs.AddComponent<StageObjsData>();
		Engine.RegisterPrefab("Prefabs/instage/StageObjs/stage_in_obj_1", objs);
		// The test's data goes in after the defaults and before Start reads it.
		if (_data != null)
			_data();
		Engine.Step();
		MainSceneCtrl main = GameObject.Find("MainScene").GetComponent<MainSceneCtrl>();
		// A kill target of 1000 keeps the few kills in a test from clearing the stage.
		main.nWantKillCount = 1000;
		return main;
	}

	// The player, its shots firing as fast as they are asked for (BaseAttack spaces them by the wall clock).
	public static PlayerCtrl Player(MainSceneCtrl _main)
	{
		PlayerCtrl player = _main.Player.GetComponent<PlayerCtrl>();
		// An attack ratio of 0 leaves no wait between shots.
		player.info.fAttRatio = 0f;
		return player;
	}

	// The player standing still, facing right (where skills go when no monster is near), with full MP.
	public static void Ready(PlayerCtrl _player)
	{
		_player.info.vMoveDir = Vector2.right;
		_player.info.bMove = false;
		_player.info.nMP = _player.info.nMaxMP;
	}

	// A monster of that class put in as a wave puts it: a clone of the builder's original, its data, Init.
	public static MonsterBase Spawn(MainSceneCtrl _main, string _type, Vector2 _pos, float _hp, float _speed = 1.5f, float _att = 1f, int _coin = 1)
	{
		GameObject mob = UnityEngine.Object.Instantiate(Prefabs.MonsterOriginal(_type));
		MonsterBase mb = mob.GetComponent<MonsterBase>();
		mob.transform.position = _pos;
		mb.info.nState = -1;
		mb.LoadData = new MonsterBase.InfoFromEditor { bDirty = true, fMaxHP = _hp, fAtt = _att, nHaveCoin = _coin, fMoveSpeed = _speed };
		mb.vInitPos = _pos;
		// the builder's coin pool holds a coin for each monster of the stage
		if (_main != null)
			_main.Coins.Init(1, Resources.Load<GameObject>("Prefabs/Coin"));
		// Init is called through reflection by name, so renaming it fails only when the test runs.
		mb.GetType().GetMethod("Init").Invoke(mb, null);
		if (_main != null)
			_main.Monsters.Add(mob);
		return mb;
	}

	// A wall of the builder's kind at a place, taken from the builder's pool of that kind.
	public static StoneBaseCtrl Wall(string _type, Vector2 _pos)
	{
		StageBuilder builder = GameObject.Find("StageBuilder").GetComponent<StageBuilder>();
		// The index follows the order of the builder's liWallOris. An unlisted name gives -1.
		int idx = Array.IndexOf(new[] { "WoodWallCtrl", "StoneWallCtrl", "IronWallCtrl", "InvisiableWallCtrl", "NormalWallCtrl", "DontGroundCtrl" }, _type);
		GameObject go = UnityEngine.Object.Instantiate(builder.liWallOris[idx]);
		go.transform.position = _pos;
		return go.GetComponent<StoneBaseCtrl>();
	}

	/// <summary>
	/// The pooled objects that are active right now.
	/// </summary>
	public static List<GameObject> Active(ObjectPool _pool)
	{
		var li = new List<GameObject>();
		for (int i = 0; i < _pool.Count; i++)
			if (_pool.IsActive(i))
				li.Add(_pool[i]);
		return li;
	}
}
