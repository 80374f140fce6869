using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands work from other threads (socket callbacks) to the main thread: queued calls run in the
/// dispatcher's next Update. Scene "Casino" holds the dispatcher.
/// </summary>
public class ThreadDispatcher : MonoBehaviour
{
	#region Properties
	private static readonly Queue<Action> m_Queue = new Queue<Action>();
	#endregion

	public static void BeginInvoke<T>(Action<T> _Action, T _Arg)
	{
		lock (m_Queue)
			m_Queue.Enqueue(() => _Action(_Arg));
	}

	private void Update()
	{
		while (true) {
			Action action;
			lock (m_Queue) {
				if (m_Queue.Count == 0)
					return;
				action = m_Queue.Dequeue();
			}
			action();
		}
	}
}
