/*
 * Animates the opening deal of a blackjack round. It finds the highest place among in-game players
 * flagged MuteAchiviementsOnDeal and, if one exists, delays game events until that seat's second
 * card has been dealt. It then sets the round and deal ID, stacks each hand's bet, and deals in
 * passes. Each pass deals card n of every in-game hand and then the dealer's card n, and the loop
 * repeats while any hand or the dealer has more cards. It ends with one more dealer Deal call,
 * then balance updates and payout checks.
 */
using UnityEngine;

public class BlackjackRoundDeal : Round
{
    private BlackjackStateDealEventArgs m_Args;
    private Blackjack m_Blackjack;

    public BlackjackRoundDeal(BlackjackStateDealEventArgs _Args, Blackjack _Blackjack)
        : base(_Args.DealID)
    {
        this.m_Args = _Args;
        this.m_Blackjack = _Blackjack;
    }

    public override void Start()
    {
        // -1 means no seat asked for muted events; otherwise it holds the highest such place.
        int muteThanPlace = -1;

        if (m_Args.Players != null)
            foreach (PlayerInfo player in m_Args.Players)
            {
                PlayerBlackjack p = m_Blackjack.GetPlayerByPlace<PlayerBlackjack>((player as BlackjackPlayerInfo).Place);
                if (p.InGame() && p.MuteAchiviementsOnDeal)
                {
                    if ((player as BlackjackPlayerInfo).Place > muteThanPlace && p.InGame())
                        muteThanPlace = (player as BlackjackPlayerInfo).Place;
                }
            }

        if (muteThanPlace >= 0)
        {
            EventManager.instance.StartDelayEvents(EventManager.GameEventTypes);
        }


        (m_Blackjack.Session.Table as BlackjackTableInfo).Round = BlackjackTableInfo.RoundType.Deal;
        (m_Blackjack.Session.Table as BlackjackTableInfo).DealID = m_Args.DealID;

        m_Blackjack.ResetActionsForAllPlayers();

        m_Blackjack.DealerAnimator.WaitForChipAnimationsAreDone();

        // After a 0.8 second delay, the stack value display is removed for each in-game seat.
        m_Blackjack.DealerAnimator.Delay(0.8f, false, () =>
        {
            foreach (BlackjackPlayerInfo playerInfo in m_Args.Players)
            {
                PlayerBlackjack p = m_Blackjack.GetPlayerByPlace<PlayerBlackjack>((playerInfo as BlackjackPlayerInfo).Place);
                if (p.InGame())
                    this.m_Blackjack.Miscellaneous.RemoveStackValue(p, false);
            }
        }
        );

        foreach (BlackjackPlayerInfo playerInfo in m_Args.Players)
        {
            PlayerBlackjack p = m_Blackjack.GetPlayerByPlace<PlayerBlackjack>((playerInfo as BlackjackPlayerInfo).Place);
            if (p.InGame())
            {
                // Resets the confirm state before the hand bets are stacked.
                p.SetConfirm(false);

                foreach (BlackjackHandInfo hand in playerInfo.Hands)
                {
                    m_Blackjack.DealerAnimator.Stack(p, hand.Amount, null, null, false, hand.Number);
                }
            }
        }

        m_Blackjack.DealerAnimator.WaitForChipAnimationsAreDone();
        m_Blackjack.DealerAnimator.PrepareToDeal();


        // wait starts true so the first pass always runs; each pass sets it again only if some
        // hand or the dealer has a further card.
        bool wait = true;

        int dealCounter = 0;

        while (wait)
        {
            wait = false;

            for (int i = 0; i < m_Args.Players.Length; i++)
            {
                PlayerBlackjack player = m_Blackjack.GetPlayerByPlace<PlayerBlackjack>((m_Args.Players[i] as BlackjackPlayerInfo).Place);
                if (player.InGame())
                {
                    foreach (var hand in ((BlackjackPlayerInfo)m_Args.Players[i]).Hands)
                    {
                        // The hand state is copied so the deal callback sees this hand's state.
                        BlackjackHandState hState = hand.HandState;

                        if (hand.Cards.Length > dealCounter)
                        {
                            // Points appear once the second card (index 1) lands, so each hand
                            // shows a value only after two cards.
                            bool showPoints = (dealCounter == 1);
                            // Events are released by the callback for the muted seat's second
                            // card. For example, with muteThanPlace 3, only the seat whose
                            // PlaceIndex is 3 does this, on pass 1.
                            bool unmuteEvents = (muteThanPlace == player.PlaceIndex && showPoints);
                            this.m_Blackjack.DealerAnimator.Deal(player, hand.Number, hand.Cards[dealCounter],
                                () =>
                                {
                                    if (showPoints && player.InGame())
                                        this.m_Blackjack.DealerAnimator.SetPoints(player, hand.Number, hState, false, -1, true, false, true);

                                    if (unmuteEvents)
                                        EventManager.instance.StopDelayEvents(EventManager.GameEventTypes);
                                }, false);
                            // For example, with two-card hands and a two-card dealer, pass 0 deals
                            // first cards and sets wait because 2 > 1. Pass 1 deals second cards
                            // and leaves wait false, so the loop ends after two passes.
                            wait = wait || hand.Cards.Length > (dealCounter) + 1;
                        }
                    }
                }
            }

            if (m_Args.Dealer.Length > dealCounter)
            {
                bool showPoints = (dealCounter == 1);
                this.m_Blackjack.DealerAnimator.Deal(null, 0, m_Args.Dealer[dealCounter], () =>
                {
                    if (showPoints)
                    {
                        this.m_Blackjack.DealerAnimator.SetPoints(null, 0, BlackjackHandState.PLAYING, false, -1, false, false, false);
                    }
                }, false);
                wait = wait || m_Args.Dealer.Length > (dealCounter) + 1;
            }

            dealCounter++;
        }

        // One more dealer Deal call with a null card; its callback sets the dealer points to
        // PLAYING.
        this.m_Blackjack.DealerAnimator.Deal(null, 0, null, () =>
        {
            this.m_Blackjack.DealerAnimator.SetPoints(null, 0, BlackjackHandState.PLAYING, false, -1, false, false, false);
        }, false);

        // Balances are copied to the seats before each hand's payout check.
        foreach (BlackjackPlayerInfo playerInfo in m_Args.Players)
        {
            PlayerBlackjack p = m_Blackjack.GetPlayerByPlace<PlayerBlackjack>((playerInfo as BlackjackPlayerInfo).Place);
            if (p.InGame())
            {
                p.Info.DAmount = playerInfo.DAmount;
                foreach (var hand in playerInfo.Hands)
                {
                    p.CheckPayout(hand, false);
                }
            }
        }
    }

    protected override void StopInternal()
    {
    }
}
