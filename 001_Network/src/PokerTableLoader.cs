/*
 * Opens poker tables from the lobby by joining as a player, watching as a spectator, creating a
 * table or using play-now, and also starts sit-and-go and shootout tournaments. Most entry points
 * follow the same chain: TryFreeSlot may first leave or switch to an existing multiview table,
 * then a blurred loader opens and table events start buffering. Next an ObservePokerTable request
 * fetches the table state, an optional JoinPokerTable request takes a seat, and LoadTable attaches
 * a Poker view in a slot chosen by GetFreeSlot. Every failure or no-reply path hides the loader
 * and stops the event buffering that was started for that table ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Network.Packets;

[SupportGame(GameID.POKER)]
public class PokerTableLoader : TableLoader
{
    #region Unity

    /// <summary>
    /// Subscribes to the play-now result events for as long as this loader is enabled.
    /// </summary>
    private void OnEnable()
    {
        EventSink.PlayNow += EventSink_PlayNow;
        EventSink.PlayNowTournament += EventSink_PlayNowTournament;
        EventSink.PlayNowFailed += EventSink_PlayNowFailed;
    }

    /// <summary>
    /// Removes each handler added in OnEnable, so a disabled loader does not open tables for
    /// play-now results.
    /// </summary>
    private void OnDisable()
    {
        EventSink.PlayNow -= EventSink_PlayNow;
        EventSink.PlayNowTournament -= EventSink_PlayNowTournament;
        EventSink.PlayNowFailed -= EventSink_PlayNowFailed;
    }

    #endregion

    #region Event Handlers

    /// <summary>
    /// A successful cash-game play-now reports the player count of the returned table, then hides
    /// the search loader before ObserveAfterPlayNow opens its own loader for the same table.
    /// </summary>
    private void EventSink_PlayNow(PlayNowEventArgs _Args)
    {
        MetricsManager.instance.Send(MetricsEventType.PLAYNOW_SUCCESS, new Dictionary<string, string>() { { "players", _Args.TableInfo.Players.Length.ToString() } });
        UIBlurredLoader.DestroyInstance(null);
        ObserveAfterPlayNow(_Args.TableInfo, null);
    }

    /// <summary>
    /// Same as EventSink_PlayNow, but passes the tournament flag so TryFreeSlot and LoadTable treat
    /// the table as a tournament.
    /// </summary>
    private void EventSink_PlayNowTournament(PlayNowTournamentEventArgs _Args)
    {
        MetricsManager.instance.Send(MetricsEventType.PLAYNOW_TN_SUCCESS, new Dictionary<string, string>() { { "players", _Args.TableInfo.Players.Length.ToString() } });
        UIBlurredLoader.DestroyInstance(null);
        ObserveAfterPlayNow(_Args.TableInfo, null, true);
    }

    /// <summary>
    /// Hides the loader and shows and logs the generic play-now error.
    /// </summary>
    private void EventSink_PlayNowFailed(EventArgs _Args)
    {
        UIBlurredLoader.DestroyInstance(null);
        UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_PACKET_PLAYNOW"), true);
        StatisticManager.LogErrorMessage("ERROR_PACKET_PLAYNOW");
    }

    #endregion

    public override void Play(TableInfo _Join, int _Place, System.Action _Return, bool _ChipsDialog = false, bool _IsPlayNow = false)
    {
        // nothing
    }

    /// <summary>
    /// Observes the table first, then tries to take a seat. If no seat is free, the state that was
    /// already received is used to open the table as a spectator. If TryFreeSlot has to leave
    /// another table first, it returns false and re-runs this call once that leave succeeds. The
    /// retry does not pass _IsPlayNow, so that flag falls back to false.
    /// </summary>
    public override void Play(TableInfo _Join, System.Action _Return, bool _ChipsDialog = false, bool _IsPlayNow = false)
    {
        if (!TryFreeSlot(_Join, false, () => Play(_Join, _Return, _ChipsDialog)))
            return;

        UIBlurredLoader.Instantiate(delegate
        {
            // Buffering starts before the observe request, so table events that arrive while the
            // view is not yet built are kept; every failure and no-reply callback below ends it
            // again.
            EventBuffer.BeginListenTable(_Join.ID);
            CheckServerIDIsValid(_Join.ServerID);
            GameClient.instance.Send(new ObservePokerTable(_Join.ID, delegate (PokerTableState _State)
            {
                RefreshLobby(_Join);

                // The buy-in is capped at the account's real balance, for example a buy-in of 500
                // with a balance of 300 sends 300 chips.
                double chips;
                if (_Join.YourBuyIn <= Account.instance.Info.RealAmount)
                    chips = _Join.YourBuyIn;
                else
                    chips = Account.instance.Info.RealAmount;

                int place;
                // GetFreePlace also returns true when the account already sits at or has reserved
                // a seat, and in that case the join request goes to that seat.
                if (GetFreePlace(_State.SeatPlaces, _State.Players, _State.ReservedPlaces, out place))
                {
                    GameClient.instance.Send(new JoinPokerTable(_Join.ID, place, chips, _State.AutoRebuyEnabled, delegate (int _Place)
                    {
                        // Session is built with spectate false, so the view opens as a seated
                        // player.
                        LoadTable(new Session(_Join, false, _Return, _IsPlayNow, _State.AutoRebuyEnabled), _State);
                    },
                    delegate (string _Error)
                    {
                        UIBlurredLoader.DestroyInstance();
                        UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_PACKET_JOINTABLE"), true);
                        StatisticManager.LogErrorMessage("ERROR_PACKET_JOINTABLE");
                        EventBuffer.FinishListenTable(_Join.ID);
                    },
                    delegate ()
                    {
                        UIBlurredLoader.DestroyInstance();
                        EventBuffer.FinishListenTable(_Join.ID);
                    }));
                }
                else
                    LoadTable(new Session(_Join, true, _Return, false, _State.AutoRebuyEnabled), _State);
            },
            delegate (string _Error)
            {
                UIBlurredLoader.DestroyInstance();
                UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_PACKET_SPECTATE"), true);
                StatisticManager.LogErrorMessage("ERROR_PACKET_SPECTATE");
                EventBuffer.FinishListenTable(_Join.ID);
            },
            delegate ()
            {
                UIBlurredLoader.DestroyInstance();
                EventBuffer.FinishListenTable(_Join.ID);
            }));
        }, Language.Get("LOBBY_SEARCH_TABLES"));
    }

    /// <summary>
    /// Only PokerTableInfo carries the parameters needed here. The chip check uses the minimum
    /// buy-in before anything is sent. The new table's settings combine the account's desk
    /// selection type and difficulty with the bet, seat count, speed and pro flag from the passed
    /// table.
    /// </summary>
    public override void Create(TableInfo _Create, System.Action _Return)
    {
        var table = _Create as PokerTableInfo;

        if (table == null)
        {
            Print.LogError("Expected PokerTableInfo, got: " + _Create);
            return;
        }

        if (!GameManager.instance.IsEnoughChips(table.Buyin.MinBuyin))
            return;

        // Shared by the create request and the follow-up Desk lookup, so either failure ends with
        // the same create-table error.
        var failureDelegate = new Action<string>((_ErrorMessage) =>
        {
            UIBlurredLoader.DestroyInstance();
            InstantiateCreateTableError();
        });

        UIBlurredLoader.Instantiate(delegate
        {
            GameClient.instance.Send(new CreatePokerTable(
                    Account.instance.Info.PokerDesksSelectionType,
                    Account.instance.PokerTableDifficulty,
                    table.MinBet,
                    table.Places,
                    table.Speed,
                    table.IsPro,
                    delegate (ulong _DeskID)
                    {
                        // The loader is hidden here because Play, called after the Desk lookup,
                        // may open its own loader.
                        UIBlurredLoader.DestroyInstance();
                        GameClient.instance.Send(new Desk(_DeskID, true, delegate (TableInfo _Table)
                        {
                            // Joins the newly created table through the normal Play path, with
                            // _ChipsDialog set to true.
                            Play(_Table, _Return, true);
                        },
                        failureDelegate));
                    },
                    failureDelegate,
                    delegate ()
                    {
                        UIBlurredLoader.DestroyInstance();
                    }));
        }, Language.Get("LOBBY_SEARCH_TABLES"));
    }

    /// <summary>
    /// When CheckNovice has to ask the novice question first, it returns true and this call stops;
    /// the dialog's answer may call PlayNow again.
    /// </summary>
    public override void PlayNow(System.Action _Return)
    {
        if (CheckNovice(_Return))
            return;

        MetricsManager.instance.Send(MetricsEventType.PLAYNOW_REQUEST, null);
        UIBlurredLoader.Instantiate(delegate
        {
            // No success callback is given here; in this class a play-now table is opened by the
            // EventSink.PlayNow and PlayNowTournament handlers. An unknown novice status is sent
            // as false.
            GameClient.instance.Send(new PlayNowPoker(Account.instance.PokerNovice.HasValue ? Account.instance.PokerNovice.Value : false, null,
                delegate (string _Error)
                {
                    UIBlurredLoader.DestroyInstance();
                    UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_PACKET_PLAYNOW"), true);
                    StatisticManager.LogErrorMessage("ERROR_PACKET_PLAYNOW");
                },
                delegate ()
                {
                    // The parameterless callback only hides the loader and records a play-now
                    // timeout metric.
                    UIBlurredLoader.DestroyInstance();
                    MetricsManager.instance.Send(MetricsEventType.PLAYNOW_TIMEOUT, null);
                }));
        }, Language.Get("LOBBY_SEARCH_TABLES"));
    }

    /// <summary>
    /// In Mode1 multiview, an open tournament table view is brought to front instead of starting
    /// another sit-and-go.
    /// </summary>
    public static void PlaySitnGoTournament(long _Buyin)
    {
        if (Account.instance.EnableMultiview && AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode1)
        {
            if (TableManager.instance.SwitchToTableViewIfAvaliable(table => table.Session != null && table.Session.Tournament))
                return;
        }
        UIBlurredLoader.Instantiate(delegate
        {
            // All three callbacks hide the loader, and only the error callback shows a dialog.
            GameClient.instance.Send(new PlayNowPokerSitnGo(_Buyin,
                delegate ()
                {
                    UIBlurredLoader.DestroyInstance();
                },
                delegate (string _Error)
                {
                    UIBlurredLoader.DestroyInstance();
                    UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_PACKET_PLAYNOW"), true);
                    StatisticManager.LogErrorMessage("ERROR_PACKET_PLAYNOW");
                },
                delegate ()
                {
                    UIBlurredLoader.DestroyInstance();
                }));
        }, Language.Get("LOBBY_SEARCH_TABLES"));
    }

    /// <summary>
    /// Uses the same Mode1 shortcut as PlaySitnGoTournament, then requests a play-now for the desk
    /// type of the given round.
    /// </summary>
    public static void PlayShootoutTournament(int _Round)
    {
        if (Account.instance.EnableMultiview && AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode1)
        {
            if (TableManager.instance.SwitchToTableViewIfAvaliable(table => table.Session != null && table.Session.Tournament))
                return;
        }

        // Rounds are 1-based and limited to 1 through 3.
        if (_Round < 1 || _Round > 3)
        {
            Print.LogError(String.Format("Poker support only rounds 1-3 in shootout tournament but you are trying to load Round #{0}", _Round));
            return;
        }

        var shootoutTournamentDeskTypes = TournamentManager.instance.ShootoutTournamentDeskTypes;

        // The round is also checked against the configured desk types. For example, round 3 with
        // only two entries logs an error instead of indexing past the array.
        if (_Round > shootoutTournamentDeskTypes.Length)
        {
            Print.LogError(String.Format("Tournament error"));
            return;
        }

        GameClient.instance.Send(
            new PlayNowPokerShootout(
                TournamentManager.instance.ShootoutTournamentDeskTypes[_Round - 1].TournamentDeskType,
                null,
                delegate (string _Error)
                {
                    UIBlurredLoader.DestroyInstance();
                    UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_PACKET_PLAYNOW"), true);
                    StatisticManager.LogErrorMessage("ERROR_PACKET_PLAYNOW");
                },
                delegate ()
                {
                    UIBlurredLoader.DestroyInstance();
                }));
    }

    /// <summary>
    /// Decides from ShootOutLevel how to enter a round and does no range check on _Round before
    /// indexing. When the level equals _Round + 2, a chip check is made against the round's chip
    /// buy-in. When the level is lower, a dialog offers to pay the gold buy-in with coins. When it
    /// is higher, nothing happens. For example, with round 1, level 3 takes the chip path, level 2
    /// gets the coin dialog and level 4 does nothing.
    /// </summary>
    public static void PlayShootoutTournament(int _Round, Action _Play, Action _Close)
    {
        var chips = Account.instance.Info.ShootOutLevel;
        var shootOutLevel = TournamentManager.instance.ShootoutTournamentDeskTypes[_Round - 1];
        if (chips == _Round + 2)
        {
            var buyIn = shootOutLevel.TournamentBuyIn;

            // The callback only closes, and only on true; a true result returned right away also
            // runs _Play before closing.
            var result = GameManager.instance.IsEnoughChips(buyIn, delegate (bool _Value)
            {
                if (_Value)
                {
                    if (_Close != null)
                        _Close();
                }
            });
            // Play and close run here only when the chip check succeeds at once.
            if (result)
            {
                if (_Play != null)
                    _Play();
                if (_Close != null)
                    _Close();
            }
        }
        else if (chips < _Round + 2)
        {

            var cancel = new UIContentButton() { Text = Language.Get("GENERAL_CANCEL") };

            var gold = shootOutLevel.GoldByuin;

            var button = new UIContentButton()
            {
                Text = Utility.StringFormat(Language.Get("POKER_BUY_COINS_TO_SHOOTOUT"), gold),
                Delegate = delegate ()
                {
                    // Uses the same pattern as the chip path, but checks coins against the gold
                    // buy-in when the player confirms.
                    var result = GameManager.instance.IsEnoughCoins(gold, delegate (bool _Value)
                    {
                        if (_Value)
                        {
                            if (_Close != null)
                                _Close();
                        }
                    });
                    if (result)
                    {
                        if (_Play != null)
                            _Play();

                        if (_Close != null)
                            _Close();
                    }
                }
            };
            // The dialog has a cancel button with no delegate and a confirm button that runs the
            // coin check.
            UIDialogText.Instantiate("NotEnoughCoinsDialog", new UISize(640, 305), Language.Get("POKER_BUY_COINS_TO_SHOOTOUT_CAPTION"), Utility.StringFormat(Language.Get("POKER_BUY_COINS_TO_SHOOTOUT_TEXT"), gold, _Round), new UIContentButton[] { cancel, button });
        }
    }

    /// <summary>
    /// Always opens the table as a spectator, with no join request. The tournament flag passed to
    /// TryFreeSlot is true only for a PokerTableInfo marked as a tournament.
    /// </summary>
    public override void Observe(TableInfo _Join, System.Action _Return)
    {
        if (!TryFreeSlot(_Join, _Join is PokerTableInfo && (_Join as PokerTableInfo).IsTournament, () => Observe(_Join, _Return)))
            return;

        UIBlurredLoader.Instantiate(delegate
        {
            EventBuffer.BeginListenTable(_Join.ID);
            CheckServerIDIsValid(_Join.ServerID);
            GameClient.instance.Send(new ObservePokerTable(_Join.ID, delegate (PokerTableState _State)
            {
                RefreshLobby(_Join);
                LoadTable(new Session(_Join, true, _Return, false, false), _State);
            },
            delegate (string _Error)
            {
                UIBlurredLoader.DestroyInstance();
                UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_PACKET_PLAYNOW"), true);
                StatisticManager.LogErrorMessage("ERROR_PACKET_PLAYNOW");
                EventBuffer.FinishListenTable(_Join.ID);
            },
            delegate ()
            {
                UIBlurredLoader.DestroyInstance();
                EventBuffer.FinishListenTable(_Join.ID);
            }));
        }, Language.Get("LOBBY_SEARCH_TABLES"));
    }

    public override void RequestInfo(TableInfo _Table, System.Action<TableInfo> _Success, System.Action<string> _Failed)
    {
        // Only the one table is requested; the reply is searched by ID because the returned array
        // is not assumed to hold only that table or to keep its order.
        GameClient.instance.Send(new DesksInfo(new TableInfo[] { _Table },
            delegate (TableInfo[] _Tables)
            {
                var table = Array.Find(_Tables, obj => obj.ID == _Table.ID);
                if (table != null)
                {
                    if (_Success != null)
                        _Success(table);
                }
                else if (_Failed != null)
                    _Failed("Cant find table");
            },
            _Failed));
    }

    public override void Leave(TableInfo _Table, System.Action _Success)
    {
        // A table whose ID equals ulong.MaxValue sends no leave request, and _Success is then
        // never called.
        if (_Table.ID != ulong.MaxValue)
        {
            GameClient.instance.Send(new LeavePokerDesk(_Table.ID, _Success));
        }
    }

    /// <summary>
    /// Returns true only when the novice question was shown, which tells PlayNow to stop. This
    /// happens only when remote config asks for it and the account has no stored answer yet, so
    /// after one answer this returns false.
    /// </summary>
    private bool CheckNovice(Action _Return)
    {
        if (!RemoteConfig.CheckNovicePlayers)
            return false;

        if (Account.instance.PokerNovice.HasValue)
            return false;

        UIDialogModal instance = null;
        bool? isNovice = null;
        // Yes stores false and No stores true; closing the dialog without pressing a button leaves
        // the value null.
        instance = UIDialogText.Instantiate("QUESTION_IS_NOVICE", Language.Get("DIALOG_QUESTION_IS_NOVICE_TITLE"), string.Empty, new UIContentButton[] {
        new UIContentButton()
        {
            Text = Language.Get("DIALOG_QUIT_YES"),
            Delegate = delegate ()
            {
                isNovice = false;
            }
        },
        new UIContentButton()
        {
            Text = Language.Get("DIALOG_QUIT_NO"),
            Delegate = delegate ()
            {
                isNovice = true;
            }
        } }, true, UIPriority.Dialog, UIDialog.BehaviourType.Nothing);

        // Runs when the dialog closes. A Yes answer stores false and calls PlayNow again, which
        // now passes CheckNovice. A No answer or no answer stores false for a null value and opens
        // the tutorial instead.
        instance.Return = delegate ()
        {
            StatisticManager.LogNoviceAnswer(isNovice);
            Account.instance.PokerNovice = isNovice.HasValue ? isNovice.Value : false;
            if (isNovice.HasValue && isNovice.Value == false)
                PlayNow(_Return);
            else
                PokerTutorial.Instantiate(true, MultiviewSlot.All);
        };


        return true;
    }

    /// <summary>
    /// Called after every table load, so the novice status is set to false once any table has been
    /// opened.
    /// </summary>
    private void SwitchNovice()
    {
        Account.instance.PokerNovice = false;
    }

    /// <summary>
    /// With no current table, _Join runs at once. A seated player must confirm leaving, while a
    /// spectator quits with no prompt. In both cases _Join runs right after QuitToMenu is called,
    /// without waiting for it.
    /// </summary>
    private void ConfirmLeaveAndThenJoinNewTable(Table _NewTable, System.Action _Join, System.Action _Cancel)
    {
        if (_NewTable.IsNULL())
        {
            if (_Join != null)
                _Join();
            return;
        }

        Poker PokerView = _NewTable as Poker;
        if (!PokerView.Session.Spectate)
        {
            UIDialogText.Instantiate("LEAVE_TABLE_AND_JOIN_OTHER_DIALOG", Language.Get("DIALOG_LEAVE_TABLE_AND_JOIN_OTHER_TITLE"), Language.Get("DIALOG_LEAVE_TABLE_AND_JOIN_OTHER_TEXT"), new UIContentButton[] {
            new UIContentButton()
            {
                Text = Language.Get("DIALOG_QUIT_YES"),
                Delegate = delegate ()
                {
                    PokerView.QuitToMenu(false, false, "DIALOG_LEAVE_TABLE_TITLE", "DIALOG_LEAVE_TABLE_TEXT", null, true);

                    if (_Join != null)
                        _Join();
                }
            },
            new UIContentButton()
            {
                Text = Language.Get("DIALOG_QUIT_NO"),
                Type = UIContentButton.ButtonType.Positive,
                Delegate = delegate ()
                {
                    if (_Cancel != null)
                        _Cancel();
                }
            } });
        }
        else
        {
            PokerView.QuitToMenu(false, false, "DIALOG_LEAVE_TABLE_TITLE", "DIALOG_LEAVE_TABLE_TEXT", null, true);

            if (_Join != null)
                _Join();
        }
    }

    #region Multiview funcs

    /// <summary>
    /// Returns true when the caller may continue. Returns false after either switching to the view
    /// that already shows this table, or starting to leave a view with _RepeatAction run on
    /// success. The views are checked in order, and the first view that matches any rule decides
    /// the result. Tutorial views are never counted.
    /// </summary>
    private bool TryFreeSlot(TableInfo _TableInfo, bool _IsTournament, Action _RepeatAction)
    {
        if (!TableManager.instance.HasTableView())
            return true;

        foreach (Table view in MultiviewManager.instance.Views.OfType<Table>())
        {
            if (view is PokerTutorial)
                continue;

            if (view.Session.Table.ID == _TableInfo.ID)
            {
                // The same table is already open, so its slot is brought to front once the loader
                // is gone.
                UIBlurredLoader.DestroyInstance(() => MultiviewManager.instance.SwitchToView(view.Slot));
                return false;
            }

            // In Mode2, joining any tournament other than a sit-and-go while a view shows a
            // shootout round first leaves that shootout table.
            if (AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode2 && view is Poker && _TableInfo is PokerTableInfo)
            {
                PokerTableInfo viewInfo = (PokerTableInfo)view.Session.Table;
                if ((_TableInfo as PokerTableInfo).IsTournament && (_TableInfo as PokerTableInfo).TournamentDeskType != PokerTournamentDeskType.Sitngo
                    && (viewInfo.TournamentDeskType == PokerTournamentDeskType.ShootoutRound1
                    || viewInfo.TournamentDeskType == PokerTournamentDeskType.ShootoutRound2
                    || viewInfo.TournamentDeskType == PokerTournamentDeskType.ShootoutRound3))
                {
                    LeaveFromTable(view, _RepeatAction);
                    return false;
                }
            }

            // Because && binds tighter than ||, this reads as two cases. In Mode1 a view of the
            // same kind is left, since each kind has one fixed slot. In Mode2 a view is left when
            // neither bottom slot is free.
            if (view.Session.Tournament == _IsTournament && AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode1
                || GetFreeSlot(_IsTournament) == MultiviewSlot.All && AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode2)
            {
                LeaveFromTable(view, _RepeatAction);
                return false;
            }

            // A table on another server than the connected one also makes the current view leave
            // first.
            if (_TableInfo.ServerID != GameClient.instance.ConnectedServerID)
            {
                LeaveFromTable(view, _RepeatAction);
                return false;
            }
        }

        return true;
    }

    private void LeaveFromTable(Table _Table, Action _Success)
    {
        // The second flag is set only for a seated player, not for a spectator.
        _Table.QuitToMenu(true, !_Table.Session.Spectate, "DIALOG_LEAVE_TABLE_AND_JOIN_OTHER_TITLE", "DIALOG_LEAVE_TABLE_AND_JOIN_OTHER_TEXT", _Success);
    }

    /// <summary>
    /// Mode1 always gives tournaments bottom-left and cash tables bottom-right. In Mode2, a
    /// requested bottom slot is kept when it holds no table or only the tutorial. Otherwise
    /// tournaments try left then right, and cash tables try right then left. All means both bottom
    /// slots hold Poker views; this is also returned for other modes.
    /// </summary>
    private MultiviewSlot GetFreeSlot(bool _IsTournament, MultiviewSlot _Slot = MultiviewSlot.All)
    {
        if (AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode1)
            return _IsTournament ? MultiviewSlot.BottomLeft : MultiviewSlot.BottomRight;

        if (AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode2)
        {
            if (_Slot == MultiviewSlot.BottomLeft || _Slot == MultiviewSlot.BottomRight)
            {
                MultiviewNode view = MultiviewManager.instance.GetViewInSlot(_Slot);
                if (!(view is Table) || view is PokerTutorial)
                    return _Slot;
            }

            MultiviewNode viewBottomLeft, viewBottomRight;

            viewBottomLeft = MultiviewManager.instance.GetViewInSlot(MultiviewSlot.BottomLeft);
            viewBottomRight = MultiviewManager.instance.GetViewInSlot(MultiviewSlot.BottomRight);

            if (_IsTournament)
            {
                if (!(viewBottomLeft is Poker))
                    return MultiviewSlot.BottomLeft;

                if (!(viewBottomRight is Poker))
                    return MultiviewSlot.BottomRight;
            }
            else
            {
                if (!(viewBottomRight is Poker))
                    return MultiviewSlot.BottomRight;

                if (!(viewBottomLeft is Poker))
                    return MultiviewSlot.BottomLeft;
            }
        }

        return MultiviewSlot.All;
    }
    #endregion

    /// <summary>
    /// The slot is chosen before the view is created, so the view it replaces is still checked.
    /// Resources are freed after the new view is attached and before it is initialized with the
    /// observed state. The novice status is cleared and the loader hidden last, after the optional
    /// callback.
    /// </summary>
    private void LoadTable(Session _Session, PokerTableState _State, System.Action _Success = null)
    {
        var slot = GetFreeSlot(_Session.Tournament, MultiviewManager.instance.CurrentSlot);
        var view = MenuUtils.CreateAndAttachView<Poker>(slot);
        FreeResources();
        view.Initialize(_Session, _State);

        UIDialogGiftsShop.Instantiate(view, null, null, null, true);

        if (_Success != null)
            _Success();

        SwitchNovice();
        StatisticManager.LogTableJoined(_Session.Spectate);
        UIBlurredLoader.DestroyInstance();
    }

    /// <summary>
    /// Returns true with the account's current seat or reserved seat when it has one; otherwise it
    /// takes the first seat that is neither occupied nor reserved. For example, seats [1,2,3,4]
    /// with players on 1 and 3 and seat 2 reserved give 4.
    /// </summary>
    private bool GetFreePlace(int[] _AllPlaces, List<PokerPlayerInfo> _Players, ReservedPlace[] _RecervedPlaces, out int _Place)
    {
        if (Account.instance != null && Account.instance.Info != null)
        {
            PokerPlayerInfo player = _Players.FirstOrDefault(p => p.ID == Account.instance.ID);
            if (player != null)
            {
                Print.Log("we should not join, we are already sitting there");
                _Place = player.Place;
                return true;
            }
        }
        if( _RecervedPlaces != null )
        {
            var reservedPlace = _RecervedPlaces.FirstOrDefault(r => r.PlayerID == Account.instance.ID);
            if(reservedPlace != null)
            {
                _Place = reservedPlace.PlaceID;
                return true;
            }
        }
        var places = _AllPlaces.Except(_Players.Select(_r => _r.Place)).ToList();
        if (_RecervedPlaces != null)
        {
            places = places.Except(_RecervedPlaces.Select(_r => _r.PlaceID)).ToList();
        }

        // An empty list yields 0, so a 0 result is treated as no free seat; the seat becomes -1
        // and an error is shown and logged.
        _Place = places.FirstOrDefault();

        if (_Place == 0)
        {
            _Place = -1;
            UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_NO_PLACE"), true);
            StatisticManager.LogErrorMessage("ERROR_NO_PLACE");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Handles a play-now result: it observes the table, then either opens it for an account that
    /// is already seated, gives up on low chips, or joins with the full YourBuyIn, which is not
    /// capped by the balance as it is in Play. When no seat is free, it opens as a spectator. A
    /// retry through TryFreeSlot keeps the tournament flag.
    /// </summary>
    private void ObserveAfterPlayNow(TableInfo _Join, Action _Return, bool _Tournament = false)
    {
        if (!TryFreeSlot(_Join, _Tournament, () => ObserveAfterPlayNow(_Join, _Return, _Tournament)))
            return;

        UIBlurredLoader.Instantiate(delegate
        {
            EventBuffer.BeginListenTable(_Join.ID);
            CheckServerIDIsValid(_Join.ServerID);
            GameClient.instance.Send(new ObservePokerTable(_Join.ID, delegate (PokerTableState _State)
            {
                RefreshLobby(_Join);
                // Undoes the observation by sending a leave request and stopping event buffering;
                // on low chips this happens without a dialog.
                Action onJoinFailed = () =>
                {
                    UIBlurredLoader.DestroyInstance();
                    GameClient.instance.Send(new LeavePokerDesk(_Join.ID, null));
                    EventBuffer.FinishListenTable(_Join.ID);
                };

                // Matches by the IsAccount flag rather than by ID as GetFreePlace does; the table
                // then loads as a player without sending a join request.
                bool alreadySit = _State.Players.Any(player => player.IsAccount);
                if (alreadySit)
                {
                    LoadTable(new Session(_Join, false, _Return, true, false), _State);
                }
                else if (!GameManager.instance.IsEnoughChips(_Join.Buyin.MinBuyin))
                {
                    onJoinFailed();
                }
                else
                {
                    int place;
                    if (GetFreePlace(_State.SeatPlaces, _State.Players, _State.ReservedPlaces, out place))
                    {
                        GameClient.instance.Send(new JoinPokerTable(_Join.ID, place, _Join.YourBuyIn, _State.AutoRebuyEnabled, delegate (int _Place)
                        {
                            LoadTable(new Session(_Join, false, _Return, true, _State.AutoRebuyEnabled), _State);
                        },
                        delegate (string _Error)
                        {
                            onJoinFailed();
                            UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_PACKET_PLAYNOW"), false);
                            StatisticManager.LogErrorMessage("ERROR_PACKET_PLAYNOW");
                        },
                        delegate ()
                        {
                            UIBlurredLoader.DestroyInstance();
                            EventBuffer.FinishListenTable(_Join.ID);
                        }));
                    }
                    else
                    {
                        LoadTable(new Session(_Join, true, _Return, true, _State.AutoRebuyEnabled), _State);
                    }
                }
            },
            delegate (string _Error)
            {
                UIBlurredLoader.DestroyInstance();
                EventBuffer.FinishListenTable(_Join.ID);
                UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_PACKET_PLAYNOW"), false);
                StatisticManager.LogErrorMessage("ERROR_PACKET_PLAYNOW");
            },
            delegate ()
            {
                UIBlurredLoader.DestroyInstance();
                EventBuffer.FinishListenTable(_Join.ID);
            }));
        }, Language.Get("LOBBY_SEARCH_TABLES"));
    }

    /// <summary>
    /// Refreshes the lobby's table list only in multiview. The HD layout keeps it in the main menu
    /// at top-left, and other layouts keep it in the lobby at bottom-right. Nothing happens when
    /// that slot holds another view.
    /// </summary>
    private void RefreshLobby(TableInfo _Join)
    {
        if (Account.instance.EnableMultiview)
        {
            if (AppConfig.IS_HD)
            {
                MultiviewNode view = MultiviewManager.instance.GetViewInSlot(MultiviewSlot.TopLeft);
                if (view is MenuMainHDPokerist)
                    (view as MenuMainHDPokerist).LobbyController.RefreshTables();
            }
            else
            {
                MultiviewNode view = MultiviewManager.instance.GetViewInSlot(MultiviewSlot.BottomRight);
                if (view is MenuLobbyPoker)
                    (view as MenuLobbyPoker).Controller.RefreshTables();
            }
        }
    }
}
