/*
 * Base lobby component that fetches table lists and pushes them to registered collections,
 * displays, friend filters and loaders. RefreshTables, called by the user, and a repeating timer
 * started by PushValues both run a coroutine. It waits half a second, then either asks the server
 * for tables where friends sit or delegates to the subclass's RefreshTableNoFriends. Each refresh
 * stamps m_StartRefreshTime, and responses carrying an older stamp are dropped, so only the newest
 * refresh reaches the views. When a shown list stays empty for five seconds, or the component is
 * disabled, TryEaseFilters can switch friend mode off and refresh. Awake creates the four
 * registration sets, so it must run before anything reads them.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Network;
using Network.Packets;

public abstract class UILobbyController : MonoBehaviour
{
    public class UISettings
    {
        public bool ShowFriends = false;
    }

    public enum GameMode
    {
	    MultiPlay = 0,    
	    SinglePlay = 1,
    }

    // -------------------------------------------------------------------------
    #region Internal properties
    // -------------------------------------------------------------------------

    private const float REFRESH_RATE        = 0.5f; // Wait time for next refresh
    private const float UPDATE_TABLES_RATE  = 120.0f; // Wait time for next auto refresh

    #endregion
    // -------------------------------------------------------------------------
    #region Protected properties
    // -------------------------------------------------------------------------

    protected float m_StartRefreshTime = 0.0f;
    /// <summary>
    /// Rebuilt from scratch by each accepted friend response. It maps each online user to the
    /// tables that user sits at. The selected user is inserted first, and the other users follow in
    /// order of first appearance.
    /// </summary>
    protected Dictionary<PlayerInfo, TableInfo[]> m_TableCollection = null; 
        
    #endregion
    // -------------------------------------------------------------------------
    #region Private properties
    // -------------------------------------------------------------------------

    private float? m_TablesEmptySince = null;
    /// <summary>
    /// Optional comparison applied in place to CurrentTables before they are pushed to collections.
    /// When null, the order from the response is kept.
    /// </summary>
    private Comparison<TableInfo> m_TableSorter = null;
    private TableInfo m_CurrentTable = null;
    private float m_LastUpdateTime = 0f;
    /// <summary>
    /// Set by RefreshTables so that the next ShowTables selects the default table instead of
    /// keeping the current one. ShowTables then clears it.
    /// </summary>
    private bool m_UserRefresh = false;

    #endregion
    // -------------------------------------------------------------------------
    #region Abstract Methods
    // -------------------------------------------------------------------------
    public abstract bool ShowCreatePrivateTables { get; }
    public abstract UIBasePrivateView
                                CreatePrivateTableView ( UIDraggable _TableList );
    public abstract void CreatePrivateTable();
    public abstract void UpdateValuesToDefault();
    /// <summary>
    /// Subclasses fetch the normal table list here. The stamp is the value IsFreshRefresh compares
    /// against, so a result should be shown only if it still matches.
    /// </summary>
    protected abstract void RefreshTableNoFriends ( float _InternalTimeStamp );
    #endregion

    // -------------------------------------------------------------------------
    #region Virtual methods
    // -------------------------------------------------------------------------

    public virtual void PushValues ()
    {
        // Runs RefreshTableDelay at once and then every 120 seconds. OnDisable cancels it by the
        // same method name, so the string must keep matching the method.
        InvokeRepeating ( "RefreshTableDelay", 0.0f, UPDATE_TABLES_RATE );
    }

    // -------------------------------------------------------------------------

    public virtual void SelectFriend ( PlayerInfo _Friend )
    {
        SelectedPlayer = _Friend;
        TableInfo currentTable = null;
        // m_TableCollection is null until the first friends response arrives.
        if ( m_TableCollection != null && m_TableCollection.Count > 0 )
        {
            if ( m_TableCollection.ContainsKey ( _Friend ) ) 
            {
                currentTable = m_TableCollection[_Friend].ToArray().FirstOrDefault();
            }
        } 
        if ( currentTable != null )
        {
            // The selection is forced, so displays update even if this table was already current.
            SetCurrentTable ( currentTable, false, true );
        }
        if ( TableFilters != null )
        {
            foreach ( IUIFriendsFilter friendFilter in TableFilters )
            {
                if ( friendFilter != null )
                {
                    // When no friend response has arrived yet, an empty list is passed so filters
                    // can still mark the selected friend.
                    friendFilter.DisplayFriends( m_TableCollection != null
                                                     ? m_TableCollection.Keys.ToArray()
                                                     : new PlayerInfo[0],
                                                 _Friend );
                }
            }
        }
    }

    // -------------------------------------------------------------------------

    /// <summary> Selects (and displays) the specified table. </summary>
    /// <param name="_Table"> Table to select. </param>
    /// <param name="_Immediate"> Shall transition be animated? </param>
    public virtual void SelectTable ( TableInfo _Table, bool _Immediate )
    {
        // Selecting the current table again, or null, does nothing.
        if ( CurrentTable == _Table || _Table == null )
        {
            return;
        }
        SetCurrentTable ( _Table, _Immediate, false );

        if ( m_TableCollection != null && m_TableCollection.Count > 0 )
        {
            // This finds the player sitting at the chosen table so the filters highlight them. The
            // break leaves only the inner loop. If several players share the table, the filters
            // are called once per player and end on the last one found.
            foreach ( var collection in m_TableCollection )
            {
                foreach ( var table in collection.Value )
                {
                    if ( table == _Table )
                    {
                        PlayerInfo player = collection.Key;
                        foreach ( IUIFriendsFilter friendFilter in TableFilters )
                        {
                            if ( friendFilter != null )
                            {
                                friendFilter.DisplayFriends( m_TableCollection.Keys.ToArray(),
                                                             player );
                            }
                        }
                        break;
                    }
                }
            }
        }
    }

    // -------------------------------------------------------------------------

    public virtual bool UpdateShowFriend( bool _Value, bool _UpdateCategory,
                                          bool _Refresh = true ) 
    {
        // Enabling friend mode with no selected player fails when the user has no friends. It
        // returns false and leaves all state unchanged.
        if ( SelectedPlayer == null && _Value && !FriendManager.instance.CheckUserHasFriends() ) 
        {
            return false;
        }
        if ( !_Value )
        {
            // Leaving friend mode clears the selection, so re-enabling it later without Init
            // starts with no selected player.
            SelectedPlayer = null;
        }
        ShowFriends = _Value;
        if ( TableFilters != null )
        {
            foreach ( IUIFriendsFilter friendFilter in TableFilters )
            {
                if ( friendFilter != null )
                {
                    friendFilter.SwitchDisplayFriend( _Value, _UpdateCategory );
                }
            }
        }
        if ( TableCollections != null )
        {
            foreach ( IUITableCollection tableCollection in TableCollections )
            {
                if ( tableCollection != null )
                {
                    tableCollection.ShowFriends = _Value;
                }
            }
        }
        // OnFriendsTablesRequested passes false here. That updates the flags and views without
        // starting another refresh from inside a refresh response.
        if ( _Refresh )
        {
            RefreshTables();
        }
        
        return true;
    }

    // -------------------------------------------------------------------------

    public void RemoveTables()
    {
        foreach ( IUITableCollection tableCollection in TableCollections )
        {
            if ( tableCollection != null )
            {
                tableCollection.RemoveTables();
            }
        }
    }

    // -------------------------------------------------------------------------

    public virtual void FindMaxPossibleBuyin( ) { }

    // -------------------------------------------------------------------------

    protected virtual TableInfo GetDefaultTable( TableInfo[] _Tables )
    {
        // A null or empty list gives null, and ShowTables then leaves the current table alone.
        // Subclasses may override this to choose a different default.
        if ( _Tables == null || _Tables.Length < 1 ) 
        {
            return null;
        }
        return _Tables[0];
    }

    #endregion
    // -------------------------------------------------------------------------
    #region Public methods
    // -------------------------------------------------------------------------

    public void Init ( PlayerInfo _SelectedFriend, System.Action _Return)
    {
        SelectedPlayer = _SelectedFriend;
        // Friend mode is on exactly when a friend is given, so the lobby opens filtered to that
        // friend.
        ShowFriends = ( _SelectedFriend != null );
        Return =_Return;
    }

    // -------------------------------------------------------------------------

    public void SortTables ( Comparison<TableInfo> _TableSorter )
    {
        m_TableSorter = _TableSorter;
        // Re-sorts the tables already shown and pushes them with reload off. No request is sent.
        ShowTables ( false );
    }

    // -------------------------------------------------------------------------

    public void RefreshTables()
    {
        m_UserRefresh = true;

        foreach ( IUITablesLoader loader in TablesLoaders )
        {
            if ( loader != null )
            {
                // Loaders show their loading indicator here. ShowTables removes it once a non-null
                // table list arrives.
                loader.CreateLoader();
            }
        }
        // This coroutine is independent of the repeating timer. Whichever refresh started last is
        // the one whose response gets used.
        StartCoroutine( RefreshTableCoroutine() );
    }

    #endregion
    // -------------------------------------------------------------------------
    #region MonoBehaviour
    // -------------------------------------------------------------------------

    private void OnDisable()
    {
        CancelInvoke("RefreshTableDelay");
        if ( m_TablesEmptySince != null )
        {
            // An empty list that is still pending is resolved at once instead of waiting out the
            // five seconds.
            TryEaseFilters();
            m_TablesEmptySince = null;
        }
    }

    // -------------------------------------------------------------------------

    private void Update ()
    {
        if ( m_TablesEmptySince != null )
        {
            // This timer uses scaled Time.time, while refresh stamps use real time. If
            // TryEaseFilters returns false, the start time is kept and the check repeats every
            // later frame.
            if ( Time.time - m_TablesEmptySince.Value >= 5.0f )
            {
                if ( TryEaseFilters() ) m_TablesEmptySince = null;
            }
        }
    }

    #endregion
    // -------------------------------------------------------------------------
    #region Virtual methods
    // -------------------------------------------------------------------------

    protected virtual bool TryEaseFilters ()
    {
        // Only friend mode can be eased. Switching it off with a refresh makes the next request
        // fetch the normal tables.
        if ( ShowFriends )
        {
            UpdateShowFriend ( false, true, true );
            return true;
        }
        return false;
    }

    // -------------------------------------------------------------------------

    protected virtual void Awake ()
    {
        // Subclasses that override Awake must call this first, or the registration sets stay null.
        TableCollections  = new HashSet<IUITableCollection> ();
        TableDisplays     = new HashSet<IUITableDisplay>    ();
        TableFilters      = new HashSet<IUIFriendsFilter>   ();
        TablesLoaders     = new HashSet<IUITablesLoader>    ();
    }

    #endregion
    // -------------------------------------------------------------------------
    #region Protected methods
    // -------------------------------------------------------------------------

    /// <summary>
    /// Indicate whether the current refresh is the latest started, in which case
    /// the result should be used or ignored otherwise. It may happen when the
    /// GameObject this component belongs to (as well as its child nodes) has been
    /// destroyed.
    /// </summary>
    protected bool IsFreshRefresh ( float _InternalTimeStamp )
    {
        // Exact float equality works because the stamp is copied from this same field, not
        // recomputed. For example, a refresh stamped 10.0 followed by one stamped 10.3 makes any
        // response carrying 10.0 fail this check.
        return _InternalTimeStamp == m_StartRefreshTime;
    }

    #endregion
    // -------------------------------------------------------------------------
    #region Private methods
    // -------------------------------------------------------------------------

    /// <summary>
    /// Delays the refresh table.
    /// </summary>
    private void RefreshTableDelay ()
    {
        // Target of the InvokeRepeating call in PushValues, which calls it by name.
        StartCoroutine( RefreshTableCoroutine () );
    }

    // -------------------------------------------------------------------------

    /// <summary>
    /// Refreshs the table.
    /// </summary>
    /// <returns>The table enumerator.</returns>
    private IEnumerator RefreshTableCoroutine ()
    {
        // The stamp is taken before the wait, so a second call within 0.5 seconds replaces this
        // one. For example, two calls 0.2 seconds apart mean only the second one passes the check
        // below.
        m_StartRefreshTime = Time.realtimeSinceStartup;
        float internalTimeStamp = m_StartRefreshTime;
        yield return new WaitForSeconds ( REFRESH_RATE );

        if ( gameObject.activeInHierarchy && this != null 
             && IsFreshRefresh ( internalTimeStamp ) )
        {
            // Friends table refresh
            if ( ShowFriends )
            {
                PlayerInfo[] friends = FriendManager.instance.Friends.ToArray();
                // With no selected player, or one who is still in the friends list, all friends
                // are searched. Otherwise only the selected player is searched, so their table can
                // still be found even though they are not in the friends list.
                if ( SelectedPlayer == null 
                     || friends.Any ( _Friend => _Friend.ID == SelectedPlayer.ID ) )
                {
                    RequestFriendTables ( internalTimeStamp, SelectedPlayer );
                }
                else
                {
                    RequestFriendTables ( internalTimeStamp, new[]{SelectedPlayer},
                                                             SelectedPlayer );
                }
            }
            // Normal table refresh
            else 
            {
                RefreshTableNoFriends( internalTimeStamp );
            }
        }
    }

    // -------------------------------------------------------------------------

    private void OnFriendsTablesRequested( IEnumerable<PlayerInfo> _Players,
                                           TableInfo[] _Tables,
                                           float _InternalTimeStamp,
                                           PlayerInfo _SelectedUser )
    {
        // If current refresh is not the last refresh or the GameObject has been
        // destroyed, the response is then ignored.
        if ( this == null || !IsFreshRefresh ( _InternalTimeStamp )
             || !gameObject.activeInHierarchy )
        { 
            return;
        }

        // Removing doublons
        List<TableInfo> tables =
            new List<TableInfo> ( _Tables ).DistinctBy( _Table => _Table.ID )
                                           .ToList();
        // Online users are the seated players who match a requested player by ID, deduplicated, in
        // order of first appearance. For example, with requested players F1 and F2 and tables
        // T1{F1,X} and T2{F1,F2}, the result is [F1,F2].
        List<PlayerInfo> usersOnline = tables.SelectMany ( _Table => _Table.Players )
                                             .Where( _TablePlayer 
                                                     => _Players.Any ( _Player =>
                                                            _Player.ID 
                                                            == _TablePlayer.ID ) )
                                             .DistinctBy( _Player => _Player.ID )
                                             .ToList();

        if ( _SelectedUser != null )
        {
            var selectedPlayer = usersOnline.FirstOrDefault ( u => u.ID == _SelectedUser.ID );

            if ( selectedPlayer != null )
            {
                // The selected user moves to the front of the user list, and the first table
                // containing them moves to the front of the table list.
                usersOnline.Remove ( selectedPlayer );
                usersOnline.Insert ( 0, selectedPlayer );

                var selectedPlayerTable = tables.FirstOrDefault ( 
                    t => t.Players.Any ( p => p.ID == _SelectedUser.ID ) );

                if ( selectedPlayerTable != null )
                {
                    tables.Remove ( selectedPlayerTable );
                    tables.Insert ( 0, selectedPlayerTable );
                }
            }
        }

        m_TableCollection = new Dictionary<PlayerInfo, TableInfo[]>();

        foreach ( var userOnline in usersOnline )
        {
            // Users come only from seated players, so every key has at least one table.
            m_TableCollection.Add( userOnline, tables.Where( 
                                                     _Table => _Table.HasPlayer ( 
                                                                   userOnline.ID ) )
                                                     .ToArray() );   
        }

        // When no user was selected, or the selected one is not online, the first online user is
        // used instead. If nobody is online, this gives null.
        if ( _SelectedUser == null ||
             !usersOnline.Any( 
                 _UserOnline => _SelectedUser.ID == _UserOnline.ID ) )
        {
            _SelectedUser = usersOnline.FirstOrDefault();
        }

        // Friend mode is turned on without a refresh, which would otherwise start another request.
        UpdateShowFriend ( true, false, false);

        foreach ( IUIFriendsFilter friendFilter in TableFilters )
        {
            // The filters receive the online users only, not the whole friends list.
            friendFilter.DisplayFriends( usersOnline.ToArray(),
                                         _SelectedUser );
        }

        // All deduplicated tables are shown, not only those of the selected user.
        ShowTables ( tables.ToArray() );
    }

    // -------------------------------------------------------------------------

    private void RequestFriendTables( float _InternalTimeStamp,
                                      PlayerInfo[] _Players,
                                      PlayerInfo _SelectedUser )
    {
        // The explicit player list is sent and is also used to match seated players in the
        // response. Errors are only logged.
        GameClient.instance.Send( new SearchUser ( _Players,
            ( TableInfo[] _Tables ) => 
                OnFriendsTablesRequested( _Players, _Tables, _InternalTimeStamp,
                                          _SelectedUser ), Print.LogError ) );
    }

    // -------------------------------------------------------------------------

    private void RequestFriendTables( float _InternalTimeStamp,
                                      PlayerInfo _SelectedUser )
    {
        GameClient.instance.Send( new SearchUser (
                ( TableInfo[] _Tables ) => 
                    OnFriendsTablesRequested( FriendManager.instance.Friends, 
                                              _Tables, 
                                              _InternalTimeStamp,
                                              _SelectedUser ), Print.LogError ) );
    }

    // -------------------------------------------------------------------------

    protected void ShowTables ( TableInfo[] _Tables )
    {
        // The first empty result starts the five-second timer. Later empty results keep the
        // original start time, and any non-empty result clears it.
        CurrentTables = _Tables;

        if ( CurrentTables.Any() ) m_TablesEmptySince = null;
        else if ( m_TablesEmptySince == null )
        {
            m_TablesEmptySince = Time.time;
        }
        ShowTables();
    }

    // -------------------------------------------------------------------------

    private void ShowTables ( bool _Reload = true )
    {
        if ( CurrentTables != null )
        {
            // Remove loading icon
            foreach ( IUITablesLoader loader in TablesLoaders )
            {
                if ( loader != null )
                {
                    loader.RemoveLoader();
                }
            }

            // Sorts in desired order.
            if ( m_TableSorter != null )
            {
                // The sort works in place on the stored array, so CurrentTables itself is
                // reordered.
                Array.Sort ( CurrentTables, m_TableSorter );
            }

            foreach ( IUITableCollection tableCollection in TableCollections )
            {
                if ( tableCollection == null ) continue;

                // Reload is false only when the call comes from SortTables.
                tableCollection.UpdateTableView ( CurrentTables, _Reload );

                var mb = tableCollection as MonoBehaviour;
                if ( mb != null )
                {
                    Print.Log("Showing tables in " + mb.gameObject.name);
                }
            }

            // Update current table with its data.
            TableInfo table = m_UserRefresh ? GetDefaultTable ( CurrentTables )
                                            : CurrentTable;
            if ( table != null )
            {
                // The call is forced, so displays receive the new data even when the table is
                // unchanged.
                SetCurrentTable ( table, true, true );
            }

            if ( m_UserRefresh )
            {
                m_UserRefresh = false;
            }
        }
    }

    // -------------------------------------------------------------------------

    private void SetCurrentTable ( TableInfo _Info, bool _Immediate, bool _Force )
    {
        // Unless forced, re-selecting the same table object skips notifying the displays.
        if ( m_CurrentTable == _Info && !_Force ) return;
        m_CurrentTable = _Info;

        if ( TableDisplays != null )
        {
            foreach ( IUITableDisplay tableDisplay in TableDisplays )
            {
                if ( tableDisplay != null )
                {
                    tableDisplay.SelectTable ( _Info, _Immediate );
                }
            }
        }
    }

    #endregion
    // -------------------------------------------------------------------------
    #region Properties
    // -------------------------------------------------------------------------

    public HashSet<IUITableCollection> TableCollections { get; private set; }
    public HashSet<IUITableDisplay> TableDisplays { get; private set; }
    /// <summary>
    /// The protected setter lets subclasses replace the filter set.
    /// </summary>
    public HashSet<IUIFriendsFilter> TableFilters { get; protected set; }
    public HashSet<IUITablesLoader> TablesLoaders { get; private set; }
    public PlayerInfo SelectedPlayer { get; set; }
    protected TableInfo[] CurrentTables { get; set; }
    public UISettings Settings { get { return m_Settings; } }
    public Action Return { get; private set; }
    /// <summary>
    /// Only Init and UpdateShowFriend change this value.
    /// </summary>
    public bool ShowFriends { get; private set; }
    public TableInfo CurrentTable { get { return m_CurrentTable; } }

    public virtual bool IsPro { get { return false; } }
    #endregion
    // -------------------------------------------------------------------------
    #region Attributes
    // -------------------------------------------------------------------------

    private UISettings m_Settings = new UISettings ();

    #endregion
    // -------------------------------------------------------------------------

    public GameID GameID { get; set; }
}
