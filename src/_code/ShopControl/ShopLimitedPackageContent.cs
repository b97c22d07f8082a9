/*
 * Shop row for a package whose price is read once in Start and which can also be bought from a
 * detail popup.
 */
using UnityEngine;
using UnityEngine.UI;

using CodeStage.AntiCheat.ObscuredTypes;

public class ShopLimitedPackageContent : MonoBehaviour
{
    public Text currency;
    public Text price;

    public string strProductID = string.Empty;
    public string strDetail_Title = string.Empty;
    public string strDetail_Body = string.Empty;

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

    /// <summary>
    /// Localizes the title and body keys, then gives the popup this row's product ID and Buy
    /// method, so confirming in the popup runs the same purchase call.
    /// </summary>
    public void ViewDetail()
    {
        DetailPackagePopup.instance.strTitle = LocalizedDiscription.GetDiscript(strDetail_Title);
        DetailPackagePopup.instance.strBody = LocalizedDiscription.GetDiscript(strDetail_Body);
        DetailPackagePopup.instance.strProductID = strProductID;
        DetailPackagePopup.instance.procBuy = Buy;

        DetailPackagePopup.instance.Show();
    }
}
