/*
 * Runs the client-side ways into a blackjack table: quick play, joining a seat, spectating,
 * creating, asking for table info and leaving. Each request is a packet sent through the game
 * client with separate success, error and timeout callbacks. A blurred loader or processing
 * overlay is shown while a request is pending and is destroyed in the error and timeout callbacks.
 * Play-now gets a table from the server and then goes through Play, which picks a seat and a
 * buy-in, checks the balance and sends the join. Join and observe start listening on the table
 * before sending and finish listening if the request fails or times out, while success passes a
 * session to LoadTable.
 */
using System;
using System.Collections.Generic;
using Network.Packets;

[SupportGame(GameID.BLACKJACK)]
public class BlackjackTableLoader : SceneTableLoader
{
    public BlackjackTableLoader()
    {
    }

    public override string SceneFileName { get { return "BlackjackTable"; } }

    public override void PlayNow(Action _Return)
    {
        MetricsManager.instance.Send(MetricsEventType.PLAYNOW_REQUEST);

        // The packet is sent from the callback handed to the blurred loader, and each of the three
        // outcome callbacks destroys that loader.
        UIBlurredLoader.Instantiate(delegate
        {
            GameClient.instance.Send(
                new PlayNowBlackjack(
                    delegate (TableInfo _Table)
                    {
                        MetricsManager.instance.Send(MetricsEventType.PLAYNOW_SUCCESS,
                                                     new Dictionary<string, string>
                                                     { { "players", _Table.Players.Length.ToString() } });

                        UIBlurredLoader.DestroyInstance();
                        // The automatic seat and buy-in path is used here (no chips dialog), and
                        // the session is flagged as play-now.
                        Play(_Table, _Return, false, true);
                    },
                    delegate (string _Error)
                    {
                        UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID,
                                                 Language.Get("ERROR"),
                                                 Language.Get("ERROR_PACKET_PLAYNOW")
                                                );

                        StatisticManager.LogErrorMessage("ERROR_PACKET_PLAYNOW");
                        UIBlurredLoader.DestroyInstance();
                    },
                    delegate
                    {
                        MetricsManager.instance.Send(MetricsEventType.PLAYNOW_TIMEOUT);

                        UIBlurredLoader.DestroyInstance();
                    }
                ));
        }, Language.Get("TABLE_LOADING_TITLE"));
    }

    public override void Play(TableInfo _Join, int _Place, Action _Return, bool _ChipsDialog = false, bool _IsPlayNow = false)
    {
        // This join step is shared by the automatic buy-in path and the chips dialog path. If
        // IsEnoughChips fails for the amount, no join is sent.
        Action<long, bool> JointableAction = delegate (long _Amount, bool _AutoRebuyEnabled)
        {
            if (GameManager.instance.IsEnoughChips(_Amount, null, "NOT_ENOUGH_CHIPS_TITLE"))
            {
                UIBlurredLoader.Instantiate(delegate
                {
                    // Listening on the table starts before the join is sent. Both the error and
                    // timeout callbacks finish it, so a failed join does not leave the table
                    // registered.
                    CheckServerIDIsValid(_Join.ServerID);
                    EventBuffer.BeginListenTable(_Join.ID);

                    GameClient.instance.Send(
                        new JoinBlackjackTable(_Join.ID, _Place, _Amount, _AutoRebuyEnabled,
                            delegate (BlackjackTableInfo _Table)
                            {
                                // The loader is not destroyed on success. The session is built as
                                // a seated player (observer flag false) and carries the chosen
                                // auto-rebuy setting into LoadTable.
                                LoadTable(new Session(_Table, false, _Return, _IsPlayNow, _AutoRebuyEnabled));
                            },
                            delegate (string _Error)
                            {
                                UIBlurredLoader.DestroyInstance();

                                UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID,
                                                         Language.Get("ERROR"),
                                                         Language.Get("ERROR_PACKET_JOINTABLE")
                                                        );

                                StatisticManager.LogErrorMessage("ERROR_PACKET_JOINTABLE");
                                EventBuffer.FinishListenTable(_Join.ID);
                            },
                            delegate
                            {
                                UIBlurredLoader.DestroyInstance();
                                EventBuffer.FinishListenTable(_Join.ID);
                            }
                        ));
                }, Language.Get("TABLE_LOADING_TITLE"));
            }
        };

        if (!_ChipsDialog)
        {
            // A non-zero stored buy-in is reused. Otherwise the midpoint of min and max is capped
            // by the account's real amount, and the result is then raised to at least the minimum.
            // Example: min 100, max 500, balance 200 gives 300, then 200. A balance of 50 gives
            // 50, which is raised to 100, and IsEnoughChips then checks 100. The cast to long
            // drops fractions, so 150.5 becomes 150.
            double YourBuyin = _Join.YourBuyIn;

            if (YourBuyin == 0)
            {
                YourBuyin = Math.Min((_Join.Buyin.MinBuyin + _Join.Buyin.MaxBuyin)/2d, Account.instance.Info.RealAmount);
            }
            YourBuyin = Math.Max(YourBuyin, _Join.Buyin.MinBuyin);
            JointableAction.Invoke((long)YourBuyin, _Join.AutoRebuyEnabled);
        }
        else
        {
            // The dialog's callback sends the chosen amount and auto-rebuy flag into the same join
            // step.
            UIDialogChipsBuyInGame.Instantiate(null, _Join, Account.instance.DialogHolder,
                                               (_Amount, _AutoRebuyEnabled) => { JointableAction.Invoke(_Amount, _AutoRebuyEnabled); },
                                               null, _Join.AutoRebuyEnabled, _Place);
        }
    }

    public override void Play(TableInfo _Join, Action _Return, bool _ChipsDialog = false, bool _IsPlayNow = false)
    {
        // GetFreePlace returns a zero-based seat or -1. Adding one makes seats one-based and turns
        // -1 into 0, which marks "no seat". Example: three places with seats 0 and 2 taken gives
        // 1, which becomes 2.
        int FreePlace = GetFreePlace(_Join.Places, _Join.Players) + 1;

        if (FreePlace == 0)
        {
            // With no seat, the same error as a failed join is shown and logged, and no packet is
            // sent.
            UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID,
                                     Language.Get("ERROR"),
                                     Language.Get("ERROR_PACKET_JOINTABLE")
                                    );

            StatisticManager.LogErrorMessage("ERROR_PACKET_JOINTABLE");
        }
        else
        {
            Play(_Join, FreePlace, _Return, _ChipsDialog, _IsPlayNow);
        }
    }

    public override void Observe(TableInfo _Join, Action _Return)
    {
        // Uses the same listen, send and unlisten pattern as joining, but the session is created
        // with the observer flag set.
        UIBlurredLoader.Instantiate(delegate
        {
            CheckServerIDIsValid(_Join.ServerID);
            EventBuffer.BeginListenTable(_Join.ID);

            GameClient.instance.Send(
                new ObserveBlackjackTable(_Join.ID,
                    delegate (TableInfo _Table)
                    {
                        LoadTable(new Session(_Table, true, _Return));
                    },
                    delegate (string _Error)
                    {
                        UIBlurredLoader.DestroyInstance();

                        UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID,
                                                 Language.Get("ERROR"),
                                                 Language.Get("ERROR_PACKET_SPECTATE")
                                                );

                        StatisticManager.LogErrorMessage("ERROR_PACKET_SPECTATE");
                        EventBuffer.FinishListenTable(_Join.ID);
                    },
                    delegate
                    {
                        UIBlurredLoader.DestroyInstance();
                        EventBuffer.FinishListenTable(_Join.ID);
                    }
                ));
        }, Language.Get("TABLE_LOADING_TITLE"));
    }

    public override void Create(TableInfo _Create, Action _Return)
    {
        // Only blackjack table infos are accepted. Any other type is logged and the call returns
        // without sending anything.
        BlackjackTableInfo Create = _Create as BlackjackTableInfo;

        if (Create == null)
        {
            Print.LogError("Expected BlackjackTableInfo, got: " + _Create);

            return;
        }

        // The creator must be able to afford at least the table's minimum buy-in before anything
        // is sent.
        if (GameManager.instance.IsEnoughChips(_Create.Buyin.MinBuyin, null, "NOT_ENOUGH_CHIPS_TITLE_FOR_PLAY"))
        {
            // Public tables wait under the processing overlay and private tables under the blurred
            // loader. Each callback destroys whichever of the two was shown.
            Action LoadTable = delegate
            {
                GameClient.instance.Send(
                    new CreateBlackjackTable(Create.Category.ID, _Create.Private,
                        delegate (BlackjackTableInfo Table)
                        {
                            if (!_Create.Private)
                            {
                                UIProcessing.DestroyInstance();
                            }
                            else
                            {
                                UIBlurredLoader.DestroyInstance();
                            }

                            // After creation, public tables open the chips dialog for the buy-in.
                            // Private tables join with the automatically computed buy-in.
                            Play(Table, _Return, !_Create.Private);
                        },
                        delegate
                        {
                            if (!_Create.Private)
                            {
                                UIProcessing.DestroyInstance();
                            }
                            else
                            {
                                UIBlurredLoader.DestroyInstance();
                            }

                            InstantiateCreateTableError();
                        },
                        delegate
                        {
                            if (!_Create.Private)
                            {
                                UIProcessing.DestroyInstance();
                            }
                            else
                            {
                                UIBlurredLoader.DestroyInstance();
                            }
                        }
                )); };

            if (!_Create.Private)
            {
                // For public tables the request goes out at once after the overlay appears. For
                // private tables it is sent from the loader's callback.
                UIProcessing.Instantiate();
                LoadTable();
            }
            else
            {
                UIBlurredLoader.Instantiate(LoadTable, Language.Get("TABLE_LOADING_TITLE"));
            }
        }
    }

    public override void RequestInfo(TableInfo _Table, Action<TableInfo> _Success, Action<string> _Failed)
    {
        GameClient.instance.Send(new ShowBlackjackTable(_Table.ID, _Success, _Failed));
    }

    public override void Leave(TableInfo _Table, Action _Success)
    {
        // A table whose ID is UInt64.MaxValue gets no leave packet, and _Success is not invoked
        // for it.
        if (_Table.ID != System.UInt64.MaxValue)
        {
            GameClient.instance.Send(new LeaveBlackjackDesk(_Table.ID, _Success));
        }
    }

    /// <summary>
    /// Returns a zero-based seat index or -1. The seat where the account already sits is chosen
    /// first. After that comes the lowest index below _NumPlaces that no player occupies, and -1 is
    /// returned when all are taken.
    /// </summary>
    private int GetFreePlace(int _NumPlaces, PlayerInfo[] _Players)
    {
        int Length = _Players.Length;

        for (int i = 0; i < Length; i++)
        {
            // Null entries in the player array are skipped, and the account's own entry wins over
            // any empty seat.
            if ((_Players[i] != null) && (_Players[i].IsAccount))
            {
                return (_Players[i] as BlackjackPlayerInfo).Place;
            }
        }

        for (int i = 0; i < _NumPlaces; i++)
        {
            bool isEmpty = false;

            for (int j = 0; j < Length; j++)
            {
                if ((_Players[j] != null) && ((_Players[j] as BlackjackPlayerInfo).Place == i))
                {
                    // Despite its name, the flag is set when seat i is occupied, and the seat is
                    // returned only when it stays false.
                    isEmpty = true;

                    break;
                }
            }

            if (!isEmpty)
            {
                return i;
            }
        }

        return -1;
    }
}
