/*
 * Opens the enable-notifications dialog and logs how it ends. It marks the dialog as shown on the
 * account's notification info, logs the show, and on removal logs a close click with the
 * don't-show-again flag unless the OK path ran first. The okClicked flag is shared between the OK
 * action and the OnRemove handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class UIDialogEnablePushNotifications
{
    #region Constants
    public static string ID { get { return "UIDialogEnablePushNotifications"; } }
    #endregion

    public static UIDialogModal Instantiate()
    {
        UIDialogModal dialog = null;
        // Set by the OK action before the dialog is removed, so the OnRemove handler skips the
        // close-click log.
        bool okClicked = false;
        Action closeClicked = delegate
        {
            if (dialog.IsNotNULL())
                dialog.Remove();
        };
        Action okClickedAction = delegate
        {
            okClicked = true;
            StatisticManager.LogDialogEnableNotificationsOkClicked();
            // OK reuses the close action, so both paths end in dialog.Remove and fire OnRemove.
            closeClicked();
        };

        // Recorded before the dialog is built.
        Account.instance.EnableNotificaitonInfo.DialogShown();

        dialog = UIDialogModal.Instantiate(ID,
            Account.instance.DialogHolder,
            new UISize(724f, 450f),
            delegate(Rect _DialogRect)
            {
                return UIWindowFrame.Create(null, "Window_EnableNotificationsDialog", _DialogRect, delegate(UINode _Frame, Rect _FrameRect)
                {
                    var content = UIEnablePushNotificationsContent.Create(_Frame, _FrameRect, okClickedAction);
                    return content.Rect;
                }, closeClicked);
            });

        StatisticManager.LogDialogEnableNotificationsShown();

        dialog.OnRemove += delegate(UINode obj)
        {
            if (okClicked == false)
                StatisticManager.LogDialogEnableNotificationsCloseClicked(Account.instance.EnableNotificaitonInfo.DontShowAgain);
        };
        return dialog;
    }
}
