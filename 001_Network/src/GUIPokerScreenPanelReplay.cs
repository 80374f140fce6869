/*
 * Provides the replay control panel: a static factory picks the HD or SD subclass, which supplies
 * the layout nodes through the virtual node properties. Create stores the replay table and
 * subscribes to the player's playing state and the recorder's list changes, and DoDestroy removes
 * both handlers. CreateButtons must run after Create, since the configs read Table and the nodes;
 * it wraps each node in a UIButton and then runs both handlers once. Previous, next, stop and
 * play-after-finish close the current table and instantiate a new replay table.
 */
using System;
using UnityEngine;

public abstract class GUIPokerScreenPanelReplay : UINode
{
    public static GUIPokerScreenPanelReplay Create(UINode _Parent, Rect _Rect, PokerReplay _Table)
    {
        GUIPokerScreenPanelReplay control;
        if (AppConfig.IS_HD) { control = _Parent.CreateObject<GUIPokerScreenPanelReplayHD>("GUIPokerScreenPanelReplayHD"); }
        else { control = _Parent.CreateObject<GUIPokerScreenPanelReplaySD>("GUIPokerScreenPanelReplaySD"); }
        control.Create(_Rect, _Table);
        return control;
    }

    protected PokerReplay Table { get; private set; }

    /// <summary>
    /// A node left null gets no button in CreateButtons.
    /// </summary>
    protected virtual UINode PrevNode { get; set; }
    protected virtual UINode PlayNode { get; set; }
    protected virtual UINode PauseNode { get; set; }

    protected virtual UINode StopNode { get; set; }
    protected virtual UINode NextNode { get; set; }
    protected virtual UINode CloseNode { get; set; }

    protected virtual UINode ListNode { get; set; }

    UIButton PrevButton { get; set; }
    UIButton PlayButton { get; set; }
    UIButton PauseButton { get; set; }

    UIButton StopButton { get; set; }
    UIButton NextButton { get; set; }
    UIButton CloseButton { get; set; }
    protected bool Playing { get { return Table.Player.Playing; } }

    public virtual void Create(Rect _Rect, PokerReplay _Table)
    {
        Create(_Rect);
        Table = _Table;

        Table.Player.OnPlaying += ReplayPlayer_OnPlaying;
        Table.Recorder.OnListChanged += ReplayRecorder_OnListChanged;
    }

    /// <summary>
    /// Unsubscribes from the same player and recorder, so Table must still point at them when the
    /// panel is destroyed.
    /// </summary>
    protected override void DoDestroy()
    {
        Table.Player.OnPlaying -= ReplayPlayer_OnPlaying;
        Table.Recorder.OnListChanged -= ReplayRecorder_OnListChanged;

        base.DoDestroy();
    }

    /// <summary>
    /// Play and pause swap visibility so only one shows at a time; nothing changes until
    /// CreateButtons has created the matching button.
    /// </summary>
    void ReplayPlayer_OnPlaying(bool _Playing)
    {
        if (PlayButton.IsNotNULL()) PlayNode.gameObject.SetActive(!_Playing);
        if (PauseButton.IsNotNULL()) PauseNode.gameObject.SetActive(_Playing);
    }

    /// <summary>
    /// Prev and Next are enabled only when the recorder holds a replay before or after the current
    /// one.
    /// </summary>
    void ReplayRecorder_OnListChanged()
    {
        ButtonSetEnabled(PrevNode, Table.Recorder.PreviousOf(Table.Player.Replay) != null);
        ButtonSetEnabled(NextNode, Table.Recorder.NextOf(Table.Player.Replay) != null);
    }

    /// <summary>
    /// A disabled button is faded to half alpha and ignores events rather than being hidden; a
    /// warning is logged on each call.
    /// </summary>
    void ButtonSetEnabled(UINode _Button, bool _Enabled)
    {
        Print.LogWarning("ButtonSetEnabled: " + _Button.gameObject.name + " : " + _Enabled);
        _Button.Color = _Enabled ? new Color(1F, 1F, 1F, 1F) : new Color(1F, 1F, 1F, 0.5F);
        _Button.IgnoreEvents = !_Enabled;
    }

    protected void CreateButtons()
    {
        ButtonConfig[] configs = new ButtonConfig[]
        {
            new ButtonConfig()
            {
                Node = PrevNode,
                Name = "prev_button",
                Action = () =>
                {
                    // Replay and recorder are read into locals before Table.Close, so the new
                    // table is built from values taken beforehand.
                    Replay __Replay = Table.Player.Replay;
                    ReplayRecorder __Recorder = Table.Recorder;
                    Table.Close(false);
                    PokerReplay.Instantiate(__Recorder.PreviousOf(__Replay), __Recorder, true);
                },
                Assign = (b) =>
                {
                    PrevButton = b;
                }
            },
            new ButtonConfig()
            {
                Node = PlayNode,
                Name = "play_button",
                Action = () =>
                {
                    // Replay should be replayed from the beginning.
                    if (!Table.Player.Finished)
                    {
                        // Not finished: the current player simply resumes.
                        Table.Player.Play();
                    }
                    else
                    {
                        // Finished: the same replay is reopened in a new table.
                        Replay __Replay = Table.Player.Replay;
                        ReplayRecorder __Recorder = Table.Recorder;
                        Table.Close(true);
                        PokerReplay.Instantiate(__Replay, __Recorder, true);
                    }
                },
                Assign = (b) =>
                {
                    PlayButton = b;
                }
            },
            new ButtonConfig()
            {
                Node = PauseNode,
                Name = "pause_button",
                Action = Table.Player.Pause,
                Assign = (b) =>
                {
                    PauseButton = b;
                }
            },
            new ButtonConfig()
            {
                Node = StopNode,
                Name = "stop_button",
                Action = () =>
                {
                    Replay __Replay = Table.Player.Replay;
                    ReplayRecorder __Recorder = Table.Recorder;
                    Table.Close(true);
                    // Stop also reopens the same replay but passes false as the last argument,
                    // where prev, next and play pass true.
                    PokerReplay.Instantiate(__Replay, __Recorder, false);
                },
                Assign = (b) =>
                {
                    StopButton = b;
                }
            },
            new ButtonConfig()
            {
                Node = NextNode,
                Name = "next_button",
                Action = () =>
                {
                    Replay __Replay = Table.Player.Replay;
                    ReplayRecorder __Recorder = Table.Recorder;
                    Table.Close(false);
                    PokerReplay.Instantiate(__Recorder.NextOf(__Replay), __Recorder, true);
                },
                Assign = (b) =>
                {
                    NextButton = b;
                }
            },
            new ButtonConfig()
            {
                Node = CloseNode,
                Name = "close_button",
                Action = () => Table.Close(false),
                Assign = (b) =>
                {
                    CloseButton = b;
                }
            },
        };

        // Nodes left null are skipped, so their button properties stay null.
        foreach (ButtonConfig config in configs)
        {
            if (config.Node.IsNotNULL())
                config.Assign(UIButton.Create(config.Node, config.Name, config.Node.RectInLCS, string.Empty, UIStyle.none, config.Action));
        }

        // Brings play/pause visibility and prev/next enabled state in line with the player and
        // list right away, instead of waiting for the first event.
        ReplayPlayer_OnPlaying(Table.Player.Playing);
        ReplayRecorder_OnListChanged();
    }

    /// <summary>
    /// Describes one button: the node it's created on, its name, the click action and a callback
    /// that stores the created button.
    /// </summary>
    protected class ButtonConfig
    {
        public UINode Node;
        public string Name;
        public Action Action;
        public Action<UIButton> Assign;
        public UIStyle Style;
        public string Text;
    }
}
