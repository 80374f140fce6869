using System.Xml.Linq;

/// <summary>
/// A player stands up from the table (pushed as C N="LEAVE"; M@WHO is the place, M@NICK the nick).
/// </summary>
public class PlayerLeaveGameEventArgs : PokerEventArgs
{
	public PlayerLeaveGameEventArgs(XContainer _Node) : base(_Node)
	{
		XElement data = Data(_Node);
		this.Who = data.GetIntAttr("WHO", 0);
		this.Nick = data.GetStrAttr("NICK", string.Empty);
	}

	public PlayerLeaveGameEventArgs(PlayerLeaveGameEventArgs _Original) : base(_Original)
	{
		this.Who = _Original.Who;
		this.Nick = _Original.Nick;
	}

	/// <summary>
	/// The player's place.
	/// </summary>
	public int Who { get; private set; }

	public string Nick { get; private set; }

	public override GameEventArgs Clone()
	{
		return new PlayerLeaveGameEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokePlayerLeaveGame(this);
	}
}
