using System;
using System.Collections.Generic;

/// <summary>
/// A queue of timed states run one after another on a round's clock. A state is entered once the
/// clock reaches its StartTime and left once the clock reaches its StopTime; a left state is
/// dropped from the pool, so First is always the state that runs now or runs next. States may be
/// added while the pool runs (a state's Update may append the ones that follow it).
/// </summary>
public class StatesPool
{
	#region Fields
	private List<IState> m_States = new List<IState>();
	private float m_Time;
	private bool m_Started;
	#endregion

	#region Properties
	/// <summary>The state that runs now or runs next, null when the pool is empty.</summary>
	public IState First { get { return m_States.Count > 0 ? m_States[0] : null; } }

	/// <summary>The state that has been entered and not left yet, null between states.</summary>
	public IState Current
	{
		get
		{
			IState first = First;
			return first != null && first.IsInited ? first : null;
		}
	}

	/// <summary>How many states are queued, the running one included.</summary>
	public int Length { get { return m_States.Count; } }

	/// <summary>The clock value of the last Start or Update.</summary>
	public float Time { get { return m_Time; } }
	#endregion

	#region Methods
	/// <summary>Appends a state behind the queued ones.</summary>
	public void Add(IState _State)
	{
		if (_State != null)
			m_States.Add(_State);
	}

	/// <summary>Starts the clock at _Time and enters the first state when it is due.</summary>
	public void Start(float _Time)
	{
		m_Started = true;
		m_Time = _Time;
		Advance(_Time, false);
	}

	/// <summary>
	/// Moves the clock to _Time: enters the states that are due, updates the running one and leaves
	/// (and drops) every state whose StopTime has passed, so one call can run several short states.
	/// </summary>
	public void Update(float _Time)
	{
		if (!m_Started)
			m_Started = true;
		m_Time = _Time;
		Advance(_Time, true);
	}

	/// <summary>Leaves the running state, if any, and empties the queue.</summary>
	public void Stop()
	{
		if (m_States.Count > 0 && m_States[0].IsInited)
		{
			IState state = m_States[0];
			state.IsInited = false;
			state.Stop();
		}
		m_States.Clear();
		m_Started = false;
	}

	private void Advance(float _Time, bool _Update)
	{
		// A guard against a state that keeps re-adding itself with no duration.
		int guard = 0;
		while (m_States.Count > 0 && guard++ < 1000)
		{
			IState state = m_States[0];
			if (!state.IsInited)
			{
				if (_Time < state.StartTime)
					return;
				state.IsInited = true;
				state.Start();
			}
			if (_Time >= state.StopTime)
			{
				// Gives the state its last frame at its stop time, then leaves it.
				state.Update(Math.Min(_Time, state.StopTime));
				state.IsInited = false;
				state.Stop();
				if (m_States.Count > 0 && m_States[0] == state)
					m_States.RemoveAt(0);
				else
					m_States.Remove(state);
				continue;
			}
			if (_Update)
				state.Update(_Time);
			return;
		}
	}
	#endregion
}
