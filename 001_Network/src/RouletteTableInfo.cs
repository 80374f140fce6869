using System;
using System.Xml.Linq;

/// <summary>
/// A roulette table. The server sends it as TABLE with the base attributes of TableInfo and:
/// <code>
/// &lt;TABLE ID="3" SERVER_ID="1" GID="1" PLACES="5" PRIVATE="0" TYPE="2" CATEGORY="1"
///        CONFIRM_TIMEOUT="3000" YOUR_BUYIN="500"&gt;&lt;PLAYERS&gt;...&lt;/PLAYERS&gt;&lt;/TABLE&gt;
/// </code>
/// TYPE is the RouletteType (0 French, 1 American, 2 European; absent is European), CATEGORY the id of a login
/// ROULETTE_CATEGORIES entry, CONFIRM_TIMEOUT the milliseconds kept at the end of a spin round for
/// confirming bets. The buy-in is the category's.
/// </summary>
public class RouletteTableInfo : TableInfo
{
	public RouletteType Type = RouletteType.European;
	public int CategoryID;
	/// <summary>
	/// Seconds.
	/// </summary>
	public float ConfirmTimeout;
	/// <summary>
	/// The table's state as joined: its spin statistics (the STATE node, else the table node itself).
	/// </summary>
	public RouletteTableState State = new RouletteTableState();

	public RouletteTableInfo()
		: base(GameID.ROULETTE)
	{
	}

	/// <summary>
	/// Absent attributes fall back to 0, PLACES to five seats.
	/// </summary>
	public RouletteTableInfo(XElement _Node)
		: base(GameID.ROULETTE, _Node)
	{
		this.Type = (RouletteType)_Node.GetIntAttr("TYPE", (int)RouletteType.European);
		this.CategoryID = _Node.GetIntAttr("CATEGORY", 0);
		this.Places = _Node.GetIntAttr("PLACES", 5);
		// Server times are milliseconds; 3000 becomes 3 seconds.
		this.ConfirmTimeout = _Node.GetIntAttr("CONFIRM_TIMEOUT", 0) / 1000.0f;
		this.Buyin = this.Category.Buyin;
		this.State = new RouletteTableState(_Node.Element("STATE") ?? _Node);
	}

	/// <summary>
	/// Unknown or unloaded categories yield a placeholder built from the id, so callers never get
	/// null.
	/// </summary>
	public RouletteCategory Category
	{
		get
		{
			Category category;
			if (Account.instance != null && Account.instance.RouletteCategories != null &&
				Account.instance.RouletteCategories.TryGetValue(this.CategoryID, out category) && category is RouletteCategory)
			{
				return (RouletteCategory)category;
			}
			return new RouletteCategory(this.CategoryID, 0);
		}
	}

	public override string BlindsToString()
	{
		return this.Category.BetsString();
	}
}
