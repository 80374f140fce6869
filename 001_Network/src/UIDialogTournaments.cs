/*
 * Opens the tournaments list dialog under the account's dialog holder, after TournamentManager
 * reads its data. The content builder lays out a background tile, the list, an inner frame, a
 * title and, under some conditions, a button that opens the previous weekly tournament's rating.
 * The list gets two actions. One is close, which removes the dialog and clears the captured
 * reference. The other closes the dialog and opens a new one, rebuilding it with fresh data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class for tournament list dialog.
/// </summary>
public class UIDialogTournaments
{
    /// <summary>
    /// Gets the identifier.
    /// </summary>
    /// <value>The identifier.</value>
    public static string ID { get { return "UIDialogTournaments"; } }

    /// <summary>
    /// Call to create dialog description.
    /// </summary>
    /// <returns>Dialog.</returns>
	public static UIDialogModal Instantiate()
    {
        TournamentManager.instance.Read();

        UIDialogModal dialog = null;
        Action close = () => 
        { 
            if (dialog.IsNotNULL())
            {
                dialog.Remove();
            }

            // Clearing the captured reference makes a second close call do nothing.
            dialog = null;
        };

        dialog = UIDialogModal.Instantiate(ID, Account.instance.DialogHolder, new UISize(940, 540), (dialog_rect) =>
        {
            return UIWindowFrame.Create(null, "window_frame", dialog_rect, (frame, frame_rect) =>
            {
                UIStyle tileStyle = UIRender.GetStyle("menu_inner_frame");
                UINode background = UIImage.Create(frame, "inner_frame_background", frame_rect, UIRender.GetStyle("menu_inner_tile"));
                // The rect shrinks by the tile padding and by 40 at top and bottom before the list
                // is created; the list's own rect then drives the outer layout.
                frame_rect = tileStyle.Padding.Remove(frame_rect);
                frame_rect = new RectOffset(0, 0, 40, 40).Remove(frame_rect);

                UITournamentsList list = UITournamentsList.Create(frame, "tournaments_list", frame_rect, close, () =>
                        {
                            close();
                            Instantiate();
                        }
                    );

                frame_rect = list.Rect;
                background.Rect = frame_rect;

                // The rect grows back out: by the padding for the inner frame, then by 40 at top
                // and bottom. This gives the bands where the title (at yMin - 10) and the button
                // (at yMax - 30) sit, and it is the rect the builder returns.
                frame_rect = tileStyle.Padding.Add(frame_rect);

                UIFrame.Create(frame, "inner_frame", frame_rect, tileStyle);
                frame_rect = new RectOffset(0, 0, 40, 40).Add(frame_rect);

                string captionID = "TOURNAMENTS_MAIN_CAPTION";
                // The special caption is used only when the app has more than one game ID and
                // poker is one of them.
                if(AppConfig.GAMES_ID.Count > 1 && AppConfig.GAMES_ID.Contains(GameID.POKER))
                {
                    captionID = "TOURNAMENTS_MAIN_CAPTION_SPECIAL";
                }

                UIText.Create(frame, "title", new Rect(20, frame_rect.yMin - 10, frame_rect.width - 40, 40), Language.Get(captionID).ToUpperInvariant(), UIRender.GetStyle("tournaments_window_title"));
                
                if(TournamentManager.instance.PreviousWeeklyTournament != null)
                {
                    // The rating button needs a previous weekly tournament, plus either a current
                    // or a next one, or a previous one flagged FinishedRecently.
                    if(TournamentManager.instance.CurrentWeeklyTournament != null || TournamentManager.instance.NextWeeklyTournament != null || TournamentManager.instance.PreviousWeeklyTournament.FinishedRecently)
                    {
                        UIButton.Create(frame, "tournaments_weekly_button__rating_prev", new Rect(30, frame_rect.yMax - 30, frame_rect.width/2, 30),
                           Language.Get("TOURNAMENTS_WEEKLY_RATING_PREV").ToUpperInvariant(),
                           UIRender.GetStyle("tournaments_weekly_rating_prev_label"),
                           () =>
                           {
                               UIDialogWeeklyTournamentRating.Instantiate(TournamentManager.instance.PreviousWeeklyTournament);
                           }
                       );
                    }
                }

                return frame_rect;
            },
            close);
        },
        true,
        hide_delay: 3f);

        return dialog;
    }
}
