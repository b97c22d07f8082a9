/*
 * Sets up Unity IAP from two public id lists, one consumable and one non-consumable, and routes
 * each completed purchase to a per-product handler. Start calls Init, which registers every id
 * under the same name for the Apple and Google Play stores and starts initialization.
 * OnInitialized later stores the controller and extension provider in static fields and sets
 * bInit. Until then, the price methods return a status string and Buy does nothing.
 * ProcessPurchase validates the receipt locally, sends the validated receipts to the server and
 * then calls the handler keyed by product id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public class InAppManager : MonoBehaviour, IStoreListener
{
    public static InAppManager Instance = null;

    /// <summary>
    /// Becomes true only in OnInitialized and false in OnInitializeFailed, so it tracks the store's
    /// callback rather than whether Init was called.
    /// </summary>
    private bool bInit;
    /// <summary>
    /// Static, so these are shared by all instances and outlive the object that received them.
    /// </summary>
    private static IStoreController StoreCtrl;
    private static IExtensionProvider ExtProv;


    public delegate void BuyFunc();

    /// <summary>
    /// Both lists are read only in Init, which runs in Start, so they must be filled before then,
    /// for example as serialized inspector fields.
    /// </summary>
    public List<string> strProducts = new List<string>();
    public List<string> strProducts_NC = new List<string>();
    /// <summary>
    /// Keyed by store product id, and ProcessPurchase looks up the purchased id here. Whenever the
    /// dictionary is non-empty, every purchasable id needs an entry. Unity does not serialize a
    /// Dictionary, so code must fill it.
    /// </summary>
    public Dictionary<string, BuyFunc> liBuyFuncs = new Dictionary<string, BuyFunc>();

    /// <summary>
    /// Holds the text of the last initialization failure and is cleared on success.
    /// </summary>
    public string failed_log = string.Empty;

    private void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    private void Start()
    {
        Init();
    }

    public void Init()
    {
        // Returns early once the store has reported successful initialization.
        if (bInit)
            return;

        StandardPurchasingModule m = StandardPurchasingModule.Instance();
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(m);

        if (builder.products.Count > 0)
            builder.products.Clear();

        for (int i = 0; i < strProducts.Count; i++)
        {
            // Each id serves as both the product id and the store-specific id on Apple and Google
            // Play.
            builder.AddProduct(strProducts[i], ProductType.Consumable, new IDs()
            {
                 { strProducts[i], AppleAppStore.Name },
                 { strProducts[i], GooglePlay.Name },
            });
        }

        for (int i = 0; i < strProducts_NC.Count; i++)
        {
            builder.AddProduct(strProducts_NC[i], ProductType.NonConsumable, new IDs()
            {
                 { strProducts_NC[i], AppleAppStore.Name },
                 { strProducts_NC[i], GooglePlay.Name },
            });
        }

        // Initialization is asynchronous; its result arrives in OnInitialized or
        // OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
        DontDestroyOnLoad(this.gameObject);
    }

    /// <summary>
    /// Maps the product's ISO currency code to a symbol, e.g. "USD" gives "$"; any code other than
    /// KRW, USD or JPY falls back to the won sign. Before initialization, or when the controller,
    /// its product list or the product is missing, a fixed status text is returned instead.
    /// </summary>
    public string GetCurrency(string _id)
    {
        if (!bInit)
        {
            return "초기화 실패";
        }
        Debug.Log(_id);
        if (StoreCtrl == null)
            return "생성실패";
        if (StoreCtrl.products == null)
            return "제품없음";

        Product p = StoreCtrl.products.WithID(_id);
        if (p == null)
            return "원";
        string ret = string.Empty;
        switch (p.metadata.isoCurrencyCode)
        {
            case "KRW":
                ret = "₩";
                break;
            case "USD":
                ret = "$";
                break;
            case "JPY":
                ret = "￥";
                break;
            default:
                ret = "₩";
                break;
        }
        return ret;
    }

    public string GetPrice(string _id)
    {
        if (!bInit)
        {
            return "초기화 실패";
        }
        Debug.Log(_id);

        if (StoreCtrl == null)
            return "생성실패";
        if (StoreCtrl.products == null)
            return "제품없음";

        Product p = StoreCtrl.products.WithID(_id);
        if (p == null)
            return "0원";

        // Returns only the number, with no currency symbol.
        return p.metadata.localizedPrice.ToString();
    }

    /// <summary>
    /// Combines symbol and localized price, e.g. USD with 0.99 gives "$ 0.99", while JPY puts no
    /// space between symbol and number. The failure cases return fixed strings, and a missing
    /// controller also resets bInit and runs Init again.
    /// </summary>
    public string GetPrice_String(string _id)
    {
        if (!bInit)
        {
            return "krw0";
        }
        Debug.Log(_id);

        if (StoreCtrl == null)
        {
            bInit = false;
            Init();
            return "0원";
        }
        if (StoreCtrl.products == null)
            return "1원";
        Product p = StoreCtrl.products.WithID(_id);
        if (p == null)
            return "2원";
        string ret = string.Empty;
        switch (p.metadata.isoCurrencyCode)
        {
            case "KRW":
                ret = string.Format("₩ {0}", p.metadata.localizedPrice);
                break;
            case "USD":
                ret = string.Format("$ {0}", p.metadata.localizedPrice);
                break;
            case "JPY":
                ret = string.Format("￥{0}", p.metadata.localizedPrice);
                break;
            default:
                ret = string.Format("₩ {0}", p.metadata.localizedPrice);
                break;
        }
        return ret;
    }

    /// <summary>
    /// Ignored before initialization or for an id the store does not know; the outcome arrives
    /// later in ProcessPurchase or OnPurchaseFailed.
    /// </summary>
    public void Buy(string _id)
    {
        if (!bInit)
            return;

        Debug.Log(_id);

        Product p = StoreCtrl.products.WithID(_id);
        if (p == null)
            return;

        StoreCtrl.InitiatePurchase(p);
    }

    /// <summary>
    /// The index counts only into strProducts, so non-consumables cannot be bought this way.
    /// </summary>
    public void Buy(int _idx)
    {
        Debug.Log(_idx);
        Buy(strProducts[_idx]);
    }

    /// <summary>
    /// Restoring runs only on iPhone and macOS players, and restored items arrive through
    /// ProcessPurchase; other platforms only log.
    /// </summary>
    public void ReStorePurchase()
    {
        if (!bInit)
            return;
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = ExtProv.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) =>
            {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    public void OnInitialized(IStoreController sc, IExtensionProvider ep)
    {
        Debug.Log("OnInitialized : PASS");

        // Overall Purchasing system, configured with products for this application.
        StoreCtrl = sc;
        // Store specific subsystem, for accessing device-specific store features.
        ExtProv = ep;
        bInit = true;
        failed_log = string.Empty;
    }

    public void OnInitializeFailed(InitializationFailureReason reason)
    {
        bInit = false;
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + reason);
        failed_log = "OnInitializeFailed InitializationFailureReason:" + reason;
    }
    // 재화 구입 완료시 호출
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Stays true unless receipt validation throws, and it gates both the server upload and the
        // product handler.
        bool bRet = true;

        List<string[]> listReceipt = new List<string[]>();

        // Validates locally against the Google Play and Apple tangle data and this app's bundle
        // identifier.
        CrossPlatformValidator validator = new CrossPlatformValidator(
            GooglePlayTangle.Data(),
            AppleTangle.Data(),
            Application.identifier);

        try
        {
            IPurchaseReceipt[] result = validator.Validate(args.purchasedProduct.receipt);

            foreach (IPurchaseReceipt prod in result)
            {
                // Each receipt becomes [productID, purchaseDate as "yyyy-MM-dd HH:mm:ss",
                // transactionID], the row shape passed to the server insert.
                listReceipt.Add(new string[] { prod.productID, prod.purchaseDate.ToString("yyyy-MM-dd HH:mm:ss"), prod.transactionID });
            }
        }
        catch (IAPSecurityException)
        {
            bRet = false;
            SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_BuyFailed"));
        }

        if (bRet)
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            if (listReceipt.Count > 0)
            {
                // Turns off the server manager's caution popup before the receipt upload.
                ServerlessManager.Instance.bUsingCautionPopup = false;
                ServerlessManager.Instance.Insert_In_Server_UserIAPReceipts(listReceipt,
                                null,
                                null);
            }

            // Runs the handler registered for the purchased id; skipped when no handlers are
            // registered at all.
            if (liBuyFuncs != null && liBuyFuncs.Count > 0)
                liBuyFuncs[args.purchasedProduct.definition.id]();
        }

        // Complete is returned whether or not validation passed, so the store treats this purchase
        // as finished and does not deliver it again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        string a = string.Format(
            "OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId,
            failureReason);

        Debug.Log(a);
        // Only a user cancellation is shown to the player; other reasons are only logged.
        if (failureReason == PurchaseFailureReason.UserCancelled)
        {
            SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Purchase_Cancel"));
        }
    }

    public void Release()
    {
        strProducts.Clear();
        liBuyFuncs.Clear();
    }

    /// <summary>
    /// Clears the consumable ids and the handlers when the object is destroyed; the static
    /// controller is left as it is.
    /// </summary>
    private void OnDestroy()
    {
        Release();
    }
}
