using System.Xml.Linq;

/// <summary>
/// A seat's ante: STATUS 1 it must post, 2 it posted (pushed as C N="ANTE").
/// </summary>
public class AnteEventArgs : CommonActionEventArgs
{
	public AnteEventArgs(XContainer _Node) : base(_Node)
	{
	}

	public AnteEventArgs(AnteEventArgs _Original) : base(_Original)
	{
	}

	public override GameEventArgs Clone()
	{
		return new AnteEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeAnte(this);
	}
}
