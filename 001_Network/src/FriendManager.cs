/*
 * Keeps a local list of the player's friends in step with the server and tells listeners when
 * friends are added, removed or change online state. Initialize starts a timed refresh every 30
 * seconds and also refreshes at once. Each refresh sends a buddy-list request, and its reply
 * callback merges the result into the list, reusing the existing PlayerInfo objects so references
 * held elsewhere stay current. Between refreshes, pushed status changes from EventSink update
 * entries in place. m_Updating allows only one request in flight, and each of the request's three
 * callbacks clears it.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendManager : MonoBehaviour
{
    #region Events
    /// <summary>
    /// Raised only by a refresh that adds or removes a friend, not for status changes.
    /// </summary>
    public static event System.Action OnUpdateList;
    /// <summary>
    /// Gets the friends whose Online or OnlineAppID changed: a batch from a refresh, or a single
    /// entry from a pushed status change.
    /// </summary>
    public static event System.Action<List<PlayerInfo>> OnUpdateStatus;
    #endregion

    #region Private Variables
    public static FriendManager instance;

    private List<PlayerInfo> m_Friends = new List<PlayerInfo>();
    /// <summary>
    /// Set while a buddy-list request is pending; RefreshFriends returns at once while it is set,
    /// so an overlapping timed or manual refresh is dropped.
    /// </summary>
    private bool m_Updating = false;
    #endregion

    #region Property
    public List<PlayerInfo> Friends
    {
        get { return m_Friends; }
    }
    #endregion

    #region Unity Methods
    static FriendManager()
    {
        PluginUtility.CreateSinglton<FriendManager>();
    }

    void Awake()
    {
        instance = this;
    }

    void OnEnable()
    {
        // Subscribed only while enabled; status changes pushed while disabled are picked up by the
        // next refresh's comparison.
        EventSink.FriendStatusChanged += new FriendStatusChangedEventHandler(EventSink_FriendStatusChanged);
    }

    void OnDisable()
    {
        EventSink.FriendStatusChanged -= new FriendStatusChangedEventHandler(EventSink_FriendStatusChanged);
    }
    #endregion

    #region Public Methods
    public void Initialize()
    {
        // The timer and the direct call below both reach RefreshFriends; whichever comes second
        // while a request is still pending sends nothing.
        InvokeRepeating("RefreshFriendsByTime", 0.0f, 30.0f);
        RefreshFriends(false);
    }

    public void Unitialize()
    {
        // Empties the list without raising OnUpdateList.
        m_Friends.Clear();
        CancelInvoke("RefreshFriendsByTime");
    }

    /// <summary>
    /// Linear search by ID; returns null when the ID is not in the list.
    /// </summary>
    public PlayerInfo GetFriend(ulong _ID)
    {
        foreach (PlayerInfo buddy in m_Friends)
        {
            if (buddy.ID == _ID)
                return buddy;
        }

        return null;
    }

    public bool IsFriend(ulong _ID)
    {
        foreach (PlayerInfo buddy in m_Friends)
        {
            if (buddy.ID == _ID)
                return true;
        }

        return false;
    }

    public void RefreshFriends(bool _LockScreen)
    {
        if (m_Updating)
            return;

        // The overlay shown here is destroyed in each of the three callbacks, so it is removed
        // whether the request succeeds or fails.
        if (_LockScreen)
            UIProcessing.Instantiate(Language.Get("FRIENDS_UPDATE_FRIENDS_PROCESS"));

        m_Updating = true;
        GameClient.instance.Send(new Network.Packets.GetBuddyList((PlayerInfo[] _Friends) =>
            {
                if (_LockScreen)
                    UIProcessing.DestroyInstance();

                // Snapshot taken before clearing, so surviving friends keep their existing objects
                // and only their fields are refreshed.
                List<PlayerInfo> oldFriends = new List<PlayerInfo>(m_Friends);
                List<PlayerInfo> removedFriends = new List<PlayerInfo>();
                m_Friends.Clear();

                bool changed = false;
                List<PlayerInfo> updatedInfos = new List<PlayerInfo>();

                foreach (PlayerInfo old in oldFriends)
                {
                    PlayerInfo friend = old;
                    PlayerInfo newFriend = System.Array.Find(_Friends, _Match => _Match.ID == friend.ID);
                    if (newFriend != null)
                    {
                        // Compared before CopyFrom, because the fields match afterwards; e.g.
                        // Online false locally and true in the reply puts this friend in
                        // updatedInfos, then the copy sets it true.
                        if (newFriend.Online != friend.Online || newFriend.OnlineAppID != friend.OnlineAppID)
                            updatedInfos.Add(friend);

                        friend.CopyFrom(newFriend);
                        m_Friends.Add(friend);
                    }
                    else
                    {
                        // Friends missing from the reply are collected so their queued messages
                        // can be removed below.
                        removedFriends.Add(friend);
                        changed = true;
                    }
                }

                foreach (PlayerInfo friend in _Friends)
                {
                    // New friends are the reply's own objects, and the player's own ID is skipped;
                    // they mark only the list as changed and do not enter updatedInfos.
                    if (friend.ID != Account.instance.ID && !m_Friends.Exists(_Match => _Match.ID == friend.ID))
                    {
                        m_Friends.Add(friend);
                        changed = true;
                    }
                }

                // Remove all messages related with removed friends
                EventManager.instance.ReadAndRemoveEvents<MessageReceiveEventArgs>(ServerEventType.Message, true,
                    (MessageReceiveEventArgs _Args) => _Args.Message == null || removedFriends.Exists(_Match => _Match.ID == _Args.Message.PlayerID));

                // Dispatch Event
                if (changed && OnUpdateList != null)
                    OnUpdateList();

                // Fires after OnUpdateList, so listeners see the new membership before status
                // updates.
                if (updatedInfos.Count != 0)
                {
                    if (OnUpdateStatus != null)
                        OnUpdateStatus(updatedInfos);
                }

                m_Updating = false;
            },
            (string _Message) =>
            {
                if (_LockScreen)
                    UIProcessing.DestroyInstance();
                m_Updating = false;
            },
            () =>
            {
                if (_LockScreen)
                    UIProcessing.DestroyInstance();
                m_Updating = false;
            }));
    }

    public bool CheckUserHasFriends()
    {
        // The dialog below is shown only when there are no friends.
        bool hasFriends = m_Friends != null && m_Friends.Count > 0;
        if (!hasFriends)
        {
            UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("NO_FRIENDS_DIALOG_TITLE"), Language.Get("NO_FRIENDS_DIALOG_MESSAGE"),
                new UIContentButton[] 
                { 
                    new UIContentButton() { Text = Language.Get("GENERAL_OK") },
                    new UIContentButton() { Text = Language.Get("FRIENDS_INVITE_DIALOG_INVITE_FRIENDS"), Type = UIContentButton.ButtonType.Positive, Delegate = () => { MenuFriends.Instantiate(InviteManager.IsSupport ? UIFriends.PageType.FindFB : UIFriends.PageType.Find); } }
                }, true);
        }
        return hasFriends;
    }

    public void InviteToTable(PlayerInfo _Info, Table _Table, System.Action _Success, System.Action<string> _Failed)
    {
        PokerBase pokerTable = _Table as PokerBase;

        // For a sit-and-go table with a current weekly tournament, a rating dialog opens instead
        // of sending the invite, and neither _Success nor _Failed is called.
        if (pokerTable.IsNotNULL() && pokerTable.IsSitngoTable)
        {
            WeeklyTournamentInfo weeklyTournament = TournamentManager.instance.CurrentWeeklyTournament;
            if (weeklyTournament != null)
            {
                UIDialogWeeklyTournamentRating.Instantiate(weeklyTournament, true);
            }
            else
            {
                GameClient.instance.Send(new Network.Packets.InviteBuddy(_Info.ID, _Table.Session.Table.ID, _Success, _Failed));
            }
            return;
        }
        GameClient.instance.Send(new Network.Packets.InviteBuddy(_Info.ID, _Table.Session.Table.ID, _Success, _Failed));
    }

    public void RefreshFriendsByTime()
    {
        // Timed refreshes are skipped while the connector is blocked or the client is
        // disconnected.
        if (!Connector.instance.Blocked && GameClient.instance.IsConnected)
            RefreshFriends(false);
    }
    #endregion

    #region Private Methods
    void EventSink_FriendStatusChanged(FriendStatusChangedEventArgs _Args)
    {
        foreach (PlayerInfo buddy in m_Friends)
        {
            if (buddy.ID == _Args.ID)
            {
                // Listeners hear only real changes, using the same test as a refresh.
                if (buddy.Online != _Args.Online || buddy.OnlineAppID != _Args.GameID)
                {
                    buddy.Online = _Args.Online;
                    buddy.OnlineAppID = _Args.GameID;

                    if (OnUpdateStatus != null)
                        OnUpdateStatus(new List<PlayerInfo>() { buddy });
                }
            }
        }
    }
    #endregion
}
