using System;
using UnityEngine;

/// <summary>
/// Plays one of the dealer's card clips (e.g. "Crd_Shoose_Def", "Crd_Dlr_Open") on a card: the
/// card goes non-static (its animation copy moves), the clip runs, then _OnClipEnd fixes the
/// final pose, the card goes static again and _OnFinish is called. Without the clip art the
/// card keeps its place and the action lasts the clip's length.
/// </summary>
public class BlackjackCardFbxAnimationAction : BlackjackAction
{
	#region Constants

	/// <summary>How long a card clip lasts when the clip itself is not there.</summary>
	public const float DEFAULT_CLIP_LENGTH = 0.5f;

	#endregion

	#region Fields

	private Card m_Card;
	private AnimationClip m_Clip;
	private string m_ClipName;
	private bool m_Instant;
	private Action m_OnFinish;
	private Action m_OnClipEnd;
	private float m_StartTime;
	private float m_Length;

	#endregion

	#region Public

	/// <param name="_Card">The card.</param>
	/// <param name="_Clip">The clip to play; null looks _ClipName up on the card's Animation.</param>
	/// <param name="_ClipName">The clip's name.</param>
	/// <param name="_Instant">Jump to the end at once.</param>
	/// <param name="_OnFinish">Called when the action ends.</param>
	/// <param name="_OnClipEnd">Called when the clip ends, before the card goes static.</param>
	public BlackjackCardFbxAnimationAction(Card _Card, AnimationClip _Clip, string _ClipName, bool _Instant, Action _OnFinish, Action _OnClipEnd)
	{
		m_Card = _Card;
		m_Clip = _Clip;
		m_ClipName = _ClipName;
		m_Instant = _Instant;
		m_OnFinish = _OnFinish;
		m_OnClipEnd = _OnClipEnd;
	}

	/// <summary>The clip's name.</summary>
	public string ClipName { get { return m_ClipName; } }

	public override void Start()
	{
		m_StartTime = Time.time;
		if (m_Card == null)
		{
			Pop();
			return;
		}
		if (m_Card.CardStore != null)
			m_Card.Static = false;
		AnimationClip clip = m_Clip;
		if (clip == null && m_Card.AnimationCard != null)
		{
			Animation animation = m_Card.AnimationCard.GetComponent<Animation>();
			if (animation != null && !string.IsNullOrEmpty(m_ClipName))
				clip = animation.GetClip(m_ClipName);
		}
		m_Clip = clip;
		m_Length = clip != null && clip.length > 0f ? clip.length : DEFAULT_CLIP_LENGTH;
		if (m_Instant)
			Finish();
		else
			Sample(0f);
	}

	public override void Update()
	{
		float time = Time.time - m_StartTime;
		Sample(Mathf.Min(time, m_Length));
		if (time >= m_Length)
			Finish();
	}

	public override void Stop()
	{
		if (m_OnFinish != null)
			m_OnFinish();
	}

	public override void Abort()
	{
		EndClip();
	}

	#endregion

	#region Private

	private void Sample(float _Time)
	{
		if (m_Clip != null && m_Card != null && m_Card.AnimationCard != null)
			m_Clip.SampleAnimation(m_Card.AnimationCard.gameObject, _Time);
	}

	private void Finish()
	{
		Sample(m_Length);
		EndClip();
		Pop();
	}

	private void EndClip()
	{
		if (m_OnClipEnd != null)
		{
			Action end = m_OnClipEnd;
			m_OnClipEnd = null;
			if (m_Card != null && m_Card.AnimationCard != null)
				end();
		}
		if (m_Card != null && !m_Card.Static && m_Card.CardStore != null)
			m_Card.Static = true;
	}

	#endregion
}
