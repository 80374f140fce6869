using System.Xml.Linq;

/// <summary>
/// Asks this player to post the big blind (pushed as C N="BBLIND_PRIVATE"). It carries no fields of its own.
/// </summary>
public class BigBlindEventArgsPrivate : PrivatePokerEventArgs
{
	public BigBlindEventArgsPrivate(XContainer _Node) : base(_Node)
	{
	}

	public BigBlindEventArgsPrivate(BigBlindEventArgsPrivate _Original) : base(_Original)
	{
	}

	public override GameEventArgs Clone()
	{
		return new BigBlindEventArgsPrivate(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeBigBlindPrivate(this);
	}
}
