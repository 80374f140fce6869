// Stand-in for the Prime31 plugins the scripts use (namespace Prime31): the JSON helpers
// (toJson() on lists and dictionaries, Utils.logObject) and the Google Play In-App Billing plugin
// for Android (GoogleIAB, answered through the events of GoogleIABManager). There is no store
// here: billing is supported, the store knows the products a test lists in Products, and a
// purchase is answered unpaid (purchaseFailedEvent, user cancelled) unless a test sets
// NextPurchasePaid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Prime31
{
	/// <summary>
	/// Prime31's JSON extensions: the object as JSON text.
	/// </summary>
	public static class JsonExtensions
	{
		public static string toJson(this IList _Object)
		{
			return MiniJSON.Serialize(_Object);
		}

		public static string toJson(this IDictionary _Object)
		{
			return MiniJSON.Serialize(_Object);
		}
	}

	public static class Utils
	{
		/// <summary>
		/// Logs an object: dictionaries and lists as JSON, anything else as its text.
		/// </summary>
		public static void logObject(object _Object)
		{
			if (_Object is IDictionary || _Object is IList)
				Debug.Log(MiniJSON.Serialize(_Object));
			else
				Debug.Log(_Object == null ? "null" : _Object.ToString());
		}
	}

	/// <summary>
	/// A product of the store (queryInventory).
	/// </summary>
	public class GoogleSkuInfo
	{
		public string title = string.Empty;
		public string price = string.Empty;
		public string type = "inapp";
		public string description = string.Empty;
		public string productId = string.Empty;
		public string priceCurrencyCode = "USD";
		public long priceAmountMicros;

		public GoogleSkuInfo()
		{
		}

		public GoogleSkuInfo(string _ProductID, string _Title, double _PriceUsd)
		{
			productId = _ProductID;
			title = _Title;
			priceAmountMicros = (long)Math.Round(_PriceUsd * 1000000.0);
			price = "$" + _PriceUsd.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
		}

		public override string ToString()
		{
			return string.Format("<GoogleSkuInfo> {0}: {1}, {2}", productId, title, price);
		}
	}

	/// <summary>
	/// A purchase the store made (purchaseSucceededEvent, queryInventory).
	/// </summary>
	public class GooglePurchase
	{
		public enum GooglePurchaseState { Purchased, Canceled, Refunded }

		public string packageName = string.Empty;
		public string orderId = string.Empty;
		public string productId = string.Empty;
		public string developerPayload = string.Empty;
		public string type = "inapp";
		public long purchaseTime;
		public GooglePurchaseState purchaseState;
		public string purchaseToken = string.Empty;
		public string signature = string.Empty;
		public string originalJson = string.Empty;

		public override string ToString()
		{
			return string.Format("<GooglePurchase> {0}: order {1}, {2}", productId, orderId, purchaseState);
		}
	}

	/// <summary>
	/// What the billing service answers, as events (the plugin raises them from the Java side).
	/// </summary>
	public static class GoogleIABManager
	{
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<string> purchaseCompleteAwaitingVerificationEvent;
		public static event Action<GooglePurchase> purchaseSucceededEvent;
		public static event Action<string, int> purchaseFailedEvent;
		public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		internal static void RaiseBillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
		internal static void RaiseBillingNotSupported(string _Error) { if (billingNotSupportedEvent != null) billingNotSupportedEvent(_Error); }
		internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> _Purchases, List<GoogleSkuInfo> _Skus) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(_Purchases, _Skus); }
		internal static void RaiseQueryInventoryFailed(string _Error) { if (queryInventoryFailedEvent != null) queryInventoryFailedEvent(_Error); }
		internal static void RaisePurchaseSucceeded(GooglePurchase _Purchase) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(_Purchase); }
		internal static void RaisePurchaseFailed(string _Error, int _Response) { if (purchaseFailedEvent != null) purchaseFailedEvent(_Error, _Response); }
		internal static void RaiseConsumeSucceeded(GooglePurchase _Purchase) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(_Purchase); }
		internal static void RaiseConsumeFailed(string _Error) { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(_Error); }
	}

	/// <summary>
	/// The billing calls. Each answers at once through GoogleIABManager.
	/// </summary>
	public static class GoogleIAB
	{
		/// <summary>
		/// Billing response code of a purchase the user cancelled.
		/// </summary>
		public const int BILLING_RESPONSE_RESULT_USER_CANCELED = 1;

		/// <summary>
		/// The products the store knows, by ID (a test lists them; none by default).
		/// </summary>
		public static readonly Dictionary<string, GoogleSkuInfo> Products = new Dictionary<string, GoogleSkuInfo>();

		/// <summary>
		/// Set by a test: the next purchase is paid. Cleared by that purchase.
		/// </summary>
		public static bool NextPurchasePaid;

		private static readonly List<GooglePurchase> m_Owned = new List<GooglePurchase>();
		private static bool m_Bound;
		private static int m_NextOrder = 1;

		public static void enableLogging(bool _Enable)
		{
		}

		public static void init(string _PublicKey)
		{
			m_Bound = true;
			GoogleIABManager.RaiseBillingSupported();
		}

		public static void unbindService()
		{
			m_Bound = false;
		}

		public static bool areSubscriptionsSupported()
		{
			return false;
		}

		/// <summary>
		/// The store's products among _Skus, and the purchases owned and not consumed.
		/// </summary>
		public static void queryInventory(string[] _Skus)
		{
			if (!m_Bound)
			{
				GoogleIABManager.RaiseQueryInventoryFailed("Billing service is not bound");
				return;
			}
			List<GoogleSkuInfo> skus = new List<GoogleSkuInfo>();
			foreach (string sku in _Skus ?? new string[0])
			{
				GoogleSkuInfo info;
				if (sku != null && Products.TryGetValue(sku, out info))
					skus.Add(info);
			}
			GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(m_Owned), skus);
		}

		public static void purchaseProduct(string _Sku)
		{
			purchaseProduct(_Sku, string.Empty);
		}

		/// <summary>
		/// Unpaid (the user cancelled) unless NextPurchasePaid is set and the store knows the product.
		/// </summary>
		public static void purchaseProduct(string _Sku, string _DeveloperPayload)
		{
			bool paid = NextPurchasePaid;
			NextPurchasePaid = false;
			if (!m_Bound || !paid || _Sku == null || !Products.ContainsKey(_Sku))
			{
				GoogleIABManager.RaisePurchaseFailed("User canceled", BILLING_RESPONSE_RESULT_USER_CANCELED);
				return;
			}
			GooglePurchase purchase = new GooglePurchase
			{
				productId = _Sku,
				orderId = "GPA.STANDIN-" + (m_NextOrder++),
				developerPayload = _DeveloperPayload ?? string.Empty,
				purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
				purchaseState = GooglePurchase.GooglePurchaseState.Purchased,
				purchaseToken = Guid.NewGuid().ToString("N"),
			};
			purchase.originalJson = MiniJSON.Serialize(new Dictionary<string, object>
			{
				{ "orderId", purchase.orderId }, { "productId", purchase.productId },
				{ "purchaseTime", purchase.purchaseTime }, { "purchaseState", 0 },
				{ "developerPayload", purchase.developerPayload }, { "purchaseToken", purchase.purchaseToken },
			});
			m_Owned.Add(purchase);
			GoogleIABManager.RaisePurchaseSucceeded(purchase);
		}

		public static void consumeProduct(string _Sku)
		{
			GooglePurchase purchase = m_Owned.Find(_Owned => _Owned.productId == _Sku);
			if (purchase == null)
			{
				GoogleIABManager.RaiseConsumeFailed("Item not owned: " + _Sku);
				return;
			}
			m_Owned.Remove(purchase);
			GoogleIABManager.RaiseConsumeSucceeded(purchase);
		}

		public static void consumeProducts(string[] _Skus)
		{
			foreach (string sku in _Skus ?? new string[0])
				consumeProduct(sku);
		}
	}
}
