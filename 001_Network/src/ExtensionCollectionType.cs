using UnityEngine;

/// <summary>
/// Names and art of a collection's kind (bronze, silver, gold). The style names follow the other
/// per-kind styles of the collection screens ("collection_crown_gold", "collection_suite_gold" ...);
/// Invalid has none.
/// </summary>
public static class ExtensionCollectionType
{
	/// <summary>
	/// The localized name of the kind: "Gold" (COLLECTION_TYPE_GOLD), or with _Full the name with the
	/// word collection, as the flag's title shows it (COLLECTION_TYPE_GOLD_FULL).
	/// </summary>
	public static string GetTypeName(this CollectionType _Type, bool _Full)
	{
		if (_Type == CollectionType.Invalid)
			return string.Empty;
		string key = "COLLECTION_TYPE_" + _Type.ToString().ToUpperInvariant();
		return Language.Get(_Full ? key + "_FULL" : key);
	}

	/// <summary>The card drawn for a collection of that kind (its size is the card's size).</summary>
	public static UIStyle GetCardStyle(this CollectionType _Type)
	{
		return GetStyle("collection_card_", _Type);
	}

	/// <summary>The wreath drawn around a built collection's card.</summary>
	public static UIStyle GetWreathStyle(this CollectionType _Type)
	{
		return GetStyle("collection_wreath_", _Type);
	}

	/// <summary>The icon of the kind in the player's profile.</summary>
	public static UIStyle GetIconStyle(this CollectionType _Type)
	{
		return GetStyle("profile_collection_", _Type);
	}

	/// <summary>The style _Prefix + "bronze" / "silver" / "gold"; none for Invalid.</summary>
	private static UIStyle GetStyle(string _Prefix, CollectionType _Type)
	{
		switch (_Type)
		{
			case CollectionType.Bronze:
				return UIRender.GetStyle(_Prefix + "bronze");
			case CollectionType.Silver:
				return UIRender.GetStyle(_Prefix + "silver");
			case CollectionType.Gold:
				return UIRender.GetStyle(_Prefix + "gold");
		}
		return UIStyle.none;
	}
}
