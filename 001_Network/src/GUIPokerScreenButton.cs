/*
 * Builds a poker-table panel button that can show any mix of a text label, a toggle, an icon and
 * an optional control image, chosen by combinable ButtonType flags. A static factory creates the
 * node under a group and lets the base UIButton build it, with CreatePostContent as the content
 * callback and ButtonAction as the click handler. It then stores the click and toggle callbacks,
 * adds a frame and applies the flags through SetState. SetState shows, hides, fades or tints the
 * child nodes, and ButtonAction routes each click by the flags in CurrentType. Children keep their
 * offsets from the button's edges when it resizes.
 */
using System;
using UnityEngine;

public class GUIPokerScreenButton : UIButton
{
    /// <summary>
    /// Values are distinct powers of two, so they combine as bit flags; for example Text | Toggle
    /// is 5, and each check below masks out one bit.
    /// </summary>
    public enum ButtonType
    {
        Text = 1,
        Icon = 2,
        Toggle = 4,
        Disabled = 8,
        Darkened = 16,
    }

    /// <summary>
    /// Flags read by ButtonAction, GetBoundingForType callers and ChangeControlImageState; written
    /// only through the CurrentType setter, which also reapplies the visuals.
    /// </summary>
    ButtonType m_CurrentType;

    /// <summary>
    /// Child nodes built by CreatePostContent; each stays null when its flag or style wasn't
    /// requested, which is why most uses guard with IsNotNULL.
    /// </summary>
    UIImage  m_IconNode;
    UIToggle m_ToggleNode;
    UILabel  m_TextNode;
    UIImage  m_ControlImage;

    /// <summary>
    /// The toggle callback receives the new toggled state; the plain callback runs on a click only
    /// when the Toggle flag is clear.
    /// </summary>
    Action<bool> m_DeferedAction;
    Action       m_InstantAction;

    /// <summary>
    /// Shared factory behind every public overload; because ButtonAction is given to the base as
    /// the click handler, every click passes through the flag checks there.
    /// </summary>
    static GUIPokerScreenButton Create(
        UINode _Group,
        string _ID,
        Rect _Rect,
        ButtonType _Type,
        Action _OnClick,
        Action<bool> _OnToggle,
        string _text,
        string _toggleText,
        UIStyle _iconStyle,
        UIStyle _ControlImageStyle)
    {
        GUIPokerScreenButton control = _Group.CreateObject<GUIPokerScreenButton>(_ID);
        control.Create(_Rect, null, string.Empty, node => { control.CreatePostContent(node, _Type, _OnToggle, _text, _toggleText, _iconStyle, _ControlImageStyle); }, UIStyleStateType.Normal, true, ButtonStyle, control.ButtonAction, KeyCode.None, UIButtonHoverModificator.DarkeningEffectForHoverImage);
        control.SetActions(_OnClick, _OnToggle);
        control.CreateFrame(FrameStyle);
        control.SetState(_Type);
        return control;
    }

    public static GUIPokerScreenButton Create(UINode _Group, string _ID, Rect _Rect, Action _OnClick, string _text)
    {
        return Create(_Group, _ID, _Rect, ButtonType.Text, _OnClick, null, _text, string.Empty, null, null);
    }

    public static GUIPokerScreenButton Create(UINode _Group, string _ID, Rect _Rect, Action _OnClick, string _text, UIStyle _ControlImageStyle)
    {
        return Create(_Group, _ID, _Rect, ButtonType.Text, _OnClick, null, _text, string.Empty, null, _ControlImageStyle);
    }

    /// <summary>
    /// Toggle only, with no plain click callback: a click just flips the toggle and reports the new
    /// state.
    /// </summary>
    public static GUIPokerScreenButton Create(UINode _Group, string _ID, Rect _Rect, Action<bool> _OnToggle, string _toggleText)
    {
        return Create(_Group, _ID, _Rect, ButtonType.Toggle, null, _OnToggle, string.Empty, _toggleText, null, null);
    }

    public static GUIPokerScreenButton Create(UINode _Group, string _ID, Rect _Rect, Action<bool> _OnToggle, string _toggleText, UIStyle _ControlImageStyle)
    {
        return Create(_Group, _ID, _Rect, ButtonType.Toggle, null, _OnToggle, string.Empty, _toggleText, null, _ControlImageStyle);
    }

    public static GUIPokerScreenButton Create(UINode _Group, string _ID, Rect _Rect, Action _OnClick, UIStyle _iconStyle)
    {
        return Create(_Group, _ID, _Rect, ButtonType.Icon, _OnClick, null, string.Empty, string.Empty, _iconStyle, null);
    }

    /// <summary>
    /// Text and toggle together; since ButtonAction checks Toggle first, clicks go to _OnToggle and
    /// _OnClick is not called from there.
    /// </summary>
    public static GUIPokerScreenButton Create(UINode _Group, string _ID, Rect _Rect, Action _OnClick, Action<bool> _OnToggle, string _text, string _toggleText)
    {
        return Create(_Group, _ID, _Rect, ButtonType.Text | ButtonType.Toggle, _OnClick, _OnToggle, _text, _toggleText, null, null);
    }

    public static GUIPokerScreenButton Create(UINode _Group, string _ID, Rect _Rect, Action _OnClick, Action<bool> _OnToggle, string _text, string _toggleText, UIStyle _ControlImageStyle)
    {
        return Create(_Group, _ID, _Rect, ButtonType.Text | ButtonType.Toggle, _OnClick, _OnToggle, _text, _toggleText, null, _ControlImageStyle);
    }

    /// <summary>
    /// No callbacks: a click does nothing because m_InstantAction is null.
    /// </summary>
    public static GUIPokerScreenButton Create(UINode _Group, string _ID, Rect _Rect, string _text)
    {
        return Create(_Group, _ID, _Rect, ButtonType.Text, null, null, _text, string.Empty, null, null);
    }

    public static GUIPokerScreenButton Create(UINode _Group, string _ID, Rect _Rect, string _text, UIStyle _ControlImageStyle)
    {
        return Create(_Group, _ID, _Rect, ButtonType.Text, null, null, _text, string.Empty, null, _ControlImageStyle);
    }

    /// <summary>
    /// Only the Disabled flag: no text, toggle or icon node is created, and SetState clears
    /// Condition.
    /// </summary>
    public static GUIPokerScreenButton Create(UINode _Group, string _ID, Rect _Rect)
    {
        return Create(_Group, _ID, _Rect, ButtonType.Disabled, null, null, string.Empty, string.Empty, null, null); 
    }

    /// <summary>
    /// Setting stores the flags and re-runs SetState at once, so a button can be switched, for
    /// example, between Icon and Icon | Disabled at any time.
    /// </summary>
    public ButtonType CurrentType
    {
        get { return m_CurrentType; }
        set
        { 
            m_CurrentType = value; 
            SetState(value);
        }
    }

    /// <summary>
    /// Text, Toggled and TextColor forward to the child nodes, falling back to an empty string,
    /// false and white when that child wasn't created; setters are then ignored.
    /// </summary>
    public override string Text 
    { 
        get { return m_TextNode.IsNotNULL() ? m_TextNode.Text : string.Empty; }
        set { if (m_TextNode.IsNotNULL()) { m_TextNode.Text = value; } }
    }

    public bool Toggled
    {
        get { return m_ToggleNode.IsNotNULL() ? m_ToggleNode.Toggled : false; }
        set { if (m_ToggleNode.IsNotNULL()) { m_ToggleNode.Toggled = value; } }
    }

    public override Color TextColor
    {
        get { return m_TextNode.IsNotNULL() ? m_TextNode.Color : Color.white; }
        set { if (m_TextNode.IsNotNULL()) { m_TextNode.Color = value; } }
    }

    /// <summary>
    /// Styles are looked up by name on every access, with the HD variant chosen by AppConfig.IS_HD.
    /// </summary>
    static UIStyle ButtonStyle
    {
        get { return UIRender.GetStyle(AppConfig.IS_HD ? "poker_panel_bg_hd" : "poker_panel_bg"); }
    }

    static UIStyle FrameStyle
    {
        get { return UIRender.GetStyle(AppConfig.IS_HD ? "poker_panel_frame_hd" : "poker_panel_frame"); }
    }

    /// <summary>
    /// Each requested part is created over the full local rect, so they overlap and SetState alone
    /// decides which are visible. The control image keeps the local rect's x, y and height but
    /// takes its width from the style's Normal sprite; ShowButton later moves it beside the text.
    /// </summary>
    void CreatePostContent(UINode _group, ButtonType _Type, Action<bool> _OnToggle, string _text, string _toggleText, UIStyle _iconStyle, UIStyle _ControlImageStyle)
    {
        if ((_Type & ButtonType.Icon) != 0)
        {
            m_IconNode = UIImage.Create(this, "icon", RectInLCS, _iconStyle, false);
        }

        if ((_Type & ButtonType.Text) != 0)
        {
            UIStyle style = UIRender.GetStyle(AppConfig.IS_HD ? "poker_panel_button_hd" : "poker_panel_button");
            m_TextNode = UILabel.Create(this, "button", RectInLCS, _text, style, false);
        }

        Rect r = RectInLCS;
        if ((_Type & ButtonType.Toggle) != 0)
        {
            m_ToggleNode = UIToggle.Create(this, "toggle", r, false, _toggleText, UIRender.GetStyle(AppConfig.IS_HD ? "poker_panel_toggle_hd" : "poker_panel_toggle"), _OnToggle);
        }

        if (_ControlImageStyle != null)
        {
            Rect rectForControl = RectInLCS;
            rectForControl.width = _ControlImageStyle.GetSpriteSize(UIStyleStateType.Normal, UISuffix.None).width;

            m_ControlImage = UIImage.Create(this, "control_image", rectForControl, _ControlImageStyle, false);
        }
    }

    /// <summary>
    /// Moves and resizes every child by the same delta the button got. Example: previous
    /// (0,0,100,40), new (10,0,120,40); a child at (0,0,100,40) becomes (10,0,120,40).
    /// </summary>
    protected override void UpdateSizes(UnityEngine.Rect _Prev, UnityEngine.Rect _New)
    {
        foreach (UINode n in GetChilds())
            n.Rect = new Rect(n.Rect.x - _Prev.x + _New.x, n.Rect.y - _Prev.y + _New.y, n.Rect.width - _Prev.width + _New.width, n.Rect.height - _Prev.height + _New.height);
    }

    /// <summary>
    /// Always activates the node; a disabled button shows it at half alpha instead of hiding it.
    /// For a label, the control image goes left of the text: with the text bounding starting at x
    /// 50 and an image 20 wide, x becomes 20, leaving a gap of 10.
    /// </summary>
    void ShowButton(UINode _node, bool enabled)
    {
        if (_node.IsNotNULL())
        {
            _node.gameObject.SetActive(true);
            _node.Alpha = enabled ? 1.0f : 0.5f;
            UILabel l = _node as UILabel;
            if (l.IsNotNULL() && m_ControlImage.IsNotNULL())
            {
                Rect rect = m_ControlImage.Rect;
                rect.x = l.Bounding.xMin - 1.5f * rect.width;
                m_ControlImage.Rect = rect;
            }
        }
    }

    /// <summary>
    /// Deactivates the node's game object only; the node stays in place and ShowButton can bring it
    /// back.
    /// </summary>
    void HideButton(UINode _node)
    {
        if (_node.IsNotNULL())
        {
            _node.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Parts whose flag is clear are hidden, set parts are shown, faded when Disabled is set.
    /// </summary>
    void SetState(ButtonType _Type)
    {
        bool disable = (_Type & ButtonType.Disabled) != 0;

        if ((_Type & ButtonType.Text) == 0)   HideButton(m_TextNode);   else ShowButton(m_TextNode, !disable);
        if ((_Type & ButtonType.Toggle) == 0) HideButton(m_ToggleNode); else ShowButton(m_ToggleNode, !disable);
        if ((_Type & ButtonType.Icon) == 0)   HideButton(m_IconNode);   else ShowButton(m_IconNode, !disable);

        // The control image ignores the part flags and follows only the Disabled bit.
        if (m_ControlImage.IsNotNULL()) m_ControlImage.gameObject.SetActive(!disable);


        // Darkened tints the whole button to 65% grey; any other combination resets the tint to
        // white.
        if ((_Type & ButtonType.Darkened) != 0) Color = new Color(0.65f, 0.65f, 0.65f, 1.0f);
        else                                    Color = Color.white;

        // Condition follows the Disabled bit, and a hover in progress is ended when the button
        // becomes disabled.
        Condition = !disable;

        if (disable) AreaHoverEnded();
    }

    void SetActions(Action _instant, Action<bool> _defered)
    {
        m_InstantAction = _instant;
        m_DeferedAction = _defered;
    }

    /// <summary>
    /// With Toggle set, it flips Toggled and passes the new value to the toggle callback; otherwise
    /// the plain callback runs if one was given. Disabled suppresses both.
    /// </summary>
    void ButtonAction()
    {
        if ((CurrentType & ButtonType.Disabled) == 0)
        {
            if ((CurrentType & ButtonType.Toggle) != 0)
            {
                // The assignment inside the call first writes the flipped state to the toggle
                // node, then the callback receives that same value.
                m_DeferedAction(Toggled = !Toggled);
            }
            else if (m_InstantAction != null)
            {
                m_InstantAction();
            }
        }
    }

    /// <summary>
    /// Text wins when both Text and Toggle bits are set; an icon-only or empty type gives a zero
    /// rect.
    /// </summary>
    public Rect GetBoundingForType(ButtonType _Type)
    {
        if ((_Type & ButtonType.Text) != 0) return m_TextNode.Bounding;
        if ((_Type & ButtonType.Toggle) != 0) return m_ToggleNode.Bounding;

        return new Rect(0, 0, 0, 0);
    }

    /// <summary>
    /// Disabled overrides the request: a disabled button keeps the image hidden even when _Enable
    /// is true.
    /// </summary>
    public void ChangeControlImageState(bool _Enable)
    {
        if (m_ControlImage.IsNotNULL())
        {
            m_ControlImage.gameObject.SetActive(_Enable && (CurrentType & ButtonType.Disabled) == 0);
        }
    }
}
