using System;
using UnityEngine;

/// <summary>
/// The control bar button of the blackjack and roulette bars, placed by a rect or centred on a point, with an
/// active/inactive background, an optional icon, a text that may carry a live value
/// (textParamVal, e.g. the split or insurance amount) and an optional toggle state (Toggled) for
/// the deferred-action switches.
/// </summary>
public class UIControlBarButton2 : UINode
{
	#region Constants

	const float INACTIVE_ALPHA = 0.7f;

	#endregion

	#region Static constructors

	/// <summary>
	/// A push button; _Effect is the hover effect of the tap area.
	/// </summary>
	public static UIControlBarButton2 Create(UINode _Group, string _ID, Rect _Rect, string _TextID,
	                                         UIStyle _Icon, UIStyle _Active, UIStyle _Inactive,
	                                         Func<bool> _ActiveResolver, Func<bool> _VisibilityResolver,
	                                         Action _OnClick, UIButtonHoverModificator effect)
	{
		return Create(_Group, _ID, _Rect, _TextID, _Icon, _Active, _Inactive, _ActiveResolver, _VisibilityResolver, _OnClick, null, effect, null);
	}

	/// <summary>
	/// A push button whose text shows the value textParamVal gives (read again each frame).
	/// </summary>
	public static UIControlBarButton2 Create(UINode _Group, string _ID, Rect _Rect, string _TextID,
	                                         UIStyle _Icon, UIStyle _Active, UIStyle _Inactive,
	                                         Func<bool> _ActiveResolver, Func<bool> _VisibilityResolver,
	                                         Action _OnClick, UIButtonHoverModificator actionEffect = null, Func<string> textParamVal = null)
	{
		return Create(_Group, _ID, _Rect, _TextID, _Icon, _Active, _Inactive, _ActiveResolver, _VisibilityResolver, _OnClick, null, actionEffect, textParamVal);
	}

	/// <summary>
	/// A push button centred on _Pos at the active style's sprite size; _Spell styles its tap area, _Text its text.
	/// </summary>
	public static UIControlBarButton2 Create(UINode _Group, string _ID, Vector2 _Pos, string _TextID,
	                                         UIStyle _Icon, UIStyle _Active, UIStyle _Inactive, UIStyle _Spell, UIStyle _Text,
	                                         Func<bool> _ActiveResolver, Func<bool> _VisibilityResolver,
	                                         Action _OnClick, UIButtonHoverModificator _Effect)
	{
		UISize size = _Active.SpriteSize;
		Rect rect = new Rect(_Pos.x - size.width * 0.5f, _Pos.y - size.height * 0.5f, size.width, size.height);
		return Create(_Group, _ID, rect, _TextID, _Icon, _Active, _Inactive, _ActiveResolver, _VisibilityResolver, _OnClick, null, _Effect, null, _Spell, _Text);
	}

	/// <summary>
	/// A toggle: each tap while active flips Toggled and passes the new value to _OnToggle.
	/// </summary>
	public static UIControlBarButton2 Create(UINode _Group, string _ID, Rect _Rect, string _TextID,
	                                         UIStyle _Icon, UIStyle _Active, UIStyle _Inactive,
	                                         Func<bool> _ActiveResolver, Func<bool> _VisibilityResolver,
	                                         Action<bool> _OnToggle, UIButtonHoverModificator effect = null)
	{
		return Create(_Group, _ID, _Rect, _TextID, _Icon, _Active, _Inactive, _ActiveResolver, _VisibilityResolver, null, _OnToggle, effect, null);
	}

	private static UIControlBarButton2 Create(UINode _Group, string _ID, Rect _Rect, string _TextID,
	                                          UIStyle _Icon, UIStyle _Active, UIStyle _Inactive,
	                                          Func<bool> _ActiveResolver, Func<bool> _VisibilityResolver,
	                                          Action _OnClick, Action<bool> _OnToggle, UIButtonHoverModificator _Effect, Func<string> _TextParam,
	                                          UIStyle _Spell = null, UIStyle _Text = null)
	{
		UIControlBarButton2 button = UITools.CreateObject<UIControlBarButton2>(_Group, _ID);
		button.Create(_Rect, _TextID, _Icon, _Active, _Inactive, _ActiveResolver, _VisibilityResolver, _OnClick, _OnToggle, _Effect, _TextParam, _Spell ?? UIStyle.none, _Text ?? _Active);
		return button;
	}

	#endregion

	#region Public

	/// <summary>
	/// The toggle state; setting it shows the active background while on, without calling the
	/// toggle handler.
	/// </summary>
	public bool Toggled
	{
		get { return m_Toggled; }
		set
		{
			m_Toggled = value;
			CheckState();
		}
	}

	/// <summary>
	/// Whether the button takes taps now (its active resolver).
	/// </summary>
	public bool IsActive
	{
		get { return m_ActiveResolver != null && m_ActiveResolver(); }
	}

	/// <summary>
	/// The text shown now: the language text of the id, with the live value filled in.
	/// </summary>
	public string CurrentText
	{
		get { return m_CurrentText; }
	}

	/// <summary>
	/// The icon's style, shown at once.
	/// </summary>
	public UIStyle IconStyle
	{
		set { m_IconStyle = value; if (m_Icon != null) m_Icon.ImageStyle = value; }
	}

	/// <summary>
	/// The active background's style, shown at once.
	/// </summary>
	public UIStyle ActiveButtonStyle
	{
		set { m_ActiveStyle = value; m_ActiveBG.ImageStyle = value; }
	}

	public UINode ContentNode
	{
		get { return m_Content; }
	}

	/// <summary>
	/// Taps the button as a touch would: runs the click or flips the toggle if it is active.
	/// </summary>
	public void Click()
	{
		ClickHandler();
	}

	public void CheckStateForce()
	{
		CheckState();
	}

	#endregion

	#region Private

	private void Create(Rect _Rect, string _TextID, UIStyle _Icon, UIStyle _Active, UIStyle _Inactive,
	                    Func<bool> _ActiveResolver, Func<bool> _VisibilityResolver,
	                    Action _OnClick, Action<bool> _OnToggle, UIButtonHoverModificator _Effect, Func<string> _TextParam,
	                    UIStyle _Spell, UIStyle _Text)
	{
		base.Create(_Rect);
		m_TextID = _TextID;
		m_IconStyle = _Icon;
		m_ActiveStyle = _Active;
		m_InactiveStyle = _Inactive;
		m_ActiveResolver = _ActiveResolver;
		m_VisibleResolver = _VisibilityResolver;
		m_OnClick = _OnClick;
		m_OnToggle = _OnToggle;
		m_TextParam = _TextParam;

		// Children share the button's coordinates (a node's rect is in its parent's system).
		Rect local = RectInLCS;
		m_ActiveBG = UIImage.Create(this, "active_bg", local, m_ActiveStyle, false);
		m_InactiveBG = UIImage.Create(this, "inactive_bg", local, m_InactiveStyle, false);
		m_Content = UINode.Create(this, "content", local);
		if (m_IconStyle != null)
		{
			m_Icon = UIImage.Create(m_Content, "icon", local, m_IconStyle, false);
		}
		m_CurrentText = BuildText();
		if (!string.IsNullOrEmpty(m_TextID))
		{
			m_Text = UIText.Create(m_Content, "text", local, m_CurrentText, _Text, false, null);
		}
		m_Button = UIButton.Create(this, "active", local, string.Empty, _Spell, ClickHandler, _Effect);
		CheckState();
	}

	/// <summary>
	/// The language text of the id; a live value fills a {0} in it, or follows it on a new line.
	/// </summary>
	private string BuildText()
	{
		if (string.IsNullOrEmpty(m_TextID))
		{
			return string.Empty;
		}
		string text = Language.Get(m_TextID);
		if (m_TextParam == null)
		{
			return text;
		}
		string value = m_TextParam() ?? string.Empty;
		if (text.Contains("{0}"))
		{
			return string.Format(text, value);
		}
		return string.IsNullOrEmpty(value) ? text : text + "\n" + value;
	}

	void Update()
	{
		bool active = IsActive;
		bool visible = m_VisibleResolver == null || m_VisibleResolver();
		if (active != m_PrevActive || visible != m_PrevVisible)
		{
			CheckState();
		}
		if (m_TextParam != null && m_Text != null)
		{
			string text = BuildText();
			if (text != m_CurrentText)
			{
				m_CurrentText = text;
				m_Text.Text = text;
			}
		}
	}

	private void ClickHandler()
	{
		if (IsActive)
		{
			if (m_OnToggle != null)
			{
				m_Toggled = !m_Toggled;
				m_OnToggle(m_Toggled);
			}
			else if (m_OnClick != null)
			{
				m_OnClick();
			}
		}
		CheckState();
	}

	private void CheckState()
	{
		if (m_Content == null)
		{
			return;
		}
		bool visible = m_VisibleResolver == null || m_VisibleResolver();
		bool active = IsActive;
		m_PrevActive = active;
		m_PrevVisible = visible;
		// A toggle shows its active background while on; a push button while it can be tapped.
		bool lit = m_OnToggle != null ? (active && m_Toggled) : active;
		m_Content.gameObject.SetActive(visible);
		m_Button.gameObject.SetActive(visible && active);
		m_ActiveBG.gameObject.SetActive(visible && lit);
		m_InactiveBG.gameObject.SetActive(visible && !lit);
		m_Content.SetAlpha(active ? 1f : INACTIVE_ALPHA);
	}

	#endregion

	#region Fields

	private UIStyle m_IconStyle;
	private UIStyle m_ActiveStyle;
	private UIStyle m_InactiveStyle;
	private UIImage m_ActiveBG;
	private UIImage m_InactiveBG;
	private UIImage m_Icon;
	private UINode m_Content;
	private UIText m_Text;
	private UIButton m_Button;
	private string m_TextID;
	private string m_CurrentText = string.Empty;
	private Func<bool> m_ActiveResolver;
	private Func<bool> m_VisibleResolver;
	private Func<string> m_TextParam;
	private Action m_OnClick;
	private Action<bool> m_OnToggle;
	private bool m_Toggled;
	private bool m_PrevActive;
	private bool m_PrevVisible = true;

	#endregion
}
