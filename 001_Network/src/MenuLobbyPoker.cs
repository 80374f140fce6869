/*
 * Builds the poker lobby menu: a top panel of table filters, plus either a buy-in wheel or a plain
 * buy-in label, tied to a poker lobby controller. Initialize adds the controller component before
 * base initialization, then registers this menu in the controller's PokerTableFilters list and
 * pushes values. CreateMenu makes the empty panel node, and ChangeCategoryType rebuilds its
 * contents through CreatePanel for the regular or pro category. Filter buttons are kept in the
 * inherited m_Buttons map, keyed by filter type. SelectTable, SwitchDisplayFriend and the Update
 * methods then refresh labels, button states and the wheel.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lobby poker.
/// </summary>
public class MenuLobbyPoker : MenuLobby, IUIPokerTableFilter
{
    /// <summary>
    /// Gap between filter slots in the regular layout, and also the width of each vertical
    /// separator drawn in that gap.
    /// </summary>
    private const float SEPARATOR_WIDTH = 4f;
    /// <summary>
    /// Left offset of the simple-mode buy-in label; the label is the parent width minus this and a
    /// further 150 wide.
    /// </summary>
    private const float PROFILE_WIDTH = 244f;

    /// <summary>
    /// Read from the account in CreateWheel; Simple means a text label is built, any other value
    /// means a buy-in wheel is built.
    /// </summary>
    private PokerDeskSelectionType m_DeskSelectionType;
    private UILobbyControllerPokerist m_LobbyController;

    /// <summary>
    /// Only one of these two is created, depending on m_DeskSelectionType; the other stays null, so
    /// every use checks it first.
    /// </summary>
    private UIPokerBuyInWheel m_BuyInWheel;
    private UIText m_SimpleTypeLabel;

    /// <summary>
    /// Container that CreatePanel clears and refills; CreatePanel does nothing while it is still
    /// null.
    /// </summary>
    private UINode m_Panel;
    /// <summary>
    /// Only created by the pro layout; SelectTable writes the rake text into it when it exists.
    /// </summary>
    private UIText m_Rule;

    public override UILobbyController Controller
    {
        get
        {
            return m_LobbyController;
        }
    }

    protected override UIBuyInWheelLobby BetsWheel
    {
        get
        {
            return m_BuyInWheel;
        }
    }

    protected override void Initialize (PlayerInfo _SelectedFriend, GameID _GameID)
    {
        // Added before base.Initialize, so Controller already returns a component while the base
        // class initializes.
        m_LobbyController = gameObject.AddComponent<UILobbyControllerPokerist> ();

        base.Initialize (_SelectedFriend, _GameID);

        // The menu is registered as a filter before PushValues, so the pushed values can reach
        // this menu as well.
        m_LobbyController.PokerTableFilters.Add (this);
        m_LobbyController.PushValues ();
    }

    protected override void CreateMenu ()
    {
        base.CreateMenu ();

        // The panel is a full-width strip 82 high; subtracting the frame style's padding gives the
        // inner spot where the background, tile and button group sit.
        Rect panelRect = new Rect (0, 0, RectInLCS.width, 82f);
        UIStyle frameStyle = UIRender.GetStyle ("button_frame_shadow");
        Rect spotRect = frameStyle.Padding.Remove (panelRect);

        UIImage.Create (this, "background", spotRect, UIRender.GetStyle ("lobby_panel_spot"));
        UIImage.Create (this, "tile", spotRect, UIRender.GetStyle ("button_tile_2"));

        m_Panel = UINode.Create (this, "menu_panel_group", spotRect);
        // The frame adds the padding back, so it is drawn around the spot at the full panel size.
        UIResizableNode.Create (this, "ResizableNode", spotRect, delegate (UINode _Node)
        {
            UIFrame.Create (_Node, "frame", frameStyle.AddPaddingToRect (_Node.RectInLCS, UIStyleStateType.Normal), frameStyle);
        });
    }

    protected override void CreateWheel (UINode _ParentNode)
    {
        // Stored so that SelectTable, SwitchDisplayFriend and the Update methods can branch on the
        // same mode chosen here.
        m_DeskSelectionType = Account.instance.Info.PokerDesksSelectionType;

        Rect buyInRect = new Rect (55, -5, _ParentNode.RectInLCS.width, 145f);
        // Example: with a parent 1000 wide, the label starts at 244 and is 1000 - 244 - 150 = 606
        // wide.
        Rect noOnlineFriendsLabelRect = new Rect (PROFILE_WIDTH, 0, _ParentNode.Rect.width - PROFILE_WIDTH - 150, 145f);

        if (m_DeskSelectionType == PokerDeskSelectionType.Simple)
        {
            m_SimpleTypeLabel = UIText.Create (_ParentNode, "no_online_friends_label", noOnlineFriendsLabelRect, string.Empty, UIRender.GetStyle ("lobby_control_panel_simple_type"));
        }
        else
        {
            m_BuyInWheel = UIPokerBuyInWheel.Create (_ParentNode, "lobby_wheel", buyInRect, m_LobbyController, m_DeskSelectionType, AppConfig.IS_HD);
        }
    }

    protected override void UpdateValuesToDefault ()
    {
        base.UpdateValuesToDefault ();

        // The pro layout creates no filter buttons, so the reset stops here.
        if (Controller.IsPro)
            return;

        UISelectButton button;

        // Each entry is cast to UISelectButton, and entries that are not select buttons are
        // skipped by the null check.
        button = m_Buttons [UILobbyControllerPokerist.FilterButtonType.Seats] as UISelectButton;
        if (button.IsNotNULL ())
        {
            button.CurrentState = (int)Account.instance.PokerTableSeats;
        }

        button = m_Buttons [UILobbyControllerPokerist.FilterButtonType.Speed] as UISelectButton;
        if (button.IsNotNULL ())
        {
            button.CurrentState = (int)Account.instance.PokerTableSpeed;
        }

        button = m_Buttons [UILobbyControllerPokerist.FilterButtonType.FullTables] as UISelectButton;
        if (button.IsNotNULL ())
        {
            // Full tables map to state 1 (show) and 0 (hide), matching the order of the value list
            // built in CreatePanel.
            button.CurrentState = Account.instance.GetShowFullTables (GameID.POKER) ? 1 : 0;
        }

        // The fourth button's key and value source depend on AppConfig.SUPPORT_VIP, using the same
        // condition as CreatePanel.
        button = m_Buttons [AppConfig.SUPPORT_VIP ? UILobbyControllerPokerist.FilterButtonType.VIPTables : UILobbyControllerPokerist.FilterButtonType.EmptyTables] as UISelectButton;
        if (button.IsNotNULL ())
        {
            button.CurrentState = AppConfig.SUPPORT_VIP ? (int)Account.instance.PokerTableVIP : (Account.instance.ShowEmptyTables ? 1 : 0);
        }
    }

    protected override void ChangeCategoryType (bool _IsProCategory)
    {
        // When the VIP skin is off, the pro category forces the VIP suffix attribute on this menu,
        // and the regular category removes it again.
        if ( !Account.instance.EnableVipSkin )
        {
            if (_IsProCategory)
                EnableAttribute(new UIAttributeForceSuffix(this, UISuffix.VIP));
            else
                DisableAttribute(UIAttributeForceSuffix.ID);
        }

        // The panel is rebuilt on every category change, not only the first time.
        CreatePanel (_IsProCategory);
    }

    private void CreatePanel (bool _IsPro)
    {
        if (m_Panel.IsNULL ())
        {
            return;
        }

        // Clears the previous layout so that switching categories does not stack old and new
        // nodes.
        m_Panel.RemoveAllNodes ();
        Rect panelRect = m_Panel.RectInLCS;
        if (_IsPro == false)
        {
            int max = 5;

            float xOffset = 0;
            // Five equal slots: four filters and a back or multiview button. Example: for a panel
            // 1000 wide, (1000 - 4 * 4) / 5 = 196.8.
            float buttonWidth = (panelRect.width - (max - 1) * SEPARATOR_WIDTH) / max;
            List<float> separatorsCoords = new List<float> ();

            UIStyle buttonStyle = UIRender.GetStyle ("lobby_menu_panel_label");
            UIStyle selectedButtonStyle = UIRender.GetStyle ("lobby_menu_select_button");

            { 
                var title = Language.Get ("LOBBY_POKER_TABLE_SEATS_COUNT");
                var values = new List<string> { Language.Get ("LOBBY_POKER_TABLE_ANY_SEATS"), Language.Get ("LOBBY_POKER_TABLE_FIVE_SEATS"), Language.Get ("LOBBY_POKER_TABLE_NINE_SEATS") };

                // Each separator sits at the right edge of its slot, and this first one is shifted
                // 2 further than the others. Buttons are drawn 3 wider than the slot.
                separatorsCoords.Add (xOffset + buttonWidth + 2);
                // The selected state is the enum value cast to int, so the order of the value list
                // must match the PokerTableSeats order.
                m_Buttons [UILobbyControllerPokerist.FilterButtonType.Seats] = UISelectButtonHover.Create (m_Panel, "btn_places", new Rect (xOffset, -1, buttonWidth + 3, panelRect.height), title, values, (int)Account.instance.PokerTableSeats, selectedButtonStyle, delegate(int _State) {
                    m_LobbyController.UpdateSeats((PokerTableSeats)_State);
                });

                // Moves to the next slot, past the button and one separator gap.
                xOffset += buttonWidth + SEPARATOR_WIDTH;
            }

            { 
                var title = Language.Get ("LOBBY_POKER_TABLE_SPEED");
                var values = new List<string> { Language.Get ("LOBBY_POKER_TABLE_ANY_SPEED"), Language.Get ("LOBBY_POKER_TABLE_NORMAL"), Language.Get ("LOBBY_POKER_TABLE_FAST") };

                separatorsCoords.Add (xOffset + buttonWidth);
                m_Buttons [UILobbyControllerPokerist.FilterButtonType.Speed] = UISelectButtonHover.Create (m_Panel, "btn_places", new Rect (xOffset, -1, buttonWidth + 3, panelRect.height), title, values, (int)Account.instance.PokerTableSpeed, selectedButtonStyle, delegate(int _State) {
                    m_LobbyController.UpdateSpeed((PokerTableSpeed)_State);
                });

                xOffset += buttonWidth + SEPARATOR_WIDTH;
            }

            { 
                var title = Language.Get ("LOBBY_FULL_TABLE_MODE");
                var values = new List<string> { Language.Get ("LOBBY_FULL_TABLE_HIDE"), Language.Get ("LOBBY_FULL_TABLE_SHOW") };

                separatorsCoords.Add (xOffset + buttonWidth);
                m_Buttons [UILobbyControllerPokerist.FilterButtonType.FullTables] = UISelectButtonHover.Create (m_Panel, "btn_places", new Rect (xOffset, -1, buttonWidth + 3, panelRect.height), title, values, Account.instance.GetShowFullTables (GameID.POKER) ? 1 : 0, selectedButtonStyle, delegate(int _State) {
                    // State 1 is "show", the second entry in the value list.
                    m_LobbyController.UpdateFullFlag(_State == 1);
                });

                xOffset += buttonWidth + SEPARATOR_WIDTH;
            }

            { 
                var title = AppConfig.SUPPORT_VIP ? Language.Get ("LOBBY_POKER_TABLE_VIPS") : Language.Get ("LOBBY_EMPTY_TABLE_MODE");
                var values = AppConfig.SUPPORT_VIP ? new List<string> { Language.Get ("LOBBY_POKER_TABLE_REGULAR"), Language.Get ("LOBBY_POKER_TABLE_VIP"), Language.Get ("LOBBY_POKER_TABLE_VIP_ANY") } : new List<string>{ Language.Get ("LOBBY_FULL_TABLE_HIDE"), Language.Get ("LOBBY_FULL_TABLE_SHOW") };

                separatorsCoords.Add (xOffset + buttonWidth);

                // Declared before it is created so that the click delegate can capture it and
                // reset its state.
                UISelectButtonHover firstAndLast = null;
                firstAndLast = UISelectButtonHover.Create (m_Panel, "btn_places", new Rect (xOffset, -1, buttonWidth + 3, panelRect.height), title, values, AppConfig.SUPPORT_VIP ? (int)Account.instance.PokerTableVIP : (Account.instance.ShowEmptyTables ? 1 : 0), selectedButtonStyle, delegate(int _State) {
                    if (AppConfig.SUPPORT_VIP)
                    {
                        m_LobbyController.UpdateVIP((PokerTableVIP)_State);

                        // Without VIP access, choosing either VIP entry (states 1 or 2) is undone:
                        // the button goes back to state 0 and the controller receives
                        // DoNotShowVIP.
                        if (!Account.instance.EnableVip)
                        {
                            if (_State == 1 || _State == 2)
                            {
                                firstAndLast.CurrentState = 0;
                                m_LobbyController.UpdateVIP(PokerTableVIP.DoNotShowVIP);
                            }
                        }
                    }
                    else
                    {
                        m_LobbyController.UpdateEmptyFlag(_State == 1);
                    }
                });
                // Stored under the VIP or empty-tables key, using the same condition as
                // UpdateValuesToDefault.
                m_Buttons [AppConfig.SUPPORT_VIP ? UILobbyControllerPokerist.FilterButtonType.VIPTables : UILobbyControllerPokerist.FilterButtonType.EmptyTables] = firstAndLast;

                xOffset += buttonWidth + SEPARATOR_WIDTH;
            }

            separatorsCoords.Add (xOffset + buttonWidth);
            // The fifth slot holds a back button that opens the main menu, unless multiview is
            // enabled, in which case it holds the multiview button.
            if (!Account.instance.EnableMultiview)
            {
                UIButton.Create (m_Panel, "menu_panel_back_button", new Rect (xOffset, 0, buttonWidth, panelRect.height), Language.Get ("GENERAL_BACK"), buttonStyle, MenuMain.Instantiate);
            }
            else
            {
                m_MultiviewButton = UIMultiviewButton.Create (m_Panel, "menu_panel_button_screens", new Rect (xOffset, 0, buttonWidth, panelRect.height), UIRender.GetStyle ("screens_button"));
            }

            // Separators are created last, after all buttons, using the collected coordinates.
            foreach (var x in separatorsCoords)
            {
                UIUtils.CreateVertBorderSeparator (m_Panel, new Rect (x, 0, SEPARATOR_WIDTH, panelRect.height));
            }
        } else
        {
            // Pro layout: a 200-wide title on the left, a 200-wide back or multiview button on the
            // right, and the rule text between them. Example: for a panel 1000 wide, the text is
            // 1000 - 400 - 8 = 592 wide.
            float separator = 4f;
            float width = 200;
            UIText.Create (m_Panel, "pro_table", new Rect (0, 0, width, panelRect.height), Language.Get ("LOBBY_POKER_MENU_PRO"), UIRender.GetStyle ("lobby_menu_panel_label_bold"));
            UIUtils.CreateVertBorderSeparator (m_Panel, new Rect (width, 0, separator, panelRect.height));

            m_Rule = UIText.Create (m_Panel, "table_rules_text", new Rect (width + separator, 0, panelRect.width - 2 * width - separator * 2, panelRect.height), string.Empty, UIRender.GetStyle ("lobby_blackjack_rules"));

            if (!Account.instance.EnableMultiview)
            {
                UIButton.Create (m_Panel, "menu_panel_back_button", new Rect (panelRect.width - width, 0, width, panelRect.height), Language.Get ("GENERAL_BACK"), UIRender.GetStyle ("lobby_menu_panel_label_bold"), MenuMain.Instantiate);
            }
            else
            {
                m_MultiviewButton = UIMultiviewButton.Create (m_Panel, "menu_panel_button_screens", new Rect (panelRect.width - width, 0, width, panelRect.height), UIRender.GetStyle ("screens_button"));
            }
            UIUtils.CreateVertBorderSeparator (m_Panel, new Rect (panelRect.width - width - separator, 0, separator, panelRect.height));
        }
    }

    public override void SelectTable (TableInfo _Table, bool _Immediate)
    {
        base.SelectTable (_Table, _Immediate);

        // Any table that is not a PokerTableInfo gives null here, and then no label is updated.
        PokerTableInfo table = _Table as PokerTableInfo;
        if (m_Rule.IsNotNULL () && table != null)
        {
            // Rake is scaled by 100 for display, e.g. 0.05 becomes 5, and the formatted text is
            // upper-cased.
            m_Rule.Text = Language.Format ("POKER_LOBBY_RULE_PRO", new object[]{ table.Rake * 100d }).ToUpperInvariant ();
        }
        // In simple mode the label shows the buy-in for an available table and an unavailable
        // message otherwise.
        if (m_DeskSelectionType == PokerDeskSelectionType.Simple && m_SimpleTypeLabel.IsNotNULL () && table != null && table.Available)
        {
            m_SimpleTypeLabel.Text = Utility.StringFormat (Language.Get ("LOBBY_POKER_BUYIN"), table.Buyin);
        }
        else if (m_DeskSelectionType == PokerDeskSelectionType.Simple && m_SimpleTypeLabel.IsNotNULL () && table != null && !table.Available)
        {
            m_SimpleTypeLabel.Text = Language.Get ("LOBBY_TABLE_IS_NOT_AVAILABLE");
        }
    }

    /// <summary>
    /// Greys out or restores each stored filter button and sets its Condition to match.
    /// </summary>
    private void SetButtonsState (bool _IsEnabled)
    {
        foreach (var buttonPair in m_Buttons)
        {
            var button = buttonPair.Value;

            UIUtils.SetActiveColor (button, _IsEnabled);
            button.Condition = _IsEnabled;
        }
    }

    public override void SwitchDisplayFriend (bool _Value, bool _UpdateCategory)
    {
        base.SwitchDisplayFriend (_Value, _UpdateCategory);

        // Filters are disabled while friends are displayed and enabled otherwise, and the simple
        // buy-in label is cleared.
        SetButtonsState (!_Value);

        if (m_DeskSelectionType == PokerDeskSelectionType.Simple && m_SimpleTypeLabel.IsNotNULL ())
        {
            m_SimpleTypeLabel.Text = string.Empty;
        }
    }

    /// <summary>
    /// Forwarded only when a wheel exists, meaning the mode is not Simple and the wheel was
    /// created.
    /// </summary>
    public void UpdateDifficulty (PokerTableDifficulty _Difficulty, bool _Instant)
    {
        if (m_DeskSelectionType != PokerDeskSelectionType.Simple && m_BuyInWheel.IsNotNULL ())
        {
            m_BuyInWheel.UpdateDifficulty (_Difficulty, _Instant);
        }
    }

    public void UpdateDeskCategory (int _Categoty, bool _Instant)
    {
        if (m_DeskSelectionType != PokerDeskSelectionType.Simple && m_BuyInWheel.IsNotNULL ())
        {
            m_BuyInWheel.UpdateDeskCategory (_Categoty, _Instant);
        }
    }

    public void UpdateEmptyFlag (bool _Value)
    {
        var button = m_Buttons [UILobbyControllerPokerist.FilterButtonType.EmptyTables] as UISelectButton;
        // Maps the flag to the button state: true gives 1 ("show") and false gives 0 ("hide"). The
        // state is only set when it differs from the current one.
        int value = _Value ? 1 : 0;

        if (button.IsNotNULL () && button.CurrentState != value)
            button.CurrentState = value;
    }
} //MenuLobbyPoker
