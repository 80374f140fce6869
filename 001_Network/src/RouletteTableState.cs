using System.Xml.Linq;

/// <summary>
/// What a roulette table holds when it is joined besides its seats: so far its spin statistics
/// (STAT, see StatInfo), sent inside the table's STATE node or directly in the table node.
/// </summary>
public class RouletteTableState
{
	#region Fields

	/// <summary>The table's spin statistics (never null).</summary>
	public StatInfo Stat = new StatInfo();

	#endregion

	#region Constructors

	public RouletteTableState()
	{
	}

	/// <summary>Reads the STAT node of _Node (the STATE or the TABLE node); null gives no spin.</summary>
	public RouletteTableState(XElement _Node)
	{
		if (_Node == null)
			return;
		XElement stat = _Node.Element("STAT");
		if (stat != null)
			Stat = new StatInfo(stat);
	}

	#endregion
}
