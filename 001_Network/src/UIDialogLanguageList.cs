/*
 * Opens the language picker in a modal dialog. HD builds get a fixed 900x600 size; otherwise the
 * size is the viewport minus 60 on each axis, e.g. 1024x768 gives 964x708. close goes to both the
 * list and the frame, so picking a language or the frame button can dismiss it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class UIDialogLanguageList {
    public static void Instantiate() {
        UIDialogModal dialog = null;
        Action close = delegate {
            if (dialog.IsNotNULL())
                dialog.Remove();
        };
        dialog = UIDialogModal.Instantiate(UILanguageList.ID, AppConfig.IS_HD ? new UISize(900.0f, 600.0f) : new UISize(UICamera.viewPort.width - 60.0f, UICamera.viewPort.height - 60.0f), delegate(Rect _DialogRect) {
            return UIWindowFrame.Create(null, "window", _DialogRect, delegate(UINode _Frame, Rect _FrameRect) {
                UILanguageList _List = UILanguageList.Create(_Frame, "list", _FrameRect, close);
                return _List.Rect;
            }, close);
        });
    }
}
