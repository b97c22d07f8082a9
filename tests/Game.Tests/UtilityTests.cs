using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UtilityTests : GameTest
{
	// CamCtrl keeps the main camera on the player, shakes it around him when he is hit (Wave) and comes back, and zooms in.
	[Fact]
	public void CameraFollowsThePlayerShakesWhenHeIsHitAndZooms()
	{
		MainSceneCtrl main = Arena.Stage();
		PlayerCtrl player = Arena.Player(main);
		Camera cam = Camera.main;
		// Walk up for a second so the player is away from where he started before the camera is
		// checked.
		GameObject.Find("VPad").GetComponent<VirtualPad>().OnPad(Vector2.up);
		Engine.Run(1f);
		GameObject.Find("VPad").GetComponent<VirtualPad>().OnRelease();
		Engine.Step();
		Assert.Equal((Vector2)player.transform.position, (Vector2)cam.transform.position);
		Assert.Equal(-10f, cam.transform.position.z);

		MonsterBase mob = Arena.Spawn(main, "GoblinWrrCtrl", new Vector2(-15f, -9f), 10f, 0f);
		player.transform.Find("HitPoint").GetComponent<HitPoint>().ProcessHit(mob.gameObject, 1f);
		Engine.Step();
		// The hit has to move the camera off him, but by no more than 0.08 on x.
		Assert.NotEqual(player.transform.position.x, cam.transform.position.x);
		Assert.InRange(cam.transform.position.x - player.transform.position.x, -0.08f, 0.08f);
		// The shake is over within 0.3 s, and the camera sits on him again.
		Engine.Run(0.3f);
		Assert.Equal((Vector2)player.transform.position, (Vector2)cam.transform.position);

		// a hit while the camera is held (a cinematic's Stop) leaves it following him again after
		cam.GetComponent<CamCtrl>().Stop(Vector2.zero, 0.2f);
		player.transform.Find("HitPoint").GetComponent<HitPoint>().ProcessHit(mob.gameObject, 1f);
		Engine.Run(0.5f);
		Assert.Equal((Vector2)player.transform.position, (Vector2)cam.transform.position);

		cam.GetComponent<CamCtrl>().ZoomIn(2f);
		Engine.Run(1.1f);
		// ZoomIn(2f) run for 1.1 s leaves the orthographic size between 2.5 and 2.7.
		Assert.InRange(cam.orthographicSize, 2.5f, 2.7f);
	}

	// A skill slot's cover (SkillCooltime) shows the seconds left of the skill's cool time, and the slot refuses a press
	// until it is recharged.
	[Fact]
	public void SkillSlotCoversCountTheCoolTimeDownAndHoldThePressesBack()
	{
		MainSceneCtrl main = Arena.Stage("FireBolt");
		PlayerCtrl player = Arena.Player(main);
		Arena.Ready(player);
		SkillCooltime cool = main.skillbuttons[0].transform.parent.Find("Cool").GetComponent<SkillCooltime>();
		Image black = Play.Kit.Get<Image>(cool, "imgBlack");
		Text timer = Play.Kit.Get<Text>(cool, "txtTimer");
		Assert.Equal((int)SkillCooltime.SKILL_STATE.RECHARGED, cool.nState);
		Assert.False(black.enabled);

		main.skillbuttons[0].onClick.Invoke();
		// One cast costs one MP. The 9 is checked again after the refused press below.
		Assert.Equal(9, (int)player.info.nMP);
		Engine.Run(0.5f);
		Assert.Equal((int)SkillCooltime.SKILL_STATE.COOLING, cool.nState);
		Assert.True(black.enabled);
		// The cover shows the time left, 0.5 s into the cool time, as two digits.
		Assert.Equal(string.Format("{0:00}", player.Skills[0].fCoolTime - 0.5f), timer.text);
		Engine.Run(0.5f);
		// Still cooling at 1 s, so the press is refused and the MP stays 9.
		main.skillbuttons[0].onClick.Invoke();
		Assert.Equal(9, (int)player.info.nMP);

		// It must recharge within the skill's own cool time. After that a press costs one MP
		// again.
		Assert.True(Engine.RunUntil(() => cool.nState == (int)SkillCooltime.SKILL_STATE.RECHARGED, player.Skills[0].fCoolTime));
		Assert.False(black.enabled);
		int mp = player.info.nMP;
		main.skillbuttons[0].onClick.Invoke();
		Assert.Equal(mp - 1, (int)player.info.nMP);
	}

	// The slot swap button (SkillSwapCooltime) turns the skill slots and their covers to the other preset, and holds the
	// next swap back for half a second.
	[Fact]
	public void SlotSwapTurnsToTheOtherPresetAndHoldsTheNextSwapBackForHalfASecond()
	{
		MainSceneCtrl main = Arena.Stage("FireBolt", "", "", "IceBolt");
		PlayerCtrl player = Arena.Player(main);
		Arena.Ready(player);
		// Start from preset 0 so the first swap has to land on preset 1.
		AppData.nCurrentSkillPreset = 0;
		Button swap = main.Slot_swap.GetComponent<Button>();
		SkillSwapCooltime cool = main.Slot_swap.GetComponent<SkillSwapCooltime>();
		Image black = Play.Kit.Get<Image>(cool, "imgBlack");
		Text label = main.Slot_swap.transform.Find("Text").GetComponent<Text>();
		SkillCooltime cover2 = main.skillbuttons[0].transform.parent.Find("Cool (1)").GetComponent<SkillCooltime>();

		swap.onClick.Invoke();
		Assert.Equal(1, (int)AppData.nCurrentSkillPreset);
		Assert.Equal("slot2", label.text);
		Assert.True(black.enabled);
		// After the swap, slot 0 casts the second preset's skill from Skills_slot2. The first
		// preset's pool stays empty, and the second cover starts cooling.
		main.skillbuttons[0].onClick.Invoke();
		Assert.NotEmpty(Arena.Active(player.Skills_slot2[0].pool));
		Assert.Empty(Arena.Active(player.Skills[0].pool));
		Assert.True(Play.Kit.Get<Image>(cover2, "imgBlack").enabled);

		Engine.Run(0.3f);
		// 0.3 s after the last swap is inside the half-second hold, so this press is refused.
		swap.onClick.Invoke();
		Assert.Equal(1, (int)AppData.nCurrentSkillPreset);
		// The hold has to end within a further 0.3 s.
		Assert.True(Engine.RunUntil(() => cool.nState == (int)SkillSwapCooltime.SKILL_STATE.RECHARGED, 0.3f));
		Assert.False(black.enabled);
		swap.onClick.Invoke();
		Assert.Equal(0, (int)AppData.nCurrentSkillPreset);
		Assert.Equal("slot1", label.text);
		// the second preset's cover hides while its skill still cools
		Assert.Equal((int)SkillCooltime.SKILL_STATE.COOLING, cover2.nState);
		Assert.False(Play.Kit.Get<Image>(cover2, "imgBlack").enabled);
	}

	// The weapon in the player's hand (PlayerCtrl.Init): a legendary one brings its glow (WeaponGlow2), which flares for half
	// a second when a skill goes off; the upgrade effect (WeaponUpgradeEffect) shows from upgrade 6 in that step's colour.
	[Fact]
	public void TheWeaponGlowsWhenASkillGoesOffAndShowsItsUpgrade()
	{
		MainSceneCtrl main = Arena.Stage(() =>
		{
			ItemStates.liInven.Clear();
			// The weapon id is nWeaponID plus the index of "moonlightWeapon" in WeaponNames.
			// Upgrade 15 is well past 6.
			ItemStates.liInven.Add(new UserInventory.Inventory.InventoryCell { nIdx = 0, nID = ItemData.nWeaponID + System.Array.IndexOf(Play.Prefabs.WeaponNames, "moonlightWeapon"), Upgrade = 15, nCount = 1 });
			AppData.nWeapon = ItemStates.liInven[0].nID;
			AppData.nWeapon_Idx = 0;
		}, "FireBolt");
		PlayerCtrl player = Arena.Player(main);
		Arena.Ready(player);
		Transform hand = player.transform.Find("Hand").Find("Weapon");
		SpriteRenderer glow = hand.Find("Weapon_Glow").GetComponent<SpriteRenderer>();
		ParticleSystem effect = hand.Find("Weapon_UpgradeEffect").GetComponent<ParticleSystem>();
		Engine.Step();
		Assert.True(effect.GetComponent<ParticleSystemRenderer>().enabled);
		// Upgrade 15 shows the effect in red.
		Assert.Equal(Color.red, effect.main.startColor.color);

		main.skillbuttons[0].onClick.Invoke();
		// The glow is near full 0.25 s after the cast and gone by 0.55 s.
		Engine.Run(0.25f);
		Assert.InRange(glow.color.a, 0.9f, 1f);
		Engine.Run(0.3f);
		Assert.Equal(0f, glow.color.a);

		// Lowering the upgrade below 6 in the inventory hides the effect on the next frame.
		ItemStates.liInven[0].Upgrade = 5;
		Engine.Step();
		Assert.False(effect.GetComponent<ParticleSystemRenderer>().enabled);
	}

	// The minimap's marks (MiniMapTracker_S under "Minimap_S") sit at the player's and the monsters' places scaled down,
	// and a monster's mark goes when it dies.
	[Fact]
	public void MinimapMarksFollowThePlayerAndTheMonstersAndGoWithTheDead()
	{
		MainSceneCtrl main = Arena.Stage();
		PlayerCtrl player = Arena.Player(main);
		MonsterBase mob = Arena.Spawn(main, "GoblinWrrCtrl", new Vector2(7f, -3.5f), 10f, 0f);
		Engine.Step();
		var marks = new Dictionary<GameObject, MiniMapTracker_S>();
		foreach (MiniMapTracker_S mark in main.minimap_s.GetComponentsInChildren<MiniMapTracker_S>())
			marks[mark.Target] = mark;
		// There is one mark each, for the player and for the single monster.
		Assert.Equal(2, marks.Count);
		// World x is scaled by 0.068359375 and world y by 0.068055555, then both are divided by
		// 1.4. For example, x = 7 * 0.068359375 / 1.4 = 0.3418 and y = -3.5 * 0.068055555 / 1.4 =
		// -0.1701.
		Vector2 expected = new Vector2(7f * 0.068359375f, -3.5f * 0.068055555f) / 1.4f;
		Assert.Equal(expected.x, marks[mob.gameObject].transform.localPosition.x, 4);
		Assert.Equal(expected.y, marks[mob.gameObject].transform.localPosition.y, 4);

		player.transform.position = new Vector3(-14f, 7f, 0f);
		Engine.Step();
		Assert.Equal(-14f * 0.068359375f / 1.4f, marks[player.gameObject].transform.localPosition.x, 4);

		mob.transform.Find("HitPoint").GetComponent<HitPoint>().ProcessHit(player.gameObject, 10f);
		Engine.Step();
		// The dead monster's mark is deactivated rather than destroyed, so the dictionary can
		// still reach it.
		Assert.False(marks[mob.gameObject].gameObject.activeSelf);
		Assert.True(marks[player.gameObject].gameObject.activeSelf);
	}

	// MemoryMap cuts the stage into 36 x 20 tiles; a wall box marks its tiles blocked, and PathFinder.SearchPath finds a
	// way of neighbouring free tiles from the start's tile to the end's around it (IsFindPath true), or none when the end
	// is walled in (false).
	[Fact]
	public void PathFinderWalksAroundTheWallsOfTheMemoryMap()
	{
		Play.Scenes.Managers();
		MemoryMap map = GameObject.Find("MemoryMap").GetComponent<MemoryMap>();
		PathFinder finder = null;
		Engine.Build(() => finder = new GameObject("Finder").AddComponent<PathFinder>());
		Engine.Step();
		finder.Init(map, false);

		GameObject wall = new GameObject("wall");
		BoxCollider2D box = wall.AddComponent<BoxCollider2D>();
		// A 1 x 9 box at the origin blocks tiles up to y = 4.5, so (0, 6) stays free and a path
		// has to go round above or below.
		box.size = new Vector2(1f, 9f);
		map.ConvertBoxToPeace(box);
		Assert.Equal(1, map.GetPeace(Vector2.zero).nState);
		Assert.Equal(1, map.GetPeace(new Vector2(0f, 3.5f)).nState);
		Assert.Equal(0, map.GetPeace(new Vector2(0f, 6f)).nState);
		// Tile lookup covers its bounds: the tile found for x = 0.9 holds 0.9 between its vMin.x
		// and vMax.x.
		Assert.InRange(0.9f, map.GetPeace(new Vector2(0.9f, 0f)).vMin.x, map.GetPeace(new Vector2(0.9f, 0f)).vMax.x);

		List<MemoryMap.Peace> path = finder.SearchPath(new Vector2(-5f, 0f), new Vector2(5f, 0f));
		Assert.True(finder.IsFindPath());
		Assert.Same(map.GetPeace(new Vector2(-5f, 0f)), path[0]);
		Assert.Same(map.GetPeace(new Vector2(5f, 0f)), path[path.Count - 1]);
		for (int i = 1; i < path.Count; i++)
		{
			Assert.Equal(0, path[i].nState);
			// Each step goes to a free tile whose difference from the last, by Peace's own
			// operator, is at most 2.
			Assert.True(path[i] - path[i - 1] <= 2);
		}
		// At least one tile lies beyond y = ±4.5, which means the path went round the wall.
		Assert.Contains(path, p => p.vCenter.y > 4.5f || p.vCenter.y < -4.5f);

		// walled in all round
		int[] end = map.ConvertWorldToIndex(new Vector2(10f, -5f));
		// Block all eight tiles round the end tile, leaving the end itself free.
		for (int r = -1; r <= 1; r++)
			for (int c = -1; c <= 1; c++)
				if (r != 0 || c != 0)
					map.SetPeace(end[0] + r, end[1] + c, 1);
		// With no way in, SearchPath returns an empty list rather than null.
		Assert.Empty(finder.SearchPath(new Vector2(-5f, 0f), new Vector2(10f, -5f)));
		Assert.False(finder.IsFindPath());
	}

	// SoundManager plays its clips by name; the settings' sound switches (AppData.bSFX / bBGM) silence the effects and the
	// music through CustomSoundSource and give them back their own volumes.
	[Fact]
	public void SoundSettingsSilenceEffectsAndMusicAndGiveTheirVolumesBack()
	{
		MainSceneCtrl main = Arena.Stage();
		SoundManager sound = SoundManager.Instance;
		AppData.bSFX = true;
		AppData.bBGM = true;
		Engine.Step();
		Assert.True(sound.IsPlaying(main.strBGM));
		sound.Play("sfx_character_basic_attack_01");
		Assert.True(sound.IsPlaying("sfx_character_basic_attack_01"));
		// Each effect keeps its own volume (0.3 here), and the music plays at 1.
		Assert.Equal(0.3f, sound.GetVolume("sfx_character_basic_attack_01"), 3);
		Assert.Equal(1f, sound.GetVolume(main.strBGM), 3);

		AppData.bSFX = false;
		Engine.Step();
		// Turning off the effects zeroes only them, and the music keeps its volume.
		Assert.Equal(0f, sound.GetVolume("sfx_character_basic_attack_01"));
		Assert.Equal(1f, sound.GetVolume(main.strBGM), 3);
		AppData.bBGM = false;
		Engine.Step();
		Assert.Equal(0f, sound.GetVolume(main.strBGM));

		AppData.bSFX = true;
		AppData.bBGM = true;
		Engine.Step();
		Assert.Equal(0.3f, sound.GetVolume("sfx_character_basic_attack_01"), 3);
		Assert.Equal(1f, sound.GetVolume(main.strBGM), 3);

		// The attack clip has finished within 1.1 s.
		Engine.Run(1.1f);
		Assert.False(sound.IsPlaying("sfx_character_basic_attack_01"));
		sound.Stop(main.strBGM);
		Assert.False(sound.IsPlaying(main.strBGM));
		// An unknown clip name reports as not playing.
		Assert.False(sound.IsPlaying("no_such_clip"));
	}
}
