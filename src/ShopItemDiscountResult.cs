/*
 * Compares a product's regular and sale store prices to give the saving as a rounded percent, an
 * amount, and a text with the currency code. If either product is null, all three stay at their
 * defaults.
 */
using UnityEngine;

public class ShopItemDiscountResult
{
    public int PercentDiscount;

    public float PriceDiscount;

    public string PriceDiscountText;

    public ShopItemDiscountResult(IAPIxsavelProduct defaultProduct, IAPIxsavelProduct saleProduct)
    {
        if (defaultProduct != null && saleProduct != null)
        {
            float defaultPrice = (float)defaultProduct.RealProduct.metadata.localizedPrice;
            float salePrice = (float)saleProduct.RealProduct.metadata.localizedPrice;
            // How many percent the sale price saves on the normal price. For example, 0.99 against
            // 1.99 saves 50.
            PercentDiscount = Mathf.RoundToInt((1f - salePrice / defaultPrice) * 100f);
            // Amount saved, in the store's local currency.
            PriceDiscount = defaultPrice - salePrice;
            // The amount, a space, and the sale product's ISO currency code.
            PriceDiscountText = PriceDiscount + " " + saleProduct.RealProduct.metadata.isoCurrencyCode;
        }
    }

    public static ShopItemDiscountResult Build(IAPIxsavelProduct defaultProduct, IAPIxsavelProduct saleProduct)
    {
        return new ShopItemDiscountResult(defaultProduct, saleProduct);
    }
}
