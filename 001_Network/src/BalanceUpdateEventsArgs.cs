using System;
using System.Xml.Linq;

/// <summary>
/// The account's balance changed (pushed as C N="BALANCE"; M@AMOUNT is the amount, M@FREEAMOUNT the free amount).
/// </summary>
public class BalanceUpdateEventsArgs : EventArgs
{
	public BalanceUpdateEventsArgs(XContainer _Node)
	{
		XElement data = _Node.SelectSingleElement("/R/P/C/M");
		this.Amount = data.GetDoubleAttr("AMOUNT", 0.0);
		this.FreeAmount = data.GetDoubleAttr("FREEAMOUNT", this.Amount);
	}

	public double Amount { get; private set; }

	public double FreeAmount { get; private set; }

	public void Invoke()
	{
		EventSink.InvokeBalanceUpdate(this);
	}
}
