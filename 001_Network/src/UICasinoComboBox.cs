/*
 * Builds a drop-down game picker: a collapsed header shows the current game, and a thumb tab below
 * it opens a list with one row per entry in AppConfig.GAMES_ID. Each game gets two rows, a
 * selected-style one in the active layer and a plain one in the inactive layer, and DisplayGames
 * shows one of the two. A single Progress value drives the layout: each write re-lerps row
 * positions, overlay alpha, row styling, title alpha, frame height and thumb position. Dragging
 * writes Progress directly, while Toggle and touch release start coroutines that animate it, with
 * StopAllCoroutines called before each Toggle. Collapsing to zero commits the chosen game to
 * Account.instance.CurrentGame, whose change event feeds SelectGame while the node is enabled.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class UICasinoComboBox : UINode
{
    /// <summary>
    /// Drag distance the finger must travel before a thumb drag starts moving the list; it is also
    /// the extra height each row gets over the header.
    /// </summary>
    private const float MOVE_THRESHOLD = 15f;
    /// <summary>
    /// Last-frame drag delta above which release direction, not position, decides open or closed;
    /// the header also reuses it as the online counter height.
    /// </summary>
    private const float SWIPE_THRESHOLD = 30f;
    /// <summary>
    /// On a slow release, Progress above this keeps the list open.
    /// </summary>
    private const float TOGGLE_THRESHOLD = 0.4f;

    /// <summary>
    /// Collapsed bounds of the header; the node itself spans the whole viewport.
    /// </summary>
    private Rect m_Rect;

    /// <summary>
    /// Game shown as selected here; it is written back to the account only when NormalRoutine runs.
    /// </summary>
    private GameID m_GameID;

    /// <summary>
    /// Target state, true meaning expanded.
    /// </summary>
    private bool m_Toggle;
    /// <summary>
    /// True while SelectRoutine runs; touch down, Toggle and further selections are ignored
    /// meanwhile.
    /// </summary>
    private bool m_Selecting;

    /// <summary>
    /// 0 is collapsed and 1 is fully expanded. AnimateFrame and AnimateGames use LerpUnclamped, so
    /// they follow values outside that range instead of clamping them.
    /// </summary>
    private float m_Progress;

    /// <summary>
    /// Full-viewport button that collapses the list when tapped outside the rows.
    /// </summary>
    private UINode m_Overlay;

    private UINode m_Background;
    private UINode m_Frame;
    private UINode m_TitleNode;
    private UINode m_InfoNode;
    private UINode m_Thumb;
    private UINode m_ActiveThumb;
    private UINode m_InactiveThumb;

    /// <summary>
    /// Parent of the selected-style rows; its alpha is faded in by HoverRoutine and out by
    /// NormalRoutine.
    /// </summary>
    private UINode m_ActiveGamesNode;
    private UINode m_InactiveGamesNode;

    private Dictionary<GameID, UICasinoComboContent> m_ActiveGames = new Dictionary<GameID, UICasinoComboContent>();
    private Dictionary<GameID, UICasinoComboContent> m_InactiveGames = new Dictionary<GameID, UICasinoComboContent>();

    /// <summary>
    /// Y at which every row sits while collapsed, relative to the games node.
    /// </summary>
    private float m_GamesOrigin;
    private float m_GamesHeight;
    /// <summary>
    /// Scratch rect reused while laying out rows.
    /// </summary>
    private Rect m_GamesRect;

    private UICasinoComboHeader m_Title;

    /// <summary>
    /// m_Hold marks a touch that began on the header or thumb, m_Drag one that began on the thumb,
    /// and m_Move a drag that has passed MOVE_THRESHOLD.
    /// </summary>
    private bool m_Hold;
    private bool m_Drag;
    private bool m_Move;

    /// <summary>
    /// Finger distance from the thumb top when movement began, so the list does not jump under the
    /// finger.
    /// </summary>
    private float m_MoveOffset;
    private float m_MoveThreshold;
    /// <summary>
    /// Delta of the latest move event; on release it serves as the swipe speed.
    /// </summary>
    private Vector2 m_MoveDelta;

    public static UICasinoComboBox Create(UINode _Group, string _ID, Rect _Rect)
    {
        UICasinoComboBox node = UITools.CreateObject<UICasinoComboBox>(_Group, _ID);

        node.Create(_Rect);

        return node;
    }

    public override UIEventType SupportEvents
    {
        get { return UIEventType.TouchDown | UIEventType.TouchUp | UIEventType.TouchMove; }
    }

    /// <summary>
    /// The setter skips near-equal values. AnimateGames must run first, because the overlay,
    /// content and title steps read the current game's row Rect that it has just set.
    /// </summary>
    public float Progress
    {
        get { return m_Progress; }
        set
        {
            if (Mathf.Approximately(value, m_Progress))
                return;

            m_Progress = value;

            AnimateGames();
            AnimateOverlay();
            AnimateContent();
            AnimateTitle();
            AnimateFrame();
            AnimateInfo();
        }
    }

    private Rect MinRect
    {
        get { return m_Rect; }
    }
    
    /// <summary>
    /// Expanded bounds: the header, a 35-unit info strip, and one row of header height + 15 per
    /// game. Example: header height 100 with 5 games gives 100 + 35 + 115 * 5 = 710.
    /// </summary>
    private Rect MaxRect
    {
        get { return new Rect(m_Rect.x, m_Rect.y, m_Rect.width, m_Rect.height + 35f + (m_Rect.height + UICasinoComboBox.MOVE_THRESHOLD) * AppConfig.GAMES_ID.Count); }
    }

    public override void OnProcessEvent(UIEvent _Event)
    {
        switch (_Event.Type)
        {
            case UIEventType.TouchDown:
                OnTouchDown(_Event);
                break;
            case UIEventType.TouchMove:
                OnTouchMove(_Event);
                break;
            case UIEventType.TouchUp:
                OnTouchUp(_Event);
                break;
        }
    }

    /// <summary>
    /// Claims the touch only when it starts on the thumb (starting a possible drag) or on the
    /// header (a possible tap); any other touch goes to the base handler.
    /// </summary>
    private void OnTouchDown(UIEvent _Event)
    {
        if (m_Selecting)
            return;

        Vector2 position = _Event.GetLocalPosition(transform);

        // Widens the thumb hit area by 5 on each side and 15 on top.
        if (new RectOffset(5, 5, 15, 0).Add(m_Thumb.Rect).Contains(position))
        {
            m_Hold = true;
            m_Drag = true;
            UseEvent(_Event);
        }
        else if (MinRect.Contains(position))
        {
            m_Hold = true;
            UseEvent(_Event);
        }
        else
            base.OnProcessEvent(_Event);
    }

    /// <summary>
    /// Sums vertical deltas until they exceed MOVE_THRESHOLD, then maps the finger position to
    /// Progress on every move. The first moving event opens the list logically and starts
    /// HoverRoutine if it was closed.
    /// </summary>
    private void OnTouchMove(UIEvent _Event)
    {
        if (m_Hold && m_Drag)
        {
            m_MoveDelta = _Event.GetLocalDelta(transform);
            m_MoveThreshold += m_MoveDelta.y;
            if (m_Move || Mathf.Abs(m_MoveThreshold) > UICasinoComboBox.MOVE_THRESHOLD)
            {
                m_MoveThreshold = 0f;

                Vector2 position = _Event.GetLocalPosition(transform);

                if (!m_Move)
                {
                    m_Move = true;
                    m_MoveOffset = position.y - m_Thumb.Rect.y;
                }

                if (!m_Toggle)
                {
                    m_Toggle = true;

                    StopAllCoroutines();
                    DisplayGames();

                    StartCoroutine(HoverRoutine());
                }


                // Example: header yMax 100, expanded yMax 710, offset 10 gives begin 110 and end
                // 720. A finger at 415 yields 305 / 610 = 0.5.
                float begin = MinRect.yMax + m_MoveOffset;
                float end = MaxRect.yMax + m_MoveOffset;
                float delta = Mathf.Max(0f, position.y - begin);

                Progress = Mathf.Clamp01(delta / (end - begin));
            }
        }
        else
            base.OnProcessEvent(_Event);
    }

    /// <summary>
    /// A drag decides its final state and animates there, and a tap on the header or thumb toggles.
    /// The drag flags are cleared afterwards for every touch, handled or not.
    /// </summary>
    private void OnTouchUp(UIEvent _Event)
    {
        if (m_Hold)
        {
            if (m_Move)
            {
                // Example: a last delta of 40 opens the list, -40 closes it, and a delta of 10 at
                // Progress 0.3 closes it because 0.3 is not above 0.4.
                m_Toggle = Mathf.Abs(m_MoveDelta.y) > UICasinoComboBox.SWIPE_THRESHOLD ? m_MoveDelta.y > 0f : Progress > UICasinoComboBox.TOGGLE_THRESHOLD;
                DisplayGames();

                StartCoroutine(ToggleRoutine());
            }
            else
            {
                Vector2 position = _Event.GetLocalPosition(transform);

                if (MinRect.Contains(position) || m_Thumb.Rect.Contains(position))
                    Toggle();
            }
        }
        else
            base.OnProcessEvent(_Event);

        m_Hold = false;
        m_Move = false;
        m_Drag = false;
        m_MoveOffset = 0f;
        m_MoveThreshold = 0f;
    }

    /// <summary>
    /// Spans the viewport so the overlay covers the screen, then builds every child from the
    /// collapsed rect and ends in the collapsed touch state.
    /// </summary>
    public override void Create(Rect _Rect)
    {
        base.Create(UICamera.viewPort);

        m_Rect = _Rect;

        m_GameID = Account.instance.CurrentGame;

        m_Overlay = UIButton.Create(this, "close", RectInLCS, string.Empty, UIRender.GetStyle("blank_image"), () => { Toggle(false); }, null);
        m_Overlay.Alpha = 0f;
        m_Overlay.gameObject.SetActive(false);

        m_Background = UIImage.Create(this, "background", MinRect, UIRender.GetStyle("white_pattern"), false);
        m_Background.Color = new Color32(35, 23, 51, 255);

        // Info strip sits just below the header at full width and stays hidden until AnimateInfo
        // shows it.
        m_InfoNode = UINode.Create(this, "info_node", new Rect(MaxRect.x, MaxRect.y + MinRect.height, MaxRect.width, 35f), false);
        m_InfoNode.gameObject.SetActive(false);

        // Row area from below the info strip to the bottom of the expanded rect; both game layers
        // share it.
        Rect rect = new Rect(MaxRect.x, MaxRect.y + MinRect.height + 35f, MaxRect.width, MaxRect.height - MinRect.height - 35f);

        m_InactiveGamesNode = UINode.Create(this, "inactive_games_node", rect, false);
        m_InactiveGamesNode.gameObject.SetActive(false);

        m_TitleNode = UINode.Create(this, "title_node", MinRect, false);

        m_ActiveGamesNode = UINode.Create(this, "active_games_node", rect, false);
        m_ActiveGamesNode.Alpha = 0f;
        m_ActiveGamesNode.gameObject.SetActive(false);

        m_Title = UICasinoComboHeader.Create(m_TitleNode, "title", m_TitleNode.RectInLCS, m_GameID);

        UIImage.Create(m_InfoNode, "shadow", new Rect(0f, 0f, m_InfoNode.Rect.width, 16f), UIRender.GetStyle("casino_game_top_bg_shadow"), false);
        UIText.Create(m_InfoNode, "label", new Rect(0f, 10f, m_InfoNode.Rect.width, 25f), Language.Get("CASINO_GAME_SELECT_LONG").ToUpperInvariant(), AppConfig.IS_HD ? UIRender.GetStyle("casino_game_list_select_game_hd") : UIRender.GetStyle("casino_game_list_select_game"));

        // With header height 100 this is -142.5, and the row height is 115. Since the games node
        // begins 135 below the header top, a collapsed row starts 7.5 above the header and is
        // centered on it.
        m_GamesOrigin = -MinRect.height - 35f - 7.5f;
        m_GamesHeight = MinRect.height + UICasinoComboBox.MOVE_THRESHOLD;

        for (int i = 0; i < AppConfig.GAMES_ID.Count; ++i)
        {
            GameID gameID = AppConfig.GAMES_ID[i];
            // gameID is declared inside the loop, so each lambda captures its own game rather than
            // the last one.
            m_ActiveGames[gameID] = UICasinoComboContent.Create(m_ActiveGamesNode, "game", new Rect(0, m_GamesOrigin, MinRect.width, m_GamesHeight), gameID, true, () => { SelectGame(gameID); });
            m_InactiveGames[gameID] = UICasinoComboContent.Create(m_InactiveGamesNode, "game", new Rect(0, m_GamesOrigin, MinRect.width, m_GamesHeight), gameID, false, () => { SelectGame(gameID); });
        }

        m_Frame = UIResizableNode.Create(this, "frame", MinRect, (UINode node) =>
        {
            UIUtils.CreateButtonFrame(node, "frame", node.RectInLCS);
        });
        // The frame only draws, so touches pass through it.
        m_Frame.IgnoreEvents = true;

        UIStyle thumbStyle = AppConfig.IS_HD ? UIRender.GetStyle("casino_game_list_close_hd") : UIRender.GetStyle("casino_game_list_close");
        UISize thumbSize = thumbStyle.GetSpriteSize();
        // Thumb is centered horizontally and hangs just below the header.
        Rect thumbRect = new Rect(MinRect.center.x - thumbSize.width / 2f, MinRect.yMax, thumbSize.width, thumbSize.height);

        m_Thumb = UIImage.Create(this, "thumb", thumbRect, thumbStyle, false);
        // Two labels on the thumb, crossfaded by AnimateFrame as Progress changes.
        m_ActiveThumb = UIText.Create(m_Thumb, "label", m_Thumb.RectInLCS, Language.Get("DIALOG_CHIPS_CLOSE").ToUpperInvariant(), thumbStyle);
        m_ActiveThumb.Alpha = 0f;
        m_InactiveThumb = UIText.Create(m_Thumb, "label", m_Thumb.RectInLCS, Language.Get("CASINO_GAME_SELECT_LONG").ToUpperInvariant(), thumbStyle);

        SetExpanded(false);
    }

    /// <summary>
    /// Resyncs with the account each time the node is enabled and listens for changes only while
    /// enabled.
    /// </summary>
    protected override void DoEnable()
    {
        m_GameID = Account.instance.CurrentGame;

        if (m_Title.IsNotNULL())
            m_Title.GameID = m_GameID;

        Account.instance.CurrentGameChanged += SelectGame;
    }
    protected override void DoDisable()
    {
        Account.instance.CurrentGameChanged -= SelectGame;
    }

    /// <summary>
    /// With no argument the state flips, and passing the current state does nothing. Stopping
    /// coroutines first leaves only the new animation running.
    /// </summary>
    public void Toggle(bool? _Toggle = null)
    {
        if (m_Selecting || (_Toggle.HasValue && _Toggle.Value == m_Toggle))
            return;

        StopAllCoroutines();

        m_Toggle = _Toggle.HasValue ? _Toggle.Value : !m_Toggle;
        DisplayGames();

        StartCoroutine(ToggleRoutine());
    }

    /// <summary>
    /// For each game, shows the selected-style row only for m_GameID and the plain row for every
    /// other game.
    /// </summary>
    private void DisplayGames()
    {
        for (int i = 0; i < AppConfig.GAMES_ID.Count; ++i)
        {
            GameID gameID = AppConfig.GAMES_ID[i];

            bool active = gameID == m_GameID;

            m_ActiveGames[gameID].gameObject.SetActive(active);
            m_InactiveGames[gameID].gameObject.SetActive(!active);
        }
    }

    /// <summary>
    /// Called by row buttons and by account changes. A different game picked while expanded starts
    /// a selection; anything else collapses.
    /// </summary>
    private void SelectGame(GameID _GameID)
    {
        if (m_Toggle && !m_Selecting && m_GameID != _GameID)
            StartCoroutine(SelectRoutine(_GameID));
        else
            Toggle(false);
    }

    /// <summary>
    /// Shows the new game's selected row and the old game's plain row, fades out the old selected
    /// row over 0.3 s, then hides it and restores its alpha for later reuse. It then adopts the new
    /// game and collapses.
    /// </summary>
    private IEnumerator SelectRoutine(GameID _GameID)
    {
        m_Selecting = true;

        m_ActiveGames[_GameID].gameObject.SetActive(true);
        m_InactiveGames[m_GameID].gameObject.SetActive(true);

        UICasinoComboContent game = m_ActiveGames[m_GameID];

        float time = 0f;

        while (time < 1f)
        {
            time += Time.deltaTime / 0.3f;

            game.Alpha = 1f - time;

            yield return null;
        }

        m_ActiveGames[m_GameID].gameObject.SetActive(false);
        m_ActiveGames[m_GameID].Alpha = 1f;

        m_GameID = _GameID;

        m_Selecting = false;

        Toggle(false);
    }

    /// <summary>
    /// If opening from zero, the rows are first faded in by HoverRoutine.
    /// </summary>
    private IEnumerator ToggleRoutine()
    {
        if (m_Toggle && Mathf.Approximately(0f, Progress))
            yield return StartCoroutine(HoverRoutine());
        
        // Resumes from the fraction already travelled: opening at 0.4 starts at 0.4, closing at
        // 0.4 starts at 0.6, and a full run lasts 0.6 s.
        float time = m_Toggle ? Progress: 1f - Progress;

        while (time < 1f)
        {
            time += Time.deltaTime / 0.6f;
            Progress = m_Toggle ? Utility.EaseOutSpring(0f, 1f, time, 1f, 5f) : Utility.EaseOutQuadFunc(1f, 0f, time);
            yield return null;
        }

        // Snaps to the exact end value; a finished close then hands over to NormalRoutine.
        Progress = m_Toggle ? 1 : 0;

        if (!m_Toggle && Mathf.Approximately(0f, Progress))
            yield return StartCoroutine(NormalRoutine());
    }

    /// <summary>
    /// Shows the overlay and active layer and returns the current row to its collapsed look and
    /// position. It fades the active layer in over 0.1 s from its present alpha, then shows the
    /// plain rows and widens the touch area.
    /// </summary>
    private IEnumerator HoverRoutine()
    {
        m_Overlay.gameObject.SetActive(true);
        m_ActiveGamesNode.gameObject.SetActive(true);

        UICasinoComboContent game = m_ActiveGames[m_GameID];

        game.Alpha = 1f;
        game.LabelAlpha = 0f;
        game.Border = 8f;
        game.LogoOffset = 10f;

        m_GamesRect = game.Rect;
        m_GamesRect.y = m_GamesOrigin;
        game.Rect = m_GamesRect;

        float time = m_ActiveGamesNode.Alpha;

        while (time < 1f)
        {
            time += Time.deltaTime / 0.1f;

            m_ActiveGamesNode.Alpha = time;

            yield return null;
        }

        m_ActiveGamesNode.Alpha = 1f;
        m_InactiveGamesNode.gameObject.SetActive(true);

        SetExpanded(true);
    }

    /// <summary>
    /// Commits the chosen game to the title and the account; the account is written only when it
    /// differs. If that write raises CurrentGameChanged, SelectGame finds m_Toggle false and
    /// Toggle(false) returns at once.
    /// </summary>
    private IEnumerator NormalRoutine()
    {
        m_Title.GameID = m_GameID;

        if (Account.instance.CurrentGame != m_GameID)
            Account.instance.CurrentGame = m_GameID;

        // Starting from the present alpha lets an interrupted fade continue; a full fade takes 0.5
        // s.
        float time = 1f - m_ActiveGamesNode.Alpha;

        while (time < 1f)
        {
            time += Time.deltaTime / 0.5f;

            m_ActiveGamesNode.Alpha = 1f - time;

            yield return null;
        }

        m_ActiveGamesNode.Alpha = 0f;
        m_Overlay.gameObject.SetActive(false);
        m_ActiveGamesNode.gameObject.SetActive(false);
        m_InactiveGamesNode.gameObject.SetActive(false);

        SetExpanded(false);
    }

    /// <summary>
    /// Dims the screen by how far the current row has left its collapsed spot. Example: origin
    /// -142.5 with the row at -71.25 gives ratio 0.5 and alpha 0.35; rows past 0 clamp to 0.7.
    /// </summary>
    private void AnimateOverlay()
    {
        UICasinoComboContent game = m_ActiveGames[m_GameID];

        m_Overlay.Alpha = Mathf.Lerp(0.7f, 0f, game.Rect.y / m_GamesOrigin);
    }

    /// <summary>
    /// The frame and background grow with Progress, and the thumb rides their bottom edge.
    /// </summary>
    private void AnimateFrame()
    {
        Rect rect = m_Frame.Rect;

        rect.height = Mathf.LerpUnclamped(MinRect.height, MaxRect.height, Progress);

        m_Frame.Rect = rect;
        m_Background.Rect = rect;

        Rect thumbRect = m_Thumb.Rect;
        thumbRect.y = rect.yMax;
        m_Thumb.Rect = thumbRect;

        m_ActiveThumb.Alpha = Progress;
        m_InactiveThumb.Alpha = 1f - Progress;
    }

    private void AnimateInfo()
    {
        // The info strip appears once Progress passes 0.1.
        SetActive(m_InfoNode, 0.1f);
    }

    /// <summary>
    /// While open, the title shows the casino header, faded by the current row's world y against
    /// the header bottom; at Progress 0 it is fully opaque again.
    /// </summary>
    private void AnimateTitle()
    {
        if (Mathf.Approximately(0f, Progress))
            m_Title.Alpha = 1f;
        else
        {
            UICasinoComboContent game = m_ActiveGames[m_GameID];

            m_Title.GameID = GameID.CASINO;
            m_Title.Alpha = Mathf.Lerp(0.2f, 1f, game.RectInWCS.y / MinRect.yMax);
        }
    }

    /// <summary>
    /// Gives the current row its collapsed look until it has moved clear of the header. Example:
    /// header yMax 100 and row world y 85 give (85 - 35) / 100 = 0.5, so border 4, logo offset 5
    /// and label alpha 0.5.
    /// </summary>
    private void AnimateContent()
    {
        UICasinoComboContent game = m_ActiveGames[m_GameID];

        float progress = Mathf.Clamp01((game.RectInWCS.y - 35f) / MinRect.yMax);

        game.LabelAlpha = progress;
        game.Border = Mathf.Lerp(8f, 0f, progress);
        game.LogoOffset = Mathf.Lerp(10f, 0f, progress);
    }

    /// <summary>
    /// Row i moves from the shared origin to i * row height, so at 0 all rows stack on the header.
    /// Both copies of a game share one rect.
    /// </summary>
    private void AnimateGames()
    {
        for (int i = 0; i < AppConfig.GAMES_ID.Count; ++i)
        {
            GameID gameID = AppConfig.GAMES_ID[i];

            m_GamesRect = new Rect(0, Mathf.LerpUnclamped(m_GamesOrigin, m_GamesHeight * i, Progress), MaxRect.width, m_GamesHeight);

            m_ActiveGames[gameID].Rect = m_GamesRect;
            m_InactiveGames[gameID].Rect = m_GamesRect;
        }
    }

    /// <summary>
    /// The XOR calls SetActive only when the state actually changes.
    /// </summary>
    private void SetActive(UINode _Target, float _Threshold)
    {
        bool active = Progress > _Threshold;

        if (_Target.IsNotNULL() && _Target.IsActiveSelf ^ active)
            _Target.gameObject.SetActive(active);
    }

    /// <summary>
    /// Expanded, the parent's touch area grows by the gaps between its world rect and this node's
    /// viewport rect, so touches anywhere reach the list. Collapsed, only the thumb height is added
    /// at the bottom.
    /// </summary>
    private void SetExpanded(bool _Value)
    {
        if (_Value)
        {
            Rect rect = Parent.RectInWCS;

            Parent.TouchOffset = new RectOffs(rect.xMin, Rect.width - rect.xMax, rect.yMin, Rect.height - rect.yMax);
        }
        else
            Parent.TouchOffset = new RectOffs(0f, 0f, 0f, m_Thumb.Rect.height);
    }

    /// <summary>
    /// Maps Progress linearly onto a sub-range, e.g. min 0.2 and max 0.6 at Progress 0.4 gives 0.5.
    /// </summary>
    private float GetProgress(float _Min, float _Max)
    {
        return (Progress - _Min) / (_Max - _Min);
    }

    /// <summary>
    /// Header showing a game's background layers, online counter, icon, logo and, when wide enough,
    /// an open arrow. Changing GameID rebuilds the icon and logo in place.
    /// </summary>
    public class UICasinoComboHeader : UINode
    {
        protected GameID m_GameID;
        protected UIImage m_Icon;
        protected UIImage m_Logo;

        public static UICasinoComboHeader Create(UINode _Group, string _ID, Rect _Rect, GameID _GameID)
        {
            UICasinoComboHeader node = UITools.CreateObject<UICasinoComboHeader>(_Group, _ID);

            node.Create(_Rect, _GameID);

            return node;
        }

        public GameID GameID
        {
            get { return m_GameID; }
            set
            {
                if (m_GameID == value)
                    return;
                m_GameID = value;
                CreateIcon();
                CreateLogo();
            }
        }

        public float Scale
        {
            get { return AppConfig.IS_HD ? 0.5f : 1f; }
        }

        /// <summary>
        /// Narrow headers and rows omit the icon, the arrow and the row labels.
        /// </summary>
        public bool Narrow
        {
            get { return Rect.width < 392f * Scale; }
        }

        private void Create(Rect _Rect, GameID _GameID)
        {
            base.Create(_Rect);

            m_GameID = _GameID;

            UIImage.Create(this, "background", RectInLCS, UIRender.GetStyle("casino_game_top_bg"), false);
            UIImage.Create(this, "pattern", RectInLCS, UIRender.GetStyle("button_tile_2"), false);
            UIImage.Create(this, "shine", RectInLCS, UIRender.GetStyle("button_shine"), false);

            // Counter is 200 wide, centered along the bottom edge.
            UIOnlineCounter.Create(this, "online_counter", 
                new Rect(RectInLCS.center.x - 100f, RectInLCS.yMax - UICasinoComboBox.SWIPE_THRESHOLD * Scale, 200f, UICasinoComboBox.SWIPE_THRESHOLD * Scale), null);

            CreateIcon();
            CreateLogo();

            if (Narrow)
                return;

            UISize size = new UISize(32f * Scale, 24f * Scale);

            UIImage.Create(this, "right_icone_active",
                new Rect(RectInLCS.width - size.width - 35f * Scale, (RectInLCS.height - size.height) / 2f, size.width, size.height),
                AppConfig.IS_HD ? UIRender.GetStyle("casino_game_button_open_hd") : UIRender.GetStyle("casino_game_button_open"), false);
        }

        /// <summary>
        /// Picks the icon for the current game; other ids keep UIStyle.none. The existing icon is
        /// updated instead of created again.
        /// </summary>
        protected void CreateIcon()
        {
            if (Narrow)
                return;

            UIStyle style = UIStyle.none;

            switch (m_GameID)
            {
                case GameID.CASINO:
                    style = AppConfig.IS_HD ? UIRender.GetStyle("casino_icon_casino_hd") : UIRender.GetStyle("casino_icon_casino");
                    break;
                case GameID.POKER:
                    style = AppConfig.IS_HD ? UIRender.GetStyle("casino_icon_poker_hd") : UIRender.GetStyle("casino_icon_poker");
                    break;
                case GameID.BLACKJACK:
                    style = AppConfig.IS_HD ? UIRender.GetStyle("casino_icon_blackjack_hd") : UIRender.GetStyle("casino_icon_blackjack");
                    break;
                case GameID.ROULETTE:
                    style = AppConfig.IS_HD ? UIRender.GetStyle("casino_icon_roulette_hd") : UIRender.GetStyle("casino_icon_roulette");
                    break;
                case GameID.BACCARAT:
                    style = AppConfig.IS_HD ? UIRender.GetStyle("casino_icon_baccarat_hd") : UIRender.GetStyle("casino_icon_baccarat");
                    break;
            }

            UISize size = style.SpriteSize;

            Rect rect = new Rect(20f * Scale, (Rect.height - size.height) / 2f, size.width, size.height);

            if (m_Icon.IsNULL())
                m_Icon = UIImage.Create(this, "icon", rect, style, false);
            else
            {
                m_Icon.Rect = rect;
                m_Icon.ImageStyle = style;
            }
        }

        /// <summary>
        /// Logo is centered, then raised 10 * Scale.
        /// </summary>
        protected void CreateLogo()
        {
            UIStyle style = UIStyle.none;

            switch (m_GameID)
            {
                case GameID.CASINO:
                    style = AppConfig.IS_HD ? UIRender.GetStyle("casino_title_casino_hd") : UIRender.GetStyle("casino_title_casino");
                    break;
                case GameID.POKER:
                    style = AppConfig.IS_HD ? UIRender.GetStyle("casino_title_poker_hd") : UIRender.GetStyle("casino_title_poker");
                    break;
                case GameID.BLACKJACK:
                    style = AppConfig.IS_HD ? UIRender.GetStyle("casino_title_blackjack_hd") : UIRender.GetStyle("casino_title_blackjack");
                    break;
                case GameID.ROULETTE:
                    style = AppConfig.IS_HD ? UIRender.GetStyle("casino_title_roulette_hd") : UIRender.GetStyle("casino_title_roulette");
                    break;
                case GameID.BACCARAT:
                    style = AppConfig.IS_HD ? UIRender.GetStyle("casino_title_baccarat_hd") : UIRender.GetStyle("casino_title_baccarat");
                    break;
            }

            UISize size = style.SpriteSize;

            Rect rect = new Rect((Rect.width - size.width) / 2f, (Rect.height - size.height) / 2f - 10f * Scale, size.width, size.height);

            if (m_Logo.IsNULL())
                m_Logo = UIImage.Create(this, "logo", rect, style, false);
            else
            {
                m_Logo.Rect = rect;
                m_Logo.ImageStyle = style;
            }
        }
    }

    /// <summary>
    /// One list row; m_Active selects the selected-style background and label and enables Border.
    /// </summary>
    public class UICasinoComboContent : UICasinoComboHeader
    {
        private bool m_Active;

        private float m_Border;

        private UINode m_Label;
        private UINode m_Background;

        public static UICasinoComboContent Create(UINode _Group, string _ID, Rect _Rect, GameID _GameID, bool _Active, Action _Select = null)
        {
            UICasinoComboContent node = UITools.CreateObject<UICasinoComboContent>(_Group, _ID);

            node.Create(_Rect, _GameID, _Active, _Select);

            return node;
        }

        public float Border
        {
            get { return m_Border; }
            set
            {
                // Only selected-style rows respond, since plain rows keep their background fixed.
                if (!m_Active || Mathf.Approximately(value, m_Border))
                    return;

                m_Border = value;
                m_Background.Rect = new RectOffs(-m_Border, m_Border, 0f, 0f).Add(RectInLCS);
            }
        }

        public float LogoOffset
        {
            get { return m_Logo.Offset.y - (Rect.height - m_Logo.Rect.height) / 2f; }
            // Centers the logo vertically and raises it by value * Scale. Example: row height 115
            // and logo height 40 at scale 1 with value 10 give 37.5 - 10 = 27.5.
            set { m_Logo.Offset = new Vector2(m_Logo.Offset.x, (Rect.height - m_Logo.Rect.height) / 2f - value * Scale); }
        }
        
        public float LabelAlpha
        {
            // Narrow rows have no label, so reads return 0 and writes are ignored.
            get { return m_Label.IsNotNULL() ? m_Label.Alpha : 0f; }
            set
            {
                if (m_Label.IsNULL() || Mathf.Approximately(value, m_Label.Alpha))
                    return;

                m_Label.Alpha = value;
            }
        }

        private void Create(Rect _Rect, GameID _GameID, bool _Active, Action _Select)
        {
            base.Create(_Rect);

            m_GameID = _GameID;
            m_Active = _Active;

            CreateBackground();
            CreateIcon();
            CreateLogo();
            // Starts the logo centered before any animation applies an offset.
            LogoOffset = 0f;

            if (m_Active)
                CreateActive();
            else
                CreateInactive();

            if (_Select != null)
                UIButton.Create(this, "select", RectInLCS, string.Empty, UIStyle.none, _Select);
        }
        
        private void CreateBackground()
        {
            m_Background = UIImage.Create(this, "background", RectInLCS, m_Active ? UIRender.GetStyle("casino_game_bg_selected") : UIRender.GetStyle("casino_game_bg"), false);
        }

        private void CreateActive()
        {
            if (Narrow)
                return;

            // Container for the selected text and checkmark, so LabelAlpha fades both together.
            m_Label = UINode.Create(this, "label", RectInLCS, false);

            UIText text = UIText.Create(m_Label, "label",
                new Rect(m_Label.Rect.width - 140f, 0f, 120f, m_Label.Rect.height), Language.Get("CASINO_GAME_SELECTED").ToUpperInvariant(),
                AppConfig.IS_HD ? UIRender.GetStyle("casino_game_selected_hd") : UIRender.GetStyle("casino_game_selected"));
            
            UIStyle style = AppConfig.IS_HD ? UIRender.GetStyle("casino_game_selected_checkmark_hd") : UIRender.GetStyle("casino_game_selected_checkmark");
            UISize size = style.SpriteSize;

            // The checkmark goes just left of the text's drawn start and is added only if it
            // clears the logo's right edge.
            if (new Rect(text.Rect.x + text.Bounding.x - size.width, (text.Rect.height - size.height) / 2f, size.width, size.height).xMin > m_Logo.Rect.xMax)
                UIImage.Create(m_Label, "check", new Rect(text.Rect.x + text.Bounding.x - size.width, (text.Rect.height - size.height) / 2f, size.width, size.height), style, false);
        }

        private void CreateInactive()
        {
            if (Narrow)
                return;

            // Plain rows show a single 120-wide text 20 from the right edge.
            m_Label = UIText.Create(this, "label",
                new Rect(Rect.width - 140f, 0f, 120f, Rect.height), Language.Get("CASINO_GAME_SELECT").ToUpperInvariant(),
                AppConfig.IS_HD ? UIRender.GetStyle("casino_game_select_hd") : UIRender.GetStyle("casino_game_select"));
        }
    }
}
