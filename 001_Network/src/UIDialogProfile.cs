/*
 * Opens a modal showing one player's profile, parented to the given table or, when none is given,
 * to the account's dialog holder. Instantiate builds the modal with a factory that calls
 * CreateContent, which wraps a window frame around an inner frame holding a draggable, clipped
 * profile view. One close action removes the modal, and it is passed to the frame and twice to the
 * profile view. Building the content also logs a profile page view.
 */
using System;
using UnityEngine;

public class UIDialogProfile
{
    public static string ID
    {
        get
        {
            return "UIDialogProfile_{0}";
        }
    }
    /// <summary>
    /// Width leaves a 40-unit margin on the camera width, and height is capped at 580; for example,
    /// a camera height of 900 gives min(580, 780) = 580.
    /// </summary>
    public static UISize DialogSize
    {
        get
        {
            return new UISize(UICamera.width - 40f, Mathf.Min(580f, UICamera.height - 120f));
        }
    }

    public static UIDialogModal Instantiate(Table _Table, PlayerInfo _Player)
    {
        // Declared before the close delegate so the closure can reach the modal assigned below;
        // the null check covers a close that comes before assignment or after removal.
        UIDialogModal dialog = null;
        Action close = delegate()
        {
            if (dialog.IsNotNULL())
            {
                dialog.Remove(false);
            }
        };

        // The player's ID is formatted into the dialog ID, so each player's profile dialog gets
        // its own ID.
        dialog = UIDialogModal.Instantiate(string.Format(ID, _Player.ID), _Table.IsNotNULL() ? _Table : Account.instance.DialogHolder, DialogSize,
            delegate(Rect _DialogRect)
            {
                return CreateContent(null, _DialogRect, _Table, _Player, close);
            }
        );

        return dialog;
    }

    public static UINode CreateContent(UINode _Root, Rect _Rect, Table _Table, PlayerInfo _Player, Action _Close)
    {
        return UIWindowFrame.Create(_Root, "window", _Rect,
            delegate(UINode _Frame, Rect _FrameRect)
            {
                UINode content = UINode.Create(_Frame, "frame", _FrameRect, false);

                // The inner size comes from DialogSize, not from the frame rect; the padding
                // centres it horizontally and uses the same value as the top offset.
                float innerWidth = DialogSize.width - 35;
                float innerHeight = DialogSize.height - 38f;

                float padding = (_FrameRect.width - innerWidth) / 2f;

                UIUtils.CreateInnerFrame(content, new Rect(padding, padding, innerWidth, innerHeight),
                    delegate(Rect _Area)
                    {
                        UIDraggable draggable = UIDraggable.Create(content, "profile", _Area, new Vector2(0f, 1f), false);

                        StatisticManager.LogUIProfilePageOpen(_Player, _Table, "info", false, false);

                        draggable.Movable = UIPlayerProfile.Create(draggable, "content", draggable.RectInLCS, _Player, _Close, UIPlayerProfile.ActionBlock.ShowWithText, true, false, _Table, null, null, null, null, _Close);
                        draggable.EnableAttribute(UIAttributeClipping.ID, true);
                    },
                    false
                );

                return content.Rect;
            },
            _Close
        );
    }
}
