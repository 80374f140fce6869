using System.Xml.Linq;

/// <summary>
/// Board cards are opened: flop, turn or river (pushed as C N="FLOP", "TURN" or "RIVER"; M@POT is
/// the pot, one M/CARD per card now on the board, SUITE and VALUE as CardInfo reads them).
/// </summary>
public class PokerStageEventArgs : PokerEventArgs
{
	public PokerStageEventArgs(XContainer _Node, PokerStage _Stage) : base(_Node)
	{
		XElement data = Data(_Node);
		this.Stage = _Stage;
		this.PotAmount = data.GetLongAttr("POT", 0L);
		this.Cards = CardInfo.ParseAll(data.SelectElements("CARD")) ?? new CardInfo[0];
	}

	public PokerStageEventArgs(PokerStageEventArgs _Original) : base(_Original)
	{
		this.Stage = _Original.Stage;
		this.PotAmount = _Original.PotAmount;
		this.Cards = CardInfo.Clone(_Original.Cards);
	}

	public PokerStage Stage { get; private set; }

	public long PotAmount { get; private set; }

	public CardInfo[] Cards { get; private set; }

	public override GameEventArgs Clone()
	{
		return new PokerStageEventArgs(this);
	}

	/// <summary>
	/// Raises Flop, Turn or River after the stage.
	/// </summary>
	public override void Invoke()
	{
		switch (this.Stage)
		{
			case PokerStage.Flop:
				EventSink.InvokeFlop(this);
				break;
			case PokerStage.Turn:
				EventSink.InvokeTurn(this);
				break;
			case PokerStage.River:
				EventSink.InvokeRiver(this);
				break;
		}
	}
}
