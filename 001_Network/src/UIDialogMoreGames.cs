/*
 * Opens a modal dialog with a framed panel of the account's games that are enabled as apps, in
 * priority order, and says whether there are enough of them to show it. The close action captures
 * the dialog variable, which is set only after the modal is created, so it removes whatever that
 * variable holds when it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIDialogMoreGames
{
    
    public static void Instantiate()
    {
        UIDialogModal dialog = null;
        Action close = () => {
            if (dialog.IsNotNULL())
                dialog.Remove();
            
        };
        
        dialog = UIDialogModal.Instantiate(
            "DialogMoreGames",
            new UISize(UICamera.width - 40, Mathf.Min(580, UICamera.height - 60)),
            (Rect _DialogRect) => {
                return UIWindowFrame.Create(
                    null,
                    "window",
                    _DialogRect,
                    (UINode _Frame, Rect _FrameRect) => {
                        var panel = UIMoreGames.Create(_Frame, "more_games", _FrameRect, EnabledBannerGames);
                        return panel.Rect;
                    },
                    close
                );
            }
        );
	}
	
	
	#region Helper
	public static bool CanShow
	{
		get {
			var games = EnabledBannerGames;
			// The games are queried afresh on each read, and more than two are needed: with
			// exactly two, CanShow is false.
			return games != null && games.Count() > 2;
		}
	}
    static IEnumerable<GameInfo> EnabledBannerGames
    {
        get {
			return Account.instance.GetGames(GameInfo.EnabledAsApp, GameInfo.ByPriorityAndCurAppsOrder(false));
        }
    }
	#endregion
}
