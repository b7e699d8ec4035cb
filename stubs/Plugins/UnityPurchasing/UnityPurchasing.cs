// Stand-in for Unity IAP (UnityEngine.Purchasing): the store initialises with the configured products and every purchase answers unpaid.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public interface IPurchasingModule { }
	public interface IStoreExtension { }
	public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	// store name -> store-specific id
	public class IDs : IEnumerable
	{
		internal readonly Dictionary<string, string> ByStore = new Dictionary<string, string>();
		public void Add(string id, string store) { ByStore[store] = id; }
		public IEnumerator GetEnumerator() { return ByStore.GetEnumerator(); }
	}

	public class ConfigurationBuilder
	{
		public readonly List<ProductDefinition> products = new List<ProductDefinition>();
		public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			string sid = id;
			// Any store id given replaces the product id, whichever store it was listed for,
			// whereas Unity IAP uses the id listed for the store in use.
			if (storeIDs != null) foreach (var v in storeIDs.ByStore.Values) sid = v;
			products.Add(new ProductDefinition(id, sid, type));
			return this;
		}
	}

	public class ProductDefinition
	{
		public readonly string id, storeSpecificId;
		public readonly ProductType type;
		public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
	}

	// No store to ask: prices and titles stay empty unless a test fills them.
	public class ProductMetadata
	{
		public string localizedPriceString = "", localizedTitle = "", localizedDescription = "", isoCurrencyCode = "";
		public decimal localizedPrice;
	}

	public class Product
	{
		public readonly ProductDefinition definition;
		public readonly ProductMetadata metadata = new ProductMetadata();
		public bool availableToPurchase = true;
		public string receipt, transactionID;
		public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
		public Product(ProductDefinition d) { definition = d; }
	}

	public class ProductCollection
	{
		public readonly Product[] all;
		public ProductCollection(Product[] all) { this.all = all; }
		public Product WithID(string id) { return Array.Find(all, p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		public readonly Product purchasedProduct;
		public PurchaseEventArgs(Product p) { purchasedProduct = p; }
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new Store(listener, new ProductCollection(builder.products.ConvertAll(d => new Product(d)).ToArray()));
			// Initialize calls OnInitialized synchronously, before it returns, whereas Unity IAP
			// reports initialization later, once the store has answered.
			listener.OnInitialized(store, store);
		}

		class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			readonly IStoreListener _listener;
			readonly ProductCollection _products;
			public Store(IStoreListener l, ProductCollection p) { _listener = l; _products = p; }

			public ProductCollection products { get { return _products; } }

			public void InitiatePurchase(Product product)
			{
				// Every purchase fails at once with PurchasingUnavailable, and ProcessPurchase is
				// never called, whereas Unity IAP passes the request to the store and answers
				// later.
				_listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
			}

			public void ConfirmPendingPurchase(Product product) { }
			public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }
			// nothing was ever bought here, so there is nothing to restore
			public void RestoreTransactions(Action<bool> callback) { callback(true); }
		}
	}
}
