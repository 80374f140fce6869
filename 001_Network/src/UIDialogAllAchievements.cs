/*
 * Opens a modal listing all achievements of one player for a given game. The dialog ID is built
 * from the player ID, and the dialog is placed under the account's dialog holder. The close action
 * removes the dialog only if it still exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class UIDialogAllAchievements
{
    #region Public properties

    public static string ID { get { return "UIDialogAllAchievements_{0}"; } }
    #endregion

    #region Public method

    /// <summary>
    /// Instantiate this dialog.
    /// </summary>
    /// <param name="_Player">Player to show</param>
    /// <param name="_GameID">game id</param>
    public static UIDialogModal Instantiate ( PlayerInfo _Player, GameID _GameID )
    {
        UIDialogModal dialog = null;
        Action close = () => 
        {
            if ( ExtensionUINode.IsNotNULL ( dialog ) )
            {
                dialog.Remove ( false );
            }
        };

        dialog = UIDialogModal.Instantiate ( String.Format ( ID, _Player.ID ),
                                             Account.instance.DialogHolder,
                                             new UISize( Mathf.Min( UICamera.viewPort.width - 40, 890 ), 597 ),
                                             _DialogRect => 
            UIWindowFrame.Create ( null, "Window_NotificationDialog", _DialogRect,
                                   ( UINode _Frame, Rect _FrameRect ) =>
            {
                // The RectOffset removes 40 pixels from the bottom of the content area. The full
                // frame rect is still returned, so the frame keeps its full size.
                UIAllAchievements.Create ( _Frame, "all_achievements",
                    new RectOffset(0, 0, 0, 40).Remove ( _FrameRect ), _Player, _GameID );
                return _FrameRect;
            } , close ) );
        return dialog;
    }

    #endregion
}
