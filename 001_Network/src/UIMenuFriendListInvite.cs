using System;
using UnityEngine;

/// <summary>
/// The "+" place at the end of the lobby's friend list (UIMenuFriendList): a tap opens the search
/// of new friends. It stands for no player.
/// </summary>
public class UIMenuFriendListInvite : UIMenuFriendListItem
{
	public override PlayerInfo Player { get { return null; } }

	protected override UIStyle ButtonStyle { get { return UIRender.GetStyle("menu_friend_list_invite"); } }

	public static UIMenuFriendListInvite Create(UINode _Group, string _ID, Func<int, Rect> _PlaceToRect, int _Place, Action _Action)
	{
		UIMenuFriendListInvite invite = UITools.CreateObject<UIMenuFriendListInvite>(_Group, _ID);
		invite.Create(_PlaceToRect, _Place, _Group, _Action);
		return invite;
	}

	protected override void CreateContent()
	{
		base.CreateContent();
		Rect rect = RectInLCS;
		UIImage.Create(this, "plus", new Rect(0f, 0f, rect.width, rect.height), UIRender.GetStyle("menu_friend_list_plus"));
	}

	public override string DisplayText { get { return "+"; } }
}
