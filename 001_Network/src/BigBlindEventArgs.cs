using System.Xml.Linq;

/// <summary>
/// A seat posted the big blind (pushed as C N="BBLIND").
/// </summary>
public class BigBlindEventArgs : CommonActionEventArgs
{
	public BigBlindEventArgs(XContainer _Node) : base(_Node)
	{
	}

	public BigBlindEventArgs(BigBlindEventArgs _Original) : base(_Original)
	{
	}

	public override GameEventArgs Clone()
	{
		return new BigBlindEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeBigBlind(this);
	}
}
