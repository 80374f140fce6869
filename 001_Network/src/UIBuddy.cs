/*
 * Builds a dialog body that shows a player's profile with a cancel button and one action button. A
 * running vertical offset stacks an optional title, a fixed-height framed profile and a centred
 * row of buttons. The node's rectangle is then shrunk to the height used. Each button runs its own
 * callback, if it has one, and then the close callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIBuddy : UINode {
    
    public static UIBuddy Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Friend, string _Title, string _Action, Action _Success, Action _Close, UIContentButton.ButtonType _ActionBtnStyle = UIContentButton.ButtonType.Neutral) {
        UIBuddy control = UITools.CreateObject<UIBuddy>(_Group, _ID);
        control.Create(_Rect, _Friend, _Title, _Action, _Success, _Close, _ActionBtnStyle);
        return control;
    }
    
    public void Create(Rect _Rect, PlayerInfo _Friend, string _Title, string _Action, Action _Success, Action _Close, UIContentButton.ButtonType _ActionBtnStyle) {
        base.Create(_Rect);
        // Running vertical position, starting at the top of the local rect.
        float xPos = this.RectInLCS.y;

        if (!string.IsNullOrEmpty(_Title)) {
            UIStyle titleStyle = UIRender.GetStyle("dialog_title");
            // The title is measured wrapped to the width left after horizontal padding, and
            // vertical padding is then added.
            float titleHeight = titleStyle.CalcHeight(_Title, this.RectInLCS.width - titleStyle.Padding.horizontal) + titleStyle.Padding.vertical;

            Rect titleRect = new Rect(this.RectInLCS.x, xPos, this.RectInLCS.width, titleHeight);
            UIText.Create(this, "title", titleRect, _Title, titleStyle);
            xPos += titleHeight;
        }

        // content   
        Rect contentRect = new Rect(this.RectInLCS.x + 20f, xPos, this.RectInLCS.width - 40, 185f);
        UIUtils.CreateInnerFrame(this, contentRect, null, false);

        Dictionary<PlayerInfo.PropertyFlag, UIStyle> styles = new Dictionary<PlayerInfo.PropertyFlag, UIStyle>();
        styles.Add(PlayerInfo.PropertyFlag.Nick, UIRender.GetStyle("dialog_profile_name"));
        styles.Add(PlayerInfo.PropertyFlag.Amount, UIRender.GetStyle("dialog_profile_amount"));
        styles.Add(PlayerInfo.PropertyFlag.Level, UIRender.GetStyle("dialog_profile_level"));
        // The profile sits 20 inside the frame's left and top edges and is 40 shorter than the
        // 185-high frame.
        UIPlayerProfileLite.Create(this, "profile", new Rect(contentRect.x + 20, contentRect.y + 20,
                contentRect.width - 20, contentRect.height - 40), _Friend, styles);

        xPos += contentRect.height;

        // buttons
        float buttonWidth = 244;
        float buttonHeight = 72;
        xPos += 20f;

        UIContentButton[] buttons = new UIContentButton[] {
            new UIContentButton() {
                Text = Language.Get("GENERAL_CANCEL")
            },
            new UIContentButton() {
                Text = _Action,
                Delegate = _Success,
                Type = _ActionBtnStyle
            },
        };

        // Centres the row: with a width of 600, the two 244-wide buttons start 56 from the left.
        float xButton = RectInLCS.x + (RectInLCS.width - buttonWidth * buttons.Length) * 0.5f;
        for (int i = 0; i < buttons.Length; ++i) {
            UIContentButton button = buttons[i];
            // Each button is inset 15 on each side of its slot and 8 from the top, giving a height
            // of 72 - 21 = 51.
            Rect buttonRect = new Rect(xButton + 15.0f, xPos + 8f, buttonWidth - 30f, buttonHeight - 8.0f-13f);
            String id = String.Format("button_{0}", i);
            xButton += buttonWidth;
            UIButton.Create(this, id, buttonRect, true, false, false, button.Text, button.Type.ToStyle(),
                delegate() {
                    if (button.Delegate != null) {
                        button.Delegate();
                    }
                    _Close();
            }
            );
        }
        xPos += buttonHeight;
        xPos += 15.0f;
        Rect r = RectInLCS;
        r.width = RectInLCS.width;
        // Without a title the height becomes 185 + 20 + 72 + 15 = 292.
        r.height = xPos - RectInLCS.y;
        RectInLCS = r;
    }
}
