/*
 * Builds chips worth a positive m_Diff, appends them to the caller's win list and stacks that list
 * just beside the first won stack. The per-bet chip number comes from the table's dealer animator,
 * or 0 when the table or its animator is missing. The base is given no finish callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The real dealer takes the win (_Diff) from the tray: the chips making it are put in
/// _WinChips next to the hand's stack.
/// </summary>
public class BlackjackHumanDealerTakeChipsAction : BlackjackChipAction
{
	private int m_Hand;
	private Blackjack m_BJ;
	private PlayerBlackjack m_Player;
	private IChipInfoProvider m_Info;
	private ChipStoreBlackjack m_Store;
	private double m_Diff;
	private List<List<Chip>> m_WonStacks;
	private bool m_Insurance;
	private List<Chip> m_WinChips;

	public BlackjackHumanDealerTakeChipsAction(int _Hand, Blackjack _BJ, PlayerBlackjack _Player, IChipInfoProvider _Info, ChipStoreBlackjack _Store, double _Diff, List<List<Chip>> _WonStacks, bool _Insurance, List<Chip> _WinChips, Blackjack _Sound, Action _OnStart)
		: base(_OnStart, null, false)
	{
		m_Hand = _Hand;
		m_BJ = _BJ;
		m_Player = _Player;
		m_Info = _Info;
		m_Store = _Store;
		m_Diff = _Diff;
		m_WonStacks = _WonStacks;
		m_Insurance = _Insurance;
		m_WinChips = _WinChips;
	}

	protected override void Apply()
	{
		// A difference of 0 or less, or a missing list, returns before any chip is built.
		if (m_WinChips == null || m_Diff <= 0)
			return;
		int max = m_BJ != null && m_BJ.DealerAnimator != null ? m_BJ.DealerAnimator.MaxChipsNumForBet : 0;
		m_WinChips.AddRange(CreateChips(m_Store, m_Info, m_Player, m_Diff, null, max));
		// With no won stack, or an empty first stack, the win is placed at the world origin.
		// Otherwise it goes 0.05 to the right in x of that stack's first chip, so a chip at (2, 0,
		// 1) gives (2.05, 0, 1).
		Vector3 at = Vector3.zero;
		if (m_WonStacks != null && m_WonStacks.Count > 0 && m_WonStacks[0] != null && m_WonStacks[0].Count > 0)
			at = m_WonStacks[0][0].transform.position + new Vector3(0.05f, 0f, 0f);
		PlaceStack(m_WinChips, at);
	}
}
