using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The content of the "invite friends" dialog of the tables (UIDialogFriendsInvite): the invite
/// offers of InviteManager (the redeem code by SMS, e-mail or the social network), one UIInvite
/// each in a list that scrolls, loaded when the dialog opens; a note when none is available.
/// </summary>
public class UIFriendsInvite : UINode
{
	#region Constants

	public const string ID = "UIFriendsInvite";

	private const float ITEM_HEIGHT = 360f;
	private const float SPACE = 10f;

	#endregion

	#region Create

	public static UIFriendsInvite Create(UINode _Group, string _ID, Rect _Rect)
	{
		UIFriendsInvite node = UITools.CreateObject<UIFriendsInvite>(_Group, _ID);
		node.Create(_Rect);
		node.Load();
		return node;
	}

	#endregion

	#region Private

	private void Load()
	{
		Rect rect = RectInLCS;
		UILoader loader = UILoader.Create(this, "loader", rect, string.Empty);

		InviteManager.LoadInviteInfo(delegate(List<InviteInfo> _Infos)
		{
			if (this.IsNULL())
				return;
			if (loader.IsNotNULL())
				loader.Remove();

			if (_Infos == null || _Infos.Count == 0)
			{
				ShowUnavailable();
				return;
			}

			UIDraggable list = UIDraggable.Create(this, "invites", rect, new Vector2(0f, 1f), false);
			float y = 0f;
			for (int i = 0; i < _Infos.Count; ++i)
			{
				UIInvite invite = UIInvite.Create(list.Movable, "invite_" + i, new Rect(0f, y, rect.width, ITEM_HEIGHT), _Infos[i]);
				y += invite.RectInLCS.height + SPACE;
			}
			list.Movable.ApplyBoundChildRectToSelf();
			list.EnableAttribute(UIAttributeClipping.ID, true);
		},
		delegate(string _Error)
		{
			if (this.IsNULL())
				return;
			if (loader.IsNotNULL())
				loader.Remove();
			Print.LogWarning(_Error);
			ShowUnavailable();
		});
	}

	private void ShowUnavailable()
	{
		UIText.Create(this, "no_invites", new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width, 120f),
			Language.Get("FRIENDS_INVITE_UNAVAILABLE", false, "Invitations are not available now"), UIRender.GetStyle("menu_message_label"));
	}

	#endregion
}
