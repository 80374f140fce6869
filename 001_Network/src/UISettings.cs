using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The settings window: tabs for the general settings (volumes, multiview, language), the card
/// hints (poker only) and the push notifications (kept on the server: GETSETTINGS/UPDATESETTINGS).
/// The pages are the tree's UISettingsGeneral, UISettingsCards and UISettingsPush; each is built the
/// first time its tab opens.
/// </summary>
public class UISettings : UINode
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

	#region Fields
	private UITabbedWindow m_Window;
	private Action m_CloseAction;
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
		Rect rect = _Group != null ? new Rect(0f, 0f, _Group.RectInLCS.width, _Group.RectInLCS.height) : UICamera.viewPort;
		return Create(_Group, _ID, rect, _Close, _Preload);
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
		base.Create(_Rect);

		m_CloseAction = _Close;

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

		m_Window = UITabbedWindow.Create(
			this,
			"tabbed_window",
			new Rect(0f, 0f, RectInLCS.width, RectInLCS.height),
			_Start,
			pages.ToArray(),
			CreatePage,
			AppConfig.IS_HD ? UITabbedWindow.ViewMode.HDFullScreen : UITabbedWindow.ViewMode.FullScreen,
			_Preload,
			Account.instance != null && Account.instance.EnableMultiview ? null : (Action)Close);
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

	/// <summary>
	/// Runs the close action given at creation.
	/// </summary>
	public void Close()
	{
		if (m_CloseAction != null)
		{
			m_CloseAction();
		}
	}
	#endregion

	#region Private
	private UINode CreatePage(UINode _Node, Rect _Rect, Enum _Page)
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
