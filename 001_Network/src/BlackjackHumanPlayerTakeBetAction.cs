using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A seated player's hands take chips back (a push, or a win with its payout) into the tray.
/// </summary>
public class BlackjackHumanPlayerTakeBetAction : BlackjackChipAction
{
	private PlayerBlackjack m_Player;
	private PlayerHandsAvatar m_Hands;
	private List<List<Chip>> m_Stacks;
	private IChipTray m_Tray;
	private BlackjackBaseDealerAnimator m_Animator;
	private Blackjack m_BJ;
	private bool m_Decay;
	private bool m_Stop;
	private Action m_OnDecayChips;

	/// <param name="_Decay">The chips go into the tray (else they stay in the hands).</param>
	/// <param name="_Stop">More chips follow in another step: the hands stay up.</param>
	/// <param name="_OnDecayChips">Called when the chips reach the tray.</param>
	public BlackjackHumanPlayerTakeBetAction(PlayerBlackjack _Player, PlayerHandsAvatar _Hands, List<List<Chip>> _Stacks, IChipTray _Tray, BlackjackBaseDealerAnimator _Animator, Blackjack _BJ, bool _Decay, bool _Stop, Action _OnDecayChips, Action _OnStart, Action _OnFinish, float _StartDelay, float _StopDelay)
		: base(_OnStart, _OnFinish, false, _StartDelay, _StopDelay)
	{
		m_Player = _Player;
		m_Hands = _Hands;
		m_Stacks = _Stacks;
		m_Tray = _Tray;
		m_Animator = _Animator;
		m_BJ = _BJ;
		m_Decay = _Decay;
		m_Stop = _Stop;
		m_OnDecayChips = _OnDecayChips;
	}

	protected override void Apply()
	{
		if (m_Hands != null)
			m_Hands.Play(m_Stop ? "TakeBetHold" : "TakeBet");
		if (m_Stacks != null)
			foreach (List<Chip> stack in m_Stacks)
				if (stack != null)
					ReturnToTray(stack, m_Tray, m_Player);
		if (m_OnDecayChips != null)
			m_OnDecayChips();
	}
}
