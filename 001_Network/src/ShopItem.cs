/*
 * Describes one purchasable gift parsed from an XML GIFT element, and works out its displayed
 * price and whether the player can afford it. Items that are neither VIP nor property cost nothing
 * for a VIP account. VIP items are priced and checked in coins, and the rest in chips.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

public class ShopItem
{
	public string ClassID;
	public string TypeID;
	public string Name;
	public string Descr;
	public string Icon;
	public long Cost;
	public int Expiration;
	public bool IsVIP;
	public bool IsProperty;
	public bool Flippable;
	public bool IsPlatinum;

	/// <summary>
	/// Position in parse order across all shop classes, taken from the shared counter in ParseAll.
	/// </summary>
	public int Index;

	private bool IsFree
	{
		get
		{
			return (!IsVIP) && (!IsProperty) && Account.instance.Info.Vip;
		}
	}

	private static ShopItem Parse(string _classID, ref int _index, XElement _gift)
	{
		try
		{
			if (_gift != null)
			{
			    // The counter moves only for non-null elements, and platinum items take an index
			    // as well.
			    return new ShopItem
				{
			        ClassID = _classID,
			        Index = _index++,
			        TypeID = _gift.GetStrAttr("TYPEID"),
			        Name = _gift.GetStrAttr("NAME", string.Empty),
			        Icon = _gift.GetStrAttr("PIC_ID", string.Empty),
			        Cost = _gift.GetLongAttr("VALUE"),
			        Expiration = _gift.GetIntAttr("EXPIRATION"),
			        IsVIP = _gift.GetBoolAttr("VIP"),
			        Descr = _gift.GetStrAttr("DESCRIPTION", string.Empty),
			        IsProperty = _gift.GetBoolAttr("PROPERTY"),
			        Flippable = _gift.GetBoolAttr("FLIPPABLE", true),
			        IsPlatinum = _gift.GetBoolAttr("PLATINUM"),
			    };
			}
		}
		catch(Exception e)
		{
			Print.LogError("Error parsing shop items " + e.Message);
		}

		return null;
	}

	public static void ParseAll(string _classID, ref int _index, IEnumerable<XElement> _gifts, out List<ShopItem> _items, out ShopItem _platinum)
	{
		_items = new List<ShopItem>();
		_platinum = null;
		if (_gifts != null)
		{
			foreach (XElement gift in _gifts)
			{
				var newItem = Parse(_classID, ref _index, gift);
			    if (newItem != null)
			    {
			        if (!newItem.IsPlatinum)
			        {
			            _items.Add(newItem);
			        }
			        else
			        {
			            // Platinum items are kept out of the list; if several appear, only the
			            // last one is kept.
			            _platinum = newItem;
			        }
			    }
			}
		}
    }

	public string GetCost(int _Count = 1)
	{
		if (IsFree)
		{
			return string.Empty;
		}
		else if (!IsVIP)
		{
			// Example: Cost 500 and _Count 3 give 1500, formatted compactly by Utility with a
			// dollar sign in front.
			return "$" + Utility.CashToCompactString(Cost * _Count);
		}
		return Utility.StringFormat(Language.Get("SHOP_COINS_PRICE"), new object[] { Utility.CashToCompactString(Cost * _Count) });
	}

	public string GetSellCost()
	{
		if (IsFree)
		{
			return string.Empty;
		}
		else if (!IsVIP)
		{
			// The resale price is Cost times the shop's sell coefficient, under the same free and
			// VIP rules as GetCost.
			return "$" + Utility.CashToCompactString(Cost * ShopManager.instance.SellCoeff);
		}
		return Utility.StringFormat(Language.Get("SHOP_COINS_PRICE"), new object[] { Utility.CashToCompactString(Cost * ShopManager.instance.SellCoeff) });
	}

	/// <summary>
	/// Free items pass without any check; otherwise _Fail is handed to the GameManager coin or chip
	/// check.
	/// </summary>
	public bool IsEnoughMoney(Action<bool> _Fail)
	{
		if (IsFree)
		{
			return true;
		}
		else if (IsVIP)
		{
			return GameManager.instance.IsEnoughCoins(Cost, _Fail, "NOT_ENOUGH_COINS_TITLE");
		}
		return GameManager.instance.IsEnoughChips(Cost, _Fail, "NOT_ENOUGH_CHIPS_TITLE");
	}
}
