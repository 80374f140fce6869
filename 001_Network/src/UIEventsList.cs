/*
 * Shows a scrollable log of server events, grouped by calendar day with a header row above each
 * day's events. GroupHistoryEvents flattens the EventManager history into m_GrouppedEvents,
 * keeping only supported types. FindEvents hands that list to the object list, and CreateEvent
 * turns each entry into either a day header or an event view. While enabled, the node listens to
 * EventManager.OnUpdateEvents and regroups when a supported type changes. m_ObjectList is assigned
 * inside the frame callback in Create, so DoEnable refreshes only once it is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

internal class UIEventsList : UINode
{
    /// <summary>
    /// Header entry for one day: the day's date with the time removed, and how many events are
    /// listed under it.
    /// </summary>
    public struct EventTime
    {
        public DateTime Time;
        public int Count;
    }

    /// <summary>
    /// Flat display list mixing EventTime headers and ServerEventArgs in the order they are shown;
    /// it is rebuilt from scratch on each regroup.
    /// </summary>
    List<object> m_GrouppedEvents = new List<object>();

    UIObjectsList m_ObjectList;

    /// <summary>
    /// Re-entrancy guard: while a refresh is running, a nested RefreshEventList call returns
    /// without doing anything.
    /// </summary>
    bool m_Refreshing;

    #region Create methods
    public static UIEventsList Create(UINode _Parent, string _ID, Rect _Rect) {
        UIEventsList node = UITools.CreateObject<UIEventsList>(_Parent, _ID);
        node.Create(_Rect);
        return node;
    }

    protected override void DoEnable() {
        base.DoEnable();
        EventManager.OnUpdateEvents += EventManager_OnUpdateEvents;

        // If list was removed - ignore.
        if(m_ObjectList.IsNotNULL())
            RefreshEventList(false);
    }

    protected override void DoDisable() {
        base.DoDisable();
        EventManager.OnUpdateEvents -= EventManager_OnUpdateEvents;
    }

    /// <summary>
    /// Sums Unread over supported types only; for example, Chips with 2 unread and Gifts with 3
    /// give 5, and any other type adds nothing.
    /// </summary>
    public static int GetUnreadCount() {
        int count = 0;
        foreach(var eventPair in EventManager.instance.History) {
            if(SupportsEventType(eventPair.Key))
                count += eventPair.Value.Unread;
        }
        return count;
    }

    public override void Create(Rect _Rect) {
        base.Create(_Rect);

        // Space reserved below the frame: 45 units with multiview, otherwise 17.
        float messagesHeight = Account.instance.EnableMultiview ? 45 : 17;
        // Create a frame.
        UIUtils.CreateInnerFrame(this, new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width, RectInLCS.height - messagesHeight), delegate(Rect _Area) {
            m_ObjectList = UIObjectsList.Create(
                this, "list", new Rect(_Area.x, _Area.y, _Area.width, _Area.height),
                FindEvents, CreateEvent, null, null, null, true);
            m_ObjectList.EnableAttribute(UIAttributeClipping.ID);
            m_ObjectList.SearchAgainUsingLastQuery(true);
            RefreshEventList(true);
        }, Account.instance.EnableMultiview);
    }

    public static bool SupportsEventType(ServerEventType _Type) {
        return _Type == ServerEventType.Achievements || _Type == ServerEventType.Chips ||
            _Type == ServerEventType.Friends || _Type == ServerEventType.Gifts ||
            _Type == ServerEventType.Other || _Type == ServerEventType.Tournaments;
    }

    /// <summary>
    /// The query text is ignored; every search returns a copy of the whole grouped list, and
    /// nothing is sent when _Response is null.
    /// </summary>
    void FindEvents(string _Query, int _QueryID, bool _Reset, UIObjectsList.ResponseDelegate _Response) {
        if(this.IsNULL())
            return;

        var itemsList = new System.Collections.ArrayList();
        itemsList.AddRange(m_GrouppedEvents.ToArray());

        if(_Response != null)
            _Response(itemsList, _QueryID, _Reset);
    }

    UIObjectsListItem CreateEvent(UINode _Group, string _Background, object _Item, int _Index) {
        if(_Item is ServerEventArgs) {
            var eventView = UIEventItemView.Create(_Group, "event", new Rect(0, 0, _Group.RectInLCS.width, 135), (_Item as ServerEventArgs));
            return eventView;
        }
        else if(_Item is EventTime) {
            var et = (EventTime)_Item;
            return UIEventTimeView.Create(_Group, "datetime", new Rect(0, 0, _Group.RectInLCS.width, 40), et.Time, et.Count);
        }

        // Any item that is neither an event nor a day header gets no view.
        return null;
    }

    #endregion

    void RefreshEventList(bool _Instant) {
        if(m_Refreshing)
            return;
        m_Refreshing = true;
        GroupHistoryEvents();
        m_ObjectList.SearchAgainUsingLastQuery(_Instant);
        m_Refreshing = false;
    }

    void GroupHistoryEvents() {
        var history = new List<ServerEventArgs>();
        foreach(var eventPair in EventManager.instance.History) {
            if(!SupportsEventType(eventPair.Key))
                continue;
            history.AddRange(eventPair.Value.List);
        }
        // Sorting newest first before grouping keeps the events inside each day in newest-first
        // order.
        var byDate = history.OrderByDescending(r => r.Date);
        var groupped = new Dictionary<DateTime, List<ServerEventArgs>>();
        foreach(var ev in byDate) {
            // Ignore events without log view.
            if(!ev.HasValidView(UIContentStyle.Log))
                continue;
            // Dropping the time of day gives every event on the same day the same key, so events
            // at 09:05 and 14:30 on one day share a header.
            var dt = new DateTime(ev.Date.Year, ev.Date.Month, ev.Date.Day);
            if(!groupped.ContainsKey(dt))
                groupped.Add(dt, new List<ServerEventArgs>());
            groupped[dt].Add(ev);
        }
        // Each day's header is added just before that day's events, so the header's Count matches
        // the rows that follow it.
        m_GrouppedEvents = new List<object>();
        foreach(var byDay in groupped) {
            m_GrouppedEvents.Add(new EventTime {
                Time = byDay.Key,
                Count = byDay.Value.Count
            });
            foreach(var ev in byDay.Value) {
                m_GrouppedEvents.Add(ev);
            }
        }
    }

    void EventManager_OnUpdateEvents(ServerEventType _Type) {
        if(!SupportsEventType(_Type))
            return;
        RefreshEventList(false);
    }
}
