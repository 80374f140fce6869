using System;
using System.Xml.Linq;

/// <summary>
/// The gift a player shows at a table: a shop item type (ShopItem.TypeID). The player's own gift
/// comes as PLAYER/GIFTS@ACTIVE, a bought one as the reply of GIFT:
/// <code>&lt;GIFT TYPEID="rose" DAILY_BONUS="0"/&gt;</code>
/// DAILY_BONUS marks a gift won in the daily bonus, which the gift icon shows with a badge.
/// </summary>
public class Gift
{
	public string TypeID = string.Empty;
	public bool IsDailyBonus;

	public Gift()
	{
	}

	public Gift(string _TypeID)
	{
		TypeID = _TypeID ?? string.Empty;
	}

	/// <summary>
	/// A null element is a malformed response and throws.
	/// </summary>
	public Gift(XElement _Gift)
	{
		if (_Gift == null)
		{
			throw new Exception("Error in XML-response format: Node GIFT not found");
		}
		TypeID = _Gift.GetStrAttr("TYPEID", string.Empty);
		IsDailyBonus = _Gift.GetBoolAttr("DAILY_BONUS", false);
	}
}
