/*
 * Tracks the player's current collection from the server and tells subscribers whenever it
 * changes. Adding a handler to OnUpdateCollection triggers a fetch. Update polls while a
 * collection is building, and a server state event triggers a fetch marked as a state change.
 * Every server response passes through UpdateCollection. It stores the collection, looks up its
 * CollectionInfo in the table filled by Init, clears the cached unread count, and raises the
 * event. Static tables map collection tiers to suit groups and suit groups to suits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CollectionManager : MonoBehaviour
{
    public event Action<Collection, bool> OnUpdateCollection
    {
        // Each added handler starts a fetch, so a new subscriber soon gets the current state.
        // m_Requesting merges overlapping adds into one request, and null handlers are ignored.
        add
        {
            if (value == null) return;

            m_OnCollectionUpdate.Event += value;
            RequestCollection();
        }

        remove
        {
            if (value == null) return;

            m_OnCollectionUpdate.Event -= value;
        }
    }

    public static CollectionManager instance;

    /// <summary>
    /// Both lookup tables are filled once in the static constructor and handed out only as array
    /// copies.
    /// </summary>
    private static readonly Dictionary<CollectionType, List<CardSuiteGroupType>> m_Groups;
    private static readonly Dictionary<CardSuiteGroupType, List<CardSuite>> m_CardSuites;

    /// <summary>
    /// Holds subscribers; Update stops polling while it is empty.
    /// </summary>
    private CustomEventList<Collection, bool> m_OnCollectionUpdate = new CustomEventList<Collection, bool>();

    /// <summary>
    /// CollectionInfo records keyed by ID; null until Init runs.
    /// </summary>
    private Dictionary<ulong, CollectionInfo> m_Collections;

    /// <summary>
    /// True while a GetCollection request is in flight; further RequestCollection calls only merge
    /// their state flag.
    /// </summary>
    private bool m_Requesting = false;
    /// <summary>
    /// ORs together the state-change flags of requests merged into the one in flight; the flag goes
    /// to subscribers with the response, then resets.
    /// </summary>
    private bool m_StateUpdated = false;
    /// <summary>
    /// Null means "not computed yet"; GetUnreadCount fills it lazily.
    /// </summary>
    private int? m_UnreadCount;
    private Collection m_Collection;
    private CollectionInfo m_CollectionInfo;

    static CollectionManager()
    {
        m_Groups = new Dictionary<CollectionType, List<CardSuiteGroupType>>
        {
            { CollectionType.Bronze, new List<CardSuiteGroupType> { CardSuiteGroupType.All } },
            { CollectionType.Silver, new List<CardSuiteGroupType> { CardSuiteGroupType.Red, CardSuiteGroupType.Black } },
            { CollectionType.Gold, new List<CardSuiteGroupType> { CardSuiteGroupType.Diamonds, CardSuiteGroupType.Hearts, CardSuiteGroupType.Clubs, CardSuiteGroupType.Spades } }
        };

        m_CardSuites = new Dictionary<CardSuiteGroupType, List<CardSuite>>
        {
            { CardSuiteGroupType.All, new List<CardSuite> { CardSuite.Clubs, CardSuite.Diamonds, CardSuite.Hearts, CardSuite.Spades } },
            { CardSuiteGroupType.Red, new List<CardSuite> { CardSuite.Diamonds, CardSuite.Hearts } },
            { CardSuiteGroupType.Black, new List<CardSuite> { CardSuite.Clubs, CardSuite.Spades } },

            { CardSuiteGroupType.Spades,  new List<CardSuite> { CardSuite.Spades } },
            { CardSuiteGroupType.Hearts,  new List<CardSuite> { CardSuite.Hearts } },
            { CardSuiteGroupType.Diamonds,  new List<CardSuite> { CardSuite.Diamonds } },
            { CardSuiteGroupType.Clubs,  new List<CardSuite> { CardSuite.Clubs } },
        };

        // Registered after the tables are built, so the component never sees them unfilled.
        PluginUtility.CreateSinglton<CollectionManager>();
    }

    private void Awake()
    {
        instance = this;

        EventSink.CollectionStateUpdated += EventSink_CollectionStateUpdated;
    }

    private void Update()
    {
        // Polling happens only while a collection is building and its info is known.
        if (m_Collection == null || m_Collection.State != CollectionState.Building || m_CollectionInfo == null)
            return;

        if (m_OnCollectionUpdate.IsEmpty)
            return;

        // Refetches once the collection expires or its progress passes the build time, for example
        // BuildTime 60 and progress 61.
        if (m_Collection.IsExpired || (m_CollectionInfo.BuildTime < m_Collection.GetProgress()))
            RequestCollection();
    }

    public void Init(CollectionInfo[] _Collections)
    {
        // Clears the current collection state first, so no earlier collection stays paired with
        // the new table.
        Uninitialize();

        m_Collections = new Dictionary<ulong, CollectionInfo>();
        foreach (CollectionInfo _Collection in _Collections)
        {
            // With duplicate IDs, the first entry is kept and later ones are ignored.
            if (!m_Collections.ContainsKey(_Collection.ID))
                m_Collections[_Collection.ID] = _Collection;
        }
    }

    /// <summary>
    /// Leaves m_Collections, m_StateUpdated and the subscribers as they are.
    /// </summary>
    public void Uninitialize()
    {
        m_Requesting = false;
        m_UnreadCount = null;
        m_Collection = null;
        m_CollectionInfo = null;
    }

    public int GetUnreadCount()
    {
        if(!m_UnreadCount.HasValue)
        {
            if (m_Collection != null)
                m_UnreadCount = m_Collection.State == CollectionState.Collected || m_Collection.State == CollectionState.Built ? 1 : 0;
            else
                RequestCollection();
        }
        return m_UnreadCount ?? 0;
    }

    public CollectionInfo GetCollectionInfo(ulong _Id)
    {
        CollectionInfo collection = null;
        if (m_Collections != null)
            m_Collections.TryGetValue(_Id, out collection);

        return collection;
    }

    public CardSuiteGroupType[] GetSuiteGroupsByType(CollectionType _Type)
    {
        // An unknown type gives an empty array rather than null.
        if (!m_Groups.ContainsKey(_Type))
            return new CardSuiteGroupType[0];

        return m_Groups[_Type].ToArray();
    }

    public CardSuite[] GetSuitesByGroup(CardSuiteGroupType _Group)
    {
        if (!m_CardSuites.ContainsKey(_Group))
            return new CardSuite[0];

        return m_CardSuites[_Group].ToArray();
    }

    public void BuildCollection(Action<bool> _Failed)
    {
        if (m_Collection == null || m_Collection.State != CollectionState.Building)
        {
            if (_Failed != null) _Failed(false);
            return;
        }

        CollectionInfo collectionInfo = GetCollectionInfo(m_Collection.TypeID);
        // With BuildTime 3600 and progress 3000, RemainingTime is 600 and the build may go ahead.
        // A negative value, or an expired collection, fails.
        float RemainingTime = collectionInfo.BuildTime - (float)m_Collection.GetProgress();
        if (RemainingTime < 0 || m_Collection.IsExpired)
        {
            if (_Failed != null) _Failed(false);
            return;
        }

        // The InstantBuildCollection packet is sent only when IsEnoughCoins returns true. Every
        // failure path calls _Failed(false).
        if (GameManager.instance.IsEnoughCoins(m_Collection.SkipCost, _Failed, "NOT_ENOUGH_COINS_TITLE", () =>
        {
            if (_Failed != null) _Failed(false);
        }))
        {
            GameClient.instance.Send(new Network.Packets.InstantBuildCollection(
                _Collection =>
                {
                    UpdateCollection(_Collection);
                },
                _Error =>
                {
                    if (_Failed != null) _Failed(false);
                }
            ));
        }
    }

    public void ClaimReward(Action _Success, Action _Failed)
    {
        // A reward can be claimed only from the Built state.
        if (m_Collection == null || m_Collection.State != CollectionState.Built)
        {
            if (_Failed != null) _Failed();
            return;
        }

        GameClient.instance.Send(new Network.Packets.ClaimCollectionReward(
            _Collection =>
            {
                // _Success runs before subscribers learn of the new collection.
                if (_Success != null)
                    _Success();

                UpdateCollection(_Collection);
            },
            _Error =>
            {
                if (_Failed != null)
                    _Failed();
            }
        ));
    }

    public void CreateCollection(Action _Failed)
    {
        // A new build can start only from the Collected state.
        if (m_Collection == null || m_Collection.State != CollectionState.Collected)
        {
            if (_Failed != null) _Failed();
            return;
        }

        GameClient.instance.Send(new Network.Packets.StartBuildingCollection(
            _Collection =>
            {
                // Queued CollectionStateUpdated events are cleared before the new collection is
                // stored.
                RemoveCollectionUpdatedEvents();
                UpdateCollection(_Collection);
            },
            _Error =>
            {
                if (_Failed != null)
                    _Failed();
            }
        ));
    }

    public void OpenCollections(Table _Table = null)
    {
        // In single view on non-HD, the collection dialog opens over a playing table if one
        // exists; otherwise, and in every other mode, the profile page opens.
        if (!Account.instance.EnableMultiview && !AppConfig.IS_HD)
        {
            var Tables = TableManager.instance.GetPlayingTables();
            Table Table = Tables.FirstOrDefault();
            if (Table.IsNotNULL())
            {
                UIDialogCollection.Instantiate();
            }
            else
            {
                MenuProfile.Instantiate(UIProfile.PageType.Collection);
            }
        }
        else
        {
            MenuProfile.Instantiate(UIProfile.PageType.Collection);
        }

    }

    private void RemoveCollectionUpdatedEvents()
    {
        EventManager.instance.ReadAndRemoveEvents<CollectionStateUpdatedEventArgs>(ServerEventType.Other, false,
            _Args =>
            {
                // The predicate accepts every event, so all queued CollectionStateUpdated events
                // of type Other are removed.
                return true;
            });
    }

    private void RequestCollection(bool _StateUpdated = false)
    {
        // ORed before the guard, so a state change from a merged call is not lost.
        m_StateUpdated |= _StateUpdated;
        if (!m_Requesting)
        {
            m_Requesting = true;

            GameClient.instance.Send(new Network.Packets.GetCollection(
                _Collection =>
                {
                    m_Requesting = false;

                    UpdateCollection(_Collection, m_StateUpdated);
                    m_StateUpdated = false;
                },
                _Error =>
                {
                    m_Requesting = false;

                    m_StateUpdated = false;
                    // Both failure callbacks reset the guard and the flag and set the unread count
                    // to 0, so GetUnreadCount does not start another fetch.
                    m_UnreadCount = 0;
                },
                () =>
                {
                    m_Requesting = false;

                    m_StateUpdated = false;
                    m_UnreadCount = 0;
                }
            ));
        }
    }

    private void UpdateCollection(Collection _Collection, bool _StateUpdated = false)
    {
        m_Collection = _Collection;
        m_CollectionInfo = GetCollectionInfo(m_Collection.TypeID);

        // The count is recomputed from the new state on the next GetUnreadCount.
        m_UnreadCount = null;

        m_OnCollectionUpdate.InvokeEvent(_Collection, _StateUpdated);
    }

    private void EventSink_CollectionStateUpdated(CollectionStateUpdatedEventArgs _Args)
    {
        Print.Log("EventSink_CollectionStateUpdated");

        // Instant updates are skipped. Any other update refetches, with the state-change flag set.
        if (_Args.Instant)
            return;

        RequestCollection(true);
    }
}
