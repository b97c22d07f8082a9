/*
 * One inventory slot of the collection popup. Init shows the icon, upgrade and count from Cell and
 * the item data for nCode, or blanks the slot. OnBtnSelect routes a tap by the popup's state. With
 * bUpgradeMode, the tap picks a slot other than cell_UpgradeOri as cell_add. When nSellOrSort is 1
 * and btm_sell is shown, it toggles the slot in liCurrent_selected and refreshes the gold.
 * Otherwise it opens the detail panel.
 */
using UnityEngine;
using UnityEngine.UI;

// 인벤토리 칸
public class CollectionContent : MonoBehaviour
{
	public UserInventory.Inventory.InventoryCell Cell = null;
	public int nCode = -1;
	public int nType = 0;
	public string strName = string.Empty;

	public Image imgIcon;
	public Text txtUpgrade;
	public Text txtCount;

	public void Init()
	{
		ItemData data = AppData.GetItemData(nCode);
		// The slot needs both a cell and item data for nCode; without either, the icon is hidden.
		if (Cell == null || data == null)
		{
			imgIcon.overrideSprite = null;
			imgIcon.gameObject.SetActive(false);
			txtUpgrade.text = string.Empty;
			txtCount.text = string.Empty;
			return;
		}

		imgIcon.gameObject.SetActive(true);
		if (ShopPopup.instance != null)
		{
			// Find gives null when no sprite named icon_ plus strName exists, which clears
			// overrideSprite.
			imgIcon.overrideSprite = ShopPopup.instance.itemicons.Find(spr => spr.name.Equals(string.Format("icon_{0}", strName)));
		}
		// An upgrade of 0 and a count of 1 both show empty text. For example, nCount 3 shows "3".
		txtUpgrade.text = (Cell.Upgrade > 0) ? string.Format("+{0}", Cell.Upgrade) : string.Empty;
		txtCount.text = (Cell.nCount > 1) ? string.Format("{0}", Cell.nCount) : string.Empty;
	}

	/// <summary> event
	/// 칸 선택 : 강화 재료 선택 | 판매 선택 | 상세 보기
	/// </summary>
	public void OnBtnSelect()
	{
		CollectionPopup popup = CollectionPopup.instance;
		// Taps are ignored while popup.bItemUpgradeProc is set.
		if (Cell == null || popup.bItemUpgradeProc)
		{
			return;
		}

		GameObject select = transform.Find("select").gameObject;
		if (popup.bUpgradeMode)
		{
			// A material can't be picked before cell_UpgradeOri is set, or picked as the same
			// cell.
			if (popup.cell_UpgradeOri == null || popup.cell_UpgradeOri.nIdx == Cell.nIdx)
			{
				return;
			}
			if (popup.cursor_add != null)
			{
				// Turns off the previous pick's highlight, so only one material slot stays
				// selected.
				popup.cursor_add.transform.Find("select").gameObject.SetActive(false);
			}
			popup.cursor_add = gameObject;
			popup.cell_add = Cell;
			select.SetActive(true);
			popup.RefleshItemUpgradePopup();
		}
		else if (popup.nSellOrSort == 1 && popup.btm_sell.activeInHierarchy)
		{
			if (popup.liCurrent_selected.Contains(gameObject))
			{
				popup.liCurrent_selected.Remove(gameObject);
				select.SetActive(false);
			}
			else
			{
				popup.liCurrent_selected.Add(gameObject);
				select.SetActive(true);
			}
			popup.RefleshGoldFromSelected();
		}
		else
		{
			popup.cursor = gameObject;
			popup.OnBtnItemDetailPanel();
		}
	}
}
