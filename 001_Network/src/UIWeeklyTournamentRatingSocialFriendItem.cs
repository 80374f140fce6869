/*
 * Builds a rating-list row for a social-network friend, with an avatar, a name and an invite
 * button. Pressing the button sends an invitation through the social manager's friend-list
 * provider and shows a processing overlay until the promise resolves. On success the row logs the
 * invite, caches the friend and replaces the button with an "invitation sent" label. On failure it
 * shows an error dialog and logs the error.
 */
using System;
using UnityEngine;

public class UIWeeklyTournamentRatingSocialFriendItem : UIObjectsListItem
{
    public static UIWeeklyTournamentRatingSocialFriendItem Create (UINode _Group, string _ID, Rect _Rect, SocialFriend _Friend)
    {
        var instance = UITools.CreateObject<UIWeeklyTournamentRatingSocialFriendItem> (_Group, _ID);
        instance.Create (_Rect, _Friend);
        return instance;
    } //Create

    void Create (Rect _Rect, SocialFriend _Friend)
    {
        base.Create (_Rect);

        UIImage.Create (this, "background", RectInLCS, UIRender.GetStyle ("tournaments_rating_background_invitable"));

        // The avatar is a square whose side is the row height minus 15, placed 20 from the left
        // edge.
        UINode avatarNode = UIWebImage.Create (this, "avatar", new Rect (20, 6, RectInLCS.height - 15, RectInLCS.height - 15), AtlasManager.instance.PrefetchGenericImage (_Friend.PictureUrl, int.MaxValue), true, true, UIScaleMode.ScaleToFit);
        UIStyle frameStyle = UIRender.GetStyle ("avatar_white_frame");
        UIResizableNode.Create (avatarNode, "ResizableNode", avatarNode.RectInLCS, delegate (UINode _Node)
        {
            UIFrame.Create (_Node, "icon_boder", frameStyle.AddPaddingToRect (avatarNode.RectInLCS, UIStyleStateType.Normal), frameStyle);
        });

        // The nick starts at the avatar's right edge, and its width leaves 250 at the right for
        // the invite column.
        UIText.Create (this, "nick", new Rect (avatarNode.Rect.xMax, 0, RectInLCS.width - avatarNode.Rect.width - 250, RectInLCS.height), _Friend.Name, UIRender.GetStyle ("tournaments_rating_player_nick"));

        // Both are declared before they are created so the click delegate can capture them.
        // inviteLabel is assigned below, before the row can be clicked.
        UINode inviteButton = null;
        UINode inviteLabel = null;
        // The 40-high button is centred vertically at (row height - 40) / 2 and sits 222 from the
        // right edge.
        inviteButton = UIButton.Create (this, "invite_button", new Rect (RectInLCS.width - 222, (RectInLCS.height - 40) / 2f, 210, 40), Language.Get ("TOURNAMENT_INVITE_BUTTON_SOCIAL").ToUpperInvariant (), UIRender.GetStyle ("tournaments_rating_transparent_button_green"), delegate
        {
            FriendListProviderSocialManager friendsProvider = SocialManager.Instance as FriendListProviderSocialManager;

            // Nothing happens, and no overlay is shown, when the social manager is not a
            // friend-list provider.
            if (friendsProvider == null)
                return;

            UIProcessing.Instantiate ();
            Promises.Promise r = friendsProvider.InviteFriends (string.Empty, new System.Collections.Generic.List<SocialFriend> { _Friend });
            r.OnSuccess (delegate
            {
                // The row may be destroyed while the invitation is pending, so the success
                // handling stops in that case.
                if (this.IsNULL ())
                    return;

                StatisticManager.LogInviteSocialFriend (SocialManager.Instance.SocialName, _Friend);
                friendsProvider.AddInvitedFriendToCache (_Friend);

                inviteButton.gameObject.SetActive (false);
                inviteLabel.gameObject.SetActive (true);
            });
            // The overlay is removed in the resolved handler rather than in the success or failure
            // handlers.
            r.OnResolved (delegate
            {
                UIProcessing.DestroyInstance ();
            });
            r.OnFail (delegate()
            {
                UIDialogText.Instantiate (UIDialogModal.DEFAULT_ID, Language.Get ("ERROR"), Language.Get ("ERROR_CANT_LOGIN_TO_FACEBOOK"), true, UIDialog.BehaviourType.HideIfHidden);
                StatisticManager.LogErrorMessage ("ERROR_CANT_LOGIN_TO_FACEBOOK");
            });
        });

        inviteLabel = UILabel.Create (this, "invited_label", new Rect (RectInLCS.width - 207, (RectInLCS.height - 20) / 2f, 200, 20), Language.Get ("TOURNAMENT_INVITATION_SENT").ToUpperInvariant (), UIRender.GetStyle ("tournaments_rating_invited_label"));
        // Hidden until an invitation succeeds.
        inviteLabel.gameObject.SetActive (false);
    } //Create
} //UIWeeklyTournamentRatingSocialFriendItem
