/*
 * Opens a modal with the private-table form for the given table info, using the modal overload
 * that takes no size.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Network;
using Network.Packets;

public class UIDialogCreatePrivateTable
{
  public static string ID
  {
    get { return "UIDialogCreatePrivateTable"; }
  }

  public static void Instantiate(TableInfo _Table, Action _Success)
  {
    UIDialogModal dialog = null;
    // Shared by the frame's close button and the form's completion callback.
    Action close = () =>
    {
      if (dialog.IsNotNULL())
      {
        dialog.Remove();
      }
    };

    dialog = UIDialogModal.Instantiate(ID,
      (Rect _DialogRect) =>
      {
        return UIWindowFrame.Create(null, "window_create_private_table", _DialogRect,
          (_Frame, _FrameRect) =>
          {
            UICreatePrivateTable createTable = UICreatePrivateTable.Create(
              _Frame, "create_private_table", _FrameRect, _Table,
              () =>
              {
                // The dialog is removed before _Success runs, so the callback sees it already
                // closed.
                close();

                if (_Success != null)
                  _Success();
              });

            return (createTable.Rect);
          },
          close
        );
      },
      true, UIDialog.BehaviourType.HideIfHidden);
  }
}
