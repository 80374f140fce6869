/*
 * Holds the cup and pedestal tables, a cache of the player's per-cup counts from the server, and
 * an unread counter. Init replaces the tables and requests the player's cups; IsNewCup compares
 * against that cache and updates it. A finished weekly tournament raises the unread count when it
 * gives a cup and raises OnCupsUpdate. Read resets the count and removes the queued tournament
 * events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class CupManager : MonoBehaviour
{
    public event Action OnCupsUpdate;

    private Dictionary<int, CupInfo>   m_Cups   = new Dictionary<int, CupInfo>();
    private Dictionary<int, CupPedestal>   m_Pedestals   = new Dictionary<int, CupPedestal>();
    public static CupManager           instance { get; private set; }

    private int m_UnreadCount;

    /// <summary>
    /// Maps cup ID to the amount last seen; null until the GetCups response arrives.
    /// </summary>
    private Dictionary<int, int> m_CupsCache;


    static CupManager()
    {
        PluginUtility.CreateSinglton<CupManager>();
    }


    public void Init(Dictionary<int, CupInfo> _Cups, Dictionary<int, CupPedestal> _Pedestals)
    {
        m_Cups     = _Cups;
        m_Pedestals = _Pedestals;

        // Cleared, so IsNewCup reports false until the new response arrives.
        m_CupsCache = null;

        GameClient.instance.Send(new Network.Packets.GetCups(Account.instance.ID,
            _CupsCache =>
            {
                m_CupsCache = _CupsCache;
            }, null, null));
    }


    void Awake()
    {
        instance = this;

        EventSink.WeeklyTournamentFinished += EventSink_WeeklyTournamentFinished;
    }

    public int GetUnreadCount()
    {
        return m_UnreadCount;
    }

    public void Read()
    {
        m_UnreadCount = 0;

        EventManager.instance.ReadAndRemoveEvents<WeeklyTournamentFinishedEventArgs>(ServerEventType.Tournaments, false,
            _Args =>
            {
                return true;
            });
    }

    public bool IsNewCup(int _CupID, int _CupAmount)
    {
        if (m_CupsCache == null)
            return false;

        bool result = false;
        // With cache {3: 2}, IsNewCup(3, 2) is false and IsNewCup(3, 4) is true. 4 is then stored,
        // so a repeat call with 4 is false. An unknown ID counts as new and is added.
        if (m_CupsCache.ContainsKey(_CupID))
        {
            result = m_CupsCache[_CupID] != _CupAmount;
        }
        else
        {
            result = true;
        }

        m_CupsCache[_CupID] = _CupAmount;

        return result;
    }

    public CupInfo GetCupInfo(int _CupID)
    {
        CupInfo cup = null;
        m_Cups.TryGetValue(_CupID, out cup);
        return cup;
    }

    public CupPedestal GetPedestal(int _PedestalID)
    {
        CupPedestal pedestal = null;
        m_Pedestals.TryGetValue(_PedestalID, out pedestal);
        return pedestal;
    }

    public void OpenCups(Table _Table)
    {
        // In single view on non-HD, a playing table is left through QuitToMenu and the cups page
        // opens from its callback; otherwise the page opens at once.
        if (!Account.instance.EnableMultiview && !AppConfig.IS_HD)
        {
            var Tables = TableManager.instance.GetPlayingTables();
            Table Table = Tables.FirstOrDefault();
            if (Table.IsNotNULL())
            {
                Table.QuitToMenu(true, true, "DIALOG_LEAVE_TABLE_TITLE", "DIALOG_LEAVE_TABLE_TEXT", () =>
                {
                    MenuProfile.Instantiate(UIProfile.PageType.Cups);
                }, true);
            }
            else
            {
                MenuProfile.Instantiate(UIProfile.PageType.Cups);
            }
        }
        else
        {
            MenuProfile.Instantiate(UIProfile.PageType.Cups);
        }
    }

    private void EventSink_WeeklyTournamentFinished(WeeklyTournamentFinishedEventArgs _Args)
    {
        // Only tournaments whose main reward is a cup raise the count, but OnCupsUpdate fires for
        // every finished tournament.
        if (_Args.Rank.MainReward == WeeklyTournamentRank.RewardType.Cup)
        {
            m_UnreadCount++;
        }

        if (OnCupsUpdate != null)
        {
            OnCupsUpdate();
        }
    }
}
