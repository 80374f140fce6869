using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A panel that slides out of the left edge of its parent: closed, only its right part
/// (StickOut of its width) shows; Open slides it fully in over SLIDE_TIME, Close slides it back.
/// The content is built once by the creator's callback; the state callback hears when the panel
/// has finished opening (true) or closing (false), and the update callback runs every frame of a
/// slide with the phase (0..1), whether the panel is opening, and the content node.
/// </summary>
public class UISlidingPanel : UINode
{
	#region Constants
	/// <summary>Seconds of one slide.</summary>
	public const float SLIDE_TIME = 0.35f;
	#endregion

	#region Fields
	private UINode m_Content;
	private float m_StickOut;
	private bool m_Opened;
	private bool m_Target;
	private float m_Phase = 1f;
	private Action<bool> m_OnStateChanged;
	private Action<float, bool, UINode> m_OnUpdate;
	#endregion

	#region Static
	/// <summary>
	/// Creates the panel, closed.
	/// </summary>
	/// <param name="_StickOut">The part of the width shown while closed (0..1).</param>
	/// <param name="_CreateContent">Builds the content into the given node.</param>
	/// <param name="_OnStateChanged">Hears the end of each slide: true opened, false closed.</param>
	/// <param name="_OnUpdate">Runs every frame of a slide: phase, opening, content.</param>
	public static UISlidingPanel Create(UINode _Group, string _ID, Rect _Rect, float _StickOut, Action<UINode> _CreateContent, Action<bool> _OnStateChanged, Action<float, bool, UINode> _OnUpdate)
	{
		UISlidingPanel result = UITools.CreateObject<UISlidingPanel>(_Group, _ID);
		result.Create(_Rect, _StickOut, _CreateContent, _OnStateChanged, _OnUpdate);
		return result;
	}
	#endregion

	#region Public
	public void Create(Rect _Rect, float _StickOut, Action<UINode> _CreateContent, Action<bool> _OnStateChanged, Action<float, bool, UINode> _OnUpdate)
	{
		base.Create(_Rect);

		m_StickOut = Mathf.Clamp01(_StickOut);
		m_OnStateChanged = _OnStateChanged;
		m_OnUpdate = _OnUpdate;

		m_Content = UINode.Create(this, "content", new Rect(0f, 0f, _Rect.width, _Rect.height));
		if (_CreateContent != null)
		{
			_CreateContent(m_Content);
		}
		ApplyPhase(m_Phase);
	}

	/// <summary>The part of the width shown while closed.</summary>
	public float StickOut { get { return m_StickOut; } }

	/// <summary>The node holding the content.</summary>
	public UINode Content { get { return m_Content; } }

	/// <summary>Whether the panel is open, or opening.</summary>
	public bool Opened()
	{
		return m_Target;
	}

	/// <summary>Whether a slide runs now.</summary>
	public bool Sliding
	{
		get { return m_Target != m_Opened; }
	}

	/// <summary>Slides the panel in.</summary>
	public void Open()
	{
		Slide(true);
	}

	/// <summary>Slides the panel back.</summary>
	public void Close()
	{
		Slide(false);
	}
	#endregion

	#region Private
	private void Slide(bool _Open)
	{
		if (m_Target == _Open)
		{
			return;
		}
		m_Target = _Open;
		// A slide that reverses one under way starts from where that one was.
		m_Phase = 1f - m_Phase;
		if (!gameObject.activeInHierarchy)
		{
			m_Phase = 1f;
			ApplyPhase(1f);
			FinishSlide();
			return;
		}
		StopAllCoroutines();
		StartCoroutine(SlideCoroutine());
	}

	private IEnumerator SlideCoroutine()
	{
		while (m_Phase < 1f)
		{
			m_Phase = Mathf.Clamp01(m_Phase + Time.deltaTime / SLIDE_TIME);
			ApplyPhase(m_Phase);
			if (m_OnUpdate != null)
			{
				m_OnUpdate(m_Phase, m_Target, m_Content);
			}
			yield return null;
		}
		FinishSlide();
	}

	private void FinishSlide()
	{
		m_Opened = m_Target;
		if (m_OnStateChanged != null)
		{
			m_OnStateChanged(m_Opened);
		}
	}

	/// <summary>
	/// Moves the content between the closed place (only StickOut showing) and the open one.
	/// </summary>
	private void ApplyPhase(float _Phase)
	{
		float hidden = -(1f - m_StickOut) * RectInLCS.width;
		float eased = Mathf.SmoothStep(0f, 1f, _Phase);
		float x = m_Target ? Mathf.Lerp(hidden, 0f, eased) : Mathf.Lerp(0f, hidden, eased);
		m_Content.Offset = new Vector2(x, 0f);
	}
	#endregion
}
