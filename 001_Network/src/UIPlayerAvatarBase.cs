using System;
using UnityEngine;

/// <summary>
/// The avatar picture of a player: the default avatar under the player's own picture (fetched
/// by AtlasManager.PrefetchAvatar from the avatar host with the avatar's data hash), the support
/// avatar for the support accounts, the banned/pending pictures when the server marks the avatar so, and, when asked to check online, an online mark. Subclasses choose how the picture is
/// drawn (CreateImage: plain, round, masked). Setting Player rebuilds it.
/// </summary>
public abstract class UIPlayerAvatarBase : UINode
{
	#region Fields
	private PlayerInfo m_Player;
	private bool m_CheckOnline;
	private UIScaleMode m_ScaleMode = UIScaleMode.ScaleToFill;
	private UINode m_Content;
	private IImage m_Image;
	#endregion

	#region Properties
	/// <summary>
	/// The player shown (null shows the default avatar); setting another rebuilds the picture.
	/// </summary>
	public PlayerInfo Player
	{
		get { return m_Player; }
		set
		{
			m_Player = value;
			Rebuild();
		}
	}

	/// <summary>The picture node, as drawn by the subclass.</summary>
	public IImage Image
	{
		get { return m_Image; }
	}

	/// <summary>Whether the online mark is shown for online players.</summary>
	public bool CheckOnline
	{
		get { return m_CheckOnline; }
	}
	#endregion

	#region Public
	/// <summary>
	/// Creates the avatar of _Player; _ScaleMode tells how the picture fills the rect.
	/// </summary>
	public void Create(Rect _Rect, PlayerInfo _Player, bool _CheckOnline, UIScaleMode _ScaleMode)
	{
		base.Create(_Rect);

		m_Player = _Player;
		m_CheckOnline = _CheckOnline;
		m_ScaleMode = _ScaleMode;
		Rebuild();
	}

	/// <summary>
	/// The style of the picture of a player (null gives the default avatar).
	/// </summary>
	public static UIStyle GetAvatarStyle(PlayerInfo _Player)
	{
		if (_Player == null)
		{
			return null;
		}
		if (_Player.UseSupportAvatar)
		{
			return UIRender.GetStyle("support_avatar");
		}
		if (_Player.Avatar != null)
		{
			if (_Player.Avatar.Equals("banned", StringComparison.InvariantCultureIgnoreCase))
			{
				return UIRender.GetStyle("banned_avatar");
			}
			if (_Player.Avatar.Equals("pending", StringComparison.InvariantCultureIgnoreCase))
			{
				return UIRender.GetStyle("pending_avatar");
			}
		}
		if (AtlasManager.instance == null)
		{
			return null;
		}
		// The account's own avatar hash is the one of Account.instance, which the profile updates.
		string hash = _Player.IsAccount && Account.instance.Info != null ? Account.instance.Info.Avatar : _Player.Avatar;
		UIStyle style = AtlasManager.instance.PrefetchAvatar(_Player.ID, hash);
		if (style == null || ReferenceEquals(style, UIStyle.none))
		{
			return null;
		}
		return style;
	}
	#endregion

	#region Protected
	/// <summary>
	/// Draws the picture with _Style; the plain form is an image.
	/// </summary>
	protected virtual IImage CreateImage(UINode _Group, string _ID, Rect _Rect, UIStyle _Style, bool _AlwaysOnScreen)
	{
		return UIImage.Create(_Group, _ID, _Rect, UIStyleStateType.Normal, false, _Style, _AlwaysOnScreen);
	}
	#endregion

	#region Private
	private void Rebuild()
	{
		if (m_Content.IsNotNULL())
		{
			m_Content.Remove();
		}
		Rect area = new Rect(0f, 0f, RectInLCS.width, RectInLCS.height);
		m_Content = UINode.Create(this, "avatar_content", area);

		UIStyle defaultStyle = new UIStyle(UIRender.GetStyle("default_avatar"));
		defaultStyle.StateNormal.ScaleMode = m_ScaleMode;
		UIStyle style = GetAvatarStyle(m_Player);
		if (style != null)
		{
			style = new UIStyle(style);
			style.StateNormal.ScaleMode = m_ScaleMode;
			// The default avatar stays under the picture until the picture is loaded.
			CreateImage(m_Content, "default", area, defaultStyle, true);
			m_Image = CreateImage(m_Content, "image", area, style, true);
		}
		else
		{
			m_Image = CreateImage(m_Content, "image", area, defaultStyle, true);
		}

		if (m_CheckOnline && m_Player != null && m_Player.Online)
		{
			float size = 0.25f * Mathf.Min(area.width, area.height);
			UIImage online = UIImage.Create(m_Content, "online", new Rect(area.xMax - size, area.yMax - size, size, size), UIRender.GetStyle("friend_online_icon"));
			online.IgnoreEvents = true;
		}
	}
	#endregion
}
