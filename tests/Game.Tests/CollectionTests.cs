/*
 * Boots to the lobby and fills the inventory with one cloth and an equipped +2 weapon. It then
 * opens the collection and checks what the places, the capacity text, the equip cursor and the
 * equip slots show. Last, it checks that the second tab keeps only the weapon.
 */
using Play;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static UserInventory.Inventory;

public class CollectionTests : GameTest
{
	/// <summary>
	/// Place i is child i + 1, because the first child holds the lines.
	/// </summary>
	static CollectionContent CellAt(int _i)
	{
		return CollectionPopup.instance.Contents.transform.GetChild(_i + 1).GetComponent<CollectionContent>();
	}

	[Fact]
	public void CollectionButtonShowsTheInventoryCellsAndTheTabsFilterThem()
	{
		Scenes.RegisterAll();
		Engine.LoadScene(Scenes.LogoScene);
		Engine.Step();
		Engine.LoadScene("roby");
		Engine.Run(1f);
		ItemData weapon = AppData.GetItemData(ItemData.nWeaponID + 3);
		ItemData cloth = AppData.GetItemData(ItemData.nClothID + 2);
		AppData.SetItemState(weapon.strName, 1);
		AppData.SetItemState(cloth.strName, 1);
		ItemStates.liInven.Clear();
		ItemStates.liInven.Add(new InventoryCell() { nIdx = 0, nID = cloth.nProductID, nCount = 1 });
		ItemStates.liInven.Add(new InventoryCell() { nIdx = 1, nID = weapon.nProductID, Upgrade = 2, nCount = 1 });
		AppData.nWeapon = weapon.nProductID;
		AppData.nWeapon_Idx = 1;

		RobyBoot.Click(GameObject.Find("Menu").transform, "btnCollection");
		Engine.Step();

		CollectionPopup popup = CollectionPopup.instance;
		Assert.True(popup.gameObject.activeSelf);
		// 40 places plus that first child.
		Assert.Equal(41, popup.Contents.transform.childCount);
		Assert.Same(ItemStates.liInven[0], CellAt(0).Cell);
		Assert.Equal("icon_" + cloth.strName, CellAt(0).imgIcon.overrideSprite.name);
		// Upgrade 0 shows no text, and upgrade 2 shows "+2".
		Assert.Equal("", CellAt(0).txtUpgrade.text);
		Assert.Equal("icon_" + weapon.strName, CellAt(1).imgIcon.overrideSprite.name);
		Assert.Equal("+2", CellAt(1).txtUpgrade.text);
		// Places beyond the items have no cell and hide their icon.
		Assert.Null(CellAt(2).Cell);
		Assert.False(CellAt(2).imgIcon.gameObject.activeSelf);
		Assert.Equal("2 / 40", popup.txtCapacity.text);
		Assert.Same(CellAt(1).transform, popup.cursor_equip_weapon.transform.parent);
		CurrentEquipContent slot = popup.CurrentWeaponSlot.GetComponent<CurrentEquipContent>();
		Assert.Equal("icon_" + weapon.strName, slot.imgIcon.overrideSprite.name);
		Assert.Equal("+2", slot.txtUpgrade.text);
		// No pet is worn, so the pet slot shows the basic slot sprite.
		Assert.Same(popup.sprBasicPetSlot, popup.CurrentPetSlot.GetComponent<CurrentEquipContent>().imgIcon.overrideSprite);

		popup.Taps[1].GetComponent<Button>().onClick.Invoke();
		// The second tab moves the weapon to place 0 and leaves place 1 empty.
		Assert.Same(ItemStates.liInven[1], CellAt(0).Cell);
		Assert.Null(CellAt(1).Cell);
		Assert.False(CellAt(1).imgIcon.gameObject.activeSelf);
	}
}
