using System.Xml.Linq;

/// <summary>
/// A seat raised (pushed as C N="RAISE").
/// </summary>
public class RaiseEventArgs : CommonActionEventArgs
{
	public RaiseEventArgs(XContainer _Node) : base(_Node)
	{
	}

	public RaiseEventArgs(RaiseEventArgs _Original) : base(_Original)
	{
	}

	public override GameEventArgs Clone()
	{
		return new RaiseEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeRaise(this);
	}
}
