/// <summary>
/// Carries a table's player bets and hands itself to EventSink.InvokePlayerBets on Invoke. A null
/// bets array is replaced by an empty one, so Bets is never null.
/// </summary>
public class PlayerBetsEventArgs : GameEventArgs
{
    public PlayerBetsEventArgs(ulong _TableID, PlayerBetInfo[] _Bets)
        : base(_TableID)
    {
        if (_Bets != null)
        {
            Bets = _Bets;
        }
        else
        {
            Bets = new PlayerBetInfo[0];
        }

    }

    public PlayerBetInfo[] Bets
    {
        get; private set;
    }

    public override void Invoke()
    {
        EventSink.InvokePlayerBets(this);
    }
}
