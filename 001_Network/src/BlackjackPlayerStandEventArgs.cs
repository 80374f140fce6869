/// <summary>
/// A player stood on a hand (event TYPE="stand").
/// </summary>
public class BlackjackPlayerStandEventArgs : BlackjackPlayerActionEventArgs
{
	public BlackjackPlayerStandEventArgs(ulong _TableID, int _PlaceID, ulong _PlayerID, BlackjackHandInfo _Hand, ulong _EventID)
		: base(_TableID, _PlaceID, _PlayerID, _EventID)
	{
		this.Hand = _Hand;
	}

	public BlackjackHandInfo Hand { get; private set; }

	public override void Invoke()
	{
		EventSink.InvokeBlackjackPlayerStand(this);
	}
}
