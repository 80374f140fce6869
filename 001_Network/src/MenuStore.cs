using UnityEngine;

/// <summary>
/// The store page: UIStore (chips, coins, lottery tickets, VIP, terms) shown as a panel under the
/// HD menu bar's store button, or as a full page in the TopLeft slot when no panel can be made
/// (SD, or no bar). An open page is reused and switched to the asked tab; the item to preselect
/// (StoreItem.Select) and the giftee (a player the purchase is for) go to the page.
/// </summary>
[AddComponentMenu("Scripts/Menu/Store")]
public class MenuStore : MenuBase
{
	#region Fields

	private static UIDialogModal m_DialogInstance;
	private static MenuStore m_MenuInstance;

	private UIStore m_Store;

	/// <summary>False when the store was opened from the lobby's bar for every game.</summary>
	private bool m_SingleGame = true;

	#endregion

	#region Static

	/// <summary>Builds the page without showing it, so the first real opening is quick.</summary>
	public static void Preload()
	{
		Instantiate(UIStore.PageType.Chips, null, null, true);
	}

	/// <summary>
	/// Opens the store on _Page with _Select preselecting an item (null: the default one) and
	/// _Giftee receiving the purchase (null: the player himself).
	/// </summary>
	public static void Instantiate(UIStore.PageType _Page = UIStore.PageType.Chips, StoreItem.Select _Select = null, PlayerInfo _Giftee = null, bool _Preload = false, bool singleGame = true)
	{
		DestroyDialog();

		if (_Page == UIStore.PageType.None)
			_Page = UIStore.PageType.Chips;

		System.Action close = delegate()
		{
			if (m_DialogInstance.IsNotNULL())
			{
				m_DialogInstance.Remove(false);
			}
		};

		CreateContent createContent = delegate(Rect _DialogRect, bool _IsDialog)
		{
			return UIStore.Create(null, "store", _DialogRect, _Page, _Select, close, _Giftee, false);
		};

		try
		{
			// The panel under the HD bar when possible, otherwise the full page.
			if (!_Preload && AppConfig.IS_HD && UIMenuBarHD.instance.IsNotNULL() && UIMenuBarHD.instance.Buttons.ContainsKey(UIMenuBar.MenuKind.Store))
			{
				m_DialogInstance = TryInstantiatePanel(createContent, UIMenuBar.MenuKind.Store);
			}

			if (m_DialogInstance.IsNULL())
			{
				if (m_MenuInstance.IsNULL())
				{
					m_MenuInstance = MenuUtils.CreateAndAttachView<MenuStore>(MultiviewSlot.TopLeft, !_Preload);
					m_MenuInstance.Create(_Page, _Select, _Giftee, _Preload, singleGame);
				}
				else
				{
					MenuUtils.AttachView(MultiviewSlot.TopLeft, m_MenuInstance, !_Preload);
					m_MenuInstance.m_SingleGame = singleGame;
					if (m_MenuInstance.m_Store.IsNotNULL())
					{
						m_MenuInstance.m_Store.Open(_Page, _Select, _Giftee);
					}
				}
			}
		}
		catch (System.NullReferenceException e)
		{
			// A missing bar button ends here and nothing is opened.
			Print.LogException(e);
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
		m_DialogInstance = null;
	}

	public static void DestroyInstance()
	{
		if (m_MenuInstance.IsNotNULL())
		{
			m_MenuInstance.Remove(-1f);
		}
	}

	#endregion

	#region Properties

	public override string Title { get { return Language.Get("STORE_MENU_TITLE"); } }

	public override UIMenuBar.MenuKind MenuKind { get { return UIMenuBar.MenuKind.Store; } }

	/// <summary>The store page's content (null before Create).</summary>
	public UIStore Store { get { return m_Store; } }

	public bool SingleGame { get { return m_SingleGame; } }

	#endregion

	#region Create

	private void Create(UIStore.PageType _Page, StoreItem.Select _Select, PlayerInfo _Giftee, bool _Preload, bool _SingleGame)
	{
		m_SingleGame = _SingleGame;
		OnCreateMenu();
		// As a page, closing the store returns to the lobby.
		m_Store = UIStore.Create(m_BeforeAdNode, "store", PageRect, _Page, _Select, MenuMain.Instantiate, _Giftee, _Preload);
	}

	/// <summary>The page's area under the menu bar.</summary>
	private Rect PageRect
	{
		get
		{
			float top = AppConfig.IS_HD ? UIMenuBarHD.ViewHeight : UIMenuBarSD.ViewHeight;
			return new Rect(0f, top, RectInLCS.width, Mathf.Max(0f, RectInLCS.height - top));
		}
	}

	#endregion
}
