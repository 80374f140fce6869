/// <summary>
/// Event data holding the PlayerInfo of a player joining a table; Invoke passes it to
/// EventSink.InvokePlayerJoin.
/// </summary>
public class PlayerJoinEventArgs : GameEventArgs
{
    public PlayerJoinEventArgs(ulong _TableID, PlayerInfo _Player) : base(_TableID)
    {
        Player = _Player;
    }

    public PlayerInfo Player
    {
        get; set;
    }

    public override void Invoke()
    {
        EventSink.InvokePlayerJoin(this);
    }
}
