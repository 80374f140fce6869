/// <summary>
/// The account's player at a poker table moved from one phase to another. Raised on the client by
/// PlayerManualPoker, never pushed by the server.
/// </summary>
public class PlayerPhaseChangedEventArgs : GameEventArgs
{
	public PlayerPhaseChangedEventArgs(PokerPlayerPhase _PrevPhase, PokerPlayerPhase _NewPhase, ulong _TableID, bool _Replay) : base(_TableID)
	{
		this.PrevPhase = _PrevPhase;
		this.NewPhase = _NewPhase;
		this.Replay = _Replay;
	}

	public PokerPlayerPhase PrevPhase { get; private set; }

	public PokerPlayerPhase NewPhase { get; private set; }

	public override void Invoke()
	{
		EventSink.InvokePlayerPhaseChanged(this);
	}
}
