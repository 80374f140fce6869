/*
 * Builds the HD roulette control bar: it loads its styles, places the chat, screenshot,
 * opponent-chip, spin, clear, cancel, repeat and help buttons, and gives each one a visibility
 * check and a click handler. Init must run before anything else, because the Rect properties, the
 * chip view and the screenshot animation all read button fields that only Init fills. Most
 * visibility checks read the shared roulette state: tutorial mode, the session's spectate flag,
 * whether bets are open, and the local player's bets. The screenshot button also keeps its own
 * request/enable/disable state, which drives both its visibility and its look.
 */
using UnityEngine;
using System;

/// <summary>
/// Represents control bar interface.
/// </summary>
[AddComponentMenu("GUI/Scripts/ControlBar")]
public class GUIControlBarHD : GUIControlBar
{
   
    private UIStyle m_SmallBlue = null;
    private UIStyle m_SmallOrange = null;
    private UIStyle m_SmallGrey = null;
    private UIStyle m_BigBlue = null;
    private UIStyle m_BigRed = null;
    private UIStyle m_BigYellow = null;
    private UIStyle m_BigGrey = null;
    private UIStyle m_LargeGreen = null;
    private UIStyle m_LargeGrey = null;
    private UIStyle m_HideOppChips = null;
    private UIStyle m_ShowOppChips = null;
    private UIStyle m_Spin = null;
    private UIStyle m_ScreenShot = null;
    private UIStyle m_Repeat = null;
    private UIStyle m_RemoveAll = null;
    private UIStyle m_Chat = null;
    private UIStyle m_Cancel = null;
    private UIStyle m_LockChat = null;
    private UIStyle m_SpinLabelStyle = null;

    /// <summary>
    /// Positions are offsets from the UICamera width and height, read once when the instance is
    /// built, so a later change in camera size does not move them.
    /// </summary>
    private Vector2 m_LockChatPos = new Vector2(29.0f, UICamera.height - 95.0f);
    private Vector2 m_ScreenshotPos = new Vector2(77, UICamera.height - 77.0f);
    private Vector2 m_ShowChipsPos = new Vector2(95.0f, UICamera.height - 29.0f);
    private Vector2 m_ChatPos = new Vector2(35.0f, UICamera.height - 35.0f);    
    private Vector2 m_RemoveAllPos = new Vector2(UICamera.width - 36.0f, UICamera.height - 123.0f);
    private Vector2 m_CancelPos = new Vector2(UICamera.width - 104.0f, UICamera.height - 104.0f);
    private Vector2 m_RepeatPos = new Vector2(UICamera.width - 123.0f, UICamera.height - 36.0f);
    private Vector2 m_SpinPos = new Vector2(UICamera.width - 48.0f, UICamera.height - 48.0f);

    /// <summary>
    /// These hold the created buttons so the Rect properties and the view updates can reach them;
    /// the lock-chat button is created but not stored.
    /// </summary>
    private UIControlBarButton2 m_ChatButton = null;
    private UIControlBarButton2 m_SpinButton = null;
    private UIControlBarButton2 m_ClearAllButton = null;
    private UIControlBarButton2 m_CancelButton = null;
    private UIControlBarButton2 m_RepeatButton = null;
    private UIControlBarButton2 m_ShowOppChipsButton = null;
    
    /// <summary>
    /// The Rect properties return an empty Rect until Init has created the matching button.
    /// </summary>
    override public Rect ChatButtonRect
    {
        get { return ExtensionUINode.IsNotNULL(m_ChatButton) ? m_ChatButton.RectInWCS : new Rect();}
    }

    override public Rect CancelButtonRect
    {
        get { return ExtensionUINode.IsNotNULL(m_CancelButton) ? m_CancelButton.RectInWCS : new Rect();}
    }

    override public Rect RepeatButtonRect
    {
        get { return ExtensionUINode.IsNotNULL(m_RepeatButton) ? m_RepeatButton.RectInWCS : new Rect();}
    }

    override public Rect ClearButtonRect
    {
        get { return ExtensionUINode.IsNotNULL(m_ClearAllButton) ? m_ClearAllButton.RectInWCS : new Rect();}
    }

    override public Rect SpinButtonRect
    {
        get { return ExtensionUINode.IsNotNULL(m_SpinButton) ? m_SpinButton.RectInWCS : new Rect();}
    }

    override public Rect ScreenshotButtonRect
    {
        get { return ExtensionUINode.IsNotNULL(m_ScreenshotButton) ? m_ScreenshotButton.RectInWCS : new Rect();}
    }

    /// <summary>
    /// This reports the rect of the show/hide opponent-chips toggle button.
    /// </summary>
    override public Rect HideOppChipsRect
    {
        get { return ExtensionUINode.IsNotNULL(m_ShowOppChipsButton) ? m_ShowOppChipsButton.RectInWCS : new Rect();}
    }

    override protected Rect ChatRect
    {
        // Covers the full viewport width and starts below the info bar, so the chat area gets the
        // viewport height minus GUIInfoBarSD.ViewHeight.
        get { return new Rect(0, GUIInfoBarSD.ViewHeight, UICamera.viewPort.width, UICamera.viewPort.height - GUIInfoBarSD.ViewHeight); }
    }

    override public void EnableScreenshots(bool _On)
    {
        // Any screenshot held so far is dropped on every call, whether it enables or disables.
        Screenshot = null;
        
        // A pending request is not overwritten by an enable, so a screenshot in progress stays
        // locked. Disabling still moves it to Disable; for example, Request plus false gives
        // Disable.
        if (m_ScreenshotState == ScreenshotState.Request && (_On == true))
        {
            return;
        }
        
        m_ScreenshotState = _On ? ScreenshotState.Enable : ScreenshotState.Disable;
        
        UpdateScreenshotButtonState();
    }
    
    /// <summary>
    /// Stores the flag on the roulette first, because UpdateShowChipsView reads it back from there.
    /// </summary>
    override public void ShowOpponentsChips(bool _Enable)
    {
        m_Roulette.ShowOpponentsChips = _Enable;
        UpdateShowChipsView();
    }
    
    
    override public Rect GetChooseChipRect(ChipType _ChipType)
    {
        // Inactive chip buttons are included, so a match is found even when the chip model is
        // hidden.
        GUIChipButton[] btn = m_Roulette.ModelsRoot.GetComponentsInChildren<GUIChipButton>(true);
        // Falls back to the first chip button when no name matches.
        GUIChipButton selected = btn[0];
        // The name to match is "choose_" followed by the chip type's name in lower case.
        string name = string.Format("choose_{0}", _ChipType.ToString().ToLowerInvariant());
        
        foreach (var button in btn)
        {
            if (button.name == name)
            {
                selected = button;
                break;
            }
        }
        
        GameObject obj = selected.gameObject;
        
        // Uses Unity's overloaded equality, so a destroyed object also counts as null.
        if(obj == null)
        {
            return new Rect();
        }
        
        // Projects the chip from the roulette GUI camera to the screen, then into UICamera world
        // space, so the rect lines up with this bar's coordinates.
        Vector2 pos = (Vector2)UICamera.Camera.ScreenToWorldPoint(m_Roulette.GUICamera.Camera.WorldToScreenPoint(obj.transform.position));
        
        // Returns a 10 by 10 rect centred on the chip; a chip at (200, 300) gives (195, 295, 10,
        // 10).
        return new Rect(pos.x - 5, pos.y - 5, 10, 10);
    }
    
    override public void Init()
    {
        // The base setup runs first; the styles are loaded before any button is created because
        // Create takes them as arguments.
        base.Init();
        
        m_SmallBlue = UIRender.GetStyle("game_control_smal_blue_hd");
        m_SmallOrange = UIRender.GetStyle("game_control_smal_orange_hd");
        m_SmallGrey = UIRender.GetStyle("game_control_smal_grey_hd");
        m_BigBlue = UIRender.GetStyle("game_control_big_blue_hd");
        m_BigRed = UIRender.GetStyle("game_control_big_red_hd");
        m_BigYellow = UIRender.GetStyle("game_control_big_yelow_hd");
        m_BigGrey = UIRender.GetStyle("game_control_big_grey_hd");
        m_LargeGreen = UIRender.GetStyle("game_control_large_green_hd");
        m_LargeGrey = UIRender.GetStyle("game_control_large_grey_hd");
        m_HideOppChips = UIRender.GetStyle("game_control_button_oppchips_off_hd");
        m_ShowOppChips = UIRender.GetStyle("game_control_button_oppchips_on_hd");
        m_Spin = UIRender.GetStyle("game_control_button_spin_hd");
        m_ScreenShot = UIRender.GetStyle("game_control_button_screenshot_hd");
        m_Repeat = UIRender.GetStyle("game_control_button_repeat_hd");
        m_RemoveAll = UIRender.GetStyle("game_control_button_clear_hd");
        m_Chat = UIRender.GetStyle("game_control_button_chat_hd");
        m_Cancel = UIRender.GetStyle("game_control_button_undo_hd");
        m_LockChat = UIRender.GetStyle("game_control_block_chat_hd");
        m_SpinLabelStyle = UIRender.GetStyle("game_control_button_large_label_hd");
        
        UIStyle sumLargeStyle = UIRender.GetStyle("game_control_button_large_spell_hd");
        UIStyle sumSmallStyle = UIRender.GetStyle("game_control_button_small_spell_hd");
        UIStyle sumMiddleStyle = UIRender.GetStyle("game_control_button_big_spell_hd");
       
        // Each button gets an icon, a style pair and a sum style, plus a visibility check and a
        // click handler; the four bet buttons also get SpectateVisibilityResolver.
        UIControlBarButton2.Create(this, "lockchat", m_LockChatPos, string.Empty, m_LockChat, m_SmallBlue, m_SmallGrey, sumSmallStyle, UIStyle.none, LockChatResolve, null, OnLockChat, UIButtonHoverModificator.AppearingEffect);
        m_ScreenshotButton = UIControlBarButton2.Create(this, "screenshot", m_ScreenshotPos, string.Empty, UIStyle.none, m_SmallBlue, m_SmallGrey, sumSmallStyle, UIStyle.none, ScrenshotResolve, null, OnScreenShot, UIButtonHoverModificator.AppearingEffect);
        // Created with the orange style and the hidden-chips icon; UpdateShowChipsView at the end
        // of Init replaces both to match the current flag.
        m_ShowOppChipsButton = UIControlBarButton2.Create(this, "show_opp_chips", m_ShowChipsPos, string.Empty, m_HideOppChips, m_SmallOrange, m_SmallGrey, sumSmallStyle, UIStyle.none, ShowChipsResolve, null, OnShowChips, UIButtonHoverModificator.AppearingEffect);
        m_ChatButton = UIControlBarButton2.Create(this, "chat", m_ChatPos, string.Empty, m_Chat, m_BigBlue, m_BigGrey, sumMiddleStyle, UIStyle.none, ChatResolve, null, OpenChat, UIButtonHoverModificator.AppearingEffect);
        // The spin label key depends on whether the session is single or multi player.
        m_SpinButton = UIControlBarButton2.Create(this, "spin", m_SpinPos, m_Roulette.Session.IsSingle ? "GAME_SPIN_SINGLE" : "GAME_SPIN_MULTI", m_Spin,m_LargeGreen, m_LargeGrey, sumLargeStyle, m_SpinLabelStyle, SpinResolve, SpectateVisibilityResolver, OnSpin, UIButtonHoverModificator.AppearingEffect);
        m_ClearAllButton = UIControlBarButton2.Create(this, "clearall", m_RemoveAllPos, string.Empty, m_RemoveAll,m_BigRed, m_BigGrey, sumMiddleStyle, UIStyle.none, ClearAllResolve, SpectateVisibilityResolver, OnClearAll, UIButtonHoverModificator.AppearingEffect);
        m_CancelButton = UIControlBarButton2.Create(this, "cancel", m_CancelPos, string.Empty, m_Cancel,m_BigYellow, m_BigGrey, sumMiddleStyle, UIStyle.none, CancelResolve, SpectateVisibilityResolver, OnCancel, UIButtonHoverModificator.AppearingEffect);
        m_RepeatButton = UIControlBarButton2.Create(this, "repeat", m_RepeatPos, string.Empty, m_Repeat, m_BigBlue, m_BigGrey, sumMiddleStyle, UIStyle.none, RepeatResolve, SpectateVisibilityResolver, OnRepeat, UIButtonHoverModificator.AppearingEffect);

        Vector2 helpButtonSize = new Vector2(60.0f, 60.0f);
        
        // The help button sits at the local origin, 60 by 60, and opens the bets info dialog for
        // this roulette.
        m_HelpButton = UIButton.Create(this, "help", new Rect(0, 0, helpButtonSize.x, helpButtonSize.y), string.Empty, UIRender.GetStyle("game_control_help_button"), delegate()
        {
            UIDialogBetsInfo.Instantiate(m_Roulette);
        }, null);
        
        UpdateShowChipsView();

        // This needs m_ScreenshotButton to exist already, because the animation nodes are children
        // of its content node.
        CreateAnimationNodes(m_ScreenshotButton.ContentNode);
    }

    private bool BetsConfirmed()
    {
        // If the local account has no PlayerRoulette, the bets count as unconfirmed.
        PlayerRoulette player = m_Roulette.GetPlayerByID(Account.instance.ID) as PlayerRoulette;
        return player != null && player.BetsConfirmed;
    }
    
    private bool Spectate()
    {
        // A missing session is treated as spectating, which hides every button whose check uses
        // Spectate.
        return m_Roulette.Session == null || m_Roulette.Session.Spectate;
    }
    
    private PlayerManual GetPlayer()
    {
        // The cast gives null when the local player is not a PlayerManual, so callers null-check
        // the result.
        return m_Roulette.GetPlayerByID(Account.instance.ID) as PlayerManual;
    }
    
    private void UpdateShowChipsView()
    {       
        if (ExtensionUINode.IsNotNULL(m_ShowOppChipsButton))
        {
            // Orange with the "on" icon while opponents' chips are shown, blue with the "off" icon
            // otherwise.
            if(m_Roulette.ShowOpponentsChips)
            {
                m_ShowOppChipsButton.ActiveButtonStyle = m_SmallOrange;
                m_ShowOppChipsButton.IconStyle = m_ShowOppChips;
            }
            else
            {
                m_ShowOppChipsButton.ActiveButtonStyle = m_SmallBlue;
                m_ShowOppChipsButton.IconStyle = m_HideOppChips; 
            }
        }
    }
    
    public override Vector2 GetBetsInfoButtonOffset()
    {
        if (ExtensionUINode.IsNotNULL(m_HelpButton))
        {
            // Returns the help button's horizontal centre and its rect y; before Init it falls
            // back to the viewport's right edge at zero.
            return new Vector2(m_HelpButton.RectInWCS.center.x, m_HelpButton.RectInWCS.y);
        }
        
        return new Vector2(UICamera.viewPort.xMax, 0);
    }
    
    private void OnLockChat()
    {
        // Clicks are ignored in tutorial mode, even though the button is already hidden there.
        if (m_Roulette.TutorialMode)
            return;

        UIDialogChatBlock.Instantiate(false, m_Roulette);
    }
    private void OnScreenShot()
    {
        // Repeated clicks are ignored while a screenshot request is pending.
        if (m_ScreenshotState == ScreenshotState.Request)
        {
            return;
        }
        
        ScrrenshotButtonClick();
        // Refreshes the look after the click, since the click handler may have changed
        // m_ScreenshotState.
        UpdateScreenshotButtonState();
    }
    
    private void OnShowChips()
    {
        if (m_Roulette.TutorialMode)
            return;

        // Flips the shared flag, then restyles the toggle to match.
        m_Roulette.ShowOpponentsChips = !m_Roulette.ShowOpponentsChips;
        UpdateShowChipsView();
    }
    
    private void OnSpin()
    {
        Spin();
    }
    
    private void OnClearAll()
    {
        ClearAll();
    }
    
    private void OnCancel()
    {
        CancelBet();
    }
    
    private void OnRepeat()
    {
        RepeatAll();
    }
    
    //=============================================================== ISVISIBLE
    private bool LockChatResolve()
    {
        return !m_Roulette.TutorialMode;
    }

    private bool ScrenshotResolve()
    {
        // Needs platform support, no tutorial, no spectating, and a state other than Disable, so a
        // pending Request stays visible.
        return UIScreenshot.IsSupport && !m_Roulette.TutorialMode && !Spectate() && (m_ScreenshotState != ScreenshotState.Disable);
    }
    
    private bool ShowChipsResolve()
    {
        return !m_Roulette.TutorialMode && !Spectate() && m_Roulette.IsBetstate();
    }
    
    private bool SpinResolve()
    {
        // Spin is shown only to a participating player while bets are open and not yet confirmed;
        // the other bet buttons build on this check.
        return !Spectate() && m_Roulette.IsBetstate() && !BetsConfirmed();
    }
    
    private bool ClearAllResolve()
    {
        // Clear-all also needs a player with a total bet above zero, so an empty table hides it.
        return !m_Roulette.TutorialMode && SpinResolve() && !Spectate() && m_Roulette.IsBetstate() && GetPlayer() != null && GetPlayer().TotalBet > 0.0;
    }
    
    private bool CancelResolve()
    {
        return !m_Roulette.TutorialMode && SpinResolve() && !Spectate() && m_Roulette.IsBetstate() && GetPlayer() != null && GetPlayer().TotalBet > 0.0;
    }
    
    private bool RepeatResolve()
    {
        // Repeat depends on the player's RepeatIsValid rather than on the current total bet.
        return !m_Roulette.TutorialMode && SpinResolve() && !Spectate() && m_Roulette.IsBetstate() && GetPlayer() != null && GetPlayer().RepeatIsValid();
    }
    
    
    //=================================================================== ANIMATION

    protected UINode m_AnimationScreenshotNode = null;

    private void CreateAnimationNodes(UINode _Node)
    {
        // The image and light take the content node's local rect, so they overlay the screenshot
        // button exactly.
        m_AnimationScreenshotNode = UINode.Create(_Node, "screenshot_animation", _Node.RectInLCS, false);
        m_ScreenshotImage = UIImage.Create(m_AnimationScreenshotNode, "image", _Node.RectInLCS, m_ScreenShot, false);
        m_ScreenshotLight = UIImage.Create(m_AnimationScreenshotNode, "light", _Node.RectInLCS, UIRender.GetStyle("game_control_button_screenshot_light_hd"), false);
    }
    
    private void UpdateScreenshotButtonState()
    {
        if (ExtensionUINode.IsNotNULL(m_ScreenshotImage) && ExtensionUINode.IsNotNULL(m_ScreenshotLight))
        {
            // Scale and offset are reset on each update, which undoes any animation left on the
            // image and light.
            m_ScreenshotImage.gameObject.transform.localScale = new Vector3(1f, 1f, 1f); 
            m_ScreenshotLight.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
            m_ScreenshotImage.Offset = Vector2.zero;
            m_ScreenshotLight.Offset = Vector2.zero;
        }

        if (m_ScreenshotState == ScreenshotState.Request)
        {
            if(ExtensionUINode.IsNotNULL(m_ScreenshotImage))
            {
                // Half alpha marks a pending request; in the else branch full alpha restores the
                // normal look.
                m_ScreenshotImage.Color = new Color(1f, 1f, 1f, 0.5f);                                                      
            }
            
            if(ExtensionUINode.IsNotNULL(m_ScreenshotLight))
            {
                // The light is turned off in both branches.
                m_ScreenshotLight.gameObject.SetActive(false);
            }
        }
        else
        {
            if(ExtensionUINode.IsNotNULL(m_ScreenshotImage))
            {
                m_ScreenshotImage.Color = new Color(1f, 1f, 1f, 1.0f);                                                      
            }
            
            if(ExtensionUINode.IsNotNULL(m_ScreenshotLight))
            {
                m_ScreenshotLight.gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Passed as the extra visibility check for the spin, clear, cancel and repeat buttons, so they
    /// are hidden while spectating.
    /// </summary>
    private bool SpectateVisibilityResolver()
    {
        return !Spectate();
    }
}
