using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A seated player's hands change the bet on a hand to _Bet: the old chips go back to the tray
/// and the chips making the new bet are stacked at the hand's stack place.
/// </summary>
public class BlackjackHumanPlayerUpdateBetAction : BlackjackChipAction
{
	private Blackjack m_BJ;
	private BlackjackBaseDealerAnimator m_Animator;
	private int m_Hand;
	private PlayerBlackjack m_Player;
	private ChipStoreBlackjack m_Store;
	private List<Chip> m_Chips;
	private Vector3 m_Position;
	private double m_Bet;
	private IChipInfoProvider m_Info;
	private PlayerHandsAvatar m_Hands;
	private IChipTray m_Tray;
	private IChipFrom m_From;

	public BlackjackHumanPlayerUpdateBetAction(Blackjack _BJ, BlackjackBaseDealerAnimator _Animator, int _Hand, PlayerBlackjack _Player, ChipStoreBlackjack _Store, List<Chip> _Chips, Vector3 _Position, double _Bet, IChipInfoProvider _Info, PlayerHandsAvatar _Hands, IChipTray _Tray, IChipFrom _From, Action _OnStart, Action _OnFinish, bool _Instant)
		: base(_OnStart, _OnFinish, _Instant)
	{
		m_BJ = _BJ;
		m_Animator = _Animator;
		m_Hand = _Hand;
		m_Player = _Player;
		m_Store = _Store;
		m_Chips = _Chips;
		m_Position = _Position;
		m_Bet = _Bet;
		m_Info = _Info;
		m_Hands = _Hands;
		m_Tray = _Tray;
		m_From = _From;
	}

	protected override void Apply()
	{
		if (m_Chips == null)
			return;
		if (m_Hands != null)
			m_Hands.Play("UpdateBet");
		ReturnToTray(m_Chips, m_Tray, m_Player);
		int max = m_Animator != null ? m_Animator.MaxChipsNumForBet : 0;
		List<Chip> chips = CreateChips(m_Store, m_Info, m_Player, m_Bet, null, max);
		foreach (Chip chip in chips)
			if (m_Tray != null)
				m_Tray.RemoveChip(m_Player, chip.Type);
		m_Chips.AddRange(chips);
		PlaceStack(m_Chips, m_Position);
	}
}
