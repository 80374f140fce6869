/// <summary>
/// The insurance phase of a blackjack round, with its time limit and the time left, in seconds
/// (event TYPE="insurance").
/// </summary>
public class BlackjackStateInsureEventArgs : GameEventArgs
{
	public BlackjackStateInsureEventArgs(ulong _TableID, long _DealID, PlayerInfo[] _Players, float _Timeout, float _Countdown, ulong _EventID) : base(_TableID)
	{
		this.DealID = _DealID;
		this.Players = _Players ?? new PlayerInfo[0];
		this.Timeout = _Timeout;
		this.Countdown = _Countdown;
		this.Id = _EventID;
	}

	public long DealID { get; private set; }

	public PlayerInfo[] Players { get; private set; }

	public float Timeout { get; private set; }

	public float Countdown { get; private set; }

	public override void Invoke()
	{
		EventSink.InvokeBlackjackStateInsure(this);
	}
}
