/*
 * Buffers game events in a separate FIFO queue for each table ID, using one static dictionary
 * shared by all callers. A table must be registered with BeginListenTable before Enqueue will
 * accept its events. Events for unregistered tables are dropped without notice. Update runs at
 * most one queued event per call. CleanListenTable throws away pending events by removing the
 * table's queue and creating a new one.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EventBuffer
{
	private static Dictionary<ulong, Queue<GameEventArgs>> m_Buffer = new Dictionary<ulong, Queue<GameEventArgs>>();

	public static void BeginListenTable(ulong _TableID)
	{
		if (!m_Buffer.ContainsKey(_TableID))
		{
			if (Print.Enabled) Print.LogWarning(DateTime.Now.ToShortTimeString() + ": BEGIN LISTEN TABLE ID " + _TableID);
			m_Buffer.Add(_TableID, new Queue<GameEventArgs>());
		}
	}

	public static void FinishListenTable(ulong _TableID)
	{
		if (m_Buffer.ContainsKey(_TableID))
		{
			if (Print.Enabled) Print.LogWarning(DateTime.Now.ToLongTimeString() + ": FINISH LISTEN TABLE ID " + _TableID);
			m_Buffer.Remove(_TableID);
		}
	}

	public static void CleanListenTable(ulong _TableID)
	{
		if (Print.Enabled) Print.LogWarning(DateTime.Now.ToLongTimeString() + ": CLEAN LISTEN TABLE ID " + _TableID);
		FinishListenTable(_TableID);
		BeginListenTable(_TableID);
	}

	public static bool Update(ulong _TableID)
	{
		Queue<GameEventArgs> buffer = GetEventsByTable(_TableID);
		if (buffer != null && buffer.Count > 0)
		{
			GameEventArgs dequeue = buffer.Dequeue();
			if(dequeue != null)
			{
				if (Print.Enabled) Print.LogWarning(DateTime.Now.ToLongTimeString() + ": INVOKED " + dequeue.GetType());
				dequeue.Invoke();
			}
			// True means an entry was removed, even when it was null and nothing was invoked.
			// Callers can loop until false to drain the queue.
			return true;
		}
		return false;
	}

	public static void Enqueue(GameEventArgs _Args)
	{
		Queue<GameEventArgs> buffer = GetEventsByTable(_Args.TableID);
		if (buffer != null)
		{
			if (Print.Enabled) Print.LogWarning(DateTime.Now.ToLongTimeString() + ": ENQUEUED " + _Args.GetType());
			buffer.Enqueue(_Args);
		}
	}

	private static Queue<GameEventArgs> GetEventsByTable(ulong _TableID)
	{
		Queue<GameEventArgs> result = null;
		m_Buffer.TryGetValue(_TableID, out result);
		return result;
	}
}
