/*
 * Builds a replay list panel: a title, four column headers and a clipped draggable list whose rows
 * are rebuilt from the recorder's replays each time it raises OnListChanged. Create must run
 * first, since it subscribes to the recorder and creates the list node that UpdateList fills;
 * DoDestroy removes that subscription. Each row shows the time, cards, winners and game amount of
 * one replay that has a game-end event, and clicking a row calls the close callback and starts
 * that replay.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class UIReplayList : UINode
{
    private const float TITLE_HEIGHT = 53f;
    private const float TITLE_BOTTOM_MARGIN = 10f;

    private const float COLUMN_TITLE_HEIGHT = 53f;

    private const float ITEM_SIZE = 50f;
    private const float ITEM_MARGIN = 6f;

    private ReplayRecorder m_Recorder = null;
    private UIDraggable m_List = null;
    private Action m_Close = null;

    public UIReplayList()
    {
    }

    /// <summary>
    /// Creates the node under _Group through UITools, then runs the instance Create, so callers get
    /// a fully built list in one call.
    /// </summary>
    public static UIReplayList Create(UINode _Group, string _ID, Rect _Rect, ReplayRecorder _Recorder, Action _Close)
    {
        UIReplayList result = UITools.CreateObject<UIReplayList>(_Group, _ID);
        result.Create(_Rect, _Recorder, _Close);
        return result;
    }

    /// <summary>
    /// Row pitch is a 50 item plus a 6 margin on each side, 62 in all.
    /// </summary>
    private float ItemHeight { get { return ITEM_SIZE + ITEM_MARGIN * 2; } }

    public void Create(Rect _Rect, ReplayRecorder _Recorder, Action _Close)
    {
        base.Create(_Rect);
        m_Close = _Close;
        m_Recorder = _Recorder;
        // The subscription is made before m_List exists, which is why UpdateList checks for a
        // missing list.
        m_Recorder.OnListChanged += UpdateList;

        UIText.Create(this, "title", new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width, TITLE_HEIGHT), Language.Get("REPLAY_LIST_TITLE"), UIRender.GetStyle("dialog_replay_list_title"));

        // The bordered box runs from below the title and its 10 margin down to 40 above the panel
        // bottom; headers and list sit inside its padded inner area.
        Rect box = Rect.MinMaxRect(RectInLCS.xMin, RectInLCS.yMin + TITLE_HEIGHT + TITLE_BOTTOM_MARGIN, RectInLCS.xMax, RectInLCS.yMax - 40f);
        UIStyle style = UIRender.GetStyle("menu_inner_frame");
        Rect innerBox = style.Padding.Remove(box);

        UIImage.Create(this, "column_title_background", new Rect(innerBox.x, innerBox.y, innerBox.width, COLUMN_TITLE_HEIGHT), UIRender.GetStyle("blank_image")).Color = new Color(1.0f, 1.0f, 1.0f, 0.5f);

        string[] columns = new string[] { Language.Get("REPLAY_LIST_COLUMN_HAND"), Language.Get("REPLAY_LIST_COLUMN_CARDS"), Language.Get("REPLAY_LIST_COLUMN_WINNER"), Language.Get("REPLAY_LIST_COLUMN_BANK") };
        float currentWidth = 0.0f;
        // Each header starts where the previous one ended, summing the widths of the created
        // texts; with shares 2/9, 1/3, 2/9, 2/9 the four columns fill the inner width exactly.
        for (int columnIndex = 0; columnIndex < columns.Length; columnIndex++)
        {
            currentWidth += UIText.Create(this, "column_title_" + columnIndex, new Rect(innerBox.x + currentWidth, innerBox.y, innerBox.width * ColumnWidthPercent(columnIndex), COLUMN_TITLE_HEIGHT), columns[columnIndex], UIRender.GetStyle("dialog_replay_list_column_title")).Rect.width;
        }

        m_List = UIDraggable.Create(this, "list", Rect.MinMaxRect(innerBox.xMin, innerBox.yMin + COLUMN_TITLE_HEIGHT, innerBox.xMax, innerBox.yMax), new Vector2(0, 1), false);
        m_List.EnableAttribute(UIAttributeClipping.ID, true);

        UIFrame.Create(parent: this, id: "frame", box: box, style: style);

        UpdateList();
    }

    protected override void DoDestroy()
    {
        m_Recorder.OnListChanged -= UpdateList;
        base.DoDestroy();
    }

    /// <summary>
    /// The cards column (index 1) gets a third and the other three 2/9 each, totalling 1; headers
    /// and rows use the same shares, which keeps them aligned.
    /// </summary>
    private float ColumnWidthPercent(int _ColumnIndex)
    {
        if (_ColumnIndex == 1)
            return 1 / 3f;

        return 2 / 9f;
    }

    private void UpdateList()
    {
        // If UpdateList runs while m_List is unset, it logs and does nothing.
        if (m_List.IsNULL())
        {
            Print.LogError("m_List is null!");
            return;
        }

        // Rows are rebuilt from scratch on every call, so rows from an earlier list never remain.
        m_List.Movable.RemoveAllNodes();

        bool odd = true;
        int replayIndex = 0;
        foreach (Replay replay in m_Recorder.ReplayList)
        {
            // replayIndex and odd advance only for replays with a GameEndEvent, so the third such
            // replay's row starts 2 × 62 = 124 below the list top.
            UINode item = UINode.Create(m_List.Movable, "replay_" + replayIndex, new Rect(m_List.RectInLCS.x, m_List.RectInLCS.y + replayIndex * ItemHeight, m_List.RectInLCS.width, ItemHeight));

            // Alternate rows, starting with the first, get a faint white backdrop.
            if (odd)
            {
                UIImage imageBackground = UIImage.Create(item, "odd_background", item.RectInLCS, UIRender.GetStyle("blank_image"));
                imageBackground.Color = new Color(1.0f, 1.0f, 1.0f, 0.25f);
            }

            if (replay.GameEndEvent != null)
            {
                List<PokerWinner> winners = new List<PokerWinner>(replay.GameEndEvent.Winners);
                // Winners are ordered by ascending Place, so the joined nick list reads in
                // finishing order.
                winners.Sort((PokerWinner _A, PokerWinner _B) => { return _A.Place.CompareTo(_B.Place); });
                string cards = string.Empty;
                if (replay.CardsReadyPrivateEvent != null)
                    cards += Utility.GetPokerCardLocalizedName(replay.CardsReadyPrivateEvent.Cards) + " ";
                // The cards column holds the private cards, then the most advanced board
                // available: river, else turn, else flop, else the state's cards.
                if (replay.RiverEvent != null)
                    cards += Utility.GetPokerCardLocalizedName(replay.RiverEvent.Cards);
                else if (replay.TurnEvent != null)
                    cards += Utility.GetPokerCardLocalizedName(replay.TurnEvent.Cards);
                else if (replay.FlopEvent != null)
                    cards += Utility.GetPokerCardLocalizedName(replay.FlopEvent.Cards);
                else if (replay.State != null)
                    cards += Utility.GetPokerCardLocalizedName(replay.State.Cards);
                string[] columns = new string[] { replay.GameEndEvent.Timestamp.ToLocalTime().ToString("H:mm"), cards, string.Join(", ", (from w in winners select w.Nick).ToArray()), replay.GameEndEvent.GameAmount.ToString() };
                float currentWidth = 0.0f;
                for (int columnIndex = 0; columnIndex < columns.Length; columnIndex++)
                {
                    currentWidth += UIText.Create(item, "column_content_" + columnIndex,
                        new Rect(item.RectInLCS.x + currentWidth, item.RectInLCS.y, item.RectInLCS.width * ColumnWidthPercent(columnIndex), item.RectInLCS.height), columns[columnIndex], UIRender.GetStyle("dialog_replay_list_column_content")).Rect.width;
                }

                // Copying the loop variable gives each row's click handler its own replay even
                // where foreach reuses one variable across iterations.
                Replay closureReplay = replay;
                // An invisible button covers the whole row; a click runs the close callback first,
                // then starts the replay with playback on.
                UIButton.Create(parent: item, id: "button_" + replayIndex, box: item.RectInLCS, title: string.Empty, style: UIStyle.none, click: delegate {
                    m_Close();
                    PokerReplay.Instantiate(closureReplay, m_Recorder, _PlayOnStart: true);
                }, hoverModificator: null);

                odd = !odd;
                replayIndex++;
            }
        }
        // Runs once after every row has been added, so it works on the complete set of rows.
        m_List.Movable.ApplyBoundChildRectToSelf();
    }
}

internal class UIReplayListReplayView : UINode
{
    public UIReplayListReplayView()
    {
    }
}
