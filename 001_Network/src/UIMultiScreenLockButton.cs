/*
 * Wraps a single toggle that draws a lock sprite, horizontally centred and placed just below the
 * node's centre, and forwards every state change to OnLockedChanged. ScreenLocked reads and writes
 * the toggle, reporting false and ignoring writes until Create has made it.
 */
using System;
using UnityEngine;

public class UIMultiScreenLockButton : UINode
{
    public event Action <bool> OnLockedChanged;

    private UIToggle m_LockToggle;

    public static UIMultiScreenLockButton Create(UINode _Group, string _ID, Rect _Rect)
    {
        var result = UITools.CreateObject<UIMultiScreenLockButton>(_Group, _ID);
        result.Create(_Rect);

        return result;
    }

    public bool Visible
    {
        // Unlike ScreenLocked, this property dereferences the toggle without a check, so it is
        // usable only after Create.
        get { return m_LockToggle.gameObject.activeSelf; }
        set { m_LockToggle.gameObject.SetActive(value); }
    }

    public bool ScreenLocked
    {
        get
        {
            return (m_LockToggle.IsNotNULL() && m_LockToggle.Toggled);
        }
        set
        {
            if (m_LockToggle.IsNotNULL())
            {
                m_LockToggle.Toggled = value;
            }
        }
    }

    public UIButton Toggle
    {
        get { return m_LockToggle; }
    }

    public override void Create(Rect _Rect)
    {
        base.Create(_Rect);

        UIStyle style = UIRender.GetStyle("multiview_lock");

        // The top edge sits a quarter of the sprite height below the centre: a 40-high sprite
        // starts at centre.y + 10.
        var frame = new Rect(RectInLCS.center.x - style.SpriteSize.width * 0.5f, RectInLCS.center.y + 0.25f * style.SpriteSize.height, style.SpriteSize.width, style.SpriteSize.height);

        m_LockToggle = UIToggle.Create(this, "multiview_lock", frame, false, string.Empty,
            style, (_State) =>
                {
                    // The check lets the toggle change state with no subscribers attached.
                    if (OnLockedChanged != null)
                    {
                        OnLockedChanged(_State);
                    }
                }, UIButtonHoverModificator.AppearingEffect);
    }
}
