using System.Xml.Linq;

/// <summary>
/// This player's turn, with what the player may do (pushed as C N="STAKE_PRIVATE"; M carries
/// CHECK 0|1, CALL (amount to call, 0 when calling is not possible), RAISE (minimum raise), BET
/// (minimum bet) and MAX (highest stake)). The tutorial makes its own with the parameterless
/// constructor.
/// </summary>
public class PlayerStakeEventArgsPrivate : PrivatePokerEventArgs
{
	public PlayerStakeEventArgsPrivate()
	{
	}

	public PlayerStakeEventArgsPrivate(XContainer _Node) : base(_Node)
	{
		XElement data = Data(_Node);
		this.Check = data.GetBoolAttr("CHECK", false);
		this.Call = data.GetLongAttr("CALL", 0L);
		this.Raise = data.GetLongAttr("RAISE", 0L);
		this.Bet = data.GetLongAttr("BET", 0L);
		this.Max = data.GetLongAttr("MAX", 0L);
	}

	public PlayerStakeEventArgsPrivate(PlayerStakeEventArgsPrivate _Original) : base(_Original)
	{
		this.Check = _Original.Check;
		this.Call = _Original.Call;
		this.Raise = _Original.Raise;
		this.Bet = _Original.Bet;
		this.Max = _Original.Max;
	}

	public bool Check { get; set; }

	public long Call { get; set; }

	public long Raise { get; set; }

	public long Bet { get; set; }

	public long Max { get; set; }

	public override GameEventArgs Clone()
	{
		return new PlayerStakeEventArgsPrivate(this);
	}

	public override void Invoke()
	{
		EventSink.InvokePlayerStakePrivate(this);
	}
}
