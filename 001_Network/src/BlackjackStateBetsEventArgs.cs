/// <summary>
/// The betting phase of a blackjack round, with its time limit and the time left, in seconds
/// (event TYPE="bets"). Players is updated by the round as players join and leave.
/// </summary>
public class BlackjackStateBetsEventArgs : GameEventArgs
{
	public BlackjackStateBetsEventArgs(ulong _TableID, long _DealID, bool _Reshuffle, PlayerInfo[] _Players, float _Timeout, float _Countdown, ulong _EventID) : base(_TableID)
	{
		this.DealID = _DealID;
		this.Reshuffle = _Reshuffle;
		this.Players = _Players ?? new PlayerInfo[0];
		this.Timeout = _Timeout;
		this.Countdown = _Countdown;
		this.Id = _EventID;
	}

	public long DealID { get; private set; }

	/// <summary>
	/// True when the shoe was reshuffled before this round.
	/// </summary>
	public bool Reshuffle { get; private set; }

	public PlayerInfo[] Players { get; set; }

	public float Timeout { get; private set; }

	public float Countdown { get; private set; }

	public override void Invoke()
	{
		EventSink.InvokeBlackjackStateBets(this);
	}
}
