using System.Xml.Linq;

/// <summary>
/// A new hand: the dealer button moves (pushed as C N="NEWHAND"; M@DEALER is the dealer's place).
/// C may also hold a STATE element with the table state in the OBSERVE format (PLAYERS/PLAYER,
/// CCARD/CARD, DEALER, GAMOUNT, CURRENT, DESKINFO, LSTATE, as PokerTableState reads it); without
/// it State is null.
/// </summary>
public class NewHandEventArgs : PokerEventArgs
{
	public NewHandEventArgs(XContainer _Node) : base(_Node)
	{
		this.DealerPlace = Data(_Node).GetIntAttr("DEALER", 0);
		XElement state = Command(_Node).SelectSingleElement("STATE");
		if (state != null)
		{
			this.State = new PokerTableState(state, this.TableID);
		}
	}

	public NewHandEventArgs(NewHandEventArgs _Original) : base(_Original)
	{
		this.DealerPlace = _Original.DealerPlace;
		this.State = _Original.State != null ? _Original.State.Clone() : null;
	}

	public int DealerPlace { get; private set; }

	public PokerTableState State { get; private set; }

	public override GameEventArgs Clone()
	{
		return new NewHandEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokeNewHand(this);
	}
}
