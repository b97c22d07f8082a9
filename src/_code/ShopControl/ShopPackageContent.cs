/*
 * Shows the store currency and price for one product ID once in Start, and forwards Buy to
 * InAppManager with that ID.
 */
using UnityEngine;
using UnityEngine.UI;

using CodeStage.AntiCheat.ObscuredTypes;

public class ShopPackageContent : MonoBehaviour
{
    public Text currency;
    public Text price;

    public string strProductID = string.Empty;

    // Use this for initialization
    void Start()
    {
        currency.text = InAppManager.Instance.GetCurrency(strProductID);
        price.text = InAppManager.Instance.GetPrice(strProductID);
    }

    public void Buy()
    {
        InAppManager.Instance.Buy(strProductID);
    }
}
