using System.Linq;
using System.Xml.Linq;

/// <summary>
/// The hand is over (pushed as C N="GAMEEND"; M@AMOUNT is the pot, one M/WINNER per winner, each
/// read by the model's PokerWinner(XElement)).
/// </summary>
public class GameEndedEventArgs : PokerEventArgs
{
	public GameEndedEventArgs(XContainer _Node) : base(_Node)
	{
		XElement data = Data(_Node);
		this.GameAmount = data.GetLongAttr("AMOUNT", 0L);
		this.Winners = data.SelectElements("WINNER").Select(_Winner => new PokerWinner(_Winner)).ToArray();
	}

	public GameEndedEventArgs(GameEndedEventArgs _Original) : base(_Original)
	{
		this.GameAmount = _Original.GameAmount;
		this.Winners = (PokerWinner[])_Original.Winners.Clone();
	}

	public long GameAmount { get; private set; }

	public PokerWinner[] Winners { get; private set; }

	public override GameEventArgs Clone()
	{
		return new GameEndedEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeGameEnded(this);
	}
}
