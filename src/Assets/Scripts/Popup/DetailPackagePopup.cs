/*
 * Shows a package purchase popup: Show fills the name and body from strTitle and strBody, which
 * callers set beforehand. It prices the buy button through InAppManager by strProductID and
 * rebinds that button to procBuy.
 */
using UnityEngine;
using UnityEngine.UI;

public class DetailPackagePopup : Popup {
    public static DetailPackagePopup instance = null;

    public System.Action procBuy;

    public Text txtName;
    public Text txtList;
    public Text txtBody;
    public Button btnBuy;

    public string strTitle = string.Empty;
    public string strBody = string.Empty;

    public string strProductID = string.Empty;
    void Awake()
    {
        instance = this;
    }
    public override void Show()
    {
        base.Show();
        txtName.text = strTitle;
        txtBody.text = strBody;
        txtList.text =  LocalizedDiscription.GetDiscript("disc_Package_Legend_Body");

        btnBuy.GetComponentInChildren<Text>().text = InAppManager.Instance.GetPrice_String(strProductID);

        // When procBuy is null the button keeps whatever listeners it already had.
        if (procBuy != null)
        {
            btnBuy.onClick.RemoveAllListeners();
            btnBuy.onClick.AddListener(()=>
            {
                procBuy();
            });
        }
    }
}
