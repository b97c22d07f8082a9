using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StageBuilderTests : GameTest
{
	[Fact]
	public void WavesSpawnTheirNamedMonstersAtTheirPlacesAfterTheirTimers()
	{
		StageData.WaveData first = new StageData.WaveData { fThum = 1f };
		StageKit.AddMob(first, "GoblinWrrCtrl", new Vector2(3f, 0f), 10f, 5);
		StageKit.AddMob(first, "OrcWrrCtrl", new Vector2(-3f, 0f), 20f, 5);
		StageData.WaveData second = new StageData.WaveData { fThum = 2f };
		StageKit.AddMob(second, "GoblinWrrCtrl", new Vector2(0f, 3f), 10f, 5);
		StageBuilder builder = StageKit.Stage(1, new[] { first, second });
		MainSceneCtrl main = StageKit.MainScene();

		builder.Init(1);
		Assert.Equal(3, main.nWantKillCount);
		Engine.Run(0.9f);
		Assert.Empty(main.Monsters);

		Assert.True(Engine.RunUntil(() => main.Monsters.Count == 2, 0.5f));
		MonsterBase goblin = main.Monsters[0].GetComponent<MonsterBase>();
		MonsterBase orc = main.Monsters[1].GetComponent<MonsterBase>();
		Assert.IsType<GoblinWrrCtrl>(goblin);
		Assert.IsType<OrcWrrCtrl>(orc);
		Assert.Equal(new Vector3(3f, 0f, 0f), goblin.vInitPos);
		Assert.Equal(new Vector3(-3f, 0f, 0f), orc.vInitPos);
		// stages 1-10 halve the data's HP, every stage adds a fifth of it; coins are 0.8 of the data's
		Assert.Equal(6f, (float)goblin.info.fMaxHP, 3);
		Assert.Equal(12f, (float)orc.info.fHP, 3);
		Assert.Equal(4, (int)goblin.info.nHaveCoin);
		Assert.True(goblin.gameObject.activeInHierarchy);

		Engine.Run(1.8f);
		Assert.Equal(2, main.Monsters.Count);
		Assert.True(Engine.RunUntil(() => main.Monsters.Count == 3, 0.5f));
		Assert.IsType<GoblinWrrCtrl>(main.Monsters[2].GetComponent<MonsterBase>());
		Assert.Equal("WAVE 2/2", builder.txtCurWave.text);
	}
}

// The stage scene's pieces that StageBuilder.Init, the monsters it spawns and the player's basic attack look up, built as the
// stage scene and its prefabs hold them.
internal static class StageKit
{
	public static void AddMob(StageData.WaveData _wave, string _type, Vector2 _pos, float _hp, int _coin = 1)
	{
		_wave.liPosInWave.Add(_pos);
		_wave.liDataInWave.Add(new MonsterBase.InfoFromEditor { bDirty = true, fMaxHP = _hp, nHaveCoin = _coin, fMoveSpeed = 1f });
		_wave.liTypes.Add(_type);
	}

	public static MainSceneCtrl MainScene()
	{
		return GameObject.Find("MainScene").GetComponent<MainSceneCtrl>();
	}

	// Stage _stage with its waves (the rest of the six empty) and walls, registered as StageBuilder.Init loads them; the
	// builder's Start has run.
	public static StageBuilder Stage(int _stage, StageData.WaveData[] _waves, params StaticsData.WallData[] _walls)
	{
		AppData.eMainMode = AppData.MAIN_MODE.Main_StageMode;
		AppData.nCurrentStageNum = _stage;
		StageBuilder builder = null;
		Engine.Build(() =>
		{
			new GameObject("SoundManager").AddComponent<SoundManager>();
			// MainSceneCtrl's Start (player, HUD, ads) is the stage scene's own job: here it holds the stage's lists and pools
			MainSceneCtrl main = new GameObject("MainScene").AddComponent<MainSceneCtrl>();
			main.enabled = false;
			main.minimap_s = new GameObject("Minimap_S");
			ComboView combo = new GameObject("ComboView").AddComponent<ComboView>();
			combo.txtCombo = Child<Text>(combo.gameObject, "txtCombo");
			combo.gameObject.SetActive(false);
			main.ComboView = combo.gameObject;

			RegisterEffects();
			RegisterStage(_stage, _waves, _walls);
			builder = Builder();
		});
		Engine.Step();
		return builder;
	}

	// The player with its basic attack made ready as PlayerCtrl.Init does; it fires as fast as it is pressed.
	public static PlayerCtrl Player()
	{
		PlayerCtrl player = null;
		Engine.Build(() =>
		{
			GameObject shot = new GameObject("BasicAttack");
			shot.tag = "Skill";
			shot.AddComponent<SpriteRenderer>();
			CircleCollider2D col = shot.AddComponent<CircleCollider2D>();
			col.radius = 0.3f;
			col.isTrigger = true;
			shot.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
			shot.AddComponent<LinearMovable>();
			BasicAttack attack = shot.AddComponent<BasicAttack>();
			attack.nElem = 4;
			attack.nCost = 0;
			attack.DamageRatioSteps = new[] { 1f, 1f, 1f, 1f, 1f, 1f };
			Engine.RegisterPrefab("Prefabs/Skills/Common/BasicAttack", shot);

			GameObject go = new GameObject("basicCloth");
			go.tag = "Player";
			player = go.AddComponent<PlayerCtrl>();
			Child<SpriteRenderer>(Child<SpriteRenderer>(go, "Hand").gameObject, "Weapon");
		});
		AppData.nCurrentBasicAttackCount = 0;
		AppData.bClearProc = false;
		AppData.bBossStopAction = false;
		player.baseAttack.Player = player.gameObject;
		player.baseAttack.Init();
		player.info.fAttRatio = 0f;
		return player;
	}

	// One press of the attack toward _dir (or the nearest monster); runs until the shot is back in its pool.
	public static GameObject Shoot(PlayerCtrl _player, Vector2 _dir)
	{
		_player.info.vMoveDir = _dir;
		_player.BaseAttack();
		GameObject shot = null;
		for (int i = 0; i < _player.baseAttack.pool.Count; i++)
			if (_player.baseAttack.pool.IsActive(i))
				shot = _player.baseAttack.pool[i];
		Assert.NotNull(shot);
		Engine.RunUntil(() => !shot.activeSelf, 1f);
		return shot;
	}

	public static T Child<T>(GameObject _parent, string _name) where T : Component
	{
		GameObject go = new GameObject(_name);
		go.transform.SetParent(_parent.transform);
		return go.AddComponent<T>();
	}

	static GameObject Prefab(string _path, GameObject _go)
	{
		return Engine.RegisterPrefab(_path, _go);
	}

	// What a spawned monster loads: coins, status ailments, damage numbers, its minimap mark.
	static void RegisterEffects()
	{
		GameObject coin = new GameObject("Coin");
		coin.AddComponent<SpriteRenderer>();
		coin.AddComponent<CoinCtrl>();
		Prefab("Prefabs/Coin", coin);

		GameObject sa = new GameObject("StatusAilments");
		sa.AddComponent<StatusAilments>();
		foreach (string effect in new[] { "SA_Burn_Effect", "SA_Freeze_Effect", "SA_Electric_Effect", "SA_Slow_Effect" })
			Child<ParticleSystem>(sa, effect);
		Prefab("Prefabs/StatusAilments", sa);

		GameObject font = new GameObject("DamageFont");
		font.AddComponent<DamageFont>().txtDamage = Child<Text>(font, "txtDamage");
		Prefab("Prefabs/DamageFont", font);

		foreach (string mark in new[] { "MiniMob_S", "MiniBoss_S" })
		{
			GameObject go = new GameObject(mark);
			go.AddComponent<SpriteRenderer>();
			go.AddComponent<MiniMapTracker_S>();
			Child<SpriteRenderer>(go, "glow");
			Prefab("Prefabs/Minimap/" + mark, go);
		}
	}

	static void RegisterStage(int _stage, StageData.WaveData[] _waves, StaticsData.WallData[] _walls)
	{
		GameObject mobs = new GameObject("stage_in_mob_" + _stage);
		StageData data = mobs.AddComponent<StageData>();
		for (int i = 0; i < 6; i++)
			data.liWaves.Add(i < _waves.Length ? _waves[i] : new StageData.WaveData { fThum = 1f });
		Prefab("Prefabs/instage/StageMonsterData/stage_in_mob_" + _stage, mobs);

		GameObject statics = new GameObject("step_in_statics_" + _stage);
		StaticsData walls = statics.AddComponent<StaticsData>();
		foreach (StaticsData.WallData wall in _walls)
		{
			walls.liWalls.Add(wall);
			if (wall.strType == "WoodWallCtrl") walls.nWoods++;
			if (wall.strType == "StoneWallCtrl") walls.nStones++;
			if (wall.strType == "IronWallCtrl") walls.nIrons++;
			if (wall.strType == "InvisiableWallCtrl") walls.nInvisialbes++;
			if (wall.strType == "NormalWallCtrl") walls.nNormals++;
			if (wall.strType == "DontGroundCtrl") walls.nDontAreas++;
		}
		Prefab("Prefabs/instage/StageSteps/step_in_statics_" + _stage, statics);

		GameObject objs = new GameObject("stage_in_obj_" + _stage);
		objs.AddComponent<StageObjsData>();
		Prefab("Prefabs/instage/StageObjs/stage_in_obj_" + _stage, objs);
	}

	static StageBuilder Builder()
	{
		StageBuilder builder = new GameObject("StageBuilder").AddComponent<StageBuilder>();
		builder.liOris = new List<GameObject> { Monster(typeof(GoblinWrrCtrl)), Monster(typeof(OrcWrrCtrl)), Monster(typeof(OrcNgtCtrl)) };
		builder.liWallOris = new List<GameObject>
		{
			Wall("WoodWall", typeof(StoneBaseCtrl), "Stone"),
			Wall("StoneWall", typeof(StoneBaseCtrl), "Stone"),
			Wall("IronWall", typeof(IronWallCtrl), "Stone"),
			Wall("InvisiableWall", typeof(InvisiableWallCtrl), "Stone"),
			Wall("NormalWall", typeof(NormalWallCtrl), "Stone"),
			Wall("DontGround", typeof(DontGroundCtrl), "DontGo"),
		};

		GameObject ui = new GameObject("WaveUI");
		builder.imgTimer = new Image[6];
		for (int i = 0; i < builder.imgTimer.Length; i++)
			builder.imgTimer[i] = Child<Image>(ui, "imgTimer" + i);
		builder.imgTri = new Image[5];
		for (int i = 0; i < builder.imgTri.Length; i++)
			builder.imgTri[i] = Child<Image>(ui, "imgTri" + i);
		builder.txtCurWave = Child<Text>(ui, "txtCurWave");
		builder.BossHP = new GameObject[2];
		for (int i = 0; i < builder.BossHP.Length; i++)
		{
			BossHP hp = Child<BossHP>(ui, "BossHP" + i);
			hp.imgHP = Child<Image>(hp.gameObject, "imgHP");
			builder.BossHP[i] = hp.gameObject;
		}
		builder.Warrings = new[] { Child<SpriteRenderer>(ui, "Warring0").gameObject, Child<SpriteRenderer>(ui, "Warring1").gameObject };
		builder.Second = Child<Image>(ui, "Second").gameObject;
		builder.Second.AddComponent<UITweenColor>().duration = 0.3f;
		builder.sprWarringSec = Sprites("warring_sec_", 3);
		builder.sprWarringWave = Sprites("warring_wave_", 6);
		builder.sprStageBG = Sprites("stage_bg_", 10);
		builder.StageBG = new[] { Child<SpriteRenderer>(ui, "StageBG") };
		builder.CinematicObjects = new GameObject[10];
		for (int i = 0; i < builder.CinematicObjects.Length; i++)
			builder.CinematicObjects[i] = Engine.MakeAsset(new GameObject("Stage" + (i + 1) + "Cinematic"));
		return builder;
	}

	// A monster prefab: tagged "Enemy", its class, the body parts MonsterBase recolours, its trigger "HitPoint".
	static GameObject Monster(Type _type)
	{
		GameObject go = new GameObject(_type.Name);
		go.tag = "Enemy";
		go.AddComponent<SpriteRenderer>();
		go.AddComponent<Animator>();
		go.AddComponent<Rigidbody2D>();
		go.AddComponent<CircleCollider2D>().radius = 0.4f;
		Child<SpriteRenderer>(go, "Body");
		Child<SpriteRenderer>(go, "Head");
		HitPoint hit = Child<HitPoint>(go, "HitPoint");
		hit.gameObject.tag = "HitPoint";
		hit.Owner = go;
		CircleCollider2D col = hit.gameObject.AddComponent<CircleCollider2D>();
		col.radius = 0.4f;
		col.isTrigger = true;
		go.AddComponent(_type);
		return Engine.MakeAsset(go);
	}

	static GameObject Wall(string _name, Type _ctrl, string _tag)
	{
		GameObject go = new GameObject(_name);
		go.tag = _tag;
		go.AddComponent<SpriteRenderer>();
		go.AddComponent<BoxCollider2D>();
		go.AddComponent(_ctrl);
		return Engine.MakeAsset(go);
	}

	static Sprite[] Sprites(string _prefix, int _count)
	{
		Sprite[] arr = new Sprite[_count];
		for (int i = 0; i < _count; i++)
			arr[i] = new Sprite(64, 64) { name = _prefix + i };
		return arr;
	}
}
