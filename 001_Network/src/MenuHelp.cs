/*
 * Shows the help screen as a modal dialog or, when that attempt returns null, as a view in the
 * top-left multiview slot. Two static fields keep one dialog and one view menu across calls.
 * Instantiate first removes any existing dialog, then tries the dialog, then either reopens the
 * cached view at the requested page or creates it.
 */
using UnityEngine;

using System;

[AddComponentMenu("Scripts/Menu/Help")]
public class MenuHelp : MenuBase
{
	/// <summary>
	/// Reassigned on every Instantiate call, so it is null after a fallback to the view.
	/// </summary>
	private static UIDialogModal	m_DialogInstance;
	private static MenuHelp			m_MenuInstance;


	// Members
	private UIHelp		m_Help;


	// Properties
	override public string Title	{ get { return Language.Get("HELP_MENU_TITLE"); } }


	override public UIMenuBar.MenuKind MenuKind { get { return UIMenuBar.MenuKind.Help; } }


	public static void Preload()
	{
		MenuHelp.Instantiate(null, true);
	}


	public static void Instantiate(System.Enum _Start=null, bool _Preload=false)
	{
		DestroyDialog();


        // Reads the static field when invoked, so it removes whichever dialog is current then.
        Action close = () =>	{
									if (m_DialogInstance.IsNotNULL())
									{
										m_DialogInstance.Remove(false);
									}
								};


		CreateContent create = (Rect _DialogRect, bool _IsDialog) =>
		{
			return UIHelp.Create(null, "help", _DialogRect, _Start, close, false);
		};


		try
		{
			m_DialogInstance = TryInstantiatePanel(create,
												   UIMenuBar.MenuKind.Help,
												   true);


			// If the instantiation as a modal dialog has failed, display it as a view
			if (m_DialogInstance.IsNULL())
			{
				// A reused view is reattached and only switches page; _Preload has no effect here.
				if (!m_MenuInstance.IsNULL())
				{
					MenuUtils.AttachView(MultiviewSlot.TopLeft, m_MenuInstance, true);
					m_MenuInstance.Open(_Start);
				}
				else
				{
					m_MenuInstance = MenuUtils.CreateAndAttachView<MenuHelp>(MultiviewSlot.TopLeft, true);
					m_MenuInstance.Create(_Start, _Preload);
				}
			}
		}
		catch (System.NullReferenceException exception)
		{
			Print.LogException(exception);
		}
	}

	public static bool HasDialog()	{  return m_DialogInstance.IsNotNULL();  }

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


	//
	// System
	//
	void Create(System.Enum _Start, bool _Preload)
	{
		OnCreateMenu();


		// In view mode, closing help goes to the main menu instead of removing this menu.
		m_Help = UIHelp.Create(m_BeforeAdNode,
								"help",
								MenuUtils.STANDART_PAGES_VIEW,
								_Start,
								() => MenuMain.Instantiate(),
								_Preload);
	}


	void Open(System.Enum _Page)
	{
		if (m_Help.IsNotNULL())
		{
			m_Help.Open(_Page);
		}
	}
}
