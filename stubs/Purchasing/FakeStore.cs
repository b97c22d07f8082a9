// Stand-in for the app store behind Unity IAP (UnityEngine.Purchasing): plain, headless; the store the stand-in's UnityPurchasing talks to, and the tests' hooks into it.
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
	// Test hooks: PayNext(productId) pays for the next purchase of that product (once per call); Reset forgets payments and
	// issued receipts. Every product's metadata reports 0 KRW.
	// Every purchase nobody paid for ends in OnPurchaseFailed(product, UserCancelled). Answers come at once, inside the call.
	public static class FakeStore
	{
		internal const string StoreName = GooglePlay.Name;

		internal class Issued
		{
			public string strProductID;
			public string strStoreSpecificID;
			public string strTransactionID;
			public DateTime dtPurchase;
			public string strBundleID;
			public string strReceipt;
			public ProductType eType;
		}

		private static readonly Dictionary<string, int> dicPaid = new Dictionary<string, int>();
		private static readonly Dictionary<string, Issued> dicIssued = new Dictionary<string, Issued>();
		private static int nTransactions;

		public static void PayNext(string _productId)
		{
			int n;
			dicPaid.TryGetValue(_productId, out n);
			dicPaid[_productId] = n + 1;
		}

		public static void Reset()
		{
			dicPaid.Clear();
			dicIssued.Clear();
		}

		internal static void Initialize(IStoreListener _listener, ConfigurationBuilder _builder)
		{
			if (_builder.products.Count == 0)
			{
				Callback(() => _listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable));
				return;
			}

			var liProducts = new List<Product>();
			foreach (ProductDefinition def in _builder.products)
				liProducts.Add(new Product(def, new ProductMetadata(0m, "KRW")));
			var controller = new Controller(_listener, new ProductCollection(liProducts));
			Callback(() => _listener.OnInitialized(controller, controller));
		}

		internal static Issued FindIssued(string _transactionID)
		{
			Issued issued;
			return _transactionID != null && dicIssued.TryGetValue(_transactionID, out issued) ? issued : null;
		}

		// Unity calls store listeners from its own loop: an exception there is logged, it does not reach the buyer.
		private static void Callback(Action _call)
		{
			try { _call(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		private static Issued Issue(Product _product)
		{
			nTransactions++;
			var issued = new Issued
			{
				strProductID = _product.definition.id,
				strStoreSpecificID = _product.definition.storeSpecificId,
				strTransactionID = string.Format(CultureInfo.InvariantCulture, "FAKE.{0:D8}.{1}", nTransactions, Guid.NewGuid().ToString("N")),
				dtPurchase = DateTime.UtcNow,
				strBundleID = Application.identifier,
				eType = _product.definition.type,
			};
			issued.strReceipt = JsonConvert.SerializeObject(new Dictionary<string, object>
			{
				{ "Store", StoreName },
				{ "TransactionID", issued.strTransactionID },
				{ "Payload", JsonConvert.SerializeObject(new Dictionary<string, object>
					{
						{ "packageName", issued.strBundleID },
						{ "productId", issued.strStoreSpecificID },
						{ "purchaseTime", issued.dtPurchase.ToString("o", CultureInfo.InvariantCulture) },
					}) },
			});
			dicIssued[issued.strTransactionID] = issued;
			return issued;
		}

		private class Controller : IStoreController, IExtensionProvider, IAppleExtensions
		{
			private readonly IStoreListener listener;

			public ProductCollection products { get; private set; }

			public Controller(IStoreListener _listener, ProductCollection _products)
			{
				listener = _listener;
				products = _products;
			}

			public void InitiatePurchase(Product _product)
			{
				int nPaid;
				string strID = _product.definition.id;
				if (!dicPaid.TryGetValue(strID, out nPaid) || nPaid <= 0)
				{
					Callback(() => listener.OnPurchaseFailed(_product, PurchaseFailureReason.UserCancelled));
					return;
				}
				if (nPaid == 1) { dicPaid.Remove(strID); } else { dicPaid[strID] = nPaid - 1; }

				_product.receipt = Issue(_product).strReceipt;
				Callback(() => listener.ProcessPurchase(new PurchaseEventArgs(_product)));
			}

			public T GetExtension<T>() where T : IStoreExtension
			{
				return this is T ? (T)(object)this : default(T);
			}

			// Hands the non-consumables bought so far back to ProcessPurchase, then reports success.
			public void RestoreTransactions(Action<bool> _callback)
			{
				foreach (Issued issued in new List<Issued>(dicIssued.Values))
				{
					if (issued.eType != ProductType.NonConsumable) { continue; }
					Product p = products.WithID(issued.strProductID);
					if (p == null) { continue; }
					p.receipt = issued.strReceipt;
					Callback(() => listener.ProcessPurchase(new PurchaseEventArgs(p)));
				}
				if (_callback != null) { Callback(() => _callback(true)); }
			}
		}
	}
}
