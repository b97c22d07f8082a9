/*
 * Builds stage 1 with chosen stage objects and walls, then checks what each trap or pickup does to
 * the player or shows on screen. Stage registers two prefabs under the stage-1 paths in the set-up
 * it hands Arena.Stage: one holds the object list, the other the walls with a count for each wall
 * type. Obj gives each object its type as UUID and can tie it to a wall by that wall's type and
 * UUID. Find asserts that an object of a type is present. Walk puts the player on a spot and runs
 * one frame so the stage reacts.
 */
using UnityEngine;
using Xunit;

public class StageObjTrapTests : GameTest
{
	// Stage 1 with its stage objects (StageObjsData, put in by StageBuilder.Init from the builder's originals) and walls.
	internal static MainSceneCtrl Stage(StageObjsData.StageObjData[] _objs, params StaticsData.WallData[] _walls)
	{
		return Arena.Stage(() =>
		{
			GameObject objs = new GameObject("stage_in_obj_1");
			objs.AddComponent<StageObjsData>().liObjs.AddRange(_objs);
			Engine.RegisterPrefab("Prefabs/instage/StageObjs/stage_in_obj_1", objs);
			GameObject statics = new GameObject("step_in_statics_1");
			StaticsData walls = statics.AddComponent<StaticsData>();
			foreach (StaticsData.WallData wall in _walls)
			{
				walls.liWalls.Add(wall);
				// Each count has to match its type's entries in liWalls; a type not named here
				// goes into the list uncounted.
				if (wall.strType == "WoodWallCtrl") walls.nWoods++;
				if (wall.strType == "IronWallCtrl") walls.nIrons++;
				if (wall.strType == "InvisiableWallCtrl") walls.nInvisialbes++;
				if (wall.strType == "NormalWallCtrl") walls.nNormals++;
			}
			Engine.RegisterPrefab("Prefabs/instage/StageSteps/step_in_statics_1", statics);
		});
	}

	static StageObjsData.StageObjData Obj(string _type, float _x, float _y, float _deg = 0f, string _wall = "", string _uuid = "")
	{
		// The UUID is the type name; _wall and _uuid name the wall an object is tied to.
		return new StageObjsData.StageObjData { strType = _type, strUUID = _type, vPos = new Vector3(_x, _y, 0f), fDeg = _deg,
		                                        strConnectedType = _wall, strConnectedUUID = _uuid };
	}

	static T Find<T>() where T : StageObjBaseCtrl
	{
		T t = Object.FindObjectOfType<T>();
		Assert.NotNull(t);
		return t;
	}

	static void Walk(PlayerCtrl _player, Vector2 _to)
	{
		// A teleport, not a walk: no spot in between is crossed.
		_player.transform.position = _to;
		Engine.Step();
	}

	[Fact]
	public void DrinksRefillHpAndMpOnceWhenWalkedOver()
	{
		MainSceneCtrl main = Stage(new[] { Obj("HPDrink", 4f, 0f), Obj("MPDrink", -4f, 0f) });
		PlayerCtrl player = Arena.Player(main);
		player.info.fHP = 1f;
		player.info.nMP = 8;

		Walk(player, new Vector2(4f, 0f));
		// From 1 HP the drink lands somewhere between 2 and 6, and its sprite then hides.
		Assert.InRange((float)player.info.fHP, 2f, 6f);
		Assert.False(Find<HPDrink>().GetComponent<SpriteRenderer>().enabled);
		float hp = player.info.fHP;
		Walk(player, Vector2.zero);
		Walk(player, new Vector2(4f, 0f));
		// Stepping off and back on gives nothing more while it is hidden.
		Assert.Equal(hp, (float)player.info.fHP);

		Walk(player, new Vector2(-4f, 0f));
		// MP goes from 8 to 10.
		Assert.Equal(10, (int)player.info.nMP);

		// ten seconds later both come back
		Walk(player, new Vector2(0f, 20f));
		// 10.5 s is just past the ten, with the player 20 units away so the returning drinks are
		// not touched.
		Engine.Run(10.5f);
		Assert.True(Find<HPDrink>().GetComponent<SpriteRenderer>().enabled);
		Assert.True(Find<MPDrink>().GetComponent<SpriteRenderer>().enabled);
	}

	[Fact]
	public void LavaSlowsAndBurnsThePlayerWhileHeStandsInIt()
	{
		MainSceneCtrl main = Stage(new[] { Obj("LavaTrap", 4f, 0f) });
		PlayerCtrl player = Arena.Player(main);
		float hp = player.info.fHP;

		Walk(player, new Vector2(4f, 0f));
		Assert.True((bool)player.info.bInLava);
		// In lava the run speed equals the slow speed and the debuff shows.
		Assert.Equal((float)player.info.fSlowModeSpeed, (float)player.info.fRunSpeed);
		Assert.True(main.Debuff.activeSelf);
		Engine.Run(2.5f);
		// 2.5 s in lava costs 3 HP.
		Assert.Equal(hp - 3f, (float)player.info.fHP);

		Walk(player, Vector2.zero);
		Assert.False((bool)player.info.bInLava);
		Assert.Equal((float)player.info.fDefaultModeSpeed, (float)player.info.fRunSpeed);
		Engine.Run(2f);
		// After leaving, the speed is back to the default and 2 more seconds cost nothing.
		Assert.Equal(hp - 3f, (float)player.info.fHP);
	}

	[Fact]
	public void GroundThornsComeUpInTurnAndPrickOnlyWhenUp()
	{
		MainSceneCtrl main = Stage(new[] { Obj("GroundThron", 4f, 0f) });
		PlayerCtrl player = Arena.Player(main);
		GameObject thorn = Find<GroundThron>().thron;
		float hp = player.info.fHP;
		Engine.Step();
		Assert.False(thorn.activeSelf);

		Walk(player, new Vector2(4f, 0f));
		// Standing on a lowered thorn costs nothing.
		Assert.Equal(hp, (float)player.info.fHP);
		Assert.True(Engine.RunUntil(() => thorn.activeSelf, 1.5f));
		Engine.Step();
		// One frame after it rises, 1 HP is gone.
		Assert.Equal(hp - 1f, (float)player.info.fHP);
		Assert.True(Engine.RunUntil(() => !thorn.activeSelf, 2f));
		Assert.True(Engine.RunUntil(() => thorn.activeSelf, 1.5f));
		Engine.Step();
		// Down and up again, it pricks once more, 2 HP in all.
		Assert.Equal(hp - 2f, (float)player.info.fHP);
	}

	[Fact]
	public void LasersBlinkOnToTheWallAheadAndStopForGoodWhenTheirWallBreaks()
	{
		// The first laser is tied to the wood wall by the UUID "wood"; the second laser is tied to
		// no wall.
		MainSceneCtrl main = Stage(new[] { Obj("Rasor_type1", -6f, 4f, 0f, "WoodWallCtrl", "wood"), Obj("Rasor_type2", 0f, -4f) },
		                           new StaticsData.WallData { strType = "WoodWallCtrl", strUUID = "wood", vPos = new Vector3(-6f, 4f, 0f) });
		PlayerCtrl player = Arena.Player(main);
		Rasor_type1 laser = Find<Rasor_type1>();
		BoxCollider2D beam = laser.rasor.GetComponent<BoxCollider2D>();
		Rasor_type2 twin = Find<Rasor_type2>();
		float hp = player.info.fHP;

		Engine.Step();
		// The beam's collider starts off and turns on within 1.5 s.
		Assert.False(beam.enabled);
		Assert.True(Engine.RunUntil(() => beam.enabled, 1.5f));
		// the beam reaches the stage's edge on the right (the wood wall it sits on is its own)
		Assert.Equal((19.5f - 1f - -6f) / 5.9f, laser.rasor.transform.localScale.x, 1);
		// y 4 is the first laser's row, to its right; arriving there costs 1 HP.
		Walk(player, new Vector2(8f, 4f));
		Assert.Equal(hp - 1f, (float)player.info.fHP);
		// y -4 is the twin's row, and a second HP goes.
		Walk(player, new Vector2(-8f, -4f));
		Assert.Equal(hp - 2f, (float)player.info.fHP);

		GameObject wood = GameObject.Find("StageBuilder").GetComponent<StageBuilder>().Woods[0];
		// Once the tied wood wall is switched off, its laser goes within 6 s, while the twin, tied
		// to nothing, stays.
		wood.SetActive(false);
		Assert.True(Engine.RunUntil(() => !laser.gameObject.activeSelf, 6f));
		Assert.True(twin.gameObject.activeSelf);
	}

	// The stage's ornaments, run by their own coroutines: a bubble breathes (its scale) while its sprite drifts, a light's
	// glow and its sparks fade in and out.
	[Fact]
	public void BubblesBreatheAndDriftAndLightsGlowAndSpark()
	{
		Stage(new[] { Obj("BubbleCtrl", 4f, 0f), Obj("LightObjCtrl", -4f, 0f) });
		BubbleCtrl bubble = Find<BubbleCtrl>();
		Transform spr = bubble.transform.GetChild(0);
		LightObjCtrl light = Find<LightObjCtrl>();
		SpriteRenderer glow = light.GetComponentInChildren<LightGlow>().GetComponent<SpriteRenderer>();
		SpriteRenderer parts = light.GetComponentInChildren<ElemParts>().GetComponent<SpriteRenderer>();
		Vector2 start = spr.position;

		Engine.Run(0.9f);
		// Worked: 0.25 - 0.1 sin 45° ≈ 0.179 and 0.25 - 0.1 sin 35° ≈ 0.193, so at 0.9 s the scale
		// lies between them.
		Assert.InRange(bubble.transform.localScale.x, 0.25f - 0.1f * Mathf.Sin(45f * Mathf.Deg2Rad), 0.25f - 0.1f * Mathf.Sin(35f * Mathf.Deg2Rad));
		Assert.Equal(bubble.transform.localScale.x, bubble.transform.localScale.y);
		Assert.InRange(Vector2.Distance(start, spr.position), 0.05f, 0.09f);
		// Glow alpha at 0.9 s lies between sin 35° ≈ 0.57 and sin 45° ≈ 0.71.
		Assert.InRange(glow.color.a, Mathf.Sin(35f * Mathf.Deg2Rad), Mathf.Sin(45f * Mathf.Deg2Rad));
		Assert.InRange(parts.color.a, 0.2f, 0.9f);
		Engine.Run(1.1f);
		// The glow is near full at 2 s and near zero at 4 s.
		Assert.InRange(glow.color.a, 0.99f, 1f);
		Engine.Run(2f);
		Assert.InRange(glow.color.a, 0f, 0.1f);
	}
}
