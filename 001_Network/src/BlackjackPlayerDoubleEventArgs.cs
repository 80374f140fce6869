/// <summary>
/// A player doubled down on a hand and got one card (event TYPE="doubledown").
/// </summary>
public class BlackjackPlayerDoubleEventArgs : BlackjackPlayerActionEventArgs
{
	public BlackjackPlayerDoubleEventArgs(ulong _TableID, int _PlaceID, ulong _PlayerID, BlackjackHandInfo _Hand, CardInfo _Card, double _DAmount, ulong _EventID)
		: base(_TableID, _PlaceID, _PlayerID, _EventID)
	{
		this.Hand = _Hand;
		this.Card = _Card;
		this.DAmount = _DAmount;
	}

	public BlackjackHandInfo Hand { get; private set; }

	public CardInfo Card { get; private set; }

	public double DAmount { get; private set; }

	public override void Invoke()
	{
		EventSink.InvokeBlackjackPlayerDouble(this);
	}
}
