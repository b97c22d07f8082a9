/*
 * Tests buy draws from the shop through Buy, which presses a row's button and confirms the
 * question popup, then check the currency paid and the inventory. One test runs a GameServer: its
 * randomshopcontent row decides the item and its useriteminventory table receives the new cell.
 * The others run with no server and use the local weights. AssertShares samples the static draw
 * methods 20000 times and checks each grade's share. Free and ad draws are timed through the
 * CustomADDateUser keys "free_weapon" and "reward_normal_gacha_weapon".
 */
using System;
using System.Linq;
using GoogleMobileAds.Api;
using Play;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The shop's draws (ShopContent, GaChaPopup): paid with coin, ruby, a free premium draw every 3 days or an hourly ad;
// offline the server's draw fails and the local weights draw.
public class GachaTests : GameTest
{
	[Fact]
	public void NormalWeaponDrawForCoinPutsTheDrawnWeaponInTheInventory()
	{
		ShopPopup shop = ShopTests.ShopTab(2, 0);
		AppData.nCoin = 5000;
		ItemStates.liInven.Clear();

		Buy(shop, "gacha0_0");
		// A coin draw costs 1000: 5000 → 4000.
		Assert.Equal(4000, (int)AppData.nCoin);
		Assert.True(Engine.RunUntil(() => ItemStates.liInven.Count == 1, 10f));
		int nID = ItemStates.liInven[0].nID;
		// Normal weights give the fifth grade zero, so codes 21–25 above the base never appear.
		Assert.InRange(nID, ItemData.nWeaponID + 1, ItemData.nWeaponID + 20);
		Assert.Equal(1, AppData.GetItemState(AppData.GetItemData(nID).strName));

		GaChaPopup.instance.OkButton.GetComponent<Button>().onClick.Invoke();
		Assert.False(shop.GachaCanvas_Main.activeSelf);
	}

	[Fact]
	public void OnlineTheServerDrawsTheItemAndKeepsTheNewInventoryCell()
	{
		using (GameServer server = new GameServer())
		{
			server.Start();
			// a legend weapon: a normal draw's local weights never give one
			server.Put("randomshopcontent", "weapon", new { Type = 0, ProductID = ItemData.nWeaponID + 23 });
			ShopPopup shop = ShopTests.ShopTab(2, 0);
			// Points the manager at the local server; the login state and user id set below are
			// also in place before the draw.
			ServerSetting.Apply(ServerlessManager.Instance, server.BaseUrl);
			AppData.eLoginState = AppData.LOGIN_STATE.LOGIN_ANDROID;
			AppData.strUserID = "u-12";
			// Exactly the price of one draw.
			AppData.nCoin = 1000;
			ItemStates.liInven.Clear();

			Buy(shop, "gacha0_0");
			Assert.True(Engine.RunUntil(() => ItemStates.liInven.Count == 1, 10f));
			Assert.Equal(ItemData.nWeaponID + 23, ItemStates.liInven[0].nID);
			Assert.True(Engine.RunUntil(() => server.Rows("useriteminventory").Count == 1, 5f));
		}
	}

	[Fact]
	public void LocalDrawsFollowTheNormalAndPremiumGradeWeights()
	{
		Engine.Build(() => new GameObject("ItemStates").AddComponent<ItemStates>());
		// One weight per grade, in code order; a normal draw's fifth grade is 0.
		double[] arrNormal = { 0.80, 0.15, 0.04, 0.01, 0 };
		double[] arrPremium = { 0.43, 0.40, 0.12, 0.04, 0.01 };

		// Subtracting the base leaves an item code from 1 to 25, which AssertShares turns into a
		// grade.
		AssertShares(arrNormal, () => GaChaPopup.LetsGaChaBox_Weapon(0, 4, 0) - ItemData.nWeaponID);
		AssertShares(arrPremium, () => GaChaPopup.LetsGaChaBox_Weapon(0, 5, 1) - ItemData.nWeaponID);
		AssertShares(arrNormal, () => GaChaPopup.LetsGaChaBox_Cloth(0, 4, 0) - ItemData.nClothID);
		AssertShares(arrPremium, () => GaChaPopup.LetsGaChaBox_Cloth(0, 5, 1) - ItemData.nClothID);
	}

	[Fact]
	public void DrawsAreRefusedForAFullBagTooFewCoinsOrAnOwnedPet()
	{
		ShopPopup shop = ShopTests.ShopTab(2, 0);
		AppData.nInventoryCapacity = 40;
		ItemStates.liInven.Clear();
		// Fills the bag to its capacity of 40.
		for (int i = 0; i < 40; i++)
			ItemStates.liInven.Add(new UserInventory.Inventory.InventoryCell() { nIdx = i, nID = ItemData.nWeaponID + 1, nCount = 1, UserID = AppData.strUserID });
		AppData.nCoin = 5000;
		Buy(shop, "gacha0_0");
		// The full bag is refused before payment: coin is unchanged and the full-bag message
		// shows.
		Assert.Equal(5000, (int)AppData.nCoin);
		Assert.Equal(LocalizedDiscription.GetDiscript("disc_FullBagpack"), SecMessagePopup.instance.txtBody.text);

		ItemStates.liInven.Clear();
		// One coin short of the 1000 price.
		AppData.nCoin = 999;
		Buy(shop, "gacha0_0");
		Assert.Equal(999, (int)AppData.nCoin);
		Assert.Equal(LocalizedDiscription.GetDiscript("disc_Coin_Caution"), SecMessagePopup.instance.txtBody.text);

		// Switches tabs; drawing a pet row while that pet is owned is refused without taking ruby,
		// and no item arrives later.
		shop.btns[3].GetComponent<Button>().onClick.Invoke();
		AppData.nRuby = 1000;
		AppData.SetItemState("FireDragonLv2Pet", 1);
		Buy(shop, "gacha2_1");
		Assert.Equal(1000, (int)AppData.nRuby);
		Assert.Equal(LocalizedDiscription.GetDiscript("disc_HavePet"), MessagePopup.instance.txtBody.text);
		Engine.Run(5f);
		Assert.Empty(ItemStates.liInven);
	}

	[Fact]
	public void PremiumDrawIsFreeOnceEveryThreeDaysAndCostsRubyBetween()
	{
		ShopPopup shop = ShopTests.ShopTab(2, 0);
		AppData.nRuby = 100;
		ItemStates.liInven.Clear();

		// The first premium draw is free: ruby is unchanged and "free_weapon" is stamped within
		// the last minute.
		DrawAndOk(shop, "gacha0_1", 1);
		Assert.Equal(100, (int)AppData.nRuby);
		Assert.InRange((GameTime.Now - CustomADDateUser.Instance.Get("free_weapon")).TotalSeconds, 0, 60);

		// A second draw inside the three days costs 30 ruby: 100 → 70.
		DrawAndOk(shop, "gacha0_1", 2);
		Assert.Equal(70, (int)AppData.nRuby);

		// Three days and one minute ago puts the window past, so the draw is free again.
		CustomADDateUser.Instance.Set("free_weapon", GameTime.Now.AddDays(-3).AddMinutes(-1));
		DrawAndOk(shop, "gacha0_1", 3);
		Assert.Equal(70, (int)AppData.nRuby);
	}

	[Fact]
	public void AdDrawNeedsALoadedAdAndComesBackAfterAnHour()
	{
		ShopPopup shop = ShopTests.ShopTab(2, 0);
		ItemStates.liInven.Clear();
		Transform row = shop.bodys[2].GetComponent<ScrollRect>().content.Find("gacha0_2");

		// no ad: refused, and the game asks for one to load
		Buy(shop, "gacha0_2");
		Assert.True(SecMessagePopup.instance.gameObject.activeSelf);
		Engine.Run(5f);
		Assert.Empty(ItemStates.liInven);

		// With ads available, this press leaves a reward ad loaded but draws nothing; the next
		// press shows it and the first item lands.
		AdsTestHook.MakeAvailable(true);
		Buy(shop, "gacha0_2");
		Assert.True(AdMobManager.Instance.IsLoadedRewardAD());
		DrawAndOk(shop, "gacha0_2", 1);
		Assert.InRange((GameTime.Now - CustomADDateUser.Instance.Get("reward_normal_gacha_weapon")).TotalSeconds, 0, 60);

		// within the hour the loaded ad isn't shown and the button is off
		Buy(shop, "gacha0_2");
		Engine.Run(5f);
		Assert.Single(ItemStates.liInven);
		// Within the hour the row's button is disabled as well.
		Assert.False(row.Find("btnBuy").GetComponent<Button>().interactable);

		// Stamped 61 minutes back, past the hour, so a second draw lands.
		CustomADDateUser.Instance.Set("reward_normal_gacha_weapon", GameTime.Now.AddMinutes(-61));
		DrawAndOk(shop, "gacha0_2", 2);
	}

	// A draw bought and run until its item is in the inventory (then the popup's OK).
	static void DrawAndOk(ShopPopup _shop, string _row, int _nItems)
	{
		Buy(_shop, _row);
		// Sums cell counts, so callers pass the running total of items drawn in the test, not this
		// draw's count.
		Assert.True(Engine.RunUntil(() => ItemStates.liInven.Sum(c => c.nCount) == _nItems, 10f));
		GaChaPopup.instance.OkButton.GetComponent<Button>().onClick.Invoke();
	}

	// The share of each grade (five item codes a grade) in many draws, each within a few standard deviations of its weight.
	static void AssertShares(double[] _weights, Func<int> _draw)
	{
		const int nDraws = 20000;
		var arrCount = new int[_weights.Length];
		for (int i = 0; i < nDraws; i++)
			arrCount[(_draw() - 1) / 5]++;
		for (int g = 0; g < _weights.Length; g++)
		{
			// Five standard deviations plus 0.001: for 0.80, 5·√(0.8·0.2/20000) ≈ 0.0141, so the
			// share must fall within 0.785–0.815; a zero weight allows at most 20 hits.
			double fTol = 5 * Math.Sqrt(_weights[g] * (1 - _weights[g]) / nDraws) + 0.001;
			Assert.InRange((double)arrCount[g] / nDraws, _weights[g] - fTol, _weights[g] + fTol);
		}
	}

	// A draw row's button, then OK on the draw question.
	static void Buy(ShopPopup _shop, string _row)
	{
		// Looks the row up in the body of the page currently shown.
		_shop.bodys[_shop.nPage].GetComponent<ScrollRect>().content.Find(_row).Find("btnBuy").GetComponent<Button>().onClick.Invoke();
		Assert.True(GachaMessagePopup.instance.gameObject.activeSelf);
		RobyBoot.Click(GachaMessagePopup.instance, "btnOk");
	}
}
