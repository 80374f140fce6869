/*
 * Hosts a tabbed window with Messages and Events pages, plus a Support page when
 * AppConfig.SUPPORT_SUPPORT is set. The window calls CreatePage to build each page and reports tab
 * switches to OnWindowPageChanged. That handler, together with OnShow and OnHide, keeps UIMessages
 * told whether it is visible. A player handed in through Create or Open is kept in m_Player only
 * until the next page is built.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UISignals : UINode
{
	#region instance fields

	UITabbedWindow m_Window;
	PlayerInfo	   m_Player;
	/// <summary>
	/// Set by OnShow and OnHide; in multiview it decides whether a newly selected Messages page is
	/// shown.
	/// </summary>
	bool		   m_Shown;
	Action		   m_CloseAction;

	#endregion

	#region static poperties

	public static string ID
	{
		get { return "UISignals"; }
	}

	#endregion

	#region static methods

	public static UISignals Create(UINode _Parent, string _ID, Rect _Rect, PageType _Start, PlayerInfo _Player, Action _CloseAction, UITabbedWindow.ViewMode _ViewMode, bool _Preload)
	{
		UISignals res = UITools.CreateObject<UISignals>(_Parent, _ID);
		res.Create(_Rect, _Start, _Player, _CloseAction, _ViewMode, _Preload);
		return res;
	}

	/// <summary>
	/// Sums the unread counts of messages and events, the same counts the two tabs display.
	/// </summary>
	public static int GetUnreadCount()
	{
		return UIMessages.GetUnreadCount() + UIEventsList.GetUnreadCount();
	}

	#endregion

	#region public methods

	public void Create(Rect _Rect, PageType _Start, PlayerInfo _Player, Action _CloseAction, UITabbedWindow.ViewMode _ViewMode, bool _Preload)
	{
		base.Create(_Rect);

		m_Player = _Player;
		m_CloseAction = _CloseAction;

		List<UITabbedWindow.DialogPage> pages = new List<UITabbedWindow.DialogPage>();
		pages.Add(new UITabbedWindow.DialogPage
		{
			Type = PageType.Messages,
			Title = Language.Get("MESSAGES_MESSAGES_PAGE"),
			GetCount = UIMessages.GetUnreadCount,
		});
		pages.Add(new UITabbedWindow.DialogPage
		{
			Type = PageType.Events,
			Title = Language.Get("MESSAGES_EVENT_LOG_PAGE"),
			GetCount = UIEventsList.GetUnreadCount,
		});
		if (AppConfig.SUPPORT_SUPPORT)
		{
			pages.Add(new UITabbedWindow.DialogPage
			{
				Type = PageType.Support,
				Title = Language.Get("MESSAGES_SUPPORT_PAGE"),
			});
		}

		// The close action reaches the window only when multiview is off; the Messages page always
		// receives it in CreatePage.
		m_Window = UITabbedWindow.Create(this, "tabbed_window", new Rect(0f, 0f, RectInLCS.width, RectInLCS.height), _Start, pages.ToArray(), CreatePage, _ViewMode, _Preload, Account.instance.EnableMultiview ? null : _CloseAction);
		m_Window.OnPageChanged += OnWindowPageChanged;

		if (Account.instance.EnableMultiview && !AppConfig.IS_HD)
		{
			UIStyle btnFrame = UIRender.GetStyle("screens_button_frame");
			// The button is 120 high, so its y becomes negative whenever the frame sprite is
			// shorter; a 100 high sprite puts the button at -20.
			float point = -(120f - btnFrame.SpriteSize.height);

			UIMultiviewButton.Create(this, "view_signals_button_screens", new Rect(UICamera.width - 110f, point, 120f, 120f), UIRender.GetStyle("screens_button"), UIButtonHoverModificator.AppearingEffect, false, true);

			if (point < 0f)
			{
				// Extends this node's touch area upward by the same amount, so the raised button
				// still receives touches.
				TouchOffset = new RectOffs(0f, 0f, point, 0f);
			}
		}
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		if (m_Window.IsNotNULL())
		{
			// Unsubscribes from the window so it no longer calls back into this destroyed node.
			m_Window.OnPageChanged -= OnWindowPageChanged;
		}
	}

	public void Open(PageType _Page, PlayerInfo _Player)
	{
		if (m_Window.IsNotNULL())
		{
			// The player is consumed only if switching causes CreatePage to run; an already built
			// page ignores it.
			m_Player = _Player;
			m_Window.SwitchToPage(_Page);
		}
	}

	public void OnShow()
	{
		m_Shown = true;
		// Only a Messages page reacts; for the other pages the cast yields null and nothing
		// happens.
		UIMessages page = m_Window.ActivePage.Root as UIMessages;
		if (page.IsNotNULL())
		{
			page.OnShow();
		}
	}

	public void OnHide()
	{
		m_Shown = false;
		UIMessages page = m_Window.ActivePage.Root as UIMessages;
		if (page.IsNotNULL())
		{
			page.OnHide();
		}
	}

	#endregion

	#region private

	UINode CreatePage(UINode _Node, Rect _Rect, Enum _Page)
	{
		PlayerInfo player = m_Player;
		// Clearing the player makes it apply to one page creation only.
		m_Player = null;
		PageType pageType = (PageType)_Page;

		switch (pageType)
		{
		case PageType.Messages:		return UIMessages.Create(_Node, "messages", _Rect, player, m_CloseAction);
		case PageType.Events:		return UIEventsList.Create(_Node, "events", _Rect);
		case PageType.Support:
			{
				UINode support = UINode.Create(_Node, "support", RectInLCS);
				// In multiview the inner frame is 45 shorter, otherwise 17; the UISupport content
				// is built inside the area the frame supplies.
				UIUtils.CreateInnerFrame(support, new Rect(_Rect.x, _Rect.y, _Rect.width, _Rect.height - ((Account.instance.EnableMultiview) ? 45 : 17)), (_Area) => { UISupport.Create(support, "support_inner", _Area); }, Account.instance.EnableMultiview);
				return support;
			}
		default:					return null;
		}
	}

	void OnWindowPageChanged(UITabbedWindow.DialogPage _PreviousPage, UITabbedWindow.DialogPage _NewPage)
	{
		// The page being left is hidden only if it was already built and is the Messages page.
		if (_PreviousPage != null && _PreviousPage.Root.IsNotNULL() && _PreviousPage.Type.Equals(PageType.Messages))
		{
			((UIMessages)_PreviousPage.Root).OnHide();
		}

		if (_NewPage != null && _NewPage.Root.IsNotNULL() && _NewPage.Type.Equals(PageType.Messages))
		{
			// Without multiview the new Messages page is always shown; in multiview it is shown
			// only while this node is shown.
			if (m_Shown || !Account.instance.EnableMultiview)
			{
				((UIMessages)_NewPage.Root).OnShow();
			}
			else
			{
				((UIMessages)_NewPage.Root).OnHide();
			}
		}
	}

	#endregion

	public enum PageType
	{
		None,
		Messages,
		Events,
		Support,
	}
}
