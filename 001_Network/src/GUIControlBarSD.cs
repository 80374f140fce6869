/*
 * Builds and drives a roulette control bar with two panels. The compact "mini" panel holds
 * screenshot, chat and optional speech buttons. The full-width panel holds enlarge, clear, repeat
 * and undo buttons, five chip selectors, and spin, chat and optional speech buttons. Init must run
 * first: it creates both panels, the help button and the gift view. Each DoUpdate then picks the
 * Full view if any manual player can bet, and Mini otherwise. It slides the panels by a shared
 * phase value, animates the gift view, rebuilds the button groups when the speech setting changes,
 * and disables the collected buttons while tutorial mode is on. Chip selection and animation go
 * through ChipView objects kept per chip type.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("GUI/Scripts/ControlBar")]
public class GUIControlBarSD : GUIControlBar
{
    /// <summary>
    /// Only Full or Mini is assigned in the shown code, and DoUpdate recomputes it every frame.
    /// </summary>
    private ViewType m_ViewType;
    private UINode m_MiniViewPanel;
    private UINode m_MiniViewButtons;
    private UINode m_FullViewPanel;
    private UINode m_FullViewButtons;
    private UIImage m_ChipLight;
    private UIToggle m_EnlargeButton;
    private UINode m_GiftView;
    private UINode m_ClearAllButton;
    private UINode m_ChatButtonFull;
    private UINode m_ChatButtonMini;
    private UINode m_CancelButton;
    private UINode m_RepeatButton;
    private UINode m_SpinButton;
    private bool m_PrevTutorialMode;
    private GUITouchControl m_TouchControl;
    /// <summary>
    /// Runs from 0 (mini panel fully shown) to 1 (full panel fully shown). At the starting value of
    /// 0.5 both panels sit off their shown position.
    /// </summary>
    private float m_ViewPhase = 0.5f;
    private Dictionary<ChipType, ChipView> m_Chips = new Dictionary<ChipType, ChipView>();
    private bool m_GiftEnable = true;
    /// <summary>
    /// Runs from 0 (gift view slid out to x = -200) to 1 (shown at x = 50). It starts shown.
    /// </summary>
    private float m_GiftPhase = 1f;
    /// <summary>
    /// Filled by CreateChip with the normal-state node of each chip. GetChooseChipRect reads it.
    /// </summary>
    private Dictionary<ChipType, UINode> m_ChipButtonsMap = new Dictionary<ChipType, UINode>();
    /// <summary>
    /// Every button that EnablePanel dims when tutorial mode starts. Each call to CreateButtons
    /// appends to it.
    /// </summary>
    private List<UIButton> m_TutorialDisableButtonsList = new List<UIButton>();

    public override Rect ChatButtonRect
    {
        get
        {
            // The chat button of whichever panel is on the visible side of the 0.5 midpoint is
            // reported. If that button does not exist, an empty rect is returned.
            if (m_ViewPhase > 0.5f && m_ChatButtonFull.IsNotNULL())
                return m_ChatButtonFull.RectInWCS;
            if (m_ViewPhase <= 0.5f && m_ChatButtonMini.IsNotNULL())
                return m_ChatButtonMini.RectInWCS;
            return default(Rect);
        }
    }

    public override Rect CancelButtonRect
    {
        get { return m_CancelButton.IsNotNULL() ? m_CancelButton.RectInWCS : default(Rect); }
    }

    public override Rect RepeatButtonRect
    {
        get { return m_RepeatButton.IsNotNULL() ? m_RepeatButton.RectInWCS : default(Rect); }
    }

    public override Rect ClearButtonRect
    {
        get { return m_ClearAllButton.IsNotNULL() ? m_ClearAllButton.RectInWCS : default(Rect); }
    }

    public override Rect SpinButtonRect
    {
        get { return m_SpinButton.IsNotNULL() ? m_SpinButton.RectInWCS : default(Rect); }
    }

    public override Rect ScreenshotButtonRect
    {
        get { return m_ScreenshotButton.IsNotNULL() ? m_ScreenshotButton.RectInWCS : default(Rect); }
    }

    /// <summary>
    /// A zero-size rect at the screen centre.
    /// </summary>
    public override Rect HideOppChipsRect
    {
        get { return new Rect(0.5f * UICamera.width, 0.5f * UICamera.height, 0f, 0f); }
    }

    protected override Rect ChatRect
    {
        get { return UICamera.viewPort; }
    }

    protected override void DoUpdate()
    {
        base.DoUpdate();
        if (m_Roulette.IsNULL() || m_Roulette.Session == null)
            return;

        // Defaults to Mini. It switches to Full on the first manual player that can place bets.
        m_ViewType = ViewType.Mini;
        foreach (PlayerRoulette player in m_Roulette.Players)
        {
            if (player is PlayerManual && ((PlayerManual)player).CanMakeBets())
            {
                m_ViewType = ViewType.Full;
                break;
            }
        }

        // The phase moves 1 unit per second. Going from full to mini takes one second: half to
        // hide the full panel and half to show the mini one.
        if (m_ViewType == ViewType.Full && m_ViewPhase < 1f)
            m_ViewPhase = Mathf.Clamp01(m_ViewPhase + Time.deltaTime);
        else if (m_ViewType == ViewType.Mini && m_ViewPhase > 0f)
            m_ViewPhase = Mathf.Clamp01(m_ViewPhase - Time.deltaTime);

        if (m_MiniViewPanel.IsNotNULL())
        {
            m_MiniViewPanel.gameObject.SetActive(m_ViewType != ViewType.None);
            Vector2 miniOffset = m_MiniViewPanel.Offset;
            // The mini panel lerps from UICamera.height + 10 (hidden) to UICamera.height - 66
            // (shown) as the phase falls from 0.5 to 0. At phase 0.25 the factor is 0.5 and y =
            // UICamera.height - 28.
            miniOffset.y = Mathf.Lerp(UICamera.height + 10f, UICamera.height - 66f, Mathf.Clamp01((0.5f - m_ViewPhase) / 0.5f));
            m_MiniViewPanel.Offset = miniOffset;
        }

        if (m_FullViewPanel.IsNotNULL())
        {
            m_FullViewPanel.gameObject.SetActive(m_ViewType != ViewType.None);
            Vector2 fullOffset = m_FullViewPanel.Offset;
            // This mirrors the mini panel over the phase range 0.5 to 1, so the two panels are
            // never both raised.
            fullOffset.y = Mathf.Lerp(UICamera.height + 10f, UICamera.height - 66f, Mathf.Clamp01((m_ViewPhase - 0.5f) / 0.5f));
            m_FullViewPanel.Offset = fullOffset;
        }

        // Keeps the toggle in step with the table animation state even when something other than
        // the toggle changes it.
        if (m_EnlargeButton.IsNotNULL())
            m_EnlargeButton.Toggled = m_Roulette.CurrAnimation != TableAnimationManager.TableAnimationState.DEFAULT;

        // When the speech setting changes, both button groups are rebuilt so the speech button
        // appears or disappears and the chat buttons are replaced.
        if (Account.instance.EnableSpeechKit != m_EnableSpeech)
        {
            m_EnableSpeech = Account.instance.EnableSpeechKit;
            if (m_MiniViewButtons.IsNotNULL())
                CreateButtons(m_MiniViewButtons, false, ref m_ChatButtonMini);
            if (m_FullViewButtons.IsNotNULL())
                CreateButtons(m_FullViewButtons, true, ref m_ChatButtonFull);
        }

        UpdateGift(false);

        // The cached flag differs from the current mode here, so negating it makes it equal the
        // current mode. Buttons are disabled while tutorial mode is on.
        if (m_Roulette.IsNotNULL() && m_PrevTutorialMode != m_Roulette.TutorialMode)
        {
            m_PrevTutorialMode = !m_PrevTutorialMode;
            EnablePanel(!m_PrevTutorialMode);
        }
    }

    /// <summary>
    /// Only chip types registered by CreateChip are keys. The indexer throws for any other type, so
    /// the zero rect is returned only when a stored node reports IsNULL.
    /// </summary>
    public override Rect GetChooseChipRect(ChipType _ChipType)
    {
        UINode chipButton = m_ChipButtonsMap[_ChipType];
        if (chipButton.IsNULL())
            return new Rect(0f, 0f, 0f, 0f);
        return chipButton.RectInWCS;
    }

    public override ChipType GetSelectedChipType()
    {
        return m_SelectedChipType;
    }

    /// <summary>
    /// Shows the checked node only for the selected chip. It centres m_ChipLight horizontally over
    /// that chip's checked rect, 3 units above its bottom edge. For a checked rect at x = 100,
    /// width 60, and a light 40 wide, the light's x is 100 + 30 - 20 = 110.
    /// </summary>
    public override void SetSelectedChipType(ChipType _Value)
    {
        m_SelectedChipType = _Value;
        foreach (KeyValuePair<ChipType, ChipView> chip in m_Chips)
        {
            chip.Value.Enabled = chip.Key == _Value;
            if (chip.Key == _Value && m_ChipLight.IsNotNULL())
            {
                Rect checkedRect = chip.Value.Checked;
                m_ChipLight.Offset = new Vector2(checkedRect.x + 0.5f * checkedRect.width - 0.5f * m_ChipLight.ImageStyle.SpriteSize.width, checkedRect.y - 3f + checkedRect.height);
            }
        }
    }

    public override Vector2 GetBetsInfoButtonOffset()
    {
        // Requires an active session whose table is a RouletteTableInfo. Table type 0 gives y =
        // height - 85 and no shift; any other type gives y = height - 130 and a shift of 4.
        RouletteTableInfo tableInfo = m_Roulette.Session.Table as RouletteTableInfo;
        float y = UICamera.height - ((int)tableInfo.Type == 0 ? 85 : 130);
        float shift = (int)tableInfo.Type == 0 ? 0 : 4;
        // Anchors to the help button's left edge when it exists, and to the viewport's right edge
        // otherwise.
        if (m_HelpButton.IsNotNULL())
            return new Vector2(m_HelpButton.Rect.xMin + shift, y);
        return new Vector2(UICamera.viewPort.xMax + shift, y);
    }

    /// <summary>
    /// Any chip type not registered by CreateChip throws from the indexer.
    /// </summary>
    public override void AnimateChip(ChipType _Type, float _Phase)
    {
        ChipView chip = m_Chips[_Type];
        chip.Scale = _Phase;
    }

    public override void EnableGift(bool _On)
    {
        // Only sets the target. UpdateGift slides the view toward it on later frames.
        m_GiftEnable = _On;
    }

    public override void EnableScreenshots(bool _On)
    {
        // Clears any held screenshot. While a request is pending, enabling leaves the request
        // display alone, but disabling always rebuilds the button.
        Screenshot = null;
        if (m_ScreenshotState == ScreenshotState.Request && _On)
            return;
        CreateScreenshotButton(m_ScreenshotButton, _On ? ScreenshotState.Enable : ScreenshotState.Disable);
    }

    public override UINode GetGiftView()
    {
        return m_GiftView;
    }

    public override void Init()
    {
        base.Init();
        m_EnableSpeech = Account.instance.EnableSpeechKit;
        // The touch control must exist before CreateFullView, because each chip button created
        // there forwards its touch events to it.
        m_TouchControl = new GUITouchControl(m_Roulette);

        // The mini panel is right-aligned with a 3.5 margin. Both panels start at y =
        // UICamera.height, and DoUpdate moves them from there.
        float miniWidth = 253.65001f;
        m_MiniViewPanel = UINode.Create(this, "mini_view", new Rect(UICamera.width - miniWidth - 3.5f, UICamera.height, miniWidth, 60f), false);
        CreateMiniView(m_MiniViewPanel);

        m_FullViewPanel = UINode.Create(this, "full_view", new Rect(0f, UICamera.height, UICamera.width, 60f), false);
        CreateFullView(m_FullViewPanel);

        m_HelpButton = UIButton.Create(this, "help", new Rect(0f, 0f, 60f, 60f), string.Empty, UIRender.GetStyle("game_control_help_button"), () =>
        {
            UIDialogBetsInfo.Instantiate(m_Roulette);
        }, null);

        m_GiftView = UINode.Create(this, "gift", new Rect(-29f, -29f, 58f, 58f), true);
        // The first callback supplies the local player's gift, or null when that player is not at
        // the table. The second opens the gift dialog for that player.
        UIPlayerGift.Create(m_GiftView, "control", new Rect(-29f, -29f, 58f, 58f), () =>
        {
            PlayerBase player = m_Roulette.GetPlayerByID(Account.instance.ID);
            if (player != null)
                return player.Gift;
            return null;
        }, () =>
        {
            if (m_Roulette.IsNotNULL())
                m_Roulette.GiftDialogForPlayer(m_Roulette.GetPlayerByID(Account.instance.ID));
            else
                Print.LogError("m_Roulette is null!");
        }, false, true);

        // Places the gift view right away instead of waiting for the first DoUpdate.
        UpdateGift(true);
    }

    /// <summary>
    /// Reads m_Roulette.Session.Spectate, so a session must exist whenever this runs. DoUpdate
    /// returns early without one.
    /// </summary>
    private void UpdateGift(bool _Force = false)
    {
        // The gift phase moves 2 units per second, so a full slide takes half a second. The gift
        // view is hidden entirely while spectating.
        if (m_GiftEnable && m_GiftPhase < 1f)
            m_GiftPhase = Mathf.Clamp01(m_GiftPhase + Time.deltaTime * 2f);
        else if (!m_GiftEnable && m_GiftPhase > 0f)
            m_GiftPhase = Mathf.Clamp01(m_GiftPhase - Time.deltaTime * 2f);

        if (m_GiftView.IsNotNULL())
            m_GiftView.Offset = GetGiftButtonPlace();
        if (m_GiftView.IsNotNULL())
            m_GiftView.gameObject.SetActive(!m_Roulette.Session.Spectate);
    }

    private Vector2 GetGiftButtonPlace()
    {
        // At phase 0.5 the x offset is -200 + 0.5 * 250 = -75. The y stays at UICamera.height -
        // 110.
        return new Vector2(Mathf.Lerp(-200f, 50f, m_GiftPhase), UICamera.height - 110f);
    }

    private void CreateMiniView(UINode _Node)
    {
        // Clears the node so the view can be rebuilt in place.
        _Node.RemoveAllNodes();
        Rect tileRect = new Rect(12f, 7f, 235f, 50f);
        Rect borderRect = new Rect(4f, 0f, 251f, 67f);
        Rect buttonsRect = new Rect(6f, 0f, 249f, _Node.RectInLCS.height);
        UIImage.Create(_Node, "game_control_bg_tile", tileRect, UIRender.GetStyle("game_control_panel_tile"), false);
        // Stores the buttons node so DoUpdate can rebuild it when the speech setting changes.
        CreateButtons(m_MiniViewButtons = UINode.Create(_Node, "buttons", buttonsRect, false), false, ref m_ChatButtonMini);
        UIFrame.Create(_Node, "game_controll_border", borderRect, UIRender.GetStyle("game_control_panel"));
    }

    private void CreateFullView(UINode _Node)
    {
        UIStyle chipsBgStyle = UIRender.GetStyle("game_control_chips_bg");
        // The chip background is centred at 57% of the screen width, minus 7. Width 1024 with a
        // 400-wide background gives 583.68 - 200 - 7 = 376.68. With four buttons, each button gets
        // 376.68 / 4 - 5 = 89.17.
        float chipsOffset = 0.57f * UICamera.width - 0.5f * chipsBgStyle.SpriteSize.width - 7f;
        int buttonCount = m_Roulette.SupportEnlargeTable ? 4 : 3;
        float buttonWidth = chipsOffset / buttonCount - 5f;
        List<float> separators = new List<float>();

        UIImage.Create(_Node, "game_control_bg_tile", new Rect(10f, 7f, UICamera.width - 20f, 50f), UIRender.GetStyle("game_control_panel_tile"), false);
        float buttonOffset = 4f;
        // This label starts 14 units left of the chip row, which begins at chipsOffset + 6.
        UILabel.Create(_Node, "miss_chips", new Rect(334f + chipsOffset - 328f - 20f, -5f, 362f, 100f), string.Empty, UIStyle.none, false, null);

        if (m_Roulette.SupportEnlargeTable)
        {
            // Only tables that support enlarging get this toggle, which adds a fourth slot to the
            // width split above.
            m_EnlargeButton = UIToggle.Create(_Node, "enlarge", new Rect(buttonOffset + 5f, 4f, buttonWidth - 3f, _Node.RectInLCS.height - 7f),
                m_Roulette.CurrAnimation != TableAnimationManager.TableAnimationState.DEFAULT, string.Empty, true,
                UIRender.GetStyle("game_control_button_enlarge_table"), (bool _Changed) =>
                {
                    // The table enlarges only when the toggle's new value differs from the current
                    // animation state and a control round exists. This prevents a toggle driven
                    // back by DoUpdate from enlarging again.
                    m_Roulette.ChipAnimator.ReorderActiveCellChipsByOwner(m_Roulette.ShowOpponentsChips, false);
                    bool enlarged = m_Roulette.CurrAnimation != TableAnimationManager.TableAnimationState.DEFAULT;
                    if (enlarged != _Changed && m_Roulette.CurrControlRound != null)
                        m_Roulette.CurrControlRound.EnlargeTable();
                }, UIButtonHoverModificator.AppearingEffect);
            buttonOffset += buttonWidth;
            separators.Add(buttonOffset);
            m_TutorialDisableButtonsList.Add(m_EnlargeButton);
        }

        // The offset advances by buttonWidth while each button is drawn 2 to 14 units wider, so
        // neighbouring buttons overlap slightly and the separators fall inside that overlap.
        m_ClearAllButton = UIButton.Create(_Node, "clear", new Rect(buttonOffset, 4f, buttonWidth + 2f, _Node.RectInLCS.height - 7f), string.Empty, UIRender.GetStyle("game_control_button_clear"), ClearAll, UIButtonHoverModificator.AppearingEffect);
        buttonOffset += buttonWidth;
        separators.Add(buttonOffset);
        m_TutorialDisableButtonsList.Add(m_ClearAllButton as UIButton);

        m_RepeatButton = UIButton.Create(_Node, "recent", new Rect(buttonOffset, 4f, buttonWidth + 2f, _Node.RectInLCS.height - 7f), string.Empty, UIRender.GetStyle("game_control_button_repeat"), RepeatAll, UIButtonHoverModificator.AppearingEffect);
        buttonOffset += buttonWidth;
        separators.Add(buttonOffset);
        m_TutorialDisableButtonsList.Add(m_RepeatButton as UIButton);

        m_CancelButton = UIButton.Create(_Node, "undo", new Rect(buttonOffset, 4f, buttonWidth + 14f, _Node.RectInLCS.height - 7f), string.Empty, UIRender.GetStyle("game_control_button_undo"), CancelBet, UIButtonHoverModificator.AppearingEffect);
        m_TutorialDisableButtonsList.Add(m_CancelButton as UIButton);

        float buttonsOffset = chipsOffset + chipsBgStyle.SpriteSize.width - 15f;
        // The right-hand group starts 15 units before the right end of the chip background and
        // fills the rest of the panel width.
        CreateButtons(m_FullViewButtons = UINode.Create(_Node, "buttons", new Rect(buttonsOffset, 0f, _Node.RectInLCS.width - buttonsOffset, _Node.RectInLCS.height), false), true, ref m_ChatButtonFull);

        foreach (float separator in separators)
            CreateSeparator(_Node, separator);

        UIImage.Create(_Node, "chips_bg", new Rect(chipsOffset - 15f, 3f, chipsBgStyle.SpriteSize.width, chipsBgStyle.SpriteSize.height), UIStyleStateType.Normal, chipsBgStyle, false);
        UIFrame.Create(_Node, "game_controll_border", new Rect(2f, 0f, UICamera.width - 4f, 67f), UIRender.GetStyle("game_control_panel"));

        UINode chipsArea = UINode.Create(_Node, "chips_area", _Node.RectInLCS, false);
        chipsArea.OptimizeStrategy = UIOptimizeStrategy.Parallel;
        // Chips start at chipsOffset + 6 and are spaced 68 units apart. Each is 52 wide, leaving
        // 16 between them.
        CreateChip(chipsArea, "red_chip", 334f + chipsOffset - 328f, 4, ChipType.Red, "game_control_chip_red");
        CreateChip(chipsArea, "green_chip", 402f + chipsOffset - 328f, 4, ChipType.Green, "game_control_chip_green");
        CreateChip(chipsArea, "blue_chip", 470f + chipsOffset - 328f, 4, ChipType.Blue, "game_control_chip_blue");
        CreateChip(chipsArea, "yellow_chip", 538f + chipsOffset - 328f, 4, ChipType.Yellow, "game_control_chip_yellow");
        CreateChip(chipsArea, "purple_chip", 606f + chipsOffset - 328f, 4, ChipType.Purple, "game_control_chip_purple");

        UIStyle lightStyle = UIRender.GetStyle("game_control_chip_selected_light");
        m_ChipLight = UIImage.Create(_Node, "chip_light", new Rect(0f, 0f, lightStyle.SpriteSize.width, lightStyle.SpriteSize.height), lightStyle, false);
        // Assigned last, after every chip and the highlight image exist.
        SelectedChipType = ChipType.Blue;
    }

    private void CreateChip(UINode _Node, string _ID, float _X, int _Y, ChipType _Type, string _Style)
    {
        UIStyle normalStyle = UIRender.GetStyle(_Style);
        Rect normalRect = new Rect(_X, _Y, 52f, 52f);
        UINode normalNode = UINode.Create(_Node, _ID + ".normal.node", normalRect, false);
        // Only the normal node is mapped, so GetChooseChipRect always reports the unselected
        // chip's position.
        m_ChipButtonsMap[_Type] = normalNode;
        UILabel.Create(normalNode, _ID + ".normal", normalNode.RectInLCS, Utility.CashToCompactString(m_Roulette.GetChipCostByType(_Type)), normalStyle, false, null);

        UIStyle checkedStyle = UIRender.GetStyle(_Style + "_checked");
        // The checked sprite is centred on the 52×52 normal rect and raised 5 units. A 64×64
        // sprite at x = 100, y = 4 lands at x = 94, y = 4 - 6 - 5 = -7.
        Rect checkedRect = new Rect(_X - 0.5f * (checkedStyle.SpriteSize.width - 52f), _Y - 0.5f * (checkedStyle.SpriteSize.height - 52f) - 5f, checkedStyle.SpriteSize.width, checkedStyle.SpriteSize.height);
        UINode checkedNode = UINode.Create(_Node, _ID + ".checked.node", checkedRect, false);
        UILabel.Create(checkedNode, _ID + ".checked", checkedNode.RectInLCS, Utility.CashToCompactString(m_Roulette.GetChipCostByType(_Type)), checkedStyle, false, null);

        // An invisible button over the normal rect catches touches for both the normal and the
        // checked state.
        UIButton button = UIButton.Create(_Node, _ID + ".button", normalRect, string.Empty, UIStyle.none, null, null);
        button.TouchUp = m_TouchControl.OnTouchUp;
        button.TouchMove = m_TouchControl.OnTouchMove;
        // Touch-down selects the chip and passes the event to the touch control. If the local
        // player is a manual player, it also starts dragging a chip for that player.
        button.TouchDown = (UIEvent _Event) =>
        {
            ChipClickedButtonCallback(_Type);
            m_TouchControl.OnTouchDown(_Event);
            if (m_Roulette.IsNotNULL())
            {
                PlayerManual player = m_Roulette.GetPlayerByID(Account.instance.ID) as PlayerManual;
                if (player != null)
                    player.RequestDragChip(_Event, null, true);
            }
        };

        // Built after both nodes exist, because ChipView caches their anchor points at
        // construction.
        m_Chips[_Type] = new ChipView(normalNode, checkedNode);
    }

    private void CreateSeparator(UINode _Group, float _Offset)
    {
        UIStyle style = UIRender.GetStyle("lobby_button_separator_v");
        UIImage.Create(_Group, "separator", new Rect(_Offset, 7f, style.SpriteSize.width, 49f), style, false);
    }

    /// <summary>
    /// Uses three equal slots, or two when speech is off. The first slot holds spin (full view) or
    /// screenshot (mini view), the second holds chat, and the third holds speech. The new chat
    /// button is returned through _ChatButton.
    /// </summary>
    private void CreateButtons(UINode _Node, bool _FullView, ref UINode _ChatButton)
    {
        _Node.RemoveAllNodes();
        int buttonCount = 3;
        if (!m_EnableSpeech)
            buttonCount--;

        float buttonWidth = _Node.RectInLCS.width / buttonCount;
        float offset = _Node.RectInLCS.x;
        List<float> separators = new List<float>();

        if (_FullView)
        {
            m_SpinButton = CreateSpinButton(_Node, offset, buttonWidth + 3f, true);
            offset += buttonWidth;
            separators.Add(offset);
        }
        else
        {
            Rect screenshotRect = new Rect(offset, 0f, buttonWidth + 4f, _Node.RectInLCS.height);
            // Insets the screenshot slot by 4 on the left, 1 on the right, 4 on the top and 3 on
            // the bottom.
            screenshotRect = new RectOffset(4, 1, 4, 3).Remove(screenshotRect);
            m_ScreenshotButton = UINode.Create(_Node, "screenshot_button", screenshotRect, false);
            CreateScreenshotButton(m_ScreenshotButton, m_ScreenshotState);
            offset += buttonWidth;
            separators.Add(offset);
        }

        float chatWidth = buttonWidth + 4f;
        // With only two slots, the chat button is cut by 14 units.
        if (buttonCount <= 2)
            chatWidth -= 14f;
        _ChatButton = CreateChatButton(_Node, offset, chatWidth);
        m_TutorialDisableButtonsList.Add(_ChatButton as UIButton);

        if (m_EnableSpeech)
        {
            offset += buttonWidth;
            separators.Add(offset);
            m_TutorialDisableButtonsList.Add(CreateSpeechRecognitionButton(_Node, offset, buttonWidth, _FullView));
        }

        foreach (float separator in separators)
            CreateSeparator(_Node, separator);
    }

    /// <summary>
    /// In the full view the spin button is widened by 14 and moved 12 units left.
    /// </summary>
    private UIButton CreateSpinButton(UINode _Node, float _ButtonOffset, float _ButtonWidth, bool _FullView)
    {
        Rect rect = new Rect(_ButtonOffset, 4f, _ButtonWidth, _Node.RectInLCS.height - 5f);
        if (_FullView)
        {
            rect.width += 14f;
            rect.x -= 12f;
        }
        return UIButton.Create(_Node, "spin", rect, string.Empty, UIRender.GetStyle("game_control_button_spin"), Spin, UIButtonHoverModificator.AppearingEffect);
    }

    private UIButton CreateChatButton(UINode _Node, float _ButtonOffset, float _ButtonWidth)
    {
        return UIButton.Create(_Node, "chat", new Rect(_ButtonOffset, 4f, _ButtonWidth, _Node.RectInLCS.height - 5f), string.Empty, UIRender.GetStyle("game_control_button_chat"), OpenChat, UIButtonHoverModificator.AppearingEffect);
    }

    private UIButton CreateSpeechRecognitionButton(UINode _Node, float _ButtonOffset, float _ButtonWidth, bool _FullView)
    {
        Rect rect = new Rect(_ButtonOffset, 6f, _ButtonWidth - 8f, _Node.RectInLCS.height - 10f);
        UIStyle speechButtonStyle = UIRender.GetStyle("game_control_button_speech");
        return UIButton.Create(_Node, "speech", rect, string.Empty, speechButtonStyle, () =>
        {
            // The speech popup is anchored at the right edge, inset by the button sprite width, at
            // y = 575.
            Speech(new Vector2(UICamera.width - speechButtonStyle.SpriteSize.width, 575f));
        }, UIButtonHoverModificator.AppearingEffect);
    }

    private void CreateScreenshotButton(UINode _Node, ScreenshotState _State)
    {
        // The requested state is stored even when the node is missing or unsupported. Only the
        // displayed state falls back to Disable.
        m_ScreenshotState = _State;
        if (_Node.IsNULL())
            return;

        _Node.RemoveAllNodes();
        if (!UIScreenshot.IsSupport)
            _State = ScreenshotState.Disable;

        switch (_State)
        {
            case ScreenshotState.Disable:
                UINode disabledImage = UIImage.Create(_Node, "image", _Node.RectInLCS, UIRender.GetStyle("game_control_button_screenshot"), false);
                disabledImage.Color = new Color(1f, 1f, 1f, 0.5f);
                break;
            case ScreenshotState.Enable:
                UIButton.Create(_Node, "button", _Node.RectInLCS, string.Empty, UIRender.GetStyle("game_control_button_screenshot"), () =>
                {
                    // Rebuilds from whatever m_ScreenshotState holds after the click handler runs.
                    ScrrenshotButtonClick();
                    CreateScreenshotButton(_Node, m_ScreenshotState);
                }, UIButtonHoverModificator.AppearingEffect);
                break;
            case ScreenshotState.Request:
                // A pending request shows a dimmed image with a light overlay. Both are kept in
                // fields outside this method.
                m_ScreenshotImage = UIImage.Create(_Node, "image", _Node.RectInLCS, UIRender.GetStyle("game_control_button_screenshot"), false);
                m_ScreenshotImage.Color = new Color(1f, 1f, 1f, 0.5f);
                m_ScreenshotLight = UIImage.Create(_Node, "light", _Node.RectInLCS, UIRender.GetStyle("game_control_button_screenshot_light"), false);
                break;
        }
    }

    private void EnablePanel(bool _Enable)
    {
        foreach (UIButton button in m_TutorialDisableButtonsList)
        {
            if (button.IsNotNULL())
            {
                // Condition and State are set together, so the disabled buttons both ignore input
                // and show their disabled style.
                button.Condition = _Enable;
                button.State = _Enable ? UIStyleStateType.Normal : UIStyleStateType.Disabled;
            }
        }

        // The enlarge toggle is also dimmed through its alpha.
        if (m_EnlargeButton.IsNotNULL())
        {
            if (!_Enable)
                m_EnlargeButton.SetAlpha(0.50980395f);
            else
                m_EnlargeButton.SetAlpha(1f);
        }
    }

    /// <summary>
    /// Pairs a chip's normal and checked nodes. It keeps each node's anchor point in both local and
    /// parent coordinates, taken at unscaled size.
    /// </summary>
    private class ChipView
    {
        private Vector2 m_nLCS;
        private Vector2 m_nPCS;
        private Vector2 m_cLCS;
        private Vector2 m_cPCS;
        private UINode m_nNode;
        private UINode m_cNode;

        public ChipView(UINode _Normal, UINode _Checked)
        {
            m_cNode = _Checked;
            m_nNode = _Normal;
            m_nLCS = m_nNode.RectInLCS.center;
            m_nPCS = UIUtils.LCStoPCS(m_nNode.transform, m_nLCS);
            // The checked node is anchored at its horizontal centre and at yMax, not at its
            // centre.
            m_cLCS = new Vector2(m_cNode.RectInLCS.center.x, m_cNode.RectInLCS.yMax);
            m_cPCS = UIUtils.LCStoPCS(m_cNode.transform, m_cLCS);
        }

        public bool Enabled
        {
            set
            {
                m_cNode.gameObject.SetActive(value);
                m_nNode.gameObject.SetActive(!value);
            }
        }

        public float Scale
        {
            set
            {
                // Phase 0 gives scale 0.7 and phase 1 gives 1.0. After each rescale the offset is
                // corrected so the cached anchor point returns to its original parent-space
                // position.
                float scale = 0.7f + 0.3f * value;
                m_nNode.transform.localScale = new Vector3(scale, scale, 1f);
                m_nNode.Offset += m_nPCS - UIUtils.LCStoPCS(m_nNode.transform, m_nLCS);
                m_cNode.transform.localScale = new Vector3(scale, scale, 1f);
                m_cNode.Offset += m_cPCS - UIUtils.LCStoPCS(m_cNode.transform, m_cLCS);
            }
        }

        public Rect Checked
        {
            get { return m_cNode.Rect; }
        }
    }

    public enum ViewType
    {
        None = 0,
        Full = 1,
        Mini = 2,
    }
}
