using System;
using System.Xml.Linq;

/// <summary>
/// A seat held for a player who is buying in (RESERVE): nobody else is seated there meanwhile.
/// <code>&lt;RESERVED&gt;&lt;PLAYER ID="1001" PLACE="2"/&gt;&lt;/RESERVED&gt;</code>
/// </summary>
public class ReservedPlace
{
	/// <summary>The player the seat is held for.</summary>
	public ulong PlayerID;

	/// <summary>The place held.</summary>
	public int PlaceID;

	public ReservedPlace()
	{
	}

	public ReservedPlace(ulong _PlayerID, int _PlaceID)
	{
		PlayerID = _PlayerID;
		PlaceID = _PlaceID;
	}

	public ReservedPlace(XElement _Node)
	{
		PlayerID = _Node.GetULongAttr("ID", 0);
		PlaceID = _Node.GetIntAttr("PLACE", -1);
	}

	public override string ToString()
	{
		return string.Format("Reserved(place {0} for {1})", PlaceID, PlayerID);
	}
}
