using System;
using UnityEngine;

/// <summary>
/// The menu page of the player's own profile (UIProfile). As the other menu pages, it opens as a
/// dialog where the menu bar shows dialogs (HD), else as the page of the top-left multiview slot;
/// an open page is reused and switched to the requested tab.
/// </summary>
[AddComponentMenu("Scripts/Menu/Profile")]
public class MenuProfile : MenuBase
{
	#region Fields
	private static UIDialogModal m_DialogInstance = null;
	private static MenuProfile m_MenuInstance = null;

	private UIProfile m_Profile;
	#endregion

	#region Static
	public static void Preload()
	{
		Instantiate(UIProfile.PageType.Info, true);
	}

	/// <summary>
	/// Opens the profile on a tab: as a dialog when possible, else as the menu page.
	/// </summary>
	public static void Instantiate(UIProfile.PageType _Page = UIProfile.PageType.Info, bool _Preload = false)
	{
		DestroyDialog();

		// The close action reads the static field when it runs, so it removes whichever dialog is
		// current then.
		Action close = () => { if (ExtensionUINode.IsNotNULL(m_DialogInstance)) m_DialogInstance.Remove(); };

		MenuBase.CreateContent createContent = (Rect _DialogRect, bool _IsDialog) =>
		{
			return UIProfile.Create(null, UIProfile.ID, _DialogRect, _Page, close);
		};

		try
		{
			m_DialogInstance = TryInstantiatePanel(createContent, UIMenuBar.MenuKind.Profile, true);

			if (ExtensionUINode.IsNULL(m_DialogInstance))
			{
				if (ExtensionUINode.IsNULL(m_MenuInstance))
				{
					m_MenuInstance = MenuUtils.CreateAndAttachView<MenuProfile>(MultiviewSlot.TopLeft, true);
					m_MenuInstance.Create(_Page, _Preload);
				}
				else
				{
					MenuUtils.AttachView(MultiviewSlot.TopLeft, m_MenuInstance, true);
					m_MenuInstance.Open(_Page);
				}
			}
		}
		catch (NullReferenceException _e)
		{
			Print.LogException(_e);
		}
	}

	public static bool HasDialog()
	{
		return ExtensionUINode.IsNotNULL(m_DialogInstance);
	}

	public static void DestroyDialog()
	{
		if (ExtensionUINode.IsNotNULL(m_DialogInstance))
		{
			m_DialogInstance.Remove();
		}
	}

	public static void DestroyInstance()
	{
		if (ExtensionUINode.IsNotNULL(m_MenuInstance))
		{
			m_MenuInstance.Remove(-1f);
		}
	}
	#endregion

	#region MenuBase
	public override string Title
	{
		get { return Language.Get("PROFILE_MENU_TITLE", false, "Profile"); }
	}

	public override UIMenuBar.MenuKind MenuKind { get { return UIMenuBar.MenuKind.Profile; } }
	#endregion

	#region Private
	private void Create(UIProfile.PageType _Page, bool _Preload)
	{
		base.OnCreateMenu();

		// As a page, closing returns to the main menu.
		m_Profile = UIProfile.Create(m_BeforeAdNode, UIProfile.ID, MenuUtils.STANDART_PAGES_VIEW, _Page, () => MenuMain.Instantiate(), _Preload);
	}

	private void Open(UIProfile.PageType _Page)
	{
		if (m_Profile.IsNotNULL())
		{
			m_Profile.Open(_Page);
		}
	}
	#endregion
}
