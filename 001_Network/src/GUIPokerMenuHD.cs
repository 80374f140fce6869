/*
 * Builds a vertical button set at the rect the screen animator reports for its main-menu button,
 * then stores it in the animator's Buttons map under MainMenu.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIPokerMenuHD : GUIPokerMenu
{
    public GUIPokerMenuHD()
    {
    }

    public void Create(Rect _Rect, List<UIMenu.ButtonConfig> _ButtonConfigs)
    {
        Create(_Rect);

        var MenuButton = UIMenuVerticalButtonset.Instantiate(this,
            Poker.ScreenAnimator.ButtonCurrentModeRect(GUIPokerScreenAnimatorHD.ButtonType.MainMenu).Value,
            _ButtonConfigs, UIRender.GetStyle("game_menu_button_active_poker_hd"), 38, 8);
        Poker.ScreenAnimator.Buttons[GUIPokerScreenAnimatorHD.ButtonType.MainMenu] = MenuButton;
    }
}
