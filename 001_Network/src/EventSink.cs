/*
 * Routes game, account and table notifications from the code that raises them to any number of
 * listeners, through static events grouped by topic. Each event has one InvokeX method. Outside
 * code can only add or remove handlers, because the event keyword keeps raising inside this class.
 * Every InvokeX copies the delegate to a local, checks it for null and calls it with the arguments
 * unchanged. Events are independent: raising one never raises another, so a listener that wants
 * both a topic's public and private versions must subscribe to both.
 */
using System;

/// <summary>
/// The game's event hub: one static event per kind of event, raised by InvokeX on the main thread
/// (GameClient runs the parsers' actions in Update; tables play their buffered events from
/// EventBuffer). Subscribers add and remove their handlers with += and -=. A handler that throws
/// stops the handlers after it; GameClient logs the exception.
/// </summary>
public static class EventSink
{
	#region Connection

	/// <summary>
	/// The connection events without arguments tell listeners only that the event happened; any
	/// state they need must be read from somewhere else.
	/// </summary>
	public static event ConnectionSuccessEventHandler ConnectionSuccess;

	public static event ConnectionFailedEventHandler ConnectionFailed;

	public static event DisconnectedFromServerEventHandler DisconnectedFromServer;

	public static event ConnectionStateEventHandler ConnectionState;

	public static event ReconnectEventHandler Reconnect;

	/// <summary>
	/// Copying the event into a local means the null check and the call see the same delegate.
	/// Delegates are immutable, so a handler removed with -= between those two lines, or while
	/// earlier handlers are running, is still called this once. With no subscribers the field is
	/// null and the call is skipped, so raising an event nobody listens to neither throws nor does
	/// anything.
	/// </summary>
	public static void InvokeConnectionSuccess()
	{
		ConnectionSuccessEventHandler handler = ConnectionSuccess;
		if (handler != null)
		{
			handler();
		}
	}

	public static void InvokeConnectionFailed()
	{
		ConnectionFailedEventHandler handler = ConnectionFailed;
		if (handler != null)
		{
			handler();
		}
	}

	public static void InvokeDisconnectedFromServer()
	{
		DisconnectedFromServerEventHandler handler = DisconnectedFromServer;
		if (handler != null)
		{
			handler();
		}
	}

	/// <summary>
	/// _Args is passed without a null check, and every handler receives the same object. A handler
	/// that changes it changes what later handlers see.
	/// </summary>
	public static void InvokeConnectionState(ConnectionStateEventArgs _Args)
	{
		ConnectionStateEventHandler handler = ConnectionState;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	/// <summary>
	/// Reconnect and ConnectionState carry their own args types, unlike the three events above.
	/// Their handlers therefore cannot be shared with the argument-less connection events.
	/// </summary>
	public static void InvokeReconnect(ReconnectEventArgs _Args)
	{
		ReconnectEventHandler handler = Reconnect;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	#endregion

	#region Account

	/// <summary>
	/// Being static, each event keeps a reference to every subscribed handler's target object. An
	/// object that subscribes therefore keeps being called, and stays reachable, until it
	/// unsubscribes. Every += needs a matching -= before the subscriber is thrown away.
	/// </summary>
	public static event BalanceUpdateEventHandler BalanceUpdate;

	public static event ProfileUpdateEventHandler ProfileUpdate;

	public static event StatsUpdatedEventHandler StatsUpdated;

	public static event LevelEarnedEventHandler LevelEarned;

	public static event AchievementGotEventHandler AchievementGot;

	public static event FriendStatusChangedEventHandler FriendStatusChanged;

	public static event CollectionStateUpdatedEventHandler CollectionStateUpdated;

	public static event PurchaseSuccessEventHandler PurchaseSuccess;

	public static event PurchaseFailedEventHandler PurchaseFailed;

	/// <summary>
	/// Handlers run in the order they were added. Adding the same method twice calls it twice per
	/// raise, and one -= removes only the last added copy.
	/// </summary>
	public static void InvokeBalanceUpdate(BalanceUpdateEventsArgs _Args)
	{
		BalanceUpdateEventHandler handler = BalanceUpdate;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeProfileUpdate(ProfileUpdateEventsArgs _Args)
	{
		ProfileUpdateEventHandler handler = ProfileUpdate;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeStatsUpdated(StatsUpdatedEventArgs _Args)
	{
		StatsUpdatedEventHandler handler = StatsUpdated;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeLevelEarned(LevelEarnedEventArgs _Args)
	{
		LevelEarnedEventHandler handler = LevelEarned;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeAchievementGot(AchievementGotEventArgs _Args)
	{
		AchievementGotEventHandler handler = AchievementGot;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeFriendStatusChanged(FriendStatusChangedEventArgs _Args)
	{
		FriendStatusChangedEventHandler handler = FriendStatusChanged;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeCollectionStateUpdated(CollectionStateUpdatedEventArgs _Args)
	{
		CollectionStateUpdatedEventHandler handler = CollectionStateUpdated;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	/// <summary>
	/// Purchase success and failure share PurchaseEventArgs but are separate events, so a listener
	/// that needs the outcome of a purchase must subscribe to both.
	/// </summary>
	public static void InvokePurchaseSuccess(PurchaseEventArgs _Args)
	{
		PurchaseSuccessEventHandler handler = PurchaseSuccess;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokePurchaseFailed(PurchaseEventArgs _Args)
	{
		PurchaseFailedEventHandler handler = PurchaseFailed;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	#endregion

	#region User events

	public static event BoughtChipsEventHandler BoughtChips;

	public static event BoughtGoldEventHandler BoughtGold;

	public static event BoughtLotteryTicketsEventHandler BoughtLotteryTickets;

	public static event TournamentWinEventHandler TournamentWin;

	public static event WeeklyTournamentFinishedEventHandler WeeklyTournamentFinished;

	public static event MessageEnqueueEventHandler MessageEnqueue;

	/// <summary>
	/// The purchase events for chips, gold and lottery tickets each have their own handler and args
	/// types; a listener for any purchase subscribes to each one it cares about.
	/// </summary>
	public static void InvokeBoughtChips(BoughtChipsEventArgs _Args)
	{
		BoughtChipsEventHandler handler = BoughtChips;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeBoughtGold(BoughtGoldEventArgs _Args)
	{
		BoughtGoldEventHandler handler = BoughtGold;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeBoughtLotteryTickets(BoughtLotteryTicketsEventArgs _Args)
	{
		BoughtLotteryTicketsEventHandler handler = BoughtLotteryTickets;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeTournamentWin(TournamentWinEventArgs _Args)
	{
		TournamentWinEventHandler handler = TournamentWin;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeWeeklyTournamentFinished(WeeklyTournamentFinishedEventArgs _Args)
	{
		WeeklyTournamentFinishedEventHandler handler = WeeklyTournamentFinished;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	/// <summary>
	/// Raises MessageEnqueue with MessageReceiveEventArgs; subscribers to MessageEnqueue must take
	/// that args type.
	/// </summary>
	public static void InvokeMessageEnqueue(MessageReceiveEventArgs _Args)
	{
		MessageEnqueueEventHandler handler = MessageEnqueue;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	#endregion

	#region Play now

	public static event PlayNowEventHandler PlayNow;

	public static event PlayNowTournamentEventHandler PlayNowTournament;

	public static event PlayNowFailedEventHandler PlayNowFailed;

	public static void InvokePlayNow(PlayNowEventArgs _Args)
	{
		PlayNowEventHandler handler = PlayNow;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokePlayNowTournament(PlayNowTournamentEventArgs _Args)
	{
		PlayNowTournamentEventHandler handler = PlayNowTournament;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	/// <summary>
	/// PlayNowFailed is typed with the base EventArgs, so its handlers get no failure fields from
	/// the signature and must cast to read anything more.
	/// </summary>
	public static void InvokePlayNowFailed(EventArgs _Args)
	{
		PlayNowFailedEventHandler handler = PlayNowFailed;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	#endregion

	#region Poker

	public static event GameStartedEventHandler GameStarted;

	public static event NewHandEventHandler NewHand;

	public static event SmallBlindEventHandler SmallBlind;

	public static event BigBlindEventHandler BigBlind;

	public static event AnteEventHandler Ante;

	public static event AmountChangedEventHandler AmountChanged;

	public static event CardsReadyEventHandler CardsReady;

	/// <summary>
	/// Flop, Turn and River share PokerStageEventHandler and PokerStageEventArgs, so one method can
	/// be added to all three. That method cannot tell from the delegate which of them called it;
	/// add a separate method to each event when that matters.
	/// </summary>
	public static event PokerStageEventHandler Flop;

	public static event PokerStageEventHandler Turn;

	public static event PokerStageEventHandler River;

	public static event PlayerEnterGameEventHandler PlayerEnterGame;

	public static event PlayerLeaveGameEventHandler PlayerLeaveGame;

	public static event PlayerSitOutHandler PlayerSitOut;

	public static event PlayerReturnedEventHandler PlayerReturned;

	public static event PlayerStakeEventHandler PlayerStake;

	public static event CallEventHandler Call;

	public static event RaiseEventHandler Raise;

	public static event BetEventHandler Bet;

	public static event CheckEventHandler Check;

	public static event FoldEventHandler Fold;

	public static event CollectPotEventHandler CollectPot;

	public static event GameEndedEventHandler GameEnded;

	public static event PlayerCardsEventHandler PlayerCards;

	public static event GameSuspendedEventHandler GameSuspended;

	public static event CollectionUpdatedEventHandler CollectionUpdated;

	public static event TimeOutEventHandler TimeOut;

	public static event PokerPlayerPhaseChangedEventHandler PlayerPhaseChanged;

	/// <summary>
	/// A handler may call another InvokeX, or this one again. That call runs at once on the same
	/// stack, before the remaining handlers of the outer raise, so nested events reach listeners
	/// ahead of the rest of the first one.
	/// </summary>
	public static void InvokeGameStarted(GameStartedEventArgs _Args)
	{
		GameStartedEventHandler handler = GameStarted;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeNewHand(NewHandEventArgs _Args)
	{
		NewHandEventHandler handler = NewHand;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeSmallBlind(SmallBlindEventArgs _Args)
	{
		SmallBlindEventHandler handler = SmallBlind;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeBigBlind(BigBlindEventArgs _Args)
	{
		BigBlindEventHandler handler = BigBlind;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeAnte(AnteEventArgs _Args)
	{
		AnteEventHandler handler = Ante;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeAmountChanged(AmountChangedEventArgs _Args)
	{
		AmountChangedEventHandler handler = AmountChanged;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeCardsReady(CardsReadyEventArgs _Args)
	{
		CardsReadyEventHandler handler = CardsReady;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeFlop(PokerStageEventArgs _Args)
	{
		PokerStageEventHandler handler = Flop;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeTurn(PokerStageEventArgs _Args)
	{
		PokerStageEventHandler handler = Turn;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeRiver(PokerStageEventArgs _Args)
	{
		PokerStageEventHandler handler = River;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	/// <summary>
	/// Poker seat changes use PlayerEnterGame and PlayerLeaveGame, which are separate from the
	/// roulette PlayerJoin and PlayerLeave and from the blackjack join and leave events.
	/// </summary>
	public static void InvokePlayerEnterGame(PlayerEnterGameEventArgs _Args)
	{
		PlayerEnterGameEventHandler handler = PlayerEnterGame;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokePlayerLeaveGame(PlayerLeaveGameEventArgs _Args)
	{
		PlayerLeaveGameEventHandler handler = PlayerLeaveGame;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokePlayerSitOut(PlayerSitOutEventArgs _Args)
	{
		PlayerSitOutHandler handler = PlayerSitOut;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokePlayerReturned(PlayerReturnedEventArgs _Args)
	{
		PlayerReturnedEventHandler handler = PlayerReturned;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokePlayerStake(PlayerStakeEventArgs _Args)
	{
		PlayerStakeEventHandler handler = PlayerStake;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeCall(CallEventArgs _Args)
	{
		CallEventHandler handler = Call;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeRaise(RaiseEventArgs _Args)
	{
		RaiseEventHandler handler = Raise;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeBet(BetEventArgs _Args)
	{
		BetEventHandler handler = Bet;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeCheck(CheckEventArgs _Args)
	{
		CheckEventHandler handler = Check;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeFold(FoldEventArgs _Args)
	{
		FoldEventHandler handler = Fold;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeCollectPot(CollectPotEventArgs _Args)
	{
		CollectPotEventHandler handler = CollectPot;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeGameEnded(GameEndedEventArgs _Args)
	{
		GameEndedEventHandler handler = GameEnded;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	/// <summary>
	/// PlayerCards handlers receive CardsCombinationEventArgs, not an args type named after the
	/// event.
	/// </summary>
	public static void InvokePlayerCards(CardsCombinationEventArgs _Args)
	{
		PlayerCardsEventHandler handler = PlayerCards;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeGameSuspended(GameSuspendedEventArgs _Args)
	{
		GameSuspendedEventHandler handler = GameSuspended;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeCollectionUpdated(CollectionUpdatedEventArgs _Args)
	{
		CollectionUpdatedEventHandler handler = CollectionUpdated;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	/// <summary>
	/// Raises TimeOut. Callers use the name InvokeTimeout, while subscribers attach to
	/// EventSink.TimeOut.
	/// </summary>
	public static void InvokeTimeout(TimeOutEventArgs _Args)
	{
		TimeOutEventHandler handler = TimeOut;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokePlayerPhaseChanged(PlayerPhaseChangedEventArgs _Args)
	{
		PokerPlayerPhaseChangedEventHandler handler = PlayerPhaseChanged;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	#endregion

	#region Poker, to this player only

	/// <summary>
	/// These events use the Private args types and are raised apart from Ante, SmallBlind,
	/// BigBlind, CardsReady and PlayerStake above. A listener of the public Ante event never
	/// receives AnteEventArgsPrivate, and the same holds the other way round.
	/// </summary>
	public static event AntePrivateEventHandler AntePrivate;

	public static event SmallBlindPrivateEventHandler SmallBlindPrivate;

	public static event BigBlindPrivateEventHandler BigBlindPrivate;

	public static event CardsReadyPrivateEventHandler CardsReadyPrivate;

	public static event PlayerStakePrivateEventHandler PlayerStakePrivate;

	public static void InvokeAntePrivate(AnteEventArgsPrivate _Args)
	{
		AntePrivateEventHandler handler = AntePrivate;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeSmallBlindPrivate(SmallBlindEventArgsPrivate _Args)
	{
		SmallBlindPrivateEventHandler handler = SmallBlindPrivate;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeBigBlindPrivate(BigBlindEventArgsPrivate _Args)
	{
		BigBlindPrivateEventHandler handler = BigBlindPrivate;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeCardsReadyPrivate(CardsReadyEventArgsPrivate _Args)
	{
		CardsReadyPrivateEventHandler handler = CardsReadyPrivate;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokePlayerStakePrivate(PlayerStakeEventArgsPrivate _Args)
	{
		PlayerStakePrivateEventHandler handler = PlayerStakePrivate;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	#endregion

	#region Roulette

	/// <summary>
	/// PlayerJoin and PlayerLeave here are not raised by InvokeBlackjackPlayerJoin or
	/// InvokeBlackjackPlayerLeave. A blackjack table that subscribes to them hears only the calls
	/// made through InvokePlayerJoin and InvokePlayerLeave.
	/// </summary>
	public static event PlayerJoinEventHanlder PlayerJoin;

	public static event PlayerLeaveEventHanlder PlayerLeave;

	public static event PlayerBetsEventHandler PlayerBets;

	public static event PlayerConfirmedEventHandler PlayerConfirmed;

	public static event GameActionSpinEventHandler GameActionSpin;

	public static void InvokePlayerJoin(PlayerJoinEventArgs _Args)
	{
		PlayerJoinEventHanlder handler = PlayerJoin;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokePlayerLeave(PlayerLeaveEventArgs _Args)
	{
		PlayerLeaveEventHanlder handler = PlayerLeave;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	/// <summary>
	/// PlayerBets and PlayerConfirmed are separate raises, so a listener that needs the bets
	/// together with their confirmation must keep what it got from the first until the second
	/// arrives.
	/// </summary>
	public static void InvokePlayerBets(PlayerBetsEventArgs _Args)
	{
		PlayerBetsEventHandler handler = PlayerBets;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokePlayerConfirmed(PlayerConfirmedEventArgs _Args)
	{
		PlayerConfirmedEventHandler handler = PlayerConfirmed;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeGameActionSpin(GameActionSpinEventArgs _Args)
	{
		GameActionSpinEventHandler handler = GameActionSpin;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	#endregion

	#region Blackjack

	public static event BlackjackPlayerJoinEventHandler BlackjackPlayerJoin;

	public static event BlackjackPlayerLeaveEventHandler BlackjackPlayerLeave;

	/// <summary>
	/// Each of the six BlackjackState events has its own handler type, and no single event reports
	/// every change of state. A listener that follows the table's state subscribes to each state it
	/// needs.
	/// </summary>
	public static event BlackjackStateIdleEventHandler BlackjackStateIdle;

	public static event BlackjackStateBetsEventHandler BlackjackStateBets;

	public static event BlackjackStateDealEventHandler BlackjackStateDeal;

	public static event BlackjackStateInsureEventHandler BlackjackStateInsure;

	public static event BlackjackStateCheckEventHandler BlackjackStateCheck;

	public static event BlackjackStateResultEventHandler BlackjackStateResult;

	public static event BlackjackPlayerBetEventHandler BlackjackPlayerBet;

	public static event BlackjackPlayerInsureEventHandler BlackjackPlayerInsure;

	/// <summary>
	/// The player-action events (decision, hit, stand, double, split) are also separate, so one
	/// handler cannot be attached to several of them unless its signature fits each delegate type.
	/// </summary>
	public static event BlackjackPlayerDecisionEventHandler BlackjackPlayerDecision;

	public static event BlackjackPlayerHitEventHandler BlackjackPlayerHit;

	public static event BlackjackPlayerStandEventHandler BlackjackPlayerStand;

	public static event BlackjackPlayerDoubleEventHandler BlackjackPlayerDouble;

	public static event BlackjackPlayerSplitEventHandler BlackjackPlayerSplit;

	public static void InvokeBlackjackPlayerJoin(BlackjackPlayerJoinEventArgs _Args)
	{
		BlackjackPlayerJoinEventHandler handler = BlackjackPlayerJoin;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeBlackjackPlayerLeave(BlackjackPlayerLeaveEventArgs _Args)
	{
		BlackjackPlayerLeaveEventHandler handler = BlackjackPlayerLeave;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	/// <summary>
	/// A handler added during a raise is not called until the next raise, because the local copy
	/// was taken before it was added.
	/// </summary>
	public static void InvokeBlackjackStateIdle(BlackjackStateIdleEventArgs _Args)
	{
		BlackjackStateIdleEventHandler handler = BlackjackStateIdle;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeBlackjackStateBets(BlackjackStateBetsEventArgs _Args)
	{
		BlackjackStateBetsEventHandler handler = BlackjackStateBets;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeBlackjackStateDeal(BlackjackStateDealEventArgs _Args)
	{
		BlackjackStateDealEventHandler handler = BlackjackStateDeal;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeBlackjackStateInsure(BlackjackStateInsureEventArgs _Args)
	{
		BlackjackStateInsureEventHandler handler = BlackjackStateInsure;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeBlackjackStateCheck(BlackjackStateCheckEventArgs _Args)
	{
		BlackjackStateCheckEventHandler handler = BlackjackStateCheck;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeBlackjackStateResult(BlackjackStateResultEventArgs _Args)
	{
		BlackjackStateResultEventHandler handler = BlackjackStateResult;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeBlackjackPlayerBet(BlackjackPlayerBetEventArgs _Args)
	{
		BlackjackPlayerBetEventHandler handler = BlackjackPlayerBet;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeBlackjackPlayerInsure(BlackjackPlayerInsureEventArgs _Args)
	{
		BlackjackPlayerInsureEventHandler handler = BlackjackPlayerInsure;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeBlackjackPlayerDecision(BlackjackPlayerDecisionEventArgs _Args)
	{
		BlackjackPlayerDecisionEventHandler handler = BlackjackPlayerDecision;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeBlackjackPlayerHit(BlackjackPlayerHitEventArgs _Args)
	{
		BlackjackPlayerHitEventHandler handler = BlackjackPlayerHit;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeBlackjackPlayerStand(BlackjackPlayerStandEventArgs _Args)
	{
		BlackjackPlayerStandEventHandler handler = BlackjackPlayerStand;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeBlackjackPlayerDouble(BlackjackPlayerDoubleEventArgs _Args)
	{
		BlackjackPlayerDoubleEventHandler handler = BlackjackPlayerDouble;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	public static void InvokeBlackjackPlayerSplit(BlackjackPlayerSplitEventArgs _Args)
	{
		BlackjackPlayerSplitEventHandler handler = BlackjackPlayerSplit;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	#endregion

	#region Table chat

	/// <summary>
	/// There is one chat event and no per-table version, so every subscriber gets every message
	/// raised through InvokeChatMessage.
	/// </summary>
	public static event ChatMessageEventHandler ChatMessage;

	public static void InvokeChatMessage(ChatMessageEventArgs _Args)
	{
		ChatMessageEventHandler handler = ChatMessage;
		if (handler != null)
		{
			handler(_Args);
		}
	}

	#endregion

	#region User events for the event list
	/// <summary>
	/// Every user event NetUtils.ProcessEvent makes, pushed or pulled, after its own event above (if
	/// it has one). This is where the event list (EventManager) takes them in.
	/// </summary>
	public static event Action<ServerEventArgs> ServerEvent;

	/// <summary>
	/// Uses the library Action&lt;ServerEventArgs&gt; instead of a named handler type, so any
	/// method that takes a ServerEventArgs can be added directly.
	/// </summary>
	public static void InvokeServerEvent(ServerEventArgs _Args)
	{
		Action<ServerEventArgs> handler = ServerEvent;
		if (handler != null)
		{
			handler(_Args);
		}
	}
	#endregion
}
