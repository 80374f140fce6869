using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gathers the chips lost to the bank (asked from _GetChips when the step runs) into the
/// dealer's tray columns, then gives them back to the store.
/// </summary>
public class BlackjackChipDealerTrayCollectAnimation : BlackjackChipAction
{
	private PlayerBlackjack m_Player;
	private Blackjack m_BJ;
	private GetChipsDelegate m_GetChips;
	private List<BlackjackDealerTray> m_Trays;
	private IChipInfoProvider m_Info;

	public BlackjackChipDealerTrayCollectAnimation(PlayerBlackjack _Player, Blackjack _BJ, GetChipsDelegate _GetChips, List<BlackjackDealerTray> _Trays, IChipInfoProvider _Info, Action _OnStart, Action _OnFinish, bool _Instant)
		: base(_OnStart, _OnFinish, _Instant)
	{
		m_Player = _Player;
		m_BJ = _BJ;
		m_GetChips = _GetChips;
		m_Trays = _Trays;
		m_Info = _Info;
	}

	protected override void Apply()
	{
		List<Chip> chips = m_GetChips != null ? m_GetChips() : null;
		if (chips == null)
			return;
		// Each kind of chip goes to its own column (by chip type), on top of the chips there.
		foreach (Chip chip in chips)
		{
			if (chip == null)
				continue;
			if (m_Trays != null && m_Trays.Count > 0)
			{
				BlackjackDealerTray tray = m_Trays[Mathf.Clamp((int)chip.Type, 0, m_Trays.Count - 1)];
				chip.transform.position = tray.NextPos;
			}
		}
		Utilize(chips);
	}
}
