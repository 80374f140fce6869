using System.Collections.Generic;

/// <summary>
/// Shows text messages one at a time in a holder node: Message queues a text, and the next one is
/// shown when the current message has finished (has slid in, stayed and slid out). While others
/// wait, the current message leaves after a shorter time. Subclasses make the message views.
/// </summary>
public abstract class UIBaseMessageQueue
{
	#region Fields

	/// <summary>The most messages kept waiting; older ones are dropped.</summary>
	public const int MAX_PENDING = 5;

	protected UINode m_Holder;
	private readonly Queue<string> m_Pending = new Queue<string>();
	private UIBaseAnimatedMessage m_Current = null;

	#endregion

	#region Public

	protected UIBaseMessageQueue(UINode _Holder)
	{
		m_Holder = _Holder;
	}

	/// <summary>Queues a message; it is shown at once when none is showing.</summary>
	public void Message(string _Text)
	{
		if (string.IsNullOrEmpty(_Text))
			return;
		m_Pending.Enqueue(_Text);
		while (m_Pending.Count > MAX_PENDING)
			m_Pending.Dequeue();
		if (m_Current.IsNULL())
			ShowNext();
	}

	/// <summary>The message showing now (null when none).</summary>
	public UIBaseAnimatedMessage Current { get { return m_Current.IsNotNULL() ? m_Current : null; } }

	/// <summary>The number of messages waiting.</summary>
	public int PendingCount { get { return m_Pending.Count; } }

	/// <summary>Other messages wait behind the current one.</summary>
	public bool HasPending { get { return m_Pending.Count > 0; } }

	/// <summary>Drops the waiting messages and removes the one showing.</summary>
	public void Clear()
	{
		m_Pending.Clear();
		UIBaseAnimatedMessage current = m_Current;
		m_Current = null;
		if (current.IsNotNULL())
			current.Remove();
	}

	/// <summary>Called by a message when it has left: the next one is shown.</summary>
	public void OnMessageFinished(UIBaseAnimatedMessage _Message)
	{
		if (ReferenceEquals(_Message, m_Current))
			m_Current = null;
		if (m_Current.IsNULL())
			ShowNext();
	}

	/// <summary>Called by a message destroyed before it finished: it is no longer the current one.</summary>
	public void OnMessageDestroyed(UIBaseAnimatedMessage _Message)
	{
		if (ReferenceEquals(_Message, m_Current))
			m_Current = null;
	}

	#endregion

	#region Protected

	/// <summary>Makes the view of a message in _Holder.</summary>
	protected abstract UIBaseAnimatedMessage CreateMessage(string _Text, UINode _Holder);

	private void ShowNext()
	{
		m_Current = null;
		while (m_Pending.Count > 0 && m_Current.IsNULL())
		{
			if (m_Holder.IsNULL())
			{
				m_Pending.Clear();
				return;
			}
			string text = m_Pending.Dequeue();
			m_Current = CreateMessage(text, m_Holder);
			if (m_Current.IsNotNULL() && m_Current.Queue == null)
				m_Current.Queue = this;
		}
	}

	#endregion
}
