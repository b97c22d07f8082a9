/*
 * Boots the game, buys the coin pack, runs stage counters and lets play time pass, then reads from
 * IgaworksManager how many times each named event was sent. A count of -1 means the event was
 * never sent.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// Analytics (IgaWorks): the analytics library's stand-in takes every call and does nothing, so these check the game's side of
// it, the events IgaworksManager counts as CustomFlagUser's counters and GameTime's play time send them.
public class AnalyticsTests : GameTest
{
	[Fact]
	public void BootAndRepeatedPackagePurchasesSendTheirEvents()
	{
		ShopPopup shop = ShopTests.ShopTab(0, 0);
		IgaworksManager iga = IgaworksManager.Instance;
		// One boot sends "bi" once as a first-time event and once as a retention event.
		Assert.Equal(1, iga.GetFirstTimeExperience("bi"));
		Assert.Equal(1, iga.GetRetention("bi"));

		Button buy = shop.bodys[0].GetComponent<ScrollRect>().content.Find("coinpack/btnBuy").GetComponent<Button>();
		for (int i = 1; i <= 4; i++)
		{
			FakeStore.PayNext("com.quavovel.littlemage.coinpack");
			buy.onClick.Invoke();
			// package1_2 is sent once, at the second purchase, and then stays at 1. package1_3over
			// is sent at each purchase from the third on, so it reads 1 after the third purchase
			// and 2 after the fourth.
			Assert.Equal(i >= 2 ? 1 : -1, iga.GetBuy("package1_2"));
			Assert.Equal(i >= 3 ? i - 2 : -1, iga.GetBuy("package1_3over"));
		}
	}

	[Fact]
	public void CountersSendTheirFlagAtExactlyTheirCountOrFromItOn()
	{
		StagePlay.Boot();
		IgaworksManager iga = IgaworksManager.Instance;
		for (int i = 1; i <= 6; i++)
		{
			CustomFlagUser.Instance.Counting("play_stage1");
			CustomFlagUser.Instance.Counting_FirstExp("play_stage1");
			CustomFlagUser.Instance.Counting_Retention("play_stage1");
		}
		// Flags tied to an exact count (_1, _4, _2) are sent once. _5over is sent at counts 5 and
		// 6, so it reads 2. A key that was never counted reads -1.
		Assert.Equal(1, iga.GetRetention("play_stage1_1"));
		Assert.Equal(1, iga.GetRetention("play_stage1_4"));
		Assert.Equal(1, iga.GetFirstTimeExperience("play_stage1_2"));
		Assert.Equal(2, iga.GetRetention("play_stage1_5over"));
		Assert.Equal(-1, iga.GetRetention("play_stage2_1"));
	}

	[Fact]
	public void PlayTimeMilestonesAreSentOnceEachAsTheMinutesPass()
	{
		Engine.Build(() =>
		{
			new GameObject("ServerlessManager").AddComponent<ServerlessManager>();
			new GameObject("IgaworksManager").AddComponent<IgaworksManager>();
			new GameObject("GameTime").AddComponent<GameTime>();
		});
		IgaworksManager iga = IgaworksManager.Instance;
		Engine.Run(59f, 0.5f);
		Assert.Equal(-1, iga.GetRetention("1minutes"));

		// At 119 s the one-minute mark has been sent once and the three-minute mark not yet.
		Engine.Run(60f, 0.5f);
		Assert.Equal(1, iga.GetFirstTimeExperience("1minutes"));
		Assert.Equal(1, iga.GetRetention("1minutes"));
		Assert.Equal(-1, iga.GetRetention("3minutes"));

		// At 304 s the three- and five-minute marks have gone out, and the one-minute mark was not
		// sent again.
		Engine.Run(185f, 1f);
		Assert.Equal(1, iga.GetRetention("1minutes"));
		Assert.Equal(1, iga.GetRetention("3minutes"));
		Assert.Equal(1, iga.GetFirstTimeExperience("5minutes"));
	}
}
