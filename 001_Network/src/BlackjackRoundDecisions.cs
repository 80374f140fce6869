/// <summary>
/// Marks the table round as Decisions and records the event's deal ID when started; it keeps its
/// arguments but does no animation and no cleanup.
/// </summary>
public class BlackjackRoundDecisions : Round
{
    private Blackjack m_Blackjack;
    private BlackjackPlayerDecisionEventArgs m_Args;

    public BlackjackRoundDecisions(Blackjack _Blackjack, BlackjackPlayerDecisionEventArgs _Args)
        : base(_Args.DealID)
    {
        this.m_Blackjack = _Blackjack;
        this.m_Args = _Args;
    }

    public override void Start()
    {
        (m_Blackjack.Session.Table as BlackjackTableInfo).Round = BlackjackTableInfo.RoundType.Decisions;
        (m_Blackjack.Session.Table as BlackjackTableInfo).DealID = m_Args.DealID;
    }

    protected override void StopInternal()
    {
    }
}
