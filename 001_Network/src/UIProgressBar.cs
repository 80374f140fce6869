/*
 * Horizontal bar with a background image and a fill image. The fill width is minWidth + progress ×
 * (full width − minWidth); for example, width 200, minWidth 20 and progress 0.5 give 110. The
 * Progress setter clamps to 0..1 and resizes the fill only when the clamped value changes.
 */
using UnityEngine;

public class UIProgressBar : UINode
{
    private float m_Progress;
    private float m_MinWidth;

    private Rect m_MaxRect;
    private UINode m_Image;

    public static UIProgressBar Create(UINode _Group, string _ID, Rect _Rect, float _Progress, float _MinWidth = 0f)
    {
        var _Bar = UITools.CreateObject<UIProgressBar>(_Group, _ID);
        _Bar.Create(_Rect, _Progress, _MinWidth);
        return _Bar;
    }

    public static UIProgressBar Create(UINode _Group, string _ID, Rect _Rect, float _Progress, UIStyle _ProgressStyle,
                                       UIStyle _BackgroundStyle, float _MinWidth = 0f)
    {
        var _Bar = UITools.CreateObject<UIProgressBar>(_Group, _ID);
        _Bar.Create(_Rect, _Progress, _MinWidth, _ProgressStyle, _BackgroundStyle);
        return _Bar;
    }

    public float Progress
    {
        get { return m_Progress; }
        set
        {
            var _ClampedValue = Mathf.Clamp01(value);
            if (!Mathf.Approximately(m_Progress, _ClampedValue))
            {
                m_Image.Rect = GetProgressRect(m_Progress = _ClampedValue);
            }
        }
    }

    public float ProgressWidth
    {
        get { return m_Image.Rect.width; }
    }

    private void Create(Rect _Rect, float _Progress, float _MinWidth = 0f, UIStyle _ProgressStyle = null, UIStyle _BackgroundStyle = null)
    {
        base.Create(_Rect);

        m_MinWidth = _MinWidth;

        m_Progress = _Progress;

        // A null style falls back to the quest progress styles.
        var _BGStyle = _BackgroundStyle ?? UIRender.GetStyle("dialog_quests_progress_bg");
        var _BarStyle = _ProgressStyle ?? UIRender.GetStyle("dialog_quests_progress");
        var _StyleSpriteSize = _BarStyle.GetSpriteSize();

        // Full-width track using the fill sprite's height, centred vertically in the node.
        m_MaxRect = new Rect(0, (RectInLCS.height - _StyleSpriteSize.height) / 2, RectInLCS.width, _StyleSpriteSize.height);

        UIImage.Create(this, "progress_bg", m_MaxRect, _BGStyle);
        m_Image = UIImage.Create(this, "progress", GetProgressRect(_Progress), _BarStyle);
    }

    private Rect GetProgressRect(float _Progress)
    {
        // The progress is clamped here too, so a value passed straight to Create still stays
        // inside the track.
        return new Rect(m_MaxRect.x, m_MaxRect.y, m_MinWidth + Mathf.Clamp01(_Progress) * (m_MaxRect.width - m_MinWidth), m_MaxRect.height);
    }
}
