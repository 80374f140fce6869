/*
 * Opens the friends screen either as a menu bar panel or, when no panel is made, as a MenuFriends
 * page in the top-left multiview slot. The page is created once and kept in a static field, so
 * later calls reattach it and reopen the requested friends page. Preload takes the same path with
 * preloading turned on.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Menu/Friends")]
public class MenuFriends : MenuBase
{
    public static void Preload()
    {
        Instantiate(UIFriends.PageType.Friends, null, true);
    }

    public static void Instantiate()
    {
        Instantiate(UIFriends.PageType.Friends, null, false);
    }

    public static void Instantiate(UIFriends.PageType _Start, PlayerInfo _Player = null, bool _Preload = false)
    {
        DestroyDialog();

        // Closes the panel form of the screen; the page form instead returns to the main menu
        // through the callback passed in Create.
        System.Action _Close = delegate ()
        {
            if (m_DialogInstance.IsNotNULL())
            {
                m_DialogInstance.Remove(false);
            }
        };

        CreateContent _CreateContent = delegate (UnityEngine.Rect _DialogRect, bool _IsDialog)
        {
            return UIFriends.Create(null, "friends", _DialogRect, _Start, _Close, _Player, false);
        };

        try
        {
            m_DialogInstance = TryInstantiatePanel(_CreateContent, UIMenuBar.MenuKind.Friends);

            // A null panel means TryInstantiatePanel had nowhere to show it, so the page is used
            // instead.
            if (m_DialogInstance.IsNULL())
            {
                if (m_MenuInstance.IsNULL())
                {
                    m_MenuInstance = MenuUtils.CreateAndAttachView<MenuFriends>(MultiviewSlot.TopLeft, true);
                    m_MenuInstance.Create(_Start, _Player, _Preload);
                }
                else
                {
                    MenuUtils.AttachView(MultiviewSlot.TopLeft, m_MenuInstance, true);
                    // _Preload only takes effect when the page is first created; a reused page is
                    // simply opened at the requested start page.
                    if (m_MenuInstance.m_Friends.IsNotNULL())
                    {
                        m_MenuInstance.m_Friends.Open(_Start, _Player, true);
                    }
                }
            }
        }
        catch (System.NullReferenceException e)
        {
            // Catches the exception TryInstantiatePanel throws when the HD menu bar or its button
            // is missing, and logs it instead of failing.
            Print.LogException(e);
        }
    }

    private static UIDialogModal m_DialogInstance;
    private static MenuFriends m_MenuInstance;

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
            m_MenuInstance.Remove(-1.0f);
        }
    }

    public override string Title { get { return Language.Get("FRIENDS_MENU_TITLE"); } }

    public override UIMenuBar.MenuKind MenuKind { get { return UIMenuBar.MenuKind.Friends; } }

    private void Create(UIFriends.PageType _Start, PlayerInfo _Player, bool _Preload)
    {
        // Builds the background, the before-ad node and the menu bar first, since the friends view
        // is parented to m_BeforeAdNode.
        OnCreateMenu();
        m_Friends = UIFriends.Create(m_BeforeAdNode, "friends", MenuUtils.STANDART_PAGES_VIEW,
            _Start, MenuMain.Instantiate, _Player, _Preload);
    }

    private UIFriends m_Friends;
}
