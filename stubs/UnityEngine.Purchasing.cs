// Stand-in for Unity IAP (UnityEngine.Purchasing) and the app stores behind it, a billing service
// that is not rebuilt here. The store offers the builder's products at the prices set in
// UnityPurchasing.prices and answers every purchase unpaid; only a test's own call to
// UnityPurchasing.PayForTest makes it pay.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public interface IStoreListener
	{
		void OnInitialized (IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed (InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs e);
		void OnPurchaseFailed (Product i, PurchaseFailureReason p);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase (Product product);
	}

	public interface IStoreExtension { }

	public interface IExtensionProvider
	{
		T GetExtension<T> () where T : IStoreExtension;
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions (Action<bool> callback);
	}

	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable, PaymentDeclined, UserCancelled, Unknown }

	public static class AppleAppStore { public const string Name = "AppleAppStore"; }
	public static class GooglePlay { public const string Name = "GooglePlay"; }
	public static class AmazonApps { public const string Name = "AmazonApps"; }
	public static class TizenStore { public const string Name = "TizenStore"; }
	public static class WinRT { public const string Name = "WinRT"; }

	// A product's id in each store.
	public class IDs : IEnumerable
	{
		readonly Dictionary<string, string> ids = new Dictionary<string, string>();
		public void Add (string id, params string[] stores) { foreach (string s in stores) ids[s] = id; }
		public IEnumerator GetEnumerator () { return ids.GetEnumerator(); }
	}

	public class ProductDefinition
	{
		public string id, storeSpecificId;
		public ProductType type;
	}

	public class ProductMetadata
	{
		public string localizedPriceString = "", localizedTitle = "", isoCurrencyCode = "";
		public decimal localizedPrice;
	}

	public class Product
	{
		public ProductDefinition definition;
		public ProductMetadata metadata;
		public bool availableToPurchase = true;
		public string transactionID, receipt;
	}

	public class ProductCollection
	{
		internal readonly List<Product> all = new List<Product>();
		public Product WithID (string id) { return all.Find(p => p.definition.id == id); }
	}

	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance () { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder
	{
		internal readonly ProductCollection products = new ProductCollection();

		public static ConfigurationBuilder Instance (StandardPurchasingModule module) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct (string id, ProductType type, IDs storeIDs)
		{
			ProductMetadata metadata;
			UnityPurchasing.prices.TryGetValue(id, out metadata);
			products.all.Add(new Product { definition = new ProductDefinition { id = id, storeSpecificId = id, type = type }, metadata = metadata ?? new ProductMetadata() });
			return this;
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct;
	}

	public static class UnityPurchasing
	{
		// What the store answers for each product id.
		public static readonly Dictionary<string, ProductMetadata> prices = new Dictionary<string, ProductMetadata>();
		static Store store;

		public static void Initialize (IStoreListener listener, ConfigurationBuilder builder)
		{
			store = new Store { listener = listener, products = builder.products };
			// Answers at once inside this call and never fails. Unity IAP initializes
			// asynchronously and can call OnInitializeFailed.
			listener.OnInitialized(store, store);
		}

		// For tests only: the store takes the payment for this product and hands it to the game.
		public static PurchaseProcessingResult PayForTest (string productId)
		{
			Product p = store.products.WithID(productId) ?? new Product { definition = new ProductDefinition { id = productId, storeSpecificId = productId }, metadata = new ProductMetadata() };
			p.transactionID = Guid.NewGuid().ToString();
			return store.listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = p });
		}

		class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			public IStoreListener listener;
			public ProductCollection products { get; set; }
			/// <summary>
			/// Every purchase fails as PaymentDeclined, while Unity IAP opens the store's payment
			/// flow.
			/// </summary>
			public void InitiatePurchase (Product product) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); }
			public T GetExtension<T> () where T : IStoreExtension { return (T)(object)this; }
			/// <summary>
			/// Always reports failure, while the App Store reports the real result of the restore.
			/// </summary>
			public void RestoreTransactions (Action<bool> callback) { callback(false); }
		}
	}
}
