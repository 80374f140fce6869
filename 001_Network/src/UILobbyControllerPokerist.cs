/*
 * Poker lobby controller. It keeps the table filter choices (seats, speed, full and empty tables,
 * VIP, difficulty, desk category) on Account.instance, asks the server for matching tables and
 * picks the table to show first. Each Update method changes a value only outside friends mode and
 * only when the value differs, then in most cases calls RefreshTables. RefreshTableNoFriends sends
 * a ShowPokerTables packet built from the stored filters. Replies go to TableResponseOK or
 * TableResponseError, which drop them for a destroyed or inactive object or a stale timestamp.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class UILobbyControllerPokerist : UILobbyController
{
    /// <summary>
    /// Start table ID from the last table reply; ulong.MaxValue means none, and GetDefaultTable
    /// then falls back to the base choice.
    /// </summary>
    private ulong m_DefaultTableID = ulong.MaxValue;

    public enum FilterButtonType
    { 
        Seats,
        Speed,
        FullTables,
        EmptyTables,
        VIPTables,
        Back
    }

    /// <summary>
    /// Extra filter views kept in step with desk category, difficulty and the empty-tables flag;
    /// created empty in Awake.
    /// </summary>
    public HashSet<IUIPokerTableFilter> PokerTableFilters { get; private set; }

    public override bool IsPro
    {
        get
        {
            // Pro mode needs insert-based desk selection, a pro desk category, and friends mode
            // off.
            return Account.instance.Info.PokerDesksSelectionType == PokerDeskSelectionType.Inserts && Account.instance.CurrentPokerDeskCategory.IsPro == true && ShowFriends == false;
        }        
    }

    public override bool ShowCreatePrivateTables
    {
        get
        {
            return ShowFriends == false;
        }
    }
    
    /// <summary>
    /// Re-applies the stored Account values through the Update methods. Each value already equals
    /// what is stored, so those calls change nothing and trigger no refresh. Beyond that, the
    /// method forwards desk category and difficulty to every filter view before base.PushValues.
    /// </summary>
    public override void PushValues()
    {
        UpdateFullFlag(Account.instance.GetShowFullTables(GameID.POKER));        
        UpdateSeats(Account.instance.PokerTableSeats);
        UpdateSpeed(Account.instance.PokerTableSpeed);
        UpdateVIP(Account.instance.PokerTableVIP);
        UpdateDifficulty(Account.instance.PokerTableDifficulty, true);
        UpdateDeskCategory(Account.instance.GetDeskCategoryID(GameID.POKER), true);

        foreach (IUIPokerTableFilter uipokerTableFilter in PokerTableFilters)
        {
            uipokerTableFilter.UpdateDeskCategory(Account.instance.GetDeskCategoryID(GameID.POKER), true);
            uipokerTableFilter.UpdateDifficulty(Account.instance.PokerTableDifficulty, true);
        }

        UpdateShowFriend(ShowFriends, false, true);

        base.PushValues();
    }

    /// <summary>
    /// Ignored in friends mode. A value equal to the stored one is also ignored, so repeated calls
    /// do not resend the table request.
    /// </summary>
    public void UpdateSeats(PokerTableSeats _Value)
    {
        if (ShowFriends == false && Account.instance.PokerTableSeats != _Value)
        {
            Account.instance.PokerTableSeats = _Value;
            RefreshTables();
        }
    }

    public void UpdateSpeed(PokerTableSpeed _Value)
    {
        if (ShowFriends == false && Account.instance.PokerTableSpeed != _Value)
        {
            Account.instance.PokerTableSpeed = _Value;
            RefreshTables();
        }
    }

    public void UpdateFullFlag(bool _Value)
    {
        if (ShowFriends == false && Account.instance.GetShowFullTables(GameID.POKER) != _Value)
        {
            Account.instance.SetShowFullTables(GameID.POKER, _Value);
            RefreshTables();
        }
    }

    /// <summary>
    /// Unlike the other flags, this one is also pushed to every filter view, after the refresh.
    /// </summary>
    public void UpdateEmptyFlag(bool _Value)
    {
        if (ShowFriends == false && Account.instance.ShowEmptyTables != _Value)
        {
            Account.instance.ShowEmptyTables = _Value;
            RefreshTables();

            foreach (IUIPokerTableFilter uipokerTableFilter in PokerTableFilters)
            {
                uipokerTableFilter.UpdateEmptyFlag(_Value);
            }
        }
    }

    public void UpdateVIP(PokerTableVIP _Value)
    {
        if (ShowFriends == false && Account.instance.PokerTableVIP != _Value)
        {
            // TrySetPokerTableVIP can refuse the value. Nothing then refreshes; an error dialog
            // offers the VIP store page, and the error is logged.
            if (Account.instance.TrySetPokerTableVIP(_Value) == true)
            {
                RefreshTables();
            }
            else
            {
                UIDialogText.Instantiate(
                UIDialogModal.DEFAULT_ID, Language.Get("VIP_ERROR_TITLE"), Language.Get("VIP_ERROR_MESSAGE"),
                    new UIContentButton[] { new UIContentButton
                    {
                        Type = UIContentButton.ButtonType.PositiveRadial,
                        Text = Language.Get("VIP_ERROR_BUTTON"),
                        Delegate = () =>
                        {
                            StatisticManager.LogUIButtonClick("vip_error_store_button");
                            MenuStore.Instantiate(UIStore.PageType.Vip);
                        }
                    } }
                );

                StatisticManager.LogErrorMessage("VIP_ERROR_MESSAGE");
            }
        }
    }

    /// <summary>
    /// With _Instant false the value is stored but the list is not refreshed; the next request
    /// reads it from Account.
    /// </summary>
    public void UpdateDifficulty(PokerTableDifficulty _Value, bool _Instant)
    {
        if (ShowFriends == false && Account.instance.PokerTableDifficulty != _Value)
        {
            Account.instance.PokerTableDifficulty = _Value;

            if (_Instant == true)
            {
                RefreshTables();
            }
        }
    }

    /// <summary>
    /// Same rule as UpdateDifficulty: _Instant decides whether the change refreshes the list now.
    /// </summary>
    public void UpdateDeskCategory(int _Value, bool _Instant)
    {
        if (ShowFriends == false && Account.instance.GetDeskCategoryID(GameID.POKER) != _Value)
        {
            Account.instance.SetDeskCategoryID(GameID.POKER, _Value);

            if (_Instant == true)
            {
                RefreshTables();
            }
        }
    }

    public override void UpdateValuesToDefault()
    {
        // Friends mode keeps the filters. It orders the current tables by the number of friends
        // seated, fewest first, and selects the first available one. Tables with 2, 0 and 1
        // friends are tried in the order 0, 1, 2. If no table is available, nothing is selected.
        if(ShowFriends == true)
        {
            if (CurrentTables != null && CurrentTables.Any() == true)
            {
                TableInfo table = CurrentTables.OrderBy(_Table => _Table.Players.Where(_Player => _Player.IsFriend).ToList().Count).FirstOrDefault(_Table => _Table.Available == true);

                if (table != null)
                {
                    SelectTable(table, false);
                }
            }
            return;
        }


        // Defaults: any seats and speed, full tables hidden, VIP tables hidden, and the default
        // category for the account's desk types; the empty-tables flag is left as it is.
        Account.instance.PokerTableSeats = PokerTableSeats.Any;
        Account.instance.PokerTableSpeed = PokerTableSpeed.Any;  
        Account.instance.SetShowFullTables(GameID.POKER, false);
        Account.instance.TrySetPokerTableVIP(PokerTableVIP.DoNotShowVIP);
        Account.instance.SetDeskCategoryID(GameID.POKER, DeskType.FindDefaultCategory(Account.instance.PokerDeskTypes));
        
        PushValues();
    }

    public override void CreatePrivateTable()
    {
        // A non-pro private table is built from the current filters. Any speed maps to NORMAL and
        // Any seats to 5 places, so Any speed with Nine seats gives NORMAL with 9 places. An
        // unknown value logs an error and opens no dialog.
        if (IsPro == false)
        {
            PokerSpeedType speed;
            switch (Account.instance.PokerTableSpeed)
            {
                case PokerTableSpeed.Any:
                case PokerTableSpeed.Normal:
                    speed = PokerSpeedType.NORMAL;
                    break;
                case PokerTableSpeed.Fast:
                    speed = PokerSpeedType.FAST;
                    break;
                default:
                    Print.LogError("Uknown poker table speed: " + Account.instance.PokerTableSpeed);
                    return;
            }

            int places;
            switch (Account.instance.PokerTableSeats)
            {
                case PokerTableSeats.Any:
                case PokerTableSeats.Five:
                    places = 5;
                    break;
                case PokerTableSeats.Nine:
                    places = 9;
                    break;
                default:
                    Print.LogError("Uknown poker table seats: " + Account.instance.PokerTableSeats);
                    return;
            }

            DeskType deskCategory = Account.instance.CurrentPokerDeskCategory;

            // Buy-in and blinds come from the current desk category, with the small blind as
            // MinBet and the big blind as MaxBet.
            PokerTableInfo newTable = new PokerTableInfo
            {
                ID = ulong.MaxValue,
                Private = true,
                GameID = GameID.POKER,
                Speed = speed,
                Places = places,
                Buyin = deskCategory.Buyin,
                MinBet = deskCategory.SmallBlind,
                MaxBet = deskCategory.BigBlind,
            };

            // The table is created only when the dialog calls this action, with Return as
            // TableManager's completion callback.
            UIDialogCreatePrivateTable.Instantiate(newTable, () =>
            {
                    TableManager.instance.Create(newTable, Return);
            });
        }
        else
        {
            UIDialogCreatePrivateProTable.Instantiate(Return);
        }
    }

    public override UIBasePrivateView CreatePrivateTableView(UIDraggable _TableList)
    {
        return UIPokerPrivateView.Create(_TableList, "private", CreatePrivateTable, this);
    }

    protected override void Awake()
    {
        base.Awake();

        PokerTableFilters = new HashSet<IUIPokerTableFilter>();
    }

    protected override void RefreshTableNoFriends(float _InternalTimeStamp)
    {
        // Pro mode sends the request with no filters.
        if (IsPro == true)
        {
            // Each reply callback carries _InternalTimeStamp, which TableResponseOK and
            // TableResponseError check with IsFreshRefresh.
            GameClient.instance.Send(new Network.Packets.ShowPokerTables(
                _Success: (_Tables, _StartTableID) => { TableResponseOK(_Tables, _StartTableID, _InternalTimeStamp); },
                _Failed: (_Error) => { TableResponseError(_Error, _InternalTimeStamp); }
            ));

            return;
        }

        PokerDeskSelectionType selectionType = Account.instance.Info.PokerDesksSelectionType;
        switch (selectionType)
        {
            // Only insert mode sends the small blind as _MinBet, and only difficulty mode sends
            // the difficulty; seats, speed, full, empty and VIP go with all three.
            case PokerDeskSelectionType.Inserts:
                GameClient.instance.Send(new Network.Packets.ShowPokerTables(
                    _MinBet: Account.instance.CurrentPokerDeskCategory.SmallBlind,
                    _Seats: Account.instance.PokerTableSeats,
                    _Speed: Account.instance.PokerTableSpeed,
                    _ShowFullTables: Account.instance.GetShowFullTables(GameID.POKER),
                    _ShowEmptyTables: Account.instance.ShowEmptyTables,
                    _Vip: Account.instance.PokerTableVIP,
                    _Success: (_Tables, _StartTableID) => { TableResponseOK(_Tables, _StartTableID, _InternalTimeStamp); },
                    _Failed: (_Error) => { TableResponseError(_Error, _InternalTimeStamp); }
                ));
                break;
            case PokerDeskSelectionType.Simple:
                GameClient.instance.Send(new Network.Packets.ShowPokerTables(
                    _Seats: Account.instance.PokerTableSeats,
                    _Speed: Account.instance.PokerTableSpeed,
                    _ShowFullTables: Account.instance.GetShowFullTables(GameID.POKER),
                    _ShowEmptyTables: Account.instance.ShowEmptyTables,
                    _Vip: Account.instance.PokerTableVIP,
                    _Success: (_Tables, _StartTableID) => { TableResponseOK(_Tables, _StartTableID, _InternalTimeStamp); },
                    _Failed: (_Error) => { TableResponseError(_Error, _InternalTimeStamp); }
                ));
                break;
            case PokerDeskSelectionType.Difficulty:
                GameClient.instance.Send(new Network.Packets.ShowPokerTables(
                    _Difficulty: Account.instance.PokerTableDifficulty,
                    _Seats: Account.instance.PokerTableSeats,
                    _Speed: Account.instance.PokerTableSpeed,
                    _ShowFullTables: Account.instance.GetShowFullTables(GameID.POKER),
                    _ShowEmptyTables: Account.instance.ShowEmptyTables,
                    _Vip: Account.instance.PokerTableVIP,
                    _Success: (_Tables, _StartTableID) => { TableResponseOK(_Tables, _StartTableID, _InternalTimeStamp); },
                    _Failed: (_Error) => { TableResponseError(_Error, _InternalTimeStamp); }
                ));
                break;
            // An unknown selection type sends nothing, so no reply callback runs for this refresh.
            default:
                Print.LogError("Unknown selection type: " + selectionType);
                break;
        } 
    }

    protected override TableInfo GetDefaultTable(TableInfo[] _Tables)
    {
        TableInfo defaultTable = null;

        // The server's start table is used only if it appears in this list; otherwise the base
        // choice applies.
        if(m_DefaultTableID != ulong.MaxValue)
        {
            defaultTable = _Tables.FirstOrDefault(x => x.ID == m_DefaultTableID);
        }

        return defaultTable != null ? defaultTable : base.GetDefaultTable(_Tables);
    }

    private void TableResponseOK(TableInfo[] _Tables, ulong _StartTableID, float _InternalTimeStamp)
    {
        // Unity's overloaded == reports a destroyed component as null, so a reply that arrives
        // after destruction is dropped.
        if (this == null)
            return;

        if (!gameObject.activeInHierarchy)
            return;

        // Replies whose timestamp IsFreshRefresh rejects are dropped, so they don't change the
        // shown tables.
        if (!IsFreshRefresh(_InternalTimeStamp))
            return;

        if(_Tables != null && _Tables.Length > 0)
        {
            // The count is the number of tables, usable is the number with at least one player,
            // and stake is the first table's minimum buy-in. For example, 10 tables of which 4
            // have players sends 10 and 4.
            MetricsManager.instance.Send(MetricsEventType.DESKS_LIST, new Dictionary<string, string>
            {
                {"count", _Tables.Length.ToString() },
                {"usable", _Tables.Count(tbl => tbl.Players.Length > 0).ToString() },
                {"stake", _Tables[0].Buyin.MinBuyin.ToString() }
            });
        }
        else
        {
            MetricsManager.instance.Send(MetricsEventType.DESKS_LIST, new Dictionary<string, string>
            {
                {"count", "0" },
            });
        }

        // Kept for GetDefaultTable, which picks this table when it is in the list.
        m_DefaultTableID = _StartTableID;

        ShowTables(_Tables);
    }

    private void TableResponseError(string _Error, float _InternalTimeStamp)
    {
        if (this == null)
            return;

        if (!gameObject.activeInHierarchy)
            return;

        if (!IsFreshRefresh(_InternalTimeStamp))
            return;

        MetricsManager.instance.Send(MetricsEventType.DESKS_LIST_ERROR);

        // Each table collection is given a null table list before the error dialog is shown and
        // logged.
        foreach (UITableCollection tableCollection in TableCollections)
        {
            if (tableCollection.IsNotNULL())
            {
                tableCollection.UpdateTableView(null, true);
            }
        }

        UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_PACKET_SHOWTABLES"), true);
        StatisticManager.LogErrorMessage("ERROR_PACKET_SHOWTABLES");
    }
}
