/*
 * Reads a timeout event from an XML node, taking WHO and TIME from the element at /R/P/C/M, and
 * sends it through EventSink.InvokeTimeout.
 */
using System.Xml.Linq;

public class TimeOutEventArgs : PokerEventArgs
{
	public TimeOutEventArgs(XContainer _Node) : base(_Node)
	{
		XElement xelement = _Node.SelectSingleElement("/R/P/C/M", null);
		this.Who = xelement.GetIntAttr("WHO", 0);
		this.Time = xelement.GetDoubleAttr("TIME", 0.0);
	}

	/// <summary>
	/// Clone relies on this copy constructor to carry Who and Time over to the new instance.
	/// </summary>
	public TimeOutEventArgs(TimeOutEventArgs _Original) : base(_Original)
	{
		this.Who = _Original.Who;
		this.Time = _Original.Time;
	}

	public double Time { get; private set; }

	public int Who { get; private set; }

	public override GameEventArgs Clone()
	{
		return new TimeOutEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeTimeout(this);
	}
}
