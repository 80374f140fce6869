using System;
using System.Collections.Generic;

/// <summary>
/// CustomEventList for handlers taking two arguments: add/remove go to Event, InvokeEvent calls
/// each handler on a copy of the list, logging a handler that throws without stopping the others.
/// </summary>
public class CustomEventList<T, U>
{
	#region Fields

	private readonly List<Action<T, U>> m_Handlers = new List<Action<T, U>>();

	#endregion

	#region Public

	/// <summary>The handlers; `+=` adds one (a handler already there is not added twice), `-=` removes it.</summary>
	public event Action<T, U> Event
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

	/// <summary>Calls every handler with the two arguments.</summary>
	public void InvokeEvent(T _First, U _Second)
	{
		if (m_Handlers.Count == 0)
			return;
		foreach (Action<T, U> handler in m_Handlers.ToArray())
		{
			try
			{
				handler(_First, _Second);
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
