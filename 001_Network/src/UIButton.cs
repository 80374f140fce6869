using System;
using UnityEngine;

/// <summary>
/// A button: a node with a style and a caption that runs its action when tapped (a touch down and a
/// touch up inside it), or when its hot key is pressed. While Condition is false it takes no taps.
/// </summary>
[AddComponentMenu("UI/Button")]
public class UIButton : UINode, IImage
{
	// -------------------------------------------------------------------------
	#region Fields
	// -------------------------------------------------------------------------

	protected UIStyle m_Style = UIStyle.none;
	protected UILabel m_Label = null;
	protected UINode m_Frame = null;
	private UIStyleStateType m_State = UIStyleStateType.Normal;
	private bool m_Condition = true;
	private bool m_Pressed = false;
	private bool m_Hovered = false;
	private KeyCode m_HotKey = KeyCode.None;
	private UIButtonHoverModificator m_HoverModificator = null;
	private string m_Text = string.Empty;

	/// <summary>Called when the button is tapped.</summary>
	public Action Action { get; set; }

	/// <summary>Called after the action of a tap (e.g. to open a menu once the tap is over).</summary>
	public Action Deferred { get; set; }

	/// <summary>Called on each touch down taken by the button.</summary>
	public Action<UIEvent> TouchDown { get; set; }

	/// <summary>Called on each touch move while the button is pressed.</summary>
	public Action<UIEvent> TouchMove { get; set; }

	/// <summary>Called on the touch up that ends a press.</summary>
	public Action<UIEvent> TouchUp { get; set; }

	/// <summary>Called when the hover starts (true) or ends (false).</summary>
	public Action<bool> Hovered { get; set; }

	#endregion
	// -------------------------------------------------------------------------
	#region Create
	// -------------------------------------------------------------------------

	/// <summary>A button with a caption and a style.</summary>
	public static UIButton Create(UINode parent, string id, Rect box, string title, UIStyle style, Action click = null, UIButtonHoverModificator hoverModificator = null)
	{
		UIButton button = UITools.CreateObject<UIButton>(parent, id);
		button.Create(box, null, title, null, UIStyleStateType.Normal, true, style, click, KeyCode.None, hoverModificator);
		return button;
	}

	/// <summary>A button with a caption and a style, shown first in the given state.</summary>
	public static UIButton Create(UINode _Group, string _ID, Rect _Rect, string _Text, UIStyle _Style, UIStyleStateType _State, Action _Action = null, UIButtonHoverModificator _Hover = null)
	{
		UIButton button = UITools.CreateObject<UIButton>(_Group, _ID);
		button.Create(_Rect, null, _Text, null, _State, true, _Style, _Action, KeyCode.None, _Hover);
		return button;
	}

	/// <summary>A button with a caption and a style, taking taps only while _Condition holds.</summary>
	public static UIButton Create(UINode _Group, string _ID, Rect _Rect, string _Text, bool _Condition, UIStyle _Style, Action _Action = null, UIButtonHoverModificator _Hover = null)
	{
		UIButton button = UITools.CreateObject<UIButton>(_Group, _ID);
		button.Create(_Rect, null, _Text, null, UIStyleStateType.Normal, _Condition, _Style, _Action, KeyCode.None, _Hover);
		return button;
	}

	/// <summary>
	/// A button whose content is made by the callbacks, _PreContent before the caption and
	/// _PostContent after it (either may be null), taking taps only while _Condition holds.
	/// </summary>
	public static UIButton Create(UINode _Group, string _ID, Rect _Rect, Action<UINode> _PreContent, string _Text, Action<UINode> _PostContent, bool _Condition, UIStyle _Style, Action _Action = null, UIButtonHoverModificator _Hover = null)
	{
		UIButton button = UITools.CreateObject<UIButton>(_Group, _ID);
		button.Create(_Rect, _PreContent, _Text, _PostContent, UIStyleStateType.Normal, _Condition, _Style, _Action, KeyCode.None, _Hover);
		return button;
	}

	/// <summary>A button with a caption and a style; the flags: enabled, with shine, large.</summary>
	public static UIButton Create(UINode _Group, string _ID, Rect _Rect, bool _Condition, bool _WithShine, bool _Large, string _Text, UIStyle _Style, Action _Action = null, UIButtonHoverModificator _Hover = null)
	{
		UIButton button = UITools.CreateObject<UIButton>(_Group, _ID);
		button.Create(_Rect, null, _Text, null, UIStyleStateType.Normal, _Condition, _Style, _Action, KeyCode.None, _Hover);
		return button;
	}

	/// <summary>A button whose content is made by the callback (after the caption).</summary>
	public static UIButton Create(UINode _Group, string _ID, Rect _Rect, bool _Condition, bool _WithShine, bool _Large, string _Text, Action<UINode> _Content, UIStyle _Style, Action _Action = null, UIButtonHoverModificator _Hover = null)
	{
		UIButton button = UITools.CreateObject<UIButton>(_Group, _ID);
		button.Create(_Rect, null, _Text, _Content, UIStyleStateType.Normal, _Condition, _Style, _Action, KeyCode.None, _Hover);
		return button;
	}

	/// <summary>
	/// A button whose content is made by the callback, with a frame of _FrameStyle around it (none when
	/// null). The parameter names are those its named callers use (UITournamentButton).
	/// </summary>
	public static UIButton Create(UINode _Group, string _ID, Rect _Rect, bool interactable, bool worldPosition, bool visibility, string content, Action<UINode> atlasElement, UIStyle elementStyle, Action eventHandler, UIButtonHoverModificator hoverModificator, UIStyle _FrameStyle = null)
	{
		return Create(_Group, _ID, _Rect, interactable, worldPosition, visibility, content, atlasElement, elementStyle, eventHandler, KeyCode.None, hoverModificator, _FrameStyle, null);
	}

	/// <summary>
	/// A button whose content is made by the callback, pressed also by _HotKey, with a frame of
	/// _FrameStyle (none when null) and an action run after each tap's action (_Deferred).
	/// </summary>
	public static UIButton Create(UINode _Group, string _ID, Rect _Rect, bool _Condition, bool _WithShine, bool _Large, string _Text, Action<UINode> _Content, UIStyle _Style, Action _Action, KeyCode _HotKey, UIButtonHoverModificator _Hover, UIStyle _FrameStyle, Action _Deferred)
	{
		UIButton button = UITools.CreateObject<UIButton>(_Group, _ID);
		button.Create(_Rect, null, _Text, _Content, UIStyleStateType.Normal, _Condition, _Style, _Action, _HotKey, _Hover);
		if (_FrameStyle != null) button.CreateFrame(_FrameStyle);
		button.Deferred = _Deferred;
		return button;
	}

	/// <summary>
	/// Sets the button up: content made before the caption, the caption, content made after it, the
	/// style state, whether it is enabled, the style, the action, the hot key and the hover effect.
	/// </summary>
	public void Create(Rect _Rect, Action<UINode> _PreContent, string _Text, Action<UINode> _PostContent, UIStyleStateType _State, bool _Condition, UIStyle _Style, Action _Action, KeyCode _HotKey, UIButtonHoverModificator _Hover)
	{
		base.Create(_Rect);
		m_Style = _Style ?? UIStyle.none;
		m_State = _State;
		m_Condition = _Condition;
		m_HotKey = _HotKey;
		m_HoverModificator = _Hover;
		Action = _Action;
		if (_PreContent != null) _PreContent(this);
		m_Text = _Text ?? string.Empty;
		if (!string.IsNullOrEmpty(_Text)) m_Label = UILabel.Create(this, "label", RectInLCS, _Text, m_Style, false);
		if (_PostContent != null) _PostContent(this);
	}

	/// <summary>Adds a frame node of that style around the button.</summary>
	public UINode CreateFrame(UIStyle _Style)
	{
		if (m_Frame.IsNotNULL()) m_Frame.Remove();
		m_Frame = UIFrame.Create(this, "frame", RectInLCS, _Style);
		return m_Frame;
	}

	#endregion
	// -------------------------------------------------------------------------
	#region Properties
	// -------------------------------------------------------------------------

	/// <summary>The button takes taps.</summary>
	public bool Condition
	{
		get { return m_Condition; }
		set
		{
			if (m_Condition == value) return;
			m_Condition = value;
			if (!value)
			{
				m_Pressed = false;
				if (UIRender.HotControl == UniqueID) UIRender.HotControl = 0;
			}
		}
	}

	/// <summary>Enables or disables the button (Condition).</summary>
	public void SetState(bool _Enabled) { Condition = _Enabled; }

	/// <summary>The caption.</summary>
	public virtual string Text
	{
		get { return m_Label.IsNotNULL() ? m_Label.Text : m_Text; }
		set
		{
			m_Text = value ?? string.Empty;
			if (m_Label.IsNotNULL()) m_Label.Text = m_Text;
			else if (!string.IsNullOrEmpty(value)) m_Label = UILabel.Create(this, "label", RectInLCS, m_Text, m_Style, false);
		}
	}

	/// <summary>The caption colour (the caption node's colour).</summary>
	public virtual Color TextColor
	{
		get { return m_Label.IsNotNULL() ? m_Label.Color : Color.white; }
		set { if (m_Label.IsNotNULL()) m_Label.Color = value; }
	}

	/// <summary>The caption node (null without a caption).</summary>
	public UILabel Label { get { return m_Label; } }

	/// <summary>The style of the button.</summary>
	public UIStyle Style
	{
		get { return m_Style; }
		set
		{
			m_Style = value ?? UIStyle.none;
			if (m_Label.IsNotNULL()) m_Label.Style = m_Style;
		}
	}

	/// <summary>The style state the button is drawn in.</summary>
	public UIStyleStateType State
	{
		get { return m_State; }
		set
		{
			m_State = value;
			if (m_Label.IsNotNULL()) m_Label.State = value;
		}
	}

	/// <summary>Raised when the image the button shows changes (IImage; UIWebButton shows a web image as a button).</summary>
	public event Action OnSpriteStateChanged;

	/// <summary>The button's style is its image (IImage): it has no sprite of its own to wait for.</summary>
	public bool ImageIsValid { get { return true; } }

	/// <summary>Whether the button is on screen (IImage; set by the web image that holds it).</summary>
	public bool SpriteOnScreen { get; set; }

	/// <summary>The style the button is drawn with, seen as its image (IImage).</summary>
	public UIStyle ImageStyle
	{
		get { return Style; }
		set
		{
			if (Style == value) return;
			Style = value;
			if (OnSpriteStateChanged != null) OnSpriteStateChanged();
		}
	}

	/// <summary>The key that presses the button.</summary>
	public KeyCode HotKey
	{
		get { return m_HotKey; }
		set { m_HotKey = value; }
	}

	/// <summary>How the button looks while hovered.</summary>
	public UIButtonHoverModificator HoverModificator
	{
		get { return m_HoverModificator; }
		set { m_HoverModificator = value; }
	}

	/// <summary>A touch went down on the button and has not gone up.</summary>
	public bool IsPressed { get { return m_Pressed; } }

	/// <summary>The pointer is over the button.</summary>
	public bool IsHovered { get { return m_Hovered; } }

	public override string DisplayText { get { return m_Label.IsNotNULL() ? string.Empty : m_Text; } }

	#endregion
	// -------------------------------------------------------------------------
	#region Events
	// -------------------------------------------------------------------------

	public override UIEventType SupportEvents
	{
		get
		{
			UIEventType events = base.SupportEvents | UIEventType.TouchDown | UIEventType.TouchMove | UIEventType.TouchUp;
			if (m_HotKey != KeyCode.None) events |= UIEventType.Input;
			return events;
		}
	}

	public override void OnProcessEvent(UIEvent _Event)
	{
		if (this.IsNULL()) return;
		// The content of the button (e.g. a toggle inside it) gets the event first.
		base.OnProcessEvent(_Event);
		switch (_Event.Type)
		{
			case UIEventType.TouchDown:
				if (m_Condition && HitTest(_Event.Position))
				{
					m_Pressed = true;
					State = UIStyleStateType.Active;
					SetHotControlAndFocusControl();
					if (TouchDown != null) TouchDown(_Event);
					UseEvent(_Event);
				}
				break;

			case UIEventType.TouchMove:
				{
					bool inside = HitTest(_Event.Position);
					if (m_Pressed)
					{
						State = inside ? UIStyleStateType.Active : UIStyleStateType.Normal;
						if (TouchMove != null) TouchMove(_Event);
						UseEvent(_Event);
					}
					else if (inside && m_Condition) AreaHovered();
					else if (!inside) AreaHoverEnded();
				}
				break;

			case UIEventType.TouchUp:
				if (m_Pressed)
				{
					m_Pressed = false;
					bool inside = HitTest(_Event.Position);
					State = UIStyleStateType.Normal;
					if (UIRender.HotControl == UniqueID) UIRender.HotControl = 0;
					if (TouchUp != null) TouchUp(_Event);
					UseEvent(_Event);
					if (inside && m_Condition) Press();
				}
				break;

			case UIEventType.Input:
				if (m_Condition && m_HotKey != KeyCode.None && _Event.KeyCode == m_HotKey)
				{
					UseEvent(_Event);
					Press();
				}
				break;
		}
	}

	/// <summary>Runs the button's action (and then the deferred one), as a tap does.</summary>
	public void Press()
	{
		if (Action != null) Action();
		if (Deferred != null) Deferred();
	}

	/// <summary>Shows the button hovered.</summary>
	public void AreaHovered()
	{
		if (m_Hovered) return;
		m_Hovered = true;
		if (!m_Pressed) State = UIStyleStateType.Hover;
		if (Hovered != null) Hovered(true);
	}

	/// <summary>Ends the hover look.</summary>
	public void AreaHoverEnded()
	{
		if (!m_Hovered) return;
		m_Hovered = false;
		if (!m_Pressed && m_State == UIStyleStateType.Hover) State = UIStyleStateType.Normal;
		if (Hovered != null) Hovered(false);
	}

	protected override void DoDisable()
	{
		base.DoDisable();
		m_Pressed = false;
		m_Hovered = false;
	}

	#endregion
}
