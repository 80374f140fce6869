/*
 * Reveals the dealer's hole card and finishes at once. Start marks the card as shown, puts it
 * beside the open card and pops the action; Stop then runs the finish callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The real dealer turns the hole card face up next to the open card.
/// </summary>
public class BlackjackHumanDealerOpenCardAction : BlackjackAction
{
	private Card m_Closed;
	private Card m_Opened;
	private Dealer m_Dealer;
	private bool m_Instant;
	private Action m_OnFinish;

	public BlackjackHumanDealerOpenCardAction(Card _Closed, Card _Opened, Dealer _Dealer, bool _Instant, Action _OnFinish)
	{
		m_Closed = _Closed;
		m_Opened = _Opened;
		m_Dealer = _Dealer;
		m_Instant = _Instant;
		m_OnFinish = _OnFinish;
	}

	public override void Start()
	{
		if (m_Closed != null)
		{
			m_Closed.ViewInHand = true;
			if (m_Opened != null)
				m_Closed.transform.position = m_Opened.transform.position + new Vector3(0.12f, 0f, 0f);
		}
		// Pop is reached even when either card is null, so Start always completes the action.
		Pop();
	}

	public override void Stop()
	{
		if (m_OnFinish != null)
			m_OnFinish();
	}
}
