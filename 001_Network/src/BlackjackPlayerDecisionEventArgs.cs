/// <summary>
/// A player must decide on a hand (event TYPE="decisions"), with the time limit and the time left,
/// in seconds.
/// </summary>
public class BlackjackPlayerDecisionEventArgs : BlackjackPlayerActionEventArgs
{
	public BlackjackPlayerDecisionEventArgs(ulong _TableID, int _PlaceID, ulong _PlayerID, double _DAmount, float _Timeout, float _Countdown, long _DealID, BlackjackHandInfo _Hand, ulong _EventID)
		: base(_TableID, _PlaceID, _PlayerID, _EventID)
	{
		this.DAmount = _DAmount;
		this.Timeout = _Timeout;
		this.Countdown = _Countdown;
		this.DealID = _DealID;
		this.Hand = _Hand;
	}

	public double DAmount { get; private set; }

	public float Timeout { get; private set; }

	public float Countdown { get; private set; }

	public long DealID { get; private set; }

	public BlackjackHandInfo Hand { get; private set; }

	public override void Invoke()
	{
		EventSink.InvokeBlackjackPlayerDecision(this);
	}
}
