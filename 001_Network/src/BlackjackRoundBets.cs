/*
 * Runs the client side of a finished deal and the move into the next betting phase. Start
 * subscribes to join, leave and bets-state events. With no result it goes straight to Bets;
 * otherwise DealerDeal animates the dealer's final hand, then a chat line is posted and Payout
 * settles each hand. While m_PayoutInProgess is set, Update checks the in-game players until none
 * has a payout outstanding, then clears the table and calls Bets. Bets resets the table, offers
 * the local player a rebuy when below the minimum bet, and shows betting actions. StopInternal
 * removes the subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Network;

public class BlackjackRoundBets : Round
{
    /// <summary>
    /// Bets-state arguments from the constructor; the join and leave handlers replace its Players
    /// array, so Update and Bets see the current seating.
    /// </summary>
    private BlackjackStateBetsEventArgs m_Args;
    /// <summary>
    /// Newest bets state that arrived before the table reached the Bets round; Bets prefers it over
    /// m_Args, so the actions and countdown shown are the latest ones.
    /// </summary>
    private BlackjackStateBetsEventArgs m_ModifiedArgs;
    private Blackjack m_Blackjack;
    /// <summary>
    /// May be null, which makes Start skip the dealer reveal and payout and go directly to Bets.
    /// </summary>
    private BlackjackStateResultEventArgs m_Result;

    /// <summary>
    /// Set by Payout and cleared once no payout is outstanding; Update does nothing while it is
    /// false.
    /// </summary>
    private bool m_PayoutInProgess;

    public BlackjackRoundBets(BlackjackStateBetsEventArgs _Args, BlackjackStateResultEventArgs _Result, Blackjack _Blackjack)
        : base(_Args.DealID)
    {
        this.m_Args = _Args;
        this.m_Blackjack = _Blackjack;
        this.m_Result = _Result;
    }

    public override void Update()
    {
        if (this.m_PayoutInProgess)
        {
            // Any single in-game seat with a nonzero PayoutRequested keeps the payout phase open,
            // so the scan stops at the first one found.
            bool pending = false;
            foreach (PlayerInfo player in this.m_Args.Players)
            {
                PlayerBlackjack playerBlackjack = this.m_Blackjack.GetPlayerByPlace<PlayerBlackjack>((player as BlackjackPlayerInfo).Place);
                if (playerBlackjack.InGame() && playerBlackjack.PayoutRequested != 0)
                {
                    pending = true;
                    break;
                }
            }

            if (!pending)
            {
                // The flag is cleared before ClearTable, so later Update calls cannot schedule a
                // second ClearTable and Bets while the table is clearing.
                this.m_PayoutInProgess = false;
                this.m_Blackjack.ClearTable(() => this.Bets());
            }
        }
    }

    public override void Start()
    {
        EventManager.instance.StopDelayEvents(EventManager.GameEventTypes);
        (this.m_Blackjack.Session.Table as BlackjackTableInfo).Round = BlackjackTableInfo.RoundType.Result;

        // These subscriptions are paired with removals in StopInternal; delegate removal matches
        // on target and method, so the new delegate objects there still unsubscribe these
        // handlers.
        EventSink.BlackjackPlayerJoin += new BlackjackPlayerJoinEventHandler(this.EventSink_PlayerJoin);
        EventSink.BlackjackPlayerLeave += new BlackjackPlayerLeaveEventHandler(this.EventSink_PlayerLeave);
        EventSink.BlackjackStateBets += new BlackjackStateBetsEventHandler(this.EventSink_StateBets);

        m_Blackjack.DealerAnimator.DealerWait(() =>
        {
            m_Blackjack.DealerAnimator.EnableScoresVisibilityForHands(null, false);
        });

        // Without a result there is nothing to reveal or pay, so the round goes straight to
        // betting.
        if (this.m_Result == null)
        {
            this.Bets();
        }
        else
        {
            // Game events are delayed during the dealer reveal and payout; Bets stops the delay
            // again.
            EventManager.instance.StartDelayEvents(EventManager.GameEventTypes);

            this.DealerDeal(this.m_Result.Dealer, () =>
            {
                m_Blackjack.AddChatText(new ChatText() { Text = Utility.StringFormat(Language.Get("POKER_CHAT_DEALER"), DateTime.Now.ToShortTimeString(), m_Result.Dealer.GetLocalizedValueStr(), m_Result.Dealer.GetLocalizedCardsStr()) });

                this.Payout(this.m_Result.Players);
            });
        }
    }

    protected override void StopInternal()
    {
        // If the round stops before Bets has set the Bets round, player info and the table are
        // hard reset, so no payout state carries over into the next round.
        if ((this.m_Blackjack.Session.Table as BlackjackTableInfo).Round != BlackjackTableInfo.RoundType.Bets)
        {
            this.ResetPlayersInfo(this.m_Args);
            this.m_Blackjack.HardReset();
        }

        // Clears the table-wide flag that DealerDeal sets.
        this.m_Blackjack.PayoutInProgrerss = false;

        EventSink.BlackjackPlayerJoin -= new BlackjackPlayerJoinEventHandler(this.EventSink_PlayerJoin);
        EventSink.BlackjackPlayerLeave -= new BlackjackPlayerLeaveEventHandler(this.EventSink_PlayerLeave);
        EventSink.BlackjackStateBets -= new BlackjackStateBetsEventHandler(this.EventSink_StateBets);
    }

    /// <summary>
    /// Sets the table-wide payout flag and clears actions. Dealer cards are animated only when the
    /// server's dealer hand is non-empty and does not match the displayed one (checked by
    /// CardsAreValid). _OnFinish runs after that animation, or immediately when there is nothing to
    /// animate.
    /// </summary>
    private void DealerDeal(BlackjackHandInfo _Dealer, Action _OnFinish)
    {
        this.m_Blackjack.PayoutInProgrerss = true;
        this.m_Blackjack.ResetActionsForAllPlayers();

        // Player states are reset to None through the dealer animator's DealerWait callback rather
        // than directly.
        this.m_Blackjack.DealerAnimator.DealerWait(this.ResetPlayerStates);

        if (_Dealer.Cards != null && _Dealer.Cards.Length > 0 && !m_Blackjack.DealerAnimator.CardsAreValid(m_Blackjack.DealerAnimator.DealerHandDesc(), new List<CardInfo>(_Dealer.Cards)))
            m_Blackjack.DealerAnimator.DealDiff(null, 0, _Dealer.Cards, () =>
            {
                // A BUST hand state makes SetPoints show the dealer's points as busted.
                var isDealerBusted = _Dealer.HandState == BlackjackHandState.BUST;
                m_Blackjack.DealerAnimator.SetPoints(null, 0, _Dealer.HandState, true, -1, isDealerBusted, false, false);
                m_Blackjack.DealerAnimator.WaitForDecision();
                if (_OnFinish != null)
                {
                    _OnFinish();
                }
            }, false);
        else if (_OnFinish != null)
        {
            _OnFinish();
        }
    }

    /// <summary>
    /// Sets the state of every in-game player to None; players not in game keep their state.
    /// </summary>
    private void ResetPlayerStates()
    {
        foreach (PlayerBlackjack player in this.m_Blackjack.Players)
        {
            if (player.InGame())
            {
                player.SetPlayerState(BlackjackPlayerAction.None);
            }
        }
    }

    /// <summary>
    /// Counts the hands for which CheckPayout returned true. Only those leave work for Update to
    /// wait on. For example, if two seats have one hand each and neither requests a payout, cnt
    /// stays 0 and Bets starts here.
    /// </summary>
    private void Payout(PlayerInfo[] _Players)
    {
        this.m_PayoutInProgess = true;
        this.m_Blackjack.ResetActionsForAllPlayers();

        int cnt = 0;

        foreach (BlackjackPlayerInfo player in _Players)
        {
            PlayerBlackjack bjPlayer = this.m_Blackjack.GetPlayerByPlace<PlayerBlackjack>(player.Place);

            if (!bjPlayer.InGame())
            {
                continue;
            }

            // The server's balance is copied to the seat before the payout checks that run for its
            // hands.
            bjPlayer.Info.DAmount = player.DAmount;

            foreach (BlackjackHandInfo playerHand in player.Hands)
            {
                // The lambda captures this per-hand local, so each completion callback reports its
                // own hand.
                BlackjackHandInfo bjHand = playerHand;

                bool requested = bjPlayer.CheckPayout(bjHand, false, () =>
                {
                    // A chat win line appears only when the payout exceeds the stake. For example,
                    // Amount 10 with Payout 20 posts a line, while Payout 10 or 0 posts nothing.
                    if (bjHand.Payout > bjHand.Amount)
                        this.m_Blackjack.AddChatText(new ChatText() { Text = Utility.StringFormat(Language.Get("POKER_CHAT_PLAYER_WON"), DateTime.Now.ToShortTimeString(), bjPlayer.BjInfo.Nick, bjHand.Payout.ToString("C", Utility.CurrencyFormatInfo), bjHand.GetLocalizedValueStr(), bjHand.GetLocalizedCardsStr()) });
                });

                if (requested)
                    cnt++;
            }
        }

        if (cnt == 0)
        {
            this.m_PayoutInProgess = false;
            this.m_Blackjack.ClearTable(() => this.Bets());
        }
    }

    /// <summary>
    /// Clears the previous deal's visuals and flags, resets each seat from _Args, and sets dealer
    /// points back to NONE.
    /// </summary>
    private void Reset(BlackjackStateBetsEventArgs _Args)
    {
        this.m_Blackjack.Miscellaneous.RemoveNextRoundLabel();
        this.m_Blackjack.ShowPlace(false);
        this.m_Blackjack.PayoutInProgrerss = false;
        // No continuation is passed here, unlike the ClearTable calls in Update and Payout that
        // lead into Bets.
        this.m_Blackjack.ClearTable(null);
        this.m_Blackjack.ResetActionsForAllPlayers();
        this.ResetPlayersInfo(_Args);
        this.m_Blackjack.DealerAnimator.SetPoints(null, 0, BlackjackHandState.NONE, false, -1, false, false, false);
        this.m_Blackjack.Miscellaneous.RemoveInsuranceBalloon();
    }

    /// <summary>
    /// Resets in-game player states to None, then resets each seated in-game player from its entry
    /// in _Args.
    /// </summary>
    private void ResetPlayersInfo(BlackjackStateBetsEventArgs _Args)
    {
        this.ResetPlayerStates();

        foreach (BlackjackPlayerInfo player in _Args.Players)
        {
            PlayerBlackjack p = this.m_Blackjack.GetPlayerByPlace<PlayerBlackjack>(player.Place);

            if (p.InGame())
            {
                p.Reset(player);
            }
        }
    }

    private void Bets()
    {
        // Uses a bets state that arrived during payout (stored by EventSink_StateBets) if there is
        // one.
        var bjArgs = this.m_ModifiedArgs == null ? this.m_Args : m_ModifiedArgs;

        EventManager.instance.StopDelayEvents(EventManager.GameEventTypes);

        m_Blackjack.AddChatText(new ChatText() { Text = Language.Get("POKER_TUTORIAL_TIP_36") });

        // Clears the flag so that a Bets call reached directly from Start is handled the same as
        // one reached after payout.
        this.m_PayoutInProgess = false;

        (this.m_Blackjack.Session.Table as BlackjackTableInfo).Round = BlackjackTableInfo.RoundType.Bets;
        (this.m_Blackjack.Session.Table as BlackjackTableInfo).DealID = this.m_Args.DealID;

        this.Reset(bjArgs);

        // Null when the local account has no seat or the seat is not a manual player, which skips
        // the rebuy offer.
        PlayerManualBlackjack mp = this.m_Blackjack.GetPlayerByID(Account.instance.ID) as PlayerManualBlackjack;

        // The rebuy dialog opens only for a local player who is staying and whose balance is below
        // the category's MinBet. For example, MinBet 5 with DAmount 3 opens it.
        if (mp != null && !mp.Leave && mp.BjInfo.DAmount < (this.m_Blackjack.Session.Table as BlackjackTableInfo).Category.MinBet)
        {
            UIDialogChipsBuyInGame.Instantiate(this.m_Blackjack, this.m_Blackjack.Session.Table, this.m_Blackjack, (long _Amount, bool _AutoRebuyEnabled) =>
            {
                // The player's auto-rebuy choice is stored on the session before the pay-in packet
                // is sent.
                this.m_Blackjack.Session.AutoRebuyEnabled = _AutoRebuyEnabled;

                GameClient.instance.Send(new Network.Packets.BlackjackPayInTable(this.m_Blackjack.Session.Table.ID, _Amount, _AutoRebuyEnabled, () =>
                {
                    // Deposit was successful. Nothing to do.
                }, () =>
                {
                    // On a failed pay-in, the processing overlay is removed and an error dialog is
                    // shown.
                    UIProcessing.DestroyInstance();

                    UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_PACKET_GET_TRANSFER_LIMIT"), true, UIDialog.BehaviourType.HideIfHidden, false);
                }));

                // This info dialog is shown as soon as the packet is sent, without waiting for the
                // server's reply.
                UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("GENERAL_INFO"), Language.Get("DIALOG_CHIPS_ADDINGAME_INFO"), true, UIDialog.BehaviourType.HideIfHidden, true);

            }, () =>
            {

            }, this.m_Blackjack.Session.AutoRebuyEnabled, this.m_Blackjack.ManualPlayer.PlaceIndex);
        }

        // The false argument updates every in-game player, not only those with active actions.
        this.UpdatePlayerActions(bjArgs, false);
    }

    /// <summary>
    /// Gives each hand of the matching in-game players its actions, passing the event's countdown
    /// as both time values. With _UpdateOnlyActiveHands set, players whose Actions are None are
    /// skipped.
    /// </summary>
    private void UpdatePlayerActions(BlackjackStateBetsEventArgs _Args, bool _UpdateOnlyActiveHands)
    {
        float countDown = _Args.Countdown;

        foreach (BlackjackPlayerInfo player in _Args.Players)
        {
            PlayerBlackjack p = this.m_Blackjack.GetPlayerByPlace<PlayerBlackjack>(player.Place);

            if (p.InGame() && (!_UpdateOnlyActiveHands || p.Actions != BlackjackPlayerAction.None))
            {
                foreach (BlackjackHandInfo hand in player.Hands)
                {
                    p.SetActions(_Args.DealID, hand.Number, hand.Actions, countDown, countDown);
                }
            }
        }
    }

    /// <summary>
    /// Ignores other tables. It drops null entries and any existing entry with the same ID before
    /// appending, so a rejoin replaces the old entry instead of adding a second one.
    /// </summary>
    private void EventSink_PlayerJoin(BlackjackPlayerJoinEventArgs _Args)
    {
        if (_Args.TableID != this.m_Args.TableID)
        {
            return;
        }

        List<PlayerInfo> players = new List<PlayerInfo>(this.m_Args.Players);

        players.RemoveAll(_P => _P == null || _P.ID == _Args.Player.ID);

        players.Add(_Args.Player);

        this.m_Args.Players = players.ToArray();
    }

    /// <summary>
    /// Ignores other tables and removes the leaving player's entry and any null entries.
    /// </summary>
    private void EventSink_PlayerLeave(BlackjackPlayerLeaveEventArgs _Args)
    {
        if (_Args.TableID != this.m_Args.TableID)
        {
            return;
        }

        List<PlayerInfo> players = new List<PlayerInfo>(this.m_Args.Players);

        players.RemoveAll(_P => _P == null || _P.ID == _Args.PlayerID);

        this.m_Args.Players = players.ToArray();
    }

    /// <summary>
    /// In the Bets round, a bets update refreshes only players who already have actions; earlier,
    /// it is kept for Bets to use.
    /// </summary>
    private void EventSink_StateBets(BlackjackStateBetsEventArgs _Args)
    {
        if ((this.m_Blackjack.Session.Table as BlackjackTableInfo).Round == BlackjackTableInfo.RoundType.Bets)
            this.UpdatePlayerActions(_Args, true);
        else
            m_ModifiedArgs = _Args;
    }
}
