/*
 * Opens the password reset modal at 591x283 and lets the reset content move it vertically through
 * a callback that receives a rect. The callback places the dialog so that the content's text field
 * ends just above that rect. The dialog is never moved lower than its centred position. It reads
 * and writes dialog.DialogRect, so it depends on the modal having been assigned by then.
 */
using UnityEngine;
using System;

public class UIDialogResetPassword
{
    public static string ID
    {
        get
        {
            return "UIDialogResetPassword";
        }
    }

    public static UIDialogModal Instantiate()
    {
        UIDialogModal dialog = null;
        Action close = delegate()
        {
            if (dialog.IsNotNULL())
            {
                dialog.Remove(false);
            }
        };

        dialog = UIDialogModal.Instantiate(UIResetPassword.ID, new UISize(591f, 283f),
            delegate(Rect _DialogRect) {
                return UIWindowFrame.Create(null, "window_forgot_password", _DialogRect,
                            delegate(UINode _Frame, Rect _FrameRect)
                            {
                                // Set to null first so the callback below can refer to the content
                                // being created.
                                UIResetPassword contentResetPassword = null;
                                contentResetPassword = UIResetPassword.Create(_Frame, "frame_forgot_password", _FrameRect, close,
                                                        delegate(Rect _Rect)
                                                        {
                                                            Rect dialogRect = dialog.DialogRect;
                                                            // The content's vertical offset from the top of the
                                                            // dialog.
                                                            float oldPos = contentResetPassword.RectInWCS.y - dialogRect.y; 
                                                            float prevDefaultPos = (UICamera.height - dialogRect.height) * 0.5f;

                                                            // Puts the text field's bottom at camera height
                                                            // minus _Rect.height. Example: with height 720, a
                                                            // _Rect 300 high, offset 40 and a text field at y
                                                            // 100 that is 40 high, y = 720-300-40-100-40 = 240.
                                                            dialogRect.y = UICamera.height - _Rect.height - oldPos - contentResetPassword.TextFieldRect.y - contentResetPassword.TextFieldRect.height;

                                                            // Continuing the example with a dialog 283 high, the
                                                            // centred y is 218.5; since 240 is larger, y is
                                                            // clamped to 218.5, so the dialog only ever moves
                                                            // up.
                                                            if (dialogRect.y > prevDefaultPos)
                                                            {
                                                                dialogRect.y = prevDefaultPos;
                                                            }

                                                            dialog.DialogRect = dialogRect;
                                                        }
                                                    );

                                return contentResetPassword.Rect;
                            },
                            close
                );
            }
        );

        return dialog;
    }
}
