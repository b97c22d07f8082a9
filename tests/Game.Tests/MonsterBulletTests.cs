using Play;
using UnityEngine;
using Xunit;

public class MonsterBulletTests : GameTest
{
	// A shot of the class in a pool of its own (as a monster's MyOriBullets), handed out with its owner and pool as the
	// monsters' patterns do, at a place.
	internal static MonsterBulletBaseCtrl Shot(MonsterBase _owner, string _type, Vector2 _at)
	{
		var pool = new ObjectPool();
		// A pool of two of its own, so a shot's return can be seen on the pool it was handed.
		pool.Init(2, Prefabs.MonsterShot(_type));
		GameObject go = pool.Alloc();
		var shot = go.GetComponent<MonsterBulletBaseCtrl>();
		// Owner and pool set before the first frame: a hit reads the owner's attack, and a
		// finished shot goes back to this pool.
		shot.Owner = _owner.gameObject;
		shot.Pool = pool;
		go.transform.position = _at;
		return shot;
	}

	static MonsterBase Owner(MainSceneCtrl _main, string _type)
	{
		// the bee's flower shot stops its owner's pattern when it goes
		string owner = _type == "BigBeeBullet2Ctrl" ? "BigBee2Ctrl" : "GoblinWrrCtrl";
		return Arena.Spawn(_main, owner, new Vector2(-15f, 9f), 30f, 0f, 3f);
	}

	// Every shot that touches the player's HitPoint hurts him (HitPoint.ProcessHit with its owner's attack).
	[Theory]
	[InlineData("BulletCtrl")]
	[InlineData("Bullet2Ctrl")]
	[InlineData("BalrogFBulletCtrl")]
	[InlineData("BalrogFlameSwordCtrl")]
	[InlineData("BalrogHBulletCtrl")]
	[InlineData("BeholderRasorCtrl")]
	[InlineData("BigBeeBulletCtrl")]
	[InlineData("BigBeeBullet2Ctrl")]
	[InlineData("BigBeeBullet3Ctrl")]
	[InlineData("BigBeeBullet4Ctrl")]
	[InlineData("CerberusHandAreaCtrl")]
	[InlineData("Cyclops_ChainCtrl")]
	[InlineData("DragonianBulletCtrl")]
	[InlineData("FallenBulletCtrl")]
	[InlineData("FallenFireBulletCtrl")]
	[InlineData("FireBearBulletCtrl")]
	[InlineData("FireBearCrowCtrl")]
	[InlineData("FireSpirit2Bullet2Ctrl")]
	[InlineData("GBLRoad_B")]
	[InlineData("GBLRoadsBoom")]
	[InlineData("GargoyleCircleBulletCtrl")]
	[InlineData("GrimGhostCtrl")]
	[InlineData("GrimGhostParCtrl")]
	[InlineData("GrimRingCtrl")]
	[InlineData("HammerBoubleCtrl")]
	[InlineData("HammerBulletCtrl")]
	[InlineData("HarpyWingBulletCtrl")]
	[InlineData("HarpyWingBullet2Ctrl")]
	[InlineData("LavaBulletCtrl")]
	[InlineData("Mantisman_BoundBallCtrl")]
	[InlineData("OgreBulletCtrl")]
	[InlineData("OgreBullet2Ctrl")]
	[InlineData("OgreEffectCtrl")]
	[InlineData("OrcRoadsAxe")]
	[InlineData("OrcsOrv")]
	[InlineData("RedDragonBoomCtrl")]
	[InlineData("RedDragonBulletCtrl")]
	[InlineData("RedDragonChainBallCtrl")]
	[InlineData("RedDragonFlameCtrl")]
	[InlineData("RedDragonHBulletCtrl")]
	[InlineData("RedOrcMgcBulletCtrl")]
	[InlineData("RedOrcWrrBulletCtrl")]
	[InlineData("RockBulletCtrl")]
	[InlineData("SkullOrv")]
	[InlineData("StoneGolemArmBulletCtrl")]
	[InlineData("TrollEffect1Ctrl")]
	public void ShotsHurtThePlayerTheyTouch(string _type)
	{
		MainSceneCtrl main = Arena.Stage();
		PlayerCtrl player = Arena.Player(main);
		player.info.fHP = 1000f;
		MonsterBase owner = Owner(main, _type);
		Shot(owner, _type, player.transform.position);
		// Half a second is enough for a shot that starts on the player.
		Assert.True(Engine.RunUntil(() => player.info.fHP < 1000f, 0.5f));
	}

	// A flying shot goes back to its pool when it hits the player, the stage's edge ("Wall"), a wall of the stage ("Stone")
	// or the pet's shield ("PetsShield"), which it wears down.
	[Fact]
	public void FlyingShotsStopAtThePlayerTheWallsAndThePetShield()
	{
		MainSceneCtrl main = Arena.Stage();
		PlayerCtrl player = Arena.Player(main);
		player.info.fHP = 1000f;
		const string strType = "BulletCtrl";
		MonsterBase owner = Owner(main, strType);
		// The stone at (6,-6), the shield at (-6,-6) and the edge shot at (19,0) are apart, so
		// each shot touches only its own target.
		StoneBaseCtrl stone = Arena.Wall("NormalWallCtrl", new Vector2(6f, -6f));
		GameObject shield = Play.Kit.Tagged("Shield", "PetsShield");
		var guard = shield.AddComponent<PetsShieldCtrl>();
		guard.nMaxCount = 3;
		CircleCollider2D col = shield.AddComponent<CircleCollider2D>();
		col.radius = 1f;
		col.isTrigger = true;
		shield.transform.position = new Vector3(-6f, -6f, 0f);

		MonsterBulletBaseCtrl[] shots =
		{
			Shot(owner, strType, player.transform.position),
			Shot(owner, strType, new Vector2(19f, 0f)),
			Shot(owner, strType, stone.transform.position),
			Shot(owner, strType, shield.transform.position),
		};
		Engine.Run(0.3f);
		foreach (MonsterBulletBaseCtrl shot in shots)
			Assert.False(shot.gameObject.activeSelf);
		// Only the shot on the player hurts him: exactly one attack of its owner.
		Assert.Equal(1000f - (float)owner.info.fAtt, (float)player.info.fHP);
		// One hit on a shield of three takes off one.
		Assert.Equal(1, guard.nCount);
		// The shot stops at the wall; the wall itself stays.
		Assert.True(stone.gameObject.activeSelf);
	}

	// The black dragon's blast (Init, as its normal attack fires it) reaches 6 from the muzzle along its facing.
	[Fact]
	public void TheDragonsBlastHurtsThePlayerAheadOfTheMuzzle()
	{
		MainSceneCtrl main = Arena.Stage();
		PlayerCtrl player = Arena.Player(main);
		player.info.fHP = 1000f;
		MonsterBase owner = Owner(main, "BlackDragonBlastCtrl");
		// 2.9 to the player's left, inside the blast's 6.
		var blast = (BlackDragonBlastCtrl)Shot(owner, "BlackDragonBlastCtrl", (Vector2)player.transform.position + new Vector2(-2.9f, 0f));
		blast.Init();
		Assert.True(Engine.RunUntil(() => player.info.fHP < 1000f, 1f));
	}

	// The harpy's and the bee's carrier shots let their wing shots go at the target (Init), and those hurt.
	[Theory]
	[InlineData("HarpyBulletCtrl")]
	[InlineData("BigBeeBullet5Ctrl")]
	public void CarrierShotsSendTheirWingsAtThePlayer(string _type)
	{
		MainSceneCtrl main = Arena.Stage();
		PlayerCtrl player = Arena.Player(main);
		player.info.fHP = 1000f;
		MonsterBase owner = Owner(main, _type);
		MonsterBulletBaseCtrl shot = Shot(owner, _type, new Vector2(3f, 3f));
		// The two carriers' Init take different arguments.
		var harpy = shot as HarpyBulletCtrl;
		if (harpy != null)
			harpy.Init(player.gameObject, 0f);
		else
			((BigBeeBullet5Ctrl)shot).Init(player.gameObject);
		Assert.True(Engine.RunUntil(() => player.info.fHP < 1000f, 2f));
	}
}
