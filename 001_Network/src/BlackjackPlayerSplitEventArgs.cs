/// <summary>
/// A player split hand HandID (event TYPE="split"); Hands are the player's hands after the split.
/// </summary>
public class BlackjackPlayerSplitEventArgs : BlackjackPlayerActionEventArgs
{
	public BlackjackPlayerSplitEventArgs(ulong _TableID, int _PlaceID, ulong _PlayerID, int _HandID, double _DAmount, BlackjackHandInfo[] _Hands, ulong _EventID)
		: base(_TableID, _PlaceID, _PlayerID, _EventID)
	{
		this.HandID = _HandID;
		this.DAmount = _DAmount;
		this.Hands = _Hands ?? new BlackjackHandInfo[0];
	}

	public int HandID { get; private set; }

	public double DAmount { get; private set; }

	public BlackjackHandInfo[] Hands { get; private set; }

	public override void Invoke()
	{
		EventSink.InvokeBlackjackPlayerSplit(this);
	}
}
