/*
 * Shows a small badge with a number over a styled image, anchored at a point and sized to fit its
 * text. The static Create wraps an int getter so that zero becomes null, and the private Create
 * builds the image and text children. Update polls the getter, recomputes the rect and hides both
 * children when the string is null or empty. UpdateSizes keeps both children at the node's local
 * rect.
 */
using System;
using UnityEngine;

public class UILabelInCircle : UINode
{
    #region variables
    private Func<string> m_GetValue;

    private UIStyle m_Style;
    private Vector2 m_Pivot;
    private Vector2 m_Position;

    private UIText m_Text;
    private UIImage m_Image;
    private float m_CustomScale;
    #endregion variables

    public UILabelInCircle() { }

    /// <summary>
    /// Base badge height, 16 in HD and 28 otherwise; _Height is divided by it to get the scale.
    /// </summary>
    private float DefaultHeight
    {
        get
        {
            return AppConfig.IS_HD ? 16 : 28;
        }
    }

    public static UILabelInCircle Create(UINode _Group, string _ID, Vector2 _Position, Func<int> _GetValue,
        TextAnchor _Alignment = TextAnchor.MiddleRight, UIStyle _Style = null, float _Height = -1f)
    {
        UILabelInCircle temp = UITools.CreateObject<UILabelInCircle>(_Group, _ID);
        temp.Create(_Position, _Alignment, ConvertCountToString(_GetValue), _Style, _Height);
        return temp;
    }

    private void Update()
    {
        if (m_GetValue == null)
        {
            return;
        }
        string value = m_GetValue();
        // Reacts only when the string changes; the Rect is reassigned from CalcRect so the badge
        // width follows the new text.
        if (m_Text.Text != value)
        {
            Rect = CalcRect(value);
            m_Text.Text = value;
            SetVisibility(!String.IsNullOrEmpty(m_Text.Text));
        }
    }

    private void SetVisibility(bool _Visible)
    {
        if (m_Text.IsNotNULL())
        {
            m_Text.gameObject.SetActive(_Visible);
        }
        if (m_Image.IsNotNULL())
        {
            m_Image.gameObject.SetActive(_Visible);
        }
    }

    private void Create(Vector2 _Position, TextAnchor _Alignment, Func<string> _GetValue, UIStyle _Style, float _Height)
    {
        // A non-positive _Height keeps the scale at 1. Otherwise, e.g. _Height 14 on non-HD gives
        // 14 / 28 = 0.5, which halves both the font size and the rect.
        m_CustomScale = _Height <= 0f ? 1f : _Height / DefaultHeight;
        m_GetValue = _GetValue;
        m_Style = _Style ?? (AppConfig.IS_HD ? UIRender.GetStyle("menu_badge_hd") : UIRender.GetStyle("menu_badge"));
        m_Pivot = GetPivot(_Alignment);
        m_Position = _Position;
        string text = _GetValue();

        base.Create(CalcRect(text));
        
        // Clears any children before creating the image and the text, which both get the full
        // local rect and the same, possibly scaled, style.
        RemoveAllNodes();
        UIStyle style = GetFontStyle();
        m_Image = UIImage.Create(this, "image", RectInLCS, style);
        m_Text = UIText.Create(this, "text", RectInLCS, text, style);
        if (AppConfig.IS_HD)
        {
            m_Image.DisablePixelPerfect();
            m_Text.DisablePixelPerfect();
        }
        SetVisibility(!String.IsNullOrEmpty(m_Text.Text));
        IgnoreEvents = true;
    }

    private UIStyle GetFontStyle()
    {
        UIStyle style = m_Style;
        // A copy is made only when scaled, so m_Style itself is not altered. The font size is
        // rounded, e.g. 20 * 0.5 = 10.
        if (!Mathf.Approximately(1f, m_CustomScale))
        {
            style = new UIStyle(m_Style);
            style.FontSize = Mathf.RoundToInt(m_Style.FontSize * m_CustomScale);
        }
        return style;
    }

    /// <summary>
    /// Width is the text width but at least 16 (6 in HD); width and height are then scaled and
    /// rounded up. The rect is placed so the pivot fraction of it lands on m_Position. Example
    /// (non-HD, scale 1, MiddleRight pivot (1, 0.5), text width 10): width 16 and height 28, so the
    /// rect starts at position.x - 16 and position.y - 14 before padding.
    /// </summary>
    private Rect CalcRect(string _Text)
    {
        float minWidth = AppConfig.IS_HD ? 6 : 16;
        float height = DefaultHeight;
        float width = Mathf.Max(minWidth, m_Style.CalcWidth(_Text));
        width = Mathf.CeilToInt(width * m_CustomScale);
        height = Mathf.CeilToInt(height * m_CustomScale);
        return m_Style.AddPaddingToRect(new Rect(m_Position.x - width * m_Pivot.x, m_Position.y - height * m_Pivot.y, width, height), UIStyleStateType.Normal);
    }

    private Vector2 GetPivot(TextAnchor _Alignment)
    {
        // Maps the anchor to fractions of width and height: Upper rows give y 0 and Lower rows y
        // 1. Any other value falls back to the centre.
        switch (_Alignment)
        {
            case TextAnchor.UpperLeft:
                return new Vector2(0f, 0f);
            case TextAnchor.UpperCenter:
                return new Vector2(0.5f, 0f);
            case TextAnchor.UpperRight:
                return new Vector2(1f, 0f);
            case TextAnchor.MiddleLeft:
                return new Vector2(0f, 0.5f);
            case TextAnchor.MiddleCenter:
                return new Vector2(0.5f, 0.5f);
            case TextAnchor.MiddleRight:
                return new Vector2(1f, 0.5f);
            case TextAnchor.LowerLeft:
                return new Vector2(0f, 1f);
            case TextAnchor.LowerCenter:
                return new Vector2(0.5f, 1f);
            case TextAnchor.LowerRight:
                return new Vector2(1f, 1f);
        }
        return new Vector2(0.5f, 0.5f);
    }

    private static Func<string> ConvertCountToString(Func<int> _GetValue)
    {
        // A null getter and a count of zero both yield null, so a zero count hides the badge.
        return () =>
        {
            if (_GetValue != null)
            {
                int result = _GetValue();
                if (result != 0)
                {
                    return result.ToString();
                }
            }
            return null;
        };
    }

    protected override void UpdateSizes(Rect _Prev, Rect _New)
    {
        base.UpdateSizes(_Prev, _New);
        if (m_Text.IsNotNULL())
        {
            m_Text.Rect = RectInLCS;
        }
        if (m_Image.IsNotNULL())
        {
            m_Image.Rect = RectInLCS;
        }
    }
}
