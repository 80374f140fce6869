using System.Xml.Linq;

/// <summary>
/// A player at a roulette table: the shared player info and whether the player has confirmed the
/// bets of the current spin (CONFIRMED).
/// </summary>
public class RoulettePlayerInfo : PlayerInfo
{
	public bool Confirmed;

	public RoulettePlayerInfo()
	{
	}

	public RoulettePlayerInfo(XElement _Player)
		: base(_Player)
	{
		Confirmed = _Player.GetBoolAttr("CONFIRMED", false);
	}

	public override bool CopyFrom(PlayerInfo _From)
	{
		if (!base.CopyFrom(_From))
		{
			return false;
		}

		RoulettePlayerInfo other = _From as RoulettePlayerInfo;
		if (other != null)
		{
			Confirmed = other.Confirmed;
		}

		return true;
	}
}
