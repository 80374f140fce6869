using System.Xml.Linq;

/// <summary>
/// This player's pocket cards (pushed as C N="CARDS_PRIVATE", one M/CARD per card with SUITE and
/// VALUE as CardInfo reads them).
/// </summary>
public class CardsReadyEventArgsPrivate : PrivatePokerEventArgs
{
	public CardsReadyEventArgsPrivate(XContainer _Node) : base(_Node)
	{
		this.Cards = CardInfo.ParseAll(Data(_Node).SelectElements("CARD")) ?? new CardInfo[0];
	}

	public CardsReadyEventArgsPrivate(CardsReadyEventArgsPrivate _Original) : base(_Original)
	{
		this.Cards = CardInfo.Clone(_Original.Cards);
	}

	public CardInfo[] Cards { get; private set; }

	public override GameEventArgs Clone()
	{
		return new CardsReadyEventArgsPrivate(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeCardsReadyPrivate(this);
	}
}
