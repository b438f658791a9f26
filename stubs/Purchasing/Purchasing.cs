// Stands for the engine's in-app purchasing API (UnityEngine.Purchasing): a plain store that answers unpaid unless the host's own call completes the next purchase.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum PurchaseProcessingResult { Complete, Pending }

    public interface IPurchasingModule { }
    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public class ProductDefinition
    {
        public string id;
        public ProductType type;
    }

    // The stand-in store sells every product at one price.
    public class ProductMetadata
    {
        public decimal localizedPrice = 0.99m;
        public string isoCurrencyCode = "USD";
    }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata = new ProductMetadata();
    }

    public class ProductCollection
    {
        public List<Product> all = new List<Product>();
        public Product WithID(string id) => all.Find(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        // Host only: set to true to have the next purchase completed (paid) instead of cancelled; each purchase resets it.
        public static bool CompleteNextPurchase;

        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly ProductCollection products = new ProductCollection();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.all.Add(new Product { definition = new ProductDefinition { id = id, type = type } });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        private class Store : IStoreController, IExtensionProvider
        {
            public IStoreListener listener;
            public ProductCollection products { get; set; }

            public void InitiatePurchase(string productId)
            {
                Product product = products.WithID(productId);
                bool paid = StandardPurchasingModule.CompleteNextPurchase && product != null;
                StandardPurchasingModule.CompleteNextPurchase = false;
                // The outcome comes on a later engine step through EngineHost.Post and is decided
                // here, not by any store; an id the builder never added fails with
                // ProductUnavailable and a null product.
                EngineHost.Post(() =>
                {
                    if (paid) listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                    else listener.OnPurchaseFailed(product, product == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.UserCancelled);
                });
            }
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store { listener = listener, products = builder.products };
            // OnInitialized runs at once, inside Initialize, with every product the builder added,
            // whereas Unity initializes in the background and calls back later, or calls
            // OnInitializeFailed.
            listener.OnInitialized(store, store);
        }
    }
}
