/*
 * Shows one equipped slot. Init stores the slot data, then shows the shop icon named icon_ plus
 * strName, falling back to _basic, and the +upgrade text.
 */
using UnityEngine;
using UnityEngine.UI;

// 장착 중인 무기 | 옷 | 펫 칸
public class CurrentEquipContent : MonoBehaviour
{
	public int nType = 0;
	public int nCode = -1;
	public string strName = string.Empty;
	public UserInventory.Inventory.InventoryCell Cell = null;

	public Image imgIcon;
	public Text txtUpgrade;

	public void Init(int _type, int _code, string _name, Sprite _basic, UserInventory.Inventory.InventoryCell _cell)
	{
		nType = _type;
		nCode = _code;
		strName = _name;
		Cell = _cell;

		Sprite spr = null;
		// With nCode -1, no ShopPopup instance or no matching sprite, _basic is shown.
		if (nCode != -1 && ShopPopup.instance != null)
		{
			spr = ShopPopup.instance.itemicons.Find(icon => icon.name.Equals(string.Format("icon_{0}", strName)));
		}
		imgIcon.overrideSprite = (spr != null) ? spr : _basic;
		txtUpgrade.text = (nCode != -1 && Cell != null && Cell.Upgrade > 0) ? string.Format("+{0}", Cell.Upgrade) : string.Empty;
	}
}
