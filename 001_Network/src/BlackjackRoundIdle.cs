/*
 * Returns the table to idle: Start sets the round to None, calls ResetActionsForAllPlayers, and
 * resets the dealer animator with a null callback, with nothing to undo on stop.
 */
using Network;

public class BlackjackRoundIdle : Round
{
    private Blackjack m_Blackjack;

    public BlackjackRoundIdle(Blackjack _Blackjack, BlackjackStateIdleEventArgs _Args)
        : base(_Args.DealID)
    {
        this.m_Blackjack = _Blackjack;
    }

    public override void Start()
    {
        (m_Blackjack.Session.Table as BlackjackTableInfo).Round = BlackjackTableInfo.RoundType.None;
        
        this.m_Blackjack.ResetActionsForAllPlayers();
        this.m_Blackjack.DealerAnimator.Reset(null);
    }

    protected override void StopInternal()
    {
    }
}
