using System.Xml.Linq;

/// <summary>
/// A seat folded (pushed as C N="FOLD").
/// </summary>
public class FoldEventArgs : CommonActionEventArgs
{
	public FoldEventArgs(XContainer _Node) : base(_Node)
	{
	}

	public FoldEventArgs(FoldEventArgs _Original) : base(_Original)
	{
	}

	public override GameEventArgs Clone()
	{
		return new FoldEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeFold(this);
	}
}
