using System.Xml.Linq;

/// <summary>
/// A new game starts at the table (pushed as C N="GAMESTART"). It carries no fields of its own.
/// </summary>
public class GameStartedEventArgs : PokerEventArgs
{
	public GameStartedEventArgs(XContainer _Node) : base(_Node)
	{
	}

	public GameStartedEventArgs(GameStartedEventArgs _Original) : base(_Original)
	{
	}

	public override GameEventArgs Clone()
	{
		return new GameStartedEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeGameStarted(this);
	}
}
