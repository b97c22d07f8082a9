/*
 * Drives the lobby shop the way a player does, pressing its page, sub-tab, buy and OK buttons,
 * then checks the ruby, coin, card, stone, stat and double-gold values in AppData and
 * ObscuredPrefs after each step. ShopTab starts the lobby and opens a page and sub-tab. Content
 * reads the scroll content of whichever page the shop's nPage names at that moment. BuyAndConfirm
 * presses a row's buy button and answers its question with OK. A refused purchase shows a caution
 * text, and the values these tests read stay as they were.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The lobby's shop (ShopPopup) as the player opens it: its pages and tabs, and what ruby buys there.
public class ShopTests : GameTest
{
	/// <summary>
	/// Opening shows page 0 and the ruby count as text. Page button 2 and then its sub-tab 1 each
	/// swap which body or viewport child is active, and the card row ends in the weapon count (x3)
	/// or the cloth count (x2).
	/// </summary>
	[Fact]
	public void ShopOpensOnThePackagePageAndItsPageAndTabButtonsSwitchPagesAndCardCounts()
	{
		StagePlay.Lobby();
		ShopPopup shop = ShopPopup.instance;
		AppData.nRuby = 77;
		AppData.nWeaponCard = 3;
		AppData.nClothCard = 2;

		RobyBoot.Click(GameObject.Find("Menu").transform, "btnShop");
		// One frame lets the shop popup come up before its state is read.
		Engine.Step();
		Assert.True(shop.gameObject.activeSelf);
		Assert.Equal(AppData.LOBBY_STATE.Lobby_Shop, AppData.eLobbyState);
		Assert.Equal("77", shop.txtRuby.text);
		Assert.True(shop.bodys[0].activeSelf);

		shop.btns[2].GetComponent<Button>().onClick.Invoke();
		Assert.False(shop.bodys[0].activeSelf);
		Assert.True(shop.bodys[2].activeSelf);
		Transform viewport = shop.bodys[2].GetComponent<ScrollRect>().viewport;
		Assert.EndsWith("x3", viewport.Find("card/Text").GetComponent<Text>().text);

		shop.bodys[2].transform.Find("subtaps/tap1").GetComponent<Button>().onClick.Invoke();
		Assert.False(viewport.GetChild(0).gameObject.activeSelf);
		Assert.True(viewport.GetChild(1).gameObject.activeSelf);
		Assert.EndsWith("x2", viewport.Find("card/Text").GetComponent<Text>().text);

		RobyBoot.Click(shop, "btnClose");
		Assert.False(shop.gameObject.activeSelf);
		Assert.Equal(AppData.LOBBY_STATE.Lobby_Main, AppData.eLobbyState);

		// The HUD's gold-shop button opens the shop straight on page 1, whose scroll content is
		// the object named "gold".
		RobyBoot.Click(GameObject.Find("HUD").transform, "btnGoldShop");
		Assert.True(shop.bodys[1].activeSelf);
		Assert.Equal("gold", shop.bodys[1].GetComponent<ScrollRect>().content.name);
	}

	[Fact]
	public void RubyBuysGoldPetStonesAndAStatReset()
	{
		ShopPopup shop = ShopTab(1, 1);
		AppData.nRuby = 100;
		AppData.nCoin = 5;
		AppData.nRevolutionStone = 0;

		// 10 ruby buys 10000 coin: ruby goes from 100 to 90 and coin from 5 to 10005, and the new
		// coin count is already saved under "Coin".
		BuyAndConfirm(Content(shop), "coin10000");
		Assert.Equal(90, (int)AppData.nRuby);
		Assert.Equal(10005, (int)AppData.nCoin);
		Assert.Equal(10005, ObscuredPrefs.GetInt("Coin"));
		// Dismisses the result so the next buy's question comes up on MessagePopup again.
		RobyBoot.Click(MessagePopup.instance, "btnOk");

		BuyAndConfirm(Content(shop), "petstone10");
		Assert.Equal(80, (int)AppData.nRuby);
		Assert.Equal(10, (int)AppData.nRevolutionStone);
		RobyBoot.Click(MessagePopup.instance, "btnOk");

		// Page 5 holds the stat reset; Content follows nPage, so from here it reads this page's
		// rows.
		shop.btns[5].GetComponent<Button>().onClick.Invoke();
		AppData.nStatusPoint = 0;
		AppData.nStatusAttackPointStep = 2;
		AppData.nStatusCriticalStep = 1;
		AppData.nStatusHPStep = 0;
		// The reset costs 50 ruby (80 to 30) and gives back one point per step taken, 2 + 1 + 0 =
		// 3, with the steps back at zero.
		BuyAndConfirm(Content(shop), "statreset");
		Assert.Equal(30, (int)AppData.nRuby);
		Assert.Equal(3, (int)AppData.nStatusPoint);
		Assert.Equal(0, (int)AppData.nStatusAttackPointStep + AppData.nStatusCriticalStep);
	}

	[Fact]
	public void RubySpendingIsRefusedWithoutEnoughRubyOrWithNoStatToReset()
	{
		ShopPopup shop = ShopTab(1, 1);
		AppData.nRuby = 9;
		AppData.nCoin = 0;
		// 9 ruby is one short of the 10 the coin row took above, so neither ruby nor coin moves.
		BuyAndConfirm(Content(shop), "coin10000");
		Assert.Equal(9, (int)AppData.nRuby);
		Assert.Equal(0, (int)AppData.nCoin);
		Assert.Equal(LocalizedDiscription.GetDiscript("disc_Ruby_Caution"), MessagePopup.instance.txtBody.text);
		RobyBoot.Click(MessagePopup.instance, "btnOk");

		shop.btns[5].GetComponent<Button>().onClick.Invoke();
		AppData.nRuby = 500;
		AppData.nStatusAttackPointStep = AppData.nStatusCriticalStep = AppData.nStatusHPStep = 0;
		// With every step at zero there is nothing to reset, so the 500 ruby stay and the caution
		// comes on the second message popup.
		BuyAndConfirm(Content(shop), "statreset");
		Assert.Equal(500, (int)AppData.nRuby);
		Assert.True(SecMessagePopup.instance.gameObject.activeSelf);
		Assert.Equal(LocalizedDiscription.GetDiscript("disc_Status_Caution"), SecMessagePopup.instance.txtBody.text);
	}

	[Fact]
	public void DoubleGoldBoughtForRubyRunsItsDaysInTheLobbyAndASecondBuyExtendsIt()
	{
		ShopPopup shop = ShopTab(1, 2);
		AppData.nRuby = 200;
		// An end date in the past, so the first buy counts its days from now.
		AppData.Lobby_Double_Gold_Date = DateTime.MinValue;
		Content(shop).Find("btnDoubleGold").GetComponent<Button>().onClick.Invoke();
		Transform lists = shop.transform.Find("DoubleGoldLists");
		Assert.True(lists.gameObject.activeSelf);

		DateTime dtBefore = GameTime.Now;
		BuyAndConfirm(lists, "double7");
		Assert.Equal(50, (int)AppData.nRuby);
		Assert.False(lists.gameObject.activeSelf);
		// Seven days cost 150 ruby (200 to 50). They are counted from the moment of the buy, so
		// the end falls between the two reads of GameTime.Now plus seven days.
		Assert.InRange(AppData.Lobby_Double_Gold_Date, dtBefore.AddDays(7), GameTime.Now.AddDays(7));
		RobyBoot.Click(SecMessagePopup.instance, "btnOk");
		Assert.Equal(50, ObscuredPrefs.GetInt("Ruby"));
		// One frame lets the lobby scene refresh its double-gold text.
		Engine.Step();
		Assert.StartsWith(LocalizedDiscription.GetDiscript("disc_LobbyDoubleGold"), GameObject.Find("RobyScene").GetComponent<RobySceneCtrl>().txtDouble.text);

		DateTime dtEnd = AppData.Lobby_Double_Gold_Date;
		// A buy while double gold is running adds its day to the current end, not to now. It costs
		// 30 ruby, taking 50 down to the 20 read below.
		BuyAndConfirm(lists, "double1");
		Assert.Equal(dtEnd.AddDays(1), AppData.Lobby_Double_Gold_Date);

		// not enough ruby: nothing bought, the list closes
		RobyBoot.Click(Content(shop), "btnDoubleGold");
		BuyAndConfirm(lists, "double30");
		Assert.Equal(20, (int)AppData.nRuby);
		Assert.Equal(dtEnd.AddDays(1), AppData.Lobby_Double_Gold_Date);
		RobyBoot.Click(SecMessagePopup.instance, "btnOk");
		Assert.False(lists.gameObject.activeSelf);
	}

	// The lobby started as the program starts it, the shop opened by its button, a page and sub-tab chosen.
	internal static ShopPopup ShopTab(int _page, int _tab)
	{
		StagePlay.Lobby();
		RobyBoot.Click(GameObject.Find("Menu").transform, "btnShop");
		Engine.Step();
		ShopPopup shop = ShopPopup.instance;
		// The page button goes first, so the sub-tab path is looked up under the body it made
		// active.
		shop.btns[_page].GetComponent<Button>().onClick.Invoke();
		RobyBoot.Click(shop.bodys[_page].transform, "subtaps/tap" + _tab);
		return shop;
	}

	static Transform Content(ShopPopup _shop)
	{
		// Reads nPage rather than a page argument, so a test that presses another page button gets
		// that page's rows.
		return _shop.bodys[_shop.nPage].GetComponent<ScrollRect>().content;
	}

	// A row's buy button, then OK on the question it asks.
	static void BuyAndConfirm(Transform _parent, string _row)
	{
		_parent.Find(_row).Find("btnBuy").GetComponent<Button>().onClick.Invoke();
		// The buy button only asks; this OK on MessagePopup carries out or refuses the purchase.
		RobyBoot.Click(MessagePopup.instance, "btnOk");
	}
}
