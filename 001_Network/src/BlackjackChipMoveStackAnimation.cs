using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves a stack of chips to another stack place (a split moves half the bet to the new hand).
/// </summary>
public class BlackjackChipMoveStackAnimation : BlackjackChipAction
{
	private Blackjack m_BJ;
	private ChipStoreBlackjack m_Store;
	private List<Chip> m_Stack;
	private Transform m_Target;
	private double m_Bet;

	public BlackjackChipMoveStackAnimation(Blackjack _BJ, ChipStoreBlackjack _Store, List<Chip> _Stack, Transform _Target, float _Time, double _Bet, Action _OnStart, Action _OnFinish, bool _Instant)
		: base(_OnStart, _OnFinish, _Instant, 0f, 0f, _Time)
	{
		m_BJ = _BJ;
		m_Store = _Store;
		m_Stack = _Stack;
		m_Target = _Target;
		m_Bet = _Bet;
	}

	protected override void Apply()
	{
		if (m_Stack != null && m_Target != null)
			PlaceStack(m_Stack, m_Target.position);
	}
}
