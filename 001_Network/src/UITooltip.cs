/*
 * Builds a timed tooltip with a title, a two-piece background and caller-built content, positioned
 * against a point either from the right or from below. Create first lays out at viewport size and
 * asks the content callback to fill a 250-wide area and report the rect it used. It then pads that
 * rect, places it against the point and lays the node out again at that size. The two background
 * pieces are sized through CalculatePartsRelativeSize, and the content is shifted back on screen
 * by OutOfScreenOffset. The tooltip lives 10 seconds, fades during its last second and removes
 * itself; tapping it or calling Disappear cuts the remaining time to at most one second.
 */
using UnityEngine;

[AddComponentMenu("GUI/Scripts/Tooltip")]
public class UITooltip : UINode
{
    /// <summary>
    /// Fills the given group within the given bounds and returns the rect the content actually
    /// occupies, which becomes the tooltip size before padding.
    /// </summary>
    public delegate Rect CreateContentMethod(UINode _Group, Rect _Rect);

    public enum TooltipType
    {
        RIGHT,
        BOTTOM
    }

    const float LIFE_TIME = 10f;
    const float ARROW_SCALE = 1.5f;

    /// <summary>
    /// Set first in Create because the style names and the padding depend on it.
    /// </summary>
    TooltipType m_Type;
    /// <summary>
    /// Time at which the tooltip is removed; its last second drives the fade.
    /// </summary>
    float m_MsgTime;

    public static UITooltip Create(UINode _Group, string _ID, Vector2 _PointCoordinates, string _Title, TooltipType _Type, CreateContentMethod _Content)
    {
        UITooltip result = UITools.CreateObject<UITooltip>(_Group, _ID);
        result.Create(_PointCoordinates, _Title, _Type, _Content);
        return result;
    }

    public static CreateContentMethod Text( string _ContentText )
    {
        return (_TooltipNode, _TooltipRect) =>
        {
            UIStyle textStyle = MessageStyle;
            Vector2 textsSize = textStyle.CalcSize(_ContentText, _TooltipRect.width, true);
            // The width is the measured text width capped at the available width, so short texts
            // give narrow tooltips.
            Rect textRect = new Rect(0, 0, Mathf.Min(textsSize.x, _TooltipRect.width), textsSize.y);
            UIText.Create(_TooltipNode, "text", textRect, _ContentText, textStyle);
            return textRect;
        };
    }

    public static CreateContentMethod TextAndImage(string _ContentText, UIStyle _ContentImage)
    {
        return (_TooltipNode, _TooltipRect) =>
        {
            UIStyle textStyle = MessageStyle;
            Vector2 resultSize = textStyle.CalcSize(_ContentText, _TooltipRect.width, true);
            // Width is the wider of the text and the image, capped at the available width, and
            // height adds a 5 px gap plus the image. Example: 120x40 text and an 80x30 image
            // within 250 give a 120x75 rect, with the image at y 45 stretched to 120 wide.
            resultSize.x = Mathf.Min(Mathf.Max(resultSize.x, _ContentImage.SpriteSize.width), _TooltipRect.width);
            resultSize.y = resultSize.y + _ContentImage.SpriteSize.height + 5;

            Rect textRect = new Rect(0, 0, resultSize.x, resultSize.y - 5 - _ContentImage.SpriteSize.height);
            UIText.Create(_TooltipNode, "text", textRect, _ContentText, textStyle);

            Rect imageRect = new Rect(0, resultSize.y - _ContentImage.SpriteSize.height, resultSize.x, _ContentImage.SpriteSize.height);
            UIImage.Create(_TooltipNode, "image", imageRect, _ContentImage);

            Rect totalRect = new Rect(0, 0, resultSize.x, resultSize.y);
            return totalRect;
        };
    }

    static UIStyle MessageStyle { get { return AppConfig.IS_HD ? UIRender.GetStyle("tooltip_message_hd") : UIRender.GetStyle("tooltip_message"); } }

    private float ShowTimeLeft 
    {
        // Seconds left, clamped to 0..1, so the value stays at 1 until the last second and then
        // counts down to 0.
        get { return Mathf.Clamp01(m_MsgTime - Time.time); }
    }

    private Vector2 OutOfScreenOffset
    {
        get 
        {
            // Push needed to the right when the node starts left of 0, and upward in y when its
            // bottom passes UICamera.height. Both are zero when the node is already inside.
            float outOfScreenOffsetX = transform.localPosition.x;
            outOfScreenOffsetX = outOfScreenOffsetX < 0 ? Mathf.Abs(outOfScreenOffsetX) : 0;

            float outOfScreenOffsetY = UICamera.height - (transform.localPosition.y + RectInLCS.height);
            outOfScreenOffsetY = outOfScreenOffsetY < 0 ? Mathf.Abs(outOfScreenOffsetY) : 0;

            return new Vector2(outOfScreenOffsetX, outOfScreenOffsetY);
        }
    }

    void Update()
    {
        float timeLeft = ShowTimeLeft;
        if (timeLeft == 0f)
        {
            // Removal and the colour assignment below both run in the same frame the time reaches
            // zero.
            Remove(-1f);
        }

        // Alpha follows the clamped time left, so the tooltip fades linearly over its final
        // second.
        Color = new Color(1f, 1f, 1f, timeLeft);
    }

    public void Disappear()
    {
        const float secondsBeforeDis = 1f;

        // Only ever shortens the time: with 5 s left it drops to 1 s, while a tooltip that is
        // already fading keeps its shorter time.
        if (ShowTimeLeft >= secondsBeforeDis)
        {
            m_MsgTime = Time.time + secondsBeforeDis;
        }
    }

    protected override void DoAwake()
    {
        base.DoAwake();
        // The lifetime starts counting when the node awakes.
        m_MsgTime = Time.time + LIFE_TIME;
    }

    #region Private Methods

    public void Create(Vector2 _Coord, string _Title, TooltipType _Type, CreateContentMethod _Content)
    {
        m_Type = _Type;

        // Temporary full-viewport layout, so the child nodes can be created before the real size
        // is known.
        base.Create(UICamera.viewPort);

        UINode background = UINode.Create(this, "background", RectInLCS);
        UINode content = UINode.Create(this, "content", RectInLCS);
        // Full-size invisible button. Because ShowTimeLeft never exceeds 1, a tap with 8 s left
        // leaves 1 s, which starts the fade.
        UINode button = UIButton.Create(this, "button", RectInLCS, string.Empty, UIStyle.none, () => { m_MsgTime = Mathf.Min(m_MsgTime, Time.time + ShowTimeLeft); }, null );

        // The content gets 250 px of width and the viewport height, and the node is then laid out
        // again around the padded, positioned result.
        base.Create(Content2Rect(_Content(content, new Rect(0, 0, 250, RectInLCS.height)), _Coord, _Type));

        UIStyle firstPartStyle = FirstPartStyle;
        UIStyle secondPartStyle = SecondPartStyle;
        
        background.Rect = RectInLCS;
        // The content sits inside the padding and is shifted by the off-screen push. The
        // background node itself is not shifted, but its images use parentPlace, which carries the
        // same shift.
        content.Rect = Padding.Remove(RectInLCS);
        content.Rect = new Rect(content.Rect.x + OutOfScreenOffset.x,
                                content.Rect.y - OutOfScreenOffset.y,
                                content.Rect.width, content.Rect.height);

        button.Rect = RectInLCS;

        Rect parentPlace = new Rect(RectInLCS.x + OutOfScreenOffset.x,
                                    RectInLCS.y - OutOfScreenOffset.y,
                                    RectInLCS.width, RectInLCS.height);
        if (_Type == TooltipType.BOTTOM)
        {
            // Splits the width into a left piece in the first style and a right piece in the
            // second. Example: a 10-wide second sprite gives k = 4/3, so in a 200-wide tooltip
            // with no push the right piece is 200*0.5*4/3 - 7 ≈ 126 and the left piece 74. A push
            // to the right widens the right piece by the same amount.
            Vector2 size = CalculatePartsRelativeSize(30, 10, secondPartStyle.SpriteSize.width);
            float prefferedSize = parentPlace.width * 0.5f * size.x + OutOfScreenOffset.x - 7f;
            float secondSize = parentPlace.width - prefferedSize;

            Rect res1 = new Rect(parentPlace.x, parentPlace.y, secondSize, parentPlace.height);
            Rect res2 = new Rect(parentPlace.x + secondSize, parentPlace.y, prefferedSize, parentPlace.height);

            UIImage.Create(background, "tooltip_left", res1, firstPartStyle);
            UIImage.Create(background, "tooltip_right", res2, secondPartStyle);
        }
        else if (_Type == TooltipType.RIGHT)
        {
            // Same split done vertically with 41, 9 and the second sprite's height: the top piece
            // is height*0.5*k + 6 and the bottom piece takes the rest.
            Vector2 size = CalculatePartsRelativeSize(41, 9, secondPartStyle.SpriteSize.height);
            float prefferedSize = parentPlace.height * 0.5f * size.x + 6f;
            float secondSize = parentPlace.height - prefferedSize;

            Rect res1 = new Rect(parentPlace.x, parentPlace.y, parentPlace.width, prefferedSize);
            Rect res2 = new Rect(parentPlace.x, parentPlace.y + prefferedSize, parentPlace.width, secondSize);

            UIImage.Create(background, "tooltip_top", res1, firstPartStyle);
            UIImage.Create(background, "tooltip_bottom", res2, secondPartStyle);
        }

        Rect titlePlace = parentPlace;
        if (_Type == TooltipType.RIGHT)
        {
            // The title moves 15 px left for right-type tooltips.
            titlePlace.x -= 15;
        }
        UIText.Create(background, "title", titlePlace, _Title, AppConfig.IS_HD ? UIRender.GetStyle("tooltip_title_hd") : UIRender.GetStyle("tooltip_title"));
    }

    /// <summary>
    /// Returns k and 1/k, where k = (|A - B| + A) / A, A is the first offset and B is the second
    /// offset plus the second part's size. For example, k is 2 when B = 2A and 1 when B = A; the
    /// callers use only k.
    /// </summary>
    private Vector2 CalculatePartsRelativeSize(float _FirstPartBeforeArrowOffset,
                                               float _FirstPartAfterArrowOffset, float _SecondPartSize)
    {
        float PartA = _FirstPartBeforeArrowOffset;
        float PartB = _FirstPartAfterArrowOffset + _SecondPartSize;
        float Center = Mathf.Abs(PartA - PartB) + PartA;
        float k = Center / PartA;
        return new Vector2(k, 1.0f / k);
    }

    private Rect Content2Rect(Rect _Content, Vector2 _Coord, TooltipType _Type)
    {
        // Pads the content and centres it on the point. For BOTTOM it then moves the rect so its
        // yMax equals the point's y and shifts it 21 px in x; for RIGHT its xMax equals the
        // point's x and it shifts +18 in y.
        Rect result = Padding.Add(_Content);
        result.center = _Coord;
        if (_Type == TooltipType.BOTTOM)
        {
            result.center = new Vector2(result.center.x + ArrowSize.x, result.center.y - result.height * 0.5f);
        }
        else if (_Type == TooltipType.RIGHT)
        {
            result.center = new Vector2(result.center.x - result.width * 0.5f, result.center.y + ArrowSize.y);
        }
        return result;
    }

    private Vector2 GetPivot(Rect _Rect, TooltipType _Type)
    {
        if (_Type == TooltipType.BOTTOM)
        {
            return new Vector2(_Rect.xMin + ArrowOffset.x, _Rect.yMax + ArrowOffset.y);
        }
        else if (_Type == TooltipType.RIGHT)
        {
            return new Vector2(_Rect.xMax + ArrowOffset.x, _Rect.yMin + ArrowOffset.y);
        }
        return Vector2.zero;
    }

    private Vector2 ArrowOffset
    {
        get
        {
            if (m_Type == TooltipType.BOTTOM) return new Vector2(30, 0);
            else if (m_Type == TooltipType.RIGHT) return new Vector2(0, 41);
            return Vector2.zero;
        }
    }

    Vector2 ArrowSize { get { return new Vector2(21, 18); }}

    private UIStyle FirstPartStyle { get { return UIRender.GetStyle(string.Format(BaseStyleName, "1")); } }
    private UIStyle SecondPartStyle { get { return UIRender.GetStyle(string.Format(BaseStyleName, "2")); } }

    private string BaseStyleName
    {
        get 
        {
            // The {0} slot takes "1" or "2" to name the two background pieces; other types yield
            // an empty name.
            if (m_Type == TooltipType.BOTTOM) { return "tooltip_bottom_{0}"; }
            else if (m_Type == TooltipType.RIGHT) { return "tooltip_right_{0}"; }
            return string.Empty;
        }
    }

    /// <summary>
    /// Takes the larger padding of the two background pieces on each side, so the content clears
    /// both.
    /// </summary>
    private RectOffset Padding
    {
        get
        {
            var p1 = FirstPartStyle.Padding;
            var p2 = SecondPartStyle.Padding;
            var p = new RectOffset(Mathf.Max(p1.left, p2.left), Mathf.Max(p1.right, p2.right),
                                   Mathf.Max(p1.top, p2.top), Mathf.Max(p1.bottom, p2.bottom));
            return p;
        }
    }

    #endregion
}
