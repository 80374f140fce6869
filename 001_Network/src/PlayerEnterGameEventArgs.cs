using System.Xml.Linq;

/// <summary>
/// A player sits down at the table (pushed as C N="ENTER"; M/PLAYER is the player in the format
/// PokerPlayerInfo reads, D_PLACE being the place).
/// </summary>
public class PlayerEnterGameEventArgs : PokerEventArgs
{
	public PlayerEnterGameEventArgs(XContainer _Node) : base(_Node)
	{
		this.Player = new PokerPlayerInfo(Data(_Node).SelectSingleElement("PLAYER"));
	}

	public PlayerEnterGameEventArgs(PlayerEnterGameEventArgs _Original) : base(_Original)
	{
		this.Player = _Original.Player;
	}

	public PokerPlayerInfo Player { get; private set; }

	/// <summary>
	/// The player's place.
	/// </summary>
	public int Who
	{
		get { return this.Player.Place; }
	}

	public string Nick
	{
		get { return this.Player.Nick; }
	}

	public override GameEventArgs Clone()
	{
		return new PlayerEnterGameEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokePlayerEnterGame(this);
	}
}
