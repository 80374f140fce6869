/*
 * Shows a confirmation modal for removing a friend and, when the player confirms, sends a
 * RemoveBuddy packet while a processing overlay covers the screen. The window frame wraps a
 * UIBuddy panel: its confirm action sends the packet, and its cancel action is the shared close
 * lambda.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIDialogBuddyRemove
{
  public static string ID
  {
    get { return "UIDialogBuddyRemove"; }
  }

  public static UIDialogModal Instantiate(PlayerInfo _Friend)
  {
    UIDialogModal dialog = null;
    // Captures the dialog variable rather than its value, so it sees the dialog assigned below;
    // the null check covers a call made before that assignment or after removal.
    System.Action close = () =>
    {
      if (dialog.IsNotNULL())
      {
        dialog.Remove();
      }
    };

    dialog = UIDialogModal.Instantiate(ID, new UISize(740f, 100f),
      (Rect _DialogRect) =>
      {
        return UIWindowFrame.Create(null, "window_buddy", _DialogRect,
          (_Frame, _FrameRect) =>
          {
            UIBuddy buddy = UIBuddy.Create(
              _Frame, "frame_buddy", _FrameRect, _Friend,
              Utility.StringFormat(Language.Get("FRIENDS_DIALOG_REMOVE_TEXT"), _Friend.Nick),
              Language.Get("FRIENDS_DIALOG_REMOVE_BUTTON"),
              () =>
              {
                UIProcessing.Instantiate();
                // Each of the three callbacks clears the overlay; only the first one also
                // refreshes the friend list.
                GameClient.instance.Send(new Network.Packets.RemoveBuddy
                  (_Friend.ID,
                    () =>
                    {
                      UIProcessing.DestroyInstance();
                      FriendManager.instance.RefreshFriends(false);
                    },
                    (_Error) =>
                    {
                      UIProcessing.DestroyInstance();
                    },
                    () =>
                    {
                      UIProcessing.DestroyInstance();
                    }
                ));
              },
              close,
              UIContentButton.ButtonType.Attention
            );

            return buddy.Rect;
          },
          close
        );
      },
      true, isPriority: UIPriority.Dialog);

    return dialog;
  }
}
