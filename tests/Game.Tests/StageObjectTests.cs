using UnityEngine;
using Xunit;

public class StageObjectTests : GameTest
{
	static StaticsData.WallData Wall(string _type, float _x, float _y)
	{
		return new StaticsData.WallData { strType = _type, strUUID = _type, vPos = new Vector3(_x, _y, 0f) };
	}

	[Fact]
	public void BasicAttackTakesAnIronWallsHitPointsAndBreaksItBackToItsPool()
	{
		StageBuilder builder = StageKit.Stage(1, new StageData.WaveData[0], Wall("IronWallCtrl", 2f, 0f));
		PlayerCtrl player = StageKit.Player();
		builder.Init(1);
		GameObject wall = builder.Irons[0];
		Assert.True(wall.activeSelf);

		for (int i = 0; i < 7; i++)
		{
			GameObject shot = StageKit.Shoot(player, Vector2.right);
			Assert.False(shot.activeSelf);
			Assert.True(shot.transform.position.x < 2f);
		}
		Assert.True(wall.activeSelf);
		Assert.Equal(1, wall.GetComponent<StoneBaseCtrl>().nHP);

		StageKit.Shoot(player, Vector2.right);
		Assert.False(wall.activeSelf);
		Assert.Same(wall, builder.Irons.Alloc());
	}

	[Fact]
	public void UnbreakableWallsStayWhetherTheyStopShotsOrLetThemThrough()
	{
		StageBuilder builder = StageKit.Stage(1, new StageData.WaveData[0], Wall("NormalWallCtrl", 0f, 2f), Wall("InvisiableWallCtrl", -2f, 0f));
		PlayerCtrl player = StageKit.Player();
		builder.Init(1);
		GameObject normal = builder.Normals[0];
		GameObject invisible = builder.Invisiables[0];

		for (int i = 0; i < 3; i++)
		{
			GameObject stopped = StageKit.Shoot(player, Vector2.up);
			Assert.True(stopped.transform.position.y < 2f);
			GameObject passed = StageKit.Shoot(player, Vector2.left);
			Assert.True(passed.transform.position.x < -3f);
		}
		Assert.True(normal.activeSelf);
		Assert.True(invisible.activeSelf);
	}
}
