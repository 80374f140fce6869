using System;
using System.Collections.Generic;

#if UNITY_ANDROID || UNITY_EDITOR
using Prime31;

/// <summary>
/// The platform store's product catalogue, as the payment managers ask it (MobilePaymentManager:
/// prices of the store tiers). On Android it is Google Play In-App Billing (Prime31's GoogleIAB),
/// whose answers come as GoogleIABManager events: the queries go out one at a time, and each
/// answer goes to the query that asked. The billing service must be bound first
/// (GoogleIAB.init, done by AndroidPaymentManager.Initialize); until then a query fails.
/// </summary>
public static class Payment
{
	#region Nested types

	/// <summary>One inventory query waiting for, or getting, the store's answer.</summary>
	private class Query
	{
		public string[] ProductIDs;
		public Action<List<GooglePurchase>, List<GoogleSkuInfo>> Success;
		public Action<string> Failed;
	}

	#endregion

	#region Fields

	private static readonly Queue<Query> m_Waiting = new Queue<Query>();
	private static Query m_Current;
	private static bool m_Hooked;

	#endregion

	#region Public methods

	/// <summary>
	/// The store's products among _ProductIDs, with their prices in the buyer's currency. IDs the
	/// store does not know are left out. _Failed gets the store's reason when it cannot answer.
	/// </summary>
	public static void requestProducts(string[] _ProductIDs, Action<Product[]> _Success, Action<string> _Failed)
	{
		queryInventory(_ProductIDs, (List<GooglePurchase> _Purchases, List<GoogleSkuInfo> _Skus) =>
		{
			List<Product> products = new List<Product>();
			foreach (GoogleSkuInfo sku in _Skus)
			{
				if (sku != null)
				{
					products.Add(new Product(sku));
				}
			}

			if (_Success != null)
			{
				_Success(products.ToArray());
			}
		}, _Failed);
	}

	/// <summary>
	/// Asks the store for the products among _ProductIDs and for the purchases the player owns and
	/// has not consumed yet (paid, not yet delivered).
	/// </summary>
	public static void queryInventory(string[] _ProductIDs, Action<List<GooglePurchase>, List<GoogleSkuInfo>> _Success, Action<string> _Failed)
	{
		Hook();
		m_Waiting.Enqueue(new Query { ProductIDs = _ProductIDs ?? new string[0], Success = _Success, Failed = _Failed });
		SendNext();
	}

	/// <summary>
	/// Drops the queries still waiting (the billing service was unbound); their fail callbacks get
	/// _Reason.
	/// </summary>
	public static void cancelAll(string _Reason)
	{
		List<Query> dropped = new List<Query>();
		if (m_Current != null)
		{
			dropped.Add(m_Current);
			m_Current = null;
		}
		dropped.AddRange(m_Waiting);
		m_Waiting.Clear();

		foreach (Query query in dropped)
		{
			if (query.Failed != null)
			{
				query.Failed(_Reason);
			}
		}
	}

	#endregion

	#region Private methods

	private static void Hook()
	{
		if (m_Hooked)
		{
			return;
		}

		m_Hooked = true;
		GoogleIABManager.queryInventorySucceededEvent += OnQueryInventorySucceeded;
		GoogleIABManager.queryInventoryFailedEvent += OnQueryInventoryFailed;
	}

	/// <summary>Sends the next waiting query when none is out.</summary>
	private static void SendNext()
	{
		if (m_Current != null || m_Waiting.Count == 0)
		{
			return;
		}

		m_Current = m_Waiting.Dequeue();
		Print.Log("Payment: query inventory " + string.Join(",", m_Current.ProductIDs));
		GoogleIAB.queryInventory(m_Current.ProductIDs);
	}

	private static void OnQueryInventorySucceeded(List<GooglePurchase> _Purchases, List<GoogleSkuInfo> _Skus)
	{
		Query query = m_Current;
		m_Current = null;
		if (query != null)
		{
			try
			{
				if (query.Success != null)
				{
					query.Success(_Purchases ?? new List<GooglePurchase>(), _Skus ?? new List<GoogleSkuInfo>());
				}
			}
			catch (Exception e)
			{
				Print.LogException(e);
			}
		}
		SendNext();
	}

	private static void OnQueryInventoryFailed(string _Error)
	{
		Query query = m_Current;
		m_Current = null;
		Print.LogError("Payment: query inventory failed: " + _Error);
		if (query != null)
		{
			try
			{
				if (query.Failed != null)
				{
					query.Failed(_Error);
				}
			}
			catch (Exception e)
			{
				Print.LogException(e);
			}
		}
		SendNext();
	}

	#endregion
}
#endif
