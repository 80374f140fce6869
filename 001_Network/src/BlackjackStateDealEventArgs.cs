/// <summary>
/// The deal of a blackjack round: the dealer's cards and the players with their hands (event
/// TYPE="deal").
/// </summary>
public class BlackjackStateDealEventArgs : GameEventArgs
{
	public BlackjackStateDealEventArgs(ulong _TableID, long _DealID, CardInfo[] _Dealer, PlayerInfo[] _Players, ulong _EventID) : base(_TableID)
	{
		this.DealID = _DealID;
		this.Dealer = _Dealer ?? new CardInfo[0];
		this.Players = _Players ?? new PlayerInfo[0];
		this.Id = _EventID;
	}

	public long DealID { get; private set; }

	public CardInfo[] Dealer { get; private set; }

	public PlayerInfo[] Players { get; private set; }

	public override void Invoke()
	{
		EventSink.InvokeBlackjackStateDeal(this);
	}
}
