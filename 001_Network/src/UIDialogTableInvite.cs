/*
 * Opens a table invite dialog. For a sit-and-go poker table with a current weekly tournament, it
 * returns the weekly tournament rating dialog instead. While the invite is open, removing the
 * table removes the dialog at once through an OnRemove subscription. That subscription is dropped
 * when the dialog itself is removed.
 */
using UnityEngine;

public class UIDialogTableInvite
{
    public static string ID
    {
        get
        {
            return "UITableInvite";
        }
    }

    public static UIDialogModal Instantiate(Table _Table)
    {
        // The as cast gives null for tables that are not PokerBase, and for a null table, so those
        // go to the invite.
        var pokerTable = _Table as PokerBase;
        if (pokerTable.IsNotNULL() && pokerTable.IsSitngoTable)
        {
            var weekly = TournamentManager.instance.CurrentWeeklyTournament;
            if (weekly != null)
                return UIDialogWeeklyTournamentRating.Instantiate(weekly, true);
                
        }

        UIDialogModal dialog = null;
        System.Action animateClosing = delegate()
        {
            if (dialog.IsNotNULL())
                dialog.Remove(false);
        };
        // Calls Remove(true), unlike the frame's close action, which calls Remove(false).
        System.Action<UINode> immediateClosing = delegate(UINode _Node)
        {
            if (dialog.IsNotNULL())
                dialog.Remove(true);
        };

        if (_Table.IsNotNULL())
            _Table.OnRemove += immediateClosing;
        
        dialog = UIDialogModal.Instantiate(ID,
            delegate(Rect _DialogRect) {

                return UIWindowFrame.Create(
                            null, "window_invite", _DialogRect,
                            delegate(UINode _Frame, Rect _FrameRect)
                            {
                                UITableInvite contentInvite = UITableInvite.Create(_Frame, "frame_invite", _FrameRect, _Table);

                                return contentInvite.Rect;
                            },
                            animateClosing
                );
            },
            true,
            UIDialog.BehaviourType.HideIfHidden
        );

        // Unsubscribes so that a later removal of the table no longer calls into this removed
        // dialog.
        dialog.OnRemove += delegate(UINode _Node){
            if (_Table.IsNotNULL())
                _Table.OnRemove -= immediateClosing;
        };

        return dialog;
    }
}
