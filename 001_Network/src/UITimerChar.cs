/*
 * Draws one decimal digit as a top half and a bottom half, and shows changes as a two-step flip.
 * Three TimerCharHunk wrappers share the same style lists and each holds up to two half images: a
 * static bottom half, a "new" group with the new top and a hidden animating bottom, and a hidden
 * animating top. UpdateValue either switches every half at once or starts a coroutine that
 * collapses the old top and then expands the new bottom. Only after that does the coroutine move
 * the static halves and m_Value to the new digit. Styles are picked by indexing the lists with the
 * digit, and Create uses index 0, so both lists must be non-empty.
 */
using System;
using UnityEngine;
using System.Collections;

public class UITimerChar : UINode
{
    /// <summary>
    /// Pairs an optional top half and bottom half image with a digit, and switches their styles
    /// whenever that digit changes.
    /// </summary>
    class TimerCharHunk
    {
        private UIImage m_TopGroup;
        private UIImage m_BottomGroup;
        private byte m_Value;
        private float m_Offset;

        private System.Collections.Generic.List<UIStyle> m_BottomStyles;
        private System.Collections.Generic.List<UIStyle> m_TopStyles;

        public TimerCharHunk(UIImage _TopGroup, UIImage _BottomGroup, byte _Value, float _Offset,
            System.Collections.Generic.List<UIStyle> _BottomStyles, System.Collections.Generic.List<UIStyle> _TopStyles)
        {
            m_TopGroup = _TopGroup;
            m_BottomGroup = _BottomGroup;
            m_Value = _Value;
            m_Offset = _Offset;

            m_BottomStyles = _BottomStyles;
            m_TopStyles = _TopStyles;
        }

        public UIImage TopGroup
        {
            get { return m_TopGroup; }
        }

        #region Accessors

        public byte Value
        {
            get
            {
                return m_Value;
            }
            set
            {
                // Styles are touched only on a real change. A null half is skipped, and a digit
                // beyond a list's length leaves that half's style as it was.
                if (m_Value != value)
                {
                    m_Value = value;

                    if (m_TopGroup.IsNotNULL() && m_Value >= 0 && m_Value < m_TopStyles.Count)
                        m_TopGroup.ImageStyle = m_TopStyles[m_Value];

                    if (m_BottomGroup.IsNotNULL() && m_Value >= 0 && m_Value < m_BottomStyles.Count)
                        m_BottomGroup.ImageStyle = m_BottomStyles[m_Value];
                }
            }
        }

        #endregion

        private Rect GetTexRect()
        {
            return new Rect(m_Value * m_Offset, 0, 1, 1);
        }
    }

    UITimerChar.TimerCharHunk m_AnimatingTop;
    UITimerChar.TimerCharHunk m_NonAnimatingBottom;
    UITimerChar.TimerCharHunk m_NewValueChar;

    UIImage m_AnimatingBottom;
    UISize m_HalfSize;
    byte m_Value;

    public static UITimerChar Create(UINode _Group, string _ID, Rect _Rect,
        System.Collections.Generic.List<UIStyle> _BottomStyles, System.Collections.Generic.List<UIStyle> _TopStyles, byte _Value)
    {
        UITimerChar result = UITools.CreateObject<UITimerChar>(_Group, _ID);
        result.Create(_Rect, _BottomStyles, _TopStyles, _Value);
        return result;
    }

    private void Create(Rect _Rect, System.Collections.Generic.List<UIStyle> _BottomStyles, System.Collections.Generic.List<UIStyle> _TopStyles, byte _Value)
    {
        base.Create(_Rect);

        // A start value above 9 is logged and replaced by 0.
        if (_Value < 0 || _Value > 9)
        {
            Print.LogWarning("Incorrect value in UITimerChar: " + _Value + ". The value should be in range [0,9]");
            _Value = 0;
        }

        m_Value = _Value;

        // The half height is truncated: a 45-high char gets 22-high halves, and BottomRect starts
        // 22 below the top.
        m_HalfSize = new UISize(_Rect.width, (int)(_Rect.height / 2));
        var scaleAndOffset = _BottomStyles[0].SpriteSize.width * _BottomStyles[0].StateNormal.Scale();
        
        // Static bottom half showing the current digit; it takes a new digit only after an
        // animation completes.
        m_NonAnimatingBottom = new TimerCharHunk(null, UIImage.Create(this, "back_bottom", BottomRect, _BottomStyles[0]),
            m_Value, scaleAndOffset, _BottomStyles, _TopStyles);

        // Group holding the new value's top half and the bottom half that unfolds in the second
        // animation step. The new top is set as soon as a flip starts.
        UINode newGroup = UINode.Create(this, "new", RectInLCS);
        m_NewValueChar = new TimerCharHunk(
            UIImage.Create(newGroup, "back_top", TopRect, _TopStyles[0]),
            m_AnimatingBottom = UIImage.Create(newGroup, "animating_bottom", BottomRect, _BottomStyles[0]),
            m_Value, scaleAndOffset, _BottomStyles, _TopStyles);
        newGroup.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        // Old-value top half that folds away in the first animation step. It is created with zero
        // height and then given the full half height at y = -TopRect.height.
        m_AnimatingTop = new TimerCharHunk(
            UIImage.Create(this, "animating_top",
                new Rect(TopRect.x, TopRect.height, TopRect.width, 0),
                _TopStyles[0]), null, m_Value, scaleAndOffset, _BottomStyles, _TopStyles);
        m_AnimatingTop.TopGroup.RectInLCS = new Rect(TopRect.x, -TopRect.height, TopRect.width, TopRect.height);

        // Both animated halves start hidden, and the coroutine shows each one only for its own
        // step.
        m_AnimatingTop.TopGroup.gameObject.SetActive(false);
        m_AnimatingBottom.gameObject.SetActive(false);
    }

    private Rect TopRect
    {
        get { return new Rect(RectInLCS.x, RectInLCS.y, m_HalfSize.width, m_HalfSize.height); }
    }

    private Rect BottomRect
    {
        get { return new Rect(RectInLCS.x, RectInLCS.y + m_HalfSize.height, m_HalfSize.width, m_HalfSize.height); }
    }

    #region Public methods

    public void UpdateValue(byte _Digit, bool _Instant = false)
    {
        // Out-of-range digits are logged and otherwise ignored.
        if (_Digit < 0 || _Digit > 9)
        {
            Print.LogWarning("Incorrect value in UITimerChar: " + _Digit + ". The value should be in range [0,9]");
            return;
        }

        // m_Value changes only when an instant update or an animation finishes, so it still holds
        // the old digit while a flip runs.
        if (m_Value == _Digit)
        {
            return;
        }

        if (_Instant)
        {
            UpdateInstant(_Digit);
        }
        else
        {
            StartCoroutine(UpdateAnimation(_Digit));
        }
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Moves every hunk to the new digit at once, without showing either animated half.
    /// </summary>
    void UpdateInstant(byte _NewValue)
    {
        m_NewValueChar.Value = _NewValue;
        m_AnimatingTop.Value = _NewValue;
        m_NonAnimatingBottom.Value = _NewValue;
        m_Value = _NewValue;
    }

    /// <summary>
    /// Each step takes 0.25 s. First the old-valued top scales its height from 1 to 0 with an
    /// ease-in curve. Then the new bottom scales its height from 0 to 1 with an ease-out curve.
    /// </summary>
    IEnumerator UpdateAnimation(byte _NewValue)
    {
        m_NewValueChar.Value = _NewValue;
        m_AnimatingTop.TopGroup.gameObject.SetActive(true);
        yield return Coroutines.ScaleEaseInCirc(
            m_AnimatingTop.TopGroup.transform,
            Vector3.one,
            new Vector3(1, 0, 1),
            0.25f);
        m_AnimatingTop.TopGroup.gameObject.SetActive(false);

        m_AnimatingBottom.gameObject.SetActive(true);
        yield return Coroutines.ScaleEaseOutCirc(
            m_AnimatingBottom.transform,
            new Vector3(1, 0, 1),
            Vector3.one,
            0.25f);
        m_AnimatingBottom.gameObject.SetActive(false);

        // Only now do the static bottom and the folding top take the new digit, so the next flip
        // starts from it.
        m_AnimatingTop.Value = _NewValue;
        m_NonAnimatingBottom.Value = _NewValue;
        m_Value = _NewValue;
    }

    #endregion
}
