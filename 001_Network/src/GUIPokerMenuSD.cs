/*
 * SD poker menu: a slide-down menu anchored near the table's right edge, plus an optional
 * multiview button just right of the anchor.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIPokerMenuSD : GUIPokerMenu
{
    private const float MENU_BUTTON_WIDTH = 130;
    private const float MENU_BUTTON_HEIGHT = 50;
    private const float MENU_WIDTH = 280;
    private const float POKER_MENU_OFFSET = 20;
    private const float POKER_MENU_OFFSET_MULTIVIEW = 55;

    private UIMultiviewButton m_MultiviewButton;

    public GUIPokerMenuSD()
    {
    }

    public UIMultiviewButton MultiviewButton { get { return m_MultiviewButton; } }

    public void Create(Rect _Rect, List<UIMenu.ButtonConfig> _ButtonConfigs, bool _CreateMultiviewButton)
    {
        Create(_Rect);

        UIMenuSlidedown menu = null;
        // The caller's list is changed in place, with Resume first and Settings last; Resume's
        // lambda reads menu, which is assigned below when the menu is built.
        _ButtonConfigs.Insert(0, new UIMenu.ButtonConfig("GAME_RESUME", () => menu.HideMenu()));
        _ButtonConfigs.Add(new UIMenu.ButtonConfig("GAME_MENU_SETTINGS", () => MenuSettings.Instantiate(false)));

        // Pivot x is the table width less 20, less another 55 when multiview is on; a 1000-wide
        // table with multiview gives 925, a 280-wide menu at x 649, and a 130 by 50 button at x
        // 150 inside it.
        var Offset = Account.instance.EnableMultiview ? POKER_MENU_OFFSET_MULTIVIEW : 0.0f;
        var Pivot = new Vector2(Poker.RectInLCS.width - POKER_MENU_OFFSET - Offset, 0);
        var MenuRect = new Rect(Pivot.x - MENU_WIDTH + 4, 0, MENU_WIDTH, RectInLCS.height);
        var MenuButton = new Rect(MenuRect.width - MENU_BUTTON_WIDTH, 0, MENU_BUTTON_WIDTH, MENU_BUTTON_HEIGHT);
        menu = UIMenuSlidedown.Instantiate(
            this,
            MenuRect,
            MenuButton,
            _ButtonConfigs,
            UIRender.GetStyle("poker_menu_button"));

        if (_CreateMultiviewButton)
        {
            // A 50-unit square 15 units right of the pivot, created whenever requested but shown
            // only while multiview is enabled.
            m_MultiviewButton = UIMultiviewButton.Create(this, "multiview.Button",
                new Rect(Pivot.x + 15, -5, MENU_BUTTON_HEIGHT, MENU_BUTTON_HEIGHT),
                UIRender.GetStyle("side_button_top"));
            m_MultiviewButton.gameObject.SetActive(Account.instance.EnableMultiview);
        }
    }
}
