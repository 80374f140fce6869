/*
 * Puts a tutorial overlay over its group, with an Exit button at the top right and a multiview
 * button next to it. Instantiate sizes the screen to the group and stores the action it is given.
 * When Exit is clicked, that action runs first, and then the game opens the poker lobby if
 * multiview is enabled, or the main menu otherwise.
 */
using UnityEngine;


public class GUIPokerTutorialScreenSD : UINode
{
    #region Constants
    const float SIDE_BUTTON_SIZE    = 60;
    const float TOP_BUTTON_HEIGHT   = 47;
    const float TOP_BUTTONS_OFFSET  = 6;
    const float TOP_BUTTONS_INIT_OFFSET = 11;
    const float POKER_MENU_OFFSET_MULTIVIEW = 55;
    const float POKER_MENU_OFFSET = 20;
    const float MENU_MAIN_BUTTON_WIDTH = 130;
    const float MENU_MAIN_BUTTON_HEIGHT = 50;

    const float PANEL_HEIGHT = 60;
    #endregion

    #region Members

    UIMultiviewButton   m_MultiviewButton;

    Vector2 m_TopRightPosition;
    #endregion

	System.Action m_Action;

    public static GUIPokerTutorialScreenSD Instantiate(UINode _Group, System.Action _Action)
    {
        GUIPokerTutorialScreenSD result = UITools.CreateObject< GUIPokerTutorialScreenSD > ( _Group, "GUIPokerTutorialScreenSD" );
        result.Create(_Group.RectInLCS, _Action);
        return  result;
    }

    public void Create(Rect _Rect, System.Action _Action)
    {
        base.Create( _Rect );
		m_Action = _Action;
		CreateButtons();
    }

    void CreateButtons()
    {
        {
            // With multiview enabled the right edge moves a further 55 left to make room for the
            // multiview button; for a width of 1000 the anchor x is 1000 - 20 - 55 = 925.
            float menu_offset = Account.instance.EnableMultiview ? POKER_MENU_OFFSET_MULTIVIEW : 0;
            m_TopRightPosition = new Vector2(RectInLCS.width - POKER_MENU_OFFSET - menu_offset, 0);

            // The Exit button ends at the anchor, so for an anchor of 925 it starts at 925 - 130 =
            // 795.
            Rect button_rect = new Rect
                (
                    m_TopRightPosition.x - MENU_MAIN_BUTTON_WIDTH,
                    0,
                    MENU_MAIN_BUTTON_WIDTH,
                    MENU_MAIN_BUTTON_HEIGHT
                );


            UIButton menu_main_button = UIButton.Create
                (
                    this,
                    "ExitButton",
                    button_rect,
                    Language.Get("POKER_TUTORIAL_BUTTON_EXIT"),
                    UIRender.GetStyle("poker_menu_button"),
                    () =>
                    {
                        // The stored action runs before the next menu opens, and a null action is
                        // skipped.
                        if (m_Action != null) m_Action();

                        if (Account.instance.EnableMultiview)
                            MenuLobby.Instantiate(GameID.POKER);
                        else
                            MenuMain.Instantiate();
                    }
                );

            // A square button, 50 on each side, placed 15 right of the anchor and raised 5 above
            // the top.
            m_MultiviewButton = UIMultiviewButton.Create
                (
                    this,
                    "MultiviewButton",
                    new Rect(m_TopRightPosition.x + 15, -5, MENU_MAIN_BUTTON_HEIGHT, MENU_MAIN_BUTTON_HEIGHT),
                UIRender.GetStyle("side_button_top"),
                    null,
                    false,
                    false
                );

            // The button is always created but is only shown when multiview is enabled.
            m_MultiviewButton.gameObject.SetActive(Account.instance.EnableMultiview);
        }
    }
}
