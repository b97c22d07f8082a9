using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class ArchiveTests : GameTest
{
	[Fact]
	public void AReachedAchievementSendsItsRewardByPostAndOpensTheNextOne()
	{
		RobySceneCtrl roby = RobyLobby.Start();
		ArchiveDatas.dicArchs[1].nState = 0;
		ArchiveDatas.dicArchs[2].nState = 0;
		ArchiveDatas.dicArchiveParams["bosskill"] = 10;
		AppData.liPosts.Clear();

		roby.OnBtnArchive();
		ArchivePopup popup = ArchivePopup.instance;
		ArchiveContent first = popup.liArcs[0].First(c => c.arc.nID == 1);
		Assert.True(first.btnRecv.interactable);
		first.OnBtnRecv();
		popup.OffPresentPopup();

		Assert.Equal(2, ArchiveDatas.dicArchs[1].nState);
		roby.postbox.GetComponent<PostBox>().Load_Bin();
		Assert.Equal(string.Format("{0}+500/", ItemData.nCoinID), AppData.liPosts.Values.Single().present);
		ArchiveContent second = popup.liArcs[0].First(c => c.arc.nID == 2);
		Assert.True(second.gameObject.activeSelf);
		Assert.False(second.btnRecv.interactable);
		Assert.False(popup.liArcs[0].First(c => c.arc.nID == 1).gameObject.activeSelf);
	}

	[Fact]
	public void ThreeHoursOfPlayGiveOneStatusPointOnce()
	{
		RobyLobby.Start();
		AppData.nStatusPoint = 0;
		HiddenStatus.Instance.SetValue("playtime_3hour", 3 * 60 * 60 - 0.5f);

		Engine.Run(2f);

		Assert.Equal(1, (int)AppData.nStatusPoint);
		Assert.Equal(1, (int)HiddenStatus.Instance.dicStatus["playtime_3hour"].nState);
		AppData.Save();
		HiddenStatus.Instance.dicStatus["playtime_3hour"].nState = 0;
		HiddenStatus.Instance.Load();
		Assert.Equal(1, (int)HiddenStatus.Instance.dicStatus["playtime_3hour"].nState);
	}

	[Fact]
	public void TheHiddenBoxGivesAStatusPoint()
	{
		RobySceneCtrl roby = RobyLobby.Start();
		AppData.nStatusPoint = 0;

		roby.HiddenBox();
		Assert.True(HiddenBoxResultPopup.instance.gameObject.activeSelf);
		HiddenBoxResultPopup.instance.Close();

		Assert.Equal(1, (int)AppData.nStatusPoint);
		Assert.Equal(1, ObscuredPrefs.GetInt("Statusoint", 0));
	}
}
