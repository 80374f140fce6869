/*
 * Runs the insurance offer. Start sets the round and deal ID, then in one DealerWait hides the
 * dealer's score and sets its points to PLAYING. It peeks at the dealer card with ViewDealerCard.
 * In a second DealerWait it clears actions, shows the dealer score again, and gives each in-game
 * player's hands their insurance actions with the event's timeout and countdown.
 */
using System.Collections.Generic;
using Network;
using UnityEngine;

public class BlackjackRoundInsurance : Round
{
    private BlackjackStateInsureEventArgs m_Args;
    private Blackjack m_Blackjack;

    public BlackjackRoundInsurance(BlackjackStateInsureEventArgs _Args, Blackjack _Blackjack)
        : base(_Args.DealID)
    {
        this.m_Args = _Args;
        this.m_Blackjack = _Blackjack;
    }

    public override void Start()
    {
        (m_Blackjack.Session.Table as BlackjackTableInfo).Round = BlackjackTableInfo.RoundType.Insurance;
        (m_Blackjack.Session.Table as BlackjackTableInfo).DealID = this.m_Args.DealID;

        this.m_Blackjack.DealerAnimator.DealerWait(() =>
        {
            m_Blackjack.DealerAnimator.EnableScoresVisibilityForHands(new List<BlackjackBaseDealerAnimator.HandDescriptor>() { m_Blackjack.DealerAnimator.DealerHandDesc() }, false);
            m_Blackjack.DealerAnimator.SetPoints(null, 0, BlackjackHandState.PLAYING, false, -1, false, false, false);
            
        });

        this.m_Blackjack.DealerAnimator.ViewDealerCard(null, false, false);
        
        // Queued after ViewDealerCard, so actions appear only after the dealer's card has been
        // viewed.
        this.m_Blackjack.DealerAnimator.DealerWait(() =>
        {
            this.m_Blackjack.ResetActionsForAllPlayers();

            m_Blackjack.DealerAnimator.EnableScoresVisibilityForHands(new List<BlackjackBaseDealerAnimator.HandDescriptor>() { m_Blackjack.DealerAnimator.DealerHandDesc() }, true);

            foreach (BlackjackPlayerInfo player in this.m_Args.Players)
            {
                PlayerBlackjack p = this.m_Blackjack.GetPlayerByPlace<PlayerBlackjack>(player.Place);
                if (p != null && p.InGame())
                {
                    foreach (BlackjackHandInfo hand in player.Hands)
                    {
                        // Unlike UpdatePlayerActions in the bets round, timeout and countdown are
                        // passed here as separate values.
                        p.SetActions(m_Args.DealID, hand.Number, hand.Actions, m_Args.Timeout, m_Args.Countdown);
                    }
                }
            }
        });
    }

    protected override void StopInternal()
    {
    }
}
