/*
 * Opens the settings screen either as a modal dialog over the current view or as a full view in
 * the top-left slot, cached in static fields. Instantiate first removes any open dialog. If the
 * panel helper returns no dialog, it creates the full menu once and reattaches it on later calls.
 * Preload takes the same path, with a flag passed to the settings content.
 */
using System;
using UnityEngine;

[AddComponentMenu("Scripts/Menu/Settings")]
public class MenuSettings : MenuBase
{
    public static void Preload()
    {
        Instantiate(true);
    }

    public static void Instantiate(bool _Preload = false)
    {
        // call Remove for dialog
        DestroyDialog();

        // Reads the static field when invoked, so it closes whichever dialog is current at that
        // time.
        System.Action close = () => { if (ExtensionUINode.IsNotNULL(m_DialogInstance)) m_DialogInstance.Remove(); };

        MenuBase.CreateContent createContent = (Rect _DialogRect, bool _IsDialog) =>
        {
            return UISettings.Create(null, "settings", _DialogRect, close);
        };

        try
        {
            // A null result means no dialog was shown, and the full-screen menu is used instead.
            m_DialogInstance = TryInstantiatePanel(createContent, UIMenuBar.MenuKind.Settings, true);

            //if this is the main menu screen
            if (ExtensionUINode.IsNULL(m_DialogInstance))
            {
                if (ExtensionUINode.IsNULL(m_MenuInstance))
                {
                    m_MenuInstance = MenuUtils.CreateAndAttachView<MenuSettings>(MultiviewSlot.TopLeft, true);
                    // Built only the first time. Later calls reattach the cached instance, so a
                    // preload reuses the same view.
                    m_MenuInstance.Create(_Preload);
                }
                else
                {
                    MenuUtils.AttachView(MultiviewSlot.TopLeft, m_MenuInstance, true);
                }
            }
        }
        catch(System.NullReferenceException _e)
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
            m_DialogInstance.Remove();
    }

    public static void DestroyInstance()
    {
        if (ExtensionUINode.IsNotNULL(m_MenuInstance))
            m_MenuInstance.Remove(-1f);
    }

    private static UIDialogModal m_DialogInstance = null;
    private static MenuSettings  m_MenuInstance   = null;

    // MenuBase
    public override string Title
    {
        get
        {
            return Language.Get("SETTINGS_MENU_TITLE");
        }
    }

    public override UIMenuBar.MenuKind MenuKind { get { return UIMenuBar.MenuKind.Settings; } }

    private void Create(bool _Preload)
    {
        base.OnCreateMenu();

        // MenuMain.Instantiate is passed as the callback for the full-screen variant, where the
        // dialog variant passes its close action.
        UISettings.Create(m_BeforeAdNode, "settings", MenuUtils.STANDART_PAGES_VIEW, MenuMain.Instantiate, _Preload);
    }
}
