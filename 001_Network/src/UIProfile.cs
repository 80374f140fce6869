using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's own profile window: tabs for the profile itself (UIPlayerProfile of the account,
/// scrollable), the achievements (UIProfileAchievements), the card collections
/// (UIPlayerCollections) and the cups (UIProfileCups). The icons at the top of the profile page
/// (top achievement, collection, cup) switch to their tab. Pages are built the first time their
/// tab opens.
/// </summary>
public class UIProfile : UITabbedNode
{
	#region Types
	/// <summary>
	/// The tabs of the profile window.
	/// </summary>
	public enum PageType
	{
		Info,
		Achievements,
		Collection,
		Cups,
	}
	#endregion

	#region Fields
	private List<Enum> m_PageTypes = new List<Enum>();
	#endregion

	#region Static
	public static string ID
	{
		get { return "UIProfile"; }
	}

	/// <summary>
	/// Creates the profile window in a rect, opened on _Start.
	/// </summary>
	public static UIProfile Create(UINode _Group, string _ID, Rect _Rect, PageType _Start, Action _Close, bool _Preload = false)
	{
		UIProfile result = UITools.CreateObject<UIProfile>(_Group, _ID);
		result.Create(_Rect, _Start, _Close, _Preload);
		return result;
	}

	/// <summary>
	/// Creates the profile window as the page of a multiview slot: it fills its parent (or the
	/// screen).
	/// </summary>
	public static UIProfile Create(UINode _Group, string _ID, MultiviewSlot _Slot, PageType _Start, Action _Close, bool _Preload = false)
	{
		return Create(_Group, _ID, SlotRect(_Group), _Start, _Close, _Preload);
	}

	/// <summary>
	/// Whether the collections tab is offered (poker only).
	/// </summary>
	public static bool HasCollectionPage
	{
		get { return AppConfig.GAMES_ID.Contains(GameID.POKER); }
	}
	#endregion

	#region Properties
	/// <summary>The tab shown now.</summary>
	public PageType ActivePage
	{
		get
		{
			if (m_Window.IsNotNULL() && m_Window.ActivePage != null && m_Window.ActivePage.Type is PageType)
			{
				return (PageType)m_Window.ActivePage.Type;
			}
			return PageType.Info;
		}
	}
	#endregion

	#region Public
	public void Create(Rect _Rect, PageType _Start, Action _Close, bool _Preload)
	{
		List<UITabbedWindow.DialogPage> pages = new List<UITabbedWindow.DialogPage>();
		pages.Add(new UITabbedWindow.DialogPage { Type = PageType.Info, Title = Language.Get("PROFILE_PAGE_INFO", false, "Profile") });
		pages.Add(new UITabbedWindow.DialogPage { Type = PageType.Achievements, Title = Language.Get("PROFILE_ACHIEVEMENTS") });
		if (HasCollectionPage)
		{
			pages.Add(new UITabbedWindow.DialogPage { Type = PageType.Collection, Title = Language.Get("PROFILE_PAGE_COLLECTIONS", false, "Collections") });
		}
		pages.Add(new UITabbedWindow.DialogPage { Type = PageType.Cups, Title = Language.Get("PROFILE_CUPS") });

		foreach (UITabbedWindow.DialogPage page in pages)
		{
			m_PageTypes.Add(page.Type);
		}
		Enum start = m_PageTypes.Contains(_Start) ? (Enum)_Start : PageType.Info;

		Create(_Rect, pages, start, _Close, _Preload);
	}

	/// <summary>
	/// Switches to a tab (nothing when it is not offered).
	/// </summary>
	public void Open(PageType _Page)
	{
		if (m_Window.IsNotNULL() && m_PageTypes.Contains(_Page))
		{
			m_Window.SwitchToPage(_Page);
		}
	}
	#endregion

	#region Private
	protected override UINode CreatePage(UINode _Node, Rect _Rect, Enum _Page)
	{
		switch ((PageType)_Page)
		{
			case PageType.Achievements:
				return UIProfileAchievements.Create(_Node, "profile_achievements", _Rect);
			case PageType.Collection:
				return UIPlayerCollections.Create(_Node, "profile_collections", _Rect, Close);
			case PageType.Cups:
				return UIProfileCups.Create(_Node, "profile_cups", _Rect);
			default:
				return CreateInfoPage(_Node, _Rect);
		}
	}

	/// <summary>
	/// The account's own profile, scrollable; its top icons lead to the other tabs.
	/// </summary>
	private UINode CreateInfoPage(UINode _Node, Rect _Rect)
	{
		UIDraggable draggable = UIDraggable.Create(_Node, "profile", _Rect, new Vector2(0f, 1f), false);
		PlayerInfo player = Account.instance.Info;

		StatisticManager.LogUIProfilePageOpen(player, null, "info", false, false);

		draggable.Movable = UIPlayerProfile.Create(
			draggable,
			"content",
			draggable.RectInLCS,
			player,
			Close,
			UIPlayerProfile.ActionBlock.Show,
			true,
			!AppConfig.IS_HD,
			null,
			delegate() { Open(PageType.Achievements); },
			null,
			delegate() { Open(PageType.Collection); },
			delegate() { Open(PageType.Cups); },
			null);
		draggable.EnableAttribute(UIAttributeClipping.ID, true);
		return draggable;
	}
	#endregion
}
