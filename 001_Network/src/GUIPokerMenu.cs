/*
 * Base for the in-game poker menu; Instantiate picks the HD or SD subclass from AppConfig.IS_HD
 * and returns it as GUIPokerMenu. _CreateMultiviewButton reaches only the SD variant.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class GUIPokerMenu : UINode
{
    protected PokerBase Poker { get; private set; }

    protected GUIPokerMenu()
    {
    }

    public static GUIPokerMenu Instantiate(UINode _Group, Rect _Rect, PokerBase _Poker, List<UIMenu.ButtonConfig> _ButtonConfigs, bool _CreateMultiviewButton = true)
    {
        GUIPokerMenu Menu = null;
        if (AppConfig.IS_HD)
        {
            Menu = UITools.CreateObject<GUIPokerMenuHD>(_Group, "GUIPokerMenu");
            // Poker is assigned before Create because both Create methods read it.
            Menu.Poker = _Poker;
            (Menu as GUIPokerMenuHD).Create(_Rect, _ButtonConfigs);
        }
        else
        {
            Menu = UITools.CreateObject<GUIPokerMenuSD>(_Group, "GUIPokerMenu");
            Menu.Poker = _Poker;
            (Menu as GUIPokerMenuSD).Create(_Rect, _ButtonConfigs, _CreateMultiviewButton);
        }
        return Menu;
    }
}
