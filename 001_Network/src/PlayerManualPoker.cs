/*
 * Runs the local human player's seat at an event-based poker table. It subscribes to private
 * server events for the ante, the blinds, the dealt cards and the stake prompt, and it answers the
 * forced bets at once by sending packets. Its fold, check, call, bet and raise methods each send
 * the matching packet and move the player's phase. Initialize must run first, because it caches
 * the table and attaches the handlers, and Unitialize detaches them. When a stake prompt arrives,
 * any queued DeferredAction is played at once. Otherwise the turn sound plays and a coroutine may
 * vibrate after a delay, unless an action stops it first.
 */
using System;
using Network.Packets;
using System.Collections;
using UnityEngine;

public class PlayerManualPoker : PlayerPoker
{    
    /// <summary>
    /// Seconds between a turn prompt left to the user and the vibration in VibrationCoroutine.
    /// </summary>
    private const float WAIT_BEFORE_VIBRATE = 5f;
    private PokerPlayerInfo m_Info;
    /// <summary>
    /// Same table as passed to Initialize, cast to PokerEventBased; it supplies logging, event
    /// filtering, sounds, player views and the table ID put in every packet.
    /// </summary>
    private PokerEventBased m_Poker;
    private GUIPlayerChatView m_ChatView;
    private PokerPlayerPhase m_Phase;
    /// <summary>
    /// Backing value of PlaceIndex; writing this public field directly skips the setter's log line.
    /// </summary>
    public int m_PlaceIndex;

    /// <summary>
    /// Goes up by one for each action reported as after a timeout and drops to zero on any other
    /// action routed through DoAction; e.g. two timed-out folds then a call give 1, 2, then 0.
    /// </summary>
    public int TimeoutActionsCount { get; private set; }

    public override GUIChatView ChatView
    {
        get { return m_ChatView; }
    }

    public PokerPlayerPhase Phase
    {
        get { return m_Phase; }
        // Only a real change logs and raises PlayerPhaseChanged, carrying the old and new phase,
        // the table ID and the replay flag; assigning the current phase raises nothing.
        set 
        { 
            if (m_Phase != value)
            { 
                PokerPlayerPhase oldPhase = m_Phase;

                m_Phase = value;
                m_Poker.Log("Phase: " + value);
                EventSink.InvokePlayerPhaseChanged(new PlayerPhaseChangedEventArgs(oldPhase, value, m_Poker.Session.Table.ID, m_Poker.Replay));
            }
            
        }
    }

    /// <summary>
    /// Action the user picks ahead of their turn; EventSink_PlayerStakePrivate plays it on the next
    /// prompt and then clears it.
    /// </summary>
    public DeferredAction DeferredAction { get; private set; }

    /// <summary>
    /// Latest stake prompt from the server; its Check flag decides whether the deferred CheckFold,
    /// Check and CallAny choices can check.
    /// </summary>
    public PlayerStakeEventArgsPrivate StakeConfig { get; set; }

    public override PlayerType Type { get { return PlayerType.Manual; } }
    public override PlayerInfo Info { get { return m_Info; } }

    public override double Money { get; set; }
    public override double LastWin { get; set; }

    // Player Poker only
    public override int PlaceIndex
    {
        get{ return m_PlaceIndex; }

        set
        {
            Print.Log("PlayerManualPoker place from " + m_PlaceIndex + " to " + value); 
            m_PlaceIndex = value;
        }

    }
    public override bool Leave { get; set; }
    public override Gift Gift { get; set; }
    public bool DisplayWin { get; set; }
    public override double Stake { get; set; }
    public override bool IsDealer { get; set; }
    public override string State { get; set; }
    public CardInfo[] Cards { get; private set; }

    /// <summary>
    /// Copies place, gift and money from the PokerPlayerInfo and resets the per-hand flags. It then
    /// registers the seat with the players animator, creates its chat view and subscribes the
    /// private event handlers that Unitialize removes.
    /// </summary>
    public override void Initialize(Table _Table, PlayerInfo _Info, bool _Created)
    {
        base.Initialize(_Table, _Info, _Created);
        m_Info = _Info as PokerPlayerInfo;
        m_Poker = _Table as PokerEventBased;

        Leave = false;
        PlaceIndex = m_Info.Place;
        Gift = _Info.Gift;
        DisplayWin = false;
        Stake = 0;
        IsDealer = false;
        State = string.Empty;
        Money = m_Info.DAmount;
        Phase = PokerPlayerPhase.None;
        DeferredAction = DeferredAction.None;
        m_Poker.PlayersAnimator.RegisterPlayer(this, _Created);
        m_ChatView = GUIPlayerChatView.Instantiate(m_Poker.UIRootForPlayerChat, m_Poker, this);

        EventSink.AntePrivate += new AntePrivateEventHandler(EventSink_AntePrivate);
        EventSink.SmallBlindPrivate += new SmallBlindPrivateEventHandler(EventSink_SmallBlindPrivate);
        EventSink.BigBlindPrivate += new BigBlindPrivateEventHandler(EventSink_BigBlindPrivate);
        EventSink.CardsReadyPrivate += new CardsReadyPrivateEventHandler(EventSink_CardsReadyPrivate);
        EventSink.PlayerStakePrivate += new PlayerStakePrivateEventHandler(EventSink_PlayerStakePrivate);
    }

    public override void Unitialize()
    {
        Leave = true;
        m_Poker.PlayersAnimator.UnregisterPlayer(this);
        m_ChatView.Remove();

        // Removing a freshly built delegate works because C# delegate equality compares target and
        // method.
        EventSink.AntePrivate -= new AntePrivateEventHandler(EventSink_AntePrivate);
        EventSink.SmallBlindPrivate -= new SmallBlindPrivateEventHandler(EventSink_SmallBlindPrivate);
        EventSink.BigBlindPrivate -= new BigBlindPrivateEventHandler(EventSink_BigBlindPrivate);
        EventSink.CardsReadyPrivate -= new CardsReadyPrivateEventHandler(EventSink_CardsReadyPrivate);
        EventSink.PlayerStakePrivate -= new PlayerStakePrivateEventHandler(EventSink_PlayerStakePrivate);
    }

    /// <summary>
    /// Entering Sitout also counts as a user action, so TimeoutActionsCount returns to zero.
    /// </summary>
    public void SetPhase(PokerPlayerPhase _NewPhase)
    {
        Phase = _NewPhase;

        if (_NewPhase == PokerPlayerPhase.Sitout)
            DoAction(false);
    }

    public void SetDeferredAction(DeferredAction _NewAction)
    {
        DeferredAction = _NewAction;
    }

    /// <summary>
    /// Stops any pending vibration first. Only when _SendServerState is set does it update the
    /// timeout count and send PokerFold. The phase becomes NotInGame unless the player is sitting
    /// out, in which case Sitout is kept.
    /// </summary>
    public void DoFold(bool _SendServerState = true, bool _AfterTimeout = false)
    {
        DoStake();

        if (_SendServerState) 
        {
            DoAction(_AfterTimeout);
            GameClient.instance.Send(new PokerFold(m_Poker.Session.Table.ID));
        }

        if (Phase != PokerPlayerPhase.Sitout)
            Phase = PokerPlayerPhase.NotInGame;
    }

    /// <summary>
    /// Like DoFold, but the phase always becomes StandBy, whether or not a packet is sent.
    /// </summary>
    public void DoCheck(bool _SendServerState = true, bool _AfterTimeout = false)
    {
        DoStake();

        if (_SendServerState)
        {
            DoAction(_AfterTimeout);
            GameClient.instance.Send(new PokerCheck(m_Poker.Session.Table.ID));
        }
        
        Phase = PokerPlayerPhase.StandBy;
    }

    /// <summary>
    /// DoCall, DoBet and DoRaise always send their packet and always count as actions not caused by
    /// a timeout.
    /// </summary>
    public void DoCall()
    {
        DoStake();
        DoAction(false);

        GameClient.instance.Send(new PokerCall(m_Poker.Session.Table.ID));

        Phase = PokerPlayerPhase.StandBy;
    }

    /// <summary>
    /// The amount goes into PokerBet unchanged; DoRaise does the same with PokerRaise.
    /// </summary>
    public void DoBet(ulong _Amount)
    {
        DoStake();
        DoAction(false);

        GameClient.instance.Send(new PokerBet(m_Poker.Session.Table.ID, _Amount));

        Phase = PokerPlayerPhase.StandBy;
    }

    public void DoRaise(ulong _Amount)
    {
        DoStake();
        DoAction(false);

        GameClient.instance.Send(new PokerRaise(m_Poker.Session.Table.ID, _Amount));

        Phase = PokerPlayerPhase.StandBy;
    }

    /// <summary>
    /// A deal that arrives while the phase is still None is not shown: it only moves the phase to
    /// BeforeFirstGame, and Cards keeps its earlier value. Later deals store the cards, show them
    /// in the seat view at PlaceIndex when that view exists, and set StandBy.
    /// </summary>
    public void SetCards(CardInfo[] _Cards, bool _Animate)
    {
        if(Phase == PokerPlayerPhase.None)
        {
            Phase = PokerPlayerPhase.BeforeFirstGame;
            return;
        }

        Cards = _Cards;

        GUIPlayersAnimatorPoker playersAnimator = m_Poker.PlayersAnimator;
        GUIPlayerViewPortraitPoker playerView = playersAnimator.GetPlayerView(PlaceIndex);

        if (playerView.IsNotNULL())
            playerView.DealPlayerCards(Cards, _Animate);

        Phase = PokerPlayerPhase.StandBy;
    }

    /// <summary>
    /// Forced ante: once CheckEvent accepts the event, it replies with PokerAnte without asking the
    /// user. The blind handlers below work the same way.
    /// </summary>
    private void EventSink_AntePrivate(AnteEventArgsPrivate _Args)
    {
        if (!m_Poker.CheckEvent(_Args))
            return;

        m_Poker.Log("ANTE_PRIVATE");

        GameClient.instance.Send(new PokerAnte(m_Poker.Session.Table.ID));
    }

    private void EventSink_SmallBlindPrivate(SmallBlindEventArgsPrivate _Args)
    {
        if (!m_Poker.CheckEvent(_Args))
            return;

        m_Poker.Log("SMALL_BLIND_PRIVATE");

        GameClient.instance.Send(new PokerSmallBlind(m_Poker.Session.Table.ID));
    }

    private void EventSink_BigBlindPrivate(BigBlindEventArgsPrivate _Args)
    {
        if (!m_Poker.CheckEvent(_Args))
            return;

        m_Poker.Log("BIG_BLIND_PRIVATE");

        GameClient.instance.Send(new PokerBigBlind(m_Poker.Session.Table.ID));
    }

    private void EventSink_CardsReadyPrivate(CardsReadyEventArgsPrivate _Args)
    {
        if (!m_Poker.CheckEvent(_Args))
            return;

        // The log reads Cards[0] and Cards[1], so an event carrying fewer than two cards throws
        // here, before SetCards runs.
        m_Poker.LogPokerEvent(_Args, string.Format("CARDS_READY_PRIVATE. Player cards: {0} and {1}", _Args.Cards[0], _Args.Cards[1]));

        SetCards(_Args.Cards, true);
    }

    private void EventSink_PlayerStakePrivate(PlayerStakeEventArgsPrivate _Args)
    {
        if (!m_Poker.CheckEvent(_Args))
            return;

        m_Poker.Log("PLAYER_STAKE_PRIVATE");

        StakeConfig = _Args;
        // DoingStake is set before any deferred action runs, so the Do methods that follow can
        // move the phase on to StandBy or NotInGame.
        Phase = PokerPlayerPhase.DoingStake;

        bool AllowActionSelection = false;

        // Fold always folds. CheckFold checks when allowed, otherwise folds. Check checks when
        // allowed, otherwise hands the choice to the user. CallAny checks when allowed, otherwise
        // calls: with Check false, it sends PokerCall.
        if (DeferredAction != DeferredAction.None)
        {
            switch (DeferredAction)
            {
                case DeferredAction.Fold:
                    DoFold(true, false);
                    break;

                case DeferredAction.CheckFold:
                    if (StakeConfig.Check)
                        DoCheck(true, false);
                    else
                        DoFold(true, false);
                    break;

                case DeferredAction.Check:
                    if (StakeConfig.Check)
                        DoCheck(true, false);
                    else
                        AllowActionSelection = true;
                    break;

                case DeferredAction.CallAny:
                    if (StakeConfig.Check)
                        DoCheck(true, false);
                    else
                        DoCall();
                    break;
            }

            // Cleared after a single use, so a deferred choice covers one prompt only, even when
            // the switch matched no case.
            SetDeferredAction(DeferredAction.None);                
        }
        else
        {
            AllowActionSelection = true;
        }

        // Only a prompt left to the user plays the turn sound and may start the vibration.
        if (AllowActionSelection)
        {
            m_Poker.SoundStore.PlaySfx2D("PlayerTurn");

            // Started by name so that StopCoroutine with the same name in DoStake can cancel it.
            if (Account.instance.EnableVibration)
                StartCoroutine("VibrationCoroutine");
        }
    }

    /// <summary>
    /// Called first by every action method, so a player who acts within the delay gets no
    /// vibration.
    /// </summary>
    private void DoStake()
    {
        StopCoroutine("VibrationCoroutine");
    }

    private IEnumerator VibrationCoroutine()
    {
        // If DoStake has not stopped it during this wait, the device vibrates once.
        yield return new WaitForSeconds(WAIT_BEFORE_VIBRATE);
        Handheld.Vibrate();
    }

    /// <summary>
    /// The shared hook through which each action updates TimeoutActionsCount.
    /// </summary>
    private void DoAction(bool _AfterTimeout)
    {
        if (_AfterTimeout)
            TimeoutActionsCount++;
        else
            TimeoutActionsCount = 0;
    }   
}
