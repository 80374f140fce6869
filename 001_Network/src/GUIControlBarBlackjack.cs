/*
 * Builds and drives the blackjack control bar: groups of buttons for betting, insurance and
 * in-hand decisions, plus chat-lock and screenshot buttons. Each button is wired to a resolver
 * that decides whether it is active and to a handler that forwards the click to the current manual
 * player. Instantiate picks the HD or SD subclass and calls Create, which stores the blackjack
 * source; the subclass supplies nodes, rects and styles through the abstract members. The game
 * pushes state through UpdateActions, which records the round, the permitted action flags and the
 * player, then swaps the visible group when the round changes or the bar must hide. Each frame,
 * OnUpdate keeps the raise button and the max/double slot in step with what the player can bet,
 * and LateUpdate reapplies the raise button's text colour.
 */
using System;
using UnityEngine;

/// <summary>
/// GUI Control bar which represent blackjack control bar button.
/// </summary>
public abstract class GUIControlBarBlackjack : GUIControlBarWithRaiseBase
{
    #region Animation

    /// <summary>
    /// Base for timed offset animations on a node: the start time is captured from Time.time at
    /// construction, Update advances the animation each time it is called, and Done reports whether
    /// Stop has run.
    /// </summary>
    private abstract class AnimationDataBase
    {
        public AnimationDataBase() { StartTime = Time.time; }
        public float StartTime { get; private set; }

        public abstract void Update();
        public abstract bool Done { get; }
        public abstract void Stop();
    }

    /// <summary>
    /// Slides a node into place by sampling an AnimationClip on a temporary helper object and
    /// turning that object's sampled height into a vertical offset.
    /// </summary>
    private class ShowAnimation : AnimationDataBase
    {
        public ShowAnimation(UINode _Node, AnimationClip _Clip)
        {
            m_Node = _Node;
            m_Clip = _Clip;
            // The helper is parented to the node, so it lives alongside it until Stop destroys it.
            m_Vict = new GameObject("animsample");
            m_Vict.transform.parent = _Node.transform;
        }

        public override bool Done { get { return m_Done; } }

        public override void Update()
        {
            float CurrentTime = Time.time - StartTime;
            // Maps elapsed time onto clip time over half a second: 0.25 s gives 0.5, and 0.5 s or
            // more reaches 1 and ends the animation.
            float ClipTime = CurrentTime / 0.5f;

            // Detaching and zeroing the helper before sampling makes its world position equal what
            // the clip sets, so the node's own transform does not shift the height read below; the
            // helper is reattached afterwards.
            m_Vict.transform.parent = null;
            m_Vict.transform.position = Vector2.zero;
            m_Clip.SampleAnimation(m_Vict, ClipTime);
            // A sampled height of 1 gives no offset and 0 gives the full HIDE_OFFSET; for example,
            // y = 0.25 yields (1 - 0.25) * 200 = 150 units.
            m_Node.Offset = new Vector2(0, (1 - m_Vict.transform.position.y) * HIDE_OFFSET);
            m_Vict.transform.parent = m_Node.transform;
            if (ClipTime >= 1)
            {
                Stop();
            }
        }
        /// <summary>
        /// Snaps the node to zero offset and destroys the helper, so the node ends in place even if
        /// stopped early.
        /// </summary>
        public override void Stop()
        {
            m_Node.Offset = Vector2.zero;
            m_Done = true;
            UnityEngine.GameObject.DestroyImmediate(m_Vict);
        }

        #region Члены

        UINode m_Node;
        bool m_Done;

        AnimationClip m_Clip;
        GameObject m_Vict;

        #endregion
    }

    /// <summary>
    /// Slides a node linearly from rest to HIDE_OFFSET over half a second, without a clip.
    /// </summary>
    private class HideAnimation : AnimationDataBase
    {
        public HideAnimation(UINode _Node) { m_Node = _Node; }

        public override bool Done { get { return m_Done; } }

        public override void Update()
        {
            float CurrentTime = Time.time - StartTime;
            float ClipTime = CurrentTime / 0.5f;

            // Vector2.Lerp clamps its factor to 0..1, so at 0.25 s the offset is (0, 100), and any
            // later time holds at (0, 200).
            m_Node.Offset = Vector2.Lerp(Vector2.zero, new Vector2(0, HIDE_OFFSET), ClipTime);
            if (ClipTime >= 1)
            {
                Stop();
            }
        }
        /// <summary>
        /// Forces the fully hidden offset, so an early stop leaves the node where a finished
        /// animation would.
        /// </summary>
        public override void Stop()
        {
            m_Done = true;
            m_Node.Offset = new Vector2(0, HIDE_OFFSET);
        }

        #region Члены

        UINode m_Node;
        bool m_Done;

        #endregion
    }

    #endregion

    private const float SHOW_TIME = 0.5f;
    private const float HIDE_TIME = 0.5f;
    private const float FALLBACK_TIME = 0.1f;
    /// <summary>
    /// Vertical distance the animations move a node to hide it; HideNode instead moves a node by
    /// the full UICamera height.
    /// </summary>
    private const float HIDE_OFFSET = 200f;
    private const float CENTER_OFFSET = 150f;

    /// <summary>
    /// Place rect for raise button.
    /// </summary>
    Rect m_RaiseButtonPlaceCache = new Rect();

    /// <summary>
    /// Round of blackjack
    /// </summary>
    BlackjackTableInfo.RoundType m_Round = BlackjackTableInfo.RoundType.Bets;

    /// <summary>
    /// Previous round of blackjack
    /// </summary>
    BlackjackTableInfo.RoundType m_PrevRound;

    /// <summary>
    /// Flags of the actions currently permitted; UpdateActions sets them and ActionResolver tests
    /// them bitwise.
    /// </summary>
    BlackjackPlayerAction m_Actions;

    /// <summary>
    /// Current player.
    /// </summary>
    PlayerManualBlackjack m_Player = null;

    /// <summary>
    /// Blackjack logic source.
    /// </summary>
    protected Blackjack m_Bj = null;

    /// <summary>
    /// Button bets. With raise.
    /// </summary>
    UINode m_BetButtonsWithRaise = null;

    /// <summary>
    /// Lock chat button.
    /// </summary>
    UIControlBarButton2 m_LockChatButton = null;

    /// <summary>
    /// Screenshot button.
    /// </summary>
    UIControlBarButton2 m_ScreenshotButton = null;

    /// <summary>
    /// Raise control component.
    /// </summary>
    UIDialogModal m_RaiseControl = null;

    /// <summary>
    /// Indicates that insurance has been take by us.
    /// </summary>
    bool m_Insurance = false;

    /// <summary>
    /// Button group currently shown; null means none is shown, which makes the next
    /// UpdateButtonsVisibility call pick and show one.
    /// </summary>
    UINode m_RepresentedNode = null;

    /// <summary>
    /// Last raise availability applied to the button; OnUpdate compares MaxBetResolver against it,
    /// so EnableRaiseButton runs only on a change.
    /// </summary>
    bool m_PrevRaiseIsAvaible = true;

    /// <summary>
    /// Text colour that LateUpdate keeps applying to the raise button; EnableRaiseButton sets it to
    /// white or to the inactive style's font colour.
    /// </summary>
    Color m_RaiseButtonColor = Color.white;

    #region Интерфейс

    /// <summary>
    /// Blackjack bet nodes.
    /// </summary>
    protected abstract UINode BetButtonsNode { get; }

    /// <summary>
    /// Blackjack insurance button nodes.
    /// </summary>
    protected abstract UINode InsuranceButtonsNode { get; }

    /// <summary>
    /// Blackjack decision buttons node.
    /// </summary>
    protected abstract UINode DecisionButtonsNode { get; }

    /// <summary>
    /// Blackjack screenshot button node
    /// </summary>
    protected abstract UINode ScreenshotButtonNode { get; }

    /// <summary>
    /// Blackjack lockchat button node
    /// </summary>
    protected abstract UINode LockChatButtonNode { get; }

    /// <summary>
    /// Left position rect for double bet and third button at the screen controll.
    /// </summary>
    protected abstract Rect LeftButtonRect1 { get; }

    /// <summary>
    /// Left position rect for hit max bet button.
    /// </summary>
    protected abstract Rect LeftButtonRect2 { get; }

    /// <summary>
    /// Right position rect for fold and third button at the screen controll.
    /// </summary>
    protected abstract Rect RightButtonRect1 { get; }

    /// <summary>
    /// Right position rect for call repeat button.
    /// </summary>
    protected abstract Rect RightButtonRect2 { get; }

    /// <summary>
    /// Screenshot button position rect.
    /// </summary>
    protected abstract Rect ScreenshotButtonRect { get; }

    /// <summary>
    /// Lock chat button position rect.
    /// </summary>
    protected abstract Rect LockChatButtonRect { get; }

    /// <summary>
    /// Control button skin style for active button.
    /// </summary>
    protected abstract UIStyle ControlButtonActiveStyle { get; }

    /// <summary>
    /// Control button skin style for inactive button.
    /// </summary>
    protected abstract UIStyle ControlButtonInactiveStyle { get; }

    /// <summary>
    /// Lockchat button skin style for active button.
    /// </summary>
    protected abstract UIStyle LockchatButtonActiveStyle { get; }

    /// <summary>
    /// Screenshot button skin style for active button.
    /// </summary>
    protected abstract UIStyle ScreenshotButtonActiveStyle { get; }

    /// <summary>
    /// Lockchat button icon style.
    /// </summary>
    protected abstract UIStyle LockchatButtonIconStyle { get; }

    /// <summary>
    /// Screenshot button icon style.
    /// </summary>
    protected abstract UIStyle ScreenshotButtonIconStyle { get; }

    /// <summary>
    /// Flag, which show, if we need to ignore free chat notification, which shows on GUIControlBar internal OnGUI
    /// </summary>
    public abstract bool IgnoreFreeChatNotification { get; }

    /// <summary>
    /// Opens the chat.
    /// </summary>
    /// <param name="_Text">Text.</param>
    public abstract void OpenChat(string _Text);

    #endregion

    /// <summary>
    /// Create control bar component by platform avaible.
    /// </summary>
    /// <param name="_Blackjack">Blackjack game logic source.</param>
    /// <returns></returns>
    public static GUIControlBarBlackjack Instantiate(Blackjack _Blackjack)
    {
        GUIControlBarBlackjack Instance = null;

        // The build flag chooses the HD or SD subclass, and each gets its own object name.
        if (AppConfig.IS_HD)
        {
            Instance = UITools.CreateObject<GUIControlBarBlackjackHD>(_Blackjack, "ControlBarHD");
        } 
        else
        {
            Instance = UITools.CreateObject<GUIControlBarBlackjackSD>(_Blackjack, "ControlBarSD");
        }

        // Create runs the base setup and stores the blackjack source; anything that reaches
        // UpdateButtonsVisibility calls into m_Bj, so it must be set first.
        Instance.Create(_Blackjack);

        return Instance;
    }

    /// <summary>
    /// Under the hand hint.
    /// </summary>
    public virtual bool ShowHandEnable { get { return true; } }

    #region Поля доступа

    /// <summary>
    /// Blackjack offers no tutorial, and the tutorial timeout override below is empty to match.
    /// </summary>
    protected override bool HasTutorial { get { return false; } }

    protected override double Min
    {
        get
        {
            // Without a player both bounds are 0, which MaxBetResolver and MinBetResolver treat as
            // no bet available.
            return (m_Player == null) ? 0.0 : m_Player.MinBetValue();
        }
    }
    protected override double Max
    {
        get
        {
            return (m_Player == null) ? 0.0 : m_Player.MaxBetValue();
        }
    }

    /// <summary>
    /// The slider opens at the bet built so far, so a confirm deals it.
    /// </summary>
    protected override double DefaultAmount
    {
        // Example: a CurrentBet of 0 or below opens at Min, and a CurrentBet of 50 opens at 50.
        get { return (m_Player == null || m_Player.CurrentBet <= 0) ? Min : m_Player.CurrentBet; }
    }

    protected override GameID GameIdentify { get { return GameID.BLACKJACK; } }

    public override Rect RaiseControlRect
    {
        get
        {
            // The panel is 232 wide, centred on the raise slot, and as high as the bar minus the
            // raise slot and a 20 margin. Its top simplifies to (H - h) - (H - h - 20) + 20 = 40
            // for any sizes; with a bar 300 high and a slot 80 high, the panel is 200 high,
            // spanning y 40 to 240.
            float RaiseHeight = RectInLCS.height - RaiseRect.height - 20f;
            return new Rect((RaiseRect.x + 0.5f * RaiseRect.width) - 116f, (RectInLCS.height - RaiseRect.height) - RaiseHeight + 20f, 232f, RaiseHeight);
        }
    }

    protected PlayerManualBlackjack ManualPlayer { get { return m_Player; } }

    public override UINode RaiseButtonNode { get { return m_BetButtonsWithRaise; } }

    protected override Rect RaiseRect { get { return m_RaiseButtonPlaceCache; } }

    /// <summary>
    /// Assigned by subclasses; nothing in this class sets it.
    /// </summary>
    public UINode ChatButton { get; protected set; }

    protected UIControlBarButton2 LockChatButton { get { return m_LockChatButton; } }

    protected UIControlBarButton2 ScreenshotButton { get { return m_ScreenshotButton; } }

    /// <summary>
    /// Max and the double button below share LeftButtonRect1, and EnableDoubleBet keeps only one of
    /// them active.
    /// </summary>
    protected UIControlBarButton2 ButtonMaxBet { get; set; }

    protected UIControlBarButton2 ButtonDoubleBetWithRaise { get; set; }

    protected UIControlBarButton2 ButtonDeclineInsurance { get; set; }

    protected UIControlBarButton2 ButtonAcceptInsurance { get; set; }

    protected UIControlBarButton2 ButtonUndoBetDublicate { get; set; }

    protected UIControlBarButton2 ButtonDoubleBetDublicate { get; set; }

    protected UIControlBarButton2 ButtonMinBet { get; set; }

    protected UIControlBarButton2 ButtonRepeatBetWithRaise { get; set; }

    protected UIControlBarButton2 ButtonHit { get; set; }

    protected UIControlBarButton2 ButtonStand { get; set; }

    protected UIControlBarButton2 ButtonSplit { get; set; }

    protected UIControlBarButton2 ButtonDoubleDown { get; set; }

    #endregion

    #region Инициализация интерфейса

    protected GUIControlBarBlackjack()
    {
        
    }
    
    /// <summary>
    /// Entry point for game state: stores the round, the permitted action flags and the player,
    /// then refreshes which group is shown. The refresh may show or hide the seat glow through
    /// m_Bj, so Create must already have run.
    /// </summary>
    public void UpdateActions(BlackjackPlayerAction _Actions, PlayerManualBlackjack _Player, BlackjackTableInfo.RoundType _RoundType)
    {
        m_Round = _RoundType;
        m_Actions = _Actions;
        m_Player = _Player;

        UpdateButtonsVisibility();
    }

    #endregion

    #region Скрытие/Открытие

    /// <summary>
    /// Unity per-frame hook that delegates to the overridable OnUpdate.
    /// </summary>
    void Update()
    {
        OnUpdate();
    }

    /// <summary>
    /// Runs after every Update in the frame, so the raise button ends each frame with the colour
    /// EnableRaiseButton chose, even if something changed it earlier in the frame.
    /// </summary>
    void LateUpdate()
    {
        if (ButtonRaise.IsNotNULL() && ButtonRaise.TextColor != m_RaiseButtonColor)
            ButtonRaise.TextColor = m_RaiseButtonColor;
    }

    /// <summary>
    /// Hides a node by offsetting it by the full camera height rather than deactivating it; null
    /// nodes are ignored.
    /// </summary>
    void HideNode(UINode _Node)
    {
        if (_Node.IsNotNULL())
        {
            _Node.Offset = new Vector2(0, UICamera.height);
        }
    }

    /// <summary>
    /// Undoes HideNode by resetting the offset to zero; null nodes are ignored.
    /// </summary>
    void ShowNode(UINode _Node)
    {
        if (_Node.IsNotNULL())
        {
            _Node.Offset = new Vector2(0, 0);
        }
    }

    /// <summary>
    /// Subclasses may widen this; by default the bar hides when there is no player or the player is
    /// leaving.
    /// </summary>
    protected virtual bool NeedToHideControlButton() { return m_Player == null || m_Player.Leave; }

    void UpdateButtonsVisibility()
    {
        // Does nothing unless the round changed, the bar must hide, or no group is shown, so
        // repeated calls within one round do not re-show groups.
        if (m_PrevRound != m_Round 
            || NeedToHideControlButton() 
            || m_RepresentedNode.IsNULL())
        {
            // The glow on the player's seat shows only while the Bet action flag is permitted.
            if (ActionResolver(BlackjackPlayerAction.Bet))
            {
                m_Bj.Miscellaneous.ShowGlow(m_Player.PlaceIndex);
            }
            else
            {
                m_Bj.Miscellaneous.HideGlow();
            }

            m_PrevRound = m_Round;

            // Clearing m_RepresentedNode after hiding lets the next call pass the check above and
            // pick a group again.
            if (NeedToHideControlButton())
            {
                HideNode(m_RepresentedNode);
                m_RepresentedNode = null;
            }
            else if (m_Round == BlackjackTableInfo.RoundType.Bets)
            {
                if (m_RepresentedNode.IsNotNULL())
                    HideNode(m_RepresentedNode);
                ShowNode(BetButtonsNode);
                m_RepresentedNode = BetButtonsNode;
                // Entering the betting round also decides whether max or double occupies the
                // shared slot.
                EnableDoubleBet(DoubleResolver());
            }
            else if (m_Round == BlackjackTableInfo.RoundType.Insurance)
            {
                if (m_RepresentedNode.IsNotNULL())
                    HideNode(m_RepresentedNode);
                ShowNode(InsuranceButtonsNode);
                m_RepresentedNode = InsuranceButtonsNode;
            }
            else if (m_Round == BlackjackTableInfo.RoundType.Decisions)
            {
                if (m_RepresentedNode.IsNotNULL())
                    HideNode(m_RepresentedNode);
                ShowNode(DecisionButtonsNode);
                m_RepresentedNode = DecisionButtonsNode;
            }
            else if (m_RepresentedNode.IsNULL())
            {
                ShowNode(BetButtonsNode);
                m_RepresentedNode = BetButtonsNode;
            }
        }
    }
    #endregion

    #region Апдейт данных

    /// <summary>
    /// Acts only while both the bet group and its inner raise group are active, keeping the raise
    /// button and the max/double slot in step with what the player can bet.
    /// </summary>
    protected virtual void OnUpdate()
    {
        if (BetButtonsNode.IsActiveSelf && m_BetButtonsWithRaise.IsActiveSelf)
        {
            if (m_PrevRaiseIsAvaible != MaxBetResolver())
            {
                // A differing bool can only be the opposite value, so flipping it is the same as
                // copying MaxBetResolver's result.
                m_PrevRaiseIsAvaible = !m_PrevRaiseIsAvaible;
                EnableRaiseButton(m_PrevRaiseIsAvaible);
            }
            // Double takes max's place while the bet built can be doubled.
            if (ButtonDoubleBetWithRaise.gameObject.activeSelf != DoubleResolver())
                EnableDoubleBet(DoubleResolver());
        }
    }

    /// <summary>
    /// The raise button is drawn with the active style and the localised raise label, and its click
    /// runs OnMaxBetClick, the same handler the max button uses.
    /// </summary>
    protected override UIButton CreateCustomRaiseButton(Rect _ButtonRect, UINode _Node)
    {
        return UIButton.Create(_Node, "active", _ButtonRect, Language.Get("BLACKJACK_CONTROL_RAISE_BET", false, null), ControlButtonActiveStyle, OnMaxBetClick, UIButtonHoverModificator.BelowTextAppearingEffect);
    }

    #endregion

    #region Создание элементов интерфейса

    /// <summary>
    /// Each button pairs a resolver, which picks its active or inactive style, with a click
    /// handler; some also get a text function for a value on the label. Hit and stand take the
    /// first right and left slots, and split and double down the second ones. The group starts
    /// hidden, and UpdateButtonsVisibility shows it in the Decisions round.
    /// </summary>
    protected virtual void CreateDecisionButtons()
    {
        ButtonHit = UIControlBarButton2.Create(DecisionButtonsNode, "hit", RightButtonRect1, "BLACKJACK_CONTROL_BUTTON_HIT", UIStyle.none, ControlButtonActiveStyle, ControlButtonInactiveStyle, HitResolver, null, OnHitClick, actionEffect: UIButtonHoverModificator.BelowTextAppearingEffect);
        ButtonStand = UIControlBarButton2.Create(DecisionButtonsNode, "stand", LeftButtonRect1, "BLACKJACK_PLAYER_ACTION_STAND", UIStyle.none, ControlButtonActiveStyle, ControlButtonInactiveStyle, StandResolver, null, OnStandClick, actionEffect: UIButtonHoverModificator.BelowTextAppearingEffect);
        ButtonSplit = UIControlBarButton2.Create(DecisionButtonsNode, "split", LeftButtonRect2, "BLACKJACK_PLAYER_ACTION_SPLIT", UIStyle.none, ControlButtonActiveStyle, ControlButtonInactiveStyle, SplitResolver, null, OnSplitClick, actionEffect: UIButtonHoverModificator.BelowTextAppearingEffect, textParamVal: SplitTextValue);
        ButtonDoubleDown = UIControlBarButton2.Create(DecisionButtonsNode, "repeat", RightButtonRect2, "BLACKJACK_PLAYER_ACTION_DOUBLE", UIStyle.none, ControlButtonActiveStyle, ControlButtonInactiveStyle, DoubleDownResolver, null, OnDoubleDownClick, actionEffect: UIButtonHoverModificator.BelowTextAppearingEffect, textParamVal: DoubledownTextValue);

        HideNode(DecisionButtonsNode);
    }

    /// <summary>
    /// Accept and decline are both gated by the Insurance action flag, while undo and bet-double
    /// fill the lower slots. The group starts hidden and is shown in the Insurance round.
    /// </summary>
    protected virtual void CreateInsuranceButtons()
    {
        ButtonDeclineInsurance = UIControlBarButton2.Create(InsuranceButtonsNode, "DeclineInsurance", LeftButtonRect1, "DIALOG_QUIT_NO", UIStyle.none, ControlButtonActiveStyle, ControlButtonInactiveStyle, InsuranceResolver, null, OnDeclineInsuranceClick, actionEffect: UIButtonHoverModificator.BelowTextAppearingEffect, textParamVal: InsuranceTextValue);
        ButtonAcceptInsurance = UIControlBarButton2.Create(InsuranceButtonsNode, "AcceptInsurance", RightButtonRect1, "BLACKJACK_PLAYER_ACTION_YES", UIStyle.none, ControlButtonActiveStyle, ControlButtonInactiveStyle, InsuranceResolver, null, OnAcceptInsuranceClick, actionEffect: UIButtonHoverModificator.BelowTextAppearingEffect, textParamVal: InsuranceTextValue);
        ButtonUndoBetDublicate = UIControlBarButton2.Create(InsuranceButtonsNode, "undo", LeftButtonRect2, "BLACKJACK_BET_UNDO", UIStyle.none, ControlButtonActiveStyle, ControlButtonInactiveStyle, CancelResolver, null, OnCancelClick, actionEffect: UIButtonHoverModificator.BelowTextAppearingEffect, textParamVal: null);
        ButtonDoubleBetDublicate = UIControlBarButton2.Create(InsuranceButtonsNode, "repeat", RightButtonRect2, "BLACKJACK_BET_DOUBLE", UIStyle.none, ControlButtonActiveStyle, ControlButtonInactiveStyle, DoubleResolver, null, OnDoubleClick, actionEffect: UIButtonHoverModificator.BelowTextAppearingEffect, textParamVal: DoubledownTextValue);

        HideNode(InsuranceButtonsNode);
    }

    /// <summary>
    /// The bet buttons sit in an inner node so they can be toggled as one group; OnUpdate checks
    /// that node's active state.
    /// </summary>
    protected virtual void CreateBetButtons()
    {
        m_BetButtonsWithRaise = UINode.Create(BetButtonsNode, "bet_buttons_with_raise", BetButtonsNode.RectInLCS, false);
        m_BetButtonsWithRaise.OptimizeStrategy = UIOptimizeStrategy.Parallel;
        ButtonMaxBet = UIControlBarButton2.Create(m_BetButtonsWithRaise, "max", LeftButtonRect1, "BLACKJACK_BET_MAX", UIStyle.none, ControlButtonActiveStyle, ControlButtonInactiveStyle, MaxBetResolver, null, OnMaxBetClick, actionEffect: UIButtonHoverModificator.BelowTextAppearingEffect, textParamVal: MaxBetTextValue);
        // Shares LeftButtonRect1 with the max button and starts inactive; EnableDoubleBet swaps
        // the two.
        ButtonDoubleBetWithRaise = UIControlBarButton2.Create(m_BetButtonsWithRaise, "double", LeftButtonRect1, "BLACKJACK_BET_DOUBLE", UIStyle.none, ControlButtonActiveStyle, ControlButtonInactiveStyle, DoubleResolver, null, OnDoubleClick, actionEffect: UIButtonHoverModificator.BelowTextAppearingEffect, textParamVal: DoubleBetTextValue);
        ButtonDoubleBetWithRaise.gameObject.SetActive(false);
        ButtonMinBet = UIControlBarButton2.Create(m_BetButtonsWithRaise, "max", LeftButtonRect2, "BLACKJACK_BET_MIN", UIStyle.none, ControlButtonActiveStyle, ControlButtonInactiveStyle, MinBetResolver, null, OnMinBetClick, actionEffect: UIButtonHoverModificator.BelowTextAppearingEffect, textParamVal: MinBetTextValue);
        ButtonRepeatBetWithRaise = UIControlBarButton2.Create(m_BetButtonsWithRaise, "hit", RightButtonRect2, "BLACKJACK_BET_REPEAT", UIStyle.none, ControlButtonActiveStyle, ControlButtonInactiveStyle, RepeatLastResolver, null, OnRepeatClick, actionEffect: UIButtonHoverModificator.BelowTextAppearingEffect, textParamVal: RepeatTextValue);

        // RaiseRect and RaiseControlRect read this cache, so they work from an empty rect until
        // this line runs.
        m_RaiseButtonPlaceCache = RightButtonRect1;

        CreateScreenButtons();

        // Picks the group for the current round; this calls into m_Bj, so Create must have run
        // first.
        UpdateButtonsVisibility();

        // With no player, or a player who is leaving, the bet group is moved off screen at once.
        if (NeedToHideControlButton())
            HideNode(BetButtonsNode);
    }

    /// <summary>
    /// Создание второстепенных кнопок.
    /// </summary>
    protected virtual void CreateMiscButtons()
    {
        // Both buttons have empty text and show only their icon style; lock chat is always active,
        // and screenshot is active only where UIScreenshot.IsSupport holds.
        m_LockChatButton = UIControlBarButton2.Create(LockChatButtonNode, "lock_chat", LockChatButtonRect, string.Empty, LockchatButtonIconStyle, LockchatButtonActiveStyle, ControlButtonInactiveStyle, LockchatResolver, null, OnLockchatClick, actionEffect: UIButtonHoverModificator.BelowTextAppearingEffect);
        m_ScreenshotButton = UIControlBarButton2.Create(ScreenshotButtonNode, "screenshot", ScreenshotButtonRect, string.Empty, ScreenshotButtonIconStyle, ScreenshotButtonActiveStyle, ControlButtonInactiveStyle, ScreenshotResolver, null, OnScreenshotClick, actionEffect: UIButtonHoverModificator.BelowTextAppearingEffect);
    }

    protected virtual void Create(Blackjack _Blackjack)
    {
        // Lays the bar over the whole camera viewport before storing the blackjack source.
        base.Create(UICamera.viewPort);

        OptimizeStrategy = UIOptimizeStrategy.Parallel;

        m_Bj = _Blackjack;
    }

    #endregion

    #region Обработчики кликов

    /// <summary>
    /// Each click handler forwards to the current player and does nothing when there is none.
    /// </summary>
    void OnHitClick()
    {
        if (m_Player != null)
            m_Player.Hit();
    }

    void OnStandClick()
    {
        if (m_Player != null)
            m_Player.Stand();
    }

    void OnSplitClick()
    {
        if (m_Player != null)
            m_Player.Split();
    }

    void OnDoubleDownClick()
    {
        if (null != m_Player)
            m_Player.DobleDown();
    }

    /// <summary>
    /// Hook that each secondary-button click runs first; it is empty here, so subclasses can
    /// override it.
    /// </summary>
    protected virtual void OnMiscClick() { }

    protected void OnInviteClick()
    {
        OnMiscClick();

        UIDialogTableInvite.Instantiate(m_Bj);
    }

    void OnLockchatClick()
    {
        OnMiscClick();

        UIDialogChatBlock.Instantiate(true, m_Bj);
    }

    void OnScreenshotClick()
    {
        OnMiscClick();
        // The callback opens the dialog only if the blackjack source still exists and a screenshot
        // was produced; the bar's centre is passed along with the request.
        ScreenshotManager.instance.TakeScreenshot( __Screenshot =>{
            if (m_Bj.IsNotNULL() && __Screenshot != null)
                UIDialogScreenshot.Instantiate(__Screenshot);
        },RectInLCS.center);
    }

    void OnMinBetClick()
    {
        if (m_Player != null)
            m_Player.MakeMinBet();
    }

    void OnMaxBetClick()
    {
        if (m_Player != null)
            m_Player.MakeMaxBet();
    }

    void OnRepeatClick()
    {
        if (m_Player != null)
            m_Player.RepeatBet();
    }

    void OnCancelClick()
    {
        if (m_Player != null)
            m_Player.CancelBet();
    }

    void OnDoubleClick()
    {
        if (m_Player != null)
            m_Player.DoubleBet();
    }

    void OnRemoveAllClick()
    {
        if (m_Player != null)
            m_Player.RemoveAll();
    }

    void OnDealClick()
    {
        if (m_Player != null)
            m_Player.Deal();
    }

    void OnAcceptInsuranceClick()
    {
        if (null != m_Player)
            m_Player.Insure(true);
    }

    void OnDeclineInsuranceClick()
    {
        if (null != m_Player)
            m_Player.Insure(false);
    }
    #endregion 

    #region Условия доступа

    /// <summary>
    /// Tests one flag against the permitted set: with Hit and Stand permitted, Hit gives true and
    /// Split gives false.
    /// </summary>
    bool ActionResolver(BlackjackPlayerAction _Action)
    {
        return ((m_Actions & _Action) != 0);
    }

    bool DealResolver()
    {
        return m_Player != null && m_Player.DealAvaible();
    }

    /// <summary>
    /// A maximum of exactly 0 counts as unavailable; otherwise the player decides whether that
    /// amount can be bet.
    /// </summary>
    bool MaxBetResolver()
    {
        if (m_Player == null)
            return false;
        double maxBet = m_Player.MaxBetValue();
        if (maxBet == 0.0)
            return false;
        return m_Player.BetAvaible(maxBet);
    }

    /// <summary>
    /// Applies the same rule as MaxBetResolver to the minimum.
    /// </summary>
    bool MinBetResolver()
    {
        if (m_Player == null)
            return false;
        double minBet = m_Player.MinBetValue();
        if (minBet == 0.0)
            return false;
        return m_Player.BetAvaible(minBet);
    }

    bool RepeatLastResolver()
    {
        return m_Player != null && m_Player.RepeatBetAvaible();
    }

    bool CancelResolver()
    {
        return m_Player != null && m_Player.CancelBetAvaible();
    }

    bool RemoveAllResolver()
    {
        return m_Player != null && m_Player.RemoveAllAvaible();
    }

    /// <summary>
    /// Drives both the double button in the bet group and its duplicate in the insurance group.
    /// </summary>
    bool DoubleResolver()
    {
        return m_Player != null && m_Player.DoubleBetAvaible();
    }

    bool InsuranceResolver()
    {
        return ActionResolver(BlackjackPlayerAction.Insurance);
    }

    bool HitResolver()
    {
        return ActionResolver(BlackjackPlayerAction.Hit);
    }

    bool StandResolver()
    {
        return ActionResolver(BlackjackPlayerAction.Stand);
    }

    bool SplitResolver()
    {
        return ActionResolver(BlackjackPlayerAction.Split);
    }

    bool DoubleDownResolver()
    {
        return ActionResolver(BlackjackPlayerAction.Double);
    }

    bool LockchatResolver()
    {
        return true;
    }

    bool ScreenshotResolver()
    {
        return UIScreenshot.IsSupport;
    }

    /// <summary>
    /// Exactly one of max and double is active in the shared slot: true shows double, false shows
    /// max.
    /// </summary>
    void EnableDoubleBet(bool _Enable)
    {
        ButtonMaxBet.gameObject.SetActive(!_Enable);
        ButtonDoubleBetWithRaise.gameObject.SetActive(_Enable);
    }

    /// <summary>
    /// Here Normal style means enabled and Active style means disabled; if the button is already in
    /// the requested state, nothing changes, including the stored colour.
    /// </summary>
    void EnableRaiseButton(bool _Enable)
    {
        if (_Enable && ButtonRaise.State == UIStyleStateType.Normal)
            return;
        if (!_Enable && ButtonRaise.State == UIStyleStateType.Active)
            return;
        
        if (_Enable)
        {
            DisableRaiseControl = false;
            ButtonRaise.State = UIStyleStateType.Normal;
            ButtonRaise.IgnoreEvents = false;
        }
        else
        {
            // When disabled, the button ignores input and the base class's raise control is turned
            // off as well.
            ButtonRaise.State = UIStyleStateType.Active;
            ButtonRaise.IgnoreEvents = true;
            DisableRaiseControl = true;
        }

        // The colour is only stored here; LateUpdate applies it.
        m_RaiseButtonColor = _Enable ? Color.white : UIRender.GetStyle("blackjack_control_button_2_inactive").FontColor;
    }

    #endregion

    #region GUIControlBarWithRaiseBase

    protected override void TimeoutForTutorial() { }

    /// <summary>
    /// Reports the availability last applied by OnUpdate rather than asking the player again.
    /// </summary>
    protected override bool RaiseButtonIsActive()
    {
        return m_PrevRaiseIsAvaible;
    }

    /// <summary>
    /// Confirms the amount with the player and disables raise while leaving m_PrevRaiseIsAvaible
    /// unchanged, so OnUpdate re-enables the button only once MaxBetResolver differs from that
    /// cached value.
    /// </summary>
    protected override void RaiseOrBet(double _Amount)
    {
        if (this.m_Player != null)
            this.m_Player.ConfirmBet(_Amount);
        EnableRaiseButton(false);

        base.RaiseOrBet(_Amount);
    }

    #endregion

    #region Параметры для кнопок

    /// <summary>
    /// Returns empty when there is no player, the player is leaving, or the minimum cannot be bet;
    /// otherwise returns the minimum formatted as currency.
    /// </summary>
    string MinBetTextValue()
    {
        if (m_Player == null || m_Player.Leave || !MinBetResolver())
            return string.Empty;
        double minBet = m_Player.MinBetValue();
        if (minBet == 0.0)
            return string.Empty;
        return Utility.ToDisplayCurrencyString(minBet);
    }

    /// <summary>
    /// Applies the same rules to the maximum.
    /// </summary>
    string MaxBetTextValue()
    {
        if (m_Player == null || m_Player.Leave || !MaxBetResolver())
            return string.Empty;
        double maxBet = m_Player.MaxBetValue();
        if (maxBet == 0.0)
            return string.Empty;
        return Utility.ToDisplayCurrencyString(maxBet);
    }

    /// <summary>
    /// The remaining label values come from the player as ready strings, and are blank when there
    /// is no player or the player is leaving.
    /// </summary>
    string RepeatTextValue()
    {
        if (m_Player == null || m_Player.Leave)
            return string.Empty;
        return m_Player.RepeatValue();
    }

    string DoubleBetTextValue()
    {
        if (m_Player == null || m_Player.Leave)
            return string.Empty;
        return m_Player.DoubleBetValue();
    }

    string DoubledownTextValue()
    {
        if (m_Player == null || m_Player.Leave)
            return string.Empty;
        return m_Player.DoubleDownValue();
    }

    string SplitTextValue()
    {
        if (m_Player == null || m_Player.Leave)
            return string.Empty;
        return m_Player.SplitValue();
    }

    string InsuranceTextValue()
    {
        if (m_Player == null || m_Player.Leave)
            return string.Empty;
        return m_Player.InsuranceValue();
    }

    #endregion
}
