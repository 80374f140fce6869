/// <summary>
/// A player's bet on one hand (event TYPE="bet"): Amount is the bet, DAmount the player's money
/// left, Confirmed true once the player confirmed the bets.
/// </summary>
public class BlackjackPlayerBetEventArgs : BlackjackPlayerActionEventArgs
{
	public BlackjackPlayerBetEventArgs(ulong _TableID, long _DealID, int _PlaceID, ulong _PlayerID, int _HandID, double _Amount, double _DAmount, bool _Confirmed, ulong _EventID)
		: base(_TableID, _PlaceID, _PlayerID, _EventID)
	{
		this.DealID = _DealID;
		this.HandID = _HandID;
		this.Amount = _Amount;
		this.DAmount = _DAmount;
		this.Confirmed = _Confirmed;
	}

	public long DealID { get; private set; }

	public int HandID { get; private set; }

	public double Amount { get; private set; }

	public double DAmount { get; private set; }

	public bool Confirmed { get; private set; }

	public override void Invoke()
	{
		EventSink.InvokeBlackjackPlayerBet(this);
	}
}
