// Stand-in for the Prime31 plugins the scripts use (namespace Prime31): the JSON helpers
// (toJson() on lists and dictionaries, Utils.logObject) and the Google Play In-App Billing plugin
// for Android (GoogleIAB, answered through the events of GoogleIABManager). There is no store
// here: billing is supported, the store knows the app's products (Products: the IDs and prices
// that the server stand-in's store lists name), and a purchase is answered unpaid
// (purchaseFailedEvent, user cancelled) unless a test sets NextPurchasePaid.
//
// It also stands in for Prime31's Facebook plugin for Android (Facebook, FacebookAndroid,
// FacebookManager, FacebookGameRequestContent, HTTPVerb). There is no Facebook here: the session is
// not valid and there is no access token, a login answers through FacebookManager.loginFailedEvent,
// the share and game request dialogs through their failed events, a server check of the session
// answers false, and graph requests and posts call their completion handler with an error and no
// result. A test may open a session with FacebookManager.instance.sessionOpened(token); requests
// still fail then, since nothing answers them.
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
		/// The products the store knows, by ID: the app's money-priced store items.
		/// </summary>
		public static readonly Dictionary<string, GoogleSkuInfo> Products = new Dictionary<string, GoogleSkuInfo>
		{
			{ "chips_100000", new GoogleSkuInfo("chips_100000", "100 000 chips", 4.99) },
			{ "chips_500000", new GoogleSkuInfo("chips_500000", "500 000 chips", 19.99) },
			{ "gold_50", new GoogleSkuInfo("gold_50", "50 coins", 4.99) },
			{ "gold_300", new GoogleSkuInfo("gold_300", "300 coins", 19.99) },
			{ "vip_30", new GoogleSkuInfo("vip_30", "VIP for 30 days", 9.99) },
			{ "tickets_20", new GoogleSkuInfo("tickets_20", "20 lottery tickets", 2.99) },
		};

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

	#region Facebook

	/// <summary>
	/// The HTTP method of a graph request.
	/// </summary>
	public enum HTTPVerb
	{
		GET,
		POST,
		PUT,
		DELETE
	}

	/// <summary>
	/// An error the plugin reports (login, dialogs).
	/// </summary>
	public class P31Error
	{
		public string message = string.Empty;
		public string domain = string.Empty;
		public int code;
		public Dictionary<string, object> userInfo = new Dictionary<string, object>();

		public P31Error(string _Message)
		{
			message = _Message ?? string.Empty;
		}

		public override string ToString()
		{
			return string.Format("<P31Error> {0}", message);
		}
	}

	/// <summary>
	/// The contents of a game request dialog.
	/// </summary>
	public class FacebookGameRequestContent
	{
		public string message;
		public string title;
		public string data;
		public List<string> recipients;
	}

	/// <summary>
	/// The Graph API client. Nothing answers it here: every request fails.
	/// </summary>
	public class Facebook
	{
		private const string NO_CONNECTION = "Facebook is not available";
		private const string NO_SESSION = "No valid Facebook session";

		private static Facebook m_Instance;

		public static Facebook instance
		{
			get
			{
				if (m_Instance == null)
					m_Instance = new Facebook();
				return m_Instance;
			}
		}

		/// <summary>
		/// Logs each request when set.
		/// </summary>
		public bool debugRequests;

		/// <summary>
		/// The session's access token; empty while not signed in.
		/// </summary>
		public string accessToken = string.Empty;

		/// <summary>
		/// Calls _CompletionHandler(error, null): there is no Graph API to answer.
		/// </summary>
		public void graphRequest(string _Path, HTTPVerb _Verb, Dictionary<string, object> _Parameters, Action<string, object> _CompletionHandler)
		{
			if (debugRequests)
				Debug.Log(string.Format("Facebook graph request: {0} {1}", _Verb, _Path));
			Fail(_CompletionHandler);
		}

		/// <summary>
		/// Calls _CompletionHandler(error, null), as graphRequest.
		/// </summary>
		public void post(string _Path, Dictionary<string, object> _Parameters, Action<string, object> _CompletionHandler)
		{
			graphRequest(_Path, HTTPVerb.POST, _Parameters, _CompletionHandler);
		}

		/// <summary>
		/// The server cannot be asked, so the session is not valid there.
		/// </summary>
		public void checkSessionValidityOnServer(Action<bool> _CompletionHandler)
		{
			if (_CompletionHandler != null)
				_CompletionHandler(false);
		}

		private void Fail(Action<string, object> _CompletionHandler)
		{
			if (_CompletionHandler != null)
				_CompletionHandler(string.IsNullOrEmpty(accessToken) ? NO_SESSION : NO_CONNECTION, null);
		}
	}

	/// <summary>
	/// What the Facebook plugin answers, as events (the plugin raises them from the Java side).
	/// </summary>
	public class FacebookManager
	{
		private static FacebookManager m_Instance;

		public static FacebookManager instance
		{
			get
			{
				if (m_Instance == null)
					m_Instance = new FacebookManager();
				return m_Instance;
			}
		}

		public static event Action sessionOpenedEvent;
		public static event Action<P31Error> loginFailedEvent;
		public static event Action<P31Error> shareDialogFailedEvent;
		public static event Action<P31Error> gameDialogFailedEvent;

		/// <summary>
		/// A session opened with this access token: Facebook.instance keeps it and
		/// sessionOpenedEvent is raised.
		/// </summary>
		public void sessionOpened(string _AccessToken)
		{
			Facebook.instance.accessToken = _AccessToken ?? string.Empty;
			if (sessionOpenedEvent != null)
				sessionOpenedEvent();
		}

		internal void loginFailed(P31Error _Error)
		{
			if (loginFailedEvent != null)
				loginFailedEvent(_Error);
		}

		internal void shareDialogFailed(P31Error _Error)
		{
			if (shareDialogFailedEvent != null)
				shareDialogFailedEvent(_Error);
		}

		internal void gameDialogFailed(P31Error _Error)
		{
			if (gameDialogFailedEvent != null)
				gameDialogFailedEvent(_Error);
		}
	}

	/// <summary>
	/// The Android side of the Facebook plugin. Not signed in: logins and dialogs fail.
	/// </summary>
	public static class FacebookAndroid
	{
		public static void init(bool _PrintKeyHash = true)
		{
		}

		public static bool isSessionValid()
		{
			return !string.IsNullOrEmpty(Facebook.instance.accessToken);
		}

		public static string getAccessToken()
		{
			return Facebook.instance.accessToken;
		}

		/// <summary>
		/// The granted permissions: none while not signed in.
		/// </summary>
		public static List<object> getSessionPermissions()
		{
			return new List<object>();
		}

		/// <summary>
		/// There is no Facebook to sign in to: FacebookManager.loginFailedEvent is raised.
		/// </summary>
		public static void loginWithReadPermissions(string[] _Permissions)
		{
			FacebookManager.instance.loginFailed(new P31Error("Facebook login is not available"));
		}

		public static void logout()
		{
			Facebook.instance.accessToken = string.Empty;
		}

		/// <summary>
		/// Raises FacebookManager.shareDialogFailedEvent.
		/// </summary>
		public static void showFacebookShareDialog(Dictionary<string, object> _Parameters)
		{
			FacebookManager.instance.shareDialogFailed(new P31Error("Facebook share dialog is not available"));
		}

		/// <summary>
		/// Raises FacebookManager.gameDialogFailedEvent.
		/// </summary>
		public static void showGameRequestDialog(FacebookGameRequestContent _Content)
		{
			FacebookManager.instance.gameDialogFailed(new P31Error("Facebook game request dialog is not available"));
		}
	}

	#endregion
}
