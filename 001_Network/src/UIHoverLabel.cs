/*
 * Shows a label that tracks whether a touch is moving over it and reports each hover change
 * through a callback. When a touch is released over it while hovered, it runs a touch-up callback.
 */
using UnityEngine;
using System;

public class UIHoverLabel : UILabel
{
    private Action  m_OnTouchUp  = null;
    private Action<bool> m_OnHovered = null;
    private bool    m_Hovered    = false;

    public static UIHoverLabel Create(UINode _Group, string _ID, Rect _Rect, string _Text, UIStyle _Style, Action _OnTouchUp, Action<bool> _OnHovered)
    {
        UIHoverLabel obj_res = UITools.CreateObject<UIHoverLabel>(_Group, _ID);
        obj_res.Create(_Rect, _Text, _Style, _OnTouchUp, _OnHovered);
        return obj_res; 
    }

    /// <summary>
    /// TouchMove is always requested, but TouchUp only while hovered, so a release counts only
    /// after the touch has moved over the label.
    /// </summary>
    public override UIEventType   SupportEvents
    {
        get
        {
            UIEventType evnt = base.SupportEvents | UIEventType.TouchMove;
            if (m_Hovered)
                evnt = evnt | UIEventType.TouchUp;
            return evnt;
        }
    }

    public override void OnProcessEvent(UIEvent _Event)
    {
        switch (_Event.Type)
        {
            case UIEventType.TouchMove:
                // Callbacks fire only on transitions into or out of the rect, not on every move.
                Vector2 tt = _Event.GetLocalPosition(base.transform);
                if (RectInLCS.Contains(tt) && !m_Hovered)
                    OnHoveredChanged(true);
                else if (!RectInLCS.Contains(tt) && m_Hovered) OnHoveredChanged(false);
                break;

            case UIEventType.TouchUp :
                Vector2 tt2 = _Event.GetLocalPosition(base.transform);
                // A release inside runs the touch-up action and then clears hover, which drops
                // TouchUp from the event set again.
                if (RectInLCS.Contains(tt2)) 
                {
                    if (m_OnTouchUp != null) m_OnTouchUp();
                    OnHoveredChanged(false);
                }
            break;
        }
        base.OnProcessEvent(_Event);
    }

    private void Create(Rect _Rect, string _Text, UIStyle _Style, Action _OnTouchUp, Action<bool> _OnHovered)
    {
        Create(_Rect, _Text, UIStyleStateType.Normal, _Style, false);
        m_OnTouchUp  = _OnTouchUp;
        m_OnHovered  = _OnHovered;
    }

    private void OnHoveredChanged(bool _Hover)
    {
        m_Hovered = _Hover;
        if (m_OnHovered != null) m_OnHovered(m_Hovered);
        // Makes the event set be read again after the hover flag changes.
        InvalidateSupportEvents();
    }

}
