/*
 * Routes table actions (play, create, observe, play now, info requests, leaving) to a per-game
 * TableLoader picked by GameID. Loaders are added as components to this GameObject during Awake,
 * one for each entry SupportedGamesPrebuild reports. Before joining or observing, it searches the
 * multiview Table views for one already showing the same table ID and switches to it instead. When
 * no loader matches, joins fall back to ExternalApp.OpenTable and the other commands log an error.
 * View queries all go through MultiviewManager.instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TableManager : MonoBehaviour
{
    public static TableManager instance;
    /// <summary>
    /// A static constructor runs once, before the type is first used, so this call happens ahead of
    /// any access to instance.
    /// </summary>
    static TableManager()
    {
        PluginUtility.CreateSinglton<TableManager>();
    }

    public static TableInfo LastTable { get; set; }
      /// <summary>
      /// Filled only in Awake; a GameID with no entry is treated as unsupported by every command
      /// below.
      /// </summary>
      Dictionary<GameID, TableLoader> m_Loaders = new Dictionary<GameID, TableLoader>();

    void Awake()
    {
        TableManager.instance = this;
        Dictionary<GameID, Type> tableLoaderTypes = SupportedGamesPrebuild.GetInheritedTypes(typeof(TableLoader));
        if (tableLoaderTypes != null)
        {
            foreach (KeyValuePair<GameID, Type> itemLoaderType in tableLoaderTypes)
            {
                // Keys come from a dictionary, so each GameID gets exactly one loader component.
                m_Loaders.Add(itemLoaderType.Key, (TableLoader)gameObject.AddComponent(itemLoaderType.Value));
            }
        }
    }

    void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// If a view with the same table ID is already open, it only switches to that view and returns;
    /// the loader is not called and _Return is not invoked.
    /// </summary>
    public void Play(TableInfo _Table, Action _Return, ExternalApp.Location? _Location = null, bool _ChipsDialog = false)
    {
        // Switch observer view
        if (SwitchToTableViewIfAvaliable(table => table.Session != null && table.Session.Table != null && table.Session.Table.ID == _Table.ID))
        {
            return;
        }

        // Join
        TableLoader loader = GetLoaderByGameID(_Table.GameID);
        if (loader != null)
        {
            loader.Play(_Table, _Return, _ChipsDialog);
        }
        else
        {
            ExternalApp.OpenTable(_Table, _Location);
        }
    }

    /// <summary>
    /// Same flow as the other Play overload, but passes the requested seat _Place on to the loader.
    /// </summary>
    public void Play(TableInfo _Table, int _Place, Action _Return, ExternalApp.Location? _Location = null, bool _ChipsDialog = false)
    {
        // Switch observer view
        if (SwitchToTableViewIfAvaliable(table => table.Session != null && table.Session.Table != null && table.Session.Table.ID == _Table.ID))
        {
            return;
        }

        // Join
        TableLoader loader = GetLoaderByGameID(_Table.GameID);
        if (loader != null)
        {
            loader.Play(_Table, _Place, _Return, _ChipsDialog);
        }
        else
        {
            ExternalApp.OpenTable(_Table, _Location);
        }
    }

    /// <summary>
    /// Unlike Play and Observe, there is no check for an existing view before handing off.
    /// </summary>
    public void Create(TableInfo _Table, Action _Return, ExternalApp.Location? _Location = null)
    {
        TableLoader loader = GetLoaderByGameID(_Table.GameID);
        if (loader != null)
        {
            loader.Create(_Table, _Return);
        }
        else
        {
            ExternalApp.OpenTable(_Table, _Location);
        }
    }

    /// <summary>
    /// With _RequestTableInfo set, fresh table info is fetched first and the observe uses the
    /// returned info rather than _Table; the failure callback is empty, so on failure nothing is
    /// observed and _Return is never called.
    /// </summary>
    public void Observe(TableInfo _Table, Action _Return, ExternalApp.Location? _Location = null, bool _RequestTableInfo = false)
    {
        // Switch observer view
        if (SwitchToTableViewIfAvaliable(table => table.Session != null && table.Session.Table != null && table.Session.Table.ID == _Table.ID))
        {
            return;
        }

        // Observe
        TableLoader Loader = GetLoaderByGameID(_Table.GameID);
        if (Loader != null)
        {
            if (_RequestTableInfo)
            {
                Loader.RequestInfo(_Table, delegate(TableInfo _NewTableInfo)
                {
                    Loader.Observe(_NewTableInfo, _Return);
                }, obj => { });
            }
            else
            {
                Loader.Observe(_Table, _Return);
            }
        }
        else
        {
            ExternalApp.OpenTable(_Table, _Location);
        }
    }

    /// <summary>
    /// The switch predicate ignores the game: any non-tutorial, non-tournament view with a session
    /// qualifies. It only applies when both the flag and Account.instance.EnableMultiview are true.
    /// For an unsupported game, an error is logged and _Return is not called.
    /// </summary>
    public void PlayNow(GameID _GameID, Action _Return, bool _SwitchToTableIfAvaiale = true)
    {
        if (_SwitchToTableIfAvaiale && Account.instance.EnableMultiview)
        {
            if (SwitchToTableViewIfAvaliable(table => !table.IsTutorial && table.Session != null && !table.Session.Tournament))
            {
                return;
            }
        }

        TableLoader Loader = GetLoaderByGameID(_GameID);
        if (Loader != null)
        {
            Loader.PlayNow(_Return);
        }
        else
        {
            Print.LogError("Unsupported play now command for game " + _GameID);
        }
    }

    /// <summary>
    /// Loaders are components on this GameObject, so stopping their coroutines halts any load they
    /// are running as a coroutine.
    /// </summary>
    public void StopLoadingTable()
    {
        foreach (KeyValuePair<GameID, TableLoader> itemLoader in m_Loaders)
        {
            if (itemLoader.Value != null)
            {
                itemLoader.Value.StopAllCoroutines();
            }
        }
    }

    /// <summary>
    /// Checks every MultiviewSlot value except Nothing, and quits each non-tutorial table view
    /// found there.
    /// </summary>
    public void StopAllPlayingTables()
    {
        foreach (MultiviewSlot itemSlot in Enum.GetValues(typeof(MultiviewSlot)))
        {
            if (itemSlot == MultiviewSlot.Nothing)
                continue;

            Table itemTable = MultiviewManager.instance.GetViewInSlot(itemSlot) as Table;
            if ((itemSlot != MultiviewSlot.Nothing) && (itemTable.IsNotNULL()) && !itemTable.IsTutorial)
            {
                itemTable.QuitToMenu();
            }
        }
    }

    /// <summary>
    /// With _WherePlayerIsNotObserver false, any non-tutorial table view returns true. With true, a
    /// view counts only if it has a player whose ID is Account.instance.ID; a view where the
    /// account only observes is skipped.
    /// </summary>
    public bool HasPlayingTables(bool _WherePlayerIsNotObserver = false)
    {
        foreach (MultiviewSlot itemSlot in Enum.GetValues(typeof(MultiviewSlot)))
        {
            if ((itemSlot != MultiviewSlot.Nothing) && MultiviewManager.instance.GetViewInSlot(itemSlot) is Table && !(MultiviewManager.instance.GetViewInSlot(itemSlot) as Table).IsTutorial)
            {
                if (!_WherePlayerIsNotObserver) { return true; }
                Table Table = (MultiviewManager.instance.GetViewInSlot(itemSlot) as Table);
                if (Table.GetPlayerByID(Account.instance.ID) != null) { return true; }
            }
        }
        return false;
    }

    public IEnumerable<Table> GetPlayingTables()
    {
        return instance.GetTableViews(Table => !(Table.IsTutorial && Table.Session != null));
    }

    public bool HasTableView(TableInfo _Table = null)
    {
        // A null _Table matches any table view; otherwise the view's session table ID must equal
        // _Table.ID.
        return GetTableView(table => _Table == null || (table.Session != null && table.Session.Table != null && table.Session.Table.ID == _Table.ID)).IsNotNULL();
    }

    public void RequestInfo(TableInfo _Table, Action<TableInfo> _Success, Action<string> _Failed)
    {
        TableLoader Loader = GetLoaderByGameID(_Table.GameID);
        if (Loader != null)
        {
            Loader.RequestInfo(_Table, _Success, _Failed);
        }
        else
        {
            Print.LogError("Unsupported request info command for game " + _Table.GameID);
        }
    }

    /// <summary>
    /// Switches to the first table view, in Views order, that has a session with a table.
    /// </summary>
    public bool SwitchViewToAnyPlayingTable()
    {
        return SwitchToTableViewIfAvaliable(info => info.Session != null && info.Session.Table != null);
    }

    /// <summary>
    /// Uses the first matching view and switches to its slot; returns false and changes nothing if
    /// none matches.
    /// </summary>
    public bool SwitchToTableViewIfAvaliable(Predicate<Table> _Predicate)
    {
        Table Table = GetTableView(_Predicate);
        if (Table.IsNotNULL())
        {
            MultiviewManager.instance.SwitchToView(Table.Slot);
            return true;
        }
        return false;
    }

    /// <summary>
    /// For an unsupported game, an error is logged and _Success is not called.
    /// </summary>
    public void Leave(TableInfo _Table, Action _Success)
    {
        TableLoader Loader = GetLoaderByGameID(_Table.GameID);
        if (Loader != null)
        {
            Loader.Leave(_Table, _Success);
        }
        else
        {
            Print.LogError("Unsupported request info command for game " + _Table.GameID);
        }
    }

    /// <summary>
    /// Support means a loader was registered in Awake for this GameID.
    /// </summary>
    public bool IsSupport(GameID _GameID)
    {
        return GetLoaderByGameID(_GameID) != null;
    }

    public bool IsSupport(TableInfo _Table)
    {
        return IsSupport(_Table.GameID);
    }

    /// <summary>
    /// Builds a new list eagerly, skipping null views, so the result stays the same even if Views
    /// changes afterwards.
    /// </summary>
    public IEnumerable<Table> GetTableViews(Predicate<Table> _Predicate)
    {
        List<Table> Tables = new List<Table>();

        foreach (Table itemView in MultiviewManager.instance.Views.OfType<Table>())
        {
            if (itemView.IsNULL() || !_Predicate(itemView))
                continue;

            Tables.Add(itemView);
        }

        return Tables;
    }

    /// <summary>
    /// Returns the first non-null match in Views order, or null when there is none.
    /// </summary>
    public Table GetTableView(Predicate<Table> _Predicate)
    {
        foreach (Table itemView in MultiviewManager.instance.Views.OfType<Table>())
        {
            if (itemView.IsNULL() || !_Predicate(itemView))
                continue;

            return itemView;
        }
        return null;
    }

    /// <summary>
    /// TryGetValue leaves tableLoader null on a miss, so callers get null instead of an exception.
    /// </summary>
    private TableLoader GetLoaderByGameID(GameID _ID)
    {
        TableLoader tableLoader = null;
        m_Loaders.TryGetValue(_ID, out tableLoader);
        return tableLoader;
    }
}
