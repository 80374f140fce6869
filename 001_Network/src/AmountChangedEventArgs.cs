using System.Xml.Linq;

/// <summary>
/// A seat's money changed, e.g. after a buy-in (pushed as C N="AMOUNT"; M@WHO is the place,
/// M@AMOUNT the new amount).
/// </summary>
public class AmountChangedEventArgs : PokerEventArgs
{
	public AmountChangedEventArgs(XContainer _Node) : base(_Node)
	{
		XElement data = Data(_Node);
		this.Who = data.GetIntAttr("WHO", 0);
		this.Amount = data.GetDoubleAttr("AMOUNT", 0.0);
	}

	public AmountChangedEventArgs(AmountChangedEventArgs _Original) : base(_Original)
	{
		this.Who = _Original.Who;
		this.Amount = _Original.Amount;
	}

	public int Who { get; private set; }

	public double Amount { get; private set; }

	public override GameEventArgs Clone()
	{
		return new AmountChangedEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeAmountChanged(this);
	}
}
