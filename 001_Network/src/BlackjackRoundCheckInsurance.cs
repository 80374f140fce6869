/*
 * Plays the dealer's hole-card check after the insurance round. Start sets the round and deal ID,
 * copies balances to the seats, and notes whether any hand carries insurance. It then reveals the
 * dealer card through ViewDealerCard. With a dealer blackjack the closed card is set and opened
 * and points show BJ; otherwise points show PLAYING. Both branches settle insurance through
 * CheckPayouts and then call Stop after a DealerWait, and StopInternal shows the hand scores
 * again.
 */
using Network;

public class BlackjackRoundCheckInsurance : Round
{
    private BlackjackStateCheckEventArgs m_Args;
    private Blackjack m_Blackjack;

    /// <summary>
    /// True when at least one hand in the event has insurance greater than 0; StopInternal then
    /// adds a WaitForDecision.
    /// </summary>
    private bool m_ShouldHavePayouts;

    public BlackjackRoundCheckInsurance(BlackjackStateCheckEventArgs _Args, Blackjack _Blackjack)
        : base(_Args.DealID)
    {
        this.m_Args = _Args;
        this.m_Blackjack = _Blackjack;
    }

    public override void Start()
    {
        // Game events are delayed during the reveal; each branch of the ViewDealerCard callback
        // stops the delay again.
        EventManager.instance.StartDelayEvents(EventManager.GameEventTypes);

        (this.m_Blackjack.Session.Table as BlackjackTableInfo).Round = BlackjackTableInfo.RoundType.CheckInsurance;
        (this.m_Blackjack.Session.Table as BlackjackTableInfo).DealID = this.m_Args.DealID;

        this.m_Blackjack.ResetActionsForAllPlayers();

        this.m_Blackjack.Miscellaneous.RemoveInsuranceBalloon();

        m_Blackjack.DealerAnimator.WaitForChipAnimationsAreDone();
        foreach (BlackjackPlayerInfo player in this.m_Args.Players)
        {
            PlayerBlackjack p = this.m_Blackjack.GetPlayerByPlace<PlayerBlackjack>(player.Place);
            if (p != null)
            {
                p.Info.DAmount = player.DAmount;
            }
        }

        // The scan ends at the first insured hand found, because one is enough to set the flag.
        foreach (BlackjackPlayerInfo player in this.m_Args.Players)
        {
            foreach (BlackjackHandInfo hand in player.Hands)
            {
                if (hand.Insurance > 0)
                {
                    m_ShouldHavePayouts = true;
                }
                if (m_ShouldHavePayouts)
                {
                    break;
                }
            }
            if (m_ShouldHavePayouts)
            {
                break;
            }
        }

        this.m_Blackjack.DealerAnimator.ViewDealerCard(() =>
        {
            if (this.m_Args.Blackjack)
            {
                if (this.m_Args.Blackjack)
                {
                    // Each non-Ace dealer card becomes the closed card. For example, a dealer
                    // holding Ace and King gets King as the card to open.
                    foreach (CardInfo c in this.m_Args.DealerCards)
                        if (c.Value != CardValue.Ace)
                            this.m_Blackjack.DealerAnimator.SetClosedDealerCard(c);
                }

                this.m_Blackjack.DealerAnimator.OpenDealerCard(() =>
                {
                    EventManager.instance.StopDelayEvents(EventManager.GameEventTypes);
                    this.m_Blackjack.DealerAnimator.WaitForDecision();
                    this.m_Blackjack.DealerAnimator.DealerWait(() =>
                    {
                        this.m_Blackjack.DealerAnimator.SetPoints(null, 0, BlackjackHandState.BJ, false, -1, true, false, true);
                        this.CheckPayouts();
                        m_Blackjack.DealerAnimator.DealerWait(this.Stop);
                    });
                },
                false);
            }
            else
                this.m_Blackjack.DealerAnimator.DealerWait(() =>
                {
                    EventManager.instance.StopDelayEvents(EventManager.GameEventTypes);
                    this.m_Blackjack.DealerAnimator.SetPoints(null, 0, BlackjackHandState.PLAYING, false, -1, false, false, true);
                    this.CheckPayouts();
                    m_Blackjack.DealerAnimator.DealerWait(this.Stop);
                });
        },
        false, true);

        // CheckPayout is called for every hand of every seated player, without the InGame check
        // that CheckPayouts applies.
        foreach (BlackjackPlayerInfo player in this.m_Args.Players)
        {
            PlayerBlackjack p = this.m_Blackjack.GetPlayerByPlace<PlayerBlackjack>(player.Place);
            if (p != null)
            {
                foreach (BlackjackHandInfo hand in player.Hands)
                {
                    p.CheckPayout(hand, false);
                }
            }
        }
    }

    /// <summary>
    /// Settles insurance for each hand, skipping seats that are missing or not in game and players
    /// with no hands.
    /// </summary>
    private void CheckPayouts()
    {
        foreach (BlackjackPlayerInfo player in this.m_Args.Players)
        {
            PlayerBlackjack p = this.m_Blackjack.GetPlayerByPlace<PlayerBlackjack>(player.Place);

            if (p == null || !p.InGame() || player.Hands == null)
            {
                continue;
            }

            foreach (BlackjackHandInfo hand in player.Hands)
                p.CheckInsurance(hand, null);
        }
    }

    protected override void StopInternal()
    {
        m_Blackjack.DealerAnimator.DealerWait(() =>
        {
            m_Blackjack.DealerAnimator.EnableScoresVisibilityForHands(null, true);
        });

        // The extra WaitForDecision is added only when some hand carried insurance.
        if (m_ShouldHavePayouts)
        {
            m_Blackjack.DealerAnimator.WaitForDecision();
        }
    }
}
