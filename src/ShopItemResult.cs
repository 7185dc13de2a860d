/*
 * Holds one shop offer read from a dictionary and links it to in-app products looked up by SKU
 * through IAPManager. ParseJson fills the fields and tries a first lookup of the regular and sale
 * products. Product and Discount repeat that lookup whenever either cached product is still null,
 * so an item parsed before IAPManager exists picks up its products later. Sale decides which of
 * the two Product returns, and Purchase buys that one.
 */
using System;
using System.Collections;
using UnityEngine;

public class ShopItemResult
{
    public long Id;

    public bool Sale;

    public bool MostPopular;

    public bool MostValueable;

    public long Coins;

    public string CoinsText;

    public string Name;

    public string AndroidSku;

    public string AndroidSkuSale;

    public string IosSku;

    public string IosSkuSale;

    /// <summary>
    /// Cached regular product. Both lookups use the Android SKUs.
    /// </summary>
    private IAPIxsavelProduct product;

    private IAPIxsavelProduct saleProduct;

    public ShopItemResult()
    {
    }

    public IAPIxsavelProduct Product
    {
        get
        {
            // Retries while either product is missing, which also covers a sale SKU with no
            // matching product.
            if (this.product == null || this.saleProduct == null)
            {
                if (IAPManager.Instance != null)
                {
                    this.product = IAPManager.Instance.GetProduct(this.AndroidSku);
                    if (this.AndroidSkuSale != null)
                    {
                        this.saleProduct = IAPManager.Instance.GetProduct(this.AndroidSkuSale);
                    }
                }
            }
            // Sale items resolve to the sale product and others to the regular one. Either may be
            // null.
            return (!this.Sale) ? this.product : this.saleProduct;
        }
    }

    public ShopItemDiscountResult Discount
    {
        get
        {
            if (this.product == null || this.saleProduct == null)
            {
                if (IAPManager.Instance != null)
                {
                    this.product = IAPManager.Instance.GetProduct(this.AndroidSku);
                    this.saleProduct = IAPManager.Instance.GetProduct(this.AndroidSkuSale);
                }
            }
            // Builds a new discount result on each read. It is empty when either product is
            // missing.
            return ShopItemDiscountResult.Build(this.product, this.saleProduct);
        }
    }

    public string TagText;

    public void ParseJson(IDictionary itemObject)
    {
        long.TryParse(itemObject["id"] + string.Empty, out this.Id);
        long.TryParse(itemObject["coins"] + string.Empty, out this.Coins);
        // These flags use int.Parse and throw if the value is missing or not an integer. Only 1
        // means true.
        this.Sale = (int.Parse(itemObject["sale"] + string.Empty) == 1);
        this.MostPopular = (int.Parse(itemObject["most_popular"] + string.Empty) == 1);
        this.MostValueable = (int.Parse(itemObject["most_valueable"] + string.Empty) == 1);
        // A null SKU becomes an empty string here.
        this.AndroidSku = (itemObject["android_sku"] + string.Empty);
        this.AndroidSkuSale = (itemObject["android_sku_sale"] + string.Empty);
        this.IosSku = (itemObject["ios_sku"] + string.Empty);
        this.IosSkuSale = (itemObject["ios_sku_sale"] + string.Empty);
        this.Name = (itemObject["local_name"] + string.Empty);
        this.TagText = (itemObject["local_tag_text"] + string.Empty);
        this.CoinsText = (itemObject["local_coins_text"] + string.Empty);
        // The lookup is skipped while IAPManager is not up, and the properties above retry later.
        if (IAPManager.Instance != null)
        {
            this.product = IAPManager.Instance.GetProduct(this.AndroidSku);
            this.saleProduct = IAPManager.Instance.GetProduct(this.AndroidSkuSale);
        }
    }

    public void Purchase(Action<bool> callback)
    {
        // Goes through the Product property, so a failed earlier lookup is retried before buying.
        if (this.Product != null)
        {
            // Logs the message on failure and passes the success flag on to the callback.
            IAPManager.Buy(this.Product.ProductId, delegate (bool success, string msg)
            {
                if (!success)
                {
                    Debug.LogError(msg);
                }
                callback(success);
            }, IapExtra.NONE, 0L);
        }
        else
        {
            // Without a product, the callback still runs at once, with false.
            Debug.LogError("Product is null, IAPManager probably not initialized.");
            callback(false);
        }
    }
}
