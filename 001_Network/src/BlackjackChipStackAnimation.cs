using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sets a hand's bet stack to _Bet: the chips already there are changed for the chips that make
/// the new amount, stacked at the hand's stack place.
/// </summary>
public class BlackjackChipStackAnimation : BlackjackChipAction
{
	private Blackjack m_BJ;
	private BlackjackBaseDealerAnimator m_Animator;
	private int m_Hand;
	private PlayerBlackjack m_Player;
	private ChipStoreBlackjack m_Store;
	private List<Chip> m_Stack;
	private Vector3 m_Position;
	private double m_Bet;
	private IChipInfoProvider m_Info;

	public BlackjackChipStackAnimation(Blackjack _BJ, BlackjackBaseDealerAnimator _Animator, int _Hand, PlayerBlackjack _Player, ChipStoreBlackjack _Store, List<Chip> _Stack, Vector3 _Position, double _Bet, IChipInfoProvider _Info, Action _OnStart, Action _OnFinish, bool _Instant)
		: base(_OnStart, _OnFinish, _Instant)
	{
		m_BJ = _BJ;
		m_Animator = _Animator;
		m_Hand = _Hand;
		m_Player = _Player;
		m_Store = _Store;
		m_Stack = _Stack;
		m_Position = _Position;
		m_Bet = _Bet;
		m_Info = _Info;
	}

	protected override void Apply()
	{
		if (m_Stack == null)
			return;
		Utilize(m_Stack);
		int max = m_Animator != null ? m_Animator.MaxChipsNumForBet : 0;
		m_Stack.AddRange(CreateChips(m_Store, m_Info, m_Player, m_Bet, null, max));
		PlaceStack(m_Stack, m_Position);
	}
}
