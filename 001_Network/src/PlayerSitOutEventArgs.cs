using System.Xml.Linq;

/// <summary>
/// A player sits out (pushed as C N="SITOUT"; M@WHO is the place, M@TIME the seconds the seat is kept).
/// </summary>
public class PlayerSitOutEventArgs : PokerEventArgs
{
	public PlayerSitOutEventArgs(XContainer _Node) : base(_Node)
	{
		XElement data = Data(_Node);
		this.Who = data.GetIntAttr("WHO", 0);
		this.Time = data.GetIntAttr("TIME", 0);
	}

	public PlayerSitOutEventArgs(PlayerSitOutEventArgs _Original) : base(_Original)
	{
		this.Who = _Original.Who;
		this.Time = _Original.Time;
	}

	/// <summary>
	/// The player's place.
	/// </summary>
	public int Who { get; private set; }

	public int Time { get; private set; }

	public override GameEventArgs Clone()
	{
		return new PlayerSitOutEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokePlayerSitOut(this);
	}
}
