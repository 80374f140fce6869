using System.Xml.Linq;

/// <summary>
/// Asks this player to post the ante (pushed as C N="ANTE_PRIVATE"). It carries no fields of its own.
/// </summary>
public class AnteEventArgsPrivate : PrivatePokerEventArgs
{
	public AnteEventArgsPrivate(XContainer _Node) : base(_Node)
	{
	}

	public AnteEventArgsPrivate(AnteEventArgsPrivate _Original) : base(_Original)
	{
	}

	public override GameEventArgs Clone()
	{
		return new AnteEventArgsPrivate(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeAntePrivate(this);
	}
}
