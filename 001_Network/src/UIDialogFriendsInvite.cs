/*
 * Builds a modal dialog holding the friends-invite panel inside a window frame whose close button
 * removes the dialog. The dialog is returned so the caller can keep a handle to it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class UIDialogFriendsInvite {
    public static UIDialogModal Instantiate() {
        UIDialogModal dialog = null;
        // Given to the frame as its close callback; it checks the captured dialog before removing
        // it.
        Action close = delegate {
            if (dialog.IsNotNULL())
                dialog.Remove();
        };
        dialog = UIDialogModal.Instantiate(UIFriendsInvite.ID, new UISize(909f, 497f), delegate(Rect _DialogRect) {
            return UIWindowFrame.Create(null, "window", _DialogRect, delegate(UINode _Frame, Rect _FrameRect) {
                UIFriendsInvite _Invite = UIFriendsInvite.Create(_Frame, "avatar", _FrameRect);
                return _Invite.Rect;
            }, close);
        });
        return dialog;
    }
}
