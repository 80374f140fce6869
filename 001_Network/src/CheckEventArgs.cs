using System.Xml.Linq;

/// <summary>
/// A seat checked (pushed as C N="CHECK").
/// </summary>
public class CheckEventArgs : CommonActionEventArgs
{
	public CheckEventArgs(XContainer _Node) : base(_Node)
	{
	}

	public CheckEventArgs(CheckEventArgs _Original) : base(_Original)
	{
	}

	public override GameEventArgs Clone()
	{
		return new CheckEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeCheck(this);
	}
}
