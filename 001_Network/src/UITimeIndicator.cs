/*
 * Shows the current local time in a text node, formatted with the culture's short time pattern.
 * The text refreshes when the node is enabled, and otherwise at most every 30 seconds of real
 * time. It also refreshes at once after the app resumes.
 */
using System;
using UnityEngine;

public class UITimeIndicator : UINode
{
    private const float UPDATE_RATE = 30f;

    private UIText m_Indicator;

    private int m_Hours = 0;
    private int m_Minutes = 0;

    private float m_UpdateTime = 0;

    public static UITimeIndicator Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Style)
    {
        UITimeIndicator result = UITools.CreateObject<UITimeIndicator>(_Group, _ID);

        result.Create(_Rect, _Style);

        return result;
    }

    private string IndicatorText
    {
        get { return DateTime.Now.ToString(CultureManager.ShortTimePattern); }
    }

    protected override void DoEnable()
    {
        base.DoEnable();

        if (ExtensionUINode.IsNotNULL(m_Indicator))
        {
            m_Indicator.Text = IndicatorText;
        }
    }

    private void OnApplicationPause(bool _Pause)
    {
        if (!_Pause)
        {
            // Zero is below any realtime value, so the next Update refreshes at once.
            m_UpdateTime = 0f;
        }
    }

    private void Update()
    {
        // realtimeSinceStartup ignores time scale, so the refresh follows the wall clock even when
        // game time is slowed or stopped.
        if (Time.realtimeSinceStartup > m_UpdateTime)
        {
            m_Indicator.Text = IndicatorText;

            m_UpdateTime = Time.realtimeSinceStartup + UPDATE_RATE;
        }
    }

    private void Create(Rect _Rect, UIStyle _Style)
    {
        base.Create(_Rect);

        m_Indicator = UIText.Create(this,"indicator",RectInLCS,IndicatorText,_Style);
    }
}
