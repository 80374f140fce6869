using System;
using UnityEngine;

/// <summary>
/// One social friend in an invite list (half of a UIFriendsPairInviteItem row): the picture, the
/// name and a check box. Ticking it tells _OnFriendSelected, unticking _OnFriendDeselected;
/// UpdateFriendStatus redraws the look of the tick state.
/// </summary>
public class UIFriendInviteItem : UINode
{
	#region Constants

	private const float PADDING = 8f;
	private const float CHECK_SIZE = 40f;

	#endregion

	#region Fields

	private SocialFriend m_Friend;
	private int m_Index;
	private UIToggle m_Toggle;
	private UIText m_Name;
	private UIImage m_Highlight;
	private Action<SocialFriend> m_OnSelected;
	private Action<SocialFriend> m_OnDeselected;

	#endregion

	#region Properties

	/// <summary>The friend the item shows.</summary>
	public SocialFriend Friend { get { return m_Friend; } }

	/// <summary>True while the friend is ticked.</summary>
	public bool Selected
	{
		get { return m_Toggle.IsNotNULL() && m_Toggle.Toggled; }
		set
		{
			if (m_Toggle.IsNULL() || m_Toggle.Toggled == value)
				return;
			m_Toggle.Toggled = value;
			OnToggle(value);
		}
	}

	#endregion

	#region Create

	public static UIFriendInviteItem Create(UINode _Group, string _ID, Rect _Rect, SocialFriend _Friend, int _Index, Action<SocialFriend> _OnFriendSelected, Action<SocialFriend> _OnFriendDeselected)
	{
		UIFriendInviteItem item = UITools.CreateObject<UIFriendInviteItem>(_Group, _ID);
		item.Create(_Rect, _Friend, _Index, _OnFriendSelected, _OnFriendDeselected);
		return item;
	}

	private void Create(Rect _Rect, SocialFriend _Friend, int _Index, Action<SocialFriend> _OnFriendSelected, Action<SocialFriend> _OnFriendDeselected)
	{
		base.Create(_Rect);
		m_Friend = _Friend;
		m_Index = _Index;
		m_OnSelected = _OnFriendSelected;
		m_OnDeselected = _OnFriendDeselected;

		Rect local = new Rect(0f, 0f, _Rect.width, _Rect.height);
		// Rows alternate their background, as the other list rows do.
		UIImage.Create(this, "background", local, UIRender.GetStyle(m_Index % 2 == 0 ? "table_cell_toggle" : "table_cell_toggle_odd"));
		m_Highlight = UIImage.Create(this, "highlight", local, UIRender.GetStyle("table_cell_toggle_selected"));

		float pictureSize = Mathf.Max(0f, _Rect.height - 2f * PADDING);
		UIStyle picture = _Friend != null && !string.IsNullOrEmpty(_Friend.PictureUrl) ? AtlasManager.instance.PrefetchGenericImage(_Friend.PictureUrl) : UIRender.GetStyle("avatar_default");
		UIWebImage.Create(this, "picture", new Rect(PADDING, PADDING, pictureSize, pictureSize), picture);

		float nameX = PADDING * 2f + pictureSize;
		m_Name = UIText.Create(this, "name", new Rect(nameX, 0f, Mathf.Max(0f, _Rect.width - nameX - CHECK_SIZE - PADDING * 2f), _Rect.height), _Friend != null ? _Friend.Name : string.Empty, UIRender.GetStyle("friends_invite_name"));

		// The check box covers the whole item, so a tap anywhere ticks the friend.
		m_Toggle = UIToggle.Create(this, "toggle", local, false, string.Empty, UIRender.GetStyle("friends_invite_check"), OnToggle);

		UpdateFriendStatus();
	}

	#endregion

	#region Public

	/// <summary>Redraws the item for the tick state.</summary>
	public void UpdateFriendStatus()
	{
		bool selected = Selected;
		if (m_Highlight.IsNotNULL())
			m_Highlight.gameObject.SetActive(selected);
		if (m_Name.IsNotNULL())
			m_Name.TextStyle = UIRender.GetStyle(selected ? "friends_invite_name_selected" : "friends_invite_name");
	}

	#endregion

	#region Private

	private void OnToggle(bool _Toggled)
	{
		if (_Toggled)
		{
			if (m_OnSelected != null)
				m_OnSelected(m_Friend);
		}
		else
		{
			if (m_OnDeselected != null)
				m_OnDeselected(m_Friend);
		}
		UpdateFriendStatus();
	}

	#endregion
}
