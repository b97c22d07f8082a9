/*
 * Plays the tutorial two ways: skipping the story and naming the mage, or running the lessons from
 * moving through the goblin fight and skills to the question. NameTheMage and SkipToLobby are
 * shared helpers that assume a scene started by TitleTests.BootToTutorial. The two paths end in
 * the lobby with different results: the TutorialSkip flag, nRoon (3 after a skip, 0 after the
 * lessons), the FireBolt skill state and the lobby's tutomark.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

// The first play: the story, the skip popup, the lessons, the question, the nickname and the way on to the lobby.
public class TutorialTests : ServedGameTest
{
	// The question screen's "yes", a nickname, and its confirmation: the tutorial's login.
	internal static void NameTheMage(TutorialSceneCtrl _scene, string _nick)
	{
		RobyBoot.Click(_scene.Ques.transform, "btnYes");
		Assert.True(NicknamePopup.instance.gameObject.activeSelf);
		NicknamePopup.instance.iptNick.text = _nick;
		RobyBoot.Click(NicknamePopup.instance, "btnCreate");
		Assert.True(Engine.RunUntil(() => NicknameCautionPopup.instance.gameObject.activeSelf, 5f));
		// The caution popup must be in state 1 before its OK is pressed.
		Assert.Equal(1, NicknameCautionPopup.instance.nState);
		RobyBoot.Click(NicknameCautionPopup.instance, "btnOK");
	}

	// The story skipped, the mage named: on to the lobby.
	internal static void SkipToLobby(TutorialSceneCtrl _scene, string _nick)
	{
		// The story runs for three seconds before the skip button is pressed.
		Engine.Run(3f);
		_scene.btnSkip.onClick.Invoke();
		Assert.True(TutorialSkipPopup.instance.gameObject.activeSelf);
		RobyBoot.Click(TutorialSkipPopup.instance, "btnOK");
		// One frame lets the question screen show after the skip popup closes.
		Engine.Step();
		Assert.True(_scene.Ques.activeSelf);

		NameTheMage(_scene, _nick);
		// The way to the lobby passes through the loading scene first.
		Assert.True(Engine.RunUntil(() => Engine.CurrentScene == "loading", 5f));
		Assert.True(Engine.RunUntil(() => Engine.CurrentScene == "roby", 10f));
		Engine.Step();
	}

	[Fact]
	public void SkippingTheStoryThenNamingTheMageReachesTheLobbyWithThreeLoonAndFireBoltLocked()
	{
		SkipToLobby(TitleTests.BootToTutorial(), "Merlin");

		Assert.Equal("Merlin", ObscuredPrefs.GetString("NickName", ""));
		Assert.True(ObscuredPrefs.GetBool("TutorialSkip", false));
		Assert.False(AppData.bTutorial);
		Assert.Equal(3, (int)AppData.nRoon);
		Assert.Equal(0, AppData.GetSkillState("FireBolt"));
		// The creation date must no longer be DateTime.MinValue, so naming the mage stored one.
		Assert.NotEqual(DateTime.MinValue.ToString("yyyy-MM-dd HH:mm:ss"), (string)AppData.strCreateDate);
		Assert.False(GameObject.Find("RobyScene").GetComponent<RobySceneCtrl>().tutomark.activeSelf);
	}

	[Fact]
	public void LessonsTakeTheMageFromMovingThroughGoblinDashSkillsAndWavesToTheQuestionThenTheLobbyTutorial()
	{
		TutorialSceneCtrl scene = TitleTests.BootToTutorial();

		// the story ends on the skip question: "no" starts the lessons
		Assert.True(Engine.RunUntil(() => TutorialSkipPopup.instance.gameObject.activeSelf, 60f));
		RobyBoot.Click(TutorialSkipPopup.instance, "btnCancel");
		Engine.Run(2f);

		// Three seconds of walking right bring on the goblin; the attack pad is then aimed along
		// the vector from the player to it.
		scene.pad.OnPad(Vector2.right);
		Engine.Run(3f);
		scene.pad.OnRelease();
		Assert.True(Engine.RunUntil(() => GameObject.FindGameObjectWithTag("Enemy") != null, 10f));
		MonsterBase goblin = GameObject.FindGameObjectWithTag("Enemy").GetComponent<MonsterBase>();
		Engine.Run(4f);
		scene.pad_att.OnPad(goblin.transform.position - scene.Player.transform.position);
		Assert.True(Engine.RunUntil(() => goblin.info.fHP <= 0, 20f));
		scene.pad_att.OnRelease();

		Engine.Run(5f);
		// The skill button at index 3 is pressed before the other three, each of which gets three
		// seconds.
		scene.skillbuttons[3].onClick.Invoke();
		Engine.Run(5f);
		for (int i = 0; i < 3; i++)
		{
			scene.skillbuttons[i].onClick.Invoke();
			Engine.Run(3f);
		}
		// The waves can take up to three minutes before the question shows.
		Assert.True(Engine.RunUntil(() => scene.Ques.activeSelf, 180f));

		NameTheMage(scene, "Gandalf");
		Assert.True(Engine.RunUntil(() => Engine.CurrentScene == "roby", 15f));
		Engine.Step();

		// The default of true means a false here was written by the lesson path.
		Assert.False(ObscuredPrefs.GetBool("TutorialSkip", true));
		Assert.Equal(0, (int)AppData.nRoon);
		Assert.Equal(1, AppData.GetSkillState("FireBolt"));
		Assert.True(GameObject.Find("RobyScene").GetComponent<RobySceneCtrl>().tutomark.activeSelf);
	}
}
