/*
 * Checks rewards in the lobby. A reached achievement pays by post and opens the next one. Three
 * hours of play grant one status point through a hidden status that survives a load. A hidden box
 * listed by a local server gives a point and stays gone once the server marks it taken.
 */
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ArchiveTests : GameTest
{
	[Fact]
	public void AReachedAchievementSendsItsRewardByPostAndOpensTheNextOne()
	{
		RobySceneCtrl roby = RobyBoot.QuietLobby();
		// Achievements 1 and 2 start unclaimed, with bosskill at 10 so that achievement 1 can be
		// claimed. The post list is emptied so the reward is the only post.
		ArchiveDatas.dicArchs[1].nState = 0;
		ArchiveDatas.dicArchs[2].nState = 0;
		ArchiveDatas.dicArchiveParams["bosskill"] = 10;
		AppData.liPosts.Clear();

		RobyBoot.Click(GameObject.Find("Menu").transform, "btnArchive");
		ArchivePopup popup = ArchivePopup.instance;
		RobyBoot.Click(popup, "tab1");
		Assert.True(popup.sclArchive[1].activeSelf);
		Assert.False(popup.sclArchive[0].activeSelf);
		RobyBoot.Click(popup, "tab0");
		ArchiveContent first = popup.liArcs[0].First(c => c.arc.nID == 1);
		Assert.True(first.btnRecv.interactable);
		first.btnRecv.onClick.Invoke();
		Assert.True(popup.presentpopup.activeSelf);
		RobyBoot.Click(popup.presentpopup.transform, "btnOk");

		// State 2 marks achievement 1 as received. Reloading the post box from its saved file
		// shows 500 coins as its single post.
		Assert.Equal(2, ArchiveDatas.dicArchs[1].nState);
		roby.postbox.GetComponent<PostBox>().Load_Bin();
		Assert.Equal(string.Format("{0}+500/", ItemData.nCoinID), AppData.liPosts.Values.Single().present);
		// The next achievement now shows but cannot be claimed yet, and the claimed one is hidden.
		ArchiveContent second = popup.liArcs[0].First(c => c.arc.nID == 2);
		Assert.True(second.gameObject.activeSelf);
		Assert.False(second.btnRecv.interactable);
		Assert.False(popup.liArcs[0].First(c => c.arc.nID == 1).gameObject.activeSelf);
	}

	[Fact]
	public void ThreeHoursOfPlayGiveOneStatusPointOnce()
	{
		RobyBoot.QuietLobby();
		AppData.nStatusPoint = 0;
		// The timer starts half a second short of three hours, so the 2 s run crosses the mark
		// exactly once.
		HiddenStatus.Instance.SetValue("playtime_3hour", 3 * 60 * 60 - 0.5f);

		Engine.Run(2f);

		Assert.Equal(1, (int)AppData.nStatusPoint);
		Assert.Equal(1, (int)HiddenStatus.Instance.dicStatus["playtime_3hour"].nState);
		AppData.Save();
		// Zeroing the state in memory and then loading brings back 1, so the state was stored.
		HiddenStatus.Instance.dicStatus["playtime_3hour"].nState = 0;
		HiddenStatus.Instance.Load();
		Assert.Equal(1, (int)HiddenStatus.Instance.dicStatus["playtime_3hour"].nState);
	}

	[Fact]
	public void TheHiddenBoxGivesAStatusPointAndIsGoneOnceItIsTaken()
	{
		using (GameServer server = new GameServer())
		{
			server.Start();
			server.Put("presentingame", "", new { Name = "hidden_5", State = 0 });
			RobyBoot.Logo();
			RobyBoot.NoNoticesOrAttendance();
			ServerlessManager.Instance.strPresentInGameCtrlURL = server.BaseUrl + "/presentingame";
			RobyBoot.Lobby();
			AppData.nStatusPoint = 0;

			// The box only acts after the lobby has read state 0 for hidden_5 from the server.
			Assert.True(Engine.RunUntil(() => AppData.CheckHWIGState("hidden_5") == 0, 2f));
			Object.FindObjectOfType<HiddenBox>().GetComponent<Button>().onClick.Invoke();
			Assert.True(HiddenBoxResultPopup.instance.gameObject.activeSelf);
			RobyBoot.Click(HiddenBoxResultPopup.instance, "btnOk");
			Assert.Equal(1, (int)AppData.nStatusPoint);
			// The point is also written under the saved key as it stands.
			Assert.Equal(1, ObscuredPrefs.GetInt("Statusoint", 0));

			// the next lobby reads "hidden_5" as taken: the box hides itself
			Assert.True(Engine.RunUntil(() => (int)server.Rows("presentingame")[0]["State"] == 1, 2f));
			Engine.LoadScene("roby");
			Engine.Step();
			Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<HiddenBox>() == null, 2f));
		}
	}
}
