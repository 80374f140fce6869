using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The settings window: tabs for the general settings (volumes, multiview, language), the card
/// hints (poker only) and the push notifications (kept on the server: GETSETTINGS/UPDATESETTINGS).
/// The pages are the tree's UISettingsGeneral, UISettingsCards and UISettingsPush; each is built the
/// first time its tab opens.
/// </summary>
public class UISettings : UITabbedNode
{
	#region Types
	/// <summary>
	/// The tabs of the settings window.
	/// </summary>
	public enum PageType
	{
		General,
		Cards,
		Push,
	}
	#endregion

	#region Static
	/// <summary>
	/// Creates the settings window in a rect (the dialog form), opened on the general tab.
	/// </summary>
	public static UISettings Create(UINode _Group, string _ID, Rect _Rect, Action _Close)
	{
		return Create(_Group, _ID, _Rect, _Close, false);
	}

	/// <summary>
	/// Creates the settings window in a rect; _Preload builds every tab at once.
	/// </summary>
	public static UISettings Create(UINode _Group, string _ID, Rect _Rect, Action _Close, bool _Preload)
	{
		UISettings result = UITools.CreateObject<UISettings>(_Group, _ID);
		result.Create(_Rect, PageType.General, _Close, _Preload);
		return result;
	}

	/// <summary>
	/// Creates the settings window as the page of a multiview slot: it fills its parent (or the
	/// screen).
	/// </summary>
	public static UISettings Create(UINode _Group, string _ID, MultiviewSlot _Slot, Action _Close, bool _Preload)
	{
		return Create(_Group, _ID, SlotRect(_Group), _Close, _Preload);
	}

	/// <summary>
	/// The card hints tab is offered only where poker is played.
	/// </summary>
	public static bool HasCardsPage
	{
		get { return AppConfig.GAMES_ID.Contains(GameID.POKER); }
	}
	#endregion

	#region Public
	public void Create(Rect _Rect, PageType _Start, Action _Close, bool _Preload)
	{
		List<UITabbedWindow.DialogPage> pages = new List<UITabbedWindow.DialogPage>();
		pages.Add(new UITabbedWindow.DialogPage
		{
			Type = PageType.General,
			Title = Language.Get("SETTINGS_PAGE_GENERAL", false, "General"),
		});
		if (HasCardsPage)
		{
			pages.Add(new UITabbedWindow.DialogPage
			{
				Type = PageType.Cards,
				Title = Language.Get("SETTINGS_PAGE_CARDS", false, "Cards"),
			});
		}
		pages.Add(new UITabbedWindow.DialogPage
		{
			Type = PageType.Push,
			Title = Language.Get("SETTINGS_PAGE_NOTIFICATIONS", false, "Notifications"),
		});

		if (_Start == PageType.Cards && !HasCardsPage)
		{
			_Start = PageType.General;
		}

		Create(_Rect, pages, _Start, _Close, _Preload);
	}

	/// <summary>
	/// Switches to a tab.
	/// </summary>
	public void Open(PageType _Page)
	{
		if (m_Window.IsNotNULL() && (_Page != PageType.Cards || HasCardsPage))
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
			case PageType.Cards:
				return UISettingsCards.Create(_Node, "settings_cards", _Rect);
			case PageType.Push:
				return UISettingsPush.Create(_Node, "settings_push", _Rect);
			default:
				return UISettingsGeneral.Create(_Node, "settings_general", _Rect);
		}
	}
	#endregion
}
