using System.Xml.Linq;

/// <summary>
/// A blackjack table category: the Category's chips and buy-in, and the box bet limits given as
/// MIN_BET and MAX_BET on the CATEGORY node.
/// </summary>
public class BlackjackCategory : Category
{
	public double MinBet;
	public double MaxBet;

	public BlackjackCategory(int _CategoryID, int _Index)
		: base(_CategoryID, _Index)
	{
	}

	public BlackjackCategory(XElement _Category, int _Index)
		: base(_Category, _Index)
	{
		MinBet = _Category.GetDoubleAttr("MIN_BET");
		MaxBet = _Category.GetDoubleAttr("MAX_BET");
	}

	public override string BetsString()
	{
		return string.Format("${0}/{1}", Utility.CashToCompactString(MinBet), Utility.CashToCompactString(MaxBet));
	}
}
