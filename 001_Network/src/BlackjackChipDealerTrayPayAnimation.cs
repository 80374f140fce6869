/*
 * Builds the chips for a dealer's payout and stacks them with any chips already in the caller's
 * list. Apply asks CreateChips for chips worth m_Diff and passes the animator's MaxChipsNumForBet,
 * or 0 when there is no animator. It appends the new chips to the list and places the whole list
 * at m_Position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The dealer pays a win from the tray: the chips making _Diff are stacked at _Position in
/// _WinChips.
/// </summary>
public class BlackjackChipDealerTrayPayAnimation : BlackjackChipAction
{
	private PlayerBlackjack m_Player;
	private IChipInfoProvider m_Info;
	private ChipStoreBlackjack m_Store;
	private double m_Diff;
	private Vector3 m_Position;
	private List<Chip> m_WinChips;
	private List<BlackjackDealerTray> m_Trays;
	private Blackjack m_BJ;
	private BlackjackBaseDealerAnimator m_Animator;

	public BlackjackChipDealerTrayPayAnimation(PlayerBlackjack _Player, IChipInfoProvider _Info, ChipStoreBlackjack _Store, double _Diff, Vector3 _Position, List<Chip> _WinChips, List<BlackjackDealerTray> _Trays, float _Time, Blackjack _BJ, BlackjackBaseDealerAnimator _Animator, Action _OnStart, Action _OnFinish, bool _Instant)
		: base(_OnStart, _OnFinish, _Instant, 0f, 0f, _Time)
	{
		m_Player = _Player;
		m_Info = _Info;
		m_Store = _Store;
		m_Diff = _Diff;
		m_Position = _Position;
		m_WinChips = _WinChips;
		m_Trays = _Trays;
		m_BJ = _BJ;
		m_Animator = _Animator;
	}

	protected override void Apply()
	{
		// A push or a loss (m_Diff of 0 or less), or a missing list, returns before any chip is
		// built, so _WinChips is left exactly as the caller passed it.
		if (m_WinChips == null || m_Diff <= 0)
			return;
		int max = m_Animator != null ? m_Animator.MaxChipsNumForBet : 0;
		// The list belongs to the caller and is changed in place, so the caller sees the new chips
		// after Apply. Chips already in it are restacked together with the new ones.
		m_WinChips.AddRange(CreateChips(m_Store, m_Info, m_Player, m_Diff, null, max));
		PlaceStack(m_WinChips, m_Position);
	}
}
