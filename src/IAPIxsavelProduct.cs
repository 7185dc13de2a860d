/*
 * Wraps a Unity IAP Product and exposes its store-specific ID, ISO currency code and a trimmed
 * localized price. PriceText returns exactly what Price returns.
 */
using UnityEngine.Purchasing;

public class IAPIxsavelProduct {
	private Product iapProduct;

	private string productId;
	private string productUrl;
	private string productPrice;
	private string productCurrency;

	public IAPIxsavelProduct(Product product)  {
		this.iapProduct = product;
	}	

	public string ProductId {
		get {
			return iapProduct.definition.storeSpecificId;
		}
	}

	public string Price {
		get {
			// Drops zero cents, e.g. "$4.00" becomes "$4" and "4,00 €" becomes "4 €".
			return iapProduct.metadata.localizedPriceString.Replace(",00", string.Empty).Replace(".00", string.Empty);
		}
	}

	public string CurrencyCode {
		get {
			return iapProduct.metadata.isoCurrencyCode;
		}
	}

	public string PriceText {
		get {
			return Price;
		}
	}

	public Product RealProduct {
		get {
			return iapProduct;
		}
	}

}
