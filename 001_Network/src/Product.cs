using System;

/// <summary>
/// A product as the platform store lists it (Payment.requestProducts): its id, which is the
/// store tier's ItemID, and the price text in the buyer's currency that replaces the tier's price.
/// </summary>
public class Product
{
	#region Properties

	public string ID { get; private set; }

	public string Title { get; private set; }

	public string Description { get; private set; }

	/// <summary>Price text in the buyer's currency, e.g. "$4.99".</summary>
	public string LocalizedPrice { get; private set; }

	/// <summary>Price in micro units of CurrencyCode.</summary>
	public long PriceMicros { get; private set; }

	public string CurrencyCode { get; private set; }

	/// <summary>Price as a number in CurrencyCode.</summary>
	public double Price { get { return PriceMicros / 1000000.0; } }

	#endregion

	#region Constructors

	public Product(string _ID, string _Title, string _Description, string _LocalizedPrice, long _PriceMicros, string _CurrencyCode)
	{
		ID = _ID ?? string.Empty;
		Title = _Title ?? string.Empty;
		Description = _Description ?? string.Empty;
		LocalizedPrice = _LocalizedPrice ?? string.Empty;
		PriceMicros = _PriceMicros;
		CurrencyCode = string.IsNullOrEmpty(_CurrencyCode) ? "USD" : _CurrencyCode;
	}

	/// <summary>A product from the Google billing plugin's sku description.</summary>
	public Product(Prime31.GoogleSkuInfo _Sku)
		: this(_Sku.productId, _Sku.title, _Sku.description, _Sku.price, _Sku.priceAmountMicros, _Sku.priceCurrencyCode)
	{
	}

	#endregion

	public override string ToString()
	{
		return string.Format("{0} ({1})", ID, LocalizedPrice);
	}
}
