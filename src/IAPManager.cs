using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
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
    private long purchaseSetCoins;
    private bool restoring;
    private bool restoredAny;

    public static void Init()
    {
        // The ads start with the store, when the backend starts.
        IxsavelSupersonicManager.Init();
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
    /// How many percent cheaper the product is than the default product; 0 when either is missing.
    /// </summary>
    public int GetSavings(string defaultSku, string sku)
    {
        IAPIxsavelProduct defaultProduct = GetProduct(defaultSku);
        IAPIxsavelProduct product = GetProduct(sku);
        if (defaultProduct == null || product == null || defaultProduct.RealProduct.metadata.localizedPrice <= 0)
        {
            return 0;
        }
        decimal ratio = product.RealProduct.metadata.localizedPrice / defaultProduct.RealProduct.metadata.localizedPrice;
        return Mathf.RoundToInt((float)(1m - ratio) * 100f);
    }

    /// <summary>
    /// Asks the store for the player's earlier purchases; the callback gets whether any came back.
    /// </summary>
    public void RestorePurchases(Action<bool> onDone)
    {
        if (extensions == null)
        {
            onDone(false);
            return;
        }
        restoring = true;
        restoredAny = false;
        extensions.GetExtension<IAppleExtensions>().RestoreTransactions((bool result) =>
        {
            restoring = false;
            onDone(result && restoredAny);
        });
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
        Instance.purchaseSetCoins = setCoins;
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

    /// <summary>
    /// The ad removal is kept on the device. A coin pack is credited by the server from its receipt
    /// (setCoins, when given, is the amount instead of the pack's), and the store is told it is
    /// done once the server answers.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Product product = e.purchasedProduct;
        string id = product.definition.id;
        if (restoring)
        {
            restoredAny = true;
        }
        if (id == GetSku(IAPTypes.AdFree))
        {
            PlayerPrefs.SetInt(IAPTypes.AdFree + "_Purchased", 1);
            PlayerPrefs.Save();
            Finish(true, id);
            return PurchaseProcessingResult.Complete;
        }

        var parms = new Dictionary<string, string>();
        parms.Add("sku", id);
        parms.Add("t", product.transactionID);
        parms.Add("r", product.receipt);
        parms.Add("sc", purchaseSetCoins + string.Empty);
        purchaseSetCoins = 0;
        IxsavelWWW.DoPost(IxsavelWWW.API_URL + "purchase.php", parms, (results) =>
        {
            IDictionary dict = results != null ? Json.Deserialize(results) as IDictionary : null;
            bool credited = dict != null && dict.Contains("code") && dict["code"] + string.Empty == "0";
            if (credited)
            {
                controller.ConfirmPendingPurchase(product);
            }
            Finish(credited, credited ? id : "The server did not credit " + id);
        }, false, false);
        return PurchaseProcessingResult.Pending;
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
