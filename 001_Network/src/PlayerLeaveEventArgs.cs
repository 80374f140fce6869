/// <summary>
/// Event data naming, by ID, a player leaving a table; Invoke passes it to
/// EventSink.InvokePlayerLeave.
/// </summary>
public class PlayerLeaveEventArgs : GameEventArgs
{
    public PlayerLeaveEventArgs(ulong _TableID, ulong _PlayerID) : base(_TableID)
    {
        PlayerID = _PlayerID;
    }

    public ulong PlayerID
    {
        get; set;
    }

    public override void Invoke()
    {
        EventSink.InvokePlayerLeave(this);
    }
}
