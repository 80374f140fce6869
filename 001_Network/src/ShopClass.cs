/*
 * Holds one shop category parsed from XML, with its gifts split into regular items and an optional
 * platinum item. ParseAll walks the category elements and passes one running index by reference
 * through ShopItem.ParseAll, so item indexes keep counting across categories. Categories that
 * throw while parsing or have no regular items are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

public class ShopClass
{
	public string ID;
	public string Name;
	public string Icon;
	public bool IsProperty;
	public bool IsHidden;
	public bool IsSticky;

	public ShopItem[] Items;
	public ShopItem PlatinumItem;
	public ShopItem TopItem;

	public ShopClassType ClassType { get { return IsProperty ? ShopClassType.Property : ShopClassType.Gift; } }

	public int ItemsCount
	{
		get
		{
			// The platinum item is counted too: three regular items plus a platinum one give 4.
			return PlatinumItem != null ? Items.Length + 1 : Items.Length;
		}
	}

	private static ShopClass Parse(ref int _Index, XElement _Group)
	{
		try
		{
			if (_Group != null)
			{
				var classId = _Group.GetStrAttr("ID", string.Empty);

				List<ShopItem> items;
				ShopItem platinumItem;

				ShopItem.ParseAll(classId, ref _Index, _Group.SelectElements("GIFT"), out items, out platinumItem);

				if (items != null && items.Count > 0)
				{
					// TopItem is the platinum item when there is one, otherwise the last regular
					// item in XML order.
					return new ShopClass
					{
						ID = classId,

						Name = _Group.GetStrAttr("NAME", string.Empty),
						Icon = _Group.GetStrAttr("PIC_ID", string.Empty),

						IsProperty = _Group.GetBoolAttr("PROPERTY"),
						IsHidden = _Group.GetBoolAttr("HIDDEN"),
						IsSticky = _Group.GetBoolAttr("STICKY"),

						Items = items.ToArray(),
						PlatinumItem = platinumItem,
						TopItem = platinumItem == null ? items.Last() : platinumItem
					};
				}
			}
		}
		catch (Exception e)
		{
			Print.LogError("Error parsing shop class " + e.Message);
		}

		return null;
	}

	public static ShopClass[] ParseAll(IEnumerable<XElement> _Groups)
	{
		List<ShopClass> parsedClasses = new List<ShopClass>();
		if (_Groups != null)
		{
			int index = 0;
			foreach (XElement group in _Groups)
			{
				// The index keeps growing across groups: if the first group has 3 gifts, the next
				// group's first item gets index 3.
				ShopClass cl = Parse(ref index, group);
				if (cl != null)
				{
					parsedClasses.Add(cl);
				}
			}
		}

		return parsedClasses.ToArray();
	}
}
