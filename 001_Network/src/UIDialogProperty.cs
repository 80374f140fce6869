/*
 * Shows a fixed 360x332 modal for buying an item's property for a target player, with an ID keyed
 * by the item's type. The property view's success and failure callbacks are forwarded to the
 * caller's optional handlers, and then the modal is closed. The caller's handler always runs
 * before removal, and the modal closes even when no handler was supplied.
 */
using System;
using UnityEngine;

public class UIDialogProperty
{
    private static string ID {
        get {
            return "UIDialogProperty_{0}";
        }
    }


    public static void Instantiate(ShopItem _Item, Property _Property, PlayerInfo _Target, Action _Success, Action<bool> _Failed)
    {
        // Declared before close so the closure can see the modal once it is assigned.
        UIDialogModal dialog = null;
        Action close = delegate() {
            if (dialog.IsNotNULL())
            {
                dialog.Remove(false);
            }
        };

        dialog = UIDialogModal.Instantiate(string.Format(ID, _Item.TypeID), new UISize(360f, 332f),
            delegate(Rect _DialogRect) {
                return UIWindowFrame.Create(null, "window_property", _DialogRect,
                    delegate(UINode _Frame, Rect _FrameRect) {
                        UIItemProperty item = UIItemProperty.Create(_Frame, "frame_buy", _FrameRect, _Item, _Property, _Target, 
                            delegate() {
                                if (_Success != null) {
                                    _Success();
                                }

                                close();
                            },
                            delegate(bool _OpenStore) {
                                // The view's flag is passed through unchanged, and close follows
                                // in either case.
                                if (_Failed != null) {
                                    _Failed(_OpenStore);
                                }

                                close();
                            }
                        );

                        return item.Rect;
                    },
                    close
                );
            }
        );
    }
}
