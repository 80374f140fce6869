/*
 * A popup button with an icon, a glow overlay and an optional counter label, configured by
 * PopupButtonConfig. The owner slides and fades it with StartMoving and can make the glow steady
 * or blinking. Update calls the owner's hide callback on a timeout, or when the counter falls to
 * zero after a cooldown. Update also deactivates the button once it is fully transparent and not
 * moving.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Popup button configuration
/// </summary>
public class PopupButtonConfig
{
    public PopupButtonType	ButtonType { get; set; }
    public System.Action	Action { get; set; }
    public UIStyle			Style { get; set; }
    public int				Priority { get; set; }
    public Func<int>		GetCount { get; set; }
}

/// <summary>
/// Popup button.
/// </summary>
public class UIPopupButton : UINode
{
    /// <summary>
    /// Each key is a time in seconds and each value a glow alpha, stepped through by
    /// BlinkCoroutine.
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

	public delegate Vector2 OffsetCurve(Vector2 _From, Vector2 _To, float _Time);

	private Action<UIPopupButton> m_Hide;

	/// <summary>
	/// Absolute Time.time at which Hide runs; null means no timeout.
	/// </summary>
	private float? m_TimeToHide = null;
	private float m_CooldownTime;

	private UINode m_GlowImage;
	private System.Collections.IEnumerator m_MovingCoroutine;
	private System.Collections.IEnumerator m_BlinkCoroutine;
	private bool m_Glow;

	/// <summary>
	/// Counter value read at the last StartMoving. A later drop from positive to zero triggers
	/// Hide.
	/// </summary>
	private int m_AppearCounterValue;
	private Func<int> m_CounterValueFunc;
	
	public static UIPopupButton Create(UINode _Group, string _ID, Rect _Rect, PopupButtonConfig _Config, Action<UIPopupButton> _Hide)
    {
        UIPopupButton _ButtonNode = UITools.CreateObject<UIPopupButton>(_Group, _ID);

		_ButtonNode.Create(_Rect, _Config, _Hide);

        return _ButtonNode;
    }

    public PopupButtonType ButtonType { get; private set; }
	public int Priority { get; private set; }
	public bool Moving { get; private set; }
	public bool Glow 
	{ 
		get { return m_Glow; }
		set
		{
			if (m_Glow == value) { return; }
			m_Glow = value;

			// While the button is active, any blink is stopped and the glow fades over 0.3
			// seconds. An inactive object cannot run coroutines, so the alpha is set directly
			// instead.
			if (gameObject.activeSelf)
			{
				StopBlinking();
				StartCoroutine(FadeCoroutine(m_GlowImage, Glow ? 1f : 0f, 0.3f));
			}
			else
			{
				m_GlowImage.Alpha = Glow ? 1f : 0f;
				m_GlowImage.gameObject.SetActive(m_GlowImage.Alpha != 0f);
			}
		}
	}

	public void StartBlinking()
	{
		StopBlinking();
		StartCoroutine(m_BlinkCoroutine = BlinkCoroutine());
	}

	public void StartMoving(Vector2 _Position, float _Alpha, float _Duration, OffsetCurve _Curve)
	{
		// Stopping a running move keeps two moves from fighting over Offset and Alpha. The object
		// is activated because a coroutine cannot start on an inactive one.
		if (m_MovingCoroutine != null) { StopCoroutine(m_MovingCoroutine); }
		m_MovingCoroutine = null;
		gameObject.SetActive(true);

		m_AppearCounterValue = m_CounterValueFunc == null ? 0 : m_CounterValueFunc();
		// Holds off the counter-based auto-hide in Update for 6 seconds after each move starts.
		m_CooldownTime = Time.time + 6f;

		StartCoroutine(m_MovingCoroutine = MovingCoroutine(_Position, _Alpha, _Duration, _Curve));
	}

	public void SetHideTimeout(float? _Timeout)
	{
		// The timeout is given in relative seconds and stored as an absolute time. For example, 5
		// at Time.time 100 hides after 105.
		m_TimeToHide = _Timeout == null ? (float?)null : Time.time + (float)_Timeout;
	}

	private void Update()
	{
		// A button faded to zero and not moving counts as hidden. Blinking stops, the glow alpha
		// returns to its steady state, and the object is deactivated.
		if (!Moving && Mathf.Approximately(Alpha, 0f) && gameObject.activeSelf)
		{
			StopBlinking();
			m_GlowImage.Alpha = Glow ? 1f : 0f;
			gameObject.SetActive(false);
		}

		if (m_TimeToHide != null && Time.time > (float)m_TimeToHide)
		{
			Hide();
		}

		if (Time.time > m_CooldownTime && gameObject.activeSelf && !Moving)
		{
			int v = m_CounterValueFunc == null ? 0 : m_CounterValueFunc();
			
			// Hides only when the count was positive when the button appeared and is now zero, so
			// a button that appeared at zero stays.
			if (m_AppearCounterValue > 0 && v == 0)
			{
				Hide();
			}
		}
	}

	private void Hide()
	{
		if (m_Hide != null)
		{
			m_Hide(this);
		}

		// Clearing the timeout keeps Update from calling Hide again on every frame.
		SetHideTimeout(null);
	}

    private void Create(Rect _Rect, PopupButtonConfig _Config, Action<UIPopupButton> _Hide)
	{
        base.Create(_Rect);

        ButtonType = _Config.ButtonType;
		Priority = _Config.Priority;
		m_Hide = _Hide;
		m_CounterValueFunc = _Config.GetCount;

        UIButton.Create(this, "button", RectInLCS,
										string.Empty,
										UIRender.GetStyle("poker_popup_button"),
										_Config.Action,
										null);

        UIImage.Create(this, "icon", RectInLCS, _Config.Style, false).IgnoreEvents = true;

		m_GlowImage = UIImage.Create(this, "glow", RectInLCS, UIRender.GetStyle("poker_popup_button_glow"), false);
		m_GlowImage.IgnoreEvents = true;
		m_GlowImage.Alpha = 0f;
		m_GlowImage.gameObject.SetActive(false);

        if (_Config.GetCount != null)
        {
            UILabelInCircle.Create(this, "label", new Vector2(RectInLCS.xMax + 2f, RectInLCS.yMin + 10f), _Config.GetCount, TextAnchor.MiddleRight);
        }
    }

	private System.Collections.IEnumerator BlinkCoroutine()
	{
		m_GlowImage.gameObject.SetActive(true);

		float lastTime = -0.3f;

		foreach (KeyValuePair<float, float> kv in m_BlinkAnimationKeyFrames)
		{
			yield return StartCoroutine(FadeCoroutine(m_GlowImage, kv.Value, kv.Key - lastTime));
			lastTime = kv.Key;
		}

		// The blink ends at the steady glow state instead of always fading out.
		float endAlpha = Glow ? 1f : 0f;

		yield return StartCoroutine(FadeCoroutine(m_GlowImage, endAlpha, 0.3f));
		m_GlowImage.gameObject.SetActive(!Mathf.Approximately(m_GlowImage.Alpha, 0f));
	}

	private System.Collections.IEnumerator FadeCoroutine(UINode _Node, float _To, float _Time)
	{
		float time = 0f;
		float start = _Node.Alpha;

		// The node is activated before the fade. Afterwards it stays active only if the final
		// alpha is nonzero.
		_Node.gameObject.SetActive(true);

		while (time < _Time)
		{
			if(_Node.IsNULL())
				yield break;

			yield return null;

			time = Mathf.Clamp(time + Time.deltaTime, 0f, _Time);

			_Node.Alpha = Mathf.Lerp(start, _To, time / _Time);
		}

		_Node.gameObject.SetActive(!Mathf.Approximately(_Node.Alpha, 0f));
	}

	private System.Collections.IEnumerator MovingCoroutine(Vector2 _Target, float _Alpha, float _Duration, OffsetCurve _Curve)
	{
		if (_Curve == null)
		{
            Print.LogWarning("Can't start UIPopupButton moving animation because curve is null.");
			yield break;
		}

        Moving = true;
		Vector2	startOffset = Offset;
		float	startAlpha	= Alpha;
		float	t			= 0;
        while (t < _Duration)
		{
			Vector2 result = _Curve(startOffset, _Target, t / _Duration);
			float alpha = Mathf.Lerp(startAlpha, _Alpha, t / _Duration);
			Offset = result;
			Alpha = alpha;
			
			yield return null;
			
			t += Time.deltaTime;
		}
		
		// The last frame inside the loop used t/_Duration below 1, so the exact targets are
		// assigned here.
		Offset	= _Target;
		Alpha	= _Alpha;
        Moving  = false;
	}

	private void StopBlinking()
	{
		if (m_BlinkCoroutine != null)
		{
			StopCoroutine(m_BlinkCoroutine);
			m_BlinkCoroutine = null;
		}
	}

	protected override void DoDisable()
    {
        base.DoDisable();

        // Disabling stops running coroutines, so Moving is cleared here. Otherwise Update would
        // keep treating the button as moving.
        if (Moving)
        {
            Print.LogWarning("UIPopupButton was disabled during moving animation.");
            Moving = false;
        }
    }
}
