/*
 * A content node asking the player to turn on push notifications. It lays out a background, a
 * title and subtitle, a flag with a three-part bonus text, a gift image, a turn-on button and a
 * don't-show-again toggle. The static Create makes the object under the group and then calls the
 * private Create, which stores the return callback and places the children relative to the node's
 * rect. The toggle writes the DontShowAgain setting at once. The button sets the enable flag,
 * starts remote notifications and then calls the return callback.
 */
using UnityEngine;
using System;

public class UIEnablePushNotificationsContent : UINode
{
    public static UIEnablePushNotificationsContent Create(UINode _Group, Rect _Rect, Action _Return)
    {
        UIEnablePushNotificationsContent dialogMaintenanceContent = UITools.CreateObject<UIEnablePushNotificationsContent>(_Group, "UIDialogEnablePushNotificationsContent");
        dialogMaintenanceContent.Create(_Rect, _Return);

        return dialogMaintenanceContent;
    }

    private Action m_Return;
    
    private void Create(Rect _Rect, Action _Return)
    {
        // base.Create runs first so that Rect is set before the layout below reads it.
        base.Create(_Rect);

        m_Return = _Return;

        // The background is 140 high and drops 12 below the bottom edge: its y is height - 128.
        UIImage.Create(this, "bg", new Rect(0, Rect.height- 140f + 12, Rect.width, 140), UIRender.GetStyle("dialog_enable_notifications_bg"));
        
        var titleRect = new Rect(150f, 5, Rect.width-300f, 50);
        UIText.Create(this, "title", titleRect, Language.Get("ENABLE_NOTIFICATIONS"), UIRender.GetStyle("dialog_enable_notifications_title"));
        var subtitleRect = new Rect(180, titleRect.y + titleRect.height + 5, Rect.width - 360f, 20f);
        UIText.Create(this, "subtitle", subtitleRect, Language.Get("AND_RECEIVE_EVERY_DAY"), UIRender.GetStyle("dialog_enable_notifications_subtitle"));
        var flag = UIImage.Create(this, "flag", new Rect(0f, subtitleRect.y + subtitleRect.height + 20f, Rect.width, 108f), UIRender.GetStyle("enable_notifications_flag"));
        CreateFlagText(new Rect(0f, flag.Rect.y, flag.Rect.width, flag.Rect.height));
        UIImage.Create(this, "gift", new Rect(-140f, -50f, Rect.width, Rect.height), UIRender.GetStyle("enable_notifications_gift"));

        float okButtonWidth = 310f;
        // Centred horizontally at width/2 - 155, with y = height - 170.
        var okButton = UIButton.Create(this, "buy_button", new Rect(Rect.width*0.5f - okButtonWidth*0.5f, Rect.height - 80f - 100f + 10f, okButtonWidth, 64f), true, true, true,Language.Get("PUSH_NOTIFICATIONS_TURN_ON"), UIRender.GetStyle("dialog_enable_notifications_ok"), OnOkClicked,
                                                    UIButtonHoverModificator.AppearingEffect);
        float toggleWidth = 30f;
        // A 30-high row at the bottom, at y = height - 38, that starts from the stored
        // DontShowAgain value.
        UIToggle.Create(this, "toggle", new Rect(10f,  Rect.height - toggleWidth - 10f + 2f, Rect.width - toggleWidth - 10f, toggleWidth), Account.instance.EnableNotificaitonInfo.DontShowAgain, Language.Get("DONT_SHOW"), UIRender.GetStyle("enable_notifications_checkbox_text"), StateChanged);

    }

    private void CreateFlagText(Rect _Rect)
    {
        // The amount is fixed at 15000 and formatted for display.
        double dailyBonusesSum = 15000;
        string dailyBonusesSumString = Utility.ToDisplayCurrencyString(dailyBonusesSum, false, false, true, true);
        string part1 = Language.Get("ENABLE_NOTIFICATIONS_FLAGTEXT_PART1");
        string part2 = Utility.StringFormat("{0}", dailyBonusesSumString);
        string part3 = Language.Get("ENABLE_NOTIFICATIONS_FLAGTEXT_PART3");

        //calculate widths
        UIStyle smallStyle = UIRender.GetStyle("enable_notifications_flag_smalltext");
        UIStyle bigStyle = UIRender.GetStyle("enable_notifications_flag_bigtext");

        string partsSum = part1 + part3;
        // One fitted style is chosen so that the two small parts together fit 250x60, and both
        // parts use it so they match.
        UIStyle fitStyle = smallStyle.GetFitStyle(partsSum, 250f, 60f);

        float part1Width = fitStyle.CalcWidth(part1);
        float part1Height = fitStyle.CalcHeight(part1, part1Width);

        float part2Width = bigStyle.CalcWidth(part2);
        float part2Height = bigStyle.CalcHeight(part2, part2Width);

        float part3Width = fitStyle.CalcWidth(part3);
        float part3Height = fitStyle.CalcHeight(part3, part3Width);

        float textShift = 210f;
        // start first centres part 2. If part 1, plus 210 and a 10 gap, would cross the left edge,
        // start moves right. Example: width 800, part2Width 200, part1Width 150 gives start 300
        // and left 300-370 = -70, so start becomes 370 and part1X = 210.
        float start = (_Rect.width * 0.5f) - (part2Width * 0.5f) ;
        float left = start - (part1Width + textShift + 10);
        if (left < 0)
        {
            start += Mathf.Abs(left);
        }
        float part1X = start - 10f - part1Width;
        float part2Y = (_Rect.height - part2Height) * 0.5f;

        // Part 1's bottom lines up with part 2's bottom, then both small parts are raised by 10%
        // of part 2's height.
        var part1Rect = new Rect(part1X, part2Y + _Rect.y + (part2Height - part1Height) - part2Height*0.1f, part1Width, part1Height);
        UIText.Create(this, "flag_text_part1", part1Rect, part1, fitStyle);
        var part2Rect = new Rect(part1Rect.x + part1Rect.width + 10f, _Rect.y + part2Y, part2Width, part2Height);
        UIText.Create(this, "flag_text_part2", part2Rect, part2, bigStyle);

        // Part 3 is cut to the width left before a 50-unit margin at the node's right edge.
        float part3Remain = Rect.width - part2Rect.x - part2Rect.width - 50;
        float part3Width2 = Mathf.Min(part3Width, part3Remain);
        var part3Rect = new Rect(part2Rect.x + part2Rect.width + 10f, part2Y + _Rect.y + part2Height - part3Height - part2Height*0.1f, part3Width2, part3Height);
        UIText.Create(this, "flag_text_part3", part3Rect, part3, fitStyle);
    }
    
    private void StateChanged(bool _State)
    {
        // The setting is only written when an account instance exists.
        if (Account.instance != null)
        {
            Account.instance.EnableNotificaitonInfo.DontShowAgain = _State;
        }
    }

    private void OnOkClicked()
    {
        if (Account.instance != null)
        {
            Account.instance.EnableNotificaitonInfo.PlayerEnableNotifications = true;
        }
        
        // Notifications start even without an account; m_Return is called last, after the flag and
        // the start.
        RemoteNotificationManager.StartRemoteNotifications();
        if (m_Return != null)
        {
            m_Return();
        }
    }
}
