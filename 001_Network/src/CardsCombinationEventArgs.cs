using System.Xml.Linq;

/// <summary>
/// This player's best combination so far (pushed as C N="PLAYERCARDS"; M@COMBINATION is the
/// CardCombination number, one M/CARD per card of the combination).
/// </summary>
public class CardsCombinationEventArgs : PokerEventArgs
{
	public CardsCombinationEventArgs(XContainer _Node) : base(_Node)
	{
		XElement data = Data(_Node);
		this.CardCombination = (CardCombination)data.GetIntAttr("COMBINATION", (int)CardCombination.None);
		this.Cards = CardInfo.ParseAll(data.SelectElements("CARD")) ?? new CardInfo[0];
	}

	public CardsCombinationEventArgs(CardsCombinationEventArgs _Original) : base(_Original)
	{
		this.CardCombination = _Original.CardCombination;
		this.Cards = CardInfo.Clone(_Original.Cards);
	}

	public CardCombination CardCombination { get; private set; }

	public CardInfo[] Cards { get; private set; }

	public override GameEventArgs Clone()
	{
		return new CardsCombinationEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokePlayerCards(this);
	}
}
