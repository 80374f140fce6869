/*
 * Shows a screenshot texture in a modal, using the UIDialogModal overload that takes no size. A
 * window frame wraps a screenshot view, and the same close action, which removes the modal, is
 * given to both the view and the frame.
 */
using UnityEngine;
using System;

public class UIDialogScreenshot
{
    public static string ID
    {
        get
        {
            return "UIDialogScreenshot";
        }
    }

    public static UIDialogModal Instantiate(Texture2D _Screenshot)
    {
        // Declared before close so the closure sees the modal once it is assigned.
        UIDialogModal dialog = null;
        Action close = delegate()
        {
            if (dialog.IsNotNULL())
            {
                dialog.Remove(false);
            }
        };

        dialog = UIDialogModal.Instantiate(ID,
            delegate(Rect _DialogRect) {
                return UIWindowFrame.Create(null, "window_screenshot", _DialogRect,
                            delegate(UINode _Frame, Rect _FrameRect)
                            {
                                UIScreenshot contentScreenshot = UIScreenshot.Create(_Frame, "frame_screenshot", _FrameRect, _Screenshot, close);

                                return contentScreenshot.Rect;
                            },
                            close
                );
            }
        );

        return dialog;
    }
}
