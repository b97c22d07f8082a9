/*
 * Exercises the lobby's post box end to end. Each test seeds posts with
 * AppData.SendPost_LocalToLocal and writes them out with PostBox.Save_Bin, then opens the popup
 * from the lobby menu and reads its rows and the player's balances. A post's present is a string
 * of "id+count/" pairs.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class PostBoxTests : GameTest
{
	[Fact]
	public void ReceiveAllTakesEveryCurrencyPostAndTheEquipmentPostIsTakenByItsRowButton()
	{
		RobySceneCtrl roby = RobyBoot.QuietLobby();
		AppData.nCoin = 100;
		AppData.nRuby = 5;
		AppData.liPosts.Clear();
		ItemStates.liInven.Clear();
		// A single post carrying two currencies, so one receive must credit both: 100 + 1000 =
		// 1100 coins and 5 + 20 = 25 rubies.
		AppData.SendPost_LocalToLocal("gift", string.Format("{0}+1000/{1}+20/", ItemData.nCoinID, ItemData.nRubyID));
		AppData.SendPost_LocalToLocal("weapon", string.Format("{0}+1/", ItemData.nWeaponID + 1));
		roby.postbox.GetComponent<PostBox>().Save_Bin();

		RobyBoot.Click(GameObject.Find("Menu").transform, "btnPost");
		Engine.Step();
		// There is one row per post: the two-currency gift and the weapon.
		Assert.Equal(2, PostBoxPopup.instance.contents.transform.childCount);
		RobyBoot.Click(PostBoxPopup.instance, "btnAll");
		Engine.Step();

		Assert.Equal(1100, (int)AppData.nCoin);
		Assert.Equal(25, (int)AppData.nRuby);
		// Receive-all takes only the currency post, so the equipment post stays behind as the only
		// row.
		Assert.Equal(1, PostBoxPopup.instance.contents.transform.childCount);
		PostContent row = PostBoxPopup.instance.contents.transform.GetChild(0).GetComponent<PostContent>();
		Assert.Equal("weapon", row.post.strBody);

		row.btnRecv.onClick.Invoke();
		Assert.Equal(ItemData.nWeaponID + 1, ItemStates.liInven.Single().nID);
		Assert.Equal(0, PostBoxPopup.instance.contents.transform.childCount);
		// Reloading the saved box and finding it empty shows that receiving also rewrote the saved
		// copy, not just the list in memory.
		roby.postbox.GetComponent<PostBox>().Load_Bin();
		Assert.Empty(AppData.liPosts);
	}

	[Fact]
	public void APostOlderThanSevenDaysIsDroppedFromTheBox()
	{
		RobySceneCtrl roby = RobyBoot.QuietLobby();
		AppData.liPosts.Clear();
		AppData.SendPost_LocalToLocal("old", string.Format("{0}+1000/", ItemData.nCoinID));
		// the same post as sent eight days ago
		foreach (PostBox.PostDatas.PostData p in AppData.liPosts.Values)
		{
			// Both times are moved back by the same eight days and written back in the format they
			// were parsed from, so the post's window stays the same length but now lies in the
			// past.
			p.RecvTime = DateTime.Parse(p.RecvTime).AddDays(-8).ToString("yyyy-MM-dd HH:mm:ss");
			p.MaxTime = DateTime.Parse(p.MaxTime).AddDays(-8).ToString("yyyy-MM-dd HH:mm:ss");
		}
		AppData.SendPost_LocalToLocal("new", string.Format("{0}+1000/", ItemData.nCoinID));
		roby.postbox.GetComponent<PostBox>().Save_Bin();

		RobyBoot.Click(GameObject.Find("Menu").transform, "btnPost");
		Engine.Step();

		// Only the post sent after the shift survives the load.
		Assert.Equal(1, PostBoxPopup.instance.contents.transform.childCount);
		Assert.Equal("new", PostBoxPopup.instance.contents.transform.GetChild(0).GetComponent<PostContent>().post.strBody);
	}
}
