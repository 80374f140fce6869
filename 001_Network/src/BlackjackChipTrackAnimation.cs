using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves chips along a clip (e.g. from a hand to the dealer): the clip is played on a carrier
/// under _Root; the chips end where the clip ends.
/// </summary>
public class BlackjackChipTrackAnimation : BlackjackChipAction
{
	private AnimationClip m_Clip;
	private List<Chip> m_Chips;
	private Transform m_Root;
	private Blackjack m_BJ;

	public BlackjackChipTrackAnimation(AnimationClip _Clip, List<Chip> _Chips, Transform _Root, Blackjack _BJ, Action _OnStart, Action _OnFinish, bool _Instant, float _StartDelay, float _StopDelay)
		: base(_OnStart, _OnFinish, _Instant, _StartDelay, _StopDelay, _Clip != null ? _Clip.length : MOVE_TIME)
	{
		m_Clip = _Clip;
		m_Chips = _Chips;
		m_Root = _Root;
		m_BJ = _BJ;
	}

	protected override void Apply()
	{
		if (m_Chips == null || m_Chips.Count == 0)
			return;
		Vector3 end = m_Chips[0] != null ? m_Chips[0].transform.position : Vector3.zero;
		if (m_Clip != null)
		{
			// The clip's last frame gives the end point of the track.
			GameObject carrier = new GameObject("ChipTrack");
			if (m_Root != null)
				carrier.transform.parent = m_Root;
			m_Clip.SampleAnimation(carrier, m_Clip.length);
			end = carrier.transform.position;
			UnityEngine.Object.Destroy(carrier);
		}
		PlaceStack(m_Chips, end);
	}
}
