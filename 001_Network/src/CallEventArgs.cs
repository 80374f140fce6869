using System.Xml.Linq;

/// <summary>
/// A seat called (pushed as C N="CALL").
/// </summary>
public class CallEventArgs : CommonActionEventArgs
{
	public CallEventArgs(XContainer _Node) : base(_Node)
	{
	}

	public CallEventArgs(CallEventArgs _Original) : base(_Original)
	{
	}

	public override GameEventArgs Clone()
	{
		return new CallEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeCall(this);
	}
}
