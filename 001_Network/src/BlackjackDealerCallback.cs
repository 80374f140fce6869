using System;

/// <summary>
/// A step in a blackjack action pool that only calls a function and ends at once (used to run
/// code in queue order, after the steps queued before it).
/// </summary>
public class BlackjackDealerCallback : BlackjackAction
{
	#region Fields

	private Action m_Callback;

	#endregion

	#region Public

	public BlackjackDealerCallback(Action _Callback)
	{
		m_Callback = _Callback;
	}

	public override void Start()
	{
		if (m_Callback != null)
			m_Callback();
		Pop();
	}

	#endregion
}
