using System.Xml.Linq;

/// <summary>
/// Base of the poker events that the server sends only to the player they concern (post your
/// blind, your cards, your turn). The format is that of PokerEventArgs.
/// </summary>
public abstract class PrivatePokerEventArgs : PokerEventArgs
{
	protected PrivatePokerEventArgs()
	{
	}

	protected PrivatePokerEventArgs(XContainer _Node) : base(_Node)
	{
	}

	protected PrivatePokerEventArgs(PrivatePokerEventArgs _Original) : base(_Original)
	{
	}
}
