/*
 * Acts as the store listener for one non-consumable product. Initialize registers the product with
 * Unity Purchasing, which answers later through OnInitialized or one of the OnInitializeFailed
 * overloads. OnInitialized keeps the controller and extension provider in static fields, and
 * HasPurchasedRemoveAds reads that controller, so it depends on a successful initialization.
 * ProcessPurchase matches the purchased id and reports every transaction as complete, recognized
 * or not.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System.Threading.Tasks;
using UnityEngine.Purchasing.Extension;


public class IAPManagerScript : IDetailedStoreListener
{
    public static string PRODUCT_REMOVE_ADS = "";

    private static IAPManagerScript _instance;
    private static readonly object _lock = new object();

    public static IAPManagerScript Instance
    {
        get
        {
            return null;
        }
    }

    private static IStoreController storeController;
    private static IExtensionProvider storeExtensionProvider;

    public void Initialize()
    {
        if (IsInitialized())
            return;

        // The builder uses the standard purchasing module and declares the single product id as
        // non-consumable.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(PRODUCT_REMOVE_ADS, ProductType.NonConsumable);

        // Initialization is asynchronous, and its result arrives only through the listener
        // callbacks below.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        return false;
    }

    public void BuyRemoveAds()
    {

    }

    private void BuyProductID(string productId)
    {

    }

    public bool HasPurchasedRemoveAds()
    {
        // WithID yields null for an unknown id, and hasReceipt marks a product the store reports
        // as owned.
        var product = storeController.products.WithID(PRODUCT_REMOVE_ADS);
        return product != null && product.hasReceipt;
    }

    public async Task<bool> RestorePurchasesAsync()
    {
        Debug.Log("RestorePurchases is not supported on this platform.");
        return false;
    }

    #region IStoreListener Callback Methods
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
        storeExtensionProvider = extensions;
        Debug.Log("IAPManager initialized successfully.");
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogError($"OnInitializeFailed InitializationFailureReason: {error}");
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.LogError($"OnPurchaseFailed: FAIL. Product: '{product.definition.storeSpecificId}', FailureReason: {failureReason}");
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        if (args.purchasedProduct.definition.id == PRODUCT_REMOVE_ADS)
        {
            Debug.Log($"ProcessPurchase: PASS. Product: {args.purchasedProduct.definition.id}");
            GrantRemoveAds();
        }
        else
        {
            Debug.LogError($"ProcessPurchase: FAIL. Unrecognized product: {args.purchasedProduct.definition.id}");
        }

        // Complete tells Unity Purchasing the transaction is finished so it is not delivered
        // again; unrecognized products get it too, so they are not retried.
        return PurchaseProcessingResult.Complete;
    }

    private void GrantRemoveAds()
    {

    }
    #endregion

    #region IDetailedStoreListener Callback Methods
    /// <summary>
    /// The overload with a message belongs to IDetailedStoreListener; both overloads only log.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error, string message)
    {
        Debug.LogError($"OnInitializeFailed: FAIL. Reason: '{error}', Message: {message}");
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureDescription failureDescription)
    {
        Debug.LogError($"OnPurchaseFailed: FAIL. Product: '{product.definition.storeSpecificId}', FailureReason: {failureDescription}");
    }
    #endregion
}
