using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

/// <summary>
/// A property item (a shop item with IsProperty) a player owns, as GETGIFTS lists it:
/// <code>&lt;GIFT TYPEID="villa" COUNT="3" BOUGHT="1" GIVEN="2"/&gt;</code>
/// COUNT is how many the player holds, BOUGHT how many of them he bought himself and GIVEN how
/// many other players gave him. TypeID is ShopItem.TypeID.
/// </summary>
public class Property
{
	#region Properties

	public string TypeID { get; private set; }

	public int Count { get; private set; }

	public int BoughtCount { get; private set; }

	public int GivenCount { get; private set; }

	#endregion

	#region Constructors

	/// <summary>A property the player does not own (all counts 0).</summary>
	public Property(string _TypeID)
	{
		TypeID = _TypeID ?? string.Empty;
	}

	public Property(string _TypeID, int _Count, int _BoughtCount, int _GivenCount)
	{
		TypeID = _TypeID ?? string.Empty;
		Count = _Count;
		BoughtCount = _BoughtCount;
		GivenCount = _GivenCount;
	}

	/// <summary>Reads one GIFT node; a COUNT missing is BOUGHT + GIVEN.</summary>
	public Property(XElement _Node)
	{
		TypeID = _Node.GetStrAttr("TYPEID", string.Empty);
		BoughtCount = _Node.GetIntAttr("BOUGHT", 0);
		GivenCount = _Node.GetIntAttr("GIVEN", 0);
		Count = _Node.GetIntAttr("COUNT", BoughtCount + GivenCount);
	}

	#endregion

	#region Static helpers

	/// <summary>Reads every GIFT node; null gives an empty array.</summary>
	public static Property[] ParseAll(IEnumerable<XElement> _Nodes)
	{
		if (_Nodes == null)
			return new Property[0];
		return _Nodes.Where(_Node => _Node != null).Select(_Node => new Property(_Node)).ToArray();
	}

	/// <summary>
	/// The owned entry of that type; when the player does not own it, an entry with zero counts
	/// (never null).
	/// </summary>
	public static Property GetPropertyByTypeID(Property[] _Properties, string _TypeID)
	{
		if (_Properties != null)
		{
			foreach (Property property in _Properties)
			{
				if (property != null && property.TypeID == _TypeID)
					return property;
			}
		}
		return new Property(_TypeID);
	}

	/// <summary>
	/// The owned entries (Count above 0) whose type is one of the group's items; the platinum item
	/// of the group is not counted.
	/// </summary>
	public static Property[] GetPropertyByGroup(Property[] _Properties, ShopClass _Group)
	{
		if (_Properties == null || _Group == null || _Group.Items == null)
			return new Property[0];

		HashSet<string> types = new HashSet<string>();
		foreach (ShopItem item in _Group.Items)
		{
			if (item == null)
				continue;
			if (_Group.PlatinumItem != null && item.TypeID == _Group.PlatinumItem.TypeID)
				continue;
			types.Add(item.TypeID);
		}

		return _Properties.Where(_Property => _Property != null && _Property.Count > 0 && types.Contains(_Property.TypeID)).ToArray();
	}

	#endregion

	public override string ToString()
	{
		return string.Format("{0} x{1} (bought {2}, given {3})", TypeID, Count, BoughtCount, GivenCount);
	}
}
