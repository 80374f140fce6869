/// <summary>
/// Event data naming, by ID, a confirmed player at a table; Invoke passes it to
/// EventSink.InvokePlayerConfirmed.
/// </summary>
public class PlayerConfirmedEventArgs : GameEventArgs
{
    public PlayerConfirmedEventArgs(ulong _TableID, ulong _PlayerID) : base(_TableID)
    {
        PlayerID = _PlayerID;
    }

    public ulong PlayerID
    {
        get; set;
    }

    public override void Invoke()
    {
        EventSink.InvokePlayerConfirmed(this);
    }
}
