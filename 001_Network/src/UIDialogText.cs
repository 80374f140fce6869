/*
 * Shows a modal with a title, a message and buttons inside a window frame. The first overload does
 * the work, and the others fill in defaults. The defaults are a 740x100 size and a single OK
 * button, whose text comes from the language table, with or without a delegate. The last overload
 * uses BehaviourType.Nothing instead of HideIfHidden. Auto-hide, when enabled, passes the modal a
 * predicate that always returns true; otherwise null is passed.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class UIDialogText
{
    /// <summary>
    /// These defaults apply to every overload's optional flags, although some overloads repeat them
    /// as literals.
    /// </summary>
    private const bool CANCLOSE_DEFAULT = true;
    private const UIPriority PRIORITY_DEFAULT = UIPriority.Dialog;
    private const UIDialog.BehaviourType BEHAVIOUR_DEFAULT = UIDialog.BehaviourType.HideIfHidden;
    private const bool CANAUTOHIDE_DEFAULT = false;

    public static UIDialogModal Instantiate(string _ID, UISize _Size, string _Title, string _Message, UIContentButton[] _Buttons, bool _CanClose = CANCLOSE_DEFAULT, UIPriority _Priority = PRIORITY_DEFAULT, UIDialog.BehaviourType _BehaviourType = BEHAVIOUR_DEFAULT, bool _CanAutoHide = CANAUTOHIDE_DEFAULT)
    {
        UIDialogModal Dialog = null;

        Action Close = delegate()
        {
            if (Dialog.IsNotNULL())
            {
                Dialog.Remove(false);
            }
        };

        // Passed only when _CanAutoHide is true, and it never refuses.
        Func<bool> canAutoHide = delegate()
        {
            return true;
        };

        Dialog = UIDialogModal.Instantiate(_ID, _Size,
            delegate(Rect _DialogRect)
            {
                return UIWindowFrame.Create(
                    null, "window", _DialogRect,
                    delegate(UINode _Frame, Rect _FrameRect)
                    {
                        UITextPage page = UITextPage.Create(_Frame, "text_page", _FrameRect, UIContentStyle.Modal, _Title, _Message, _Buttons, Close);
                        return page.Rect;
                    },
                    _CanClose ? Close : null
                );
            },
            _CanClose,
            null,
            _Priority,
            _BehaviourType,
            _CanAutoHide ? canAutoHide : null
        );

        return Dialog;
    }

    public static UIDialogModal Instantiate(string _ID, string _Title, string _Message, UIContentButton[] _Buttons, bool _CanClose = CANCLOSE_DEFAULT, UIPriority _Priority = UIPriority.Dialog, UIDialog.BehaviourType _BehaviourType = UIDialog.BehaviourType.HideIfHidden, bool _CanAutoHide = false)
    {
        return Instantiate(_ID, new UISize(740, 100f), _Title, _Message, _Buttons, _CanClose, _Priority, _BehaviourType, _CanAutoHide);
    }

    public static UIDialogModal Instantiate(string _ID, string _Title, string _Message, Action _Delegate, bool _CanClose = CANCLOSE_DEFAULT, bool _CanAutoHide = false)
    {
        return Instantiate(_ID, new UISize(740, 100f), _Title, _Message, new UIContentButton[]{ new UIContentButton(){ Text = Language.Get("GENERAL_OK"), Delegate = _Delegate} }, _CanClose, UIPriority.Dialog, UIDialog.BehaviourType.HideIfHidden, _CanAutoHide);
    }

    public static UIDialogModal Instantiate(string _ID, string _Title, string _Message, bool _CanClose = CANCLOSE_DEFAULT, UIDialog.BehaviourType _BehaviourType = UIDialog.BehaviourType.HideIfHidden, bool _CanAutoHide = false)
    {
        // The OK button carries no delegate of its own.
        return Instantiate(_ID, new UISize(740, 100f), _Title, _Message, new UIContentButton[]{ new UIContentButton(){ Text = Language.Get("GENERAL_OK")} }, _CanClose, UIPriority.Dialog, _BehaviourType, _CanAutoHide);
    }

    public static UIDialogModal Instantiate(string _ID, string _Title, string _Message, UISize _Size, bool _CanClose = CANCLOSE_DEFAULT, bool _CanAutoHide = false)
    {
        return Instantiate(_ID, _Size, _Title, _Message, new UIContentButton[]{ new UIContentButton(){ Text = Language.Get("GENERAL_OK")} }, _CanClose, UIPriority.Dialog, UIDialog.BehaviourType.HideIfHidden, _CanAutoHide);
    }

    /// <summary>
    /// _Priority comes before _CanClose here, which sets this overload apart from the one at 595 by
    /// argument types.
    /// </summary>
    public static UIDialogModal Instantiate(string _ID, string _Title, string _Message, UIContentButton[] _Buttons, UIPriority _Priority, bool _CanClose = CANCLOSE_DEFAULT, bool _CanAutoHide = false)
    {
        return Instantiate(_ID, new UISize(740, 100f), _Title, _Message, _Buttons, _CanClose, _Priority, UIDialog.BehaviourType.Nothing, _CanAutoHide);
    }
}
