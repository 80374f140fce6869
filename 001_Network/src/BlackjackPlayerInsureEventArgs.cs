/// <summary>
/// A player took insurance (event TYPE="insure"): Amount is the insurance, DAmount the player's
/// money left.
/// </summary>
public class BlackjackPlayerInsureEventArgs : BlackjackPlayerActionEventArgs
{
	public BlackjackPlayerInsureEventArgs(ulong _TableID, int _PlaceID, ulong _PlayerID, double _Amount, double _DAmount, ulong _EventID)
		: base(_TableID, _PlaceID, _PlayerID, _EventID)
	{
		this.Amount = _Amount;
		this.DAmount = _DAmount;
	}

	public double Amount { get; private set; }

	public double DAmount { get; private set; }

	public override void Invoke()
	{
		EventSink.InvokeBlackjackPlayerInsure(this);
	}
}
