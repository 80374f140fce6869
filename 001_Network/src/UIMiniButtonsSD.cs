/*
 * Builds a horizontal row of mini buttons inside a movable circular list, with one node per button
 * description and an optional unread-count badge, then resizes the list to fit them all. The
 * static Create makes the object through UITools and passes the rect, button size and margin to
 * the base Create.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIMiniButtonsSD : UIMiniButtons
{
    public static UIMiniButtons Create(UINode _Group, string _ID, Rect _Rect, float _Size, int _Margin)
    {
        UIMiniButtonsSD group = UITools.CreateObject<UIMiniButtonsSD>(_Group, _ID);
        group.Create(_Rect, _Size, _Margin);

        return group;
    }

    protected override void CreateButtonConfig(List<ButtonDesc> _Buttons)
    {
        // The movable list must exist before the loop, because every button node is parented to
        // it.
        m_MiniButtons.Movable = UICircleList.Create(m_MiniButtons, "movable", m_MiniButtons.RectInLCS);

        bool needRightLayuot = Account.instance.ABTest != null && Account.instance.ABTest.ShowTwoMinibuttons;

        for (int i = 0; i < _Buttons.Count; ++i)
        {
            // Slots are spaced 2*margin+size apart, so with size 40 and margin 5 the third button
            // (i=2) starts at x=100; when the AB test flag is set, the node width doubles to
            // 2*(size+margin).
            Rect buttonNodeFrame = new Rect((m_Margin * 2 + m_ButtonSize) * i, m_Margin, (m_ButtonSize + m_Margin) * (needRightLayuot ? 2 : 1), m_ButtonSize);
            Rect buttonFrame     = new Rect(0, 0, m_ButtonSize, m_ButtonSize);

            ButtonDesc buttonDesc = _Buttons[i];

            UINode       groupNodeTest;
            groupNodeTest = UINode.Create(m_MiniButtons.Movable, "scroll_button_node_" + i, buttonNodeFrame, false);

            // currButton is declared before the call so the click handler reads the created button
            // when it fires, not the null it holds here.
            UIButton currButton = null;
            currButton = UIButton.Create(groupNodeTest, "scroll_button_" + i, buttonFrame, true, true, AppConfig.IS_HD, buttonDesc.Text.ToUpperInvariant(),
                (_GroupNode)=>
            {
                UIImage.Create(_GroupNode, "icon_" + i, _GroupNode.RectInLCS, buttonDesc.Icon, false);
            }
                , buttonDesc.Style, () =>
            {
                buttonDesc.Action(currButton);
            }, UIButtonHoverModificator.AppearingEffect);


            if (buttonDesc.GetUnread != null)
            {
                UILabelInCircle.Create(currButton, "unread_count", new Vector2(buttonFrame.width + (AppConfig.IS_HD ? 2 : 5), 4), buttonDesc.GetUnread, TextAnchor.UpperRight, null, AppConfig.IS_HD ? 24 : -1);
            }
        }
        // The final list size covers all slots: for 3 buttons, size 40 and margin 5, this gives
        // 150 by 50.
        m_MiniButtons.Movable.RectInLCS = new Rect(0, 0,
                                           (m_Margin * 2 + m_ButtonSize) * _Buttons.Count, m_Margin * 2 + m_ButtonSize);
    }
}
