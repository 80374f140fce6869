using System.Xml.Linq;

/// <summary>
/// A seat bet (pushed as C N="BET").
/// </summary>
public class BetEventArgs : CommonActionEventArgs
{
	public BetEventArgs(XContainer _Node) : base(_Node)
	{
	}

	public BetEventArgs(BetEventArgs _Original) : base(_Original)
	{
	}

	public override GameEventArgs Clone()
	{
		return new BetEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeBet(this);
	}
}
