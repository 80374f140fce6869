using System;
using UnityEngine;

/// <summary>
/// The menu page of the player's messages, event log and support (UISignals). As the other menu
/// pages, it opens as a dialog where the menu bar shows dialogs (HD), else as the page of the
/// top-left multiview slot; an open page is reused and switched to the requested tab.
/// </summary>
[AddComponentMenu("Scripts/Menu/Signals")]
public class MenuSignals : MenuBase
{
	#region Fields
	private static UIDialogModal m_DialogInstance = null;
	private static MenuSignals m_MenuInstance = null;

	private UISignals m_Signals;
	#endregion

	#region Static
	/// <summary>
	/// Builds the page in preload mode without opening a panel.
	/// </summary>
	public static void Preload()
	{
		Instantiate(UISignals.PageType.Messages, null, true);
	}

	public static void Instantiate()
	{
		Instantiate(UISignals.PageType.Messages, null, false);
	}

	/// <summary>
	/// Opens the signals on a tab: as a dialog when possible, else as the menu page.
	/// </summary>
	public static void Instantiate(UISignals.PageType _Start, PlayerInfo _Player = null, bool _Preload = false)
	{
		DestroyDialog();

		// The close action reads the static field when it runs, so it removes whichever dialog is
		// current then.
		Action close = () => { if (m_DialogInstance.IsNotNULL()) m_DialogInstance.Remove(false); };

		CreateContent createContent = (Rect _DialogRect, bool _IsDialog) =>
		{
			UISignals signals = UISignals.Create(null, UISignals.ID, _DialogRect, _Start, _Player, close, UITabbedWindow.ViewMode.Window, false);
			// A dialog is on screen as soon as it is built.
			signals.OnShow();
			return signals;
		};

		try
		{
			m_DialogInstance = TryInstantiatePanel(createContent, UIMenuBar.MenuKind.Signals);

			if (m_DialogInstance.IsNULL())
			{
				if (m_MenuInstance.IsNULL())
				{
					m_MenuInstance = MenuUtils.CreateAndAttachView<MenuSignals>(MultiviewSlot.TopLeft, true);
					m_MenuInstance.Create(_Start, _Player, _Preload);
				}
				else
				{
					MenuUtils.AttachView(MultiviewSlot.TopLeft, m_MenuInstance, true);
					m_MenuInstance.Open(_Start, _Player);
				}
			}
		}
		catch (NullReferenceException _e)
		{
			// A missing HD bar or button ends up here, and nothing is opened.
			Print.LogException(_e);
		}
	}

	public static bool HasDialog()
	{
		return m_DialogInstance.IsNotNULL();
	}

	public static void DestroyDialog()
	{
		if (m_DialogInstance.IsNotNULL())
		{
			m_DialogInstance.Remove(false);
		}
	}

	public static void DestroyInstance()
	{
		if (m_MenuInstance.IsNotNULL())
		{
			m_MenuInstance.Remove();
		}
	}
	#endregion

	#region MenuBase
	public override string Title { get { return Language.Get("MESSAGES_MENU_TITLE"); } }

	public override UIMenuBar.MenuKind MenuKind { get { return UIMenuBar.MenuKind.Signals; } }

	/// <summary>
	/// The messages page learns when the page is shown and hidden, to mark what the player sees as read.
	/// </summary>
	protected override void OnEnableView()
	{
		base.OnEnableView();
		if (m_Signals.IsNotNULL())
		{
			m_Signals.OnShow();
		}
	}

	protected override void OnDisableView()
	{
		base.OnDisableView();
		if (m_Signals.IsNotNULL())
		{
			m_Signals.OnHide();
		}
	}
	#endregion

	#region Private
	private void Create(UISignals.PageType _Start, PlayerInfo _Player, bool _Preload)
	{
		OnCreateMenu();
		// In page form, closing the signals returns to the main menu.
		// The page fills the node under the menu bar (the whole screen without one).
		Rect rect = m_BeforeAdNode.IsNotNULL() ? new Rect(0f, 0f, m_BeforeAdNode.RectInLCS.width, m_BeforeAdNode.RectInLCS.height) : UICamera.viewPort;
		m_Signals = UISignals.Create(m_BeforeAdNode, UISignals.ID, rect, _Start, _Player, MenuMain.Instantiate,
			AppConfig.IS_HD ? UITabbedWindow.ViewMode.HDFullScreen : UITabbedWindow.ViewMode.FullScreen, _Preload);
		if (ViewEnabled)
		{
			m_Signals.OnShow();
		}
	}

	private void Open(UISignals.PageType _Page, PlayerInfo _Player)
	{
		if (m_Signals.IsNotNULL())
		{
			m_Signals.Open(_Page, _Player);
		}
	}
	#endregion
}
