/// <summary>
/// The blackjack table waits for players (event TYPE="idle").
/// </summary>
public class BlackjackStateIdleEventArgs : GameEventArgs
{
	public BlackjackStateIdleEventArgs(ulong _TableID, ulong _EventID, long _DealID) : base(_TableID)
	{
		this.Id = _EventID;
		this.DealID = _DealID;
	}

	public long DealID { get; private set; }

	public override void Invoke()
	{
		EventSink.InvokeBlackjackStateIdle(this);
	}
}
