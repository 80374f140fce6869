using System;
using UnityEngine;

/// <summary>
/// A friend in the lobby's friend list (UIMenuFriendList): his avatar with the online mark and his
/// nick; a tap runs the list's action for him.
/// </summary>
public class UIMenuFriendListFriend : UIMenuFriendListItem
{
	private PlayerInfo m_Player;

	public override PlayerInfo Player { get { return m_Player; } }

	protected override UIStyle ButtonStyle { get { return UIRender.GetStyle("menu_friend_list_button"); } }

	public static UIMenuFriendListFriend Create(UINode _Group, string _ID, Func<int, Rect> _PlaceToRect, int _Place, Action _Action, PlayerInfo _Friend)
	{
		UIMenuFriendListFriend friend = UITools.CreateObject<UIMenuFriendListFriend>(_Group, _ID);
		friend.m_Player = _Friend;
		friend.Create(_PlaceToRect, _Place, _Group, _Action);
		return friend;
	}

	protected override void CreateContent()
	{
		base.CreateContent();
		if (m_Player == null)
			return;

		Rect rect = RectInLCS;
		float nickHeight = Mathf.Max(12f, rect.height * 0.22f);
		float size = Mathf.Max(0f, rect.height - nickHeight - 4f);
		UIPlayerAvatar.Create(this, "avatar", new Rect((rect.width - size) * 0.5f, 2f, size, size), m_Player, true);
		UIText.Create(this, "nick", new Rect(0f, rect.height - nickHeight, rect.width, nickHeight), m_Player.Nick ?? string.Empty, UIRender.GetStyle("menu_friend_list_nick"));
	}

	public override string DisplayText { get { return m_Player != null ? m_Player.Nick ?? string.Empty : string.Empty; } }
}
