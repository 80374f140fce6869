using System.Xml.Linq;

/// <summary>
/// A seat posted the small blind (pushed as C N="SBLIND").
/// </summary>
public class SmallBlindEventArgs : CommonActionEventArgs
{
	public SmallBlindEventArgs(XContainer _Node) : base(_Node)
	{
	}

	public SmallBlindEventArgs(SmallBlindEventArgs _Original) : base(_Original)
	{
	}

	public override GameEventArgs Clone()
	{
		return new SmallBlindEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeSmallBlind(this);
	}
}
