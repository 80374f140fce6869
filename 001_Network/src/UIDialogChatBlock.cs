/*
 * Opens a fixed 890 by 577 modal for a table's chat-block panel. The table is passed both to the
 * modal and to UIChatBlock, along with the row-mode flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIDialogChatBlock
{
  public static string ID
  {
    get { return "UIChatBlock"; }
  }

  public static UIDialogModal Instantiate(bool _OnPlayerRowMode, Table _Table)
  {
    UIDialogModal dialog = null;
    // Handed to the frame as its close action; the dialog is checked because it may still be null
    // or already removed.
    Action close = () =>
    {
      if (dialog.IsNotNULL())
      {
        dialog.Remove();
      }
    };

    dialog = UIDialogModal.Instantiate(ID, _Table, new UISize(890, 577),
      (Rect _DialogRect) =>
      {
        return UIWindowFrame.Create(null, "window_chatBlock", _DialogRect,
          (_Frame, _FrameRect) =>
          {
            UIChatBlock chatblock = UIChatBlock.Create(_Frame, "chatBlock_content", _FrameRect, _OnPlayerRowMode, _Table);

            return (chatblock.Rect);
          },
          close
        );
      },
      true, isPriority: UIPriority.Dialog);

    return dialog;
  }
}
