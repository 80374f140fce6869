/*
 * Opens the player's collections in a modal up to 1090 wide and 577 high, with a title strip above
 * a UIPlayerCollections panel that receives the close action.
 */
using System.Collections.Generic;

using UnityEngine;

using Network;
using Network.Packets;

public class UIDialogCollection
{
  public static string ID
  {
    get { return "UIDialogCollection"; }
  }

  public static void Instantiate()
  {
    UIDialogModal dialog = null;

    System.Action close = () =>
    {
      if (dialog.IsNotNULL())
      {
        dialog.Remove();
      }
    };

    // The width leaves 40 of margin on narrow screens: a 1024-wide viewport gives 984, and any
    // viewport from 1130 up gives 1090.
    dialog = UIDialogModal.Instantiate(ID, new UISize(
      Mathf.Min(UICamera.viewPort.width - 40.0f, 1090f),
      577),
      (Rect _DialogRect) =>
      {
        return UIWindowFrame.Create(null, "window_collection", _DialogRect, (_Frame, _FrameRect) =>
        {
          UIText title = UIText.Create(
            _Frame, "title", new Rect(_FrameRect.x, _FrameRect.y, _FrameRect.width, 48f),
            Language.Get("COLLECTION").ToUpperInvariant(),
            UIRender.GetStyle("dialog_title_cond"), false
          );

          // The panel skips the top 62, where the 48-high title sits, and 7 at the bottom.
          UIPlayerCollections collection = UIPlayerCollections.Create(
            _Frame, "collections",
            new RectOffset(0, 0, 62, 7).Remove(_FrameRect), close
          );

          return _FrameRect;
        }, close);
      },
      true, isPriority: UIPriority.Dialog);
  }
}
