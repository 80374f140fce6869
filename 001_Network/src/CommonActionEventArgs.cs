using System.Xml.Linq;

/// <summary>
/// Base of the poker events about one seat's action (blinds, ante, stake, call, raise, bet,
/// check, fold). M carries WHO (place), NICK, STATUS (1 the action begins, 2 it ends), TIME
/// (seconds to act), AMOUNT (the last bet), T_S_AMOUNT (the seat's total stake this hand) and
/// D_AMOUNT (the money left), the names PokerPlayerInfo reads for the same values.
/// </summary>
public abstract class CommonActionEventArgs : PokerEventArgs
{
	protected CommonActionEventArgs(XContainer _Node) : base(_Node)
	{
		XElement data = Data(_Node);
		this.Who = data.GetIntAttr("WHO", 0);
		this.Nick = data.GetStrAttr("NICK", string.Empty);
		this.Status = data.GetIntAttr("STATUS", 0);
		this.Time = data.GetIntAttr("TIME", 0);
		this.LastBet = data.GetDoubleAttr("AMOUNT", 0.0);
		this.TotalBetAmount = data.GetDoubleAttr("T_S_AMOUNT", 0.0);
		this.MoneyLeft = data.GetDoubleAttr("D_AMOUNT", 0.0);
	}

	protected CommonActionEventArgs(CommonActionEventArgs _Original) : base(_Original)
	{
		this.Who = _Original.Who;
		this.Nick = _Original.Nick;
		this.Status = _Original.Status;
		this.Time = _Original.Time;
		this.LastBet = _Original.LastBet;
		this.TotalBetAmount = _Original.TotalBetAmount;
		this.MoneyLeft = _Original.MoneyLeft;
	}

	public int Who { get; private set; }

	public string Nick { get; private set; }

	public int Status { get; private set; }

	public int Time { get; private set; }

	public double LastBet { get; private set; }

	public double TotalBetAmount { get; private set; }

	public double MoneyLeft { get; private set; }
}
