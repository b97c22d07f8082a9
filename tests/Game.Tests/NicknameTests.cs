/*
 * Walks the lobby's nickname change from start to end: the popup is opened and paid for, a name is
 * typed and created, the caution popup's state is read, and its OK is pressed. Offline, the name
 * rules are decided at once. With a login state, the check waits for a local GameServer, whose URL
 * is put into Scenes.ServerUrl and restored in Dispose.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Play;
using UnityEngine;
using Xunit;

public class NicknameTests : GameTest
{
	GameServer server;
	/// <summary>
	/// Read when the test is constructed, before any test swaps the URL. Dispose puts it back only
	/// when a server was started.
	/// </summary>
	readonly string strServerUrl = Scenes.ServerUrl;

	public override void Dispose()
	{
		base.Dispose();
		if (server != null)
		{
			server.Dispose();
			Scenes.ServerUrl = strServerUrl;
		}
	}

	// The lobby, the player's info open, its nickname change bought from the shop: the change popup shows.
	static void OpenNicknameChange(int _ruby)
	{
		RobyBoot.QuietLobby();
		AppData.nRuby = _ruby;
		AppData.strNickName = "Merlin";
		RobyBoot.Click(GameObject.Find("Menu").transform, "btnInfo");
		RobyBoot.Click(UserInfomationPopup.instance, "UserStatusPanel/btnNick");
		RobyBoot.Click(MessagePopup.instance, "btnOk");
	}

	// The caution's state for a name typed into the change popup: 0 refused, 1 free, 2 taken.
	static int Check(string _nick)
	{
		NicknameChangePopup.instance.iptNick.text = _nick;
		RobyBoot.Click(NicknameChangePopup.instance, "btnCreate");
		return NicknameChangeCautionPopup.instance.nState;
	}

	// The same through the server's duplicate check: the caution shows when its answer comes.
	static int CheckOnServer(string _nick)
	{
		NicknameChangePopup.instance.iptNick.text = _nick;
		RobyBoot.Click(NicknameChangePopup.instance, "btnCreate");
		Assert.True(Engine.RunUntil(() => NicknameChangeCautionPopup.instance.gameObject.activeSelf, 5f));
		return NicknameChangeCautionPopup.instance.nState;
	}

	[Fact]
	public void ANewNicknameBoughtForRubyReplacesTheOldOne()
	{
		OpenNicknameChange(150);
		Assert.True(NicknameChangePopup.instance.gameObject.activeSelf);

		Assert.Equal(1, Check("Gandalf"));
		Assert.Equal("Gandalf", NicknameChangeCautionPopup.instance.txtBody.text);
		RobyBoot.Click(NicknameChangeCautionPopup.instance, "btnOK");

		Assert.Equal("Gandalf", (string)AppData.strNickName);
		// 150 - 100 = 50: the change costs 100 ruby, taken only when an accepted name is
		// confirmed.
		Assert.Equal(50, (int)AppData.nRuby);
		// The accepted name is also stored in ObscuredPrefs under "NickName", not only in AppData.
		Assert.Equal("Gandalf", ObscuredPrefs.GetString("NickName", ""));
		Assert.False(NicknameChangePopup.instance.gameObject.activeSelf);
	}

	[Fact]
	public void NicknamesNeedTwoToTwelveLettersWithoutSpacePunctuationOrBadWords()
	{
		OpenNicknameChange(150);

		// Length bounds: 1 and 13 letters are refused, 2 and 12 are accepted.
		Assert.Equal(0, Check("G"));
		Assert.Equal(1, Check("Ga"));
		Assert.Equal(1, Check("GandalfTheGr"));
		Assert.Equal(0, Check("GandalfTheGre"));
		// A space or a dot refuses the name, as does a listed bad word inside a longer name.
		Assert.Equal(0, Check("Gand alf"));
		Assert.Equal(0, Check("Gand.alf"));
		Assert.Equal(0, Check("Fuckalf"));
		Assert.Equal(0, Check("마법사시발"));
		// A three-letter Hangul name passes, so the rules also accept letters that aren't Latin.
		Assert.Equal(1, Check("마법사"));

		// OK on a refused caution changes nothing: the name and ruby stay, and the change popup
		// stays open for another try.
		NicknameChangePopup.instance.iptNick.text = "Gand.alf";
		RobyBoot.Click(NicknameChangePopup.instance, "btnCreate");
		RobyBoot.Click(NicknameChangeCautionPopup.instance, "btnOK");
		Assert.Equal("Merlin", (string)AppData.strNickName);
		Assert.Equal(150, (int)AppData.nRuby);
		Assert.True(NicknameChangePopup.instance.gameObject.activeSelf);
	}

	[Fact]
	public void ALoggedInPlayerCannotTakeANicknameTheServerAlreadyHas()
	{
		server = new GameServer();
		server.Start();
		// The server holds another user's record named "Gandalf", so that name comes back as taken
		// (state 2).
		server.Put("userinfomation", "", new { UserID = "someone", Nickname = "Gandalf" });
		Scenes.ServerUrl = server.BaseUrl;
		OpenNicknameChange(150);
		// The login state is what sends the check to the server, which is why CheckOnServer waits
		// for the caution to appear.
		AppData.eLoginState = AppData.LOGIN_STATE.LOGIN_ANDROID;

		Assert.Equal(2, CheckOnServer("Gandalf"));
		RobyBoot.Click(NicknameChangeCautionPopup.instance, "btnOK");
		Assert.Equal("Merlin", (string)AppData.strNickName);
		// A free name makes the same round trip to the server and is applied when OK is pressed.
		Assert.Equal(1, CheckOnServer("Saruman"));
		RobyBoot.Click(NicknameChangeCautionPopup.instance, "btnOK");
		Assert.Equal("Saruman", (string)AppData.strNickName);
	}
}
