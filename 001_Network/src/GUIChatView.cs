/*
 * Shows one chat message as a timed, fading speech balloon over a table. ProcessMessage stores the
 * incoming text and, unless chat blocking is on, records the start time and calls BuildMessage,
 * which sets a lifetime and activates the view. Activation builds a child window holding left and
 * right backgrounds, a message button that hides the balloon, and, for other players' messages, a
 * divider and a reply button. Update fades the window's alpha in and out and deactivates it once
 * the lifetime has passed. Create must run first, since it stores the table and subscribes to
 * camera view changes, which hide the balloon.
 */
using System;
using UnityEngine;

public abstract class GUIChatView : UINode
{
    /// <summary>
    /// Length of both the fade-in and the fade-out, in seconds.
    /// </summary>
    private const float NOTIFICATION_ANIM_TIME  =  0.2f;
    private const float NOTIFICATION_LIFE_TIME  =  3.6f;
    /// <summary>
    /// Returned as the minimum left and right widths when the matching style is null.
    /// </summary>
    private const float DEFAULT_MAX_LEFT_PART_WIDTH   =  20f;
    private const float DEFAULT_MAX_RIGHT_PART_WIDTH  =  60f;

    private Vector2 m_Position;
    private float m_ArrowOffset;
    private float m_StartTime;
    private float m_LifeTime;
    private bool m_Active;
    private UINode m_Window;

    private UIImage m_BackgroundRight;
    private UIImage m_BackgroundLeft;

    protected Table m_Table;
    protected string m_Message;
    protected ChatText m_ChatText;

    #region drawing settings
    protected abstract UIStyle LeftStyle { get; }
    protected abstract UIStyle RightStyle { get; }

    protected abstract UIStyle GetTextStyle(string _Text);
    #endregion

    private Rect m_WindowRect = new Rect();

    protected GUIChatView()
    {
    }

    public bool Active
    {
        get
        {
            return m_Active;
        }

        set
        {
            // Repeated sets with the same value neither rebuild nor remove the window.
            if (value == m_Active)
            {
                return;
            }

            m_Active = value;
            if (m_Active)
            {
                // If a window already exists, activation is only logged: m_Active stays true and
                // no second window is built.
                if(ExtensionUINode.IsNotNULL(m_Window))
                {
                    Print.LogError("m_Window should be null!");
                    return;
                }
                m_Window = Create(this, "window", new Rect(0, 0, WindowRect.width, WindowRect.height));

                m_BackgroundLeft  = UIImage.Create(m_Window, "message_left_bg",  LeftRect, LeftStyle);
                m_BackgroundRight = UIImage.Create(m_Window, "message_right_bg", RightRect, RightStyle);

                UIButton.Create(m_Window, "message", ButtonRect, m_Message, GetTextStyle(m_Message), Hide);

                if (ReplyEnabled)
                {
                    UIImage.Create(m_Window, "divider", ReplyButtonDividerRect, DividerStyle);
                    // The reply button fills the reply strip shrunk by its style padding.
                    UIButton.Create(m_Window, "reply", ReplyButtonStyle.Padding.Remove(ReplyButtonRect), string.Empty, ReplyButtonStyle, Reply);
                }
            }
            else
            {
                if(ExtensionUINode.IsNULL(m_Window))
                {
                    Print.LogError("m_Window shouldnt be null!");
                    return;
                }
                m_Window.Remove();
            }
        }
    }

    /// <summary>
    /// Alpha ramp from 0 to 1. With start 10 and lifetime 4, it is 0.5 at 10.1, then 1 from 10.2 to
    /// 13.8, then (14 - 13.9) / 0.2 = 0.5 at 13.9.
    /// </summary>
    private float ViewValue
    {
        get
        {
            float val = 1;
            if (Time.time < m_StartTime + NOTIFICATION_ANIM_TIME)
            {
                val = Mathf.Clamp01((Time.time - m_StartTime) / NOTIFICATION_ANIM_TIME);
            }
            else if (Time.time > m_StartTime + m_LifeTime - NOTIFICATION_ANIM_TIME)
            {
                val = Mathf.Clamp01((m_StartTime + m_LifeTime - Time.time) / NOTIFICATION_ANIM_TIME);
            }

            return val;
        }
    }

    #region dynamic rects
    /// <summary>
    /// Right part of chat baloon with tail over nickname
    /// </summary>
    private Rect RightRect
    {
        get
        {
            // The right part runs from ArrowOffset to the window's right edge, so together with
            // LeftRect it covers the full width.
            return new Rect(ArrowOffset, 0, WindowRect.width - ArrowOffset, WindowRect.height);
        }
    }

    private Rect LeftRect
    {
        get
        {
            return new Rect(0, 0, ArrowOffset, WindowRect.height);
        }
    }

    protected Rect ButtonRect
    {
        get
        {
            // The message button takes the width left after the reply strip and shifts right when
            // that strip is on the left.
            return new Rect(LeftReplyButton ? ReplyWidth : 0, 0, WindowRect.width - ReplyWidth, WindowRect.height);
        }
    }

    protected Rect ReplyButtonRect
    {
        get
        {
            return new Rect(LeftReplyButton ? 0 : WindowRect.width - ReplyWidth, 0, ReplyWidth, WindowRect.height);
        }
    }

    protected Rect ReplyButtonDividerRect
    {
        get
        {
            // The divider sits on the edge between the message and the reply strip, inset
            // vertically by the divider padding.
            return new Rect(LeftReplyButton ? ButtonRect.x : ButtonRect.xMax,
                ButtonRect.y + DividerStyle.Padding.top, DividerStyle.SpriteSize.width, WindowRect.height - DividerStyle.Padding.vertical);
        }
    }

    protected float ReplyWidth
    {
        get
        {
            return ReplyEnabled ? 48.0f : 0.0f;
        }
    }
    #endregion

    #region params
    private float MinLeftWidth
    {
        get
        {
            if(LeftStyle != null)
            {
                // The left part must fit both style borders plus one pixel, and the reply strip
                // when it is on the left. For example, borders of 8 and 8 give 17, but a left
                // reply strip raises this to 48.
                return Mathf.Max(LeftStyle.Border.left + LeftStyle.Border.right + 1.0f, (LeftReplyButton ? ReplyWidth : 0.0f));
            }

            return DEFAULT_MAX_LEFT_PART_WIDTH;
        }
    }

    private float MinRightWidth
    {
        get
        {
            if (RightStyle != null)
            {
                return Mathf.Max(RightStyle.Border.left + RightStyle.Border.right + 1.0f, LeftReplyButton ? 0.0f : ReplyWidth);
            }

            return DEFAULT_MAX_RIGHT_PART_WIDTH;
        }
    }

    protected float ArrowOffset
    {
        get
        {
            return m_ArrowOffset;
        }

        set
        {
            // Values below MinLeftWidth are clamped up to it, and the layout is redone only when
            // the stored value changes.
            float newValue = value > MinLeftWidth ? value : MinLeftWidth;
            if (newValue != m_ArrowOffset)
            {
                m_ArrowOffset = newValue;
                UpdateRects();
            }
        }
    }

    protected Rect WindowRect
    {
        get
        {
            return m_WindowRect;
        }

        set
        {
            m_WindowRect = value;

            // The width is raised to at least the sum of both minimums so each half can draw its
            // borders; the height is kept as given.
            float minBallonWidth = MinLeftWidth + MinRightWidth;
            m_WindowRect.width = m_WindowRect.width > minBallonWidth ? m_WindowRect.width : minBallonWidth;

            UpdateRects();
        }
    }

    protected Rect WindowRectInWCS
    {
        get
        {
            return ExtensionUINode.IsNotNULL(m_Window) ? m_Window.RectInWCS : new Rect(0, 0, 0, 0);
        }
    }

    #region replay settings
    protected virtual UIStyle ReplyButtonStyle
    {
        get
        {
            return UIRender.GetStyle("game_chat_reply_button_top_right");
        }
    }

    protected virtual UIStyle DividerStyle
    {
        get
        {
            return UIRender.GetStyle("game_chat_divider_top");
        }
    }

    protected virtual bool LeftReplyButton
    {
        get
        {
            return false;
        }
    }

    protected bool ReplyEnabled
    {
        get
        {
            // Replies are offered only for messages from other players.
            return m_ChatText != null && m_ChatText.PlayerID != Account.instance.ID;
        }
    }
    #endregion
    #endregion

    #region virtual methods
    public virtual void Create(Table _Table)
    {
        // The node starts with zero size; setting WindowRect sizes it later.
        base.Create(new Rect(0, 0, 0, 0));
        m_Table = _Table;
        SubscribeForCameraEvents();
    }

    #region app life cycle events
    
    private void SubscribeForCameraEvents()
    {
        m_Table.GUICamera.StartChangeView += OnStartChangeView;
    }

    private void UnsubscribeForCameraEvents()
    {
        m_Table.GUICamera.StartChangeView -= OnStartChangeView;
    }
    
    #endregion

    protected virtual void Update()
    {
        // Nothing happens until Create has stored a table.
        if(ExtensionUINode.IsNULL(m_Table))
        {
            return;
        }
        // Past the lifetime the view is switched off, which removes the window; later calls hit
        // the Active setter's equality guard.
        if (Time.time > m_StartTime + m_LifeTime)
        {
            Active = false;
        }

        if (ExtensionUINode.IsNotNULL(m_Window))
        {
            Color color = m_Window.Color;
            color.a = ViewValue;
            m_Window.Color = color;
        }
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        // Detaches the camera handler subscribed in Create.
        UnsubscribeForCameraEvents();
    }

    public virtual void ProcessMessage(ChatText _Text)
    {
        m_ChatText = _Text;

        // With chat blocking on, the text is still stored but no balloon is shown.
        if(m_ChatText != null && !Account.instance.EnableBlockChat)
        {
            m_StartTime = Time.time;
            BuildMessage();
        }
    }

    protected virtual void BuildMessage()
    {
        // m_Message must be set before this runs. For 100 characters: max(3.6, 5.0) + 0.4 = 5.4 s;
        // for 20 characters: 3.6 + 0.4 = 4.0 s.
        m_LifeTime = Mathf.Max(NOTIFICATION_LIFE_TIME, m_Message.Length * 0.05f) + 0.4f;
        Active = true;
    }
    #endregion

    #region event handlers
    public void Hide()
    {
        // The lifetime is measured from the original start time. A balloon already shown longer
        // than 0.2 s gets alpha 0 and is deactivated on the next Update, without a gradual fade.
        m_LifeTime = NOTIFICATION_ANIM_TIME;
    }

    private void OnStartChangeView(Enum _View)
    {
        Hide();
    }
    #endregion

    private void UpdateRects()
    {
        // Keeps the node's current position but takes its size from WindowRect.
        Rect = new Rect(Rect.x, Rect.y, WindowRect.width, WindowRect.height);

        if (ExtensionUINode.IsNotNULL(m_Window))
        {
            m_Window.Rect = new Rect(0, 0, WindowRect.width, WindowRect.height);
        }
        if (ExtensionUINode.IsNotNULL(m_BackgroundRight))
        {
            m_BackgroundRight.Rect = RightRect;
        }
        if (ExtensionUINode.IsNotNULL(m_BackgroundLeft))
        {
            m_BackgroundLeft.Rect = LeftRect;
        }
    }

    protected Vector2 CalcBaloonSize(string _Message, float _MaxWidth)
    {
        UIStyle textStyle = GetTextStyle(_Message);
        // The text is measured within the width left after the reply strip and the horizontal text
        // padding, then converted to screen size.
        Vector2 result = textStyle.CalcScreenSize(textStyle.CalcSize(_Message, _MaxWidth - ReplyWidth - textStyle.Padding.left - textStyle.Padding.right));
        // UP: Max size because short message looks better.
        result.x = Mathf.Max(result.x, 50) + ReplyWidth;
        return result;
    }

    protected void Reply()
    {
        if (ExtensionUINode.IsNotNULL(m_Table) && ReplyEnabled)
        {
            // Opens the table's chat prefilled with the sender's nick and a comma, then hides the
            // balloon.
            string mention = m_ChatText.Nick + ", ";
            m_Table.OpenChat(mention);
            Hide();
        }
    }
}
