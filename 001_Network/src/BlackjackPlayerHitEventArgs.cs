/// <summary>
/// A player hit and got a card (event TYPE="hit").
/// </summary>
public class BlackjackPlayerHitEventArgs : BlackjackPlayerActionEventArgs
{
	public BlackjackPlayerHitEventArgs(ulong _TableID, ulong _PlayerID, int _PlaceID, BlackjackHandInfo _Hand, CardInfo _Card, ulong _EventID)
		: base(_TableID, _PlaceID, _PlayerID, _EventID)
	{
		this.Hand = _Hand;
		this.Card = _Card;
	}

	public BlackjackHandInfo Hand { get; private set; }

	public CardInfo Card { get; private set; }

	public override void Invoke()
	{
		EventSink.InvokeBlackjackPlayerHit(this);
	}
}
