/*
 * Builds the HD blackjack control bar and hands each control to a screen animator that places it
 * for the current screen mode. All button groups sit under one moving node. Create must build the
 * animator first, because every rect property and node creation asks it for rects. The chat and
 * layout buttons switch the animator between chat layouts and remember the prior mode so closing
 * chat can restore it. The auto toggles are combined into deferred-action flags, which go to the
 * manual player on each click and are checked again every update.
 */
using UnityEngine;

public class GUIControlBarBlackjackHD : GUIControlBarBlackjack
{
    private const float MISC_BUTTON_OFFSET_VERTICAL = 24f;
    
    // Buttons
    private UINode m_BetButtons;
    private UINode m_InsuranceButtons;
    private UINode m_DecisionButtons;
    private UINode m_StaticButtonsNode;
    private UINode m_DeferedButtonsNode;
    private UINode m_LeftMiscButtons;
    private UINode m_RightMiscButtons;
    
    // Nodes
    private UINode m_ControlButtonsMovingNode;
    
    /// <summary>
    /// Holds the current screen mode and gives a rect for each ButtonType in that mode; the rect
    /// and IgnoreFreeChatNotification properties all read it, so they are only usable after Create
    /// has built it.
    /// </summary>
    private GUIBlackjackControlBarAnimatorHD m_ScreenAnimator;
    /// <summary>
    /// Mode in effect before chat was opened or the layout last changed; the chat's second callback
    /// passes it back to ChangedMode to restore that layout.
    /// </summary>
    private BlackjackScreenMode m_PrevScreenMode;
    
    private UIChatBlackjackHD m_Chat;
    
    // Auto mode
    private UIControlBarButton2 m_AutoRepeatButton;
    private UIControlBarButton2 m_AutoInsuranceButton;
    private UIControlBarButton2 m_AutoSplitButton;
    private UIControlBarButton2 m_CameraAnimationToggle;

    // Defered actions buttons background
    private UIImage m_DeferedActionsBackground;

    public override bool ShowHandEnable
    {
        // Counts as enabled when the toggle does not exist; the toggle is switched on at creation,
        // so showing the hand is on unless the player turns it off.
        get { return ExtensionUINode.IsNULL(m_CameraAnimationToggle) ? true : m_CameraAnimationToggle.Toggled; }
    }
    
    /// <summary>
    /// Built anew on each read as a fixed 36 by 36 size; the misc rects below center buttons of
    /// this size inside their node.
    /// </summary>
    private UISize MiscButtonSize
    {
        get { return new UISize(36f, 36f); }
    }

    protected override UIStyle ControlButtonActiveStyle
    {
        get { return UIRender.GetStyle("blackjack_control_button_2_active_hd"); }
    }
    protected override UIStyle ControlButtonInactiveStyle
    {
        get { return UIRender.GetStyle("blackjack_control_button_2_inactive_hd"); }
    }
    protected override UIStyle LockchatButtonActiveStyle
    {
        get { return UIStyle.none; }
    }
    protected override UIStyle ScreenshotButtonActiveStyle
    {
        get { return UIStyle.none; }
    }
    
    protected override UIStyle LockchatButtonIconStyle
    {
        get { return UIRender.GetStyle("blackjack_control_button_misc_lockchat_hd"); }
    }
    protected override UIStyle ScreenshotButtonIconStyle
    {
        get { return UIRender.GetStyle("blackjack_control_button_misc_screenshot_hd"); }
    }
    
    protected override Rect LeftButtonRect1
    {
        // The left and right slots map to animator slots out of order: LeftButtonRect1 reads
        // ControlButton2 and LeftButtonRect2 reads ControlButton1, matching which buttons Create
        // registers under each type.
        get { return m_ScreenAnimator.GetRectForCurrentMode(GUIBlackjackControlBarAnimatorHD.ButtonType.ControlButton2); }
    }
    protected override Rect LeftButtonRect2
    {
        get { return m_ScreenAnimator.GetRectForCurrentMode(GUIBlackjackControlBarAnimatorHD.ButtonType.ControlButton1); }
    }
    protected override Rect RightButtonRect1
    {
        get { return m_ScreenAnimator.GetRectForCurrentMode(GUIBlackjackControlBarAnimatorHD.ButtonType.ControlButton3); }
    }
    protected override Rect RightButtonRect2
    {
        get { return m_ScreenAnimator.GetRectForCurrentMode(GUIBlackjackControlBarAnimatorHD.ButtonType.ControlButton4); }
    }
    
    protected override Rect ScreenshotButtonRect
    {
        // Centered across the left misc node and 10 from its top; for a node 56 wide, x = (56 -
        // 36) * 0.5 = 10.
        get { return new Rect((m_LeftMiscButtons.Rect.width - MiscButtonSize.width) * 0.5f, 10f, MiscButtonSize.width, MiscButtonSize.height); }
    }
    protected override Rect LockChatButtonRect
    {
        // Centered across the right misc node and 10 above its bottom; for a node 100 high, y =
        // 100 - 36 - 10 = 54. The layout button takes the top slot of the same node.
        get { return new Rect((m_RightMiscButtons.Rect.width - MiscButtonSize.width) * 0.5f, m_RightMiscButtons.Rect.height - MiscButtonSize.height - 10f, MiscButtonSize.width, MiscButtonSize.height); }
    }

    protected override UINode BetButtonsNode
    {
        get { return m_BetButtons; }
    }    
    protected override UINode InsuranceButtonsNode
    {
        get { return m_InsuranceButtons; }
    }
    protected override UINode DecisionButtonsNode
    {
        get { return m_DecisionButtons; }
    }
    
    /// <summary>
    /// The screenshot and lock-chat buttons are parented to the left and right misc nodes, so both
    /// rects above are in those nodes' local space.
    /// </summary>
    protected override UINode ScreenshotButtonNode
    {
        get { return m_LeftMiscButtons; }
    }
    protected override UINode LockChatButtonNode
    {
        get { return m_RightMiscButtons; }
    }

    public override Rect RaiseControlRect
    {
        get
        {
            // Centers the raise control on RaiseRect and places it directly above. For RaiseRect x
            // 100, width 80 and a control 60 wide, x = 100 + 0.5 * 20 = 110, and y = RaiseRect.y
            // minus the control height, so its bottom edge meets RaiseRect's top.
            return new Rect(RaiseRect.x + 0.5f * (RaiseRect.width - GUIBlackjackControlBarAnimatorHD.RaiseControlSize.width),
                RaiseRect.y - GUIBlackjackControlBarAnimatorHD.RaiseControlSize.height, GUIBlackjackControlBarAnimatorHD.RaiseControlSize.width,
                GUIBlackjackControlBarAnimatorHD.RaiseControlSize.height);
        }
    }
    
    public override bool IgnoreFreeChatNotification
    {
        get { return m_ScreenAnimator.IgnoreFreeChatNotification; }
    }
    
    protected override void DoDestroy()
    {
        base.DoDestroy();

        // Unsubscribes so the animator keeps no handler pointing at this destroyed bar.
        if (ExtensionUINode.IsNotNULL(m_ScreenAnimator))
        {
            m_ScreenAnimator.ChatOpened -= OnChatAnimationEnd;
        }
    }

    public override void OpenChat(string _Text)
    {
        // Public requests open chat with animation, unlike the chat's own callbacks, which can
        // open it instantly.
        OpenChat(false, _Text);
    }
    
    protected override void OnUpdate()
    {
        base.OnUpdate();
        
        // Runs every frame so the player's deferred action keeps matching the toggles. The
        // comparison avoids calling SetDeferredAction when nothing changed; with no manual player
        // nothing is sent.
        if (ManualPlayer != null)
        {
            if (ManualPlayer.DeferredAction != GetDeferedActions())
            {
                ManualPlayer.SetDeferredAction(GetDeferedActions());
            }
        }
    }

    protected override void Create(Blackjack _Blackjack)
    {
        base.Create(_Blackjack);

        // ScreenAnimator
        m_ScreenAnimator = GUIBlackjackControlBarAnimatorHD.Instantiate(this);
        // After the animator finishes opening chat, OnChatAnimationEnd marks the chat open.
        m_ScreenAnimator.ChatOpened += OnChatAnimationEnd;

        // Nodes
        m_ControlButtonsMovingNode = UINode.Create(this, "control_buttons_moving", RectInLCS, false);
        m_BetButtons = UINode.Create(m_ControlButtonsMovingNode, "bet_buttons", RectInLCS, false);
        m_BetButtons.OptimizeStrategy = UIOptimizeStrategy.Parallel;
        m_DecisionButtons = UINode.Create(m_ControlButtonsMovingNode, "dec_buttons", RectInLCS, false);
        m_DecisionButtons.OptimizeStrategy = UIOptimizeStrategy.Parallel;
        m_InsuranceButtons = UINode.Create(m_ControlButtonsMovingNode, "ins_buttons", RectInLCS, false);
        m_InsuranceButtons.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        // Other buttons
        CreateBetButtons();
        CreateDecisionButtons();
        CreateInsuranceButtons();

        m_StaticButtonsNode = UINode.Create(m_ControlButtonsMovingNode, "static_buttons", RectInLCS);
        m_StaticButtonsNode.OptimizeStrategy = UIOptimizeStrategy.Follow;

        // These rects come from the animator's current mode; later mode changes move them through
        // the registrations at the end of Create.
        m_LeftMiscButtons = UINode.Create(m_StaticButtonsNode, "left_misc_buttons", m_ScreenAnimator.GetRectForCurrentMode(GUIBlackjackControlBarAnimatorHD.ButtonType.LeftMiscButtons));
        m_RightMiscButtons = UINode.Create(m_StaticButtonsNode, "right_misc_buttons", m_ScreenAnimator.GetRectForCurrentMode(GUIBlackjackControlBarAnimatorHD.ButtonType.RightMiscButtons));

        // The background extends 4 units past each side of the misc node. IgnoreEvents lets clicks
        // reach the buttons on top of it.
        UIImage.Create(m_LeftMiscButtons, "left_misc_buttons_bg", new RectOffset(4, 4, 0, 0).Add(m_LeftMiscButtons.RectInLCS), UIRender.GetStyle("blackjack_control_button_2_misc_hd")).IgnoreEvents = true;
        UIImage.Create(m_RightMiscButtons, "right_misc_buttons_bg", new RectOffset(4, 4, 0, 0).Add(m_RightMiscButtons.RectInLCS), UIRender.GetStyle("blackjack_control_button_2_misc_hd")).IgnoreEvents = true;

        // Must follow the misc nodes because the paytables button is placed inside
        // m_LeftMiscButtons.
        CreateMiscButtons();

        // Sets the auto-toggle fields and the deferred background, which the registrations below
        // pass to the animator, so it must run before them.
        CreateDeferedButtons();

        // The three callbacks open chat instantly, return the animator to m_PrevScreenMode, and
        // open chat with animation.
        m_Chat = UIChatBlackjackHD.Instantiate(this, m_Bj, "Chat", RectInLCS, GUIBlackjackControlBarAnimatorHD.ChatRect,
            () => OpenChat(true),
            () => m_ScreenAnimator.ChangedMode(m_PrevScreenMode),
            () => OpenChat(false));

        // The closed-chat control acts as the chat button and is registered with the animator as
        // ButtonType.Chat.
        ChatButton = m_Chat.ClosedChat;

        // Create layouts buttons
        UIControlBarButton2.Create(
            m_RightMiscButtons,
            "layout_btn",
            new Rect((m_RightMiscButtons.Rect.width - MiscButtonSize.width) * 0.5f, 10f, MiscButtonSize.width, MiscButtonSize.height),
            string.Empty,
            UIRender.GetStyle("blackjack_control_button_misc_layout_hd"),
            LockchatButtonActiveStyle,
            ControlButtonInactiveStyle,
            () => true,
            null,
            OnChangeLayoutClick,
            UIButtonHoverModificator.BelowTextAppearingEffect);

        // Create buttons
        UINode menuButtons = UINode.Create(this, "menu_node", m_ScreenAnimator.GetRectForCurrentMode(GUIBlackjackControlBarAnimatorHD.ButtonType.MenuButtons));
        menuButtons.OptimizeStrategy = UIOptimizeStrategy.Parallel;
        
        // Enabled only for a player who is not spectating.
        UIControlBarButton2.Create(
			menuButtons,
			"standup_button",
			new Rect(0.0f, 0.0f, menuButtons.RectInLCS.width, 48.0f),
			"GAME_MENU_STANDUP",
			UIStyle.none,
			ControlButtonActiveStyle,
			ControlButtonInactiveStyle,
			StandupResolver,
			null,
			m_Bj.StandupFromTable,
			UIButtonHoverModificator.BelowTextAppearingEffect);

        // Starts at y 44 with height 48, so it overlaps the stand-up button by 4 units. The second
        // QuitToMenu argument is true only when m_Bj exists and is not spectating.
        UIControlBarButton2.Create(
			menuButtons,
			"leave_button",
			new Rect(0.0f, 44.0f, menuButtons.RectInLCS.width, 48.0f),
			"GAME_MENU_LEAVE",
			UIStyle.none,
			ControlButtonActiveStyle,
			ControlButtonInactiveStyle,
			() => true,
			null,
			() => m_Bj.QuitToMenu(false, ExtensionUINode.IsNotNULL(m_Bj) && !m_Bj.Spectate),
			UIButtonHoverModificator.BelowTextAppearingEffect);

        // One ButtonType can carry several controls; ControlButton1 gets three, and each is moved
        // with that slot whenever the mode changes.
        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.MenuButtons, menuButtons);
        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.Chat, ChatButton);
        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.ControlButton1, ButtonSplit);
        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.ControlButton1, ButtonUndoBetDublicate);
        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.ControlButton1, ButtonMinBet);
        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.ControlButton2, ButtonDoubleBetWithRaise);
        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.ControlButton2, ButtonStand);
        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.ControlButton2, ButtonDeclineInsurance);
        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.ControlButton3, ButtonHit);
        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.ControlButton3, ButtonAcceptInsurance);
        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.ControlButton2, ButtonMaxBet);
        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.RaiseControl, RaiseMovingNode);
        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.ControlButton4, ButtonDoubleDown);
        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.ControlButton4, ButtonDoubleBetDublicate);
        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.ControlButton4, ButtonRepeatBetWithRaise);
        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.AutoSplitToggle, m_AutoSplitButton);
        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.AutoInsuranceToggle, m_AutoInsuranceButton);
        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.AutoBetToggle, m_AutoRepeatButton);
        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.CameraAnimationToggle, m_CameraAnimationToggle);
        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.DeferedActionsButtons, m_DeferedButtonsNode);
        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.DeferedActionsButtons, m_DeferedActionsBackground);
        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.LeftMiscButtons, m_LeftMiscButtons);
        m_ScreenAnimator.AddControl(GUIBlackjackControlBarAnimatorHD.ButtonType.RightMiscButtons, m_RightMiscButtons);
    }

    protected override void CreateMiscButtons()
    {
        // The paytables button goes at the bottom of the left misc node, below the screenshot
        // button's top slot, and opens a paytable dialog for this game.
        base.CreateMiscButtons();
        
        // Paytables
        UIControlBarButton2.Create(
            m_LeftMiscButtons,
            "paytables",
            new Rect((m_LeftMiscButtons.Rect.width - MiscButtonSize.width) * 0.5f, m_LeftMiscButtons.Rect.height - MiscButtonSize.height - 10f, MiscButtonSize.width, MiscButtonSize.height),
            string.Empty,
            UIRender.GetStyle("blackjack_control_button_misc_paytable_hd"),
            UIStyle.none,
            UIStyle.none,
            () => true,
            null,
            () => UIDialogPaytable.Instantiate(m_Bj),
            UIButtonHoverModificator.BelowTextAppearingEffect);
    }

    protected override bool NeedToHideControlButton()
    {
        // Always false, so this check never hides the control buttons in the HD bar.
        return false;
    }

    private void OnChatAnimationEnd()
    {
        // Handler for the animator's ChatOpened event, so the chat only opens once the chat layout
        // animation has ended.
        m_Chat.Open = true;
    }

    private void OnChangeLayoutClick()
    {
        // The layout cannot change while chat is open; otherwise closing chat would restore the
        // wrong mode.
        if (m_ScreenAnimator.CurrentMode == BlackjackScreenMode.OpenChat)
        {
            return;
        }

        // Recorded before switching, so chat can return to it. A mode outside the four listed is
        // recorded but left unchanged.
        m_PrevScreenMode = m_ScreenAnimator.CurrentMode;
        
        // Cycles LeftChat to RightChat to CenterChat to CenterChatReflect and back to LeftChat.
        switch (m_PrevScreenMode)
        {
            case BlackjackScreenMode.LeftChat:
                m_ScreenAnimator.ChangedMode(BlackjackScreenMode.RightChat);
                break;
            case BlackjackScreenMode.RightChat:
                m_ScreenAnimator.ChangedMode(BlackjackScreenMode.CenterChat);
                break;
            case BlackjackScreenMode.CenterChat:
                m_ScreenAnimator.ChangedMode(BlackjackScreenMode.CenterChatReflect);
                break;
            case BlackjackScreenMode.CenterChatReflect:
                m_ScreenAnimator.ChangedMode(BlackjackScreenMode.LeftChat);
                break;
        } 
    }

    private void OpenChat(bool _Instant, string _TextDefault = null)
    {
        if (ExtensionUINode.IsNotNULL(m_Chat))
        {
            // The text is set even when chat is already open, so a new default text replaces the
            // old one.
            m_Chat.SetText(_TextDefault);
        }
        
        // Returning here keeps m_PrevScreenMode from being overwritten with OpenChat, which would
        // leave chat unable to restore the earlier layout.
        if (m_ScreenAnimator.CurrentMode == BlackjackScreenMode.OpenChat)
        {
            return;
        }
        
        m_PrevScreenMode = m_ScreenAnimator.CurrentMode;
        m_ScreenAnimator.ChangedMode(BlackjackScreenMode.OpenChat, _Instant);
    }

    private void CreateDeferedButtons()
    {
        // The background and the button node share one animator rect and are both registered under
        // DeferedActionsButtons, so they move together.
        m_DeferedActionsBackground = 
            UIImage.Create(
                m_ControlButtonsMovingNode,
                "defered_btn_bg",
                m_ScreenAnimator.GetRectForCurrentMode(GUIBlackjackControlBarAnimatorHD.ButtonType.DeferedActionsButtons),
                UIRender.GetStyle("blackjack_control_button_2_misc_bg_hd"));
                
        m_DeferedButtonsNode = UINode.Create(
            m_ControlButtonsMovingNode,
            "def_buttons",
            m_ScreenAnimator.GetRectForCurrentMode(GUIBlackjackControlBarAnimatorHD.ButtonType.DeferedActionsButtons));

        // This and the next two toggles can be used only when there is a manual player, and each
        // sends the combined flags on click.
        m_AutoSplitButton = UIControlBarButton2.Create(
            m_DeferedButtonsNode,
            "auto_split",
            m_ScreenAnimator.GetRectForCurrentMode(GUIBlackjackControlBarAnimatorHD.ButtonType.AutoSplitToggle),
            "BLACKJACK_AUTO_SPLIT",
            UIStyle.none,
            UIRender.GetStyle("blackjack_control_button_2_def_active_hd"),
            UIRender.GetStyle("blackjack_control_button_2_def_inactive_hd"),
            AutoSplitResolver,
            null,
            OnAutoSplitClick,
            UIButtonHoverModificator.BelowTextAppearingEffect);
        
        m_AutoInsuranceButton = UIControlBarButton2.Create(
            m_DeferedButtonsNode,
            "auto_insurance",
            m_ScreenAnimator.GetRectForCurrentMode(GUIBlackjackControlBarAnimatorHD.ButtonType.AutoInsuranceToggle),
            "BLACKJACK_AUTO_INSURANCE",
            UIStyle.none,
            UIRender.GetStyle("blackjack_control_button_2_def_active_hd"),
            UIRender.GetStyle("blackjack_control_button_2_def_inactive_hd"),
            AutoInsuranceResolver,
            null,
            OnAutoInsuranceClick,
            UIButtonHoverModificator.BelowTextAppearingEffect);
        
        // Repeat button
        m_AutoRepeatButton = UIControlBarButton2.Create(
            m_DeferedButtonsNode,
            "auto_bet",
            m_ScreenAnimator.GetRectForCurrentMode(GUIBlackjackControlBarAnimatorHD.ButtonType.AutoBetToggle),
            "BLACKJACK_AUTO_REPEAT",
            UIStyle.none,
            UIRender.GetStyle("blackjack_control_button_2_def_active_hd"),
            UIRender.GetStyle("blackjack_control_button_2_def_inactive_hd"),
            AutoRepeatResolver,
            null,
            OnAutoRepeatClick,
            UIButtonHoverModificator.BelowTextAppearingEffect);
        
        // This toggle only affects ShowHandEnable; its click handler does nothing.
        m_CameraAnimationToggle = UIControlBarButton2.Create(
            m_DeferedButtonsNode,
            "camera_anim_toggle",
            m_ScreenAnimator.GetRectForCurrentMode(GUIBlackjackControlBarAnimatorHD.ButtonType.CameraAnimationToggle),
            "BLACKJACK_SHOW_HAND_TOGGLE",
            UIStyle.none,
            UIRender.GetStyle("blackjack_control_button_2_def_active_hd"),
            UIRender.GetStyle("blackjack_control_button_2_def_inactive_hd"),
            CameraAnimationResolver,
            null,
            OnCameraAnimationClick,
            UIButtonHoverModificator.BelowTextAppearingEffect);

        // Starts on, so showing the hand is enabled until the player turns it off.
        m_CameraAnimationToggle.Toggled = true;
    }

    private void OnCameraAnimationClick(bool _Toggle)
    {
    }
    
    private void OnAutoSplitClick(bool _Toggle)
    {
        // Sends the new flags at once instead of waiting for the next OnUpdate check.
        if (ManualPlayer != null)
        {
            ManualPlayer.SetDeferredAction(GetDeferedActions());
        }
    }

    private bool AutoSplitResolver()
    {
        // Disabled while there is no manual player, since the flags would have nowhere to go.
        return ManualPlayer != null;
    }

    private void OnAutoRepeatClick(bool _Toggle)
    {
        if (ManualPlayer != null)
        {
            ManualPlayer.SetDeferredAction(GetDeferedActions());
        }
    }

    private bool AutoRepeatResolver()
    {
        return ManualPlayer != null;
    }

    private bool CameraAnimationResolver()
    {
        return ManualPlayer != null;
    }

    private void OnAutoInsuranceClick(bool _Toggle)
    {
        if (ManualPlayer != null)
        {
            ManualPlayer.SetDeferredAction(GetDeferedActions());
        }
    }

    private bool AutoInsuranceResolver()
    {
        return ManualPlayer != null;
    }

    private bool StandupResolver()
    {
        // Shares the spectator rule used by the leave button's QuitToMenu argument.
        return !m_Bj.Spectate;
    }

    private BlackjackDeferedAction GetDeferedActions()
    {
        // Starts from None and ORs in one flag for each toggled button; a missing button counts as
        // off. With repeat and insurance on, the result is Repeat | Insurance, and with none on it
        // stays None.
        BlackjackDeferedAction ret = BlackjackDeferedAction.None;

        if (ExtensionUINode.IsNotNULL(m_AutoRepeatButton) && m_AutoRepeatButton.Toggled)
        {
            ret |= BlackjackDeferedAction.Repeat;
        }

        if (ExtensionUINode.IsNotNULL(m_AutoSplitButton) && m_AutoSplitButton.Toggled)
        {
            ret |= BlackjackDeferedAction.Split;
        }

        if (ExtensionUINode.IsNotNULL(m_AutoInsuranceButton) && m_AutoInsuranceButton.Toggled)
        {
            ret |= BlackjackDeferedAction.Insurance;
        }

        return ret;
    }
}
