/*
 * Opens the daily quests as a modal that fills the viewport minus 62 in each dimension.
 * UIDailyQuests is built directly as the content and is given the close action.
 */
using UnityEngine;

public class UIDialogDailyQuests
{
  public static string ID
  {
    get { return "UIDialogDailyQuests"; }
  }

  private const float DIALOG_PADDING = 62f;
  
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

    // A 1280 by 720 viewport gives a 1218 by 658 dialog.
    dialog = UIDialogModal.Instantiate(ID, new UISize(UICamera.viewPort.width - DIALOG_PADDING, UICamera.viewPort.height - DIALOG_PADDING),
      (Rect _DialogRect) =>
      {
        return UIDailyQuests.Create(null, "content", _DialogRect, close);
      },
      true, isPriority: UIPriority.Dialog);
  }
}
