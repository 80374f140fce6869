/// <summary>
/// A player left a blackjack table (event TYPE="leave", LeftTable true) or only stood up from the
/// place (TYPE="standup", LeftTable false).
/// </summary>
public class BlackjackPlayerLeaveEventArgs : GameEventArgs
{
	public BlackjackPlayerLeaveEventArgs(ulong _TableID, ulong _PlayerID, bool _LeftTable, ulong _EventID) : base(_TableID)
	{
		this.PlayerID = _PlayerID;
		this.LeftTable = _LeftTable;
		this.Id = _EventID;
	}

	public ulong PlayerID { get; private set; }

	public bool LeftTable { get; private set; }

	public override void Invoke()
	{
		EventSink.InvokeBlackjackPlayerLeave(this);
	}
}
