/*
 * Two overloads open the same orange-styled transaction dialog, under the account's dialog holder
 * and with a fixed 625x425 size. One adds an action button with its own text; the other shows only
 * caption, text and value. Both hand the close action to the content, so its buttons can dismiss
 * the dialog. Both forward the behaviour type and the show and return callbacks to UIDialogModal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class UIDialogGeneralTransaction {
    #region Constants
    public static string ID { get { return "UIDialogGeneralTransaction"; } }
    #endregion

    #region Static methods
    /// <summary>
    /// The action and its button text go to the content. _ShowDefaultCloseButton is forwarded as
    /// given, and _Return and _ShowAction go to the modal.
    /// </summary>
    public static UIDialogModal Instantiate(string _Caption, string _Text, string _ActionButtonText, string _Value, Action _Action, UIDialog.BehaviourType _BehaviourType = UIDialog.BehaviourType.HideIfHidden, Action _ShowAction = null, Action _Return = null, bool _ShowDefaultCloseButton = true) {
        UIDialogModal dialog = null;
        Action close = delegate {
            if (dialog.IsNotNULL())
                dialog.Remove();
        };
        dialog = UIDialogModal.Instantiate(UIDialogGeneralTransaction.ID, Account.instance.DialogHolder, new UISize(625.0f, 425.0f), delegate(Rect _DialogRect) {
            return UIWindowFrame.Create(null, "Window_GeneralTransaction", _DialogRect, delegate(UINode _Frame, Rect _FrameRect) {
                // close is passed alongside _Action, so the content can dismiss the dialog after
                // running the action.
                UIGeneralTransaction _GeneralTransaction = UIGeneralTransaction.Create(_Frame, _FrameRect, _Caption, _Text, _Value, _ActionButtonText, _Action, close, _ShowDefaultCloseButton);
                return _GeneralTransaction.Rect;
            }, close, UIRender.GetStyle("dialog_orange"), true, true);
        }, true, _Return, UIPriority.Dialog, _ShowAction, _BehaviourType);
        return dialog;
    }

    /// <summary>
    /// This overload has no action. It uses the same ID, holder, size and style as the other
    /// overload, so the two differ only in the content they build.
    /// </summary>
    public static UIDialogModal Instantiate(string _Caption, string _Text, string _Value, UIDialog.BehaviourType _BehaviourType = UIDialog.BehaviourType.HideIfHidden, Action _ShowAction = null, Action _Return = null) {
        UIDialogModal dialog = null;
        Action close = delegate {
            if (dialog.IsNotNULL())
                dialog.Remove();
        };
        dialog = UIDialogModal.Instantiate(UIDialogGeneralTransaction.ID, Account.instance.DialogHolder, new UISize(625.0f, 425.0f), delegate(Rect _DialogRect) {
            return UIWindowFrame.Create(null, "Window_GeneralTransaction", _DialogRect, delegate(UINode _Frame, Rect _FrameRect) {
                UIGeneralTransaction _GeneralTransaction = UIGeneralTransaction.Create(_Frame, _FrameRect, _Caption, _Text, _Value, close);
                return _GeneralTransaction.Rect;
            }, close, UIRender.GetStyle("dialog_orange"), true, true);
        }, true, _Return, UIPriority.Dialog, _ShowAction, _BehaviourType);
        return dialog;
    }
    #endregion
}
