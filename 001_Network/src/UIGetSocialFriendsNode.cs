using System;
using UnityEngine;

/// <summary>
/// The invitation to bring in the player's friends from a social network, where a friends list is
/// still empty (the social friends view, the weekly tournament's friends rating): a picture, a
/// text and the login button, which runs the caller's action (log in and add the friends).
/// As a row of an objects list it is never selected.
/// </summary>
public class UIGetSocialFriendsNode : UIObjectsListItem
{
	#region Constants

	private const float BUTTON_WIDTH = 300f;
	private const float BUTTON_HEIGHT = 60f;

	#endregion

	#region Fields

	private Action m_Action;

	#endregion

	#region Create

	public static UIGetSocialFriendsNode Create(UINode _Group, string _ID, Rect _Rect, Action _Action)
	{
		UIGetSocialFriendsNode node = UITools.CreateObject<UIGetSocialFriendsNode>(_Group, _ID);
		node.Create(_Rect, _Action);
		return node;
	}

	private void Create(Rect _Rect, Action _Action)
	{
		base.Create(_Rect);
		m_Action = _Action;

		UIStyle icon = UIRender.GetStyle("get_social_friends_icon");
		float iconHeight = Mathf.Min(icon.SpriteSize.height, RectInLCS.height - BUTTON_HEIGHT - 70f);
		if (iconHeight > 0f)
		{
			float iconWidth = icon.SpriteSize.height > 0f ? icon.SpriteSize.width * iconHeight / icon.SpriteSize.height : iconHeight;
			UIImage.Create(this, "icon", new Rect((RectInLCS.width - iconWidth) / 2f, 0f, iconWidth, iconHeight), icon);
		}
		else
		{
			iconHeight = 0f;
		}

		UIText.Create(this, "text", new Rect(10f, iconHeight + 5f, RectInLCS.width - 20f, 60f),
			Language.Get("FRIENDS_GET_SOCIAL_FRIENDS_TEXT"), UIRender.GetStyle("notification_text"));
		UIButton.Create(this, "button_login", new Rect((RectInLCS.width - BUTTON_WIDTH) / 2f, RectInLCS.height - BUTTON_HEIGHT - 5f, BUTTON_WIDTH, BUTTON_HEIGHT),
			true, false, false, Language.Get("FRIENDS_GET_SOCIAL_FRIENDS_BUTTON"), UIContentButton.ButtonType.Positive.ToStyle(), OnLogin);
	}

	#endregion

	#region Properties

	/// <summary>The invitation is never selected.</summary>
	public override bool Selected { get { return false; } set { } }

	#endregion

	#region Private

	private void OnLogin()
	{
		if (m_Action != null)
			m_Action();
	}

	#endregion
}
