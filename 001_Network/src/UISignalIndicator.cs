/*
 * Shows connection quality as one of four bar images, measured by timing GetTime round trips to
 * the server. Update checks the level every second and sends a new ping every five seconds when
 * none is in flight. A connection-up event resets the reading and pings at once. Failures and a
 * disconnected client set the last ping to float.MaxValue, which shows the lowest level.
 */
using UnityEngine;
using System.Collections.Generic;

public class UISignalIndicator : UINode
{
    private const float CHECK_PING_RATE = 1f;
    private const float RESEND_PING_RATE = 5f;

    private float m_UpdateTime;
    private float m_LastPing = 0;
    private float m_PingSendTime;
    private bool m_SendingPing = false;
    /// <summary>
    /// While a ping is in flight, the time waited so far counts if it exceeds the last result, so a
    /// slow reply lowers the indicator before it arrives.
    /// </summary>
    private float Ping {get { return m_SendingPing ? Mathf.Max(m_LastPing, Time.realtimeSinceStartup - m_PingSendTime) : m_LastPing;}}

	private List<UINode> m_ConnectionLEvels = new List<UINode>();

    public UISignalIndicator() { }
	public static UISignalIndicator Create(UINode _Group, string _ID, Rect _Rect)
	{
		UISignalIndicator cInstance = UITools.CreateObject<UISignalIndicator>(_Group, _ID);
		cInstance.Create(_Rect);
		return cInstance;
	}

    void Update()
    {
        // Real time is used, so changes to the time scale do not affect these intervals.
        if ((Time.realtimeSinceStartup - m_UpdateTime > CHECK_PING_RATE))
        {
            m_UpdateTime = Time.realtimeSinceStartup;

            UpdateConnectionlevel();
        }

        // m_PingSendTime starts at 0, so the first periodic ping goes out once 5 seconds have
        // passed since startup.
        if (Time.realtimeSinceStartup - m_PingSendTime > RESEND_PING_RATE && !m_SendingPing)
        {
            SendPing();
        }
    }

    public override void Create(Rect _Rect)
	{
		base.Create(_Rect);
        // Subscribed here and removed in DoDestroy.
        EventSink.ConnectionState += EventSink_ConnectionState;

		List<UIStyle> cIndicatorStyleList = new List<UIStyle>() { GetStyle("indicator_connection_1"), GetStyle("indicator_connection_2"), GetStyle("indicator_connection_3"), GetStyle("indicator_connection_4") };

	    // Four images are stacked on the same rect, and UpdateConnectionlevel keeps exactly one of
	    // them active.
	    for (int i = 0; i < 4; ++i)
	    {
		    UIImage cLevel= UIImage.Create(this, "connection_" + i, RectInLCS, cIndicatorStyleList[i]);
		    m_ConnectionLEvels.Add(cLevel);
	    }

        UpdateConnectionlevel();
	}

    protected override void DoDestroy()
    {
        base.DoDestroy();
        EventSink.ConnectionState -= EventSink_ConnectionState;
    }

    void EventSink_ConnectionState(ConnectionStateEventArgs _Args)
    {
        if (_Args.State) //OTHERWISE you will find out when you fail to send
        {
            // A fresh connection clears any float.MaxValue left by earlier failures.
            m_LastPing = 0;
            if (!m_SendingPing)
            {
                SendPing();
            }
        }
    }

    private void SendPing()
    {
        if (!GameClient.instance.IsConnected)
        {
            m_LastPing = float.MaxValue;
            m_SendingPing = false;
            return;
        }
        m_SendingPing = true;
        m_PingSendTime = Time.realtimeSinceStartup;

        GameClient.instance.Send(new Network.Packets.GetTime(
            (long _ServerTime) =>
            {
                // The reply handler stores the round trip in seconds as the last ping; the other
                // two handlers treat their outcome as a lost ping.
                m_LastPing = Time.realtimeSinceStartup - m_PingSendTime;
                m_SendingPing = false;
            },
            () =>
            {
                m_LastPing = float.MaxValue;
                m_SendingPing = false;
            },
            () =>
            {
                m_LastPing = float.MaxValue;
                m_SendingPing = false;
            })
            );
    }

    private void UpdateConnectionlevel()
    {
        float cPing = Ping;
        int cVisibleLevelId;

        // Thresholds are in seconds: under 0.3 shows 4 bars, under 0.8 three, under 2 two,
        // otherwise one; 0.5 s gives level 3, which is image index 2.
        if ( cPing < 0.3f)
	    {
           cVisibleLevelId = 4;
	    }
        else if (cPing < 0.8f)
	    {
            cVisibleLevelId = 3;
	    }
        else if (cPing < 2f)
	    {
            cVisibleLevelId = 2;
	    }
        else
	    {
            cVisibleLevelId = 1;
	    }

        for (int i = 0; i < 4; ++i)
        {
            m_ConnectionLEvels[i].gameObject.SetActive(i + 1 == (cVisibleLevelId));
        }
    }

    private UIStyle GetStyle(string _BaseName)
    {
        // HD builds use the "_hd" variant of each style name.
        return UIRender.GetStyle(_BaseName + (AppConfig.IS_HD ? "_hd" : string.Empty));
    }
}
