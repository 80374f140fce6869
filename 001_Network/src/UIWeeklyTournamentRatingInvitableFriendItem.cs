/*
 * Draws one list row for a game friend who has no place in the weekly rating: a background, a
 * framed avatar, the nickname and an invite button. Pressing the button sends an invite packet
 * with the player's ID, hides the button and shows a sent label. The swap happens at once, and
 * errors reported for the packet are only logged.
 */
using System;
using UnityEngine;

public class UIWeeklyTournamentRatingInvitableFriendItem : UIObjectsListItem
{
    public static UIWeeklyTournamentRatingInvitableFriendItem Create(UINode _Group, String _ID, Rect _Rect, PlayerInfo _Player)
    {
        var t = UITools.CreateObject<UIWeeklyTournamentRatingInvitableFriendItem>(_Group, _ID);
        t.Create(_Rect, _Player);
        return t;
    }
    private void Create(Rect _Rect, PlayerInfo _Player)
    {
        Create(_Rect);
        UIImage.Create(this, "background", RectInLCS, UIRender.GetStyle("tournaments_rating_background_invitable"));
        // The avatar is a square whose side is the row height minus 15; in a 68-high row that is
        // 53.
        var avatarNode = UIPlayerAvatar.Create(this, "avatar", new Rect(20, 6f, RectInLCS.height - 15f, RectInLCS.height - 15f), _Player);
        {
            var frameStyle = UIRender.GetStyle("avatar_white_frame");
            UIResizableNode.Create(avatarNode, "ResizableNode", avatarNode.RectInLCS, node =>
            {
                UIFrame.Create(node, "icon_boder", frameStyle.AddPaddingToRect(avatarNode.RectInLCS, UIStyleStateType.Normal), frameStyle);
            });
        }
        // The nickname starts at the avatar's right edge and leaves 250 units on the right for the
        // invite controls.
        UIText.Create(this, "nick", new Rect(avatarNode.Rect.xMax, 0f, RectInLCS.width - avatarNode.Rect.width - 250f, RectInLCS.height), _Player.Nick, UIRender.GetStyle("tournaments_rating_player_nick"));
        // Declared before the click handler so it can capture both; inviteLabel is assigned before
        // any click can occur.
        UINode inviteButton = null;
        UINode inviteLabel = null;
        inviteButton = UIButton.Create(this, "invite_button", new Rect(RectInLCS.width - 222f, (RectInLCS.height - 40f) / 2f, 210f, 40f), Language.Get("TOURNAMENT_INVITE_BUTTON").ToUpperInvariant(), UIRender.GetStyle("tournaments_rating_transparent_button"), () =>
        {
            GameClient.instance.Send(new Network.Packets.InviteBuddyWeeklyTn(_Player.ID, null, (_Error) => { Print.LogError(_Error); }));
            inviteButton.gameObject.SetActive(false);
            inviteLabel.gameObject.SetActive(true);
        });
        inviteLabel = UILabel.Create(this, "invited_label", new Rect(RectInLCS.width - 207f, (RectInLCS.height - 20f) / 2f, 200f, 20f), Language.Get("TOURNAMENT_INVITATION_SENT").ToUpperInvariant(), UIRender.GetStyle("tournaments_rating_invited_label"));
        // Hidden until the invite button is pressed.
        inviteLabel.gameObject.SetActive(false);
    }
}
