/// <summary>
/// The dealer checked for blackjack after the insurance phase (event TYPE="check_insurance").
/// </summary>
public class BlackjackStateCheckEventArgs : GameEventArgs
{
	public BlackjackStateCheckEventArgs(ulong _TableID, long _DealID, bool _Blackjack, PlayerInfo[] _Players, CardInfo[] _DealerCards, ulong _EventID) : base(_TableID)
	{
		this.DealID = _DealID;
		this.Blackjack = _Blackjack;
		this.Players = _Players ?? new PlayerInfo[0];
		this.DealerCards = _DealerCards ?? new CardInfo[0];
		this.Id = _EventID;
	}

	public long DealID { get; private set; }

	/// <summary>
	/// True when the dealer has blackjack.
	/// </summary>
	public bool Blackjack { get; private set; }

	public PlayerInfo[] Players { get; private set; }

	public CardInfo[] DealerCards { get; private set; }

	public override void Invoke()
	{
		EventSink.InvokeBlackjackStateCheck(this);
	}
}
