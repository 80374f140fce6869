/*
 * Moves the won chips to m_FinalPos and then tells the caller that the win has been collected. The
 * transform's position is read when Apply runs, so if the target moved after the action was built,
 * the chips follow it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The real dealer pushes the won chips to their place next to the hand (_FinalPos).
/// </summary>
public class BlackjackHumanDealerMoveWinChipsAction : BlackjackChipAction
{
	private Dealer m_Dealer;
	private PlayerBlackjack m_Player;
	private int m_Hand;
	private List<Chip> m_WinChips;
	private int m_StackIndex;
	private Transform m_FinalPos;
	private Blackjack m_BJ;
	private bool m_Insurance;
	private Action m_OnCollectWin;

	public BlackjackHumanDealerMoveWinChipsAction(Dealer _Dealer, PlayerBlackjack _Player, int _Hand, List<Chip> _WinChips, int _StackIndex, Transform _FinalPos, Blackjack _BJ, bool _Insurance, Action _OnCollectWin, Action _OnStart, Action _OnFinish)
		: base(_OnStart, _OnFinish, false)
	{
		m_Dealer = _Dealer;
		m_Player = _Player;
		m_Hand = _Hand;
		m_WinChips = _WinChips;
		m_StackIndex = _StackIndex;
		m_FinalPos = _FinalPos;
		m_BJ = _BJ;
		m_Insurance = _Insurance;
		m_OnCollectWin = _OnCollectWin;
	}

	protected override void Apply()
	{
		// Both the list and the target are needed. If either is missing, the chips stay where they
		// are.
		if (m_WinChips != null && m_FinalPos != null)
			PlaceStack(m_WinChips, m_FinalPos.position);
		// The callback runs even when nothing was moved.
		if (m_OnCollectWin != null)
			m_OnCollectWin();
	}
}
