/*
 * Plays back a recorded poker hand inside a modal dialog, reusing the event-driven poker table
 * logic of PokerEventBased. Instantiate builds the dialog, whose content callback creates the
 * component and calls Initialize. Initialize builds a single session and table info from the
 * replay's state and creates the ReplayPlayer, which then drives timing and playback. Incoming
 * events are handled only when CheckEvent ties them to this replay. Close, Hide and Show are
 * delegates wired to the dialog, and DoDestroy detaches the handlers and destroys the player
 * object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Network;
using UnityEngine;

public class PokerReplay : PokerEventBased
{
    #region Public Static Methods

    /// <summary>
    /// Logs and returns null if either argument is null; _PlayOnStart is passed through to
    /// Initialize and decides whether playback starts at once.
    /// </summary>
    public static PokerReplay Instantiate(Replay _Replay, ReplayRecorder _Recorder, bool _PlayOnStart = true)
    {
        if (_Replay == null)
        {
            Print.LogError("Can't create PokerReplay when _Replay is null!");
            return null;
        }

        if (_Recorder == null)
        {
            Print.LogError("Can't create PokerReplay when _Recorder is null!");
            return null;
        }

        PokerReplay game = null;
        UIDialogModal dialog = null;

        // dialog is read when close runs, not when the delegate is created, so it sees the dialog
        // assigned below; IsNotNULL skips removal when there is no dialog.
        Action<bool> close = delegate(bool _Immediate)
            {
                if (dialog.IsNotNULL())
                    dialog.Remove(_Immediate);
            };

        // The dialog name joins "poker_replay" with the replay's Start value, so replays with
        // different starts get different names.
        dialog = UIDialogModal.Instantiate("poker_replay" + _Replay.Start, UIDialogModal.DEFAULT_SIZE, delegate(UnityEngine.Rect _DialogRect)
        {
            game = UITools.CreateObject<PokerReplay>(null, "poker_replay");
            game.Initialize(_Replay, _Recorder, close, _PlayOnStart);
            var color = game.GetAttribute(UIAttributeColor.ID) as UIAttributeColor;

            if (color != null)
                color.Alpha = 1.0f;

            return game;
        }, overlay: true, priority: UIPriority.Replay);

        // Hiding the dialog pauses playback; the checks cover the case where the game or its
        // player was never created.
        dialog.OnHide += delegate
        {
            if (game.IsNotNULL() && game.Player != null)
                game.Player.Pause();
        };

        // When the recorder reports that the replay table closed, the dialog is removed
        // non-immediately.
        _Recorder.OnReplayTableClosed += delegate { close(false); };

        // game is assigned only inside the content callback, so these lines need that callback to
        // have run during UIDialogModal.Instantiate.
        game.Hide = dialog.Hide;
        game.Show = dialog.Show;
        return game;
    }

    #endregion

    #region Public Properties

    public ReplayPlayer Player
    {
        get;
        private set;
    }

    public ReplayRecorder Recorder
    {
        get;
        private set;
    }

    public Action<bool> Close
    {
        get;
        private set;
    }

    public Action Hide
    {
        get;
        private set;
    }

    public Action Show
    {
        get;
        private set;
    }

    #endregion

    #region Public Overridden Properties

    /// <summary>
    /// The base table reads time from the ReplayPlayer, so its timing follows playback and pauses
    /// with it.
    /// </summary>
    public override ITimeProvider TimeProvider { get { return Player; } }
    /// <summary>
    /// A new list is built on each read; its only entry closes the replay non-immediately.
    /// </summary>
    protected override List<UIMenu.ButtonConfig> MenuButtonConfigs
    {
        get
        {
            return new List<UIMenu.ButtonConfig>
                {
                    new UIMenu.ButtonConfig("GAME_MENU_CLOSE_REPLAY", () => Close(false)),
                };
        }
    }
    protected override bool CreateMultiviewButton { get { return true; } }
    protected override bool DisablePlaceButtons { get { return true; } }
    public override bool EnableGiftButtons { get { return false; } }
    public override bool Replay { get { return true; } }
    #endregion

    #region Private Fields

    /// <summary>
    /// Black overlay with a play button; shown when playback stops before it has finished.
    /// </summary>
    UINode m_Overlay;
    /// <summary>
    /// Slot that was current at initialization; the replay is shown only while this slot is active.
    /// </summary>
    MultiviewSlot m_CurrentSlot;
    #endregion

    #region	Constructors

    public PokerReplay()
    {
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// The base table is initialized with a clone of the replay state, so playing the hand leaves
    /// the replay's own State untouched. IsVip comes from the recorder's table, or false when it
    /// has none.
    /// </summary>
    public void Initialize(Replay _Replay, ReplayRecorder _Recorder, Action<bool> _Close, bool _PlayOnStart)
    {
        Close = _Close;
        Recorder = _Recorder;

        Player = ReplayPlayer.Create(this, "replay_player", _Replay);
        Player.OnPlaying += ReplayPlayer_OnPlaying;

        var session = global::Session.CreateSingle();
        session.Table = new PokerTableInfo();
        session.Table.ID = _Replay.State.DeskID;
        session.Table.IsVip = _Recorder.Table != null ? _Recorder.Table.IsVip : false;

        base.Initialize(session, _Replay.State.Clone(), false);

        GUIPokerScreenPanelReplay.Create(m_RootForOverlay, RectInLCS, this);

        // Play can run before m_Overlay exists, which is why ReplayPlayer_OnPlaying checks the
        // overlay for null.
        if (_PlayOnStart)
            Player.Play();

        m_Overlay = UIBlackScreen.Create(m_RootForOverlay, "overlay", RectInLCS);

        UIButton.Create
            (
                m_Overlay,
                "icon",
                m_Overlay.RectInLCS,
                string.Empty,
                AppConfig.IS_HD ? UIRender.GetStyle("poker_overlay_replay_hd") : UIRender.GetStyle("poker_overlay_replay"),
                () => {Player.Play();},
                UIButtonHoverModificator.DarkeningEffect
            );
        // The overlay always starts hidden, whether or not playback has begun.
        m_Overlay.gameObject.SetActive(false);
        m_IsNewHand = false;
        SetCardsReceived(false);

        // A manual player that is not sitting out is moved to StandBy when there is no own view,
        // the own view's money is nonzero, the session is a tournament, or a buy-in happened this
        // round. Private cards are then dealt only if there are exactly two.
        if (ManualPlayer != null && ManualPlayer.Phase != PokerPlayerPhase.Sitout)
        {
            var myPlayerView = PlayersAnimator.GetPlayerView(Account.instance.ID);
            if (!myPlayerView.IsNotNULL() || myPlayerView.Player.Money != 0 || Session.Tournament || DidBuyInThisRound)
            {
                ManualPlayer.SetPhase(PokerPlayerPhase.StandBy);

                if (State.PrivateCards != null && State.PrivateCards.Length == 2)
                    ManualPlayer.SetCards(State.PrivateCards, false);
            }
        }

        m_CurrentSlot = MultiviewManager.instance.CurrentSlot;
        MultiviewManager.instance.OnMultiviewChanged += MultiviewManager_OnMultiviewChanged;
    }

    /// <summary>
    /// Disables the recorder, unsubscribes from both events, and destroys the player's GameObject
    /// immediately before the base cleanup runs.
    /// </summary>
    protected override void DoDestroy()
    {
        if (Recorder != null)
            Recorder.enabled = false;

        if (Player != null)
        {
            Player.OnPlaying -= ReplayPlayer_OnPlaying;
            UnityEngine.Object.DestroyImmediate(Player.gameObject);
        }

        MultiviewManager.instance.OnMultiviewChanged -= MultiviewManager_OnMultiviewChanged;
        base.DoDestroy();
    }
    
    public override string GetLabel()
    {
        return Recorder.TableLabel;
    }
    
    /// <summary>
    /// All three must hold: same desk id, the event is flagged as a replay event, and its id
    /// belongs to this replay.
    /// </summary>
    public override bool CheckEvent(GameEventArgs _Event)
    {
        return Player.Replay.State.DeskID == _Event.TableID && _Event.Replay && Player.Replay.ContainsEvent(_Event.Id);
    }

    /// <summary>
    /// For desk 42 this yields "[REPLAY] 42 : " followed by the base prefix; "NEW" is used before
    /// the player exists.
    /// </summary>
    protected override string PrefixLog(string _Log)
    {
        return "[REPLAY] " + (Player != null ? Player.Replay.State.DeskID.ToString() : "NEW") + " : " + base.PrefixLog(_Log);
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// The base handler runs first even for events that fail CheckEvent. After that, the account's
    /// own view restarts its timeout with the event time whether or not the seat was ours.
    /// </summary>
    protected override void EventSink_PlayerSitOut(PlayerSitOutEventArgs _Args)
    {
        base.EventSink_PlayerSitOut(_Args);

        if (!CheckEvent(_Args))
            return;

        if (IsMyPlace(_Args.Who))
            if (ManualPlayer != null)
                ManualPlayer.SetPhase(PokerPlayerPhase.Sitout);

        var playerView = PlayersAnimator.GetPlayerView(Account.instance.ID);

        if (playerView.IsNotNULL())
            playerView.StartTimeout(_Args.Time);
    }

    /// <summary>
    /// Cards are highlighted only with hints enabled and a combination other than None or HighCard.
    /// </summary>
    protected override void EventSink_PlayerCards(CardsCombinationEventArgs _Args)
    {
        base.EventSink_PlayerCards(_Args);

        if (!CheckEvent(_Args))
            return;

        if (ManualPlayer != null)
            if (Account.instance.EnableCardHints && _Args.CardCombination != CardCombination.None
                && _Args.CardCombination != CardCombination.HighCard)
            {
                HighlightCards(_Args.CardCombination, _Args.Cards.ToList(), ManualPlayer.PlaceIndex, false);
                m_CardCombinationLabel.Show(_Args.CardCombination);
            }
    }

    /// <summary>
    /// Empty override, so the base loading step does nothing in a replay.
    /// </summary>
    protected override void LoadMessage()
    {
    }

    /// <summary>
    /// Marking the player finished keeps the overlay hidden when playback stops after the winners
    /// are shown.
    /// </summary>
    protected override void ShowWinnersCoroutineDone(GameEndedEventArgs _Args)
    {
        base.ShowWinnersCoroutineDone(_Args);
        Player.Finished = true;
    }

    #endregion

    #region Private Event Handlers

    /// <summary>
    /// Playing hides the overlay; stopping shows it only if the hand has not finished.
    /// </summary>
    void ReplayPlayer_OnPlaying(bool _Playing)
    {
        if (m_Overlay.IsNotNULL())
        {
            if (_Playing)
                m_Overlay.gameObject.SetActive(false);
            else
                if (!Player.Finished)
                    m_Overlay.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Shown when the newly selected slot is the one stored at initialization, hidden for any other
    /// slot.
    /// </summary>
    private void MultiviewManager_OnMultiviewChanged(MultiviewSlot _slot)
    {
        if (_slot == m_CurrentSlot)
            Show();
        else
            Hide();
    }

    #endregion
}
