/*
 * Logs the show, then opens a dialog offering to switch to an existing account for the social
 * login reward. The content receives that account, the close action and the switch callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class UIDialogLoginRewardSwitchAccount {
    #region Properties
    public static string ID { get { return "UIDialogLoginRewardSwitchAccount"; } }
    #endregion

    #region Static methods
    public static UIDialogModal Instantiate(PlayerInfo _SwithAccount, Action _OnSwitchAction) {
        UIDialogModal dialog = null;
        Action closeAction = delegate {
            if (dialog.IsNotNULL())
                dialog.Remove();
        };

        StatisticManager.LogSocialLoginRewardDialogExistsShown();
        // The dialog is registered under UIDialogSocialLoginReward.ID, not this class's own ID.
        dialog = UIDialogModal.Instantiate(UIDialogSocialLoginReward.ID, new UISize(724.0f, 450.0f), delegate(Rect _DialogRect) {
            return UIWindowFrame.Create(null, "window_frame", _DialogRect, delegate(UINode _Frame, Rect _FrameRect) {
                UILoginRewardSwitchAccount _SocialLoginReward = UILoginRewardSwitchAccount.Create(_Frame, "login_reward_switch_account_content", _FrameRect, _SwithAccount, closeAction, _OnSwitchAction);
                return _SocialLoginReward.Rect;
            }, null, UIRender.GetStyle("dialog_login_reward_bg"));
        }, false);
        return dialog;
    }
    #endregion
}
