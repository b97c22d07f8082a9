/*
 * Runs the collection popup's item jobs in the lobby: wearing and removing cloth, sorting,
 * selling, enhancing, re-rolling a critical, expanding the inventory and raising a pet. Each job
 * is checked by its cost and by the inventory left afterwards. Open empties the inventory, fills
 * it through Give and opens the popup. Cell and Press then reach a place by its index, offset by
 * one because the content's first child holds the lines.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CollectionJobTests : GameTest
{
	// An item taken into the inventory as a received post does (PostContent.NormalPost).
	static UserInventory.Inventory.InventoryCell Give(int _id)
	{
		ItemData data = AppData.GetItemData(_id);
		var cell = new UserInventory.Inventory.InventoryCell();
		// The new cell takes the count before adding as its index, so items given to an emptied
		// inventory get indexes 0, 1, 2 in order.
		cell.nIdx = ItemStates.liInven.Count;
		cell.nID = _id;
		cell.nCount = 1;
		cell.Critical = AppData.SetWeaponCritical(data.nLevel);
		ItemStates.liInven.Add(cell);
		AppData.SetItemState(data.strName, 1);
		return cell;
	}

	// The lobby with the collection open on these items.
	static CollectionPopup Open(params int[] _ids)
	{
		RobyBoot.QuietLobby();
		ItemStates.liInven.Clear();
		foreach (int id in _ids)
			Give(id);
		RobyBoot.Click(GameObject.Find("Menu").transform, "btnCollection");
		Engine.Step();
		return CollectionPopup.instance;
	}

	// The inventory place shown at that index (the scroll content's first child holds the lines).
	static CollectionContent Cell(int _idx)
	{
		return CollectionPopup.instance.Contents.transform.GetChild(_idx + 1).GetComponent<CollectionContent>();
	}

	// A press on that inventory place.
	static void Press(int _idx)
	{
		Cell(_idx).GetComponent<Button>().onClick.Invoke();
	}

	[Fact]
	public void ClothChosenInTheCollectionIsWornThenTakenOffAndTheListSortsByLevel()
	{
		CollectionPopup col = Open(ItemData.nClothID + 1, ItemData.nClothID + 6);

		// Place 1 holds the +6 cloth. Pressing equip again on the worn cloth takes it off and
		// returns the basic cloth id and model.
		Press(1);
		Assert.True(col.detailpanel.activeSelf);
		RobyBoot.Click(col, "detailpanel/ItemDetailPopup/equip");
		Engine.Step();
		Assert.Equal(ItemData.nClothID + 6, (int)AppData.nCloth);
		Assert.Equal("blackwhiteCloth", AppData.FindPlayer().name);

		RobyBoot.Click(col, "detailpanel/ItemDetailPopup/equip");
		Engine.Step();
		Assert.Equal((int)ItemData.nClothID, (int)AppData.nCloth);
		Assert.Equal("basicCloth", AppData.FindPlayer().name);

		// The level sort puts the +6 cloth ahead of the +1.
		RobyBoot.Click(col, "bottom/btm_sort/btnSortMode");
		RobyBoot.Click(col.btnSort.transform, "level");
		Assert.Equal(new[] { ItemData.nClothID + 6, ItemData.nClothID + 1 }, new[] { Cell(0).nCode, Cell(1).nCode });
	}

	[Fact]
	public void SellingFromTheDetailAndSellingASelectionPayTheItemPricesAndDropTheItems()
	{
		CollectionPopup col = Open(ItemData.nWeaponID + 1, ItemData.nWeaponID + 6, ItemData.nWeaponID + 9);
		AppData.nCoin = 0;

		Press(0);
		RobyBoot.Click(col, "detailpanel/ItemDetailPopup/sell");
		RobyBoot.Click(MessagePopup.instance, "btnOk");
		// Selling the +1 weapon pays 1000 and clears its owned state.
		Assert.Equal(1000, (int)AppData.nCoin);
		Assert.Equal(2, ItemStates.liInven.Count);
		Assert.Equal(0, AppData.GetItemState(AppData.GetItemData(ItemData.nWeaponID + 1).strName));

		// The first btnSell press starts a selection. Places 0 and 1 now hold the two remaining
		// weapons, which moved up. The second press sells both for 4000 more, reaching 5000.
		RobyBoot.Click(col, "bottom/btnSell");
		Press(0);
		Press(1);
		RobyBoot.Click(col, "bottom/btnSell");
		RobyBoot.Click(MessagePopup.instance, "btnOk");
		Assert.Equal(5000, (int)AppData.nCoin);
		Assert.Empty(ItemStates.liInven);
		// Reloading the saved inventory still gives an empty list, so the sale was written out.
		AppData.UserInventoryCtrl.LoadInventory_Bin();
		Assert.Empty(ItemStates.liInven);
	}

	[Fact]
	public void EnhancingAWeaponWithASameLevelWeaponRaisesItAndUsesUpTheOther()
	{
		CollectionPopup col = Open(ItemData.nWeaponID + 1, ItemData.nWeaponID + 2, ItemData.nWeaponID + 6);

		Press(0);
		RobyBoot.Click(col, "detailpanel/ItemDetailPopup/upgrade");
		// Only the +2 weapon is offered as material. The +6 weapon is left out, so place 1 is
		// empty (-1).
		Assert.Equal(new[] { ItemData.nWeaponID + 2, -1 }, new[] { Cell(0).nCode, Cell(1).nCode });
		Press(0);
		RobyBoot.Click(col.itemupgradepopup.transform, "btnUpgrade");
		RobyBoot.Click(MessagePopup.instance, "btnOk");
		// The upgrade runs over several frames, and bItemUpgradeProc drops when it ends.
		Assert.True(Engine.RunUntil(() => !col.bItemUpgradeProc, 10f));

		// The material is used up, and the enhanced weapon reads Upgrade 1.
		Assert.Equal(new[] { ItemData.nWeaponID + 1, ItemData.nWeaponID + 6 }, ItemStates.liInven.Select(c => c.nID).ToArray());
		Assert.Equal(1, ItemStates.liInven[0].Upgrade);
	}

	[Fact]
	public void ReRollingAWeaponsCriticalCostsRubyByItsLevel()
	{
		CollectionPopup col = Open(ItemData.nWeaponID + 11);
		AppData.nRuby = 20;

		Press(0);
		RobyBoot.Click(col, "detailpanel/ItemDetailPopup/info_bg/item/recri");
		RobyBoot.Click(MessagePopup.instance, "btnOk");

		// 20 - 5 = 15 ruby for this weapon, and the new critical lies between 3 and 12.
		Assert.Equal(5, (int)AppData.nRuby);
		Assert.InRange(ItemStates.liInven[0].Critical, 3f, 12f);
	}

	[Fact]
	public void ExpandingTheInventoryCostsHundredRubyForSixteenPlaces()
	{
		CollectionPopup col = Open();
		AppData.nRuby = 100;
		int nPlaces = col.Contents.transform.childCount - 1;

		RobyBoot.Click(col, "bottom/btm_sort/btnInvenUp");
		RobyBoot.Click(col.invenuppanel.transform, "btnOk");

		Assert.Equal(0, (int)AppData.nRuby);
		// The 100 ruby turn 40 places into 56.
		Assert.Equal(56, (int)AppData.nInventoryCapacity);
		Assert.Equal(nPlaces + 16, col.Contents.transform.childCount - 1);
	}

	[Fact]
	public void PetLevelsUpAndReRollsItsAddOnsForStonesAndEvolvesAtStepTen()
	{
		CollectionPopup col = Open(ItemData.nPetID);
		PetDB.InitPetInfos();
		PetDB.PetDatas.PetData pet = AppData.liPets["FireDragonLv1Pet"];
		AppData.nRevolutionStone = 2000;

		Press(0);
		RobyBoot.Click(col, "detailpanel/PetDetailPopup/petmode/up");
		Assert.Equal(2, pet.nStep);
		// A level-up costs 1 stone (2000 to 1999), and the add-on re-roll below costs 20 (1999 to
		// 1979).
		Assert.Equal(1999, (int)AppData.nRevolutionStone);

		RobyBoot.Click(col, "detailpanel/PetDetailPopup/info_bg/pet/addon");
		RobyBoot.Click(MessagePopup.instance, "btnOk");
		Assert.Equal(1979, (int)AppData.nRevolutionStone);

		// evolution succeeds one time in two: each try costs 50 stones
		pet.nStep = 10;
		int nTries = 0;
		while (AppData.GetItemState("FireDragonLv2Pet") == 0 && nTries < 30)
		{
			nTries++;
			RobyBoot.Click(col, "detailpanel/PetDetailPopup/petmode/evolution");
			RobyBoot.Click(col.evolutionpanel.transform, "PetEvolutionPopup/btnEvolution");
			Assert.True(Engine.RunUntil(() => !col.evolutionpanel.activeSelf, 10f));
			// Every try, whether it succeeds or not, takes 50 stones, so 1979 - 50n are left after
			// n tries. The loop stops after 30 tries.
			Assert.Equal(1979 - 50 * nTries, (int)AppData.nRevolutionStone);
		}
		// A successful evolution turns the inventory cell into the next pet id.
		Assert.Equal(ItemData.nPetID + 1, ItemStates.liInven[0].nID);

		// the second evolution succeeds one time in ten (this seed: not at the first try)
		AppData.liPets["FireDragonLv2Pet"].nStep = 10;
		RobyBoot.Click(col, "detailpanel/PetDetailPopup/petmode/evolution");
		RobyBoot.Click(col.evolutionpanel.transform, "PetEvolutionPopup/btnEvolution");
		Assert.True(Engine.RunUntil(() => !col.evolutionpanel.activeSelf, 10f));
		// With the seeded randomness this try fails, and the cell keeps the Lv2 id.
		Assert.Equal(ItemData.nPetID + 1, ItemStates.liInven[0].nID);
	}

	[Fact]
	public void EnhanceAndPaidChangesAreRefusedPastTheirLimits()
	{
		CollectionPopup col = Open(ItemData.nWeaponID + 1, ItemData.nWeaponID + 2);
		AppData.nRuby = 3;

		// the success chance falls from 100% at +4 to 1% at +14; +15 is the cap
		Assert.Equal(1f, AppData.GetUpgradePercent(4));
		Assert.Equal(0.8f, AppData.GetUpgradePercent(5));
		Assert.Equal(0.01f, AppData.GetUpgradePercent(14));
		ItemStates.liInven[0].Upgrade = 15;
		Press(0);
		RobyBoot.Click(col, "detailpanel/ItemDetailPopup/upgrade");
		// At +15 the upgrade popup does not open at all.
		Assert.False(col.itemupgradepopup.activeSelf);

		// no material chosen: nothing happens
		Press(1);
		RobyBoot.Click(col, "detailpanel/ItemDetailPopup/upgrade");
		RobyBoot.Click(col.itemupgradepopup.transform, "btnUpgrade");
		// btnUpgrade with no material picked shows the caution and keeps both items.
		Assert.Equal(LocalizedDiscription.GetDiscript("disc_NoUpgradeMat_Caution"), MessagePopup.instance.txtBody.text);
		RobyBoot.Click(MessagePopup.instance, "btnOk");
		Assert.Equal(2, ItemStates.liInven.Count);
		RobyBoot.Click(col.itemupgradepopup.transform, "btnClose");

		// 3 ruby: no critical re-roll (4), no inventory expansion (100)
		float fCritical = ItemStates.liInven[1].Critical;
		Press(1);
		RobyBoot.Click(col, "detailpanel/ItemDetailPopup/info_bg/item/recri");
		// With 3 ruby the re-roll opens the second message popup instead of charging, and the
		// critical is unchanged. The expansion is refused as well, so capacity stays at 40.
		Assert.True(SecMessagePopup.instance.gameObject.activeSelf);
		Assert.Equal(fCritical, ItemStates.liInven[1].Critical);
		RobyBoot.Click(col, "bottom/btm_sort/btnInvenUp");
		RobyBoot.Click(col.invenuppanel.transform, "btnOk");
		Assert.Equal(40, (int)AppData.nInventoryCapacity);

		// at 200 places, no more
		AppData.nRuby = 1000;
		AppData.nInventoryCapacity = 200;
		// At capacity 200 the expansion neither grows nor charges, even with 1000 ruby.
		RobyBoot.Click(col.invenuppanel.transform, "btnOk");
		Assert.Equal(200, (int)AppData.nInventoryCapacity);
		Assert.Equal(1000, (int)AppData.nRuby);
	}
}
