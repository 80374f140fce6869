/*
 * A notification button made of a styled button with an icon drawn inside, a glow image above it,
 * and an optional circle label fed by a count function. Notify restarts a blink that steps the
 * glow alpha through fixed key frames. It then fades the glow out and deactivates it.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class UIPokerScreenNotifyButton : UINode
{
	/// <summary>
	/// Each key is a time in seconds and each value a glow alpha. BlinkCoroutine fades to each
	/// value over the gap since the previous key.
	/// </summary>
	private static Dictionary<float, float> m_BlinkAnimationKeyFrames = new Dictionary<float, float>()
	{
		{ 0.00f, 0.5f },
		{ 0.25f, 0.75f },
		{ 0.5f, 1f },
		{ 0.75f, 0.75f },
		{ 1f, 1f },
		{ 1.75f, 0.5f },
		{ 2f, 0.75f },
		{ 2.25f, 1f },
		{ 2.5f, 0.75f },
		{ 2.75f, 1f },
		{ 3.5f, 0.5f },
	};

	private UIImage m_GlowImage;
	private System.Func<int> m_GetCount;
	
	public static UIPokerScreenNotifyButton Create(UINode _Group, string _ID, Rect _Rect, UIStyle _IconStyle, System.Action _Action, System.Func<int> _GetCount)
	{
		UIPokerScreenNotifyButton _ButtonNode = UITools.CreateObject<UIPokerScreenNotifyButton>(_Group, _ID);
		
		_ButtonNode.Create(_Rect, _IconStyle, _Action, _GetCount);
		
		return _ButtonNode;
	}

	public void Notify()
	{
		// Stopping everything first makes a repeated Notify restart the blink from its first frame
		// instead of running two fades on the same glow.
		StopAllCoroutines();
		StartCoroutine(BlinkCoroutine());
	}

	private void Create(Rect _Rect, UIStyle _IconStyle, System.Action _Action, System.Func<int> _GetCount)
	{
		base.Create(_Rect);

		UIButton.Create(this, "collections", RectInLCS,
										(System.Action<UINode>)null,
										string.Empty,
										(UINode _Parent) =>
										{
											UIImage _Icon = UIImage.Create(_Parent, "icon", _Parent.RectInLCS, _IconStyle, false);
											_Icon.IgnoreEvents = true;
										}, 
										true,
										UIRender.GetStyle("poker_popup_button"),
										_Action, null);

		m_GlowImage = UIImage.Create(this, "glow", RectInLCS, UIRender.GetStyle("poker_popup_button_glow"), false);
		m_GlowImage.IgnoreEvents = true;
		// The glow starts invisible and inactive; only BlinkCoroutine turns it on.
		m_GlowImage.Alpha = 0f;
		m_GlowImage.gameObject.SetActive(false);
		
		if (_GetCount != null)
		{
			UILabelInCircle.Create(this, "label", new Vector2(RectInLCS.xMax + 2f, RectInLCS.yMin + 5f), _GetCount, TextAnchor.MiddleRight);
		}
	}

	private IEnumerator BlinkCoroutine()
	{
		m_GlowImage.gameObject.SetActive(true);

		// Starting at -0.3 makes the first fade, to the 0.00 key, last 0.3 seconds. Later fades
		// last the key minus the previous key, so 0.25 to 0.5 takes 0.25 seconds.
		float lastTime = -0.3f;

		foreach(KeyValuePair<float, float> kv in m_BlinkAnimationKeyFrames)
		{
			yield return StartCoroutine(FadeCoroutine(m_GlowImage, kv.Value, kv.Key - lastTime));
			lastTime = kv.Key;
		}
	
		float endAlpha = 0f;

		yield return StartCoroutine(FadeCoroutine(m_GlowImage, endAlpha, 0.3f));
		m_GlowImage.gameObject.SetActive(!Mathf.Approximately(m_GlowImage.Alpha, 0f));
	}

	private IEnumerator FadeCoroutine(UINode _Node, float _To, float _Time)
	{
		float time = 0f;
		float start = _Node.Alpha;

		while (time < _Time)
		{
			if(_Node.IsNULL())
				yield break;

			yield return null;

			// Clamping to _Time makes the last step land exactly on _To. With a _Time of zero the
			// loop never runs and alpha is left unchanged.
			time = Mathf.Clamp(time + Time.deltaTime, 0f, _Time);

			_Node.Alpha = Mathf.Lerp(start, _To, time / _Time);
		}
	}
}
