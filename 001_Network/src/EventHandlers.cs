//------------------------------------------------------------------------
public delegate void AcceptedAsBuddyEventHandler(AcceptedAsBuddyEventArgs _Args);
/// <summary>
/// Like every delegate declared here it returns void, so an event of this type with several
/// subscribers calls each in turn and hands no result back to the code that raises it.
/// </summary>
public delegate void AchievementGotEventHandler(AchievementGotEventArgs _Args);
public delegate void AmountChangedEventHandler(AmountChangedEventArgs _Args);
public delegate void AnteEventHandler(AnteEventArgs _Args);
/// <summary>
/// Ante, BigBlind and CardsReady each have two handler types: one takes the plain args class, and a
/// Private variant takes a separate ...EventArgsPrivate class, so a method written for one cannot
/// be attached to the other.
/// </summary>
public delegate void AntePrivateEventHandler(AnteEventArgsPrivate _Args);
public delegate void BalanceUpdateEventHandler(BalanceUpdateEventsArgs _Args);
public delegate void BetEventHandler(BetEventArgs _Args);
public delegate void BigBlindEventHandler(BigBlindEventArgs _Args);
public delegate void BigBlindPrivateEventHandler(BigBlindEventArgsPrivate _Args);
/// <summary>
/// The Blackjack handlers fall into player handlers, one per player action such as Hit, Split or
/// Insure, and state handlers named for the table states Bets, Check, Deal, Idle, Insure and
/// Result, each with its own args class.
/// </summary>
public delegate void BlackjackPlayerActionEventHandler(BlackjackPlayerActionEventArgs _Args);
public delegate void BlackjackPlayerBetEventHandler(BlackjackPlayerBetEventArgs _Args);
public delegate void BlackjackPlayerDecisionEventHandler(BlackjackPlayerDecisionEventArgs _Args);
public delegate void BlackjackPlayerDoubleEventHandler(BlackjackPlayerDoubleEventArgs _Args);
public delegate void BlackjackPlayerHitEventHandler(BlackjackPlayerHitEventArgs _Args);
public delegate void BlackjackPlayerInsureEventHandler(BlackjackPlayerInsureEventArgs _Args);
public delegate void BlackjackPlayerJoinEventHandler(BlackjackPlayerJoinEventArgs _Args);
public delegate void BlackjackPlayerLeaveEventHandler(BlackjackPlayerLeaveEventArgs _Args);
public delegate void BlackjackPlayerSplitEventHandler(BlackjackPlayerSplitEventArgs _Args);
public delegate void BlackjackPlayerStandEventHandler(BlackjackPlayerStandEventArgs _Args);
public delegate void BlackjackStateBetsEventHandler(BlackjackStateBetsEventArgs _Args);
public delegate void BlackjackStateCheckEventHandler(BlackjackStateCheckEventArgs _Args);
public delegate void BlackjackStateDealEventHandler(BlackjackStateDealEventArgs _Args);
public delegate void BlackjackStateIdleEventHandler(BlackjackStateIdleEventArgs _Args);
public delegate void BlackjackStateInsureEventHandler(BlackjackStateInsureEventArgs _Args);
public delegate void BlackjackStateResultEventHandler(BlackjackStateResultEventArgs _Args);
/// <summary>
/// Each purchase kind has its own handler type (chips, gold, lottery tickets and VIP), so
/// subscribers register per kind rather than on one shared purchase event.
/// </summary>
public delegate void BoughtChipsEventHandler(BoughtChipsEventArgs _Args);
public delegate void BoughtGoldEventHandler(BoughtGoldEventArgs _Args);
public delegate void BoughtLotteryTicketsEventHandler(BoughtLotteryTicketsEventArgs _Args);
public delegate void BoughtVipEventHandler(BoughtVipEventArgs _Args);
public delegate void BroadcastEventHandler(BroadcastEventArgs _Args);
public delegate void BuddiesPlayingGameEventHandler(BuddiesPlayingGameEventArgs _Args);
public delegate void BuddyStartedPlayingEventHandler(BuddyStartedPlayingEventArgs _Args);
public delegate void CallEventHandler(CallEventArgs _Args);
public delegate void CardsReadyEventHandler(CardsReadyEventArgs _Args);
public delegate void CardsReadyPrivateEventHandler(CardsReadyEventArgsPrivate _Args);
public delegate void ChatMessageEventHandler(ChatMessageEventArgs _Args);
public delegate void CheckEventHandler(CheckEventArgs _Args);
public delegate void ChipsGiftedEventHandler(ChipsGiftedEventArgs _Args);
public delegate void CollectPotEventHandler(CollectPotEventArgs _Args);
public delegate void CollectionStateUpdatedEventHandler(CollectionStateUpdatedEventArgs _Args);
public delegate void CollectionUpdatedEventHandler(CollectionUpdatedEventArgs _Args);
public delegate void CompleteSpinEventHandler(CompleteSpinEventArgs _Args);
/// <summary>
/// Takes no arguments, as do ConnectionSuccess, Crosslogin, DisconnectedFromServer and
/// MultiviewAnimated: subscribers learn only that the event happened.
/// </summary>
public delegate void ConnectionFailedEventHandler();
public delegate void ConnectionStateEventHandler(ConnectionStateEventArgs _Args);
public delegate void ConnectionSuccessEventHandler();
public delegate void CrossloginEventHandler();
public delegate void DisconnectedFromServerEventHandler();
public delegate void EarnedChipsEventHandler(EarnedChipsEventArgs _Args);
public delegate void EverydayLotteryEventHandler(EverydayLotteryEventArgs _Args);
public delegate void FoldEventHandler(FoldEventArgs _Args);
/// <summary>
/// The Friend... handlers parallel the Buddies/Buddy ones above but are distinct delegate types
/// with their own args classes; in C#, delegate types with matching shapes are still not
/// interchangeable, so an event of one cannot be assigned a delegate of the other.
/// </summary>
public delegate void FriendOnlineEventHandler(FriendOnlineEventArgs _Args);
public delegate void FriendStartedPlayingEventHandler(FriendStartedPlayingEventArgs _Args);
public delegate void FriendStatusChangedEventHandler(FriendStatusChangedEventArgs _Args);
public delegate void FriendsPlayingGameEventHandler(FriendsPlayingGameEventArgs _Args);
public delegate void FriendshipRequestEventHandler(FriendshipRequestEventArgs _Args);
public delegate void GameActionSpinEventHandler(GameActionSpinEventArgs _Args);
/// <summary>
/// GameStarted, GameEnded and GameSuspended each carry their own args class rather than sharing
/// one.
/// </summary>
public delegate void GameEndedEventHandler(GameEndedEventArgs _Args);
public delegate void GameGiftReceivedEventHandler(GameGiftReceivedEventArgs _Args);
public delegate void GameInviteEventHandler(GameInviteEventArgs _Args);
public delegate void GameStartedEventHandler(GameStartedEventArgs _Args);
public delegate void GameSuspendedEventHandler(GameSuspendedEventArgs _Args);
public delegate void GiftOfferEventHandler(GiftOfferEventArgs _Args);
public delegate void GiftReceivedEventHandler(GiftReceivedEventArgs _Args);
public delegate void InviteBonusEventHandler(InviteBonusEventArgs _Args);
public delegate void LevelEarnedEventHandler(LevelEarnedEventArgs _Args);
public delegate void LossbonusEventHandler(LossbonusEventArgs _Args);
/// <summary>
/// MessageEnqueue and MessageReceive share MessageReceiveEventArgs, so one method with that
/// signature can be subscribed to both events.
/// </summary>
public delegate void MessageEnqueueEventHandler(MessageReceiveEventArgs _Args);
public delegate void MessageReceiveEventHandler(MessageReceiveEventArgs _Args);
public delegate void MultiviewAnimatedEventHandler();
/// <summary>
/// The only handler here whose single argument is a bare bool rather than an args object.
/// </summary>
public delegate void MultiviewChangedEventHandler(bool _Enabled);
public delegate void NewHandEventHandler(NewHandEventArgs _Args);
public delegate void NewTableCategoryAvailableEventHandler(NewTableCategoryAvailableEventArgs _Args);
