/*
 * Runs the bottom control strip of an SD poker table as two stacked panels: a simple panel holding
 * a wait label or, during sit-out, a resume button and status label, and an actions panel with
 * five action slots. Game-phase overrides choose the active panel, and MovePanels slides the
 * outgoing one to PANEL_HEIGHT and the other to zero with coroutines. Flags for the wait label,
 * the sit-out controls and the instant and deferred button modes let the Create*Panel methods
 * rebuild nodes and reapply state. Create must build both panels before the phase methods run, and
 * it also requests a banner ad inside the simple panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUIPokerControlBarSD : GUIPokerControlBar
{
    /// <summary>
    /// Names the two panels; m_ActivePanel holds one of these once Create has run and is null
    /// before that.
    /// </summary>
    private enum PanelType
    {
        Simple,
        Actions
    }

    /// <summary>
    /// Length in seconds of each panel slide in MovePanelsCoroutine.
    /// </summary>
    private const float ANIM_TIME = 0.3f;

    /// <summary>
    /// Static and writable, so a change affects every bar; used as the tutorial side margin and as
    /// the base of the gap between buttons.
    /// </summary>
    public static int ELEMENTS_OFFSET = 4;
    /// <summary>
    /// Height of the bottom strip where both panels sit, and the y offset the hidden panel slides
    /// to.
    /// </summary>
    public static float PANEL_HEIGHT = 60;
    public static float LEFT_OFFSET = 60;
    public static float RIGHT_OFFSET = 60;

    private UINode m_SimplePanelRoot;
    private UINode m_ActionsPanelRoot;
    private UIText m_WaitForNextHand;
    private bool m_WaitForNextHandEnabled;
    private UINode m_SimplePanel;
    private UINode m_SitOutRoot;
    private bool m_SitOutRootEnabled;
    private PanelType? m_ActivePanel;
    /// <summary>
    /// Five padded slot rects built by CreateActionsPanel; the *Rect overrides index into it, so it
    /// must be filled before they are read.
    /// </summary>
    private readonly List<Rect> m_ButtonRects = new List<Rect>();
    private readonly List<UINode> m_ButtonRectsInWCS = new List<UINode>();
    private bool m_DisableRaiseControl;
    private UINode m_HintsButton;
    private UINode m_ChatButton;
    /// <summary>
    /// Kept so CreateActionsPanel can reapply the last instant or deferred button mode, with its
    /// stake arguments, after it rebuilds the buttons.
    /// </summary>
    private bool m_InstantActionButtonsActive;
    private bool m_DeferredActionButtonsActive;
    private PlayerStakeEventArgsPrivate m_InstantActionButtonsArgs;

    /// <summary>
    /// Bar-local rect inset at the sides only: 60 units each side normally, ELEMENTS_OFFSET in the
    /// tutorial. For example, an 800-wide bar outside the tutorial gives x 60 and width 680.
    /// </summary>
    private Rect PanelRect
    {
        get
        {
            var RightOffset = Table.IsTutorial ? ELEMENTS_OFFSET : (int)RIGHT_OFFSET;
            var LeftOffset = Table.IsTutorial ? ELEMENTS_OFFSET : (int)LEFT_OFFSET;
            return new RectOffset(LeftOffset, RightOffset, 0, 0).Remove(new Rect(Vector2.zero, RectInLCS.size));
        }
    }

    /// <summary>
    /// Strip of PANEL_HEIGHT along the bottom of the bar, starting at x 0 with PanelRect's width; a
    /// 600-high bar gives y 540.
    /// </summary>
    private Rect PanelRectInner
    {
        get
        {
            var PanelRect = this.PanelRect;
            return new Rect(0, RectInLCS.height - PANEL_HEIGHT, PanelRect.width, PANEL_HEIGHT);
        }
    }

    public override Rect RaiseControlRect
    {
        get
        {
            // A 232 by 524 rect whose bottom lands 4 units below the top of the panel strip
            // (height - 60 - 520 + 524). Its left edge is 190 units, or 240 in the tutorial, left
            // of the inner panel's right edge, so a 680-wide inner panel gives x 490 outside the
            // tutorial.
            return new Rect(
                PanelRectInner.x + PanelRectInner.width - (Table.IsTutorial ? 240 : 190),
                -520 + RectInLCS.height - PANEL_HEIGHT,
                232,
                524);
        }
    }
    protected override UINode RootForControlButtons { get { return m_ActionsPanelRoot; } }

    /// <summary>
    /// Slot order is fold, check/fold, check, call, raise; call and call-any share slot 3 because
    /// the deferred methods keep only one of the two active.
    /// </summary>
    protected override Rect FoldRect { get { return m_ButtonRects[0]; } }
    protected override Rect CheckFoldRect { get { return m_ButtonRects[1]; } }
    protected override Rect CheckRect { get { return m_ButtonRects[2]; } }
    protected override Rect CallRect { get { return m_ButtonRects[3]; } }
    protected override Rect CallAnyRect { get { return m_ButtonRects[3]; } }
    protected override Rect RaiseRect { get { return m_ButtonRects[4]; } }

    protected override bool DisableRaiseControl
    {
        // Setting the flag also resets the raise button caption and ends a running raise tutorial.
        set
        {
            m_DisableRaiseControl = value;
            ButtonRaise.Text = Language.Get("POKER_PANEL_RAISE_DEFAULT");
            if (UIRaiseTutorial.InProgress)
            {
                UIRaiseTutorial.KillTutorial();
            }
        }
        // Reports disabled whenever the actions panel is not active, whatever the flag;
        // m_ActivePanel must have a value here, which Create provides, or Value throws.
        get
        {
            return m_DisableRaiseControl || m_ActivePanel.Value != PanelType.Actions;
        }
    }

    /// <summary>
    /// Padding of the panel background style, removed from each button and label rect so contents
    /// sit inside the frame.
    /// </summary>
    private RectOffset FramePadding
    {
        get
        {
            var Style = UIRender.GetStyle("poker_panel_bg");
            return Style.Padding;
        }
    }
    public override void Create(Rect _Rect, PokerBase _Table)
    {
        base.Create(_Rect, _Table);

        // simple buttons
        m_SimplePanelRoot = UINode.Create(this, "SimplePanel_Root", PanelRect);

        // Declare new panel
        m_ActionsPanelRoot = UINode.Create(this, "ImmediateActionsPanel", PanelRect);
        m_ActionsPanelRoot.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        CreateSimplePanel();
        CreateActionsPanel();

        // m_ActivePanel is still null, so this always animates: the actions root slides to
        // PANEL_HEIGHT and the simple root to zero.
        ShowSimplePanel();

        // Computed now and captured by the callback, so the ad uses the layout at creation time.
        var Rect = FramePadding.Remove(PanelRectInner);
        var Metrics = new AdvertisingManager.BannerMetrics(m_SimplePanel.RectInWCS, "game_panel_rect");

        AdvertisingManager.instance.RequestNewAd(AdvertisingManager.AdLocation.BUTTONS, new List<AdvertisingManager.BannerMetrics>() { Metrics },
            () =>
            {
                // The ad response can arrive after this bar or its simple root is destroyed, so
                // both are checked, and the parent lambda returns null once the root is gone.
                if (this.IsNotNULL() && m_SimplePanelRoot.IsNotNULL())
                {
                    AdvertisingManager.instance.CreateAdView
                        ((Rect _R, string _Place) => m_SimplePanelRoot.IsNULL() ? null : m_SimplePanelRoot,
                             Rect,
                             AdvertisingManager.AdLocation.BUTTONS);
                }
            });
    }

    /// <summary>
    /// Only buttons left in the Text state are disabled, so a state set by the deferred mode is
    /// kept; the instant flag is cleared last.
    /// </summary>
    public override void HideInstantActionsButtons()
    {
        base.HideInstantActionsButtons();

        if (ButtonFold.CurrentType == GUIPokerScreenButton.ButtonType.Text)
        {
            ButtonFold.CurrentType = GUIPokerScreenButton.ButtonType.Disabled;
        }
        if (ButtonCall.CurrentType == GUIPokerScreenButton.ButtonType.Text)
        {
            ButtonCall.CurrentType = GUIPokerScreenButton.ButtonType.Disabled;
        }
        if ((ButtonRaise as GUIPokerScreenButton).CurrentType == GUIPokerScreenButton.ButtonType.Text)
        {
            (ButtonRaise as GUIPokerScreenButton).CurrentType = GUIPokerScreenButton.ButtonType.Disabled;
        }
        if (ButtonCheck.CurrentType == GUIPokerScreenButton.ButtonType.Text)
        {
            ButtonCheck.CurrentType = GUIPokerScreenButton.ButtonType.Disabled;
        }
        if (ButtonCheckFold.CurrentType == GUIPokerScreenButton.ButtonType.Text)
        {
            ButtonCheckFold.CurrentType = GUIPokerScreenButton.ButtonType.Disabled;
        }

        m_InstantActionButtonsActive = false;
    }

    public override void ShowInstantActionsButtons(PlayerStakeEventArgsPrivate _StakeConfig)
    {
        base.ShowInstantActionsButtons(_StakeConfig);

        // Args and the flag are stored before the null check, but a null config then runs
        // HideInstantActionsButtons, which clears the flag again.
        m_InstantActionButtonsArgs = _StakeConfig;
        m_InstantActionButtonsActive = true;

        if (_StakeConfig == null)
        {
            HideInstantActionsButtons();
            return;
        }

        // Fold is always offered; check follows Check, call needs Call above zero, raise needs
        // Raise or Bet above zero, and check/fold is off. For example, Check true with Call 0 and
        // no raise or bet enables fold and check only.
        ButtonFold.CurrentType = GUIPokerScreenButton.ButtonType.Text;

        ButtonCheck.CurrentType = _StakeConfig.Check
            ? GUIPokerScreenButton.ButtonType.Text
            : GUIPokerScreenButton.ButtonType.Disabled;

        ButtonCall.CurrentType = _StakeConfig.Call > 0 ? GUIPokerScreenButton.ButtonType.Text : GUIPokerScreenButton.ButtonType.Disabled;

        (ButtonRaise as GUIPokerScreenButton).CurrentType = _StakeConfig.Raise > 0 || _StakeConfig.Bet > 0
            ? GUIPokerScreenButton.ButtonType.Text
            : GUIPokerScreenButton.ButtonType.Disabled;

        ButtonCheckFold.CurrentType = GUIPokerScreenButton.ButtonType.Disabled;
    }

    /// <summary>
    /// Disables all five buttons regardless of their current state and puts the plain call button
    /// back in place of call-any in slot 3.
    /// </summary>
    protected override void HideDeferredActionsButtons()
    {
        ButtonFold.CurrentType = GUIPokerScreenButton.ButtonType.Disabled;
        ButtonCall.CurrentType = GUIPokerScreenButton.ButtonType.Disabled;
        (ButtonRaise as GUIPokerScreenButton).CurrentType = GUIPokerScreenButton.ButtonType.Disabled;
        ButtonCheck.CurrentType = GUIPokerScreenButton.ButtonType.Disabled;
        ButtonCheckFold.CurrentType = GUIPokerScreenButton.ButtonType.Disabled;

        ButtonCallAny.gameObject.SetActive(false);
        ButtonCall.gameObject.SetActive(true);

        m_DeferredActionButtonsActive = false;
    }

    /// <summary>
    /// After the base setup, call-any replaces call in slot 3 and raise is disabled.
    /// </summary>
    protected override void ShowDeferredActionsButtons()
    {
        base.ShowDeferredActionsButtons();

        ButtonCallAny.gameObject.SetActive(true);
        ButtonCall.gameObject.SetActive(false);

        m_DeferredActionButtonsActive = true;

        (ButtonRaise as GUIPokerScreenButton).CurrentType = GUIPokerScreenButton.ButtonType.Disabled;
    }

    /// <summary>
    /// Index 0 holds the outgoing panel's slide and index 1 the incoming one's.
    /// </summary>
    private Coroutine[] m_MovePanelCoroutines = new Coroutine[2];

    private void MovePanels(bool _Action)
    {
        // Stopping earlier slides keeps two coroutines from writing the same transform when panels
        // switch mid-animation.
        foreach (var Coroutine in m_MovePanelCoroutines)
        {
            if (Coroutine != null)
            {
                StopCoroutine(Coroutine);
            }
        }
        // The outgoing root moves to y PANEL_HEIGHT at once; the incoming root moves to y 0 after
        // a 0.05 s delay.
        m_MovePanelCoroutines[0] = StartCoroutine(MovePanelsCoroutine(_Action ? m_SimplePanelRoot : m_ActionsPanelRoot, PANEL_HEIGHT, 0.0f));
        m_MovePanelCoroutines[1] = StartCoroutine(MovePanelsCoroutine(_Action ? m_ActionsPanelRoot : m_SimplePanelRoot, 0.0f, 0.05f));
    }

    private IEnumerator MovePanelsCoroutine(UINode _Node, float _ToY, float _Delay)
    {
        var Time = 0.0f;
        // The start y is read before the delay, so the ease begins from where the node stood when
        // the slide was started.
        var Y0 = _Node.transform.localPosition.y;
        yield return new WaitForSeconds(_Delay);
        if (this.IsNULL())
        {
            yield break;
        }
        // Each frame adds deltaTime and eases with EaseOutCirc on the clamped fraction; with 0.1 s
        // frames the fraction goes 0.33, 0.67, 1.0. The IsNULL checks after each yield end the
        // slide once the bar is destroyed, and the final assignment snaps to _ToY exactly.
        while (Time < ANIM_TIME)
        {
            yield return null;
            if (this.IsNULL())
            {
                yield break;
            }
            Time += UnityEngine.Time.deltaTime;
            var Pos = _Node.transform.localPosition;
            Pos.y = Utility.EaseOutCircFunc(Y0, _ToY, Mathf.Clamp01(Time / ANIM_TIME));
            _Node.transform.localPosition = Pos;
        }
        var P = _Node.transform.localPosition;
        P.y = _ToY;
        _Node.transform.localPosition = P;
    }

    /// <summary>
    /// Does nothing when the simple panel is already active, so repeated phase calls do not restart
    /// the slide.
    /// </summary>
    private void ShowSimplePanel()
    {
        if (!m_ActivePanel.HasValue || m_ActivePanel.Value != PanelType.Simple)
        {
            MovePanels(false);
            m_ActivePanel = PanelType.Simple;
        }
    }

    /// <summary>
    /// Also hides the wait label, since it lives in the simple panel being slid away.
    /// </summary>
    public void ShowActionsPanel()
    {
        if (!m_ActivePanel.HasValue || m_ActivePanel.Value != PanelType.Actions)
        {
            HideWaitForNextHandLabel();
            MovePanels(true);
            m_ActivePanel = PanelType.Actions;
        }
    }

    /// <summary>
    /// Leaving sit-out swaps the resume controls back out of the simple panel.
    /// </summary>
    protected override void StopSitout()
    {
        base.StopSitout();
        HideResumePanel();
    }

    #region Game phases

    /// <summary>
    /// The actions panel is made active before the base runs, so any DisableRaiseControl read
    /// during it sees Actions.
    /// </summary>
    protected override void PhaseDoingStake()
    {
        ShowActionsPanel();
        base.PhaseDoingStake();
    }

    protected override void PhaseStandBy()
    {
        ShowActionsPanel();
        base.PhaseStandBy();
    }

    /// <summary>
    /// Before the first hand the player waits, so the simple panel shows the wait label.
    /// </summary>
    protected override void PhaseBeforeFirstGame()
    {
        base.PhaseBeforeFirstGame();

        ShowSimplePanel();
        ShowWaitForNextHandLabel();
    }

    protected override void PhaseNotInGame()
    {
        base.PhaseNotInGame();
        ShowSimplePanel();
    }

    /// <summary>
    /// Sit-out shows the simple panel with the resume controls instead of the wait label.
    /// </summary>
    protected override void PhaseSitout()
    {
        Print.LogError("Phase sitout");
        base.PhaseSitout();
        ShowSimplePanel();
        HideWaitForNextHandLabel();
        ShowResumePanel();
    }

    protected override void PhaseNone()
    {
        base.PhaseNone();
        HideWaitForNextHandLabel();
        ShowSimplePanel();
    }
    #endregion

    /// <summary>
    /// Rebuilds the simple panel from scratch; the label is created only when a session exists,
    /// with tournament tables getting the all-players text, and its visibility comes from
    /// m_WaitForNextHandEnabled so a rebuild keeps the last state.
    /// </summary>
    private void CreateSimplePanel()
    {
        m_SimplePanelRoot.RemoveAllNodes();

        m_SimplePanel = GUIPokerScreenButton.Create(m_SimplePanelRoot, "simple panel",FramePadding.Remove(PanelRectInner));

        if (Poker.IsNotNULL() && Poker.Session != null)
        {
            var Text = Poker.Session.Tournament ? "POKER_PANEL_WAIT_FOR_ALL_PLAYERS" : "POKER_PANEL_WAIT_FOR_NEXT_HAND";
            m_WaitForNextHand = UIText.Create(m_SimplePanel, "WaitForNextHandLabel", m_SimplePanel.RectInLCS,
                Language.Get(Text), UIRender.GetStyle("poker_panel_wait_for_next_hand"));
        }

        if (m_WaitForNextHand.IsNotNULL())
        {
            m_WaitForNextHand.gameObject.SetActive(m_WaitForNextHandEnabled);
        }

        CreateSitOutControls();
    }

    /// <summary>
    /// BetweenButtonSpace is ELEMENTS_OFFSET minus the left padding minus 2, and WidthPart is the
    /// root width less four gaps, divided by 5.8. With padding.left 0 and a 680-wide root the gap
    /// is 2, TotalsSpace 672 and WidthPart about 115.9.
    /// </summary>
    private void CreateSitOutControls()
    {
        var BetweenButtonSpace = ELEMENTS_OFFSET - FramePadding.left - 2;
        var TotalsSpace = m_SimplePanelRoot.RectInLCS.width - 2 * BetweenButtonSpace * 2;
        var WidthPart = TotalsSpace / 5.8f;

        // The resume button takes the rightmost WidthPart and sends ReturnToPoker for the current
        // table with empty callbacks; the label fills the width to its left less one gap.
        m_SitOutRoot = UINode.Create(m_SimplePanelRoot, "SitOutControls", new Rect(0, RectInLCS.height - PANEL_HEIGHT, m_SimplePanelRoot.RectInLCS.width, PANEL_HEIGHT));

        // Buttons
        GUIPokerScreenButton.Create(m_SitOutRoot, "resume_sitout_button",
            FramePadding.Remove(new Rect(m_SimplePanelRoot.RectInLCS.x + m_SimplePanelRoot.RectInLCS.width - WidthPart, 0, WidthPart, m_SitOutRoot.RectInLCS.height)),
            () => GameClient.instance.Send(new Network.Packets.ReturnToPoker(
                                           this.Poker.Session.Table.ID,
                                           () => { },
                                           _Error => { },
                                           () => { })),
            Language.Get("POKER_RESUME_SITOUT_BUTTON"));

        // Label
        SitOutLabel = GUIPokerScreenButton.Create(
            m_SitOutRoot,
            "SitOutLabel",
            FramePadding.Remove(new Rect(0, 0, m_SimplePanelRoot.RectInLCS.x + m_SimplePanelRoot.RectInLCS.width - WidthPart - BetweenButtonSpace, m_SitOutRoot.RectInLCS.height)), string.Empty);

        // The label ignores events so it only shows text.
        SitOutLabel.IgnoreEvents = true;

        // Visibility comes from m_SitOutRootEnabled, so rebuilding during sit-out keeps the resume
        // controls up.
        m_SimplePanel.gameObject.SetActive(!m_SitOutRootEnabled);
        m_SitOutRoot.gameObject.SetActive(m_SitOutRootEnabled);
    }

    /// <summary>
    /// Rebuilds the five action slots and their buttons, then reapplies the remembered button modes
    /// and hides the raise slider.
    /// </summary>
    private void CreateActionsPanel()
    {
        m_ActionsPanelRoot.RemoveAllNodes();

        if (RaiseControlSlider.IsNotNULL())
        {
            RaiseControlSlider.Remove(-1);
        }

        // The row sits on the bottom strip of the bar and uses the same gap and part sizes as the
        // sit-out row.
        Rect ActionsRect = new Rect(m_ActionsPanelRoot.RectInLCS.x, RectInLCS.height - PANEL_HEIGHT, m_ActionsPanelRoot.RectInLCS.width, PANEL_HEIGHT);
        // Create buttons
        var BetweenButtonSpace = ELEMENTS_OFFSET - FramePadding.left - 2;
        var TotalsSpace = ActionsRect.width - 2 * BetweenButtonSpace * 2;
        var WidthPart = TotalsSpace / 5.8f;
        // Slots 1 and 3 take 1.4 parts each, so the five slots add up to 5.8 parts. For example,
        // with WidthPart 100, AdditionalPart is 140.
        var AdditionalPart = WidthPart * 1.4f;

        m_ButtonRects.Clear();
        m_ButtonRectsInWCS.Clear();

        var X = 0.0f;
        // Slots are laid left to right with a gap after each; with WidthPart 100 and a gap of 2
        // the x positions are 0, 102, 244, 346 and 488, the row ending at 588.
        for (var i = 0; i < 5; ++i)
        {
            var Rect = new Rect(X, ActionsRect.y, i == 1 || i == 3 ? AdditionalPart : WidthPart, ActionsRect.height);
            X += Rect.width + BetweenButtonSpace;
            m_ButtonRects.Add(FramePadding.Remove(Rect));
        }

        CreateScreenButtons();

        // Deferred state is applied before instant state, so when both are set the instant
        // settings decide the button types.
        if (m_DeferredActionButtonsActive)
        {
            ShowDeferredActionsButtons();
        }
        else
        {
            HideDeferredActionsButtons();
        }

        if (m_InstantActionButtonsActive)
        {
            ShowInstantActionsButtons(m_InstantActionButtonsArgs);
        }
        else
        {
            HideInstantActionsButtons();
        }

        if (RaiseControlSlider.IsNotNULL())
        {
            RaiseControlSlider.Hide();
        }
    }

    /// <summary>
    /// Restores the simple panel's content in place of the sit-out controls and clears the flag
    /// that CreateSitOutControls reads.
    /// </summary>
    private void HideResumePanel()
    {
        if (m_ActivePanel.HasValue && m_ActivePanel.Value == PanelType.Actions)
        {
            ShowActionsPanel();
        }

        if (m_ActivePanel.HasValue && m_ActivePanel.Value == PanelType.Simple)
        {
            ShowSimplePanel();
        }

        m_SimplePanel.gameObject.SetActive(true);
        m_SitOutRoot.gameObject.SetActive(false);
        m_SitOutRootEnabled = false;
    }

    /// <summary>
    /// Switches content inside the simple panel only; it does not slide panels.
    /// </summary>
    private void ShowResumePanel()
    {
        Print.LogError("Show resume panel");
        m_SimplePanel.gameObject.SetActive(false);
        m_SitOutRoot.gameObject.SetActive(true);
        m_SitOutRootEnabled = true;
    }

    /// <summary>
    /// The flag is set even when the label does not exist, so CreateSimplePanel applies it when it
    /// builds one.
    /// </summary>
    private void ShowWaitForNextHandLabel()
    {
        if (m_WaitForNextHand.IsNotNULL())
        {
            m_WaitForNextHand.gameObject.SetActive(true);
        }
        m_WaitForNextHandEnabled = true;
    }

    private void HideWaitForNextHandLabel()
    {
        if (m_WaitForNextHand.IsNotNULL())
        {
            m_WaitForNextHand.gameObject.SetActive(false);
        }
        m_WaitForNextHandEnabled = false;
    }

    /// <summary>
    /// Waits for the base countdown to finish, then shows the resume controls.
    /// </summary>
    protected override IEnumerator CountdownCoroutine(int _Seconds)
    {
        yield return StartCoroutine(base.CountdownCoroutine(_Seconds));
        ShowResumePanel();
    }
}
