/*
 * Shows a single popup tip with an optional title, optional text, a background and an optional
 * pointing triangle. Instantiate removes the previous tip before creating a new one at the root,
 * and keeps it in the static instance, so this path holds at most one tip. While alive, the tip is
 * registered as a popup render group. Any touch, input or two-finger gesture dismisses it, and the
 * event is consumed only when it lands inside the tip or the extra use rect. When an observed node
 * is given, the tip also dismisses itself once that node is gone or has moved.
 */
using System;
using UnityEngine;

public class UITip : UINode
{
    public enum TriangleAlign
    {
        Bottom,
        Top
    }

    public static UITip instance { get; private set;}

    public const float TRIANGLE_WIDTH = 34.0f;
    public const float TRIANGLE_HEIGHT = 20.0f;
    public const float TITLE_HEIGHT = 40.0f;

    private Rect m_Rect;
    /// <summary>
    /// Extra local-space area where dismissing touches are consumed as well.
    /// </summary>
    private Rect? m_UseRect;
    private string m_Title;
    private UIStyle m_TitleStyle;
    private string m_Text;
    private UIStyle m_TextStyle;
    /// <summary>
    /// Centre x of the triangle; null means no triangle is drawn.
    /// </summary>
    private float? m_TrianglePosX;
    private UITip.TriangleAlign m_TriangleAlign;

    private UINode m_Observable;
    /// <summary>
    /// World-space position of the observed node at creation, compared against it each frame.
    /// </summary>
    private Vector2 m_ObservablePos;
    bool m_ShouldObserve;

    public static UITip Instantiate(Rect _Rect, Rect? _UseRect = null, string _Title = null, UIStyle _TitleStyle = null,
        string _Text = null, UIStyle _TextStyle = null, float? _TrianglePosX = null,
        UITip.TriangleAlign _TriangleAlign = UITip.TriangleAlign.Bottom, UINode _Observable = null)
    {
        DestroyInstance();
        instance = UITools.CreateObject<UITip>(null, "tip");
        instance.Create(_Rect, _UseRect, _Title, _TitleStyle, _Text, _TextStyle, _TrianglePosX, _TriangleAlign, _Observable);
        return instance;
    }

    public static void DestroyInstance()
    {
        if (instance.IsNotNULL())
        {
            instance.Remove(-1f);
            instance = null;
        }
    }

    /// <summary>
    /// Adds the four event types that OnProcessEvent reacts to, so the tip receives them.
    /// </summary>
    public override UIEventType SupportEvents
    {
        get { return base.SupportEvents | UIEventType.TouchDown | UIEventType.Input | UIEventType.TwoFingerTap | UIEventType.TwoFingerSwipe; }
    }

    bool HasTitle { get { return !string.IsNullOrEmpty(m_Title); } }
    bool HasText { get { return !string.IsNullOrEmpty(m_Text); } }
    /// <summary>
    /// Inner area of the background after its style border. The title and text rects are relative
    /// to this area and start at 0,0.
    /// </summary>
    Rect ContentRect { get { return BgStyle.Border.Remove(m_Rect); } }
    Rect TitleRect { get {
        if (!HasTitle)
        {
            return new Rect();
        }
        else
        {
            return new Rect(0f, 0f, ContentRect.width, TITLE_HEIGHT);
        }
    } }

    Rect TextRect { get {
        if (!HasText)
        {
            return new Rect();
        }
        else
        {
            var cr = ContentRect;
            var tr = TitleRect;
            // Text starts 5 px below the title and takes the remaining content height.
            return new Rect(0f, tr.yMax + 5f, cr.width, cr.height - tr.height - 5f);
        }
    } }

    Vector2 TextRealSize
    {
        get
        {
            if (!HasText)
            {
                return Vector2.zero;
            }
            else
            {
                // Measured with wrapping at the content width; this height decides how far the tip
                // shrinks or grows.
                return TextStyle.CalcSize(m_Text, ContentRect.width, true);
            }
        }
    }

    UIStyle TextStyle { get { return m_TextStyle ?? UIRender.GetStyle("tip_text_default"); } }
    UIStyle BgStyle { get { return UIRender.GetStyle("tip_background"); } }
    UIStyle TitleStyle { get { return m_TitleStyle ?? UIRender.GetStyle("tip_title_default"); } }

    void Update()
    {
        if (m_ShouldObserve)
        {
            // Dismisses as soon as the observed node is destroyed, or its world position differs
            // from the one captured at creation.
            if (m_Observable.IsNULL() || m_Observable.RectInWCS.position != m_ObservablePos)
            {
                UITip.DestroyInstance();
            }
        }
    }

    public override void OnProcessEvent(UIEvent _Event)
    {
        if (_Event.Type == UIEventType.TouchDown ||
            _Event.Type == UIEventType.Input ||
            _Event.Type == UIEventType.TwoFingerTap ||
            _Event.Type == UIEventType.TwoFingerSwipe)
        {
            Vector2 localPos = _Event.GetLocalPosition(transform);
            // The tip is dismissed either way; the event is consumed only when it hits the tip or
            // the use rect.
            if (m_Rect.Contains(localPos) || (m_UseRect.HasValue && m_UseRect.Value.Contains(localPos)))
            {
                UseEvent(_Event);
            }
            UITip.DestroyInstance();
        }
    }

    protected override void DoAwake()
    {
        base.DoAwake();
        // Registers as a popup group over the whole viewport; DoDestroy removes the registration.
        UIRender.RegisterGroup(this, UICamera.viewPort, UIPriority.Popup);
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        UIRender.UnregisterGroup(this);
    }

    private void Create(Rect _Rect, Rect? _UseRect, string _Title, UIStyle _TitleStyle, string _Text, UIStyle _TextStyle,
        float? _TrianglePosX, UITip.TriangleAlign _TriangleAlign, UINode _Observable)
    {
        m_Rect = _Rect;
        m_UseRect = _UseRect;
        m_Title = _Title;
        m_TitleStyle = _TitleStyle;
        m_Text = _Text;
        m_TextStyle = _TextStyle;
        m_TrianglePosX = _TrianglePosX;
        m_TriangleAlign = _TriangleAlign;
        m_Observable = _Observable;
        m_ShouldObserve = m_Observable.IsNotNULL();
        if (m_Observable.IsNotNULL())
        {
            m_ObservablePos = m_Observable.RectInWCS.position;
        }

        // Content is laid out first because the triangle is positioned from the final m_Rect.
        CreateContentRect();
        CreateTriangle();
    }

    private void CreateContentRect()
    {
        // Pushes the tip 10 px inside whichever horizontal viewport edge it touches or crosses.
        // With the viewport starting at 0, a rect at x = -30 moves to x = 10; only the left side
        // is checked when both apply.
        if (m_Rect.xMin <= UICamera.viewPort.xMin)
        {
            m_Rect.x += (UICamera.viewPort.xMin - m_Rect.xMin) + 10f;
        }
        else if (m_Rect.xMax >= UICamera.viewPort.xMax)
        {
            m_Rect.x -= (m_Rect.xMax - UICamera.viewPort.xMax) + 10f;
        }

        if (HasText)
        {
            var textSize = TextRealSize;
            var textRect = TextRect;
            // Reserved text height minus measured text height. Example: 100 reserved and 60
            // measured shrinks the tip by 40; a negative value, when the text is taller, grows the
            // tip.
            var freeSpace = textRect.height - textSize.y;
            m_Rect.height -= freeSpace;
            // For a bottom triangle the y shift keeps yMax fixed, so the triangle edge stays in
            // place; otherwise yMin stays fixed.
            if (m_TriangleAlign == TriangleAlign.Bottom)
            {
                m_Rect.y += freeSpace;
            }
        }

        // Background and content are created after the resize, so they use the final m_Rect.
        UIImage.Create(this, "bg", m_Rect, BgStyle);
        UINode content = UINode.Create(this, "content", ContentRect);

        if (HasTitle)
        {
            UIText.Create(content, "title", TitleRect, m_Title, TitleStyle);
        }

        if (HasText)
        {
            UIText.Create(content, "text", TextRect, m_Text, TextStyle);
        }
    }

    private void CreateTriangle()
    {
        if (!m_TrianglePosX.HasValue)
        {
            return;
        }

        // Builds a new UIStyle from the shared tip_triangle style before setting its reflection.
        UIStyle style = new UIStyle(UIRender.GetStyle("tip_triangle"));
        Rect rect;
        switch (m_TriangleAlign)
        {
            case UITip.TriangleAlign.Top:
                style.StateNormal.ReflectType = UIReflectType.None;
                // Centred on m_TrianglePosX (34/2 is half of TRIANGLE_WIDTH) and spanning from
                // yMin - 8 to yMin + 12.
                rect = new Rect(m_TrianglePosX.Value - 34.0f / 2.0f, m_Rect.yMin - TRIANGLE_HEIGHT + 12, TRIANGLE_WIDTH, TRIANGLE_HEIGHT);
                break;
            case UITip.TriangleAlign.Bottom:
            default:
                style.StateNormal.ReflectType = UIReflectType.Vertical;
                // Mirrored vertically and spanning from yMax - 28 to yMax - 8.
                rect = new Rect(m_TrianglePosX.Value - 34.0f / 2.0f, m_Rect.yMax - 28, TRIANGLE_WIDTH, TRIANGLE_HEIGHT);
                break;
        }
        UIImage.Create(this, "triangle", rect, style);
    }
}
