/*
 * Opens a 740 by 100 modal asking whether to add a player as a friend. The UIBuddy content shows
 * the formatted prompt and an add button. Pressing the button shows the processing indicator and
 * sends an AddBuddy packet. On success a success text dialog appears. On failure the error text is
 * shown in a failure dialog and an error statistic is logged. The third callback only removes the
 * processing indicator.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dialog displayed to add a player as friend.
/// </summary>
public class UIDialogBuddyAdd
{
	#region Public properties

	public static string ID { get { return "UIDialogBuddyAdd"; } }
	#endregion

	#region Public method

	/// <summary>
	/// Instantiate this dialog.
    /// </summary>
    public static UIDialogModal Instantiate ( PlayerInfo _Friend )
    {
		UIDialogModal dialog = null;
        Action close = () => 
		{
			if ( ExtensionUINode.IsNotNULL ( dialog ) ) dialog.Remove(false);
		};

        dialog = UIDialogModal.Instantiate ( ID, new UISize(740f, 100f),
                                             _DialogRect => 
            UIWindowFrame.Create ( null, "window_buddy", _DialogRect,
                                   ( _Frame, _FrameRect ) => 
            {
                UIBuddy cont = UIBuddy.Create ( _Frame, "frame_buddy", 
                    _FrameRect, _Friend, 
                    Utility.StringFormat ( Language.Get ( "FRIENDS_DIALOG_ADD_TEXT" ), _Friend.Nick ),
                    Language.Get("FRIENDS_DIALOG_ADD_BUTTON"), () => 
                {
                    // The processing indicator is shown before sending. Each of the three packet
                    // callbacks destroys it, so it does not stay on screen whichever way the
                    // request ends.
                    UIProcessing.Instantiate();
                    
                    GameClient.instance.Send( new Network.Packets.AddBuddy ( _Friend.ID,
                        () => 
                        {
                            UIProcessing.DestroyInstance ();
                            UIDialogText.Instantiate ( UIDialogModal.DEFAULT_ID,
                                Language.Get("REQUEST_SUCCESS_DIALOG_TITLE"),
                                Language.Get("PACKET_CODE_ADD_BUDDY_1"), true,
                                UIDialog.BehaviourType.HideIfHidden, true);
                        }, _Error => 
                        {
                            UIProcessing.DestroyInstance ();
                            UIDialogText.Instantiate ( UIDialogModal.DEFAULT_ID,
                                Language.Get("REQUEST_FAILURE_DIALOG_TITLE"), _Error,
                                true, UIDialog.BehaviourType.HideIfHidden, false );
                            // The failure statistic is logged after the dialog is shown and only
                            // on the error path.
                            StatisticManager.LogErrorMessage ( "ERROR_ADD_FRIEND" );
                        }, () => { UIProcessing.DestroyInstance (); } ) );
                }, close, UIContentButton.ButtonType.Positive );
                return cont.Rect;
            }, close ) );
		return dialog;
	}
	#endregion
}
