/*
 * Builds a modal around a store item page with a title, up to two optional buttons, a selection
 * and a payment request. The shared close action runs the caller's _Close first and then removes
 * the modal. _CanClose decides whether the frame gets a close action, and the same flag goes to
 * the modal. The second overload only adds a default size of 900x100.
 */
using UnityEngine;
using System;

public class UIDialogStoreItem
{
    public static UIDialogModal Instantiate(string _ID, UISize _Size, string _Title, UIContentButton? _BuyButton, UIContentButton? _SecondButton, StoreItem.Select _Select, PaymentManager.ItemRequestDesc _Request, bool _CanClose = true, Action _Close = null, UIPriority _Priority = UIPriority.Dialog, UIDialog.BehaviourType _BehaviourType = UIDialog.BehaviourType.HideIfHidden)
    {
        UIDialogModal dialog = null;

        // The caller's _Close runs before removal, and it runs even when the modal is already
        // gone.
        Action close = delegate()
        {
            if (_Close != null)
            {
                _Close();
            }

            if (dialog.IsNotNULL())
            {
                dialog.Remove(false);
            }
        };

        dialog = UIDialogModal.Instantiate(_ID, _Size,
            delegate(Rect _DialogRect)
            {
                return UIWindowFrame.Create(
                    null, "window", _DialogRect,
                    delegate(UINode _Frame, Rect _FrameRect)
                    {
                        return UIStoreItem.Create(_Frame, "store_item_page", _FrameRect, _BuyButton, _SecondButton, _Title, close, _Select, _Request).Rect;
                    },
                    _CanClose ? close : null
                );
            },
            _CanClose,
            null,
            _Priority,
            _BehaviourType
        );

        return dialog;
    }

    public static UIDialogModal Instantiate(string _ID, string _Title, UIContentButton? _BuyButton, UIContentButton? _SecondButton, StoreItem.Select _Select, PaymentManager.ItemRequestDesc _Request, bool _CanClose = true, Action _Close = null, UIPriority _Priority = UIPriority.Dialog, UIDialog.BehaviourType _BehaviourType = UIDialog.BehaviourType.HideIfHidden)
    {
        return Instantiate(_ID, new UISize(900, 100), _Title, _BuyButton, _SecondButton, _Select, _Request, _CanClose, _Close, _Priority, _BehaviourType);
    }
}
