/*
 * Returns the dealer's hand to idle, then passes each lost stack to Utilize. Either list may be
 * null and is skipped on its own, so a single lost bet passes null for _Lose2. The base always
 * gets false for the instant flag, together with the caller's start and stop delays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The real dealer takes a lost bet (and a second stack, if any) off the table to the bank.
/// </summary>
public class BlackjackHumanDealerMoveLoseChipsAction : BlackjackChipAction
{
	private Dealer m_Dealer;
	private Blackjack m_BJ;
	private PlayerBase m_Player;
	private BlackjackBaseDealerAnimator.HandDescriptor m_Hand;
	private List<Chip> m_Lose;
	private List<Chip> m_Lose2;
	private int m_StackIndex;
	private bool m_Insurance;

	public BlackjackHumanDealerMoveLoseChipsAction(Dealer _Dealer, Blackjack _BJ, PlayerBase _Player, BlackjackBaseDealerAnimator.HandDescriptor _Hand, List<Chip> _Lose, List<Chip> _Lose2, int _StackIndex, Blackjack _Sound, bool _Insurance, Action _OnStart, Action _OnFinish, float _StartDelay, float _StopDelay)
		: base(_OnStart, _OnFinish, false, _StartDelay, _StopDelay)
	{
		m_Dealer = _Dealer;
		m_BJ = _BJ;
		m_Player = _Player;
		m_Hand = _Hand;
		m_Lose = _Lose;
		m_Lose2 = _Lose2;
		m_StackIndex = _StackIndex;
		m_Insurance = _Insurance;
	}

	protected override void Apply()
	{
		// Idling the hand comes first, and it runs even when both lists are null.
		if (m_Dealer != null)
			m_Dealer.IdleHand(m_Hand, null);
		if (m_Lose != null)
			Utilize(m_Lose);
		if (m_Lose2 != null)
			Utilize(m_Lose2);
	}
}
