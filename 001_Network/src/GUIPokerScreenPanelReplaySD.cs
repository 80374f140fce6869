/*
 * Builds the SD replay control strip along the bottom of the given area. It has a full-width
 * background, a 194-wide cell for the table blind text and five equal cells for the transport and
 * close controls, with thin separators between them. Each node gets an icon and a label before the
 * inherited CreateButtons runs. Unlike the HD layout it adds a Close cell and has no combination
 * or screenshot buttons.
 */
using UnityEngine;

public class GUIPokerScreenPanelReplaySD : GUIPokerScreenPanelReplay
{
    private UIStyle m_BackgroundStyle;

    private UIStyle m_FrameStyle;

    /// <summary>
    /// The strip's area inset by ELEMENTS_OFFSET on both sides, at full height.
    /// </summary>
    public Rect PanelRect { get { return new Rect(GUIPokerControlBarSD.ELEMENTS_OFFSET, 0, RectInLCS.width - 2 * GUIPokerControlBarSD.ELEMENTS_OFFSET, RectInLCS.height); } }

    public override void Create(Rect _Rect, PokerReplay _Table)
    {
        // Only the incoming width and height are kept: the strip is PANEL_HEIGHT high, sits flush
        // with the bottom and starts at x 0.
        _Rect = new Rect(0, _Rect.height - GUIPokerControlBarSD.PANEL_HEIGHT, _Rect.width, GUIPokerControlBarSD.PANEL_HEIGHT);
        base.Create(_Rect, _Table);
        UIImage.Create(this, "panel_replay_bg", RectInLCS, UIRender.GetStyle("poker_panel_replay_bg"), false);
        float[] widths = new float[6];
        widths[0] = 194f;
        // offset first acts as the 65-unit left margin in the width sum, then as the running x
        // position of the cells.
        float offset = 65f;
        for (int i = 1; i < widths.Length; i++)
        {
            // The five cells after the first split the remaining width equally; for a 1024-wide
            // strip each is (1024 - 194 - 65) / 5 = 153.
            widths[i] = (RectInLCS.width - widths[0] - offset) / (widths.Length - 1);
        }
        Rect[] nodeRects = new Rect[6];
        for (int j = 0; j < nodeRects.Length; j++)
        {
            nodeRects[j] = new Rect(offset, 0f, widths[j], RectInLCS.height);
            offset += nodeRects[j].width;
            // Every cell but the first gets a 1-wide separator at its left edge, inset 10 top and
            // bottom, so the lines fall between neighbouring cells.
            if (j > 0)
            {
                Rect rect = nodeRects[j];
                rect.width = 1f;
                float separatorPadding = 10f;
                rect.y += separatorPadding;
                rect.height -= 2 * separatorPadding;
                UIImage.Create(this, "separator_" + j, rect, UIRender.GetStyle("poker_panel_replay_separator"));
            }
        }
        ListNode = UINode.Create(this, "list_node", nodeRects[0]);
        PrevNode = UINode.Create(this, "prev_node", nodeRects[1]);
        PlayNode = UINode.Create(this, "play_node", nodeRects[2]);
        // Play and Pause share a cell.
        PauseNode = UINode.Create(this, "pause_node", nodeRects[2]);
        StopNode = UINode.Create(this, "stop_node", nodeRects[3]);
        NextNode = UINode.Create(this, "next_node", nodeRects[4]);
        CloseNode = UINode.Create(this, "close_node", nodeRects[5]);
        ButtonConfig[] buttons = new ButtonConfig[7];
        buttons[0] = new ButtonConfig
        {
            Style = UIRender.GetStyle("poker_panel_replay_icon"),
            Text = Table.Player.Replay.TableBlindString,
            Node = ListNode
        };
        buttons[1] = new ButtonConfig
        {
            Style = UIRender.GetStyle("poker_panel_replay_prev"),
            Text = Language.Get("GAME_REPLAY_PREV", false, (string)null),
            Node = PrevNode
        };
        buttons[2] = new ButtonConfig
        {
            Style = UIRender.GetStyle("poker_panel_replay_play"),
            Text = Language.Get("GAME_REPLAY_PLAY", false, (string)null),
            Node = PlayNode
        };
        buttons[3] = new ButtonConfig
        {
            Style = UIRender.GetStyle("poker_panel_replay_pause"),
            Text = Language.Get("GAME_REPLAY_PAUSE", false, (string)null),
            Node = PauseNode
        };
        buttons[4] = new ButtonConfig
        {
            Style = UIRender.GetStyle("poker_panel_replay_stop"),
            Text = Language.Get("GAME_REPLAY_STOP", false, (string)null),
            Node = StopNode
        };
        buttons[5] = new ButtonConfig
        {
            Style = UIRender.GetStyle("poker_panel_replay_next"),
            Text = Language.Get("GAME_REPLAY_NEXT", false, (string)null),
            Node = NextNode
        };
        buttons[6] = new ButtonConfig
        {
            Style = UIRender.GetStyle("poker_panel_replay_close"),
            Text = Language.Get("GAME_REPLAY_CLOSE", false, (string)null),
            Node = CloseNode
        };
        foreach (ButtonConfig btn in buttons)
        {
            UIImage.Create(btn.Node, "icon", btn.Node.RectInLCS, btn.Style, false);
            UIText.Create(btn.Node, "text", btn.Node.RectInLCS, btn.Text, UIRender.GetStyle("poker_panel_replay_label"), false, null);
        }
        // Runs only after all seven nodes have icons and labels.
        CreateButtons();
    }
}
