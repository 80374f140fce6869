/*
 * Blackjack-specific player data on top of PlayerInfo: seat, hands and bet confirmation, parsed
 * from XML and copied from another player.
 */
using System.Xml.Linq;

public class BlackjackPlayerInfo : PlayerInfo
{
	public int Place;
	public BlackjackHandInfo[] Hands;
	public bool Confirmed;

	public BlackjackPlayerInfo()
	{
	}

	public BlackjackPlayerInfo(XElement _Player)
		: base(_Player)
	{
		Place = _Player.GetIntAttr("D_PLACE") - 1; //сервер нумерует столы с единицы
		Hands = Network.NetUtils.ParseHands(_Player.SelectElements("HANDS/HAND"));
		Confirmed = _Player.GetBoolAttr("CONFIRMED");
	}

	public override bool CopyFrom(PlayerInfo _From)
	{
		// When the base copy refuses, nothing blackjack-specific is copied.
		if (!base.CopyFrom(_From))
		{
			return false;
		}

		BlackjackPlayerInfo Other = _From as BlackjackPlayerInfo;
		if (Other != null)
		{
			Place = Other.Place;
			Confirmed = Other.Confirmed;
			// Hands is replaced with deep clones only when the source has hands; otherwise
			// existing hands stay.
			if (Other.Hands != null)
			{
				Hands = BlackjackHandInfo.Clone(Other.Hands);
			}
		}

		return true;
	}
}
