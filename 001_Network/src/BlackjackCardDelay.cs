using System;
using UnityEngine;

/// <summary>
/// Blackjack card delay.
/// </summary>
public class BlackjackCardDelay : BlackjackAction
{
	//============================================
	//  Private
	//============================================
	private float m_StartTime;
	/// <summary>
	/// Seconds to wait after Start before the action pops itself.
	/// </summary>
	private float m_Delay;
	private bool m_Instant;
	private Action m_OnFinish;

	//============================================
	//  Public
	//============================================
	/// <summary>
	/// Initializes a new instance of the <see cref="BlackjackCardDelay"/> class.
	/// </summary>
	/// <param name="_Delay">The delay</param>
	/// <param name="_OnFinish">The on finish.</param>
	/// <param name="_Instant">if set to <c>true</c> [instant].</param>
	public BlackjackCardDelay(float _Delay, bool _Instant, Action _OnFinish = null)
	{
		m_Delay = _Delay;
		m_Instant = _Instant;
		m_OnFinish = _OnFinish;
	}

	/// <summary>
	/// Start ticking.
	/// </summary>
	public override void Start()
	{
		// Scaled game time, so pausing with Time.timeScale also holds the delay.
		m_StartTime = Time.time;

		if (m_Instant)
		{
			// Instant mode pops at once, so m_OnFinish still runs by way of Stop.
			Pop();
		}
	}

	/// <summary>
	/// Invoke finish action
	/// </summary>
	public override void Stop()
	{
		if (m_OnFinish != null)
		{
			m_OnFinish();
		}
	}

	/// <summary>
	/// Updates the action.
	/// </summary>
	public override void Update()
	{
		// Zero or negative delay pops on the first Update.
		if(m_StartTime + m_Delay <= Time.time)
		{
			Pop();
		}
	}

	/// <summary>
	/// Aborts the action
	/// </summary>
	public override void Abort()
	{
	}
}
