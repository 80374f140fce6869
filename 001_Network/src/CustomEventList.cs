using System;
using System.Collections.Generic;

/// <summary>
/// A list of handlers behind an event (add/remove go to Event) that InvokeEvent calls one by one
/// on a copy, so a handler may add or remove handlers while it runs, and a handler that throws is
/// logged without stopping the others.
/// </summary>
public class CustomEventList
{
	#region Fields

	private readonly List<Action> m_Handlers = new List<Action>();

	#endregion

	#region Public

	/// <summary>The handlers; `+=` adds one (a handler already there is not added twice), `-=` removes it.</summary>
	public event Action Event
	{
		add
		{
			if (value != null && !m_Handlers.Contains(value))
				m_Handlers.Add(value);
		}
		remove
		{
			m_Handlers.Remove(value);
		}
	}

	/// <summary>No handler is attached.</summary>
	public bool IsEmpty { get { return m_Handlers.Count == 0; } }

	/// <summary>The number of handlers.</summary>
	public int Count { get { return m_Handlers.Count; } }

	/// <summary>Calls every handler.</summary>
	public void InvokeEvent()
	{
		if (m_Handlers.Count == 0)
			return;
		foreach (Action handler in m_Handlers.ToArray())
		{
			try
			{
				handler();
			}
			catch (Exception e)
			{
				Print.LogError("[CustomEventList] Handler failed: " + e);
			}
		}
	}

	/// <summary>Removes every handler.</summary>
	public void Clear()
	{
		m_Handlers.Clear();
	}

	#endregion
}
