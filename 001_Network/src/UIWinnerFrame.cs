using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The glowing frame around a winner's view, with an optional text (the hand, the amount): it
/// fades in, stays for the time given and fades out, then tells its owner.
/// </summary>
public class UIWinnerFrame : UINode
{
	#region Constants

	private const float FADE_TIME = 0.3f;
	private const float DEFAULT_SHOW_TIME = 3f;

	#endregion

	#region Fields

	private UIImage m_Frame;
	private UIText m_Text;
	private Coroutine m_Animation;

	#endregion

	#region Properties

	/// <summary>The frame is showing.</summary>
	public bool Playing { get { return m_Animation != null; } }

	#endregion

	#region Creation

	public static UIWinnerFrame Create(UINode _Group, string _ID, Rect _Rect, bool _Hidden)
	{
		UIWinnerFrame frame = UITools.CreateObject<UIWinnerFrame>(_Group, _ID);
		frame.Create(_Rect);
		frame.IgnoreEvents = true;
		frame.m_Frame = UIImage.Create(frame, "frame", new Rect(0f, 0f, _Rect.width, _Rect.height), UIRender.GetStyle("winner_frame"));
		frame.m_Text = UIText.Create(frame, "text", new Rect(0f, _Rect.height, _Rect.width, 22f), string.Empty, UIRender.GetStyle("winner_frame_text"));
		if (_Hidden)
			frame.SetAlpha(0f);
		return frame;
	}

	#endregion

	#region Methods

	/// <summary>
	/// Shows the frame over _Frame of the view with the text for _ShowTime seconds (-1: the
	/// default), then runs _Done.
	/// </summary>
	public void StartAnimation(GUIPlayerView _View, UINode _Frame, Action _Done, string _Text = null, float _ShowTime = -1f)
	{
		if (m_Animation != null)
			StopCoroutine(m_Animation);
		if (_Frame.IsNotNULL())
			Rect = new Rect(0f, 0f, _Frame.RectInLCS.width, _Frame.RectInLCS.height);
		if (m_Text.IsNotNULL())
			m_Text.Text = _Text ?? string.Empty;

		float showTime = _ShowTime > 0f ? _ShowTime : DEFAULT_SHOW_TIME;
		if (!gameObject.activeInHierarchy)
		{
			SetAlpha(0f);
			if (_Done != null)
				_Done();
			return;
		}
		m_Animation = StartCoroutine(Animate(showTime, _Done));
	}

	private IEnumerator Animate(float _ShowTime, Action _Done)
	{
		float start = Time.time;
		while (Time.time - start < FADE_TIME)
		{
			SetAlpha((Time.time - start) / FADE_TIME);
			yield return null;
		}
		SetAlpha(1f);

		start = Time.time;
		while (Time.time - start < _ShowTime)
			yield return null;

		start = Time.time;
		while (Time.time - start < FADE_TIME)
		{
			SetAlpha(1f - (Time.time - start) / FADE_TIME);
			yield return null;
		}
		SetAlpha(0f);
		m_Animation = null;
		if (_Done != null)
			_Done();
	}

	#endregion
}
