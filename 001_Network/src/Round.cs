using System;

/// <summary>
/// One round of a scene table (roulette spin, blackjack deal phase). The table starts it, updates
/// it every frame and stops it once, when the next round replaces it or the table closes.
/// </summary>
public abstract class Round
{
	#region Fields
	private long m_ID;
	private bool m_Started;
	private bool m_Stopped;
	#endregion

	#region Constructors
	/// <summary>
	/// _ID is the server's id of the round (the spin or deal id), 0 when the round is local.
	/// </summary>
	protected Round(long _ID)
	{
		m_ID = _ID;
	}
	#endregion

	#region Properties
	/// <summary>The server's id of the round.</summary>
	public long ID { get { return m_ID; } }

	/// <summary>True after Start and until Stop.</summary>
	public bool IsRunning { get { return m_Started && !m_Stopped; } }

	/// <summary>True once Stop has run.</summary>
	public bool IsStopped { get { return m_Stopped; } }
	#endregion

	#region Methods
	/// <summary>Enters the round; the table calls it once, before the first Update.</summary>
	public virtual void Start()
	{
	}

	/// <summary>Advances the round by one frame.</summary>
	public virtual void Update()
	{
	}

	/// <summary>
	/// Leaves the round; a second call does nothing, so a round that a newer one replaces can be
	/// stopped from every path without running its exit twice.
	/// </summary>
	public void Stop()
	{
		if (m_Stopped)
			return;
		m_Stopped = true;
		StopInternal();
	}

	/// <summary>What the round does when it stops.</summary>
	protected abstract void StopInternal();

	/// <summary>Marks the round as started; the table calls it with Start.</summary>
	public void MarkStarted()
	{
		m_Started = true;
	}
	#endregion
}
