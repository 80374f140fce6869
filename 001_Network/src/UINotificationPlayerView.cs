using UnityEngine;

/// <summary>
/// The player part of a notification about one player: the avatar centred in a square at the
/// left of the rect, and beside it the nick (title style) over the level (text style).
/// </summary>
public class UINotificationPlayerView : UINode
{
	#region Create
	/// <summary>
	/// _CheckOnline lets the avatar show whether the player is online, as UIPlayerAvatar2 does.
	/// </summary>
	public static UINotificationPlayerView Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, bool _CheckOnline, UIStyle _TitleStyle, UIStyle _TextStyle)
	{
		UINotificationPlayerView view = UITools.CreateObject<UINotificationPlayerView>(_Group, _ID);
		view.Create(_Rect, _Player, _CheckOnline, _TitleStyle, _TextStyle);
		return view;
	}

	private void Create(Rect _Rect, PlayerInfo _Player, bool _CheckOnline, UIStyle _TitleStyle, UIStyle _TextStyle)
	{
		base.Create(_Rect);
		_Rect = RectInLCS;
		if (_Player == null)
			return;

		// The avatar takes a square of the rect's height, inset by a tenth on each side.
		float side = Mathf.Min(_Rect.height, _Rect.width);
		float inset = side * 0.1f;
		UIPlayerAvatar2.Create(this, "avatar", new Rect(_Rect.x + inset, _Rect.y + (_Rect.height - side) * 0.5f + inset, side - inset * 2f, side - inset * 2f), Color.white, _Player, _CheckOnline);

		// The labels share the width right of the avatar, the nick on the upper half.
		Rect labels = new Rect(_Rect.x + side, _Rect.y, Mathf.Max(0f, _Rect.width - side), _Rect.height);
		UILabel.Create(this, "nick", new Rect(labels.x, labels.y, labels.width, labels.height * 0.5f), _Player.Nick ?? string.Empty, _TitleStyle ?? UIStyle.none);
		UILabel.Create(this, "level", new Rect(labels.x, labels.y + labels.height * 0.5f, labels.width, labels.height * 0.5f), Utility.StringFormat(Language.Get("PROFILE_LEVEL_OF_PLAYER"), _Player.Level.ToString()), _TextStyle ?? UIStyle.none);
	}
	#endregion
}
