using System.Xml.Linq;

/// <summary>
/// A poker hand's value: its combination and the five cards that make it.
/// <code>&lt;COST COMBINATION="5"&gt;&lt;CARD SUITE="1" VALUE="14"/&gt;...&lt;/COST&gt;</code>
/// COMBINATION is the CardCombination (2 royal flush .. 11 high card); the cards are CardInfo.
/// </summary>
public class WinnerCost
{
	public CardCombination Combination;
	public CardInfo[] Cards = new CardInfo[0];

	public WinnerCost()
	{
	}

	public WinnerCost(CardCombination _Combination, CardInfo[] _Cards)
	{
		Combination = _Combination;
		Cards = _Cards ?? new CardInfo[0];
	}

	/// <summary>
	/// A null node gives null.
	/// </summary>
	public static WinnerCost Parse(XElement _Cost)
	{
		if (_Cost == null)
		{
			return null;
		}
		return new WinnerCost((CardCombination)_Cost.GetIntAttr("COMBINATION"), CardInfo.ParseAll(_Cost.SelectElements("CARD")));
	}
}
