using System.Xml.Linq;

/// <summary>
/// A player who sat out is back in the game (pushed as C N="RETURN"; M@WHO is the place).
/// </summary>
public class PlayerReturnedEventArgs : PokerEventArgs
{
	public PlayerReturnedEventArgs(XContainer _Node) : base(_Node)
	{
		XElement data = Data(_Node);
		this.Who = data.GetIntAttr("WHO", 0);
	}

	public PlayerReturnedEventArgs(PlayerReturnedEventArgs _Original) : base(_Original)
	{
		this.Who = _Original.Who;
	}

	/// <summary>
	/// The player's place.
	/// </summary>
	public int Who { get; private set; }

	public override GameEventArgs Clone()
	{
		return new PlayerReturnedEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokePlayerReturned(this);
	}
}
