/*
 * Holds a private small-blind poker event: both constructors pass straight to the base class,
 * Clone copies through the copy constructor, and Invoke hands the event to EventSink.
 */
using System.Xml.Linq;

public class SmallBlindEventArgsPrivate : PrivatePokerEventArgs
{
	public SmallBlindEventArgsPrivate(XContainer _Node) : base(_Node)
	{

	}

	public SmallBlindEventArgsPrivate(SmallBlindEventArgsPrivate _Original) : base(_Original)
	{

	}

	public override GameEventArgs Clone()
	{
		return new SmallBlindEventArgsPrivate(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeSmallBlindPrivate(this);
	}
}
