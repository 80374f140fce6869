/*
 * Base for the top menu bar. It keeps buttons keyed by MenuKind, owns the game title and the game
 * selector combo box, and supplies a click handler for each menu. Most handlers log the click and
 * then act as a toggle: if that menu is the current multiview view they go back to the main menu,
 * if its dialog is open they close it, and otherwise they open it. Subclasses supply
 * GameSelectorRect and call CreateGameSelector.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public abstract class UIMenuBar : UINode
{
    public enum MenuKind
    {
        Main,
        Store,
        Friends,
        Signals,
        Help,
        Settings,
        Profile,
        Quests,
        Other
    }

    public static string ID
    {
        get { return "menu_bar"; }
    }

    public Dictionary<MenuKind, UINode> Buttons
    {
        get { return m_Buttons; }
    }

    public UIMultiviewButton MultiviewButton { get; protected set; }

    public UIButton SettingsButton
    {
        // Returns null when no Settings entry was registered or when the entry isn't a UIButton,
        // because the as cast then yields null.
        get { return m_Buttons != null && m_Buttons.ContainsKey(MenuKind.Settings) ? m_Buttons[MenuKind.Settings] as UIButton : null; }
    }

    protected abstract Rect GameSelectorRect { get; }

    protected UIButton m_GameTitle;
    protected UICasinoComboBox m_GameSelector;

    protected Dictionary<MenuKind, UINode> m_Buttons = new Dictionary<MenuKind, UINode>();

    /// <summary>
    /// Both alert handlers detach themselves here, so each alert result is handled once. Removing a
    /// handler that isn't attached does nothing.
    /// </summary>
    private void UnsubscribeAlertEvents()
    {
        NativeDialogController.alertCancelledEvent -= OnAlertCancelled;
        NativeDialogController.alertButtonClickedEvent -= OnAlertButtonClicked;
    }

    private void OnAlertCancelled()
    {
        UnsubscribeAlertEvents();

        // A cancel goes through the same path as a button click, so the game title's Condition is
        // restored either way.
        OnAlertButtonClicked(string.Empty);
    }

    private void OnAlertButtonClicked(string _Button)
    {
        UnsubscribeAlertEvents();

        if (m_GameTitle.IsNotNULL())
        {
            m_GameTitle.Condition = true;
        }

        // The site URL opens only for the localized confirm label or a literal "OK". Any other
        // button only restores the title.
        if (_Button.Equals(Language.Get("MENU_BASE_OPENURL_CONFIRM")) || _Button.Equals("OK"))
        {
            UrlProcessor.Open(AppConfig.SITE_URL);
        }
    }

    public void ShowGameSelectorDialog()
    {
        // CreateGameSelector must have run first; until then m_GameSelector is null.
        m_GameSelector.Toggle(true);
    }

    protected void CreateGameSelector()
    {
        m_GameSelector = UICasinoComboBox.Create(this, "game_selector", GameSelectorRect);
    }

    protected void ProfileButtonDelegate()
    {
        StatisticManager.LogUIButtonClick("menu_bar_button_profile");

        // For example, if the profile view is current, a click returns to main. If only the
        // profile dialog is open, the click closes it. Otherwise the profile opens on the Info
        // page.
        if (MultiviewManager.instance.CurrentView is MenuProfile)
        {
            MenuMain.Instantiate();
        }
        else if (MenuProfile.HasDialog())
        {
            MenuProfile.DestroyDialog();
        }
        else
        {
            MenuProfile.Instantiate(UIProfile.PageType.Info);
        }
    }

    protected void StoreButtonDelegate()
    {
        StatisticManager.LogUIButtonClick("menu_bar_button_store");

        if (MultiviewManager.instance.CurrentView is MenuStore)
        {
            MenuMain.Instantiate();
        }
        else if (MenuStore.HasDialog())
        {
            MenuStore.DestroyDialog();
        }
        else
        {
            MenuStore.Instantiate(UIStore.PageType.Chips, singleGame: false);
        }
    }

    protected void FriendsButtonDelegate()
    {
        StatisticManager.LogUIButtonClick("menu_bar_button_friends");

        if (MultiviewManager.instance.CurrentView is MenuFriends)
        {
            MenuMain.Instantiate();
        }
        else if (MenuFriends.HasDialog())
        {
            MenuFriends.DestroyDialog();
        }
        else
        {
            MenuFriends.Instantiate(UIFriends.PageType.Friends, null, false);
        }
    }

    protected void SignalsButtonDelegate()
    {
        StatisticManager.LogUIButtonClick("menu_bar_button_messages");

        if (MultiviewManager.instance.CurrentView is MenuSignals)
        {
            MenuMain.Instantiate();
        }
        else if (MenuSignals.HasDialog())
        {
            MenuSignals.DestroyDialog();
        }
        else
        {
            MenuSignals.Instantiate();
        }
    }

    protected void HelpButtonDelegate()
    {
        StatisticManager.LogUIButtonClick("menu_bar_button_help");

        if (MultiviewManager.instance.CurrentView is MenuHelp)
        {
            MenuMain.Instantiate();
        }
        else if (MenuHelp.HasDialog())
        {
            MenuHelp.DestroyDialog();
        }
        else
        {
            MenuHelp.Instantiate(null, false);
        }
    }

    protected void SettingsButtonDelegate()
    {
        StatisticManager.LogUIButtonClick("menu_bar_button_settings");

        if (MultiviewManager.instance.CurrentView is MenuSettings)
        {
            MenuMain.Instantiate();
        }
        else if (MenuSettings.HasDialog())
        {
            MenuSettings.DestroyDialog();
        }
        else
        {
            MenuSettings.Instantiate(false);
        }
    }

    protected void QuestsButtonDelegate()
    {
        StatisticManager.LogUIButtonClick("menu_bar_button_quests");

        // When the quests view is current this returns to main.
        if (MultiviewManager.instance.CurrentView is MenuQuests)
        {
            MenuMain.Instantiate();
        }
        else if (MenuQuests.HasDialog())
        {
            MenuQuests.DestroyDialog();
        }
        else
        {
            MenuQuests.Instantiate(false);
        }
    }

    protected void SignButtonDelegate()
    {
        // Unlike the other handlers, this one logs no click statistic and leaves the exit to
        // MenuUtils.
        MenuUtils.TryExitFromGame();
    }

    protected void OpenURLDelegate()
    {
    }
}
