/// <summary>
/// The results of a blackjack round: the dealer's hand and the players with their payouts (event
/// TYPE="results").
/// </summary>
public class BlackjackStateResultEventArgs : GameEventArgs
{
	public BlackjackStateResultEventArgs(ulong _TableID, long _DealID, BlackjackHandInfo _Dealer, PlayerInfo[] _Players, ulong _EventID) : base(_TableID)
	{
		this.DealID = _DealID;
		this.Dealer = _Dealer;
		this.Players = _Players ?? new PlayerInfo[0];
		this.Id = _EventID;
	}

	public long DealID { get; private set; }

	public BlackjackHandInfo Dealer { get; private set; }

	public PlayerInfo[] Players { get; private set; }

	public override void Invoke()
	{
		EventSink.InvokeBlackjackStateResult(this);
	}
}
