using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The in-app store: registers the game's products with the store and buys them.
/// </summary>
public class IAPManager : MonoBehaviour, IStoreListener
{
    public static IAPManager Instance;

    private IStoreController controller;
    private IExtensionProvider extensions;
    private Action<bool, string> purchaseCallback;

    public static void Init()
    {
        if (Instance != null)
        {
            return;
        }
        var go = new GameObject("IAPManager");
        DontDestroyOnLoad(go);
        Instance = go.AddComponent<IAPManager>();

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (IAPTypes type in Enum.GetValues(typeof(IAPTypes)))
        {
            if (type != IAPTypes.Unknown && type != IAPTypes.AndroidTest)
            {
                builder.AddProduct(GetSku(type), type == IAPTypes.AdFree ? ProductType.NonConsumable : ProductType.Consumable);
            }
        }
        UnityPurchasing.Initialize(Instance, builder);
    }

    /// <summary>
    /// The store id of a product type, e.g. AdFree is "wordington_adfree".
    /// </summary>
    public static string GetSku(IAPTypes type)
    {
        return "wordington_" + type.ToString().ToLower();
    }

    /// <summary>
    /// Null until the store is ready, or when the store does not sell that id.
    /// </summary>
    public IAPIxsavelProduct GetProduct(string sku)
    {
        if (controller == null || string.IsNullOrEmpty(sku))
        {
            return null;
        }
        Product product = controller.products.WithID(sku);
        if (product == null || !product.availableToPurchase)
        {
            return null;
        }
        return new IAPIxsavelProduct(product);
    }

    /// <summary>
    /// The callback gets whether the store charged the player, and the product id or the failure.
    /// </summary>
    public static void Buy(string productId, Action<bool, string> callback, IapExtra extra, long setCoins)
    {
        if (Instance == null || Instance.controller == null)
        {
            callback(false, "The store is not initialized");
            return;
        }
        Instance.purchaseCallback = callback;
        Instance.controller.InitiatePurchase(productId);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
        this.extensions = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogError("Store initialization failed: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        string id = e.purchasedProduct.definition.id;
        if (id == GetSku(IAPTypes.AdFree))
        {
            PlayerPrefs.SetInt(IAPTypes.AdFree + "_Purchased", 1);
            PlayerPrefs.Save();
        }
        Finish(true, id);
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Finish(false, "Purchase of " + product.definition.id + " failed: " + failureReason);
    }

    private void Finish(bool success, string message)
    {
        var callback = purchaseCallback;
        purchaseCallback = null;
        if (callback != null)
        {
            callback(success, message);
        }
    }
}
