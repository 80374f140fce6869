/*
 * Opens a modal dialog for the given poker table: a window frame that holds the card combinations
 * view, with a close action that removes the dialog, passed hide_delay 3.
 */
using UnityEngine;

public class UIDialogCardCombinations
{
    public static string ID { get { return "UICardCombinations"; } }

    public static UIDialogModal Instantiate(PokerBase _TablePoker, Rect _Rect)
    {
        UIDialogModal dialog = null;
        System.Action close = () => 
        {
            // The dialog variable is assigned only after Instantiate returns, so close checks it
            // before calling Remove.
            if(dialog.IsNotNULL())
            {
                dialog.Remove();
            }
        };

        dialog = UIDialogModal.Instantiate(UIDialogChatBlock.ID, _TablePoker, _Rect, (dialog_rect) =>
        {
            return UIWindowFrame.Create(null, "window_combinations", dialog_rect, (frame, frame_rect) =>
            {
                UICardCombinations cardCombinations = UICardCombinations.Create(frame, frame_rect, _TablePoker);

                return cardCombinations.Rect;
            },
            close);
        },
        UIDialogModal.PropertyFlag.Modal, 
        hide_delay: 3f);

        return dialog;
    }
}
