// Stand-in for Unity IAP (UnityEngine.Purchasing): plain; a headless store (FakeStore) that answers every purchase as cancelled unless a test has paid for it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	/// <summary>
	/// This stub has no Subscription type, unlike Unity IAP's ProductType.
	/// </summary>
	public enum ProductType { Consumable, NonConsumable }

	public enum PurchaseProcessingResult { Complete, Pending }

	/// <summary>
	/// Only UserCancelled exists here; Unity IAP also reports reasons such as PaymentDeclined,
	/// ProductUnavailable and DuplicateTransaction.
	/// </summary>
	public enum PurchaseFailureReason { UserCancelled }

	/// <summary>
	/// Only NoProductsAvailable exists here; Unity IAP also has PurchasingUnavailable and
	/// AppNotKnown.
	/// </summary>
	public enum InitializationFailureReason { NoProductsAvailable }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController _controller, IExtensionProvider _extensions);
		void OnInitializeFailed(InitializationFailureReason _reason);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs _args);
		void OnPurchaseFailed(Product _product, PurchaseFailureReason _reason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product _product);
	}

	public interface IStoreExtension { }

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> _callback);
	}

	public static class AppleAppStore
	{
		public const string Name = "AppleAppStore";
	}

	public static class GooglePlay
	{
		public const string Name = "GooglePlay";
	}

	public class StandardPurchasingModule
	{
		private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

		public static StandardPurchasingModule Instance() { return instance; }
	}

	// Collection initializer: { id, storeName, ... } gives the product's id in each named store.
	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		private readonly Dictionary<string, string> dicStoreIDs = new Dictionary<string, string>();

		public void Add(string _id, params string[] _stores)
		{
			foreach (string strStore in _stores) { dicStoreIDs[strStore] = _id; }
		}

		internal string ForStore(string _store, string _default)
		{
			string strID;
			return dicStoreIDs.TryGetValue(_store, out strID) ? strID : _default;
		}

		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return dicStoreIDs.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class ProductDefinition
	{
		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }

		internal ProductDefinition(string _id, string _storeSpecificId, ProductType _type)
		{
			id = _id;
			storeSpecificId = _storeSpecificId;
			type = _type;
		}

		public override bool Equals(object _obj) { var other = _obj as ProductDefinition; return other != null && other.id == id; }
		public override int GetHashCode() { return id.GetHashCode(); }
	}

	public class ConfigurationBuilder
	{
		public HashSet<ProductDefinition> products { get; private set; }

		private ConfigurationBuilder() { products = new HashSet<ProductDefinition>(); }

		/// <summary>
		/// The module is ignored in this stub; in Unity IAP it supplies the store configuration.
		/// </summary>
		public static ConfigurationBuilder Instance(StandardPurchasingModule _module) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string _id, ProductType _type, IDs _storeIDs)
		{
			// Here the store-specific id is always looked up under the GooglePlay name; Unity IAP
			// uses the id for the store in use.
			var def = new ProductDefinition(_id, _storeIDs == null ? _id : _storeIDs.ForStore(FakeStore.StoreName, _id), _type);
			products.Remove(def);
			products.Add(def);
			return this;
		}
	}

	public class ProductMetadata
	{
		public string isoCurrencyCode { get; private set; }
		public decimal localizedPrice { get; private set; }

		internal ProductMetadata(decimal _price, string _isoCurrencyCode)
		{
			localizedPrice = _price;
			isoCurrencyCode = _isoCurrencyCode;
		}
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		// The store's receipt of the last purchase, or null.
		public string receipt { get; internal set; }

		internal Product(ProductDefinition _definition, ProductMetadata _metadata)
		{
			definition = _definition;
			metadata = _metadata;
		}
	}

	public class ProductCollection
	{
		private readonly List<Product> liProducts;

		internal ProductCollection(List<Product> _products) { liProducts = _products; }

		public Product WithID(string _id)
		{
			foreach (Product p in liProducts)
			{
				if (p.definition.id == _id) { return p; }
			}
			return null;
		}

		internal List<Product> all { get { return liProducts; } }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }

		internal PurchaseEventArgs(Product _product) { purchasedProduct = _product; }
	}

	public static class UnityPurchasing
	{
		// The stand-in store answers at once: the listener hears OnInitialized (or OnInitializeFailed) before this returns.
		public static void Initialize(IStoreListener _listener, ConfigurationBuilder _builder)
		{
			FakeStore.Initialize(_listener, _builder);
		}
	}
}
