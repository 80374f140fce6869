using System;
using System.Xml.Linq;

/// <summary>
/// One winner of a poker hand (GAMEEND): the seat, what it won and has left, the rake taken, its
/// pocket cards (shown at showdown, none when everybody else folded) and the value of its hand.
/// <code>&lt;WINNER PLACE="3" ID="1001" NICK="Bob" AMOUNT="120" D_AMOUNT="980" RAKE="0"&gt;
///   &lt;CARD SUITE="1" VALUE="14"/&gt;&lt;CARD SUITE="2" VALUE="14"/&gt;
///   &lt;COST COMBINATION="10"&gt;&lt;CARD .../&gt;x5&lt;/COST&gt;&lt;/WINNER&gt;</code>
/// </summary>
public class PokerWinner
{
	/// <summary>The winner's place.</summary>
	public int Place;

	/// <summary>The winner's account ID.</summary>
	public ulong PlayerID;

	/// <summary>The winner's nick.</summary>
	public string Nick = string.Empty;

	/// <summary>What the seat won in this hand.</summary>
	public long MoneyWon;

	/// <summary>What the seat has after the hand.</summary>
	public long MoneyLeft;

	/// <summary>What the house took from the win.</summary>
	public long RakeAmount;

	/// <summary>The winner's pocket cards; empty when they were not shown.</summary>
	public CardInfo[] Cards = new CardInfo[0];

	/// <summary>The value of the winning hand; null when it was not shown.</summary>
	public WinnerCost Cost;

	public PokerWinner()
	{
	}

	public PokerWinner(XElement _Winner)
	{
		Place = _Winner.GetIntAttr("PLACE", 0);
		PlayerID = _Winner.GetULongAttr("ID", 0);
		Nick = _Winner.GetStrAttr("NICK", string.Empty);
		MoneyWon = _Winner.GetLongAttr("AMOUNT", 0);
		MoneyLeft = _Winner.GetLongAttr("D_AMOUNT", 0);
		RakeAmount = _Winner.GetLongAttr("RAKE", 0);
		Cards = CardInfo.ParseAll(_Winner.SelectElements("CARD")) ?? new CardInfo[0];
		Cost = WinnerCost.Parse(_Winner.SelectSingleElement("COST"));
	}

	public override string ToString()
	{
		return string.Format("Winner({0} at {1}: +{2}, left {3})", Nick, Place, MoneyWon, MoneyLeft);
	}
}
