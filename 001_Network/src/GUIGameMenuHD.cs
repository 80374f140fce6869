/*
 * Builds the HD variant of the game menu: a column of two buttons, leave and stand up, placed near
 * the right edge of the screen. Each action has an active button and a disabled button at the same
 * rect, and only one of each pair is shown, chosen by CanQuit or CanStandUp. Each pair is checked
 * again at creation and whenever the base class reports a change through the callbacks this class
 * subscribes to.
 */
using UnityEngine;

[AddComponentMenu("GUI/Scripts/GameMenuHD")]
public class GUIGameMenuHD : GUIGameMenu
{
    private UIButton m_StandUpButtonActive   = null;
    private UIButton m_StandUpButtonDisabled = null;
    private UIButton m_QuitButtonActive      = null;
    private UIButton m_QuitButtonDisabled    = null;
    
    public static GUIGameMenuHD Instantiate(UINode _Group, Roulette _Roulette)
    {
        GUIGameMenuHD menu = UITools.CreateObject<GUIGameMenuHD>(_Group, "GUIGameMenuHD");
        // The roulette is set before Create and CreateView, because the button updates at the end
        // of CreateView read it through CanQuit and CanStandUp.
        menu.m_Roulette = _Roulette;
        
        menu.Create(GeneralRect);
        menu.CreateView();
        
        return menu;
    }
    
    private static float ScreenBordersPadding { get { return 9f; } }
    private static float ButtonsOffset { get { return 12f; } }
    /// <summary>
    /// Both sides scale with screen height: at a height of 768 the size is about 115.5 by 30.
    /// </summary>
    public  static Vector2 MenuButtonSize { get { return new Vector2(0.15039062f * UICamera.height, 0.0390625f * UICamera.height); } }
    
    public static Rect GeneralRect 
    { 
        get 
        { 
            // Sits 7 units in from the right edge and is two buttons high: at a height of 768, y
            // is 97 + 6 = 103 and the height is 60.
            return new Rect
            (
                UICamera.width - MenuButtonSize.x - 7f,                             // x
                0.12630208f * UICamera.height + 6f,    // y
                MenuButtonSize.x,                                                   // width
                2 * MenuButtonSize.y                                                // height
            ); 
        } 
    }
    
    protected override void DoAwake()
    {
        base.DoAwake();
        m_OnCanStandUpStateChanged  += OnCanStandUpStateChanged;
        m_OnCanQuitStateChanged     += OnCanQuitStateChanged;
    }
    
    protected override void DoDestroy()
    {
        base.DoDestroy();
        m_OnCanStandUpStateChanged  -= OnCanStandUpStateChanged;
        m_OnCanQuitStateChanged     -= OnCanQuitStateChanged;
    }
    
    private void CreateView()
    {
        CreateQuitButton();
        // Quit must be created first, because the stand-up rect is placed below the active quit
        // button.
        CreateStandUpButton();
    }
    
    private void CreateQuitButton()
    {
        Rect quitRect = new Rect(0f, 0f, MenuButtonSize.x, MenuButtonSize.y);
        
        m_QuitButtonActive = UIButton.Create
        (
            this,
            "lobby_play_button",
            quitRect,
            true,
            true,
            AppConfig.IS_HD,
            Language.Get("GAME_MENU_LEAVE", false, null),
            null,
            ExtensionButtonType.ToStyle(UIContentButton.ButtonType.NeutralRadial),
            new System.Action(Quit),
            UIButtonHoverModificator.AppearingEffect
        );

        // The disabled twin uses the disabled style but still calls Quit, which returns early
        // while CanQuit is false.
        m_QuitButtonDisabled = UIButton.Create
        (
            this,
            "lobby_play_button",
            quitRect,
            true,
            true,
            AppConfig.IS_HD,
            Language.Get("GAME_MENU_LEAVE", false, null),
            null,
            ExtensionButtonType.ToStyle(UIContentButton.ButtonType.DisabledRadial),
            new System.Action(Quit),
            UIButtonHoverModificator.AppearingEffect
        );
        
        UpdateQuitButton();
    }
    
    private void CreateStandUpButton()
    {
        // Sits 12 units below the quit button: with 30-unit buttons it spans y 42 to 72.
        Rect standUpRect = new Rect(0f, m_QuitButtonActive.Rect.yMax + ButtonsOffset, MenuButtonSize.x, MenuButtonSize.y);
        
        m_StandUpButtonActive = UIButton.Create
        (
            this,
            "lobby_play_button",
            standUpRect,
            true,
            true,
            AppConfig.IS_HD,
            Language.Get("GAME_MENU_STANDUP", false, null),
            null,
            ExtensionButtonType.ToStyle(UIContentButton.ButtonType.NeutralRadial),
            new System.Action(StandUp),
            UIButtonHoverModificator.AppearingEffect
        );
        
        m_StandUpButtonDisabled = UIButton.Create
        (
            this,
            "lobby_play_button",
            standUpRect,
            true,
            true,
            AppConfig.IS_HD,
            Language.Get("GAME_MENU_STANDUP", false, null),
            null,
            ExtensionButtonType.ToStyle(UIContentButton.ButtonType.DisabledRadial),
            new System.Action(StandUp),
            UIButtonHoverModificator.AppearingEffect
        );
        
        UpdateStandUpButton();
    }
    
    private void UpdateQuitButton()
    {
        // Does nothing until both twins exist, so a callback that fires before CreateView has run
        // changes nothing.
        if (ExtensionUINode.IsNotNULL(m_QuitButtonActive) && ExtensionUINode.IsNotNULL(m_QuitButtonDisabled))
        {
            if (CanQuit())
            {
                m_QuitButtonActive.gameObject.SetActive(true);
                m_QuitButtonDisabled.gameObject.SetActive(false);
            }
            else
            {
                m_QuitButtonActive.gameObject.SetActive(false);
                m_QuitButtonDisabled.gameObject.SetActive(true);
            }
        }
    }
    
    private void UpdateStandUpButton()
    {
        if (ExtensionUINode.IsNotNULL(m_StandUpButtonActive) && ExtensionUINode.IsNotNULL(m_StandUpButtonDisabled))
        {
            if (CanStandUp())
            {
                m_StandUpButtonActive.gameObject.SetActive(true);
                m_StandUpButtonDisabled.gameObject.SetActive(false);
            }
            else
            {
                m_StandUpButtonActive.gameObject.SetActive(false);
                m_StandUpButtonDisabled.gameObject.SetActive(true);
            }
        }
    }
    
    private void OnCanStandUpStateChanged()
    {
        UpdateStandUpButton();
    }
    
    private void OnCanQuitStateChanged()
    {
        UpdateQuitButton();
    }
}
