using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The real dealer peeks at the hole card (the insurance pose), then the step ends.
/// </summary>
public class BlackjackHumanDealerViewCardAction : BlackjackAction
{
	private Dealer m_Dealer;
	private bool m_Instant;
	private Action m_OnFinish;

	public BlackjackHumanDealerViewCardAction(Dealer _Dealer, bool _Instant, Action _OnFinish)
	{
		m_Dealer = _Dealer;
		m_Instant = _Instant;
		m_OnFinish = _OnFinish;
	}

	public override void Start()
	{
		if (m_Dealer != null)
			m_Dealer.Insurance(m_Instant, Pop);
		else
			Pop();
	}

	public override void Stop()
	{
		if (m_OnFinish != null)
			m_OnFinish();
	}
}
