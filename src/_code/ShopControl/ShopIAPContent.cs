/*
 * Shows the store currency and price for one product ID and forwards Buy to InAppManager. Reflesh
 * is public so the row can be updated again later.
 */
using UnityEngine;
using UnityEngine.UI;

using CodeStage.AntiCheat.ObscuredTypes;
using System;

public class ShopIAPContent : MonoBehaviour
{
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
        currency.text = InAppManager.Instance.GetCurrency(strProductID);
        price.text = InAppManager.Instance.GetPrice(strProductID);

        // For the one product ID compared here, once AppData.bDelAD is set, the row shows the
        // purchase-complete text in place of the price and its btnBuy child button is made
        // non-interactive.
        if (strProductID.Equals("com.quavovel.littlemage.delad") && AppData.bDelAD)
        {
            currency.gameObject.SetActive(false);
            price.text = LocalizedDiscription.GetDiscript("disc_BuyComplete");
            price.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-90f, 0f);
            this.gameObject.transform.Find("btnBuy").gameObject.GetComponent<Button>().interactable = false;
        }
    }

    public void Buy()
    {
        InAppManager.Instance.Buy(strProductID);
    }
}
