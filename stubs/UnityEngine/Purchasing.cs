// Stand-in for Unity IAP (UnityEngine.Purchasing), not Unity's code: a billing stand-in that takes
// no money. Initialization succeeds with the configured products; a purchase is answered unpaid
// (OnPurchaseFailed, PaymentDeclined) on the next frame, unless a test sets StandInStore.TestPaid.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Unity IAP also defines NonConsumable and Subscription; this stub offers only Consumable.
    /// </summary>
    public enum ProductType { Consumable }
    public enum PurchaseProcessingResult { Complete }
    public enum InitializationFailureReason { NoProductsAvailable }
    public enum PurchaseFailureReason { ProductUnavailable, PaymentDeclined }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider { }
    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() => instance;
    }

    public class ProductDefinition
    {
        public string id, storeSpecificId;
        public ProductType type;
    }

    public class Product
    {
        public ProductDefinition definition;
        public bool availableToPurchase = true;
        public string transactionID, receipt;
    }

    public class ProductCollection
    {
        internal readonly Dictionary<string, Product> byId = new Dictionary<string, Product>();
        public Product WithID(string id) => id != null && byId.TryGetValue(id, out var p) ? p : null;
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        public PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        /// <summary>
        /// The modules are ignored; in Unity IAP they choose the store backends the builder
        /// configures.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition { id = id, storeSpecificId = id, type = type });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInStore(listener);
            foreach (var d in builder.products) store.products.byId[d.id] = new Product { definition = d };
            Loop.MainThread.Enqueue(() =>
            {
                if (store.products.byId.Count == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else listener.OnInitialized(store, store);
            });
        }
    }

    /// <summary>The store behind the stand-in: it answers every purchase unpaid.</summary>
    public sealed class StandInStore : IStoreController, IExtensionProvider
    {
        /// <summary>For tests only: when set, purchases are answered paid (ProcessPurchase).</summary>
        public static bool TestPaid;
        static int transactions;
        readonly IStoreListener listener;
        public ProductCollection products { get; } = new ProductCollection();

        internal StandInStore(IStoreListener listener) { this.listener = listener; }

        public void InitiatePurchase(Product product)
        {
            Debug.Log("IAP stand-in: purchase of " + product?.definition.id + (TestPaid ? " answered paid (test)" : " answered unpaid"));
            Loop.MainThread.Enqueue(() =>
            {
                if (product == null || !product.availableToPurchase)
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                else if (!TestPaid)
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                else
                {
                    product.transactionID = "test-" + ++transactions;
                    product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + product.transactionID + "\"}";
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
            });
        }
    }
}
