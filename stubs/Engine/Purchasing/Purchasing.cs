// Stand-in for Unity IAP (UnityEngine.Purchasing), not the package: a store with a small fixed
// price table (StoreStandIn). Initialising answers at once; every purchase answers unpaid
// (PaymentDeclined) unless a test has set StoreStandIn.PaysForTests; restoring finds nothing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Fakes a Unity IAP store. Products added to a ConfigurationBuilder get prices from a fixed
    /// table. Initialize builds one Store that serves as both controller and extension provider,
    /// and it reports back at once. Each purchase ends in a single listener callback, chosen by
    /// whether the product is available and by the PaysForTests flag.
    /// </summary>
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
        public ProductDefinition(string id, ProductType type) : this(id, id, type) { }
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
        public override bool Equals(object obj) { return obj is ProductDefinition d && d.id == id; }
        public override int GetHashCode() { return id.GetHashCode(); }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString; localizedTitle = title; localizedDescription = description;
            isoCurrencyCode = currencyCode; this.localizedPrice = localizedPrice;
        }
        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata, bool available)
        {
            this.definition = definition; this.metadata = metadata; availableToPurchase = available;
        }
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }
        public string transactionID { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        readonly Product[] products;
        internal ProductCollection(Product[] products) { this.products = products; }
        public Product[] all { get { return products; } }
        public Product WithID(string id) { return products.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        StandardPurchasingModule() { }
        public static StandardPurchasingModule Instance() { return instance; }
    }

    public class ConfigurationBuilder
    {
        ConfigurationBuilder() { }
        /// <summary>
        /// The module argument is ignored here, whereas Unity IAP's builder keeps it to choose the
        /// store it talks to.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }
        public HashSet<ProductDefinition> products { get; } = new HashSet<ProductDefinition>();
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Remove(new ProductDefinition(id, type));
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Builds the store from the added products and calls listener.OnInitialized at once.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StoreStandIn.Store(listener, builder.products.Select(StoreStandIn.MakeProduct).ToArray());
            Debug.Log("Store: initialized with " + store.products.all.Count(p => p.availableToPurchase) + " of " + builder.products.Count + " products available");
            // OnInitialized runs before Initialize returns, whereas in Unity IAP it arrives later,
            // once the store answers.
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>The stand-in store: its price table and its one test hook.</summary>
    public static class StoreStandIn
    {
        /// <summary>
        /// False: every purchase answers PaymentDeclined. Only a test's own call may set it to true
        /// (nothing else in the repo sets it); then a purchase goes to the listener's ProcessPurchase.
        /// </summary>
        public static bool PaysForTests;

        static readonly Dictionary<string, (decimal price, string title)> prices = new Dictionary<string, (decimal, string)>
        {
            { "wordington_coinpack1", (0.99m, "Coin Pack 1") }, { "wordington_coinpack2", (1.99m, "Coin Pack 2") },
            { "wordington_coinpack3", (4.99m, "Coin Pack 3") }, { "wordington_coinpack4", (9.99m, "Coin Pack 4") },
            { "wordington_coinpack5", (19.99m, "Coin Pack 5") },
            { "wordington_coinpack1sale", (0.49m, "Coin Pack 1 Sale") }, { "wordington_coinpack2sale", (0.99m, "Coin Pack 2 Sale") },
            { "wordington_coinpack3sale", (2.99m, "Coin Pack 3 Sale") }, { "wordington_coinpack4sale", (4.99m, "Coin Pack 4 Sale") },
            { "wordington_coinpack5sale", (9.99m, "Coin Pack 5 Sale") },
            { "wordington_adfree", (2.99m, "Ad Free") }
        };

        internal static Product MakeProduct(ProductDefinition d)
        {
            if (prices.TryGetValue(d.storeSpecificId, out var p))
                return new Product(d, new ProductMetadata("$" + p.price.ToString("0.00", CultureInfo.InvariantCulture), p.title, p.title, "USD", p.price), true);
            return new Product(d, new ProductMetadata("", "", "", "", 0m), false);
        }

        internal sealed class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener listener;
            int transactions;
            public ProductCollection products { get; private set; }

            public Store(IStoreListener listener, Product[] products) { this.listener = listener; this.products = new ProductCollection(products); }

            public void InitiatePurchase(string productId)
            {
                InitiatePurchase(products.WithID(productId) ?? MakeProduct(new ProductDefinition(productId, ProductType.Consumable)));
            }

            public void InitiatePurchase(Product product)
            {
                if (product == null || !product.availableToPurchase)
                {
                    Debug.Log("Store: " + product?.definition.id + " is not available");
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                }
                else if (PaysForTests)
                {
                    product.transactionID = "test-transaction-" + (++transactions);
                    product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"\"}";
                    Debug.Log("Store: " + product.definition.id + " paid (test)");
                    // The Complete or Pending result is ignored here, whereas in Unity IAP a
                    // Pending result keeps the transaction open until ConfirmPendingPurchase.
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                else
                {
                    Debug.Log("Store: purchase of " + product.definition.id + " declined (the stand-in store takes no payment)");
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
            }

            /// <summary>
            /// Only logs here, whereas Unity IAP closes the pending transaction with the store.
            /// </summary>
            public void ConfirmPendingPurchase(Product product) { Debug.Log("Store: confirmed " + product?.transactionID); }

            public T GetExtension<T>() where T : IStoreExtension { return this is T t ? t : default(T); }

            public void RestoreTransactions(Action<bool> callback)
            {
                Debug.Log("Store: restore found nothing");
                callback?.Invoke(true);
            }
        }
    }
}
