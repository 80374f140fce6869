/*
 * Drives one poker table for the signed-in account on top of PokerEventBased: it subscribes four
 * server event handlers in DoAwake, removes them in DoDestroy, and each frame drains the table's
 * buffered events through ProcessOneEvent once m_Initialized is set. The overridden EventSink
 * handlers hide dialogs while the own seat acts and show them again afterwards, time the own
 * stake, auto-check, auto-fold or stand up after timeouts, and offer a buy-in when the own stack
 * is empty at game start. A reconnect clears m_Initialized, tears down every player and
 * re-observes the table, and event processing resumes only after the server accepts ReturnToPoker.
 * Replays, a pending tournament win and the rate-me prompt are finished when winners are shown or
 * the view detaches.
 */
using Network.Packets;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class Poker : PokerEventBased
{
    /// <summary>
    /// Starts with an empty handler so StartSitout can raise it without a null check; the argument
    /// is the time value from the server's sit-out reply.
    /// </summary>
    public event Action<int> PlayerSitOut = (_Time) => { };

    /// <summary>
    /// Compared with &gt;= against the manual player's TimeoutActionsCount in EventSink_TimeOut, so
    /// the stand-up path is taken once that count reaches 3.
    /// </summary>
    private const int STANDUP_AFTER_TIMEOUT_THRESHOLD = 3;

    /// <summary>
    /// Adds to the list returned by the base: a replay list entry always, and a table invite entry
    /// only in the non-HD build.
    /// </summary>
    protected override List<UIMenu.ButtonConfig> MenuButtonConfigs
    {
        get 
		{ 
            List<UIMenu.ButtonConfig> _ButtonConfigs = base.MenuButtonConfigs;

            _ButtonConfigs.Add(new UIMenu.ButtonConfig("GAME_MENU_REPLAY_LIST", () =>
            {
                UIDialogReplayList.Instantiate(ReplayRecorder);
            }));

          if (!AppConfig.IS_HD)
          {
           _ButtonConfigs.Add(new UIMenu.ButtonConfig("GAME_MENU_INVITE", () =>
            {
              UIDialogTableInvite.Instantiate(this);
            }));
          }

            return _ButtonConfigs;
        }
    }
    /// <summary>
    /// Re-exposes the base camera publicly while keeping its setter private to this class.
    /// </summary>
    public new GUICamera GUICamera { get { return base.GUICamera; } private set { base.GUICamera = value; } }
    /// <summary>
    /// Chips are drawn at half size in the HD build and at full size otherwise.
    /// </summary>
    public static Vector3 ChipScale { get { return AppConfig.IS_HD ? new Vector3(0.5f, 0.5f, 0.5f) : new Vector3(1f, 1f, 1f); } }

    /// <summary>
    /// True when the account has no player at this table; otherwise true only while that player is
    /// in the Sitout phase.
    /// </summary>
    public override bool IsPlayerSitout
    {
        get
        {
            var _ManualPlayer = GetPlayerByID(Account.instance.ID);
            if (_ManualPlayer != null) 
			{
                // The cast requires the account's player to be a PlayerManualPoker; any other type
                // throws InvalidCastException here.
                PlayerManualPoker _PokerManualPlayer = (PlayerManualPoker)_ManualPlayer;
                return (_PokerManualPlayer.Phase == PokerPlayerPhase.Sitout);
            }
            return true;
        }
    }

    /// <summary>
    /// Sitting out needs a seated session that is not already sitting out; standing up below only
    /// needs a seated session.
    /// </summary>
    public override bool CanSitOut
    {
        get
        {
            return !Session.Spectate && !IsPlayerSitout;
        }
    }

    public override bool CanStandUp
    {
        get { return !Session.Spectate; }
    }

    public ReplayRecorder ReplayRecorder { get; private set; }
    
    /// <summary>
    /// The four handlers added here are removed in DoDestroy; removing a freshly created delegate
    /// works because delegate equality compares target and method.
    /// </summary>
    protected override void DoAwake()
    {
        base.DoAwake();
        GUIGiftAnim = GUIGiftAnimator.Instantiate(this);
        EventSink.TimeOut += new TimeOutEventHandler(EventSink_TimeOut);
        EventSink.PlayerStakePrivate += new PlayerStakePrivateEventHandler(EventSink_PlayerStakePrivate);
        EventSink.ConnectionState += new ConnectionStateEventHandler(EventSink_ConnectionState);
        EventSink.TournamentWin += new TournamentWinEventHandler(EventSink_TournamentWin);
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        EventSink.TimeOut -= new TimeOutEventHandler(EventSink_TimeOut);
        EventSink.PlayerStakePrivate -= new PlayerStakePrivateEventHandler(EventSink_PlayerStakePrivate);
        EventSink.ConnectionState -= new ConnectionStateEventHandler(EventSink_ConnectionState);
        EventSink.TournamentWin -= new TournamentWinEventHandler(EventSink_TournamentWin);
        // Stops ProcessOneEvent from draining the event buffer after the table is destroyed.
        m_Initialized = false;
    }

    protected override void DoUpdate()
    {
        base.DoUpdate();

        // Keeps processing until ProcessOneEvent returns false, so every buffered event for this
        // table is handled in the same frame.
        while (ProcessOneEvent())
        {
        }
    }

    public override void Initialize(Session _Session, PokerTableState _State, bool _CreateControls = true)
    {
        base.Initialize(_Session, _State, _CreateControls);

        m_PokerScreenPanel = GUIPokerControlBar.Create(this.m_RootForScreenPanel, RectInLCS, this);
		FastActionsPanel = UIFastActionsPanel.Create(this, "FastActionsPanel", RectInLCS, this, new Vector2(AppConfig.IS_HD ? 0 : 38, AppConfig.IS_HD ? 74 : 106));

        // The recorder must exist before m_Initialized is set, because buffered handlers such as
        // EventSink_NewHand call ReplayRecorder as soon as processing starts.
        ReplayRecorder = ReplayRecorder.Create(this, "replay_recorder", _State);
        OnRemove += (_) => {
            ReplayRecorder.ReplayTableClosed();
        };

        // From here DoUpdate begins draining buffered events for this table.
        m_Initialized = true;

        // Spectators and seated players request the interstitial for different ad locations.
        if (_Session.Spectate)
        {
            AdvertisingManager.instance.RequestAndShowInterstitial(AdvertisingManager.AdLocation.OBSERVER);
        }
        else
        {
            AdvertisingManager.instance.RequestAndShowInterstitial(AdvertisingManager.AdLocation.PLAYER);
        }
    }

    public override void UpdateTable(bool _Created)
    {
        base.UpdateTable(_Created);

        // Only the account's own entry is looked at; with none, phase and cards are left alone but
        // cards are still marked received.
        PokerPlayerInfo _Player = State.Players.FirstOrDefault(p => p.IsAccount);
        if (_Player != null)
        {
            // The stack brought to the table is the divisor in the rate-me win ratio.
            m_LastBuyin = _Player.DAmount;

            // StandBy only when the player is still in a hand that is already running and the
            // table was not just created; any other case waits as BeforeFirstGame.
            if (!_Player.Folded && !_Created && State.GameInProgress)
            {
                ManualPlayer.SetPhase(PokerPlayerPhase.StandBy);
            }
            else
            {
                ManualPlayer.SetPhase(PokerPlayerPhase.BeforeFirstGame);
            }
            // Private cards are restored only when exactly two are present.
            if(State.PrivateCards != null && State.PrivateCards.Length == 2)
            {
                ManualPlayer.SetCards(State.PrivateCards, false);
            }
        }

        SetCardsReceived(true);
    }

    public override void OpenChat(string _Text)
    {
        base.OpenChat(_Text);
        if (this.m_PokerScreen.IsNotNULL())
            this.m_PokerScreen.OpenChat(_Text);
    }

    public override void OnKeyboardRectChanged(float _Height, bool _IsEditing)
    {
        base.OnKeyboardRectChanged(_Height, _IsEditing);
        ScreenAnimator.KeyboardHeight = _Height;
        // A keyboard height of zero is taken as the end of editing.
        bool _IsEditingEnds = Mathf.Approximately(_Height, 0f);

        // From the four plain layouts, a keyboard appearing saves the layout and switches to its
        // chat variant: Left to LeftChat, Right to RightChat, and both DownCenter and DownRight to
        // DownChat.
        if (m_ScreenMode == PokerBase.ScreenModeType.Left || m_ScreenMode == PokerBase.ScreenModeType.Right || m_ScreenMode == PokerBase.ScreenModeType.DownCenter || m_ScreenMode == PokerBase.ScreenModeType.DownRight)
        {
            if (!_IsEditingEnds)
            {
                m_PreviousScreenMode = m_ScreenMode;
                m_ScreenMode = (m_ScreenMode == PokerBase.ScreenModeType.Left ? PokerBase.ScreenModeType.LeftChat : (m_ScreenMode == PokerBase.ScreenModeType.Right ? PokerBase.ScreenModeType.RightChat : PokerBase.ScreenModeType.DownChat));
                InvokeScreenModeChanged();
            }
        }
        else
        {
            // In every other layout, zero height restores the saved layout, while a non-zero
            // height during editing re-raises the change so the chat follows the keyboard.
            if (_IsEditingEnds)
            {
                m_ScreenMode = m_PreviousScreenMode;
                InvokeScreenModeChanged();
            }
            else if (_IsEditing)
            {
                InvokeScreenModeChanged();//Moving in chat is needed when _Height is changed
            }
        }
    }

    public override void SitOut()
    {
        if (!CanSitOut)
        {
            LogError("I can't sit out right noww!");
            return;
        }

        // The processing overlay is removed in all three callbacks (success, error, cancel); only
        // success starts the local sit-out with the server's time.
        UIProcessing.Instantiate();
        GameClient.instance.Send(new SitOutPoker(Session.Table.ID, (_Time) =>
        {
            UIProcessing.DestroyInstance();
            StartSitout(_Time);
        }, (a) =>
        {
            UIProcessing.DestroyInstance();
        }, () =>
        {
            UIProcessing.DestroyInstance();
        }));
    }

    protected override string PrefixLog(string _Log)
    {
        // Prefixes every log line with the table ID so output from several tables can be told
        // apart.
        return Session.Table.ID + " : " + base.PrefixLog(_Log);
    }

    protected override void ReturnFromTable()
    {
        // Menus are opened only with multiview on; base.ReturnFromTable runs in every case
        // afterwards.
        if (Account.instance.EnableMultiview)
        {
            MultiviewSlot _Slot = this.Slot;
            if (Session.Tournament)
            {
                // In Mode2 the menu goes into this table's slot, in other modes into all slots.
                MenuTournaments.Instantiate(_Switch: false, 
                    _Slot: (AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode2) ? Slot : MultiviewSlot.All);

                // In Mode2, if the slot is still empty after the first menu, a second screen fills
                // it: the lobby in non-HD, the tutorial in HD.
                if (AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode2 && MultiviewManager.instance.GetViewInSlot(_Slot) == null)
                {
                    if (!AppConfig.IS_HD)
                    {
                        MenuLobby.Instantiate(gameId: GameID.POKER, addToBackStack: false, slot: _Slot);
                    }
                    else
                    {
                        PokerTutorial.Instantiate(_Switch: false, _Slot: _Slot);
                    }
                }
            }
            else
            {

                if (!AppConfig.IS_HD)
                {
                    MenuLobby.Instantiate(gameId: GameID.POKER, addToBackStack: false,
                        slot: (AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode2) ? Slot : MultiviewSlot.All);
                }
                else
                {
                    PokerTutorial.Instantiate(_Switch: false, _Slot: _Slot);
                    MenuMain.Instantiate(true);
                }

                // Mirrors the tournament branch: an empty Mode2 slot is filled with the
                // tournaments menu.
                if (AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode2 && MultiviewManager.instance.GetViewInSlot(_Slot) == null)
                {
                    MenuTournaments.Instantiate(_Switch: false, _Slot: _Slot);
                }

            }
            // A table in the top-left slot also brings back the main menu.
            if (this.Slot == MultiviewSlot.TopLeft)
            {
                MenuMain.Instantiate(false);
            }
        }

        base.ReturnFromTable();
    }

    protected override void DefaultReturn()
    {
        // With multiview on, only a Mode1 tournament opens the tournaments menu and nothing else
        // happens; the base default runs only with multiview off.
        if (Account.instance.EnableMultiview)
        {
            if (AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode1 && Session.Tournament)
            {
                MenuTournaments.Instantiate(_Switch: true);
            }
        }
        else
        {
            base.DefaultReturn();
        }
    }

    private void StartSitout(int _Time)
    {
       GUIPlayerViewPortraitPoker _View = PlayersAnimator.GetPlayerView(Account.instance.ID);

       // Without a view for the account, neither the phase nor the PlayerSitOut event is changed.
       if (_View.IsNULL())
       {
         return;
       }

      // Ends any countdown already running at this seat before starting the sit-out countdown with
      // the server's time.
      PlayersAnimator.EndTimeout(_View.Player.PlaceIndex);
      _View.StartTimeout(_Time);


        if (ManualPlayer != null)
        {
            ManualPlayer.SetPhase(PokerPlayerPhase.Sitout);
        }
        
        PlayerSitOut(_Time);
    }

    public override string GetLabel()
    {
        PokerTournamentTableInfo _TourTable = this.Session.Table as PokerTournamentTableInfo;
        if(_TourTable != null)
        {
            // Tournament tables get their label from the desk type; any other desk type falls
            // through to the private, pro and regular labels below.
            switch (_TourTable.TournamentDeskType)
            {
                case PokerTournamentDeskType.Sitngo:
                    return Utility.StringFormat(Language.Get("POKER_TOURNAMENT_SINTGO_TABLE_TEXT"),
                                                Utility.ToDisplayCurrencyString(_TourTable.Pot));
                case PokerTournamentDeskType.ShootoutRound1:
                    // The three shootout rounds share one text and differ only in the round number
                    // passed, 1 to 3.
                    return Utility.StringFormat(Language.Get("POKER_TOURNAMENT_SHOOTOUT_TABLE_TEXT"), 1);
                case PokerTournamentDeskType.ShootoutRound2:
                    return Utility.StringFormat(Language.Get("POKER_TOURNAMENT_SHOOTOUT_TABLE_TEXT"), 2);
                case PokerTournamentDeskType.ShootoutRound3:
                    return Utility.StringFormat(Language.Get("POKER_TOURNAMENT_SHOOTOUT_TABLE_TEXT"), 3);
            }
        }

        if (this.Session.Table.Private)
        {
            return Language.Get("POKER_PRIVATE_TABLE_TEXT");
        }
        else
        {
            if (this.Session.Table.IsPro)
            {
                return Language.Format("POKER_PRO_TABLE_BUYIN", this.Session.Table.Buyin);
            }
            else
            {
                return Language.Format("LOBBY_POKER_BUYIN", this.Session.Table.Buyin);
            }
        }
    }

    /// <summary>
    /// Cleared on destroy and during a reconnect, so the event buffer is paused until Initialize or
    /// a successful ReturnToPoker sets it again.
    /// </summary>
    bool m_Initialized = false;
    bool ProcessOneEvent()
    {
        if (m_Initialized)
        {
            // Returns false when the buffer has nothing more for this table, which ends the loop
            // in DoUpdate.
            return EventBuffer.Update(Session.Table.ID);
        }
        return false;
    }

    /// <summary>
    /// Stack the account brought to the table, set by UpdateTable and EventSink_PlayerEnterGame and
    /// read by the rate-me check.
    /// </summary>
    double m_LastBuyin = 0;
    /// <summary>
    /// Set by the private stake event; chooses auto-check over auto-fold when the own turn times
    /// out.
    /// </summary>
    bool m_PlayerCanCheck = false;
    /// <summary>
    /// Layout to return to when the keyboard closes, saved by OnKeyboardRectChanged.
    /// </summary>
    PokerBase.ScreenModeType m_PreviousScreenMode;

    /// <summary>
    /// Start time and length of the own turn, set when the own seat begins acting and zeroed when
    /// another seat does.
    /// </summary>
    float m_OwnStakeStartTime = 0;
    float m_OwnStakeTime = 0;
    protected override float TimeToEndOfOwnStake()
    {
      GUIPlayerViewPortraitPoker _View = PlayersAnimator.GetPlayerView(Account.instance.ID);

       if (_View.IsNULL())
       {
         return -1;
       }
      
        // Remaining time is length minus elapsed: a 15 second turn started at 100 gives 15 - (106
        // - 100) = 9 at time 106; when zeroed the result is 0 minus the current time.
        return m_OwnStakeTime - (TimeProvider.time - m_OwnStakeStartTime);
    }
    
    /// <summary>
    /// Set after a reconnect re-observes the table, so the next PlayerReturned event is swallowed
    /// once.
    /// </summary>
    bool m_ReturnAfterDisconnect = false;
    /// <summary>
    /// Set at the first game start; a tournament table that empties before any game is not quit.
    /// </summary>
    bool m_GameHasBeenPlayed = false;
    /// <summary>
    /// A tournament win for this table is held here and enqueued once, after winners are shown or
    /// on detach, then cleared so it is not queued twice.
    /// </summary>
    TournamentWinEventArgs m_TournamentWinEventArgs;
    protected override void ShowWinnersCoroutineDone(GameEndedEventArgs _Args)
    {
        base.ShowWinnersCoroutineDone(_Args);
        if (m_TournamentWinEventArgs != null)
        {
            EventManager.instance.EnqueueEvent(m_TournamentWinEventArgs);
            m_TournamentWinEventArgs = null;
        }
        // Closes the replay of the hand just finished; EventSink_NewHand starts the next one.
        ReplayRecorder.FinishCurrentRecord();
    }
    protected override void CleanupTable()
    {
        base.CleanupTable();
        // Keeps a high-water mark of the account's money, which the rate-me check requires the
        // current amount to have reached.
        if (Account.instance.PokerMaxUserMoney < Account.instance.Info.Amount)
        {
            Account.instance.PokerMaxUserMoney = Account.instance.Info.Amount;
        }
    }
    /// <summary>
    /// Checks run in order and the first failing one returns false with a log line; all must pass
    /// for the prompt to show.
    /// </summary>
    private bool ShouldShowRateMeWindow(PlayerPoker _Player)
    {
        Log("Checking if player meets RateMe requirments");
        PokerTableInfo _Table = this.Session.Table as PokerTableInfo;
        if (_Table != null && _Table.TournamentDeskType == PokerTournamentDeskType.NewbieWithBots)
        {
            Log("Player is playing with bots. Don't show RateMe.");
            return false;
        }
        if(Account.instance.HasPurchases)
        {
            Log("Player has already made purchases from the device. Don't show Rate Me dialog.");
            return false;
        }
        if (Account.instance == null || Account.instance.Info == null)
        {
            Log("Player info is null. Dont show RateMe");
            return false;
        }
        if (Account.instance.Info.Amount < RemoteConfig.RateMinAmount)
        {
            Log(string.Format("Player.Money ({0}) is less than RateMinAmount ({1}). Dont show RateMe", _Player.Info.Amount, RemoteConfig.RateMinAmount));
            return false;
        }
        // Rejects once more than RateMaxDays have passed since StartUpDate.
        if (Account.instance.StartUpDate.AddDays(RemoteConfig.RateMaxDays) < DateTime.Now)
        {
            Log(string.Format("Player playerd more than {0} days. Dont show RateMe", RemoteConfig.RateMaxDays));
            return false;
        }
        // The final stack must beat the buy-in by RateWinCoeff: with buy-in 1000 and coefficient
        // 0.3, a stack of 1500 gives 1.5 and passes, 1200 gives 1.2 and fails.
        if (_Player.Money / m_LastBuyin < 1f + RemoteConfig.RateWinCoeff)
        {
            Log(string.Format("Player won {3}%, less than {0}% from money he took to game (BuyIn was {1}, player won {2}). Dont show RateMe", RemoteConfig.RateWinCoeff * 100, Utility.CashToCompactString(m_LastBuyin), Utility.CashToCompactString(_Player.Money), ((_Player.Money / m_LastBuyin) - 1) * 100));
            return false;
        }
        if (Account.instance.Info.Amount < Account.instance.PokerMaxUserMoney)
        {
            Log(string.Format("Player.Money ({0}) is less Max money he ever had ({1}) by {2}. Dont show RateMe", Account.instance.Info.Amount, Account.instance.PokerMaxUserMoney, Account.instance.PokerMaxUserMoney - Account.instance.Info.Amount));
            return false;
        }
        if (!Account.instance.PokerRateMeEnabled)
        {
            Log(string.Format("Player already declined RateMe window. Dont show RateMe", ""));
            return false;
        }
        return true;
    }

    #region EventSink
    private void EventSink_ConnectionState(ConnectionStateEventArgs _Args)
    {
        LogWarning("Poker EventSink_ConnectionState " + _Args.State);

        // Connection changes before initialization, or while a reconnect is already in progress,
        // are ignored.
        if (!m_Initialized)
        {
            return;
        }

        // Only a restored connection is handled: events pause, every player is removed, places are
        // freed, the pot is zeroed and the board is cleared before the table is re-observed.
        if (_Args.State)
        {
            m_Initialized = false;
            foreach (PlayerBase _Player in Players)
            {
                if (_Player is PlayerManualPoker && (_Player as PlayerManualPoker) != null)
                {
                    (_Player as PlayerManualPoker).Phase = PokerPlayerPhase.None;
                }
                this.UnitializeAndRemovePlayer((PlayerPoker)_Player);
            }
            FreePokerPlaces();
            State.TableMoney = 0;
            UpdatePotLabel(State.TableMoney);
            PokerTableInfo _CurrentTable = null;
            // Looks for this table's ID in the list sent with the reconnect; if absent, the table
            // is quit with an error.
            if (_Args.Tables != null)
            {
                foreach (TableInfo _Info in _Args.Tables)
                {
                    if (_Info.ID == Session.Table.ID)
                    {
                        _CurrentTable = _Info as PokerTableInfo;
                        break;
                    }
                }
            }
            BoardCards.DeleteAllCards();
            if (_CurrentTable != null)
            {
                GameClient.instance.Send(new ObservePokerTable(_CurrentTable.ID, (PokerTableState _State) =>
                {
                    // The fresh state rebuilds places and the table before ReturnToPoker is sent;
                    // only its success re-enables event processing.
                    State = _State;
                    CreateAndInitPokerPlaces();
                    this.UpdateTable(false);
                    m_ReturnAfterDisconnect = true;
                    ReplayRecorder.NewReplay(_State, ((PokerTableInfo)Session.Table).BlindsToString());
                    GameClient.instance.Send(new ReturnToPoker(Session.Table.ID, () => 
                    {
                        LogError("Sit now");
                        m_Initialized = true;
                    }, (_Error) => 
                    {
                        LogError(_Error);
                        this.QuitWithError(Language.Get("ERROR_CANT_RETURN_TO_TABLE"));
                    },() => 
                    {
                        LogError("Sit canceled");
                        this.QuitToMenu(false, false);
                    }));
                }, (string _Error) =>
                {
                    LogError("Error on reconnect to table: "+_Error);
                    this.QuitWithError(Language.Get("ERROR_PACKET_SPECTATE"));
                }, () =>
                {
                    this.QuitToMenu(false, false);
                }));
            }
            else
            {
                this.QuitWithError(Language.Get("ERROR_CANT_RETURN_TO_TABLE"));
            }
        }
    }

    protected override void EventSink_GameStarted(GameStartedEventArgs _Args)
    {
        // The base handler runs before CheckEvent, so it also sees events the filter rejects.
        base.EventSink_GameStarted(_Args);
        if(!CheckEvent(_Args))
        {
            return;
        }
        m_GameHasBeenPlayed = true;
        m_IsNewHand = false;
        SetCardsReceived(false);

        // Sitting-out players are left untouched; others become StandBy, or are offered a buy-in
        // when their stack is empty.
        if (ManualPlayer != null && ManualPlayer.Phase != PokerPlayerPhase.Sitout)
        {
            GUIPlayerViewPortraitPoker _View = PlayersAnimator.GetPlayerView(Account.instance.ID);

           // The buy-in offer is only for a visible own player with zero money, outside
           // tournaments, who has not already bought in this round.
           if (_View.IsNotNULL() && _View.Player.Money == 0 && !Session.Tournament && !DidBuyInThisRound)
           {
                // Standing up makes the session a spectator only after the server confirms; it
                // runs when the dialog is declined or the money request fails or is cancelled.
                Action standup = () =>
                {
                    GameClient.instance.Send(new StandupPoker(Session.Table.ID, () =>
                    {
                        Session.Spectate = true;
                    }));
                };
                UIDialogChipsBuyInGame.Instantiate(this, Session.Table, _View.Player ?? Account.instance.DialogHolder, (_Amount, _AutoRebuyEnabled) =>
                {
                    Session.AutoRebuyEnabled = _AutoRebuyEnabled;
                    GameClient.instance.Send(new SetPokerMoney(Session.Table.ID, _Amount, _AutoRebuyEnabled, () =>
                    {
                        Session.Spectate = false;
                        DidBuyInThisRound = true;
                        ManualPlayer.SetPhase(PokerPlayerPhase.BeforeFirstGame);
                    }, (_Error) =>
                    {
                        UIProcessing.DestroyInstance();
                        LogError(_Error);
                        standup();
                    }, () =>
                    {
                        UIProcessing.DestroyInstance();
                        standup();
                    }));
                }, standup, Session.AutoRebuyEnabled, ManualPlayer.PlaceIndex);
            }
            else
            {
                ManualPlayer.SetPhase(PokerPlayerPhase.StandBy);
            }
        }
        // Only a seated session counts as having played for MarathonInfo.
        if (!Session.Spectate)
        {
            MarathonInfo.WasGame = true;
        }
    }

    protected override void EventSink_NewHand(NewHandEventArgs _Args)
    {
        base.EventSink_NewHand(_Args);
        if(!CheckEvent(_Args))
        {
            return;
        }

        // Players are refreshed only when the new hand carries a state; the replay then starts
        // from that state, or from the current one when none was sent.
        if (_Args.State != null)
        {
            UpdateAllPlayers(_Args.State.Players.Select(x => (PlayerInfo)x).ToArray());
        }
        ReplayRecorder.NewReplay(_Args.State ?? State, ((PokerTableInfo)Session.Table).BlindsToString());
    }

    protected override void EventSink_PlayerEnterGame(PlayerEnterGameEventArgs _Args)
    {
        base.EventSink_PlayerEnterGame(_Args);
        if(!CheckEvent(_Args))
        {
            return;
        }

        // The account taking a seat ends spectating and records its stack as the buy-in for the
        // rate-me ratio.
        if (_Args.Player.IsAccount)
        {
            Session.Spectate = false;
            m_LastBuyin = _Args.Player.DAmount;
        }
    }

    protected override void EventSink_PlayerLeaveGame(PlayerLeaveGameEventArgs _Args)
    {
        // Unlike the other handlers, the filter runs before the base, so rejected leave events
        // never reach it.
        if (!CheckEvent(_Args))
        {
            return;
        }
        base.EventSink_PlayerLeaveGame(_Args);
        // A tournament table quits to the menu once no players remain, but only after at least one
        // game has started here.
        if (Session.Tournament && PokerPlayers.Length == 0 && m_GameHasBeenPlayed)
        {
            this.QuitToMenu(true, false);
        }
    }

    protected override void EventSink_PlayerReturned(PlayerReturnedEventArgs _Args)
    {
        // The first return event after a reconnect is consumed without calling the base.
        if (m_ReturnAfterDisconnect)
        {
            m_ReturnAfterDisconnect = false;
        }
        else
        {
            base.EventSink_PlayerReturned(_Args);
        }
    }

    protected override void EventSink_PlayerStake(PlayerStakeEventArgs _Args)
    {
        base.EventSink_PlayerStake(_Args);
        if(!CheckEvent(_Args))
        {
            return;
        }

        // Begin of the own turn hides dialogs for a seated player, warns the multiview slot and
        // starts the own stake timer; another seat's begin zeroes it, and any other status for the
        // own seat shows dialogs again.
        if (_Args.Status == (int)PokerActionState.BeginAction)
        {
            if (IsMyPlace(_Args.Who))
            {
                if (ShouldHideDialogs())
                    DialogManager.instance.Hide();
                MultiviewManager.instance.WarningViewSlot(this);
                m_OwnStakeTime = _Args.Time;
                m_OwnStakeStartTime = TimeProvider.time;
            }
            else
            {
                m_OwnStakeTime = 0;
                m_OwnStakeStartTime = 0;
            }
        }
        else if (IsMyPlace(_Args.Who))
        {
            DialogManager.instance.Show();
        }       
    }
    protected override void EventSink_Call(CallEventArgs _Args)
    {
        base.EventSink_Call(_Args);
        // Zero-bet calls by other seats are ignored entirely.
        if (!CheckEvent(_Args) || (_Args.LastBet == 0 && !IsMyPlace(_Args.Who)))
        {
            return;
        }

        // A non-zero call by the own seat hides dialogs whatever the status; EndAction for the own
        // seat shows them again.
        if (_Args.LastBet != 0 && IsMyPlace(_Args.Who) && ShouldHideDialogs())
        {
            DialogManager.instance.Hide();
        }
        
        if (_Args.Status == (int)PokerActionState.BeginAction && IsMyPlace(_Args.Who))
        {
            if (ShouldHideDialogs())
                DialogManager.instance.Hide();
        }
        else if (_Args.Status == (int)PokerActionState.EndAction && IsMyPlace(_Args.Who))
        {
            DialogManager.instance.Show();
        }
    }

    protected override void EventSink_Raise(RaiseEventArgs _Args)
    {
        base.EventSink_Raise(_Args);
        if (!CheckEvent(_Args))
        {
            return;
        }

        if (_Args.LastBet != 0 && IsMyPlace(_Args.Who) && ShouldHideDialogs())
        {
            DialogManager.instance.Hide();
        }

        if (_Args.Status == (int)PokerActionState.BeginAction && IsMyPlace(_Args.Who))
        {
            if (ShouldHideDialogs())
                DialogManager.instance.Hide();
        }
        else if (_Args.Status == (int)PokerActionState.EndAction && IsMyPlace(_Args.Who))
        {
            DialogManager.instance.Show();
        }
    }

    protected override void EventSink_Bet(BetEventArgs _Args)
    {
        base.EventSink_Bet(_Args);

        // Because && binds tighter than ||, this returns when the filter fails or when another
        // seat bets nothing.
        if (!CheckEvent(_Args) || _Args.LastBet <= 0 && !IsMyPlace(_Args.Who))
        {
            return;
        }

        if (_Args.LastBet != 0 && IsMyPlace(_Args.Who) && ShouldHideDialogs())
        {
            DialogManager.instance.Hide();
        }

        if (_Args.Status == (int)PokerActionState.BeginAction && IsMyPlace(_Args.Who))
        {
            if (ShouldHideDialogs())
                DialogManager.instance.Hide();
        }
        else if (_Args.Status == (int)PokerActionState.EndAction && IsMyPlace(_Args.Who))
        {
            DialogManager.instance.Show();
        }
    }
    protected override void EventSink_Fold(FoldEventArgs _Args)
    {
        base.EventSink_Fold(_Args);
        if (!CheckEvent(_Args))
        {
            return;
        }

        if (_Args.Status == (int)PokerActionState.BeginAction && IsMyPlace(_Args.Who))
        {
            if (ShouldHideDialogs())
                DialogManager.instance.Hide();
        }
        else if (_Args.Status == (int)PokerActionState.EndAction && IsMyPlace(_Args.Who))
        {
            // After the own fold ends, dialogs return, the fold is applied to the manual player
            // and the instant-action buttons are hidden; EventSink_Check does the same with a
            // check.
            DialogManager.instance.Show();

            if ((GetPlayer(_Args.Who) as PlayerManualPoker) != null)
            {
                (GetPlayer(_Args.Who) as PlayerManualPoker).DoFold();
            }
            HidePanel();
        }
    }
    protected override void EventSink_Check(CheckEventArgs _Args)
    {
        base.EventSink_Check(_Args);
        if (!CheckEvent(_Args))
        {
            return;
        }

        if (_Args.Status == (int)PokerActionState.BeginAction && IsMyPlace(_Args.Who))
        {
            if (ShouldHideDialogs())
                DialogManager.instance.Hide();
        }
        else if (_Args.Status == (int)PokerActionState.EndAction && IsMyPlace(_Args.Who))
        {
            DialogManager.instance.Show();

            if ((GetPlayer(_Args.Who) as PlayerManualPoker) != null)
            {
                (GetPlayer(_Args.Who) as PlayerManualPoker).DoCheck();
            }
            HidePanel();
        }
    }
    protected override void EventSink_Ante(AnteEventArgs _Args)
    {
        base.EventSink_Ante(_Args);
        if (!CheckEvent(_Args))
        {
            return;
        }

        // Antes only hide dialogs at the start of the own turn and never show them again here.
        if (_Args.Status == (int)PokerActionState.BeginAction && IsMyPlace(_Args.Who))
        {
            if (ShouldHideDialogs())
                DialogManager.instance.Hide();
        }
    }

    protected override void EventSink_PlayerCards(CardsCombinationEventArgs _Args)
    {
        base.EventSink_PlayerCards(_Args);
        if(!CheckEvent(_Args))
        {
            return;
        }

        // Hints are shown only for combinations above HighCard, and only when the account enables
        // them and has a seat.
        if (ManualPlayer != null && Account.instance.EnableCardHints && _Args.CardCombination != CardCombination.None && _Args.CardCombination != CardCombination.HighCard)
        {
            HighlightCards(_Args.CardCombination, _Args.Cards.ToList(), ManualPlayer.PlaceIndex);
            m_CardCombinationLabel.Show(_Args.CardCombination);
        }
    }

    private void EventSink_TournamentWin(TournamentWinEventArgs _Args)
    {
        // Only a win for this table's desk is stored; it is enqueued later by
        // ShowWinnersCoroutineDone or OnDetachView.
        if(this.IsNotNULL() && Session != null && Session.Table != null && Session.Table.ID == _Args.DeskID)
        {
            m_TournamentWinEventArgs = _Args;
        }
    }

    private void EventSink_TimeOut(TimeOutEventArgs _Args)
    {
        if(!CheckEvent(_Args))
        {
            return;
        }
        PlayerPoker _Player = GetPlayer(_Args.Who);
        if (_Player == null)
        {
            Print.Log("EventSink_TimeOut player is null, who=" + _Args.Who);
            return;
        }
        // Only the account's own player in the DoingStake phase is acted on; other timeouts are
        // ignored.
        if (_Player.Info.IsAccount)
        {
            PlayerManualPoker _ManualPlayer = (PlayerManualPoker)_Player;
            Print.Log("Manual player imeout: " + _ManualPlayer.TimeoutActionsCount);
            if (_ManualPlayer.Phase == PokerPlayerPhase.DoingStake)
            {
                // From the third counted timeout on, the player stands up if allowed and not in a
                // tournament; otherwise the turn is checked when a check is allowed and folded
                // when not.
                if (_ManualPlayer.TimeoutActionsCount >= STANDUP_AFTER_TIMEOUT_THRESHOLD && CanStandUp && !Session.Tournament)
                {
                    Print.Log("Manual player standup after timeout");
                    this.StandUp();
                }
                else
                {
                    if (m_PlayerCanCheck)
                    {
                        HidePanel();
                        _ManualPlayer.DoCheck(true, true);
                    }
                    else
                    {
                        HidePanel();
                        _ManualPlayer.DoFold(true, true);
                    }
                }
            }
        }
    }
    private void EventSink_PlayerStakePrivate(PlayerStakeEventArgsPrivate _Args)
    {
        if(!CheckEvent(_Args))
        {
            return;
        }
        // Stored for EventSink_TimeOut, which uses it to choose between check and fold.
        m_PlayerCanCheck = _Args.Check;
    }
    #endregion

    private void HidePanel()
    {
        if (m_PokerScreenPanel.IsNotNULL())
            m_PokerScreenPanel.HideInstantActionsButtons();
    }

    public override void OnDetachView()
    {
        // A pending leave request is sent to the table manager when the view detaches.
        if (LeaveRequest)
        {
            TableManager.instance.Leave(Session.Table, null);
        }
        if (ManualPlayer != null && ShouldShowRateMeWindow(ManualPlayer))
        {
            // Every outcome of the dialog disables it, so the prompt is offered at most once per
            // account.
            GameManager.instance.DrawRateMeDialog(() =>
            {
                Account.instance.PokerRateMeEnabled = false;
            }, () =>
            {
                Account.instance.PokerRateMeEnabled = false;
            }, () =>
            {
                Account.instance.PokerRateMeEnabled = false;
            });
        }
        
        // Restores the DialogManager's default resolvers when the table view goes away.
        DialogManager.instance.OnStartResolver = DialogManager.StartResolver; 
        DialogManager.instance.OnHideResolver = DialogManager.HideResolver; 

        // Flushes a held tournament win that the winners display did not get to enqueue.
        if (m_TournamentWinEventArgs != null)
        {
            EventManager.instance.EnqueueEvent(m_TournamentWinEventArgs);
            m_TournamentWinEventArgs = null;
        }
        base.OnDetachView();
    }

    /// <summary>
    /// Dialogs are hidden during play only for a seated player; spectators keep them.
    /// </summary>
    private bool ShouldHideDialogs()
    {
        if(!Session.Spectate)
        {
            return true;
        }
       
        return false;
    }
}
