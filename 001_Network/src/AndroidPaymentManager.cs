using System;
using System.Collections.Generic;
using UnityEngine;

#if UNITY_ANDROID
using Prime31;

/// <summary>
/// The Android store: Google Play In-App Billing through Prime31's GoogleIAB. It binds the billing
/// service at login (Initialize) and learns from it whether billing works (IsSupported); the store
/// tiers are priced by the store (MobilePaymentManager.ValidateStoreTiers over Payment); a
/// purchase goes to the billing service with a developer payload naming the player, the giftee
/// and the tier, by which the game server credits it; the client then consumes the purchase so it
/// can be bought again. Purchases paid but not consumed (the app stopped in between) are consumed
/// when billing comes up again (CompletePreviousTransactions).
/// This is the platform class PaymentManager.instance refers to: it sets the instance when it is
/// created (Create, called by the start class).
/// </summary>
public class AndroidPaymentManager : MobilePaymentManager
{
	#region Constants

	/// <summary>The app's licence key of Google Play, which checks the purchase signatures.</summary>
	private const string PUBLIC_KEY = "GOOGLE_PLAY_PUBLIC_KEY_PLACEHOLDER";

	private const string PLATFORM = "googleplay";

	#endregion

	#region Fields

	private bool m_Hooked;

	/// <summary>The purchase out at the billing service: its product, tier and giftee.</summary>
	private string m_PendingSku;
	private StoreTier m_PendingItem;
	private PlayerInfo m_PendingGiftee;

	#endregion

	#region Creation

	/// <summary>
	/// Creates the Android payment manager (once; it lives across scenes) and makes it
	/// PaymentManager.instance. Returns the instance.
	/// </summary>
	public static PaymentManager Create()
	{
		if (instance != null)
		{
			return instance;
		}

		return PluginUtility.CreateSinglton<AndroidPaymentManager>();
	}

	private void Awake()
	{
		instance = this;
	}

	#endregion

	#region PaymentManager

	public override ItemRequestDesc LotteryItemsRequest { get { return ItemRequestDesc.TypeSpecificRequest("lottery", StoreItem.ItemType.Tickets); } }
	public override ItemRequestDesc CoinsItemsRequest { get { return ItemRequestDesc.UrlSpecificRequest(ItemRequestDesc.COINS_URL, StoreItem.ItemType.Coins); } }
	public override ItemRequestDesc ChipsItemsRequest { get { return ItemRequestDesc.UrlSpecificRequest(ItemRequestDesc.CHIPS_URL, StoreItem.ItemType.Chips); } }

	public override string PaymentPlatform { get { return PLATFORM; } }

	/// <summary>The payload carries the giftee, so tiers can be bought as gifts.</summary>
	public override bool GiftPurchaseAvaible { get { return true; } }

	/// <summary>
	/// Google Play's billing service is asked on every Android device; a device without it answers
	/// "not supported" (IsSupported false), and the store then falls back to the web store.
	/// </summary>
	public override bool IsStoreInstalled { get { return true; } }

	public override ErrorHandler StoreErrorHandler { get { return ErrorHandler.Browser; } }

	/// <summary>
	/// Binds the billing service (at login). Its answer sets IsSupported.
	/// </summary>
	public override void Initialize()
	{
		if (IsInitialized)
		{
			return;
		}

		Hook();
		IsInitialized = true;
		IsSupported = null;

		try
		{
			GoogleIAB.enableLogging(Print.Enabled);
			GoogleIAB.init(PUBLIC_KEY);
		}
		catch (Exception e)
		{
			Print.LogException(e);
			OnBillingNotSupported(e.Message);
		}
	}

	/// <summary>
	/// Unbinds the billing service (at logout): waiting queries fail, and a purchase still out is
	/// reported failed.
	/// </summary>
	public override void Uninitialize()
	{
		bool wasInitialized = IsInitialized;
		Unhook();
		IsInitialized = false;
		IsSupported = null;

		if (wasInitialized)
		{
			GoogleIAB.unbindService();
		}

		Payment.cancelAll("Billing service is not bound");

		if (m_PendingSku != null)
		{
			StoreTier item = m_PendingItem;
			ClearPending();
			ProductPurchaseFailed(item != null ? item.ItemID : null);
		}

		StopAllCoroutines();
	}

	/// <summary>
	/// Consumes the purchases that were paid but not consumed, e.g. when the app stopped between
	/// payment and consumption. The server has credited them by their payload.
	/// </summary>
	public override void CompletePreviousTransactions()
	{
		if (!IsInitialized || !(IsSupported.HasValue && IsSupported.Value))
		{
			return;
		}

		Payment.queryInventory(new string[0], (List<GooglePurchase> _Purchases, List<GoogleSkuInfo> _Skus) =>
		{
			foreach (GooglePurchase purchase in _Purchases)
			{
				// The purchase now out at the billing service is consumed by its own answer.
				if (purchase == null || purchase.productId == m_PendingSku)
				{
					continue;
				}

				if (purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
				{
					Print.Log("Completing previous purchase " + purchase);
					GoogleIAB.consumeProduct(purchase.productId);
				}
			}
		},
		(string _Error) =>
		{
			Print.LogError("Can't read previous purchases: " + _Error);
		});
	}

	/// <summary>
	/// Sends the purchase of m_Item (for m_Giftee, when set) to the billing service.
	/// </summary>
	protected override void DoPurchase()
	{
		if (m_Item == null)
		{
			UIProcessing.DestroyInstance();
			return;
		}

		if (m_PendingSku != null)
		{
			Print.LogError("A purchase is already in progress: " + m_PendingSku);
			ProductPurchaseFailed(m_Item.ItemID);
			return;
		}

		// A tier priced by the store carries the store's own product; otherwise the tier id goes
		// through the configured replacements, as in ValidateStoreTiers.
		string sku = m_Item.Product != null ? m_Item.Product.ID : ReplaceProductID(m_Item.ItemID);

		m_PendingSku = sku;
		m_PendingItem = m_Item;
		m_PendingGiftee = m_Giftee;

		Print.Log("Purchase " + sku);
		GoogleIAB.purchaseProduct(sku, DeveloperPayload(m_PendingItem, m_PendingGiftee));
	}

	#endregion

	#region Billing events

	private void Hook()
	{
		if (m_Hooked)
		{
			return;
		}

		m_Hooked = true;
		GoogleIABManager.billingSupportedEvent += OnBillingSupported;
		GoogleIABManager.billingNotSupportedEvent += OnBillingNotSupported;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += OnPurchaseAwaitingVerification;
		GoogleIABManager.purchaseSucceededEvent += OnPurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent += OnPurchaseFailed;
		GoogleIABManager.consumePurchaseSucceededEvent += OnConsumeSucceeded;
		GoogleIABManager.consumePurchaseFailedEvent += OnConsumeFailed;
	}

	private void Unhook()
	{
		if (!m_Hooked)
		{
			return;
		}

		m_Hooked = false;
		GoogleIABManager.billingSupportedEvent -= OnBillingSupported;
		GoogleIABManager.billingNotSupportedEvent -= OnBillingNotSupported;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= OnPurchaseAwaitingVerification;
		GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailed;
		GoogleIABManager.consumePurchaseSucceededEvent -= OnConsumeSucceeded;
		GoogleIABManager.consumePurchaseFailedEvent -= OnConsumeFailed;
	}

	private void OnBillingSupported()
	{
		Print.Log("Google billing supported");
		IsSupported = true;
		MetricsManager.instance.Send(MetricsEventType.STORE_SUPPORTED, new Dictionary<string, string> { { "platform", PLATFORM } });
		CompletePreviousTransactions();
	}

	private void OnBillingNotSupported(string _Error)
	{
		Print.LogError("Google billing not supported: " + _Error);
		IsSupported = false;
		MetricsManager.instance.Send(MetricsEventType.STORE_NOT_SUPPORTED, new Dictionary<string, string> { { "platform", PLATFORM }, { "text", _Error ?? string.Empty } });
	}

	private void OnPurchaseAwaitingVerification(string _PurchaseData)
	{
		Print.Log("Purchase awaiting verification: " + _PurchaseData);
	}

	/// <summary>
	/// The store took the payment: the purchase is reported (the server credits it by its payload
	/// and says so with a Bought* event), measured, and consumed.
	/// </summary>
	private void OnPurchaseSucceeded(GooglePurchase _Purchase)
	{
		if (_Purchase == null)
		{
			return;
		}

		if (m_PendingSku == null || _Purchase.productId != m_PendingSku)
		{
			// Paid outside the purchase asked here (e.g. a pending payment that completed later):
			// only consumed.
			Print.LogWarning("Purchase of a product not asked for: " + _Purchase);
			GoogleIAB.consumeProduct(_Purchase.productId);
			return;
		}

		StoreTier item = m_PendingItem;
		ClearPending();

		MetricsManager.instance.Send(MetricsEventType.BUY_SUCCESS, new Dictionary<string, string>
		{
			{ "tier_id", item.ItemID ?? string.Empty },
			{ "order_id", _Purchase.orderId ?? string.Empty }
		});

		ProductPurchaseSuccess(item.ItemID);
		Measure(item, _Purchase);

		GoogleIAB.consumeProduct(_Purchase.productId);
	}

	/// <summary>
	/// The purchase did not happen: cancelled by the player, or refused by the store.
	/// </summary>
	private void OnPurchaseFailed(string _Error, int _Response)
	{
		if (m_PendingSku == null)
		{
			return;
		}

		StoreTier item = m_PendingItem;
		ClearPending();

		bool cancelled = _Response == GoogleIAB.BILLING_RESPONSE_RESULT_USER_CANCELED;
		Print.Log(string.Format("Purchase of {0} {1}: {2}", item.ItemID, cancelled ? "cancelled" : "failed", _Error));
		MetricsManager.instance.Send(cancelled ? MetricsEventType.BUY_CANCEL : MetricsEventType.BUY_ERROR, new Dictionary<string, string>
		{
			{ "tier_id", item.ItemID ?? string.Empty },
			{ "text", _Error ?? string.Empty },
			{ "response", _Response.ToString() }
		});

		ProductPurchaseFailed(item.ItemID);
	}

	private void OnConsumeSucceeded(GooglePurchase _Purchase)
	{
		Print.Log("Purchase consumed: " + _Purchase);
	}

	private void OnConsumeFailed(string _Error)
	{
		// The purchase stays owned and is consumed at the next CompletePreviousTransactions.
		Print.LogError("Consume failed: " + _Error);
	}

	#endregion

	#region Private methods

	private void ClearPending()
	{
		m_PendingSku = null;
		m_PendingItem = null;
		m_PendingGiftee = null;
	}

	/// <summary>
	/// The payload the store keeps with the purchase and hands to the game server: who bought,
	/// for whom, and which tier, e.g. {"user_id":"12","giftee_id":"0","tier_id":"chips_1"}.
	/// </summary>
	private static string DeveloperPayload(StoreTier _Item, PlayerInfo _Giftee)
	{
		ulong userID = Account.instance != null ? Account.instance.ID : 0UL;
		return MiniJSON.Serialize(new Dictionary<string, object>
		{
			{ "user_id", userID.ToString() },
			{ "giftee_id", _Giftee != null ? _Giftee.ID.ToString() : "0" },
			{ "tier_id", _Item.ItemID ?? string.Empty },
			{ "platform", PLATFORM }
		});
	}

	/// <summary>
	/// Reports the purchase to the install trackers with its price in the buyer's currency.
	/// </summary>
	private static void Measure(StoreTier _Item, GooglePurchase _Purchase)
	{
		try
		{
			double price = _Item.Product != null ? _Item.Product.Price : _Item.Cost;
			string currency = _Item.Product != null ? _Item.Product.CurrencyCode : "USD";
			ulong userID = Account.instance != null ? Account.instance.ID : 0UL;
			AppMeasuring.Purchase(userID, new Purchase(_Purchase), price, currency);
		}
		catch (Exception e)
		{
			Print.LogException(e);
		}
	}

	#endregion
}
#endif
