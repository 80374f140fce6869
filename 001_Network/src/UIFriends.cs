using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The friends window (MenuFriends): a tabbed window with the player's friends (filtered by a
/// search field, GETBUDDYLIST through FriendManager), the search of other players (FINDUSERS by
/// nick, e-mail or player ID) and the invitation of new friends (InviteManager's offers with the
/// redeem code). Tapping a player shows his card beside the list: add him (ADDBUDDY) or remove
/// him (REMOVEBUDDY) as a friend, or find his table in the lobby (SEARCHUSER through the lobby's
/// friend filter). Find opens the search page, FindFB the invite page.
/// </summary>
public class UIFriends : UINode
{
	#region Nested types

	public enum PageType
	{
		None = 0,
		Friends = 1,
		Search = 2,
		Invite = 3,
		Find = 4,
		FindFB = 5,
	}

	#endregion

	#region Constants

	private const float FIELD_HEIGHT = 56f;
	private const float CARD_WIDTH = 300f;
	private const float SPACE = 10f;

	#endregion

	#region Fields

	private UITabbedWindow m_Window;
	private Action m_CloseAction;
	/// <summary>Player to show on the next page built or opened (consumed once).</summary>
	private PlayerInfo m_PendingPlayer;

	private UIPlayersList m_FriendsList;
	private UIPlayersList m_SearchList;
	private UINode m_FriendsCard;
	private UINode m_SearchCard;

	#endregion

	#region Properties

	public static string ID { get { return "UIFriends"; } }

	/// <summary>The page shown now (None before the window exists).</summary>
	public PageType CurrentPage
	{
		get
		{
			if (m_Window.IsNULL() || m_Window.ActivePage == null || m_Window.ActivePage.Type == null)
				return PageType.None;
			return (PageType)m_Window.ActivePage.Type;
		}
	}

	#endregion

	#region Create

	public static UIFriends Create(UINode _Parent, string _ID, Rect _Rect, PageType _Page, Action _CloseAction, PlayerInfo _Player, bool _Preload)
	{
		UIFriends friends = UITools.CreateObject<UIFriends>(_Parent, _ID);
		friends.Create(_Rect, _Page, _CloseAction, _Player, _Preload);
		return friends;
	}

	/// <summary>The window as a page of a multiview slot: it fills the slot's bucket.</summary>
	public static UIFriends Create(UINode _Parent, string _ID, MultiviewSlot _Slot, PageType _Page, Action _CloseAction, PlayerInfo _Player, bool _Preload)
	{
		Rect rect = _Parent.IsNotNULL() ? _Parent.RectInLCS : UICamera.viewPort;
		float top = AppConfig.IS_HD ? UIMenuBarHD.ViewHeight : UIMenuBarSD.ViewHeight;
		rect = new Rect(0f, top, rect.width, Mathf.Max(0f, rect.height - top));
		return Create(_Parent, _ID, rect, _Page, _CloseAction, _Player, _Preload);
	}

	public void Create(Rect _Rect, PageType _Page, Action _CloseAction, PlayerInfo _Player, bool _Preload)
	{
		base.Create(_Rect);
		m_CloseAction = _CloseAction;
		m_PendingPlayer = _Player;

		List<UITabbedWindow.DialogPage> pages = new List<UITabbedWindow.DialogPage>();
		pages.Add(new UITabbedWindow.DialogPage() { Type = PageType.Friends, Title = Language.Get("FRIENDS_PAGE_FRIENDS", false, "Friends") });
		pages.Add(new UITabbedWindow.DialogPage() { Type = PageType.Search, Title = Language.Get("FRIENDS_PAGE_SEARCH", false, "Search") });
		pages.Add(new UITabbedWindow.DialogPage() { Type = PageType.Invite, Title = Language.Get("FRIENDS_PAGE_INVITE", false, "Invite") });

		m_Window = UITabbedWindow.Create(this, "tabbed_window", new Rect(0f, 0f, RectInLCS.width, RectInLCS.height), Normalize(_Page), pages.ToArray(), CreatePage, UITabbedWindow.ViewMode.Window, _Preload, delegate()
		{
			if (m_CloseAction != null)
				m_CloseAction();
		});

		FriendManager.OnUpdateList += OnFriendsUpdated;
	}

	/// <summary>Switches the open window to _Page, showing _Player's card there.</summary>
	public void Open(PageType _Page, PlayerInfo _Player, bool _Immediate)
	{
		if (m_Window.IsNULL())
			return;

		PageType page = Normalize(_Page);
		m_PendingPlayer = _Player;
		m_Window.SwitchToPage(page, _Immediate);

		// A page built before shows the player now.
		if (_Player != null)
		{
			if (page == PageType.Friends && m_FriendsCard.IsNotNULL())
			{
				ShowCard(m_FriendsCard, _Player);
				m_PendingPlayer = null;
			}
			else if (page == PageType.Search && m_SearchCard.IsNotNULL())
			{
				ShowCard(m_SearchCard, _Player);
				m_PendingPlayer = null;
			}
		}
	}

	protected override void DoDestroy()
	{
		FriendManager.OnUpdateList -= OnFriendsUpdated;
		base.DoDestroy();
	}

	#endregion

	#region Pages

	/// <summary>Find is the search, FindFB the invitation, None the friends.</summary>
	private static PageType Normalize(PageType _Page)
	{
		switch (_Page)
		{
			case PageType.Find: return PageType.Search;
			case PageType.FindFB: return PageType.Invite;
			case PageType.None: return PageType.Friends;
		}
		return _Page;
	}

	private UINode CreatePage(UINode _Node, Rect _Rect, Enum _Page)
	{
		PlayerInfo player = m_PendingPlayer;

		if (_Page.Equals(PageType.Friends))
		{
			m_PendingPlayer = null;
			return CreateFriendsPage(_Node, _Rect, player);
		}
		if (_Page.Equals(PageType.Search))
		{
			m_PendingPlayer = null;
			return CreateSearchPage(_Node, _Rect, player);
		}
		if (_Page.Equals(PageType.Invite))
		{
			return CreateInvitePage(_Node, _Rect);
		}
		return null;
	}

	/// <summary>The friends, online first, filtered by the text of the field.</summary>
	private UINode CreateFriendsPage(UINode _Node, Rect _Rect, PlayerInfo _Player)
	{
		UINode page = UINode.Create(_Node, "page_friends", _Rect);
		Rect listRect = new Rect(SPACE, FIELD_HEIGHT + SPACE * 2f, _Rect.width - CARD_WIDTH - SPACE * 3f, _Rect.height - FIELD_HEIGHT - SPACE * 3f);

		m_FriendsCard = UINode.Create(page, "card", new Rect(listRect.xMax + SPACE, SPACE, CARD_WIDTH, _Rect.height - SPACE * 2f));
		m_FriendsList = UIPlayersList.Create(page, "friends_list", listRect, UIPlayersList.FindFriends, UIPlayersList.CreateView,
			new UIObjectsList.SingleSelector(false, (_Item) => ShowCard(m_FriendsCard, _Item as PlayerInfo)));

		UITextField field = UITextField.Create(page, "friends_filter", new Rect(SPACE, SPACE, listRect.width, FIELD_HEIGHT), string.Empty,
			Language.Get("FRIENDS_FILTER_PLACEHOLDER", false, "Nick, e-mail or ID"), UIRender.GetStyle("friends_search_field"));
		field.TextChanged += (_Text) =>
		{
			if (m_FriendsList.IsNotNULL())
				m_FriendsList.SearchManual(_Text, true);
		};

		if (FriendManager.instance != null && FriendManager.instance.Friends.Count == 0)
		{
			UIText.Create(m_FriendsCard, "no_friends", new Rect(0f, 0f, CARD_WIDTH, 120f), Language.Get("FRIENDS_NO_FRIENDS", false, "No friends yet: find players on the Search page"), UIRender.GetStyle("menu_message_label"));
		}

		if (_Player != null)
			ShowCard(m_FriendsCard, _Player);

		return page;
	}

	/// <summary>Players found by the server (FINDUSERS) for the text of the field.</summary>
	private UINode CreateSearchPage(UINode _Node, Rect _Rect, PlayerInfo _Player)
	{
		UINode page = UINode.Create(_Node, "page_search", _Rect);
		Rect listRect = new Rect(SPACE, FIELD_HEIGHT + SPACE * 2f, _Rect.width - CARD_WIDTH - SPACE * 3f, _Rect.height - FIELD_HEIGHT - SPACE * 3f);
		float buttonWidth = 160f;

		m_SearchCard = UINode.Create(page, "card", new Rect(listRect.xMax + SPACE, SPACE, CARD_WIDTH, _Rect.height - SPACE * 2f));
		m_SearchList = UIPlayersList.Create(page, "search_list", listRect, UIPlayersList.FindUsers, UIPlayersList.CreateView,
			new UIObjectsList.SingleSelector(false, (_Item) => ShowCard(m_SearchCard, _Item as PlayerInfo)));

		UITextField field = UITextField.Create(page, "search_field", new Rect(SPACE, SPACE, listRect.width - buttonWidth - SPACE, FIELD_HEIGHT), string.Empty,
			Language.Get("FRIENDS_SEARCH_PLACEHOLDER", false, "Nick, e-mail or ID"), UIRender.GetStyle("friends_search_field"));
		Action search = () =>
		{
			if (m_SearchList.IsNotNULL() && field.IsNotNULL())
				m_SearchList.SearchManual(field.Text, true);
		};
		field.EditingEndedChangesConfirmed += (_Text) => search();
		UIButton.Create(page, "search_button", new Rect(listRect.xMax - buttonWidth, SPACE, buttonWidth, FIELD_HEIGHT),
			Language.Get("FRIENDS_SEARCH_BUTTON", false, "Search"), UIRender.GetStyle("button_positive"), search, UIButtonHoverModificator.AppearingEffect);

		if (_Player != null)
			ShowCard(m_SearchCard, _Player);

		return page;
	}

	/// <summary>The invite offers (the redeem code by SMS, e-mail or the social network).</summary>
	private UINode CreateInvitePage(UINode _Node, Rect _Rect)
	{
		UINode page = UINode.Create(_Node, "page_invite", _Rect);
		UILoader loader = UILoader.Create(page, "loader", new Rect(0f, 0f, _Rect.width, _Rect.height), string.Empty);

		InviteManager.LoadInviteInfo(delegate(List<InviteInfo> _Infos)
		{
			if (page.IsNULL())
				return;
			if (loader.IsNotNULL())
				loader.Remove();

			if (_Infos == null || _Infos.Count == 0)
			{
				UIText.Create(page, "no_invites", new Rect(0f, 0f, _Rect.width, 120f), Language.Get("FRIENDS_INVITE_UNAVAILABLE", false, "Invitations are not available now"), UIRender.GetStyle("menu_message_label"));
				return;
			}

			UIDraggable list = UIDraggable.Create(page, "invites", new Rect(0f, 0f, _Rect.width, _Rect.height), new Vector2(0f, 1f), false);
			float y = 0f;
			for (int i = 0; i < _Infos.Count; ++i)
			{
				UIInvite invite = UIInvite.Create(list.Movable, "invite_" + i, new Rect(0f, y, _Rect.width, 360f), _Infos[i]);
				y += invite.RectInLCS.height + SPACE;
			}
			list.Movable.ApplyBoundChildRectToSelf();
		},
		delegate(string _Error)
		{
			if (page.IsNULL())
				return;
			if (loader.IsNotNULL())
				loader.Remove();
			Print.LogWarning(_Error);
			UIText.Create(page, "no_invites", new Rect(0f, 0f, _Rect.width, 120f), Language.Get("FRIENDS_INVITE_UNAVAILABLE", false, "Invitations are not available now"), UIRender.GetStyle("menu_message_label"));
		});

		return page;
	}

	#endregion

	#region Player card

	/// <summary>
	/// The card of a player: his profile (UIPlayerProfile) with its actions (add or remove as
	/// friend, message, send chips, send a gift), and the way to his table. Null clears the card.
	/// </summary>
	private void ShowCard(UINode _Card, PlayerInfo _Player)
	{
		if (_Card.IsNULL())
			return;
		_Card.RemoveAllNodes();
		if (_Player == null)
			return;

		float width = _Card.RectInLCS.width;
		float height = _Card.RectInLCS.height - 66f;
		PlayerInfo player = _Player;
		UIPlayerProfile.Create(_Card, "profile", new Rect(0f, 0f, width, height), player, m_CloseAction, UIPlayerProfile.ActionBlock.ShowWithText, false);

		if (Account.instance == null || Account.instance.ID != player.ID)
		{
			UIButton.Create(_Card, "button_find_table", new Rect(0f, height + 10f, width, 56f), Language.Get("FRIENDS_FIND_TABLE_BUTTON", false, "Find table"),
				UIRender.GetStyle("button_neutral"), () =>
				{
					if (m_CloseAction != null)
						m_CloseAction();
					MenuMain.Instantiate(player, true);
				}, UIButtonHoverModificator.AppearingEffect);
		}
	}

	#endregion

	#region Events

	/// <summary>The friend list changed (added, removed, status): the lists and cards follow.</summary>
	private void OnFriendsUpdated()
	{
		if (this.IsNULL())
			return;
		if (m_FriendsList.IsNotNULL())
			m_FriendsList.SearchAgainUsingLastQuery(true);
		if (m_FriendsCard.IsNotNULL())
			m_FriendsCard.RemoveAllNodes();
		if (m_SearchCard.IsNotNULL())
			m_SearchCard.RemoveAllNodes();
	}

	#endregion
}
