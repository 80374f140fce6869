/// <summary>
/// Base of the blackjack events about one player's action at one place (bet, insure, decisions,
/// hit, split, stand, double down). PlaceID counts from 0.
/// </summary>
public abstract class BlackjackPlayerActionEventArgs : GameEventArgs
{
	protected BlackjackPlayerActionEventArgs(ulong _TableID, int _PlaceID, ulong _PlayerID, ulong _EventID) : base(_TableID)
	{
		this.PlaceID = _PlaceID;
		this.PlayerID = _PlayerID;
		this.Id = _EventID;
	}

	public int PlaceID { get; private set; }

	public ulong PlayerID { get; private set; }
}
