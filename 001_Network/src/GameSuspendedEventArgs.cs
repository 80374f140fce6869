using System.Xml.Linq;

/// <summary>
/// The game at the table is suspended, e.g. too few players (pushed as C N="SUSPEND"). It carries no fields of its own.
/// </summary>
public class GameSuspendedEventArgs : PokerEventArgs
{
	public GameSuspendedEventArgs(XContainer _Node) : base(_Node)
	{
	}

	public GameSuspendedEventArgs(GameSuspendedEventArgs _Original) : base(_Original)
	{
	}

	public override GameEventArgs Clone()
	{
		return new GameSuspendedEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeGameSuspended(this);
	}
}
