using System;

/// <summary>
/// The betting countdown of a roulette round: BetsState sets its length when betting opens and
/// samples it every frame; the info bar draws 1 - Timeout / Duration as the countdown's bar, the
/// tutorial starts when more than 20 seconds (Duration - Timeout) are left.
/// </summary>
public class RouletteTimer
{
	#region Fields
	private float m_Duration;
	private float m_Elapsed;
	#endregion

	#region Properties
	/// <summary>The length of the betting phase in seconds; 0 when there is no countdown (single play).</summary>
	public float Duration { get { return m_Duration; } }
	/// <summary>Seconds passed, up to Duration.</summary>
	public float Timeout { get { return Math.Min(m_Elapsed, m_Duration); } }
	/// <summary>True while a countdown runs and has time left.</summary>
	public bool IsRunning { get { return m_Duration > 0f && m_Elapsed < m_Duration; } }
	#endregion

	#region Methods
	/// <summary>Starts a countdown of _Duration seconds.</summary>
	public void Init(float _Duration)
	{
		m_Duration = Math.Max(0f, _Duration);
		m_Elapsed = 0f;
	}

	/// <summary>Sets the time passed since the countdown started.</summary>
	public void Sample(float _Elapsed)
	{
		m_Elapsed = Math.Max(0f, _Elapsed);
	}
	#endregion
}
