/*
 * Shop row that sells three opening packages in sequence, always showing the one after the current
 * AppData.nOpenPackageState. The product image, name sprite, description key and product ID are
 * all chosen with the same index. Once the state reaches Buy_3, the row asks ShopPopup to rebuild
 * the package page instead.
 */
using UnityEngine;
using UnityEngine.UI;

using CodeStage.AntiCheat.ObscuredTypes;

public class ShopOpenPackageContent : MonoBehaviour
{
    public Image imgProduct;
    public Image imgProductName;
    public Text txtDisc;

    public Sprite[] sprProduct;
    public Sprite[] sprProductName;

    public Text currency;
    public Text price;

    public string[] strProductIDs = new string[] { string.Empty, string.Empty, string.Empty };

    [SerializeField]
    string[] strProductDisc = new string[] { "disc_Package_Open1", "disc_Package_Open2", "disc_Package_Open3" };

    // Use this for initialization
    void Start()
    {
        Reflesh();
    }

    public void Reflesh()
    {
        if (AppData.nOpenPackageState < AppData.OpenPackageState.Buy_3)
        {
            this.gameObject.SetActive(true);

            var idx = (int)AppData.nOpenPackageState + 1;
            // sprProductName is read as one block of three sprites per language. With Local_Eng
            // (1) and idx 2, the sprite at 1*3+2 = 5 is used.
            var idx2 = (int)LocalizedDiscription.eType * (int)LocalizedDiscription.Local_Type.Local_Type_End;

            var spr = sprProductName[idx2 + idx];

            imgProduct.overrideSprite = sprProduct[idx];
            imgProductName.overrideSprite = spr;
            // Sizes the name image to the sprite's own texture rect so each localized name keeps
            // its pixel size.
            imgProductName.gameObject.GetComponent<RectTransform>().sizeDelta = spr.textureRect.size;

            txtDisc.text = string.Format("<color=#{0}>{1}</color>", "009797ff", LocalizedDiscription.GetDiscript(strProductDisc[idx]));

            currency.text = InAppManager.Instance.GetCurrency(strProductIDs[idx]);
            price.text = InAppManager.Instance.GetPrice(strProductIDs[idx]);
        }
        else
        {
            ShopPopup.instance.RefleshPackagePage();
        }
    }

    public void Buy()
    {
        if (AppData.nOpenPackageState < AppData.OpenPackageState.Buy_3)
        {
            InAppManager.Instance.Buy(strProductIDs[(int)AppData.nOpenPackageState + 1]);

            // Refreshes right after the store call, using whatever state AppData holds at that
            // moment.
            Reflesh();
        }
    }
}
