/*
 * Plays the seated hands' bet animation and builds chips worth m_Amount, or of the given types.
 * One chip of each built chip's type is taken out of the tray, the chips are appended to the
 * caller's stack and placed at m_To, and the caller is told the chips are down. All of this
 * happens in one Apply call, so the stage callback follows the placement directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A seated player's hands put a bet down: the chips making _Amount (or _SpecificTypes) leave
/// the tray and stack at _To; _OnStageChips is called when they are down.
/// </summary>
public class BlackjackHumanPlayerMakeBet : BlackjackChipAction
{
	private PlayerBlackjack m_Player;
	private PlayerHandsAvatar m_Hands;
	private Blackjack m_BJ;
	private IChipInfoProvider m_Info;
	private ChipStoreBlackjack m_Store;
	private List<Chip> m_Chips;
	private double m_Amount;
	private Vector3 m_To;
	private IChipTray m_Tray;
	private IChipFrom m_From;
	private List<ChipType> m_Types;
	private Action m_OnStageChips;

	public BlackjackHumanPlayerMakeBet(PlayerBlackjack _Player, PlayerHandsAvatar _Hands, Blackjack _BJ, IChipInfoProvider _Info, ChipStoreBlackjack _Store, List<Chip> _Chips, double _Amount, Vector3 _To, IChipTray _Tray, IChipFrom _From, List<ChipType> _SpecificTypes, Action _OnStart, Action _OnStageChips, Action _OnFinish)
		: base(_OnStart, _OnFinish, false)
	{
		m_Player = _Player;
		m_Hands = _Hands;
		m_BJ = _BJ;
		m_Info = _Info;
		m_Store = _Store;
		m_Chips = _Chips;
		m_Amount = _Amount;
		m_To = _To;
		m_Tray = _Tray;
		m_From = _From;
		m_Types = _SpecificTypes;
		m_OnStageChips = _OnStageChips;
	}

	protected override void Apply()
	{
		// The animation starts first and is skipped when there are no hands; the chips are still
		// built and placed.
		if (m_Hands != null)
			m_Hands.Play("MakeBet");
		int max = m_BJ != null && m_BJ.DealerAnimator != null ? m_BJ.DealerAnimator.MaxChipsNumForBet : 0;
		List<Chip> chips = CreateChips(m_Store, m_Info, m_Player, m_Amount, m_Types, max);
		// Each chip removes one of its own type from the tray, so three chips of one type take
		// three from the tray.
		foreach (Chip chip in chips)
			if (m_Tray != null)
				m_Tray.RemoveChip(m_Player, chip.Type);
		if (m_Chips != null)
		{
			m_Chips.AddRange(chips);
			PlaceStack(m_Chips, m_To);
		}
		// Runs even when m_Chips is null and nothing was stacked.
		if (m_OnStageChips != null)
			m_OnStageChips();
	}
}
