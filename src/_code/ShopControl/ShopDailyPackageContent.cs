/*
 * Shop row for the daily package. While AppData.nDailyPackOffset is -1, it shows the store price
 * and Buy starts a purchase. For any other value, it shows a remaining count and Buy only shows a
 * caution popup.
 */
using UnityEngine;
using UnityEngine.UI;

using CodeStage.AntiCheat.ObscuredTypes;

public class ShopDailyPackageContent : MonoBehaviour
{
    public Text txtTip;
    public Text currency;
    public Text price;

    public string strProductID = string.Empty;

    // Use this for initialization
    void Start()
    {
        Reflesh();
    }

    public void Reflesh()
    {
        if (AppData.nDailyPackOffset == -1)
        {
            currency.text = InAppManager.Instance.GetCurrency(strProductID);
            price.text = InAppManager.Instance.GetPrice(strProductID);
        }
        else
        {
            currency.gameObject.SetActive(false);
            price.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-112.3f, 0f);
            // The remaining count is 10 minus (offset + 1); for example, an offset of 3 shows 6.
            price.text = string.Format(LocalizedDiscription.GetDiscript("disc_GetDailyPack_Count"), 10 - ((int)AppData.nDailyPackOffset + 1));
        }

        txtTip.text = string.Format("{0}", LocalizedDiscription.GetDiscript("disc_Package_Daily2"));
    }

    public void Buy()
    {
        if (AppData.nDailyPackOffset == -1)
        {
            InAppManager.Instance.Buy(strProductID);
        }
        else
        {
            // Any offset other than -1 blocks the purchase here, so InAppManager is never called.
            MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_GetDailyPack_Remain_Caution"), null, null, true);
        }
    }
}
