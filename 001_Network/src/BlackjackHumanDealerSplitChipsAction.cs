/*
 * Moves a split hand's existing bet stack to the target transform's position, read when Apply
 * runs; no chips are built or taken from a tray. Nothing happens without a stack list or a target.
 * The caller's _Time goes to the base after two zero values, as in the dealer's tray payout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The real dealer moves a split hand's bet stack to its stack place.
/// </summary>
public class BlackjackHumanDealerSplitChipsAction : BlackjackChipAction
{
	private Dealer m_Dealer;
	private int m_Hand;
	private PlayerBlackjack m_Player;
	private List<Chip> m_Chips;
	private Blackjack m_BJ;
	private ChipStoreBlackjack m_Store;
	private Transform m_Target;
	private double m_Bet;

	public BlackjackHumanDealerSplitChipsAction(Dealer _Dealer, int _Hand, PlayerBlackjack _Player, List<Chip> _Chips, Blackjack _BJ, ChipStoreBlackjack _Store, Transform _Target, float _Time, double _Bet, Action _OnStart, Action _OnFinish)
		: base(_OnStart, _OnFinish, false, 0f, 0f, _Time)
	{
		m_Dealer = _Dealer;
		m_Hand = _Hand;
		m_Player = _Player;
		m_Chips = _Chips;
		m_BJ = _BJ;
		m_Store = _Store;
		m_Target = _Target;
		m_Bet = _Bet;
	}

	protected override void Apply()
	{
		if (m_Chips != null && m_Target != null)
			PlaceStack(m_Chips, m_Target.position);
	}
}
