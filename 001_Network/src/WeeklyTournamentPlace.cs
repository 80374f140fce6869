using System;
using System.Collections.Generic;
using System.Xml.Linq;

/// <summary>
/// A player's place in the weekly tournament rating. SEEWEEKLYTN sends the top as
/// /R/P/WEEKLY_TN/TOP with one PLAYER per place, the attributes of PlayerInfo plus PLACE:
/// <code>&lt;TOP&gt;&lt;PLAYER PLACE="1" ID="7" NICK="Ann" WEEKLY_POINTS_AMOUNT="1200" .../&gt;&lt;/TOP&gt;</code>
/// The points are the player's WeeklyTnPoints.
/// </summary>
public class WeeklyTournamentPlace
{
	public int PlaceNumber;
	public PlayerInfo Player;

	public WeeklyTournamentPlace()
	{
	}

	public WeeklyTournamentPlace(XElement _Player)
	{
		if (_Player == null)
		{
			throw new Exception("Error in XML-response format: Node PLAYER not found");
		}
		PlaceNumber = _Player.GetIntAttr("PLACE", 0);
		Player = new PlayerInfo(_Player);
	}

	/// <summary>
	/// Splits a TOP element into its places, sorted by place. A null element gives an empty array.
	/// </summary>
	public static WeeklyTournamentPlace[] ParseAll(XElement _Top)
	{
		List<WeeklyTournamentPlace> places = new List<WeeklyTournamentPlace>();
		if (_Top != null)
		{
			foreach (XElement player in _Top.SelectElements("PLAYER"))
			{
				places.Add(new WeeklyTournamentPlace(player));
			}
		}
		places.Sort((_A, _B) => _A.PlaceNumber.CompareTo(_B.PlaceNumber));
		return places.ToArray();
	}
}
