/*
 * Shows a battery image that switches between charging, critical and warning styles, or no style,
 * and fades the whole node while the device is not charging and below the critical level. Create
 * builds the child image with the current style. DoEnable and a throttled check in Update read the
 * charge state again and reapply the style. DoAwake builds the ping-pong curve that drives the
 * fade, so it must run before Update starts blinking.
 */
using UnityEngine;

public class UIChargeIndicator : UINode
{
    /// <summary>
    /// Seconds of unscaled real time between hardware polls in Update.
    /// </summary>
    private const float UPDATE_RATE     = 2.0f;
    /// <summary>
    /// Charge levels are fractions of a full battery. For example, a level of 0.15 is below this
    /// threshold but not below CHARGE_CRITICAL, so it shows the warning style and does not blink.
    /// </summary>
    private const float CHARGE_WARNING  = 0.21f;
    private const float CHARGE_CRITICAL = 0.11f;

    private UIImage m_Indicator = null;
    private bool m_Blink = false;
    private float m_BlinkTime = 0.0f;
    private float m_UpdateTime = 0.0f;
    private AnimationCurve m_Curve = null;

    #region Creation

    public static UIChargeIndicator Create ( UINode _Group, string _ID,
                                             Rect _Rect )
    {
        UIChargeIndicator notification = UITools.CreateObject 
                                             <UIChargeIndicator>( _Group, _ID );
        notification.Create ( _Rect );
        return notification;
    }

    #endregion
    #region Children management

    private UIStyle IndicatorStyle
    {
        get
        {
            // Charging takes priority over any level, so a charging device at 0.05 shows the
            // charging style and does not blink.
            if ( HWUtils.isBatteryCharging () )
            {
                return GetStyle ( "indicator_battery_charging" );
            }
            float level = HWUtils.getChargeLevel ();
            if ( level < CHARGE_CRITICAL )
            {
                return GetStyle ( "indicator_battery_critical");
            }
            if ( level < CHARGE_WARNING )
            {
                return GetStyle ( "indicator_battery_warning" );
            }
            // Not charging and at or above 0.21 means the image gets no style.
            return UIStyle.none;
        }
    }

    protected override void DoEnable()
    {
        base.DoEnable();
        if ( ExtensionUINode.IsNotNULL ( m_Indicator ) )
        {
            m_Indicator.ImageStyle = IndicatorStyle;
        }
    }

    protected override void DoAwake()
    {
        base.DoAwake();
        // EaseInOut from 0 to 1, wrapped in ping-pong both ways, makes Evaluate rise and fall
        // smoothly over every two units of input, which gives a repeating pulse.
        m_Curve = AnimationCurve.EaseInOut ( 0.0f, 0.0f, 1.0f, 1.0f );
        m_Curve.preWrapMode = WrapMode.PingPong;
        m_Curve.postWrapMode = WrapMode.PingPong;
    }

    private void Update ()
    {
        // Update only in UPDATE_RATE seconds
        if ( Time.realtimeSinceStartup - m_UpdateTime >= UPDATE_RATE )
        {
            // This is the same condition as the critical branch of IndicatorStyle.
            bool blink = !HWUtils.isBatteryCharging () 
                         && HWUtils.getChargeLevel () < CHARGE_CRITICAL;
            // Alpha is reset to fully opaque only when the blink state flips, so a node that stops
            // blinking does not stay stuck at a mid-fade alpha.
            if ( blink ^ m_Blink )
            {
                m_Blink = blink;
                Alpha = 1.0f;
            }
            if ( ExtensionUINode.IsNotNULL ( m_Indicator ) )
            {
                m_Indicator.ImageStyle = IndicatorStyle;
            }
            m_UpdateTime = Time.realtimeSinceStartup;
        }
        // Update blink animation
        if ( m_Blink )
        {
            // Dividing by 0.5 advances the curve by two units per second. One fade from alpha 1.0
            // to 0.3 therefore takes half a second, and a full pulse takes one second. The value
            // keeps growing, and the ping-pong wrap keeps the curve output between 0 and 1.
            m_BlinkTime = m_BlinkTime + 
                          ( Time.deltaTime / 0.5f );
            // A curve value of 0 gives alpha 1.0, and a curve value of 1 gives alpha 0.3.
            Alpha = Mathf.Lerp ( 1.0f, 0.3f, m_Curve.Evaluate ( m_BlinkTime ) );
        }
    }

    #endregion
    #region Internal

    public override void Create(Rect _Rect)
    {
        base.Create(_Rect);
        m_Indicator = UIImage.Create ( this, "indicator", RectInLCS,
                                       IndicatorStyle, false );
    }

    private UIStyle GetStyle ( string _BaseName )
    {
        // On HD, the suffix selects a separate style, for example "indicator_battery_warning_hd".
        return UIRender.GetStyle ( _BaseName + ( AppConfig.IS_HD ? "_hd" : 
                                                                   string.Empty ) );
    }

    #endregion
}
