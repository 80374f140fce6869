using System;

/// <summary>
/// A purchase the platform store completed, as the measuring services take it
/// (AppMeasuring.Purchase): the product id, the store's order id and receipt. Field names follow
/// the stores' own receipts.
/// </summary>
public class Purchase
{
	#region Fields

	public string productId = string.Empty;
	public string orderId = string.Empty;
	public string purchaseToken = string.Empty;
	public string signature = string.Empty;
	public string originalJson = string.Empty;
	/// <summary>Unix time in milliseconds.</summary>
	public long purchaseTime;

	#endregion

	#region Constructors

	public Purchase()
	{
	}

	public Purchase(string _ProductID, string _OrderID)
	{
		productId = _ProductID ?? string.Empty;
		orderId = _OrderID ?? string.Empty;
		purchaseTime = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
	}

	/// <summary>A purchase from the Google billing plugin's receipt.</summary>
	public Purchase(Prime31.GooglePurchase _Purchase)
	{
		productId = _Purchase.productId;
		orderId = _Purchase.orderId;
		purchaseToken = _Purchase.purchaseToken;
		signature = _Purchase.signature;
		originalJson = _Purchase.originalJson;
		purchaseTime = _Purchase.purchaseTime;
	}

	#endregion

	public override string ToString()
	{
		return string.Format("{0} (order {1})", productId, orderId);
	}
}
