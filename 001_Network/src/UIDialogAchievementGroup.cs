/*
 * Builds a modal dialog showing one achievement group for a player: a 742 by 504 window frame
 * whose content is a UIAchievementGroup. The frame and the content share one close action, which
 * removes the dialog only if it still exists. That lambda captures the dialog variable before it
 * is assigned, so it reads the instance that UIDialogModal.Instantiate returns.
 */
using System;
using System.Collections.Generic;

public class UIDialogAchievementGroup
{
	#region Public properties

	/// <summary>
	/// This is a format string. Instantiate fills {0} with the group ID, so each group gets its own
	/// dialog ID.
	/// </summary>
	public static string ID { get { return "UIDialogAchievementGroup_{0}"; } }
	#endregion

	#region Public method

	public static UIDialogModal Instantiate( PlayerInfo _Player,
                                             AchievementGroup _Group,
                                             Achievement [] _Achievements )
	{
        UIDialogModal dialog = null;
        Action close = () =>
        {
            if ( ExtensionUINode.IsNotNULL ( dialog ) )
            {
                dialog.Remove ( false );
            }
        };

        dialog = UIDialogModal.Instantiate( String.Format ( ID, _Group.ID ),
                                            new UISize(742, 504),
                                            _DialogRect => 
            UIWindowFrame.Create( null, "window_achievement_group", _DialogRect,
                                  ( _Frame, _FrameRect ) =>
           UIAchievementGroup.Create( _Frame, "content", _FrameRect, _Player,
                                      _Group, _Achievements, close ).Rect,
                                  close ) );
        return dialog;
	}
	#endregion
}
