/*
 * Lays out the HD replay control bar as a 506 by 100 panel, centred horizontally near the bottom
 * of the given area. The left block holds the table blind text in its top half and four transport
 * cells below it. The right column holds two square buttons, one for card combinations and one for
 * screenshots. Create resizes the incoming rect before calling base.Create, gives each inherited
 * node an icon and a label, and only then calls CreateButtons.
 */
using UnityEngine;

public class GUIPokerScreenPanelReplayHD : GUIPokerScreenPanelReplay
{
    private const float PANEL_WIDTH = 506;
    private const float PANEL_HEIGHT = 100;
    private const float BOTTOM_PADDING = 11;
    private const float BUTTON_MARGIN = 2;

    private float ButtonSize { get { return (RectInLCS.height - BUTTON_MARGIN) / 2; } }

    public override void Create(Rect _Rect, PokerReplay _Table)
    {
        // 253 is half of the 506 width, so the panel's centre lands on the screen's horizontal
        // centre.
        _Rect.x = UICamera.width / 2f - 253f;
        _Rect.width = 506f;
        // Uses the old height before the next line overwrites it, so the 100-high panel ends 11
        // units above the bottom of the incoming rect.
        _Rect.y += _Rect.height - 100f - 11f;
        _Rect.height = 100f;
        base.Create(_Rect, _Table);
        // With a 100-high panel ButtonSize is (100 - 2) / 2 = 49, so the background spans 506 - 49
        // - 4 = 453 units and leaves the right column free for the square buttons.
        float x = RectInLCS.width - ButtonSize - 4f;
        Rect rect = new Rect(0f, 0f, x, RectInLCS.height);
        UIImage panel = UIImage.Create(this, "panel", rect, UIRender.GetStyle("game_char_background_hd"));
        Rect listRect = panel.RectInLCS;
        listRect.height /= 2f;
        ListNode = UINode.Create(panel, "list_node", listRect);
        Rect[] nodeRects = new Rect[4];
        float offset = 0f;
        for (int i = 0; i < nodeRects.Length; i++)
        {
            // Each cell takes a quarter of the background width (453 / 4 = 113.25) in its lower
            // half; the nodes are parented to this panel, which lines up only because the
            // background starts at 0,0.
            nodeRects[i] = new Rect(offset, panel.RectInLCS.height / 2f, panel.RectInLCS.width / nodeRects.Length, panel.RectInLCS.height / 2f);
            offset += nodeRects[i].width;
        }
        PrevNode = UINode.Create(this, "prev_node", nodeRects[0]);
        PlayNode = UINode.Create(this, "play_node", nodeRects[1]);
        // Play and Pause occupy the same cell.
        PauseNode = UINode.Create(this, "pause_node", nodeRects[1]);
        StopNode = UINode.Create(this, "stop_node", nodeRects[2]);
        NextNode = UINode.Create(this, "next_node", nodeRects[3]);
        ButtonConfig[] buttons = new ButtonConfig[6];
        buttons[0] = new ButtonConfig
        {
            Style = UIRender.GetStyle("poker_panel_replay_icon_hd"),
            Text = Table.Player.Replay.TableBlindString,
            Node = ListNode
        };
        buttons[1] = new ButtonConfig
        {
            Style = UIRender.GetStyle("poker_panel_replay_prev_hd"),
            Text = Language.Get("GAME_REPLAY_PREV", false, (string)null),
            Node = PrevNode
        };
        buttons[2] = new ButtonConfig
        {
            Style = UIRender.GetStyle("poker_panel_replay_play_hd"),
            Text = Language.Get("GAME_REPLAY_PLAY", false, (string)null),
            Node = PlayNode
        };
        buttons[3] = new ButtonConfig
        {
            Style = UIRender.GetStyle("poker_panel_replay_pause_hd"),
            Text = Language.Get("GAME_REPLAY_PAUSE", false, (string)null),
            Node = PauseNode
        };
        buttons[4] = new ButtonConfig
        {
            Style = UIRender.GetStyle("poker_panel_replay_stop_hd"),
            Text = Language.Get("GAME_REPLAY_STOP", false, (string)null),
            Node = StopNode
        };
        buttons[5] = new ButtonConfig
        {
            Style = UIRender.GetStyle("poker_panel_replay_next_hd"),
            Text = Language.Get("GAME_REPLAY_NEXT", false, (string)null),
            Node = NextNode
        };
        foreach (ButtonConfig btn in buttons)
        {
            UIImage.Create(btn.Node, "icon", btn.Node.RectInLCS, btn.Style, false);
            UIText.Create(btn.Node, "text", btn.Node.RectInLCS, btn.Text, UIRender.GetStyle("poker_panel_replay_label_hd"), false, null);
        }
        // Called after every node already has its icon and text.
        CreateButtons();
        Rect rect2 = new Rect(RectInLCS.width - ButtonSize, 0f, ButtonSize, ButtonSize);
        Rect rect3 = new Rect(RectInLCS.width - ButtonSize, ButtonSize + BUTTON_MARGIN, ButtonSize, ButtonSize);
        UIImage.Create(this, "panel_combination", rect2, UIRender.GetStyle("game_char_background_hd"), false);
        UIImage.Create(this, "panel_screenshot", rect3, UIRender.GetStyle("game_char_background_hd"), false);
        UIButton.Create(this, "button_combination", rect2, string.Empty, true, null, delegate
        {
            Print.Log("Combination");
            // RectOffset.Remove insets the rect by 8 left and right, 6 top and 10 bottom, giving x
            // 25, y height - 630 and a size of 262 by 504.
            UIDialogCardCombinations.Instantiate(base.Table, new RectOffset(8, 8, 6, 10).Remove(new Rect(17f, UICamera.height - 636f, 278f, 520f)));
        });
        UIImage combinationsIcon = UIImage.Create(this, "combinations_icon", rect2, UIRender.GetStyle("poker_hints_icon_hd"));
        combinationsIcon.IgnoreEvents = true;
        // Declared before it is assigned because the click handler below reads it, and C# does not
        // let a local be used inside its own initializer.
        UIButton screenshotButton = null;
        screenshotButton = UIButton.Create(this, "button_screenshot", rect3, string.Empty, UIScreenshot.IsSupport, null, delegate
        {
            ScreenshotManager.instance.TakeScreenshot(delegate(Texture2D _Screenshot)
            {
                // The capture can arrive after the panel is gone, so the dialog opens only while
                // the panel still exists and a texture came back.
                if (this.IsNotNULL() && _Screenshot != null)
                {
                    UIDialogScreenshot.Instantiate(_Screenshot);
                }
            }, new Vector2(screenshotButton.Rect.center.x, screenshotButton.Rect.center.y), true, 0f, true);
        });
        UIImage screenshotIcon = UIImage.Create(this, "screenshot_icon", rect3, UIRender.GetStyle("poker_screenshot_icon_hd"));
        screenshotIcon.IgnoreEvents = true;
        if (!UIScreenshot.IsSupport)
        {
            // The same IsSupport flag is passed to the screenshot button above; here it only dims
            // the icon.
            screenshotIcon.Color = new Color(1f, 1f, 1f, 0.5f);
        }
    }
}
