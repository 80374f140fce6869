using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The lobby's friend list (MenuMain, under the profile): the player's friends, online ones
/// first, as avatars in pages of Columns x Rows places that scroll sideways, and a "+" place at
/// the end. A friend's tap runs _OnFriend (the friends window on him), the "+" runs _OnInvite
/// (the search of new friends). The list follows FriendManager's updates.
/// </summary>
public class UIMenuFriendList : UINode
{
	#region Constants

	private const int COLUMNS = 3;
	private const int ROWS = 4;

	#endregion

	#region Fields

	private float m_FriendSize;
	private Action<PlayerInfo> m_OnFriend;
	private Action<PlayerInfo> m_OnInvite;
	private UIDraggable m_Draggable;
	private Rect[] m_FriendRects;
	private readonly List<UIMenuFriendListPage> m_Pages = new List<UIMenuFriendListPage>();

	#endregion

	#region Properties

	/// <summary>Places across a page.</summary>
	public int Columns { get { return COLUMNS; } }

	/// <summary>Places down a page.</summary>
	public int Rows { get { return ROWS; } }

	/// <summary>Friends shown now.</summary>
	public int Count { get { return m_Pages.Sum(_Page => _Page.GetFriends().Count(_Friend => _Friend != null)); } }

	#endregion

	#region Create

	public static UIMenuFriendList Create(UINode _Group, string _ID, Vector2 _Offset, float _FriendSize, Action<PlayerInfo> _OnFriend, Action<PlayerInfo> _OnInvite)
	{
		UIMenuFriendList list = UITools.CreateObject<UIMenuFriendList>(_Group, _ID);
		list.Create(_Offset, _FriendSize, _OnFriend, _OnInvite);
		return list;
	}

	private void Create(Vector2 _Offset, float _FriendSize, Action<PlayerInfo> _OnFriend, Action<PlayerInfo> _OnInvite)
	{
		m_FriendSize = _FriendSize;
		m_OnFriend = _OnFriend;
		m_OnInvite = _OnInvite;

		base.Create(new Rect(_Offset.x, _Offset.y, COLUMNS * _FriendSize, ROWS * _FriendSize));

		m_FriendRects = new Rect[COLUMNS * ROWS];
		for (int i = 0; i < m_FriendRects.Length; ++i)
		{
			m_FriendRects[i] = new Rect((i % COLUMNS) * _FriendSize, (i / COLUMNS) * _FriendSize, _FriendSize, _FriendSize);
		}

		m_Draggable = UIDraggable.Create(this, "friends_pages", new Rect(0f, 0f, RectInLCS.width, RectInLCS.height), new Vector2(1f, 0f), true);

		FriendManager.OnUpdateList += UpdateFriendList;
		UpdateFriendList();
	}

	protected override void DoDestroy()
	{
		FriendManager.OnUpdateList -= UpdateFriendList;
		base.DoDestroy();
	}

	#endregion

	#region Methods

	/// <summary>Rebuilds the pages from FriendManager's friends (online first, then by nick).</summary>
	public void UpdateFriendList()
	{
		if (this.IsNULL() || m_Draggable.IsNULL())
			return;

		List<PlayerInfo> friends = FriendManager.instance != null ? new List<PlayerInfo>(FriendManager.instance.Friends) : new List<PlayerInfo>();
		friends.Sort((_A, _B) =>
		{
			int online = _B.Online.CompareTo(_A.Online);
			return online != 0 ? online : string.Compare(_A.Nick, _B.Nick, StringComparison.OrdinalIgnoreCase);
		});
		// The "+" place ends the list.
		friends.Add(null);

		foreach (UIMenuFriendListPage page in m_Pages)
		{
			page.Remove();
		}
		m_Pages.Clear();

		int perPage = COLUMNS * ROWS;
		int pageCount = (friends.Count + perPage - 1) / perPage;
		for (int p = 0; p < pageCount; ++p)
		{
			UIMenuFriendListPage page = new UIMenuFriendListPage(m_FriendRects, OnItem);
			for (int i = p * perPage; i < Mathf.Min(friends.Count, (p + 1) * perPage); ++i)
			{
				page.Add(friends[i]);
			}
			page.Create(m_Draggable, p, COLUMNS, ROWS, m_FriendSize);
			m_Pages.Add(page);
		}
		m_Draggable.ResetMoves();
	}

	/// <summary>A tap on a place: a friend or the "+".</summary>
	private void OnItem(UIMenuFriendListItem _Item)
	{
		if (_Item == null)
			return;

		PlayerInfo player = _Item.Player;
		if (player != null)
		{
			if (m_OnFriend != null)
				m_OnFriend(player);
		}
		else if (m_OnInvite != null)
		{
			m_OnInvite(null);
		}
	}

	#endregion
}
