/*
 * Builds and runs the shared poker table view. It lays out the scene's node tree, keeps the
 * current screen layout mode and the highlighted hand combination, and raises an event when either
 * changes. DoAwake creates the root nodes, with layout differences between HD and non-HD builds.
 * InitializePoker must run after DoAwake because it fills the menu, screen and board-card roots.
 * CreateCommonUI then draws the table, its shadows, logo and label, and calls virtual hooks that
 * subclasses fill with the dealer chair and seats. The class also sends stand-up and return
 * requests through GameClient and reports which tournament desk type the session is on.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Network;
using Network.Packets;

public abstract class PokerBase : Table
{
	/// <summary>
	/// Layout modes for the poker screen. The ScreenMode setter rejects the three chat values.
	/// </summary>
	public enum ScreenModeType
	{
		Left,
		Right,
		DownCenter,
		DownRight,
		LeftChat,
		RightChat,
		DownChat
	}

    /// <summary>
    /// Raised by the ScreenMode setter only when the value actually changes, and by
    /// InvokeScreenModeChanged every time it is called.
    /// </summary>
    public event Action ScreenModeChanged;
    /// <summary>
    /// Raised on every assignment to HighlightedCardCombination, even when the new value equals the
    /// old one.
    /// </summary>
    public event Action CombinationUpdated;

	/// <summary>
	/// Exposes m_PokerScreenPanel. This class never assigns that field, so it stays null unless a
	/// subclass sets it.
	/// </summary>
	public GUIPokerControlBar ControlBar
	{
		get { return m_PokerScreenPanel; }
	}

    protected ScreenModeType m_ScreenMode = ScreenModeType.DownCenter;
	public ScreenModeType ScreenMode
	{
		get
		{
			return m_ScreenMode;
		}
		set
		{
            // A chat mode is refused with a logged error, and the current mode stays unchanged.
            if (value == ScreenModeType.LeftChat || value == ScreenModeType.RightChat || value == ScreenModeType.DownChat)
            {
                Print.LogError("Use OpenChat() instead of setting ScreenMode manually!");
                return;
            }

			// Returning early on an equal value means listeners hear only real changes.
			if (m_ScreenMode == value)
				return;

			m_ScreenMode = value;

			if (null != ScreenModeChanged)
				ScreenModeChanged();
		}
	}

	/// <summary>
	/// Returns the chat control's rect, or a zero rect when m_PokerScreen was never created, as on
	/// tutorial tables where InitializePoker skips the screen.
	/// </summary>
	public override UnityEngine.Rect ChatButtonRect
	{
		get 
		{
			if (ExtensionUINode.IsNotNULL(m_PokerScreen))
				return m_PokerScreen.Chat.Rect;
			return new UnityEngine.Rect();

		}
	}

    /// <summary>
    /// Assigned only in HD builds during DoAwake, so it is null otherwise.
    /// </summary>
    public GUIPokerScreenAnimatorHD ScreenAnimator { get; private set; }

    protected UICardCombinationLabel m_CardCombinationLabel;
    protected GUIPokerControlBar m_PokerScreenPanel;
    protected GUIPokerScreen m_PokerScreen;

    public UINode Board { get { return m_RootForBoard; } }

    /// <summary>
    /// Read through GameEndedPhase. While it is true, GetHighlightedCardCombinationIndex returns 0.
    /// </summary>
    protected bool m_GameEndedPhase;
    protected bool m_GameSuspendPhase;
    private CardCombination m_HighlightedCardCombination;
    public CardCombination HighlightedCardCombination
    {
        get
        {
            return m_HighlightedCardCombination;
        }
        protected set
        {
            m_HighlightedCardCombination = value;
            if (null != CombinationUpdated)
                CombinationUpdated();
        }
    }

    protected UINode m_RootForBackground;
    protected UINode m_RootForBoardBackground;
    protected UINode m_RootForTableShadows;
    protected UINode m_RootForPokerPlaces;
    protected UINode m_RootForTable;
    protected UINode m_RootForBoard;
    protected UINode m_RootForBoardCards;
    protected UINode m_RootForBoardPot;
    protected UINode m_RootForMenu;
    protected UINode m_RootForScreen;
    protected UINode m_RootForScreenPanel;
    protected UINode m_RootForOverlay;

    protected PokerBase()
    {
    }

    /// <summary>
    /// Maps the highlighted combination to an index from 0 to 9. A finished game, None and HighCard
    /// give 0, and RoyalFlush gives 9. Every other value gives 12 minus its enum value: a
    /// combination whose underlying value were 5 would give 7.
    /// </summary>
    public int GetHighlightedCardCombinationIndex()
    {
        if (GameEndedPhase)
            return 0;

        if (m_HighlightedCardCombination == CardCombination.RoyalFlush)
            return 9;

        if (m_HighlightedCardCombination == CardCombination.None || m_HighlightedCardCombination == CardCombination.HighCard)
            return 0;

        return 12 - (int)m_HighlightedCardCombination;
    }

    /// <summary>
    /// Fires the event without any change check, so listeners can relayout even when the mode
    /// stayed the same.
    /// </summary>
    public void InvokeScreenModeChanged()
    {
        if (null != ScreenModeChanged)
            ScreenModeChanged();
    }

    public bool GameEndedPhase { get { return m_GameEndedPhase; } }

    /// <summary>
    /// Empty hook for subclasses that react to the on-screen keyboard's height and editing state.
    /// </summary>
    public virtual void OnKeyboardRectChanged(float _Height, bool _IsEditing)
    {
    }

    /// <summary>
    /// The base defaults treat the player as sat out and forbid sitting out. With these values, the
    /// menu's sit-out action sends ReturnToPoker.
    /// </summary>
    public virtual bool IsPlayerSitout { get { return true; } }
    public virtual bool CanSitOut { get { return false; } }
    /// <summary>
    /// Only logs an error here. Subclasses that allow sitting out override it.
    /// </summary>
    public virtual void SitOut()
    {
        Print.LogError("Can't sit out on this table!");
    }

    /// <summary>
    /// Defaults to false, so StandUp only logs an error unless a subclass overrides this.
    /// </summary>
    public virtual bool CanStandUp { get { return false; } }
    public virtual bool EnableMiscButtons { get { return true; } }

	public void ReturnToPoker()
	{
        // Sends a return request for the current table's ID with empty callbacks, so the outcome
        // is not handled here. Session and Session.Table must be set.
        GameClient.instance.Send(new ReturnToPoker(Session.Table.ID, () => { }, (string _Error) => { }, () => { })); 
	}
	
	public void StandUp()
	{
		if (!CanStandUp)
		{
			Print.LogError("You can't stand up right now!");
			return;
		}

        // Sends the request only after the CanStandUp check, with an empty callback.
        GameClient.instance.Send(new StandupPoker(Session.Table.ID, () => { }));
	}

    /// <summary>
    /// Builds nine new seat configs on each read, with LocalIndex 0 to 8. Seats 0 to 4 face Left
    /// and seats 5 to 8 face Right. Each caller gets its own array, so changing one does not affect
    /// others.
    /// </summary>
    protected PlacePositionConfig[] DefaultPositions
    {
        get
        {
            return new PlacePositionConfig[]
			{
				new PlacePositionConfig()
				{
					// The zero-size rects in each seat carry only x and y values. ButtonRect is
					// the only rect with a size, 84 by 84.
					LocalIndex = 0,
					Position = new Vector2(86f, -410f),
					ChairRect = new Rect(54f, 158f, 0f, 0f),
					Orientation = PlayerViewOrientation.Left,
					ButtonRect = new Rect(22f, -19f, 84f, 84f),
					PositionConfig = new PlayerPositionConfig()
					{
						ChipRect = new Rect(-82f, 159f, 0f, 0f),
						CardsRect = new Rect(-35f, 150f, 0f, 0f),
						StakeChipsRect = new Rect(88f, 192f, 0f, 0f),
						StakeRect = new Rect(62f, 191f, 10f, 20f)
					}
				},
				new PlacePositionConfig()
				{
					LocalIndex = 1,
					Position = new Vector2(272f, -340f),
					ChairRect = new Rect(-2f, 154f, 0f, 0f),
					Orientation = PlayerViewOrientation.Left,
					ButtonRect = new Rect(39f, -1f, 84f, 84f),
					PositionConfig = new PlayerPositionConfig()
					{
						ChipRect = new Rect(-80f, 129f, 0f, 0f),
						CardsRect = new Rect(-35f, 132f, 0f, 0f),
						StakeChipsRect = new Rect(-24f, 170f, 0f, 0f),
						StakeRect = new Rect(-50f, 170f, 0f, 0f)
					}
				},
				new PlacePositionConfig()
				{
					LocalIndex = 2,
					Position = new Vector2(286f, -150f),
					ChairRect = new Rect(-7f, 140f, 0f, 0f),
					Orientation = PlayerViewOrientation.Left,
					ButtonRect = new Rect(50f, 67f, 84f, 84f),
					PositionConfig = new PlayerPositionConfig()
					{
						ChipRect = new Rect(-76f, 52f, 0f, 0f),
						CardsRect = new Rect(-35f, 68f, 0f, 0f),
						StakeChipsRect = new Rect(-21f, 23f, 0f, 0f),
						StakeRect = new Rect(-47f, 23f, 0f, 0f)
					}
				},
				new PlacePositionConfig()
				{
					LocalIndex = 3,
					Position = new Vector2(142f, -28f),
					ChairRect = new Rect(30f, 115f, 0f, 0f),
					Orientation = PlayerViewOrientation.Left,
					ButtonRect = new Rect(28f, 83f, 84f, 84f),
					PositionConfig = new PlayerPositionConfig()
					{
						ChipRect = new Rect(4f, -66f, 0f, 0f),
						CardsRect = new Rect(-35f, 15f, 0f, 0f),
						StakeChipsRect = new Rect(56f, -23f, 0f, 0f),
						StakeRect = new Rect(30f, -23f, 0f, 0f)
					}
				},
				new PlacePositionConfig()
				{
					LocalIndex = 4,
					Position = new Vector2(-158f, -12f),
					ChairRect = new Rect(60f, 117f, 0f, 0f),
					Orientation = PlayerViewOrientation.Left,
					ButtonRect = new Rect(19f, 93f, 84f, 84f),
					PositionConfig = new PlayerPositionConfig()
					{
						ChipRect = new Rect(-31f, -7f, 0f, 0f),
						CardsRect = new Rect(155f, 60f, 0f, 0f),
						StakeChipsRect = new Rect(142f, 9f, 0f, 0f),
						StakeRect = new Rect(138f, 8f, 0f, 0f)
					}
				},
				new PlacePositionConfig()
				{
					LocalIndex = 5,
					Position = new Vector2(-382f, -28f),
					ChairRect = new Rect(88f, 114f, 0f, 0f),
					Orientation = PlayerViewOrientation.Right,
					ButtonRect = new Rect(6f, 83f, 84f, 84f),
					PositionConfig = new PlayerPositionConfig()
					{
						ChipRect = new Rect(74f, -65f, 0f, 0f),
						CardsRect = new Rect(155f, 15f, 0f, 0f),
						StakeChipsRect = new Rect(64f, -25f, 0f, 0f),
						StakeRect = new Rect(60f, -26f, 0f, 0f)
					}
				},
				new PlacePositionConfig()
				{
					LocalIndex = 6,
					Position = new Vector2(-526f, -150f),
					ChairRect = new Rect(118f, 136f, 0f, 0f),
					Orientation = PlayerViewOrientation.Right,
					ButtonRect = new Rect(-22f, 67f, 84f, 84f),
					PositionConfig = new PlayerPositionConfig()
					{
						ChipRect = new Rect(183f, 50f, 0f, 0f),
						CardsRect = new Rect(155f, 68f, 0f, 0f),
						StakeChipsRect = new Rect(140f, 23f, 0f, 0f),
						StakeRect = new Rect(136f, 23f, 0f, 0f)
					}
				},
				new PlacePositionConfig()
				{
					LocalIndex = 7,
					Position = new Vector2(-511f, -340f),
					ChairRect = new Rect(118f, 154f, 0f, 0f),
					Orientation = PlayerViewOrientation.Right,
					ButtonRect = new Rect(-9f, -1f, 84f, 84f),
					PositionConfig = new PlayerPositionConfig()
					{
						ChipRect = new Rect(178f, 129f, 0f, 0f),
						CardsRect = new Rect(155f, 133f, 0f, 0f),
						StakeChipsRect = new Rect(136f, 170f, 0f, 0f),
						StakeRect = new Rect(132f, 170f, 0f, 0f)
					}
				},
				new PlacePositionConfig()
				{
					LocalIndex = 8,
					Position = new Vector2(-326f, -410f),
					ChairRect = new Rect(65f, 157f, 0f, 0f),
					Orientation = PlayerViewOrientation.Right,
					ButtonRect = new Rect(14f, -19f, 84f, 84f),
					PositionConfig = new PlayerPositionConfig()
					{
						ChipRect = new Rect(177f, 159f, 0f, 0f),
						CardsRect = new Rect(155f, 150f, 0f, 0f),
						StakeChipsRect = new Rect(32f, 191f, 0f, 0f),
						StakeRect = new Rect(28f, 191f, 0f, 0f)
					}
				}
			};
        }
    }

    /// <summary>
    /// Returns a new list of three menu buttons on every read: leave, stand up and sit out.
    /// Subclasses may override it.
    /// </summary>
    protected virtual List<UIMenu.ButtonConfig> MenuButtonConfigs
    {
        get
        {
            return new List<UIMenu.ButtonConfig>
            {
                new UIMenu.ButtonConfig("GAME_MENU_LEAVE", () => 
                {
                    // QuitToMenu's second argument is true only when a session exists and the
                    // player is not spectating.
                    QuitToMenu(true, Session != null && !Session.Spectate, "DIALOG_LEAVE_TABLE_TITLE", "DIALOG_LEAVE_TABLE_TEXT", null);
                }),
                new UIMenu.ButtonConfig("GAME_MENU_STANDUP", StandUp, () => 
                {
                    // The stand-up button's predicate holds only outside tournaments and while
                    // CanStandUp is true.
                    return Session != null && !Session.Tournament && CanStandUp;
                }),
                new UIMenu.ButtonConfig("GAME_MENU_SIT_OUT", () => {
                        // Sits out when allowed. Otherwise, if already sat out, it asks the server
                        // to return the player to the game. If neither holds, it does nothing.
                        if (CanSitOut)
                            SitOut();
                        else if (IsPlayerSitout)
                            ReturnToPoker();
                    },  () =>
		            {
                        // Because && binds tighter than ||, this reads as CanSitOut || (IS_HD &&
                        // IsPlayerSitout && CanStandUp). In non-HD builds, only CanSitOut can make
                        // it true.
                        return Session != null && !Session.Tournament && (CanSitOut || AppConfig.IS_HD && IsPlayerSitout && CanStandUp);
		            }, () =>
                    {
                        // Holds when the player is already sat out and can stand up. This
                        // predicate is passed together with the resume key and a true flag, whose
                        // handling belongs to UIMenu.ButtonConfig.
                        return Session != null && !Session.Tournament && (IsPlayerSitout && CanStandUp);
                    }, "POKER_RESUME_SITOUT_BUTTON", true),
            };
        }
    }

    /// <summary>
    /// Passed to GUIPokerMenu.Instantiate. Subclasses return false to leave out the multiview
    /// button.
    /// </summary>
    protected virtual bool CreateMultiviewButton
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Created only in the non-HD branch of DoAwake, so it is null in HD builds.
    /// </summary>
    public UINode RootForRaise { get; private set; }

    /// <summary>
    /// base.Create runs before any root is built, and every root below takes its rect from
    /// RectInLCS.
    /// </summary>
    protected override void DoAwake()
    {
        base.DoAwake();

        base.Create(UICamera.viewPort);

        m_RootForBackground = UINode.Create(this, "Background", RectInLCS, false);
        m_RootForBoard = UINode.Create(this, "Board", RectInLCS);

        // Shadows, places and table elements sit under the board node, so the HD 0.8 scale on the
        // board also applies to them.
        m_RootForBoardBackground = UINode.Create(m_RootForBoard, "Board", m_RootForBoard.RectInLCS);
        m_RootForTableShadows = UINode.Create(m_RootForBoardBackground, "Shadows", m_RootForBoardBackground.RectInLCS);
        m_RootForPokerPlaces = UINode.Create(m_RootForBoardBackground, "Places", m_RootForBoardBackground.RectInLCS);
        // The places root uses the Parallel optimize strategy. The other roots keep whatever
        // UINode.Create sets by default.
        m_RootForPokerPlaces.OptimizeStrategy = UIOptimizeStrategy.Parallel;
        m_RootForTable = UINode.Create(m_RootForBoardBackground, "BackgroundElements", m_RootForBoardBackground.RectInLCS);

        m_RootForBoardPot = UINode.Create(m_RootForBoard, "BoardPot", m_RootForBoard.RectInLCS);
        m_RootForBoardCards = UINode.Create(m_RootForBoard, "BoardCards", m_RootForBoard.RectInLCS);

        m_RootForOverlay = UINode.Create(this, "Overlay", RectInLCS, false);

        // The menu root exists in both layouts. In HD it is created here, ahead of the screen
        // root; otherwise it is created in the else branch below.
        if (AppConfig.IS_HD)
        {
            m_RootForMenu = UINode.Create(this, "Menu", RectInLCS, false);
        }

        m_RootForScreen = UINode.Create(this, "Screen", RectInLCS, false);

        // May be null if the prefab fails to load. The error is logged inside
        // InstantiateSoundStore.
        SoundStore = InstantiateSoundStore();

        UIRootForPlayerChat = UINode.Create(this, "UIRootForPlayerChat", RectInLCS, false);
        UIRootForMessage = UINode.Create(this, "UIRootForMessage", RectInLCS, false);

        if (AppConfig.IS_HD)
        {
            ScreenAnimator = GUIPokerScreenAnimatorHD.Create(this);

            // Shrinks the board subtree to 80% in HD. Overlay, screen and menu roots keep full
            // scale.
            Board.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
        }
        else
        {
            m_RootForMenu = UINode.Create(this, "Menu", RectInLCS, false);
			RootForRaise = UINode.Create(this, "Raise", RectInLCS, false);
        }

        m_RootForScreenPanel = UINode.Create(this, "ScreenPanel", RectInLCS, false);
    }

    /// <summary>
    /// Loads the PokerSoundStore prefab, instantiates it under this table, and initializes its
    /// PokerSoundStore component before returning it.
    /// </summary>
    SoundStore InstantiateSoundStore()
    {
        UnityEngine.Object prefab = Resources.Load("Prefabs/PokerSoundStore");
        if (prefab == null)
        {
            Print.LogError(string.Format("Can't load prefab at path '{0}'", "Prefabs/PokerSoundStore"));
            return null;
        }

        GameObject _GameObject = (GameObject)Instantiate(prefab);
        // Parenting to this transform means Unity destroys the sound store together with the
        // table.
        _GameObject.transform.parent = transform;
        prefab = null;
        SoundStore _Scr = _GameObject.GetComponent<PokerSoundStore>();
        _Scr.Initialize();
        return _Scr;
    }

    /// <summary>
    /// Must run after DoAwake, which creates the roots used here. Tutorial tables skip the menu and
    /// the screen, leaving m_PokerScreen null.
    /// </summary>
    protected virtual void InitializePoker(bool _CreateControls = true)
    {
        if (!(this is PokerTutorial))
        {
            // On a pro table without the VIP skin enabled, the table is forced to the plain style
            // suffix.
            if (Session != null && Session.Table.IsPro && !Account.instance.EnableVipSkin)
                EnableAttribute(new UIAttributeForceSuffix(this, UISuffix.None));

            GUIPokerMenu.Instantiate(m_RootForMenu, m_RootForMenu.RectInLCS, this, MenuButtonConfigs, CreateMultiviewButton);

            m_PokerScreen = GUIPokerScreen.Instantiate(m_RootForScreen, this, _CreateControls);
        }

        CreateFloor();
        CreateCommonUI();

        // The combination label is placed on the board-cards root and hidden until a later step
        // shows it.
        m_CardCombinationLabel = UICardCombinationLabel.Create(m_RootForBoardCards, new Rect(-100f, 22f, 200f, 22f), CardCombination.None);
        m_CardCombinationLabel.Hide();
    }

    /// <summary>
    /// Uses the HD floor style in HD builds and the other floor style otherwise, both under the
    /// background root.
    /// </summary>
    private void CreateFloor()
    {
        UIStyle _Style1080 = UIRender.GetStyle("poker_floor");
        UIStyle _Style1536 = UIRender.GetStyle("poker_floor_hd");
        UIPokerFloor.Create(m_RootForBackground, "PokerFloor", RectInLCS, UIStyleStateType.Normal, false, AppConfig.IS_HD ? _Style1536 : _Style1080);
    }

    /// <summary>
    /// Session must be set because it is dereferenced at once. The cast fails if the table is not a
    /// PokerTableInfo, while a null table leaves both flags false.
    /// </summary>
    protected virtual void CreateCommonUI()
    {
        PokerTableInfo _PokerTableInfo = (PokerTableInfo)Session.Table;

        bool _IsVipTable = _PokerTableInfo != null && _PokerTableInfo.IsVip;
        bool _IsProTable = _PokerTableInfo != null && _PokerTableInfo.IsPro;

        // VIP and pro tables both use the "poker_table_vip" style; every other table uses
        // "poker_table".
        UIStyle _StylePokerTable = UIRender.GetStyle(string.Format("poker_table{0}", _IsVipTable || _IsProTable ? "_vip" : string.Empty));

        UIStyle _StyleForShadow = UIRender.GetStyle("poker_table_shadow_left");
        UIStyle _StyleForShadowRight = UIRender.GetStyle("poker_table_shadow_right");

        // Centers the table horizontally at twice the sprite width. For a 500×300 sprite this
        // gives x −500, y −(300+70)/2 = −185, width 1000 and height 300.
        Rect _RectForPokerTable = new Rect(-_StylePokerTable.SpriteSize.width, -(_StylePokerTable.SpriteSize.height + 70f) / 2f, _StylePokerTable.SpriteSize.width * 2f, _StylePokerTable.SpriteSize.height);

        // The dealer chair is created before the shadows and places, so subclasses can rely on
        // that order.
        CreateDealerChair(_PokerTableInfo);

        // The shadow node is offset by −36 and +31 from the table rect. It is 4 times the left
        // shadow sprite's width and 2 times its height, and the two images below each fill one
        // half.
        UINode _UINodeForShadow = UINode.Create(m_RootForTableShadows, "PokerTableShadow",
                                                new Rect(_RectForPokerTable.xMin - 36f, _RectForPokerTable.yMin + 31f,
                                                         _StyleForShadow.SpriteSize.width * 4f, _StyleForShadow.SpriteSize.height * 2f),
                                                false);

        UIImage.Create(_UINodeForShadow, "left",
                       new Rect(_UINodeForShadow.RectInLCS.x, _UINodeForShadow.RectInLCS.y,
                                _UINodeForShadow.RectInLCS.width / 2f, _UINodeForShadow.RectInLCS.height),
                       _StyleForShadow, false);

        UIImage.Create(_UINodeForShadow, "right",
                       new Rect(_UINodeForShadow.RectInLCS.center.x, _UINodeForShadow.RectInLCS.y,
                                _UINodeForShadow.RectInLCS.width / 2f, _UINodeForShadow.RectInLCS.height),
                       _StyleForShadowRight, false);

        // Seats are built here, after the shadows and before the table node is created.
        CreateAndInitPokerPlaces();

        UINode _UINodeForTable = UINode.Create(m_RootForTable, "PokerTable", _RectForPokerTable, false);
        UIPokerTable.Create(_UINodeForTable, "PokerTable", _UINodeForTable.RectInLCS, _StylePokerTable);

        // The TANGO flag is checked before the ODNOKLASSNIKI flag. The generic logo is used when
        // neither is set.
        UIStyle _StylePokerTableLogo = AppConfig.IS_TANGO ? UIRender.GetStyle("poker_table_logo_tango") :
            AppConfig.IS_ODNOKLASSNIKI ? UIRender.GetStyle("poker_table_logo_ok") : UIRender.GetStyle("poker_table_logo");
        UIStyle _StyleOnPokerTableLabel = UIRender.GetStyle("table_lable_tournaments");
		
		// GetLabel returns an empty string by default, so no label text is created.
		String _LabelValue = GetLabel().ToUpperInvariant();

        float _LabelTextOnTableHeight = string.IsNullOrEmpty(_LabelValue) ? 0 : _StyleOnPokerTableLabel.CalcHeight("labelValue", RectInLCS.width);
        Single _LogoAndLabelOffset = -13f;

        // The logo is centered on the table node and shifted by −13 on y.
        UIImage.Create(_UINodeForTable, "sign", new Rect(_UINodeForTable.RectInLCS.center.x - _StylePokerTableLogo.SpriteSize.width / 2f,
            _UINodeForTable.RectInLCS.center.y - _StylePokerTableLogo.SpriteSize.height / 2f + _LogoAndLabelOffset, _StylePokerTableLogo.SpriteSize.width, _StylePokerTableLogo.SpriteSize.height), _StylePokerTableLogo, false);

		if (!string.IsNullOrEmpty(_LabelValue))
		{
			// The label spans the full table node width from x 0 and begins at the logo's vertical
			// edge, including the same −13 shift.
			UIText.Create(_UINodeForTable, "label_on_table",
						  new Rect(0, _UINodeForTable.RectInLCS.center.y + _StylePokerTableLogo.SpriteSize.height / 2f + _LogoAndLabelOffset,
							       _UINodeForTable.RectInLCS.width, _LabelTextOnTableHeight),
						  _LabelValue, _StyleOnPokerTableLabel);
		}
    }

    /// <summary>
    /// Empty hook called from CreateCommonUI before the shadows. Subclasses create the dealer chair
    /// here.
    /// </summary>
    protected virtual void CreateDealerChair(PokerTableInfo _TableInfo)
    {
    }

    /// <summary>
    /// Empty hook called after the shadows and before the table node. Subclasses create and set up
    /// the seats here.
    /// </summary>
    protected virtual void CreateAndInitPokerPlaces()
    {
    }

    /// <summary>
    /// Subclasses return text to print on the table. An empty string skips the label.
    /// </summary>
    public virtual string GetLabel()
    {
		return string.Empty;
    }

    /// <summary>
    /// Every player gets a centered chat balloon with its arrow on top, whichever seat they sit in.
    /// </summary>
    public override GUIPlayerChatView.BaloonStyle GetBaloonStyle(PlayerBase _Player)
    {
        return new GUIPlayerChatView.BaloonStyle(GUIPlayerChatView.BaloonAlign.CENTER, GUIPlayerChatView.PlayerChatViewOrientation.ArrowOnTop);
    }
    
    /// <summary>
    /// −1 is the default when the own stake has no timer. TimeToEndOfWarningPhase forwards this
    /// value unchanged.
    /// </summary>
    protected virtual Single TimeToEndOfOwnStake()
    {
        return -1;
    }

    public override Single TimeToEndOfWarningPhase()
    {
        return TimeToEndOfOwnStake();
    }

	/// <summary>
	/// True only for a tournament session whose table is a PokerTournamentTableInfo with the Sitngo
	/// desk type.
	/// </summary>
	public bool IsSitngoTable
	{
		get
		{
			if (Session == null)
				return false;
			if (Session.Tournament && Session.Table is PokerTournamentTableInfo && (Session.Table as PokerTournamentTableInfo).TournamentDeskType == PokerTournamentDeskType.Sitngo)
				return true;
			else
				return false;
		}

	}
	/// <summary>
	/// True for a tournament table on any of the three shootout rounds. A null session gives false.
	/// </summary>
	public bool IsShotoutTable
	{
		get
		{
			if (Session == null)
				return false;
            if (Session.Tournament && Session.Table is PokerTournamentTableInfo && ((Session.Table as PokerTournamentTableInfo).TournamentDeskType == PokerTournamentDeskType.ShootoutRound1 || (Session.Table as PokerTournamentTableInfo).TournamentDeskType == PokerTournamentDeskType.ShootoutRound2 || (Session.Table as PokerTournamentTableInfo).TournamentDeskType == PokerTournamentDeskType.ShootoutRound3))
				return true;
			else
				return false;
		}

	}
}
