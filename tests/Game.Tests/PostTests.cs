using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PostTests : GameTest
{
	static T Part<T>(GameObject _parent, string _name) where T : Component
	{
		GameObject go = new GameObject(_name);
		go.transform.SetParent(_parent.transform);
		return go.AddComponent<T>();
	}

	// The lobby's post box popup, its list and the prefab of one post (PostContent with its body, timer, button and icons).
	internal static PostBoxPopup PostBoxPopup()
	{
		PostBoxPopup popup = null;
		Engine.Build(() =>
		{
			GameObject ori = new GameObject("PostContent");
			PostContent content = ori.AddComponent<PostContent>();
			content.txtBody = Part<Text>(ori, "txtBody");
			content.txtMax = Part<Text>(ori, "txtMax");
			content.btnRecv = Part<Button>(ori, "btnRecv");
			Part<Text>(content.btnRecv.gameObject, "Text");
			content.icons = new GameObject[3];
			for (int i = 0; i < 3; i++)
			{
				content.icons[i] = Part<Image>(ori, "icon" + i).gameObject;
				Part<Image>(content.icons[i], "icon");
				Part<Text>(content.icons[i], "Text");
			}
			Engine.MakeAsset(ori);

			popup = new GameObject("PostBoxPopup").AddComponent<PostBoxPopup>();
			popup.contents = Part<RectTransform>(popup.gameObject, "contents").gameObject;
			popup.ori = ori;
		});
		return popup;
	}

	[Fact]
	public void PresentPostReceivedInThePostBoxAddsItsCurrencyOnce()
	{
		LocalBoot.Logo();
		LocalBoot.Lobby();
		PostBoxPopup popup = PostBoxPopup();
		AppData.nCoin = 100;
		AppData.liPosts.Clear();
		AppData.SendPost_LocalToLocal("gift", string.Format("{0}+{1}/", ItemData.nCoinID, 1000));
		GameObject.Find("postbox").GetComponent<PostBox>().Save_Bin();

		Engine.Step();
		popup.Show();
		Engine.Step();
		Assert.Equal(1, popup.contents.transform.childCount);
		popup.contents.transform.GetChild(0).GetComponent<PostContent>().CheckThis();

		Assert.Equal(1100, (int)AppData.nCoin);
		Assert.Equal(1100, ObscuredPrefs.GetInt("Coin", 0));
		GameObject.Find("postbox").GetComponent<PostBox>().Load_Bin();
		Assert.Empty(AppData.liPosts);
	}
}
