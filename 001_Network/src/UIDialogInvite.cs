/*
 * Loads invite info and opens the invite dialog for the entry whose name matches. It falls back to
 * the friends menu on its invite page when no entry matches or loading fails. The second overload
 * builds the dialog for a given InviteInfo and returns it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIDialogInvite {
    public static void Instantiate(string _Name) {
        InviteManager.LoadInviteInfo(delegate(List<InviteInfo> _Info) {
            UIDialogModal dialog = null;
            // The loop does not stop at a match, so every entry with that name opens a dialog and
            // the variable holds the last one.
            foreach (InviteInfo _Invite in _Info) {
                if (_Invite.Name == _Name)
                    dialog = UIDialogInvite.Instantiate(_Invite);
            }
            // The fallback runs only when nothing matched.
            if (dialog.IsNULL()) {
                MenuFriends.Instantiate(UIFriends.PageType.Invite);
            }
        }, delegate {
			MenuFriends.Instantiate(UIFriends.PageType.Invite);
		});
    }

    public static UIDialogModal Instantiate(InviteInfo _Info) {
        UIDialogModal dialog = null;
        Action close = delegate {
            if (dialog.IsNotNULL())
                dialog.Remove();
        };
        dialog = UIDialogModal.Instantiate(UIInvite.ID, new UISize(918.0f, 578.0f), delegate(Rect _DialogRect) {
            return UIWindowFrame.Create(null, "window", _DialogRect, delegate(UINode _Frame, Rect _FrameRect) {
                UIInvite _Invite = UIInvite.Create(_Frame, "avatar", _FrameRect, _Info);
                return _Invite.Rect;
            }, close);
        });
        return dialog;
    }
}
