// Headless stand-in for Unity IAP (UnityEngine.Purchasing): the store. No store is reachable, so it fails to initialise and sells
// nothing, unless a test's own call sets StandardPurchasingModule.useFakeStoreAlways: then, as Unity's fake store does, every
// product is available at a placeholder price and every purchase succeeds with a fake receipt.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { NonConsumable }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable }

    public enum PurchaseFailureReason { ProductUnavailable }

    public enum PurchaseProcessingResult { Complete }

    public interface IPurchasingModule { }

    public interface IExtensionProvider { }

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
        void InitiatePurchase(string productId);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }

        public PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public class ProductCollection
    {
        public Product[] all { get; }

        public ProductCollection(Product[] products) { all = products; }

        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static StandardPurchasingModule s_Instance;

        static StandardPurchasingModule() => Host.OnReset += () => s_Instance = null;

        public bool useFakeStoreAlways { get; set; }

        public static StandardPurchasingModule Instance() => s_Instance ?? (s_Instance = new StandardPurchasingModule());
    }

    public class ConfigurationBuilder
    {
        internal readonly StandardPurchasingModule module;
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        ConfigurationBuilder(StandardPurchasingModule module) { this.module = module; }

        /// <summary>
        /// Only the first module is kept, and only when it is a StandardPurchasingModule, so any
        /// other first module makes Initialize fail; Unity configures with every module passed.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder(first as StandardPurchasingModule);

        /// <summary>
        /// The product type is ignored here.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// The listener is called before Initialize returns, whereas Unity reports the result later
        /// and asynchronously.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.module == null || !builder.module.useFakeStoreAlways)
            {
                listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable);
                return;
            }
            if (builder.products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            Product[] products = builder.products.Select(d => new Product(d, new ProductMetadata { localizedPrice = 0.01m, isoCurrencyCode = "USD" }) { availableToPurchase = true }).ToArray();
            // The extensions argument is null here, where Unity passes an extension provider.
            listener.OnInitialized(new FakeStoreController(listener, new ProductCollection(products)), null);
        }

        class FakeStoreController : IStoreController
        {
            readonly IStoreListener _listener;
            int _transactions;

            public ProductCollection products { get; }

            public FakeStoreController(IStoreListener listener, ProductCollection products)
            {
                _listener = listener;
                this.products = products;
            }

            public void InitiatePurchase(string productId)
            {
                Product product = products.WithID(productId);
                if (product == null || !product.availableToPurchase)
                {
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                // Unlike Unity, the purchase completes before InitiatePurchase returns and
                // ProcessPurchase's result is ignored; the counter numbers purchases per
                // controller, so a second purchase of id gets TransactionID id.2.
                product.SetReceipt("{\"Store\":\"fake\",\"TransactionID\":\"" + productId + "." + (++_transactions) + "\",\"Payload\":\"ThisIsFakeReceiptData\"}");
                _listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
        }
    }
}
