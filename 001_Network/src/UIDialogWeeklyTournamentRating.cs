/*
 * Opens a modal rating dialog for the given weekly tournament, optionally the friends rating, with
 * a close action that removes the dialog and clears the reference.
 */
using UnityEngine;

public class UIDialogWeeklyTournamentRating
{
    public static UIDialogModal Instantiate(WeeklyTournamentInfo _TournamentInfo, bool _FriendsRating = false)
    {
        UIDialogModal dialog = null;
        System.Action close = () =>
        {
            if (dialog.IsNotNULL())
            {
                dialog.Remove();
            }

            dialog = null;
        };

        dialog = UIDialogModal.Instantiate(ID, Size,
        (dialog_rect) =>
        {
            return UIWeeklyTournamentRating.Create(null, "wheekly_tournament_rating", dialog_rect, _TournamentInfo, close, _FriendsRating);
        },
        true,
        hide_delay: 3f);

        return dialog;
    }


    private static string ID { get { return "UIDialogWeeklyTournamentRating"; } }
    /// <summary>
    /// Width is the viewport width capped at 1062, minus 50: a 1000-wide viewport gives 950, and a
    /// 1280-wide one gives 1012.
    /// </summary>
    private static UISize Size{get{return new UISize(Mathf.Min(1062, UICamera.viewPort.width) - 50, 578);}}
}
