using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The help centre: one tab with the rules of each game the application offers, then the FAQ and
/// the terms of use. Each tab shows the page of the help site (RemoteConfig.HelpFaqTermsDomain) in
/// the player's language, loaded the first time the tab is opened.
/// </summary>
public class UIHelp : UITabbedNode
{
	#region Types
	/// <summary>
	/// The pages of the help centre.
	/// </summary>
	public enum Page
	{
		Poker,
		Roulette,
		Blackjack,
		Faq,
		Terms,
	}
	#endregion

	#region Fields
	private List<Enum> m_PageTypes = new List<Enum>();
	#endregion

	#region Static
	/// <summary>
	/// Creates the help centre in a rect, opened on _Start (the current game's rules if null).
	/// </summary>
	public static UIHelp Create(UINode _Group, string _ID, Rect _Rect, Enum _Start, Action _Close, bool _Preload)
	{
		UIHelp result = UITools.CreateObject<UIHelp>(_Group, _ID);
		result.Create(_Rect, _Start, _Close, _Preload);
		return result;
	}

	/// <summary>
	/// Creates the help centre as the page of a multiview slot: it fills its parent (or the screen).
	/// </summary>
	public static UIHelp Create(UINode _Group, string _ID, MultiviewSlot _Slot, Enum _Start, Action _Close, bool _Preload)
	{
		return Create(_Group, _ID, SlotRect(_Group), _Start, _Close, _Preload);
	}

	/// <summary>
	/// The rules page of a game; the first game's rules for the casino or an unknown game.
	/// </summary>
	public static Enum GetHelpPageByGameID(GameID _Game)
	{
		switch (_Game)
		{
			case GameID.POKER:
				return Page.Poker;
			case GameID.ROULETTE:
				return Page.Roulette;
			case GameID.BLACKJACK:
				return Page.Blackjack;
			default:
				return Page.Faq;
		}
	}

	/// <summary>
	/// The address of a help page in the player's language.
	/// </summary>
	public static string GetUrl(Page _Page)
	{
		string path;
		switch (_Page)
		{
			case Page.Poker:
				path = "poker/rules";
				break;
			case Page.Roulette:
				path = "roulette/rules";
				break;
			case Page.Blackjack:
				path = "blackjack/rules";
				break;
			case Page.Terms:
				path = "common/terms-of-use";
				break;
			default:
				path = "common/faq";
				break;
		}
		return string.Format("{0}/{1}/?lang={2}&{3}", RemoteConfig.HelpFaqTermsDomain, path, Language.Current, Utility.GetRequestParams(false));
	}
	#endregion

	#region Public
	/// <summary>
	/// The page shown now.
	/// </summary>
	public Page ActivePage
	{
		get
		{
			if (m_Window.IsNotNULL() && m_Window.ActivePage != null && m_Window.ActivePage.Type is Page)
			{
				return (Page)m_Window.ActivePage.Type;
			}
			return Page.Faq;
		}
	}

	public void Create(Rect _Rect, Enum _Start, Action _Close, bool _Preload)
	{
		List<UITabbedWindow.DialogPage> pages = new List<UITabbedWindow.DialogPage>();
		List<GameID> games = AppConfig.GAMES_ID;
		if (games.Contains(GameID.POKER))
		{
			pages.Add(new UITabbedWindow.DialogPage { Type = Page.Poker, Title = Language.Get("HELP_PAGE_POKER", false, "Poker") });
		}
		if (games.Contains(GameID.ROULETTE))
		{
			pages.Add(new UITabbedWindow.DialogPage { Type = Page.Roulette, Title = Language.Get("HELP_PAGE_ROULETTE", false, "Roulette") });
		}
		if (games.Contains(GameID.BLACKJACK))
		{
			pages.Add(new UITabbedWindow.DialogPage { Type = Page.Blackjack, Title = Language.Get("HELP_PAGE_BLACKJACK", false, "Blackjack") });
		}
		pages.Add(new UITabbedWindow.DialogPage { Type = Page.Faq, Title = Language.Get("HELP_PAGE_FAQ", false, "FAQ") });
		pages.Add(new UITabbedWindow.DialogPage { Type = Page.Terms, Title = Language.Get("HELP_PAGE_TERMS", false, "Terms") });

		foreach (UITabbedWindow.DialogPage page in pages)
		{
			m_PageTypes.Add(page.Type);
		}
		Enum start = ResolveStart(_Start, pages);

		Create(_Rect, pages, start, _Close, _Preload);
	}

	/// <summary>
	/// Switches to a page (nothing when the page is not offered or null).
	/// </summary>
	public void Open(Enum _Page)
	{
		if (m_Window.IsNULL() || _Page == null)
		{
			return;
		}
		if (m_PageTypes.Contains(_Page))
		{
			m_Window.SwitchToPage(_Page);
		}
	}
	#endregion

	#region Private
	private static Enum ResolveStart(Enum _Start, List<UITabbedWindow.DialogPage> _Pages)
	{
		if (_Start == null && Account.instance != null)
		{
			_Start = GetHelpPageByGameID(Account.instance.CurrentGame);
		}
		if (_Start != null)
		{
			foreach (UITabbedWindow.DialogPage page in _Pages)
			{
				if (page.Type.Equals(_Start))
				{
					return _Start;
				}
			}
		}
		return _Pages[0].Type;
	}

	protected override UINode CreatePage(UINode _Node, Rect _Rect, Enum _Page)
	{
		Page page = (Page)_Page;
		return UIHtmlPage.Create(_Node, "help_" + page.ToString().ToLowerInvariant(), _Rect, GetUrl(page), true);
	}
	#endregion
}
