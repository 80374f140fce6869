/*
 * Builds a blackjack control bar from sizes taken from the UICamera and the active button sprite:
 * three table-action button groups, a bottom row with a tray toggle, four side slots and a chat
 * button, a tray of invite, lock-chat and screenshot buttons, top buttons and a slide-down menu.
 * The base class reads the nodes, styles and rects created in Create through the overridden
 * properties. OnMiscClick opens or closes the tray by queueing one AnimationSampler per tray
 * button, and OnUpdate removes finished samplers from the head of that queue. Daily quest events,
 * subscribed in DoAwake and removed in DoDestroy, restart a blink coroutine on the active quest
 * icon.
 */
using System;
using System.Collections.Generic;

using UnityEngine;



public class GUIControlBarBlackjackSD : GUIControlBarBlackjack
{
    #region Private Constants
    /// <summary>
    /// Sizes of the top-row side buttons; the x positions in Create are built from these.
    /// </summary>
    private const float SIDE_BUTTON_SIZE     = 60f;
    private const float TOP_BUTTON_HEIGHT    = 50f;
    private const float TOP_BUTTONS_OFFSET   = 6f;
    private const float TOP_BUTTONS_INIT_OFFSET = 11f;
    #endregion

    #region Private Fields
    /// <summary>
    /// Samplers still animating the tray; while it holds any entry, OnMiscClick returns at once.
    /// </summary>
    private Queue<AnimationSampler>         m_MiscAnimQueue = new Queue<AnimationSampler>();
    /// <summary>
    /// True while the tray is open or opening; flipped on each accepted OnMiscClick.
    /// </summary>
    private bool                            m_ShowMisc;
    private UINode                          m_BetButtons;
    private UINode                          m_InsuranceButtons;
    private UINode                          m_DecisionButtons;
    private UINode                          m_MiscButtons;
    /// <summary>
    /// Tray buttons in the order invite, lock chat, screenshot; OnMiscClick pairs entry i with clip
    /// i and with m_MiscCrd entry i.
    /// </summary>
    private List<UINode>                    m_MiscList = new List<UINode>();
    /// <summary>
    /// Tray offsets read in Create, before any animation has moved the buttons.
    /// </summary>
    private List<Vector2>                   m_MiscCrd = new List<Vector2>();
    /// <summary>
    /// Bottom-row side slots; left to right the screen order is m_l2, m_l1, a 140-wide gap, m_r1,
    /// m_r2.
    /// </summary>
    private Rect                            m_l1;
    private Rect                            m_l2;
    private Rect                            m_r1;
    private Rect                            m_r2;
    private Rect                            m_ScreenshotRect;
    private Rect                            m_LockChatRect;
    private List<AnimationClip>             m_MiscClips;
    private UIImage                         m_DailyQuestIconActive;
    private Coroutine                       m_BlinkRoutine;
    #endregion

    #region Protected Properties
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
    /// Both tray buttons share the clipping tray node as their parent.
    /// </summary>
    protected override UINode ScreenshotButtonNode
    {
        get { return m_MiscButtons; }
    }
    protected override UINode LockChatButtonNode
    {
        get { return m_MiscButtons; }
    }
    protected override UIStyle ControlButtonActiveStyle
    {
        get { return UIRender.GetStyle("blackjack_control_button_2_active"); }
    }
    protected override UIStyle ControlButtonInactiveStyle
    {
        get { return UIRender.GetStyle("blackjack_control_button_2_inactive"); }
    }
    protected override UIStyle LockchatButtonActiveStyle
    {
        get { return UIRender.GetStyle("blackjack_control_button_2_active_misc"); }
    }
    protected override UIStyle ScreenshotButtonActiveStyle
    {
        get { return UIRender.GetStyle("blackjack_control_button_2_active_misc"); }
    }
    protected override UIStyle LockchatButtonIconStyle
    {
        get { return UIRender.GetStyle("blackjack_control_button_misc_lockchat"); }
    }
    protected override UIStyle ScreenshotButtonIconStyle
    {
        get { return UIRender.GetStyle("blackjack_control_button_misc_screenshot"); }
    }
    protected override Rect LeftButtonRect1
    {
        get { return m_l1; }
    }
    protected override Rect LeftButtonRect2
    {
        get { return m_l2; }
    }
    protected override Rect RightButtonRect1
    {
        get { return m_r1; }
    }
    protected override Rect RightButtonRect2
    {
        get { return m_r2; }
    }
    protected override Rect ScreenshotButtonRect
    {
        get { return m_ScreenshotRect; }
    }
    protected override Rect LockChatButtonRect
    {
        get { return m_LockChatRect; }
    }
    public override bool IgnoreFreeChatNotification
    {
        get { return false; }
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Opens the chat dialog prefilled with _Text; the chat button passes null.
    /// </summary>
    public override void OpenChat(string _Text)
    {
        UIDialogChat.Instantiate(m_Bj, UICamera.viewPort, _Text, false, false, false);
    }
    #endregion

    #region Overridden GUIControlBarBlackjack Methods
    protected override void Create(Blackjack _Blackjack)
    {
        // The base setup runs first, before any node is created here.
        base.Create(_Blackjack);

        // Clip i drives tray button i in OnMiscClick, so the order of loading matters; a clip that
        // fails to load or is not an AnimationClip is stored as null.
        m_MiscClips = new List<AnimationClip>();
        m_MiscClips.Add(Resources.Load("Animations/ControlBarMisc1") as AnimationClip);
        m_MiscClips.Add(Resources.Load("Animations/ControlBarMisc2") as AnimationClip);
        m_MiscClips.Add(Resources.Load("Animations/ControlBarMisc3") as AnimationClip);

        // With a zero offset every OFFSET_X term drops out and the bottom row has no gaps.
        float OFFSET_X = 0f;

        float lw, lh, lx, ly;
        float gw, gh, rw, rh;
        float vgap;

        UISize btnSize = ControlButtonActiveStyle.GetSpriteSize(UIStyleStateType.Normal);
        lh = btnSize.height;
        UISize lUISize = new UISize(76f, lh);
        lx = OFFSET_X;
        // Bottom-aligns the corner buttons: with a 768-high camera and a 60-high sprite, ly is
        // 708.
        ly = UICamera.height - OFFSET_X - lh;
        Rect lRect = new Rect(lx, ly, lUISize.width, lUISize.height);
        gw = UICamera.width - OFFSET_X - lUISize.width;
        gh = lRect.y;
        Rect rRect = new Rect(gw, gh, lUISize.width, lUISize.height);
        rRect.y = lRect.y;
        lw = 140f; // Width of the main button

        // Screen.width cancels, so rw is the free width between the corner buttons, rRect.xMin -
        // lRect.xMax; for a 1024-wide camera that is 948 - 76 = 872.
        rw = Screen.width - lRect.xMax - (Screen.width - rRect.xMin);

        // Splits what is left after the 140-wide centre gap among four slots: (872 - 140) / 4 =
        // 183.
        vgap = (rw - 6f * OFFSET_X - lw) / 4f; // 6 = 3 gaps on each side of the main button
        rw = vgap;

        // Each slot starts at the previous one's xMax. For 1024 this gives m_l2 76-259, m_l1
        // 259-442, then the gap to 582, m_r1 582-765 and m_r2 765-948, which fills the row
        // exactly.
        m_l2 = new Rect(lRect.xMax + OFFSET_X, UICamera.height - OFFSET_X - lh, rw, lh);
        m_l1 = new Rect(m_l2.xMax + OFFSET_X, UICamera.height - OFFSET_X - lh, rw, lh);
        m_r1 = new Rect(m_l1.xMax + 2f * OFFSET_X + lw, UICamera.height - OFFSET_X - lh, rw, lh);
        m_r2 = new Rect(m_r1.xMax + OFFSET_X, UICamera.height - OFFSET_X - lh, rw, lh);

        // Each group spans the whole bar.
        m_BetButtons = UINode.Create(this, "bet_buttons", RectInLCS);
        m_BetButtons.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        m_DecisionButtons = UINode.Create(this, "dec_buttons", RectInLCS);
        m_DecisionButtons.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        m_InsuranceButtons = UINode.Create(this, "ins_buttons", RectInLCS);
        m_InsuranceButtons.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        // Called after the group fields are set, since the Node properties return these fields.
        CreateBetButtons();
        CreateInsuranceButtons();
        CreateDecisionButtons();

        float miscAlpha = 0.85f;
        UINode miscNode = UINode.Create(this, "misc_buttons", RectInLCS);
        miscNode.OptimizeStrategy = UIOptimizeStrategy.Follow;

        UIStyle btnStyle = UIRender.GetStyle("blackjack_control_button_2_active_misc");
        UISize miscBtnSize = btnStyle.GetSpriteSize(UIStyleStateType.Normal);
        gh = miscBtnSize.height;
        // gw is reused as an 8-unit margin: the tray is 8 wider than the corner button and shifted
        // left by half of it, so it stays centred over it.
        gw = 8f;
        rh = UICamera.height;
        // A clipping window of camera height plus 10, whose bottom sits at the bottom of the
        // corner button. A child at local y = rh appears level with the bottom of the toggle, and
        // lowering its offset moves it up into view.
        m_MiscButtons = UINode.Create(miscNode, "misc_buttons",
                                      new Rect(lRect.x - 0.5f * gw,
                                               lRect.y + (lUISize.height - gh) - rh,
                                               lRect.width + 8f, rh + 10f));
        m_MiscButtons.EnableAttribute(UIAttributeClipping.ID, true);

        // All three tray buttons start from this same rect, so they sit stacked at one spot until
        // animated.
        Rect _miscBtnSize = new Rect(0f, rh, lRect.width + 8f, gh);

        m_LockChatRect = _miscBtnSize;
        m_ScreenshotRect = _miscBtnSize;

        // Both rects are set before this call.
        CreateMiscButtons();

        // The bottom-left button only toggles the tray.
        UIControlBarButton2 chatButton = UIControlBarButton2.Create(miscNode, "chat", lRect,
                                                        String.Empty, UIRender.GetStyle("blackjack_control_button_miscellaneous"),
                                                        ControlButtonActiveStyle, ControlButtonInactiveStyle, () => true, null,
                                                        OnMiscClick, effect: UIButtonHoverModificator.BelowTextAppearingEffect);
        chatButton.SetAlpha(miscAlpha);

        UIControlBarButton2 inviteButton = UIControlBarButton2.Create(m_MiscButtons, "invite", _miscBtnSize,
                                                        String.Empty, UIRender.GetStyle("blackjack_control_button_misc_invite"),
                                                        btnStyle, ControlButtonInactiveStyle, () => true, null,
                                                        OnInviteClick, effect: UIButtonHoverModificator.BelowTextAppearingEffect);
        // Order here fixes which clip and which stored offset each button gets in OnMiscClick.
        m_MiscList.Add(inviteButton);
        m_MiscList.Add(LockChatButton);
        m_MiscList.Add(ScreenshotButton);
        // Offsets are read after CreateMiscButtons, once LockChatButton and ScreenshotButton are
        // set.
        m_MiscCrd.Add(inviteButton.Offset);
        m_MiscCrd.Add(ScreenshotButton.Offset);
        m_MiscCrd.Add(LockChatButton.Offset);
        foreach (var _Button in m_MiscList)
        {
            _Button.SetAlpha(miscAlpha);
        }

        if (Account.instance.DialogHolder != null)
        {
            // Opened only when the account has a dialog holder.
            UIDialogChat.Instantiate(m_Bj, UICamera.viewPort);
        }

        // The bottom-right button opens chat with no prefilled text.
        ChatButton = UIControlBarButton2.Create(this, "chat", rRect,
                                                String.Empty, UIRender.GetStyle("blackjack_control_button_chat"),
                                                ControlButtonActiveStyle, ControlButtonInactiveStyle, () => true, null,
                                                () => { OpenChat(null); }, effect: UIButtonHoverModificator.BelowTextAppearingEffect);
        ChatButton.SetAlpha(miscAlpha);

        // Top side buttons:
        Rect sideRectStore = new Rect(TOP_BUTTONS_INIT_OFFSET, 0f, SIDE_BUTTON_SIZE, TOP_BUTTON_HEIGHT);
        // x = 60 + 6 + 11 = 77, right after the store button at 11.
        Rect sideRectSignals = new Rect(SIDE_BUTTON_SIZE + TOP_BUTTONS_OFFSET + TOP_BUTTONS_INIT_OFFSET, 0f,
                                        SIDE_BUTTON_SIZE, TOP_BUTTON_HEIGHT);
        // x = 120 + 12 + 11 = 143.
        Rect sideRectDailyQuests = new Rect(2.0f * SIDE_BUTTON_SIZE + 2.0f * TOP_BUTTONS_OFFSET + TOP_BUTTONS_INIT_OFFSET, 0f,
                                            SIDE_BUTTON_SIZE, TOP_BUTTON_HEIGHT);
        // With quests supported the paytable sits 212 from the right edge. Otherwise it takes the
        // quest slot at x = 143.
        float paytableX = DailyQuestManager.QuestsSupported ? RectInLCS.width - 212f : sideRectDailyQuests.x;
        Rect sideRectPaytable = new Rect(paytableX, 0f, SIDE_BUTTON_SIZE, TOP_BUTTON_HEIGHT);

        //Side buttons
        var buttonStore = UIButton.Create(this, "side_button_store", sideRectStore, null,
                                          UIRender.GetStyle("blackjack_menu_button_sd"),
                                          () => MenuStore.Instantiate(), null);
        var iconStore = UIImage.Create(buttonStore, "icon", buttonStore.RectInLCS,
                                   UIRender.GetStyle("blackjack_sidebutton_store"));

        var buttonSignals = UIButton.Create(this, "side_button_messages", sideRectSignals, null,
                                          UIRender.GetStyle("blackjack_menu_button_sd"),
                                          () => MenuSignals.Instantiate(), null);
        var iconSignals = UIImage.Create(buttonSignals, "icon", buttonSignals.RectInLCS,
                                         UIRender.GetStyle("blackjack_sidebutton_messages"));

        if (DailyQuestManager.QuestsSupported)
        {
            var buttonDailyQuests = UIButton.Create(this, "side_button_quests", sideRectDailyQuests, null,
                                                    UIRender.GetStyle("blackjack_menu_button_sd"),
                                                    UIDialogDailyQuests.Instantiate, null);

            var iconDailyQeusts = UIImage.Create(buttonDailyQuests, "icon", buttonDailyQuests.RectInLCS,
                                                 UIRender.GetStyle("blackjack_sidebutton_quests"));

            // Second icon over the plain one, on the same button.
            m_DailyQuestIconActive = UIImage.Create(buttonDailyQuests, "icon", buttonDailyQuests.RectInLCS,
                                                    UIRender.GetStyle("blackjack_sidebutton_quests_active"));
            // Shown only while some quest is unclaimed; alpha and active state are both set from
            // that count.
            m_DailyQuestIconActive.Alpha = DailyQuestManager.GetUnclaimedQuests() > 0 ? 1 : 0;
            m_DailyQuestIconActive.gameObject.SetActive(DailyQuestManager.GetUnclaimedQuests() > 0);
        }

        var buttonPaytable = UIButton.Create(this, "side_button_paytable", sideRectPaytable, null,
                                             UIRender.GetStyle("blackjack_menu_button_sd"),
                                             () => UIDialogPaytable.Instantiate(_Blackjack), null);
        var iconPaytable = UIImage.Create(buttonPaytable, "icon", buttonPaytable.RectInLCS,
                                          UIRender.GetStyle("blackjack_sidebutton_paytable"));

        // Declared first so the resume lambda can capture menu and hide it after creation.
        UIMenuSlidedown menu = null;
        menu = UIMenuSlidedown.Instantiate(this, new Rect(UICamera.width - 296f, 0f, 280f, UICamera.height),
                                           new Rect(150f, 0f, 130f, TOP_BUTTON_HEIGHT),
                                           new List<UIMenu.ButtonConfig>{
                                                new UIMenu.ButtonConfig("GAME_RESUME", () => {
                                                        menu.HideMenu();
                                                    }),
                                                new UIMenu.ButtonConfig("GAME_MENU_LEAVE", () => {
                                                        // Asks for confirmation only when the table object
                                                        // is not null and the player is seated rather than
                                                        // spectating.
                                                        m_Bj.QuitToMenu(exitWithConfirmation: ExtensionUINode.IsNotNULL(m_Bj) &&
                                        !m_Bj.Spectate,
                                                                        titleKey: "DIALOG_LEAVE_TABLE_TITLE",
                                                                        textKey: "DIALOG_LEAVE_TABLE_TEXT",
                                                                        enableCancelButton: true);
                                                    }),
                                                new UIMenu.ButtonConfig("GAME_MENU_STANDUP", m_Bj.StandupFromTable,
                                                                        () => { return m_Bj.Spectate == false; }),
                                                new UIMenu.ButtonConfig("GAME_MENU_INVITE", () => {
                                                        UIDialogTableInvite.Instantiate(m_Bj);
                                                    } ),
                                                new UIMenu.ButtonConfig("GAME_MENU_SETTINGS", () => {
                                                        MenuSettings.Instantiate();
                                                    })},
                                          UIRender.GetStyle("blackjack_menu_button_sd"));
    }
    /// <summary>
    /// Removes at most one finished tray sampler per frame.
    /// </summary>
    protected override void OnUpdate()
    {
        base.OnUpdate();

        UpdateQueue(m_MiscAnimQueue);
    }
    #endregion

    #region Protected Methods
    protected override void OnMiscClick()
    {
        // Clicks are ignored while any tray animation is still queued.
        if (m_MiscAnimQueue.Count > 0)
        {
            return;
        }
        // Stops every coroutine on this component, which cancels a pending auto-hide and also the
        // quest blink routine.
        StopAllCoroutines();

        // Toggles first, so the samplers and the auto-hide test below see the new state.
        m_ShowMisc = !m_ShowMisc;
        FinishQueue(m_MiscAnimQueue);

        // Create animations
        for (int i = 0; i < 3; ++i)
        {
            AnimationClip _Clip = m_MiscClips[i];
            // Declared inside the loop so each closure keeps its own node and offset.
            UINode _Node = m_MiscList[i];
            Vector2 _Pos = m_MiscCrd[i];
            AnimationSampler _Sampler = AnimationSampler.AttachSampler(transform,
            delegate(Transform _CurrPos)
            {
                // Moves the button from its resting offset by the negative y of the sampled
                // transform.
                _Node.Offset = _Pos + new Vector2(0f, -_CurrPos.position.y);
            }, _Clip, !m_ShowMisc);
            m_MiscAnimQueue.Enqueue(_Sampler);
        }

        // Schedules an automatic close after an open.
        if (m_ShowMisc)
        {
            StartCoroutine(HideMiscRoutine());
        }
    }
    #endregion

    #region Private Methods
    private System.Collections.IEnumerator HideMiscRoutine()
    {
        // After 10 seconds this repeats the click; if animations are still queued then, that click
        // is ignored and the tray stays open.
        yield return new WaitForSeconds(10f);
        OnMiscClick();
    }

    /// <summary>
    /// Stops every sampler and leaves the queue empty.
    /// </summary>
    private void FinishQueue(Queue<AnimationSampler> _Queue)
    {
        while (_Queue.Count > 0)
        {
            AnimationSampler _Sampler = _Queue.Dequeue();
            _Sampler.Stop();
        }
    }

    /// <summary>
    /// Checks only the head. A later sampler that has finished waits until those ahead of it are
    /// removed, and each call removes at most one.
    /// </summary>
    private void UpdateQueue(Queue<AnimationSampler> _Queue)
    {
        if (_Queue.Count > 0)
        {
            AnimationSampler _Sampler = _Queue.Peek();
            if (_Sampler.Done)
            {
                _Queue.Dequeue();
                _Sampler.Stop();
            }
        }
    }

    protected override void DoAwake()
    {
        base.DoAwake();
        // Paired with the removal in DoDestroy so the static event does not keep calling a
        // destroyed bar.
        DailyQuestManager.OnUpdateQuest += OnQuestUpdated;
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        DailyQuestManager.OnUpdateQuest -= OnQuestUpdated;
    }

    /// <summary>
    /// Restarts the blink each update, so at most one blink routine is kept in m_BlinkRoutine.
    /// </summary>
    private void OnQuestUpdated(QuestUpdatedEventArgs _args)
    {
        if (m_BlinkRoutine != null)
        {
            StopCoroutine(m_BlinkRoutine);
        }

        // Timings: a claimed quest gives 0 and 0, a done but unclaimed one 0.25 and 0.25.
        // Otherwise there is 3.5 off time when any quest is unclaimed, or else the 3.75 default.
        float _OnSec = 0f;
        float _OffSec = 3.75f;

        if(_args.Quest.Claimed)
            _OffSec = 0f;
        else if(_args.Quest.Done)
            _OnSec = _OffSec = 0.25f;
        else if (DailyQuestManager.GetUnclaimedQuests() > 0)
            _OffSec = 3.5f;

        m_BlinkRoutine = StartCoroutine(DailyQuestManager.BlinkButton(m_DailyQuestIconActive, _OnSec, _OffSec));
    }
    #endregion

}
