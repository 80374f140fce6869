/*
 * Shows a red-banner notification for an achievement reward, with the upper-cased group name as
 * title, a reward icon, the reward text and a row of buttons. If the achievement's group cannot be
 * found, nothing is shown. Buttons are built on demand through the callback passed to
 * UIDialogNotification. They always end with a positive claim button that asks the achievement
 * manager to claim the reward by achievement ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIDialogAchievementReward
{
    #region Public properties

    public static string ID { get { return "UIDialogAchievementReward_{0}"; } }
    #endregion

    #region Public method

    /// <summary>
    /// Instantiate this dialog.
    /// </summary>
	public static void Instantiate ( AchievementDescr _AchievementDescr )
	{
        AchievementGroup group = AchievementManager.instance.GetAchievementGroup ( _AchievementDescr.GroupID );

        // An unknown group ID silently skips the dialog.
        if ( group != null )
        {
            Func<UINode, Rect, Action, Rect> createIcon = CreateIcon( _AchievementDescr );

            UIDialogNotification.Instantiate( 
                UIDialogNotificationContent.BannerColor.Red, group.Name.ToUpperInvariant(), null, createIcon,
                UIDialogNotificationContent.CreateTexts ( Language.Get("DAILY_QUESTS_DIALOG_REWARD").ToUpperInvariant(),
                                                          _AchievementDescr.RewardString ),
                _Close => GetButtons( _AchievementDescr ) );
        }
	}
	#endregion

	#region Private methods
		
	private static Func<UINode, Rect, Action, Rect> CreateIcon( AchievementDescr _Descr )
	{
		// The icon fills the whole given rect, and that same rect is returned as the space used.
		// The close action passed in is ignored.
		return ( UINode _Parent, Rect _Rect, Action _Close ) => 
		{
            UIAchievementReward.Create ( _Parent, "inner_root", _Rect, _Descr );
			return _Rect;
		};
	}

    private static UIContentButton [] GetButtons( AchievementDescr _AchievementDescr )
    {
        List<UIContentButton> buttons = new List<UIContentButton> ();

        // The group is looked up again here because this method runs later, from the button
        // callback, rather than during Instantiate.
        AchievementGroup group = AchievementManager.instance.GetAchievementGroup ( _AchievementDescr.GroupID );

        // The neutral "play in" button is added only when the group belongs to other game content
        // and that game has a non-empty launch URL.
        if ( group != null && AchievementManager.instance.IsOtherGameContent( group.GID ) )
        {
            GameInfo gameInfo = Account.instance.GetInfoByGameID( group.GID );

            if ( gameInfo != null && !string.IsNullOrEmpty( gameInfo.LaunchURL ) )
            {
                buttons.Add( new UIContentButton {
                    Text = Utility.StringFormat ( Language.Get( "PLAY_IN" ), gameInfo.Name ).ToUpperInvariant(), 
                    Delegate = () => { PlayIn ( group.GID ); }, 
                    Type = UIContentButton.ButtonType.Neutral } );
            }
        }

        // The claim button is added last, so when the play button exists it comes first in the
        // array.
        buttons.Add ( new UIContentButton
        {
            Text = Language.Get("DAILY_QUESTS_DIALOG_BUTTON_CLAIM_REWARD").ToUpperInvariant(),
            Delegate = () => { ClaimReward( _AchievementDescr.ID ); },
            Type = UIContentButton.ButtonType.Positive } );

        return buttons.ToArray();
    }

    /// <summary>
    /// Go to the external app.
    /// </summary>
    /// <param name="_GameId">Game identifier.</param>
    private static void PlayIn ( GameID _GameId )
    {
        ExternalApp.Open( _GameId, ExternalApp.Location.ACHIEVEMENTS );
    }

    /// <summary>
    /// Claims the reward.
    /// </summary>
    /// <param name="_ID">Achievement identifier</param>
    private static void ClaimReward ( ulong _ID )
    {
        AchievementManager.instance.ClaimReward ( _ID );
    }

    #endregion
}
