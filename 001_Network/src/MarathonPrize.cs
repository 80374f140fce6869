using System;
using System.Collections.Generic;
using System.Xml.Linq;

/// <summary>
/// The prize of one day of the daily-bonus marathon (MARATHON/PRIZE or DAILY_BONUS/PRIZE):
/// <code>&lt;PRIZE LEVEL="1" TYPE="chips" ID="chips_1" QUANTITY="500" CAPTION="500"/&gt;</code>
/// LEVEL is the day (from 1); TYPE is chips, gold, gift or property; ID is the daily-bonus icon,
/// or for gifts and properties the shop item's TYPEID; CAPTION is the big text, a DAILY_BONUS
/// language key or the text itself.
/// </summary>
public class MarathonPrize
{
	public const string TYPE_GIFT = "gift";
	public const string TYPE_PROPERTY = "property";

	public int Level;
	public string Type = string.Empty;
	public string Id = string.Empty;
	public long Quantity;
	public string CaptionBig = string.Empty;

	public MarathonPrize()
	{
	}

	public MarathonPrize(XElement _Prize)
	{
		if (_Prize == null)
		{
			throw new Exception("Error in XML-response format: Node PRIZE not found");
		}
		Level = _Prize.GetIntAttr("LEVEL", 0);
		Type = _Prize.GetStrAttr("TYPE", string.Empty);
		Id = _Prize.GetStrAttr("ID", string.Empty);
		Quantity = _Prize.GetLongAttr("QUANTITY", 0);
		// Without a caption the quantity is shown.
		CaptionBig = _Prize.GetStrAttr("CAPTION", Quantity.ToString());
	}

	public bool IsGift
	{
		get { return string.Equals(Type, TYPE_GIFT, StringComparison.OrdinalIgnoreCase); }
	}

	public bool IsProperty
	{
		get { return string.Equals(Type, TYPE_PROPERTY, StringComparison.OrdinalIgnoreCase); }
	}

	/// <summary>
	/// Sorted by level; a null input gives an empty array.
	/// </summary>
	public static MarathonPrize[] ParseAll(IEnumerable<XElement> _Prizes)
	{
		List<MarathonPrize> prizes = new List<MarathonPrize>();
		if (_Prizes != null)
		{
			foreach (XElement prize in _Prizes)
			{
				prizes.Add(new MarathonPrize(prize));
			}
		}
		prizes.Sort((_A, _B) => _A.Level.CompareTo(_B.Level));
		return prizes.ToArray();
	}
}
