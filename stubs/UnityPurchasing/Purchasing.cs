// Stand-in for Unity IAP: the store types the purchase manager names. Billing always answers
// unpaid: initialization fails and no product has a receipt.
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable, UserCancelled, Unknown }

    public enum PurchaseProcessingResult { Complete, Pending }

    public class ProductDefinition
    {
        public string id;
        public string storeSpecificId;
    }

    public class Product
    {
        public ProductDefinition definition = new ProductDefinition();
        public bool hasReceipt { get { return false; } }
    }

    public class ProductCollection
    {
        /// <summary>
        /// WithID gives null for every id in this stub, while Unity IAP returns the product
        /// configured under that id and null only for an unknown one.
        /// </summary>
        public Product WithID(string id) { return null; }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
    }

    public interface IExtensionProvider { }

    public interface IPurchasingModule { }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        readonly List<string> products = new List<string>();

        public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(id);
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IDetailedStoreListener listener, ConfigurationBuilder builder)
        {
            // The failure is reported at once, inside Initialize, while Unity IAP answers the
            // listener later, once the store has responded.
            listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable, "billing is not available");
        }
    }
}

namespace UnityEngine.Purchasing.Extension
{
    public class PurchaseFailureDescription { }

    public interface IDetailedStoreListener : IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error, string message);
        void OnPurchaseFailed(Product product, PurchaseFailureDescription failureDescription);
    }
}
