using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sends a stack of chips back to the player's tray in a straight line: the tray counts their
/// kinds and the chip objects go back to the store.
/// </summary>
public class BlackjackChipLinearCollectAnimation : BlackjackChipAction
{
	private PlayerBlackjack m_Player;
	private List<Chip> m_Chips;
	private IChipTray m_Tray;
	private IChipFrom m_From;
	private IChipInfoProvider m_Info;

	public BlackjackChipLinearCollectAnimation(PlayerBlackjack _Player, List<Chip> _Chips, IChipTray _Tray, IChipFrom _From, IChipInfoProvider _Info, Action _OnStart, Action _OnFinish, bool _Instant, float _StartDelay, float _StopDelay)
		: base(_OnStart, _OnFinish, _Instant, _StartDelay, _StopDelay)
	{
		m_Player = _Player;
		m_Chips = _Chips;
		m_Tray = _Tray;
		m_From = _From;
		m_Info = _Info;
	}

	protected override void Apply()
	{
		if (m_Chips != null)
			ReturnToTray(m_Chips, m_Tray, m_Player);
	}
}
