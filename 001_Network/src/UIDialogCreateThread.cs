/*
 * Opens a 720 by 480 modal around UICreateThread. It passes along the caller's action, which takes
 * a PlayerInfo, and the close lambda, so the content can dismiss its own dialog.
 */
using System.Collections.Generic;

using UnityEngine;

using Network;
using Network.Packets;

public class UIDialogCreateThread
{
  public static void Instantiate(System.Action<PlayerInfo> _Action)
  {
    UIDialogModal dialog = null;
    System.Action close = () =>
    {
      if (dialog.IsNotNULL())
      {
        dialog.Remove();
      }
    };

    // The dialog reuses UICreateThread.ID as its identifier.
    dialog = UIDialogModal.Instantiate(UICreateThread.ID, new UISize(720f, 480f),
      (Rect _DialogRect) =>
      {
        return UIWindowFrame.Create(null, "window", _DialogRect,
          (_Frame, _FrameRect) =>
          {
            UICreateThread avatar = UICreateThread.Create(_Frame, "avatar", _FrameRect, _Action, close);

            return (avatar.Rect);
          },
          close
        );
      },
      true, isPriority: UIPriority.Dialog);
  }
}
