/*
 * Sets up the HD poker table screen: after the base screen is created it can add the side buttons
 * and the chat, each placed at the rect the table's screen animator gives for the current screen
 * mode. Every control is also stored in the animator's Buttons map under its button type. Click
 * handlers open dialogs, take a screenshot or switch the layout, and log the click to statistics
 * when remote config enables it. The class also opens the chat with prefilled text and triggers
 * the collection button's Notify.
 */
using UnityEngine;

public class GUIPokerScreenHD : GUIPokerScreen
{
    /// <summary>
    /// Set only when controls are created, so OpenChat checks it before use.
    /// </summary>
    UIChat m_Chat;

    public override void Create(Rect _Rect, PokerBase _Table, bool _CreateControls)
    {
        // The base screen is built whether or not controls are requested; with _CreateControls
        // false nothing else is added.
        Create(_Rect, _Table);

        if (_CreateControls)
        {

            // Buttons

            CollectionButton = UIPokerScreenNotifyButton.Create(
                this,
                "collections",
                Table.ScreenAnimator.ButtonCurrentModeRect(GUIPokerScreenAnimatorHD.ButtonType.Collections).Value,
                UIRender.GetStyle("poker_collection_icon"),
                () => { 
                    MenuProfile.Instantiate(UIProfile.PageType.Collection);
                    if (RemoteConfig.LogPokerTableButton) StatisticManager.LogUIButtonClick("table_button_collections", null);
                },
                CollectionManager.instance.GetUnreadCount
                );
            // Each button rect lookup here uses .Value, so the animator must hold a rect for that
            // button type, or Nullable throws InvalidOperationException. The unread count is
            // passed as a method delegate, not as a value.
            Table.ScreenAnimator.Buttons[GUIPokerScreenAnimatorHD.ButtonType.Collections] = CollectionButton;


            GUIPokerScreenButton block = GUIPokerScreenButton.Create(
                        this,
                        "block",
                        Table.ScreenAnimator.ButtonCurrentModeRect(GUIPokerScreenAnimatorHD.ButtonType.Block).Value,
                        () => { 
                            ShowBlockDialog();
                            if (RemoteConfig.LogPokerTableButton) StatisticManager.LogUIButtonClick("table_button_block", null);
                        },
                        UIRender.GetStyle("poker_block_icon_hd"));
            Table.ScreenAnimator.Buttons[GUIPokerScreenAnimatorHD.ButtonType.Block] = block;

            
            GUIPokerScreenButton layout = GUIPokerScreenButton.Create(
                         this,
                         "layout",
                         Table.ScreenAnimator.ButtonCurrentModeRect(GUIPokerScreenAnimatorHD.ButtonType.Layout).Value,
                         () =>
                         {
                             // Cycles the layout in a fixed ring: DownCenter, DownRight, Right,
                             // Left, then back to DownCenter; any other mode is logged and left
                             // unchanged.
                             switch (Table.ScreenMode)
                             {
                                 case PokerBase.ScreenModeType.DownCenter:
                                     Table.ScreenMode = PokerBase.ScreenModeType.DownRight;
                                     break;

                                 case PokerBase.ScreenModeType.DownRight:
                                     Table.ScreenMode = PokerBase.ScreenModeType.Right;
                                     break;

                                 case PokerBase.ScreenModeType.Right:
                                     Table.ScreenMode = PokerBase.ScreenModeType.Left;
                                     break;

                                 case PokerBase.ScreenModeType.Left:
                                     Table.ScreenMode = PokerBase.ScreenModeType.DownCenter;
                                     break;

                                 default:
                                    Print.LogError("Unexpected screen mode: " + Table.ScreenMode);
                                     break;
                             }
                         },
                         UIRender.GetStyle("poker_layout_icon_hd"));
            Table.ScreenAnimator.Buttons[GUIPokerScreenAnimatorHD.ButtonType.Layout] = layout;

            GUIPokerScreenButton screenshot = GUIPokerScreenButton.Create(
                           this,
                           "screenshot",
                           Table.ScreenAnimator.ButtonCurrentModeRect(GUIPokerScreenAnimatorHD.ButtonType.Screenshot).Value,
                           () => { 
                                TakeScreenshot(); 
                                if (RemoteConfig.LogPokerTableButton) StatisticManager.LogUIButtonClick("table_button_screenshot", null);
                           },
                           UIRender.GetStyle("poker_screenshot_icon_hd"));
            
            // Without screenshot support the button stays visible as an icon but is disabled.
            if (!UIScreenshot.IsSupport) screenshot.CurrentType = GUIPokerScreenButton.ButtonType.Icon | GUIPokerScreenButton.ButtonType.Disabled;
            
            // Also kept in ScreenshotButton, so it can be reached outside this method.
            Table.ScreenAnimator.Buttons[GUIPokerScreenAnimatorHD.ButtonType.Screenshot] = ScreenshotButton = screenshot;


            GUIPokerScreenButton combination = GUIPokerScreenButton.Create(
                         this,
                         "combinations",
                         Table.ScreenAnimator.ButtonCurrentModeRect(GUIPokerScreenAnimatorHD.ButtonType.Combination).Value,
                         () => 
                                {
                                    // Unlike the button rects, this lookup checks HasValue, so a
                                    // missing panel rect only logs an error, and the click is
                                    // still logged.
                                    Rect? rect = Table.ScreenAnimator.ButtonCurrentModeRect(GUIPokerScreenAnimatorHD.ButtonType.CombinationPanel);
                                    if (rect.HasValue)
                                    {                        
                                        // RectOffset takes left, right, top, bottom, so the panel
                                        // loses 16 in width and 16 in height and moves 8 right and
                                        // 6 down: a 300 x 200 rect becomes 284 x 184.
                                        RectOffset combinationPanelPadding = new RectOffset(8, 8,  6, 10);
                                        UIDialogCardCombinations.Instantiate(Table, combinationPanelPadding.Remove(rect.Value));
                                    }
                                    else
                                    {
                                        Print.LogError("There is no rect for combination panel!");
                                    }
                                    if (RemoteConfig.LogPokerTableButton) StatisticManager.LogUIButtonClick("table_button_combination", null);
                                },
                         UIRender.GetStyle("poker_hints_icon_hd"));
            Table.ScreenAnimator.Buttons[GUIPokerScreenAnimatorHD.ButtonType.Combination] = combination;

            UIStyle combinationButtonLabelStyle = UIRender.GetStyle("poker_panel_frame_hd");
            // The highlight overlay is a child of the combination button, inset by the frame
            // style's padding.
            m_HighlightLabel = UILabel.Create(
                combination,
                "side_button_combination_h",
                combinationButtonLabelStyle.AddPaddingToRect(combination.RectInLCS),
                string.Empty,
                UIRender.GetStyle("poker_button_highlighted_hd"),
                false);
            // Ignoring events lets clicks on the overlay reach the combination button underneath.
            m_HighlightLabel.IgnoreEvents = true;

            m_Chat = UIChat.Create(
                this,
                "chat",
                Table.ScreenAnimator.ButtonCurrentModeRect(GUIPokerScreenAnimatorHD.ButtonType.Chat).Value,
                Table,
                0f,
                (rect) =>
                {
                    // m_Chat is read when the callback runs, not when the lambda is created, so it
                    // refers to the chat assigned just below.
                    Table.OnKeyboardRectChanged(rect.height, m_Chat.TextField.IsEditing);
                },
                () => !MultiviewManager.instance.Locked, null, true, false);

            // Kept both privately for OpenChat and in the base Chat property, which is what goes
            // into the animator map.
            Chat = m_Chat;
            Table.ScreenAnimator.Buttons[GUIPokerScreenAnimatorHD.ButtonType.Chat] = Chat;

            // With misc buttons off, these four become disabled icons; the collection button and
            // the chat are left as they are.
            if (!_Table.EnableMiscButtons)
            {
                block.CurrentType =
                    screenshot.CurrentType =
                    layout.CurrentType =
                    combination.CurrentType = GUIPokerScreenButton.ButtonType.Icon | GUIPokerScreenButton.ButtonType.Disabled;
            }

            // Called once at the end, after every control, including m_HighlightLabel, has been
            // created.
            OnCombinationUpdated();
        }
    }

    /// <summary>
    /// Does nothing when controls weren't created; otherwise fills in the text and starts chatting.
    /// </summary>
    public override void OpenChat(string _Text)
    {
        if(m_Chat.IsNotNULL())
        {
            m_Chat.SetText(_Text);
            m_Chat.BeginChating();
        }
    }

    /// <summary>
    /// Notifies only when _StateUpdated is false and the collection button exists.
    /// </summary>
    protected override void CollectionButtonNotify(bool _StateUpdated)
    {
        if (!_StateUpdated && CollectionButton.IsNotNULL())
        {
            (CollectionButton as UIPokerScreenNotifyButton).Notify();
        }
    }
}
