/*
 * Builds the chips for a bet and moves each one to its start point. Each chip is taken out of the
 * player's tray, then the chips are added to the caller's stack list and that stack is placed at
 * m_To. Unlike the payout actions, Apply has no amount guard, so whatever CreateChips returns for
 * m_Amount and m_Types is used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A bet leaves the player's tray in an arc: the chips making _Amount (or _SpecificTypes) are
/// taken out of the tray and stacked at _To in _Chips.
/// </summary>
public class BlackjackChipRainbowBetAnimation : BlackjackChipAction
{
	private PlayerBlackjack m_Player;
	private IChipInfoProvider m_Info;
	private ChipStoreBlackjack m_Store;
	private double m_Amount;
	private IChipTray m_Tray;
	private IChipFrom m_From;
	private Vector3 m_To;
	private List<Chip> m_Chips;
	private List<ChipType> m_Types;
	private Blackjack m_BJ;
	private BlackjackBaseDealerAnimator m_Animator;

	public BlackjackChipRainbowBetAnimation(PlayerBlackjack _Player, IChipInfoProvider _Info, ChipStoreBlackjack _Store, double _Amount, IChipTray _Tray, IChipFrom _From, Vector3 _To, List<Chip> _Chips, List<ChipType> _SpecificTypes, Blackjack _BJ, BlackjackBaseDealerAnimator _Animator, Action _OnStart, Action _OnFinish, bool _Instant)
		: base(_OnStart, _OnFinish, _Instant)
	{
		m_Player = _Player;
		m_Info = _Info;
		m_Store = _Store;
		m_Amount = _Amount;
		m_Tray = _Tray;
		m_From = _From;
		m_To = _To;
		m_Chips = _Chips;
		m_Types = _SpecificTypes;
		m_BJ = _BJ;
		m_Animator = _Animator;
	}

	protected override void Apply()
	{
		int max = m_Animator != null ? m_Animator.MaxChipsNumForBet : 0;
		List<Chip> chips = CreateChips(m_Store, m_Info, m_Player, m_Amount, m_Types, max);
		foreach (Chip chip in chips)
		{
			// The start position is set for each chip's type before PlaceStack runs. Without
			// m_From, the chips keep whatever position they already had.
			if (m_From != null)
				chip.transform.position = m_From.GetInputPos(m_Player, chip.Type);
			if (m_Tray != null)
				m_Tray.RemoveChip(m_Player, chip.Type);
		}
		// With no list, the chips are still built and still taken from the tray, but they are
		// never stacked or handed back.
		if (m_Chips != null)
		{
			m_Chips.AddRange(chips);
			PlaceStack(m_Chips, m_To);
		}
	}
}
