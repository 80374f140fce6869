/*
 * Builds one row of a time-grouped event list: a tinted overlay plus, depending on how many whole
 * days have passed since the given time, a live count label, a previous-events label with the
 * short date, or the date alone. Only the first case keeps a text node, so SetCount changes
 * nothing in the others.
 */
using System;
using UnityEngine;

public class UIEventTimeView : UIObjectsListItem {
    public static UIEventTimeView Create(UINode _Group, string _ID, Rect _Rect, DateTime _DateTime, int _Count) {
        UIEventTimeView result = UITools.CreateObject<UIEventTimeView>(_Group, _ID);
        result.Create(_Rect, _DateTime, _Count);
        return result;
    }

    private UIText m_Count;
    private DateTime m_Date;
    public DateTime Date {
        get {
            return m_Date;
        }
    }

    public void Create(Rect _Rect, DateTime _DateTime, int _Count) {
        base.Create(_Rect);
        m_Date = _DateTime;

        UIStyle leftSideStyle = UIRender.GetStyle("events_box_title_left");
        UIStyle rightSideStyle = UIRender.GetStyle("events_box_title_right");
        UIImage overlay = UIImage.Create(this, "image", RectInLCS, UIRender.GetStyle("white_pattern"));
        // A darker tint is used when the account has the VIP skin enabled or this node carries the
        // VIP suffix attribute.
        overlay.Color = (Account.instance.EnableVipSkin || HasVipAttribute()) ? new Color32(0, 0, 0, 130) : new Color32(44, 21, 61, 150);

        // TimeSpan.Days truncates: 30 hours gives 1 and the second branch, while a future time
        // gives zero or less and the count branch.
        TimeSpan lifeTime = DateTime.Now - _DateTime;
        if (lifeTime.Days < 1) {
            m_Count = UIText.Create(this, "left_side", RectInLCS, null, leftSideStyle);
            SetCount(_Count);
        } else if (lifeTime.Days < 2) {
            UIText.Create(this, "left_side", RectInLCS, Language.Get("NOTIFICATION_BOX_PREVIOUS"), leftSideStyle);
            UIText.Create(this, "datetime", RectInLCS, ConvertToString(_DateTime), rightSideStyle);
        } else  {
            UIText.Create(this, "datetime", RectInLCS, ConvertToString(_DateTime), rightSideStyle);
        }
    }

    public void SetCount(int _Count) {
        if (ExtensionUINode.IsNotNULL(m_Count)) {
            m_Count.Text = Utility.StringFormat(Language.Get("NOTIFICATION_BOX_LAST_EVENT_COUNT"), _Count);
        }
    }

    private string ConvertToString(DateTime _DateTime) {
        return _DateTime.ToString(CultureManager.ShortDatePattern);
    }

    /// <summary>
    /// True only when a force-suffix attribute exists and its flags include VIP.
    /// </summary>
    private bool HasVipAttribute() {
        UIAttributeForceSuffix attribute = GetAttribute(UIAttributeForceSuffix.ID) as UIAttributeForceSuffix;
        return attribute != null && ((attribute.Suffix & UIAttributeForceSuffix.Suffixes.VIP) != 0);
    }
}
