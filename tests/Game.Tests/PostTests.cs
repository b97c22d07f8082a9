using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class PostTests : GameTest
{
	[Fact]
	public void PresentPostReceivedInThePostBoxAddsItsCurrencyOnce()
	{
		RobyBoot.QuietLobby();
		AppData.nCoin = 100;
		AppData.liPosts.Clear();
		AppData.SendPost_LocalToLocal("gift", string.Format("{0}+{1}/", ItemData.nCoinID, 1000));
		GameObject.Find("postbox").GetComponent<PostBox>().Save_Bin();

		RobyBoot.Click(GameObject.Find("Menu").transform, "btnPost");
		Engine.Step();
		PostBoxPopup popup = PostBoxPopup.instance;
		Assert.Equal(1, popup.contents.transform.childCount);
		popup.contents.transform.GetChild(0).GetComponent<PostContent>().btnRecv.onClick.Invoke();

		Assert.Equal(1100, (int)AppData.nCoin);
		Assert.Equal(1100, ObscuredPrefs.GetInt("Coin", 0));
		GameObject.Find("postbox").GetComponent<PostBox>().Load_Bin();
		Assert.Empty(AppData.liPosts);
	}
}
