/*
 * Fires the player's basic attack at walls of each kind and checks which walls stop the shots,
 * which lose hit points and break, and which stay. Shoot turns the player with one pad step, holds
 * the attack pad, and reports how far along that direction any active shot got.
 */
using UnityEngine;
using Xunit;

public class StageObjectTests : GameTest
{
	static StaticsData.WallData Wall(string _type, float _x, float _y)
	{
		return new StaticsData.WallData { strType = _type, strUUID = _type, vPos = new Vector3(_x, _y, 0f) };
	}

	// The player turned toward _dir (a step of the pad), the attack pad held for _seconds: the shots' farthest reach along it.
	static float Shoot(MainSceneCtrl _main, Vector2 _dir, float _seconds)
	{
		PlayerCtrl player = Arena.Player(_main);
		VirtualPad pad = GameObject.Find("VPad").GetComponent<VirtualPad>();
		VirtualPad_att att = GameObject.Find("pad_att").GetComponent<VirtualPad_att>();
		pad.OnPad(_dir);
		Engine.Step();
		// Released at once so the player faces _dir without walking off.
		pad.OnRelease();
		// Stays at float.MinValue if no shot is ever active.
		float fReach = float.MinValue;
		att.OnPad(_dir);
		Engine.RunUntil(() =>
		{
			foreach (GameObject shot in Arena.Active(player.baseAttack.pool))
				fReach = Mathf.Max(fReach, shot.transform.position.x * _dir.x + shot.transform.position.y * _dir.y);
			// Never true, so RunUntil runs the full _seconds while the reach is sampled each step.
			return false;
		}, _seconds);
		att.OnRelease();
		return fReach;
	}

	[Fact]
	public void BasicAttackTakesAnIronWallsHitPointsAndBreaksItBackToItsPool()
	{
		MainSceneCtrl main = StageObjTrapTests.Stage(new StageObjsData.StageObjData[0], Wall("IronWallCtrl", 2f, 0f));
		StageBuilder builder = main.builder.GetComponent<StageBuilder>();
		GameObject wall = builder.Irons[0];
		Assert.True(wall.activeSelf);

		// The iron wall at x 2 stops shots within 2 units and loses some of its hit points.
		Assert.InRange(Shoot(main, Vector2.right, 0.5f), 0f, 2f);
		Assert.True(wall.activeSelf);
		Assert.True(wall.GetComponent<StoneBaseCtrl>().nHP < 8);
		Shoot(main, Vector2.right, 3f);
		Assert.False(wall.activeSelf);
		// The broken wall is back in its pool: the next Alloc hands out the same object.
		Assert.Same(wall, builder.Irons.Alloc());
	}

	[Fact]
	public void UnbreakableWallsStayWhetherTheyStopShotsOrLetThemThrough()
	{
		MainSceneCtrl main = StageObjTrapTests.Stage(new StageObjsData.StageObjData[0], Wall("NormalWallCtrl", 0f, 2f), Wall("InvisiableWallCtrl", -2f, 0f));
		StageBuilder builder = main.builder.GetComponent<StageBuilder>();

		Assert.InRange(Shoot(main, Vector2.up, 0.5f), 0f, 2f);
		// The normal wall at y 2 stops shots going up, while shots going left pass the invisible
		// wall at x -2 and get beyond 3.
		Assert.True(Shoot(main, Vector2.left, 1f) > 3f);
		Assert.True(builder.Normals[0].activeSelf);
		Assert.True(builder.Invisiables[0].activeSelf);
	}
}
