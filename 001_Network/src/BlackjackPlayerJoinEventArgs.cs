/// <summary>
/// A player took a place at a blackjack table (event TYPE="join").
/// </summary>
public class BlackjackPlayerJoinEventArgs : GameEventArgs
{
	public BlackjackPlayerJoinEventArgs(ulong _TableID, PlayerInfo _Player, ulong _EventID) : base(_TableID)
	{
		this.Player = _Player;
		this.Id = _EventID;
	}

	public PlayerInfo Player { get; private set; }

	public override void Invoke()
	{
		EventSink.InvokeBlackjackPlayerJoin(this);
	}
}
