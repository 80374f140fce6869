using System;
using System.Collections.Generic;

/// <summary>
/// One entry of the store: a pack of chips, coins, VIP days or lottery tickets. The platform
/// tiers (PaymentManager.StoreTier) and the free offers (FreeItem) derive from it. Price is the
/// text shown on the buy button (the platform store may replace it with its localized price).
/// </summary>
public class StoreItem
{
	#region Nested types

	/// <summary>
	/// What an item sells. The value also picks the page of the store it belongs to.
	/// </summary>
	public enum ItemType
	{
		None = 0,
		Chips = 1,
		Coins = 2,
		VIP = 3,
		Tickets = 4,
	}

	/// <summary>
	/// The badge drawn over an item; the number is the store list's "badgeTypeId".
	/// </summary>
	public enum BadgeType
	{
		None = 0,
		MostPopular = 1,
		BestPrice = 2,
		Sale = 3,
	}

	/// <summary>
	/// Picks the item to preselect from a list sorted by ascending Amount; null selects nothing.
	/// </summary>
	public delegate StoreItem Select(List<StoreItem> _Items);

	#endregion

	#region Fields

	/// <summary>Default amount that SelectDefaultItem aims at when no other is given.</summary>
	public const long DEFAULT_SELECT_AMOUNT = 1000000L;

	#endregion

	#region Constructor

	public StoreItem(string _Icon, string _Title, string _Price, string _TierID, long _Amount, BadgeType _BadgeTypeID, ItemType _Type, double _SaleLeftTime)
	{
		Icon = _Icon;
		Title = _Title;
		Price = _Price;
		TierID = _TierID;
		Amount = _Amount;
		BadgeTypeID = _BadgeTypeID;
		Type = _Type;
		SaleLeftTime = _SaleLeftTime;
		SaleEndTime = _SaleLeftTime > 0 ? DateTime.UtcNow.AddSeconds(_SaleLeftTime) : DateTime.MinValue;
	}

	#endregion

	#region Properties

	/// <summary>Icon name of the item (an atlas or web image).</summary>
	public string Icon { get; protected set; }

	/// <summary>Title shown on the item.</summary>
	public string Title { get; protected set; }

	/// <summary>Price text shown on the buy button.</summary>
	public string Price { get; set; }

	/// <summary>The store's own id of the tier (for free offers "FREE_ITEM_CHIPS" ...).</summary>
	public string TierID { get; protected set; }

	/// <summary>How many chips, coins, VIP days or tickets the item gives.</summary>
	public long Amount { get; protected set; }

	public BadgeType BadgeTypeID { get; set; }

	public ItemType Type { get; protected set; }

	/// <summary>Seconds the sale still lasts when the list was loaded (0: no sale).</summary>
	public double SaleLeftTime { get; protected set; }

	/// <summary>When the sale ends (DateTime.MinValue: no sale).</summary>
	public DateTime SaleEndTime { get; protected set; }

	/// <summary>True for items that SelectDefaultItem must not choose (free offers).</summary>
	public bool NotDefault { get; protected set; }

	/// <summary>True while the sale of the item lasts.</summary>
	public bool IsOnSale
	{
		get { return BadgeTypeID == BadgeType.Sale && (SaleEndTime == DateTime.MinValue || SaleEndTime > DateTime.UtcNow); }
	}

	#endregion

	#region Methods

	/// <summary>
	/// The format of an amount of this item, with {0} for the amount: "{0}" chips or coins as the
	/// language sheet says, e.g. "{0} coins".
	/// </summary>
	public string GetStorePriceFormat()
	{
		switch (Type)
		{
			case ItemType.Coins:
				return Language.Get("STORE_COINS_AMOUNT_FORMAT", false, "{0}");
			case ItemType.VIP:
				return Language.Get("STORE_VIP_AMOUNT_FORMAT", false, "{0}");
			case ItemType.Tickets:
				return Language.Get("STORE_TICKETS_AMOUNT_FORMAT", false, "{0}");
			default:
				return Language.Get("STORE_CHIPS_AMOUNT_FORMAT", false, "{0}");
		}
	}

	public override string ToString()
	{
		return string.Format("{0} [{1} {2} x{3} {4}]", TierID, Type, Title, Amount, Price);
	}

	#endregion

	#region Selectors

	/// <summary>Selects the default item aiming at DEFAULT_SELECT_AMOUNT.</summary>
	public static Select SelectDefaultItem()
	{
		return SelectDefaultItem(DEFAULT_SELECT_AMOUNT);
	}

	/// <summary>
	/// Selects the smallest item that gives at least _Amount, else the biggest one; free offers
	/// (NotDefault) are skipped unless nothing else is there.
	/// </summary>
	public static Select SelectDefaultItem(long _Amount)
	{
		return (List<StoreItem> _Items) =>
		{
			if (_Items == null || _Items.Count == 0)
				return null;

			StoreItem best = null;
			StoreItem biggest = null;
			foreach (StoreItem item in _Items)
			{
				if (item == null || item.NotDefault)
					continue;
				if (biggest == null || item.Amount > biggest.Amount)
					biggest = item;
				if (item.Amount >= _Amount && (best == null || item.Amount < best.Amount))
					best = item;
			}

			if (best != null)
				return best;
			if (biggest != null)
				return biggest;
			return _Items[0];
		};
	}

	/// <summary>Selects the item whose TierID is _ID (case does not matter); null if none.</summary>
	public static Select SelectItemByID(string _ID)
	{
		return (List<StoreItem> _Items) =>
		{
			if (_Items == null || string.IsNullOrEmpty(_ID))
				return null;
			return _Items.Find(_Item => _Item != null && string.Equals(_Item.TierID, _ID, StringComparison.OrdinalIgnoreCase));
		};
	}

	#endregion
}
