/*
 * Drives the roulette lobby's table list from the player's saved game mode, roulette type,
 * full-table visibility and desk category. Outside the friends view, each Update method saves a
 * changed value to Account and refreshes the list. Every Update method except the full-table one
 * then forwards its value to every registered filter, including in the friends view. A refresh
 * with no category asks the server for a suitable one, and the reply sets the category, which
 * refreshes again. With a category, the refresh either requests that category's tables from the
 * server or, in single play, shows one local table.
 */
using System.Collections.Generic;
using System.Linq;
using Network.Packets;

public class UILobbyControllerRoulettist : UILobbyController
{
    /// <summary>
    /// Cached category id. It stays null until the first read, when the getter loads it from
    /// Account.
    /// </summary>
    private int? m_CategoryID = null;

    public override bool ShowCreatePrivateTables
    {
        // Private tables can be created only outside the friends view and in a mode other than
        // single play.
        get { return !ShowFriends && Account.instance.ToggleMultiPlay != UILobbyController.GameMode.SinglePlay; }
    }
    
    public int CurrentCategoryID
    {
        get
        {
            if (!m_CategoryID.HasValue)
            {
                m_CategoryID = Account.instance.GetDeskCategoryID(GameID.ROULETTE);
            }

            return m_CategoryID.Value;
        }

        set
        {
            // The local value is always replaced, but it is saved to Account only when the id
            // names a known roulette category. An id with no matching category therefore changes
            // this lobby without overwriting the saved choice.
            m_CategoryID = value;

            RouletteCategory category = GetRouletteCategory(value);
            if (category != null)
            {
                Account.instance.SetDeskCategoryID(GameID.ROULETTE, value);
            }
        }
    }

    /// <summary>
    /// Filters that mirror the type, game mode and category. The set is created in Awake, so
    /// calling any Update method that loops over it before Awake throws.
    /// </summary>
    public HashSet<IUIRouletteTableFilter> RouletteTableFilters { get; private set; }

    public override void PushValues()
    {
        // Setting the saved id through the property re-saves it when it is valid, so the category
        // check below sees the stored choice.
        CurrentCategoryID = Account.instance.GetDeskCategoryID(GameID.ROULETTE);
        // The saved values are passed back in, so Account is unchanged and no refresh is
        // triggered. These calls only push the current values to the filters.
        UpdateGameMode(Account.instance.ToggleMultiPlay);
        UpdateType(Account.instance.RouletteTypeChoose);
        UpdateTableFullFlag(Account.instance.GetShowFullTables(GameID.ROULETTE) ? 1 : 0);

        // With no category, the refresh lets the server pick one. Otherwise UpdateCategory
        // receives the id just stored, so it does not refresh and only passes the id to the
        // filters with instant set.
        if (ShowFriends || CurrentCategoryID == Category.INVALID_ID)
        {
            RefreshTables();
        }
        else
        {
            UpdateCategory(CurrentCategoryID, true);
        }

        UpdateShowFriend(ShowFriends, false);

        base.PushValues();
    }

    public override bool UpdateShowFriend(bool _Value, bool _UpdateCategory, bool _Refresh = true)
    {
        // Returns false when the base class rejects the change, so callers know nothing here was
        // updated.
        if (!base.UpdateShowFriend(_Value, _UpdateCategory, _Refresh))
        {
            return false;
        }

        // Re-sends the saved mode and type to the filters after the view switch; the values in
        // Account are unchanged.
        UpdateGameMode(Account.instance.ToggleMultiPlay);
        UpdateType(Account.instance.RouletteTypeChoose);

        if (_UpdateCategory)
        {
            UpdateCategory(CurrentCategoryID, false);
        }
        
        return true;
    }

    public void UpdateType(RouletteType _RouletteType)
    {
        // In the friends view the saved type is left alone, but the filters still get the value.
        // This lets SelectTable show a friend's table settings without changing the player's own.
        if (!ShowFriends && Account.instance.RouletteTypeChoose != _RouletteType)
        {
            Account.instance.RouletteTypeChoose = _RouletteType;
            RefreshTables();
        }

        foreach (var rouletteTableFilter in RouletteTableFilters)
        {
            rouletteTableFilter.UpdateType(_RouletteType);
        }
    }

    public void UpdateGameMode(UILobbyController.GameMode _GameMode)
    {
        if (!ShowFriends && Account.instance.ToggleMultiPlay != _GameMode)
        {
            Account.instance.ToggleMultiPlay = _GameMode;
            RefreshTables();
        }

        foreach (var rouletteTableFilter in RouletteTableFilters)
        {
            rouletteTableFilter.UpdateGameType(_GameMode);
        }
    }

    public void UpdateTableFullFlag(int _Value)
    {
        // The flag changes only when the stored setting differs from the request. Stored true with
        // _Value 0 gives true == true, so false is saved and the list refreshes. Stored true with
        // _Value 1 gives true == false, and nothing happens.
        if (!ShowFriends && Account.instance.GetShowFullTables(GameID.ROULETTE) == (_Value == 0))
        {
            Account.instance.SetShowFullTables(GameID.ROULETTE, _Value == 1);
            RefreshTables();
        }
    }

    public void UpdateCategory(int _CategoryID, bool _Instant)
    {
        // Same pattern as UpdateType: save and refresh only on a change outside the friends view.
        // _Instant is only passed on to the filters.
        if (!ShowFriends && CurrentCategoryID != _CategoryID)
        {
            CurrentCategoryID = _CategoryID;
            RefreshTables();
        }

        foreach (var rouletteTableFilter in RouletteTableFilters)
        {
            rouletteTableFilter.UpdateCategory(_CategoryID, _Instant);
        }
    }

    public override void SelectTable(TableInfo _Table, bool _Immediate)
    {
        base.SelectTable(_Table, _Immediate);

        // ShowFriends is true here, so it blocks saving and the table's type and category reach
        // only the filters.
        if (ShowFriends && _Table.GameID == GameID.ROULETTE)
        {
            RouletteTableInfo rouletteTable = _Table as RouletteTableInfo;
            UpdateType(rouletteTable.Type);
            UpdateCategory(rouletteTable.CategoryID, _Immediate);
        }
    }

    public override void CreatePrivateTable()
    {
        // Nothing happens when the current category is unknown.
        RouletteCategory category = GetRouletteCategory(CurrentCategoryID);
        if (category != null)
        {
            // The table takes the chosen type and the category's id and buy-in. It is passed to
            // TableManager.Create, together with Return, only from the dialog's callback.
            RouletteTableInfo newTable = new RouletteTableInfo()
            {
                ID = ulong.MaxValue,
                Type = Account.instance.RouletteTypeChoose,
                CategoryID = category.ID,
                Buyin = category.Buyin,
                Private = true,
                GameID = GameID.ROULETTE
            };
            UIDialogCreatePrivateTable.Instantiate(newTable, delegate {
                TableManager.instance.Create(newTable, this.Return);
            });
        }
    }

    public override void UpdateValuesToDefault()
    {
        // An invalid category makes the next table refresh ask the server to choose a category.
        CurrentCategoryID = Category.INVALID_ID;

        RefreshTables();
    }

    public override void FindMaxPossibleBuyin()
    {
        base.FindMaxPossibleBuyin();

        if (Account.instance != null)
        {
            RouletteCategory newCategory = null;
            // Later matches overwrite earlier ones, so the last available category in
            // Category.Sort order wins. For sorted categories A (available), B (available) and C
            // (not available), B is chosen.
            foreach (RouletteCategory category in Category.Sort(Account.instance.RouletteCategories))
            {
                if (category.Available)
                {
                    newCategory = category;
                }
            }

            // If no category is available, the current category stays.
            if (newCategory != null)
            {
                UpdateCategory(newCategory.ID, false);
            }
        }
    }

    public override UIBasePrivateView CreatePrivateTableView(UIDraggable _TableList)
    {
        return UIRoulettePrivateView.Create(_TableList, "private", CreatePrivateTable);
    }

    protected override void RefreshTableNoFriends(float _InternalTimeStamp)
    {
        // The server's reply reaches UpdateCategory, which refreshes again when the id differs,
        // this time taking the else branch.
        if (CurrentCategoryID == Category.INVALID_ID)
        {
            FindSuitableRouletteTables(_InternalTimeStamp, false);
        }
        else
        {
            RequestRouletteTablesGeneric(_InternalTimeStamp);
        }
    }

    private void RequestRouletteTablesGeneric(float _InternalTimeStamp)
    {
        var category = GetRouletteCategory(CurrentCategoryID);
        // An unknown category empties every table collection and shows the show-tables error
        // dialog instead of sending a request.
        if (category == null)
        {
            // delete all tables

            foreach (UITableCollection collection in TableCollections)
            {
                if (collection.IsNotNULL())
                {
                    collection.UpdateTableView(null, true);
                }
            }

            UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, 
                Language.Get("ERROR"), Language.Get("ERROR_PACKET_SHOWTABLES"), true,
                UIDialog.BehaviourType.HideIfHidden);
            StatisticManager.LogErrorMessage("RESET_ALL_BETS");
        }
        else
        {
            switch (Account.instance.ToggleMultiPlay)
            {
                case UILobbyController.GameMode.MultiPlay:
                    {
                        // async to the server
                        GameClient.instance.Send(new ShowRouletteTables(
                            new RouletteType[] { Account.instance.RouletteTypeChoose },
                            category.ID,
                            true, Account.instance.GetShowFullTables(GameID.ROULETTE),
                            true, true,
                            20u,
                            _Tables =>
                            {
                                // Comparing this with null catches a destroyed Unity object. The
                                // reply is also dropped when the lobby is inactive or when
                                // IsFreshRefresh rejects the timestamp of the refresh that sent
                                // it.
                                if (this == null)
                                {
                                    return;
                                }

                                if (!gameObject.activeInHierarchy)
                                {
                                    return;
                                }

                                if (!IsFreshRefresh(_InternalTimeStamp))
                                {
                                    return;
                                }
                                
                                if (_Tables != null && _Tables.Count() > 0)
                                {
                                    // Reports the list size, how many tables have at least one
                                    // player, and the first table's minimum buy-in. For example, 3
                                    // tables with 2 occupied send count 3 and usable 2.
                                    MetricsManager.instance.Send(MetricsEventType.DESKS_LIST, new Dictionary<string, string>
                                    {
                                        { "count", _Tables.Length.ToString() },
                                        { "usable", _Tables.Count(tbl => tbl.Players.Length > 0).ToString() },
                                        { "stake", _Tables[0].Buyin.MinBuyin.ToString() }
                                    });
                                }
                                else
                                {
                                    // A null or empty reply reports a count of 0 and is still
                                    // passed to ShowTables.
                                    MetricsManager.instance.Send(MetricsEventType.DESKS_LIST, new Dictionary<string, string>
                                    {
                                        { "count", "0" }
                                    });
                                }
                                
                                ShowTables(_Tables);
                            },
                            _Error =>
                            {
                                if (this == null)
                                {
                                    return;
                                }

                                if (!gameObject.activeInHierarchy)
                                {
                                    return;
                                }

                                if (!IsFreshRefresh(_InternalTimeStamp))
                                {
                                    return;
                                }
                                
                                // After the same guards, an error empties the lists and shows the
                                // error dialog.
                                MetricsManager.instance.Send(MetricsEventType.DESKS_LIST_ERROR);

                                foreach (UITableCollection collection in TableCollections)
                                {
                                    if (collection.IsNotNULL())
                                    {
                                        collection.UpdateTableView(null, true);
                                    }
                                }

                                UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, 
                                    Language.Get("ERROR"), Language.Get("ERROR_PACKET_SHOWTABLES"), true,
                                    UIDialog.BehaviourType.HideIfHidden);
                                StatisticManager.LogErrorMessage("ERROR_PACKET_SHOWTABLES");
                            }));
                    }
                    break;

                case UILobbyController.GameMode.SinglePlay:
                    {
                        // Single play needs no server: one local table with a single place is
                        // built from the chosen type and category.
                        ShowTables(new TableInfo[] { new RouletteTableInfo()
                        {
                            ID = ulong.MaxValue,
                            Type = Account.instance.RouletteTypeChoose,
                            CategoryID = category.ID,
                            Buyin = category.Buyin,
                            GameID = GameID.ROULETTE,
                            Places = 1
                        } });
                    }
                    break;

                default:
                    Print.LogError("Unknown GameType: " + Account.instance.ToggleMultiPlay);
                    break;
            }
        }
    }

    private void FindSuitableRouletteTables(float _InternalTimeStamp, bool _Instant)
    {
        // The server answers with a category id for this player. After the destroyed, inactive and
        // stale checks, the id goes through UpdateCategory; errors only go to the log.
        GameClient.instance.Send(new ShowTablesForMe(GameID.ROULETTE, delegate(int _CategoryID) {
            if (this == null)
            {
                return;
            }

            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            if (!IsFreshRefresh(_InternalTimeStamp))
            {
                return;
            }

            UpdateCategory(_CategoryID, _Instant);
        }, Print.LogError));
    }

    private RouletteCategory GetRouletteCategory(int _CategoryID)
    {
        // Returns null when Account is missing or has no category under the id, so callers must
        // check the result.
        if (Account.instance != null && Account.instance.RouletteCategories.ContainsKey(_CategoryID))
        {
            return (RouletteCategory)Account.instance.RouletteCategories[_CategoryID];
        }
        else
        {
            return null;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        RouletteTableFilters = new HashSet<IUIRouletteTableFilter>();
    }
}
