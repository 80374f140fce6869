/*
 * Shows an HH:MM:SS clock built from six flipping digit nodes, with dot images after the hours
 * pair and the minutes pair, and reads its value from a caller-supplied time source. Create builds
 * ten top-half and ten bottom-half digit styles and lays the digits and dots out left to right. It
 * then fits its own rect around them, optionally centres it, and runs Update once. After that,
 * Update clamps the time to the displayable range and, only when the whole-second value changes,
 * pushes each digit to its UITimerChar. The first push after creation or after disabling is
 * instant; later pushes animate.
 */
using UnityEngine;

using System;

public class UITimer : UINode
{
    private Func<TimeSpan> m_GetTime;

    /// <summary>
    /// Last displayed time; null means nothing has been shown yet, which makes the next Update set
    /// the digits without animation.
    /// </summary>
    private TimeSpan? m_Time;

    private UITimerChar[] m_Chars;

    public static UITimer Create(UINode _Group, string _ID, Rect _Rect, UISize _CharSize,
        Func<TimeSpan> _GetTime, bool _Centered = false, UIStyle _DotsStyle = null, UIStyle _DigitsStyle = null)
    {
        UITimer result = UITools.CreateObject<UITimer>(_Group,_ID);
        result.Create(_Rect, _CharSize, _GetTime, _Centered, _DotsStyle, _DigitsStyle);
        return result;
    }

    private void Create(Rect _Rect, UISize _CharSize,
        Func<TimeSpan> _GetTime, bool _Centered, UIStyle _DotsStyle, UIStyle _DigitsStyle)
    {
        base.Create(_Rect);

        if (_DotsStyle == null) { _DotsStyle = UIRender.GetStyle("timer_dots"); }
        if (_DigitsStyle == null) { _DigitsStyle = UIRender.GetStyle("timer_digits"); }

        m_GetTime = _GetTime;

        OptimizeStrategy = UIOptimizeStrategy.Parallel;

        var topStylesList = new System.Collections.Generic.List<UIStyle>();
        var bottomStylesList = new System.Collections.Generic.List<UIStyle>();
        var scale = _DigitsStyle.StateNormal.Scale();
        // One tenth of the scaled digit sprite width, used as the per-digit horizontal step below.
        // Example: a 200-wide sprite at scale 1 gives 20.
        var overflowWidth = (int)(_DigitsStyle.SpriteSize.width * scale * 0.1f);
        for (int i = 0; i < 10; ++i)
        {
            var topDigitStyle = new UIStyle(_DigitsStyle);
            // With a step of 20, digit i gets a left overflow of 20*i and a right overflow of
            // 20*(9-i)+1 (digit 3: 60 and 121). Top variants extend half the scaled sprite height
            // past their bottom edge, and bottom variants extend it past their top edge.
            topDigitStyle.Overflow = new RectOffset(overflowWidth * i, overflowWidth * (9 - i) + 1, 0, (int)(_DigitsStyle.SpriteSize.height * scale * 0.5f));
            var bottomDigitStyle = new UIStyle(_DigitsStyle);
            bottomDigitStyle.Overflow = new RectOffset(overflowWidth * i, overflowWidth * (9 - i) + 1, (int)(_DigitsStyle.SpriteSize.height * scale * 0.5f), 0);
            topStylesList.Add(topDigitStyle);
            bottomStylesList.Add(bottomDigitStyle);
        }

        m_Chars = new UITimerChar[6];
        int offset = 0;
        // After digits 1 and 3 a dot one third of a digit wide (plus 1) is inserted, overlapping
        // each neighbour by 1 px. Example: width 30 puts digits at 0, 30, 69, 99, 138 and 168,
        // with dots at 59 and 128.
        for (int i = 0; i < m_Chars.Length; ++i)
        {
            m_Chars[i] = UITimerChar.Create(this, "char_" + i, new Rect(RectInLCS.x + offset, RectInLCS.y, (int)_CharSize.width, (int)_CharSize.height),
                bottomStylesList, topStylesList, 0);
            offset += (int)_CharSize.width;
            if ((i % 2 == 1) && (i != m_Chars.Length - 1))
            {
                UIImage dot = UIImage.Create(this, "dots_" + i,
                    new Rect(RectInLCS.x + offset - 1, RectInLCS.y, (int)(_CharSize.width / 3 + 1), _CharSize.height),
                    _DotsStyle);
                offset += (int)dot.Rect.width - 2;
            }
        }

        // The node takes the bounds of its children here, and the centring step below depends on
        // this fitted size.
        ApplyBoundChildRectToSelf();

        // Shifts by half the gap between the requested rect and the fitted one; a 250-wide request
        // around a 198-wide clock moves it 26 to the right.
        if (_Centered) { Offset += new Vector2((_Rect.width - RectInLCS.width) / 2, (_Rect.height - RectInLCS.height) / 2); }

        Update();
    }

    private void Update()
    {
        // Without a time source nothing is ever displayed or updated.
        if (m_GetTime == null)
        {
            return;
        }
        var currentTime = m_GetTime();

        // Negative times show as 00:00:00 and anything from 100 hours up shows as 99:59:59, since
        // there are only two hour digits.
        if (currentTime.Ticks < 0)
        {
            currentTime = new TimeSpan(0);
        }

        if (currentTime.TotalHours >= 100)
        {
            currentTime = new TimeSpan(99, 59, 59);
        }

        // Sub-second changes are ignored, so digits are pushed at most once per displayed second.
        if (m_Time != null && (int)currentTime.TotalSeconds == (int)m_Time.Value.TotalSeconds)
        {
            return;
        }

        var instant = m_Time == null;
        m_Time = currentTime;

        // Hours come from TotalHours, so whole days fold into them: 1 day 2 h 5 min 9 s shows as
        // 26:05:09.
        var hours = Mathf.FloorToInt((float)m_Time.Value.TotalHours);
        m_Chars[0].UpdateValue((byte)(hours / 10), instant);
        m_Chars[1].UpdateValue((byte)(hours % 10), instant);
        m_Chars[2].UpdateValue((byte)(m_Time.Value.Minutes / 10), instant);
        m_Chars[3].UpdateValue((byte)(m_Time.Value.Minutes % 10), instant);
        m_Chars[4].UpdateValue((byte)(m_Time.Value.Seconds / 10), instant);
        m_Chars[5].UpdateValue((byte)(m_Time.Value.Seconds % 10), instant);
    }

    protected override void DoDisable()
    {
        base.DoDisable();
        // Forgetting the shown time makes the first Update after re-enabling set the digits
        // instantly.
        m_Time = null;
    }
}
