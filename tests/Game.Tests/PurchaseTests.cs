/*
 * Buys in-app products through the lobby shop and checks what each delivers. Each test opens a
 * shop page with ShopTests.ShopTab and finds a product row by its GameObject name under that
 * page's ScrollRect content. FakeStore.PayNext queues a payment for strProduct plus the row's
 * name, and the row's buy button then starts the purchase. The tests check the AppData values, the
 * copies saved in ObscuredPrefs, the message popup and, for one purchase, the receipt row on the
 * game server.
 */
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Play;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// In-app purchases as the player makes them in the lobby's shop: a product row's buy button, the store stand-in (paid only
// where the test pays), the delivery LogoSceneCtrl registered.
public class PurchaseTests : GameTest
{
	/// <summary>
	/// A row's name appended to this prefix gives its store product id, so PaidClick only works for
	/// rows named after the tail of a product id.
	/// </summary>
	const string strProduct = "com.quavovel.littlemage.";

	[Fact]
	public void SkillRunesBoughtOnTheirShopPageAreDeliveredSavedAndAnnounced()
	{
		ShopPopup shop = ShopTests.ShopTab(4, 0);
		AppData.nRoon = 5;

		// The 25 runes bought are added to the 5 already held, giving 30 both in memory and in the
		// saved preference.
		PaidClick(Row(shop, 4, "skilllun25"));
		Assert.Equal(30, (int)AppData.nRoon);
		Assert.Equal(30, ObscuredPrefs.GetInt("Roon"));
		Assert.True(MessagePopup.instance.gameObject.activeSelf);
		Assert.Equal(LocalizedDiscription.GetDiscript("disc_SkillLoon25_Buy_Complete"), MessagePopup.instance.txtBody.text);
	}

	[Fact]
	public void RemoveAdsMarksTheRowBoughtAndTheBannerStaysHidden()
	{
		ShopPopup shop = ShopTests.ShopTab(5, 0);
		Transform row = Row(shop, 5, "delad");

		PaidClick(row);
		Assert.True((bool)AppData.bDelAD);
		Assert.True(ObscuredPrefs.GetBool("DelAD", false));
		// The page stays open after the purchase so the row's new state can be read: the buy
		// button is disabled and the price label shows the bought text.
		Assert.True(shop.bodys[5].activeSelf);
		Assert.False(row.Find("btnBuy").GetComponent<Button>().interactable);
		Assert.Equal(LocalizedDiscription.GetDiscript("disc_BuyComplete"), row.GetComponent<ShopIAPContent>().price.text);

		shop.Close();
		// Once the shop is closed the banner is not brought back, because bDelAD is now set.
		Assert.False(AdMobManager.Instance.IsShowBanner());
	}

	[Fact]
	public void DailyPackageIsDeliveredOnceAndCannotBeBoughtAgainWhileItRuns()
	{
		ShopPopup shop = ShopTests.ShopTab(0, 0);
		Transform row = Row(shop, 0, "dailypack");
		AppData.nCoin = 0;
		AppData.nRuby = 0;

		PaidClick(row);
		Assert.Equal(10000, (int)AppData.nCoin);
		Assert.Equal(7, (int)AppData.nRuby);
		// Offset 0 is the first day. The ten-character state has one mark per day, and only day
		// one is marked. The label reports the 9 days still to come.
		Assert.Equal(0, (int)AppData.nDailyPackOffset);
		Assert.Equal("1000000000", (string)AppData.strDailyPackState);
		Assert.Equal(string.Format(LocalizedDiscription.GetDiscript("disc_GetDailyPack_Count"), 9),
		             row.GetComponent<ShopDailyPackageContent>().price.text);

		MessagePopup.instance.Close();
		// A second payment while the package runs delivers nothing: coins stay at 10000 and the
		// caution text is shown instead.
		PaidClick(row);
		Assert.Equal(10000, (int)AppData.nCoin);
		Assert.Equal(LocalizedDiscription.GetDiscript("disc_GetDailyPack_Remain_Caution"), MessagePopup.instance.txtBody.text);
	}

	[Fact]
	public void DailyPackagePostsForTenDaysWithDoublesOnTheFifthAndTenthThenEndsAndSellsAgain()
	{
		ShopPopup shop = ShopTests.ShopTab(0, 0);
		Transform row = Row(shop, 0, "dailypack");
		PaidClick(row);

		var liPresents = new List<string>();
		for (int nDay = 2; nDay <= 10; nDay++)
		{
			AppData.liPosts.Clear();
			// Dating the last delivery one day back makes CheckDailyPackage deliver the next day.
			// The post list is cleared first so that Assert.Single sees only that day's post.
			AppData.strDailyPackPrevGetDate = GameTime.Now.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss");
			AppData.CheckDailyPackage();
			liPresents.Add(Assert.Single(AppData.liPosts).Value.present);
		}
		const string strDouble = "9001+20000/9019+14/";
		// The list starts at day 2, so day n sits at index n - 2. Days 5 and 10 carry the double
		// present, and the other 7 of the 9 deliveries carry the single one.
		Assert.Equal(strDouble, liPresents[5 - 2]);
		Assert.Equal(strDouble, liPresents[10 - 2]);
		Assert.Equal(7, liPresents.Count(p => p == "9001+10000/9019+7/"));
		Assert.Equal("1111111111", (string)AppData.strDailyPackState);

		// the next lobby start ends it; then it is for sale again
		AppData.liPosts.Clear();
		// After the tenth day the check posts nothing and resets the offset to -1. That reset lets
		// the next paid click restart the package at offset 0.
		AppData.CheckDailyPackage();
		Assert.Empty(AppData.liPosts);
		Assert.Equal(-1, (int)AppData.nDailyPackOffset);
		PaidClick(row);
		Assert.Equal(0, (int)AppData.nDailyPackOffset);
	}

	[Fact]
	public void StepPackagesSellInOrderAndTheLimitedOneIsBoughtFromItsDetailAsAPost()
	{
		ShopPopup shop = ShopTests.ShopTab(0, 0);
		Transform open = Row(shop, 0, "openpack");
		AppData.nCoin = 0;
		AppData.nWeaponCard = 0;

		// only the next step is for sale: paid for step 2 first, it buys nothing (the payment waits for step 2)
		FakeStore.PayNext(strProduct + "open2pack");
		Click(open);
		Assert.Equal(-1, (int)AppData.nOpenPackageState);
		Assert.Equal(0, (int)AppData.nCoin);

		FakeStore.PayNext(strProduct + "open1pack");
		Click(open);
		Assert.Equal(0, (int)AppData.nOpenPackageState);
		// No payment is queued here, yet the step advances to 1: the open2pack payment that was
		// refused on the earlier click is what completes this one.
		Click(open);
		Assert.Equal(1, (int)AppData.nOpenPackageState);
		FakeStore.PayNext(strProduct + "open3pack");
		Click(open);
		Assert.Equal(2, (int)AppData.nOpenPackageState);
		// The coins come from the three steps in order, and each step adds one weapon card. After
		// the last step (state 2) the row is hidden.
		Assert.Equal(30000 + 100000 + 300000, (int)AppData.nCoin);
		Assert.Equal(3, (int)AppData.nWeaponCard);
		Assert.False(open.gameObject.activeSelf);

		AppData.liPosts.Clear();
		Row(shop, 0, "legend1pack").Find("btnDetail").GetComponent<Button>().onClick.Invoke();
		DetailPackagePopup detail = DetailPackagePopup.instance;
		Assert.True(detail.gameObject.activeSelf);
		Assert.Equal(LocalizedDiscription.GetDiscript("disc_Package_Legend_Body"), detail.txtBody.text);
		FakeStore.PayNext(strProduct + "legend1pack");
		detail.btnBuy.onClick.Invoke();
		Assert.Single(AppData.liPosts);
		// The limited package's items arrive as a single post. Its 30000 coins are credited
		// directly, on top of the 430000 from the three steps.
		Assert.Equal("25+1/1023+1/", AppData.liPosts.Values[0].present);
		Assert.Equal(430000 + 30000, (int)AppData.nCoin);
	}

	[Fact]
	public void APaidPurchaseLogsItsReceiptOnTheServerAndAnUnpaidOneNothing()
	{
		// The using block disposes the server when the test ends, even if an assertion fails.
		using (GameServer server = new GameServer())
		{
			server.Start();
			ShopPopup shop = ShopTests.ShopTab(1, 0);
			ServerSetting.Apply(ServerlessManager.Instance, server.BaseUrl);
			AppData.strUserID = "u-12";

			PaidClick(Row(shop, 1, "ruby53"));
			// The receipt is sent asynchronously, so the test steps the engine until the row
			// appears, for up to 5 seconds.
			Assert.True(Engine.RunUntil(() => server.Rows("userinfomation", "iapreceipts").Count == 1, 5f));
			var receipt = server.Rows("userinfomation", "iapreceipts")[0];
			Assert.Equal("u-12", (string)receipt["UserID"]);
			Assert.Equal(strProduct + "ruby53", (string)receipt["ProductID"]);
			Assert.StartsWith("FAKE.", (string)receipt["TransactionID"]);

			// A click with no queued payment makes no purchase. The extra second gives any request
			// time to land before the count is checked again.
			Click(Row(shop, 1, "ruby53"));
			Engine.Run(1f);
			Assert.Single(server.Rows("userinfomation", "iapreceipts"));
		}
	}

	static Transform Row(ShopPopup _shop, int _page, string _name)
	{
		// bodys is indexed by shop page, and each page lists its products in its scroll view's
		// content.
		return _shop.bodys[_page].GetComponent<ScrollRect>().content.Find(_name);
	}

	static void Click(Transform _row)
	{
		_row.Find("btnBuy").GetComponent<Button>().onClick.Invoke();
	}

	// The row's product paid for once, then its buy button.
	static void PaidClick(Transform _row)
	{
		// The payment is queued before the click, so it is ready when the buy button starts the
		// purchase.
		FakeStore.PayNext(strProduct + _row.name);
		Click(_row);
	}
}
