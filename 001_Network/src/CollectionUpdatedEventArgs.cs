using System.Xml.Linq;

/// <summary>
/// Cards collected at the table for the player's card collection (pushed as C N="COLLECTION";
/// one M/CARD per card).
/// </summary>
public class CollectionUpdatedEventArgs : PokerEventArgs
{
	public CollectionUpdatedEventArgs(XContainer _Node) : base(_Node)
	{
		this.Cards = CardInfo.ParseAll(Data(_Node).SelectElements("CARD")) ?? new CardInfo[0];
	}

	public CollectionUpdatedEventArgs(CollectionUpdatedEventArgs _Original) : base(_Original)
	{
		this.Cards = CardInfo.Clone(_Original.Cards);
	}

	public CardInfo[] Cards { get; private set; }

	public override GameEventArgs Clone()
	{
		return new CollectionUpdatedEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeCollectionUpdated(this);
	}
}
