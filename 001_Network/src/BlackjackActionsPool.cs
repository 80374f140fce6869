using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A queue of BlackjackActions run one after another on the frames of the GameObject it sits on.
/// An action that pops in its Start (an instant action) finishes at once, so a queue of instant
/// actions runs through inside the Add call.
/// </summary>
public class BlackjackActionsPool : MonoBehaviour
{
	#region Fields

	private readonly Queue<BlackjackAction> m_Queue = new Queue<BlackjackAction>();
	private BlackjackAction m_Current;
	private bool m_Processing;

	#endregion

	#region Public

	/// <summary>
	/// No action running or waiting.
	/// </summary>
	public bool IsEmpty
	{
		get { return m_Current == null && m_Queue.Count == 0; }
	}

	/// <summary>
	/// Actions running or waiting.
	/// </summary>
	public int Count
	{
		get { return m_Queue.Count + (m_Current != null ? 1 : 0); }
	}

	/// <summary>
	/// The action running now, or null.
	/// </summary>
	public BlackjackAction Current
	{
		get { return m_Current; }
	}

	/// <summary>
	/// Queues _Action after the ones waiting; it starts at once when the pool is idle.
	/// </summary>
	public void Add(BlackjackAction _Action)
	{
		if (_Action == null)
		{
			return;
		}
		m_Queue.Enqueue(_Action);
		Process(false);
	}

	/// <summary>
	/// Aborts the running action and drops the waiting ones.
	/// </summary>
	public void Clear()
	{
		BlackjackAction current = m_Current;
		m_Current = null;
		m_Queue.Clear();
		if (current != null)
		{
			current.MarkAborted();
			current.Abort();
		}
	}

	/// <summary>
	/// Runs every action, waiting ones included, to its end now: each is started if it was not
	/// and stopped. Used when a table is reset instantly.
	/// </summary>
	public void Flush()
	{
		int guard = 0;
		while (!IsEmpty && guard++ < 10000)
		{
			if (m_Current == null)
			{
				StartNext();
				continue;
			}
			BlackjackAction action = m_Current;
			m_Current = null;
			action.MarkAborted();
			action.Stop();
		}
	}

	#endregion

	#region Pool

	internal void OnActionPopped(BlackjackAction _Action)
	{
		if (_Action != m_Current)
		{
			return;
		}
		m_Current = null;
		_Action.Stop();
		Process(false);
	}

	private void StartNext()
	{
		m_Current = m_Queue.Dequeue();
		m_Current.MarkStarted(this);
		m_Current.Start();
	}

	/// <summary>
	/// Starts waiting actions while the pool is idle; with _Update the running one gets its frame.
	/// </summary>
	private void Process(bool _Update)
	{
		if (m_Processing)
		{
			return;
		}
		m_Processing = true;
		try
		{
			int guard = 0;
			while (guard++ < 10000)
			{
				if (m_Current == null)
				{
					if (m_Queue.Count == 0)
					{
						break;
					}
					StartNext();
					continue;
				}
				if (_Update)
				{
					BlackjackAction action = m_Current;
					action.Update();
					if (m_Current == action)
					{
						break;
					}
					continue;
				}
				break;
			}
		}
		finally
		{
			m_Processing = false;
		}
	}

	void Update()
	{
		Process(true);
	}

	void OnDestroy()
	{
		Clear();
	}

	#endregion
}
