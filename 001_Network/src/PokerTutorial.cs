/*
 * Runs a scripted poker tutorial on a local table with no server, as numbered coroutine steps
 * named Step1 to Step46 that are started by name from the balloon's back and next buttons. Each
 * step sets the tip text and changes shared state: seat views, board cards, stakes, the action
 * buttons and the combinations window. It then records its own number in m_CurStepNum, which the
 * navigation handlers use to choose the next step. Steps from 16 onward play two scripted hands
 * through DoGameActionCoroutine, which moves chips and sets status strings. Some steps start the
 * following step themselves, so several steps run in a row with no click.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class PokerTutorial : PokerBase
{
	/// <summary>
	/// The balloon grows or shrinks by this many units spread over BALLON_ANIM_FRAMES_COUNT frames,
	/// so each frame changes its width by 100 / 15 ≈ 6.67. The same frame count also sets the
	/// length of the fade loops in Step32.
	/// </summary>
	private const float BALLOON_ANIM_WIDTH_DIFF = 100.0f;
    private const int BALLON_ANIM_FRAMES_COUNT = 15;
	/// <summary>
	/// Used both as the end value of the animated raise slider and as the chips the player adds
	/// when raising in Step32, and again as the amount the John seat calls in Step33.
	/// </summary>
	private const float RAISE_AMOUNT = 50.0f;

    /// <summary>
    /// Set only at the end of Initialize; the navigation and button-state helpers return early
    /// until then, because m_Balloon and the other UI would not exist yet.
    /// </summary>
    private bool m_Initialized;
    private UIFinger m_Finger;
    private UINode m_DealerChip;
    private UINode m_CardCombinationsWindow;
    private UIImage m_TutorialGirl;
    private UIPokerActionInfoBar m_ActionsBar;
    /// <summary>
    /// Dealer chip positions computed once in CreateCommonUI; Step16 puts the chip at the self
    /// position and Step36 animates it to the John position.
    /// </summary>
    private Rect m_DealerRectSelf;
    private Rect m_DealerRectJohn;
    private GUIPokerTutorialBalloon m_Balloon;
    private UICardCombinations m_CardCombinations;
    private UIRaiseBet m_RaiseControl;
    private UIBoardCards m_BoardCards;

	private UIPokerPlace m_PlaceSelf;
	private UIPokerPlace m_PlaceJohn;
    private UIPokerPlace m_PlaceSmith;

    private GUIPlayerViewPortraitPoker m_PlayerViewSelf;
	private GUIPlayerViewPortraitPoker m_PlayerViewJohn;
	private GUIPlayerViewPortraitPoker m_PlayerViewSmith;

	/// <summary>
	/// Number of the last step that finished its setup. It starts at 0, so the first next click
	/// started by Initialize runs Step1. Every step assigns it near its end, after its animations.
	/// </summary>
	private int m_CurStepNum;

	/// ////////////////////////////////// static methods

	/** static */
	public static PokerTutorial Instantiate(bool _Switch = true, MultiviewSlot _Slot = default(MultiviewSlot))
	{
        // A null value is taken to mean the flag was never set, so opening the tutorial marks the
        // account as a poker novice; an existing true or false is left as it is.
        if (Account.instance.PokerNovice == null)
        {
            Account.instance.PokerNovice = true;
        }

        // With multiview on, an open tutorial is brought to front instead of creating a second
        // one. In modes other than Mode2, any open non-tournament Poker table blocks the tutorial
        // with an error dialog. In Mode2 only a view in the requested slot does.
        if (Account.instance.EnableMultiview && TableManager.instance.HasTableView(null))
        {
            foreach (MultiviewNode node in MultiviewManager.instance.Views)
            {
                if (node is PokerTutorial)
                {
                    MultiviewManager.instance.SwitchToView(node.Slot);
                    return null;
                }
                else if (node.IsNotNULL())
                {
                    if ((node is Poker && !(node as Poker).Session.Tournament && AppConfig.MULTIVIEW_MODE != Project.MultiviewMode.Mode2) ||
                        (AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode2 && _Slot == node.Slot))
                    {
                        MultiviewManager.instance.SwitchToView(node.Slot);
                        UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_TUTORIAL_ALREADY_TABLE"), true, UIDialog.BehaviourType.HideIfHidden);
                        StatisticManager.LogErrorMessage("ERROR_TUTORIAL_ALREADY_TABLE");
                        return null;
                    }
                }
            }
        }

        // Mode2 slot choice: an explicit non-default _Slot wins; otherwise BottomRight is used
        // unless it already holds a Poker view, in which case BottomLeft is used if free, and if
        // both hold Poker views an error is shown and null is returned. Modes other than Mode2
        // always use BottomRight.
        MultiviewSlot slot = MultiviewSlot.BottomRight;
        if (AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode2)
        {
            if (_Slot != default(MultiviewSlot))
            {
                slot = _Slot;
            }
            else if (MultiviewManager.instance.GetViewInSlot(MultiviewSlot.BottomRight) is Poker && !(MultiviewManager.instance.GetViewInSlot(MultiviewSlot.BottomLeft) is Poker))
            {
                slot = MultiviewSlot.BottomLeft;
            }
            else if (MultiviewManager.instance.GetViewInSlot(MultiviewSlot.BottomRight) is Poker && MultiviewManager.instance.GetViewInSlot(MultiviewSlot.BottomLeft) is Poker)
            {
                UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_TUTORIAL_ALREADY_TABLE"), true, UIDialog.BehaviourType.HideIfHidden);
                StatisticManager.LogErrorMessage("ERROR_TUTORIAL_ALREADY_TABLE");
                return null;
            }
        }

        // The view is created and attached first and only then initialized, so Initialize can use
        // the view's roots and RectInLCS.
        PokerTutorial pokerTutorial = MenuUtils.CreateAndAttachView<PokerTutorial>(slot, _Switch);

        pokerTutorial.Initialize();

        return pokerTutorial;
    }
 
	public void Initialize()
    {
		// A single local session stands in for the network session, so the table runs entirely
		// from the step scripts.
		Session = Session.CreateSingle();

        InitializePoker(false);

		m_PokerScreenPanel = GUIPokerControlBar.Create(m_RootForScreenPanel, RectInLCS, this);
		// The control bar is shown but does not react to input; the tutorial drives its buttons
		// through the finger animations instead.
		m_PokerScreenPanel.IgnoreEvents = true;

		if (AppConfig.IS_HD)
        {
			GUIPokerScreen.Instantiate(m_RootForScreen, this);
			GUIPokerMenu.Instantiate(m_RootForMenu, m_RootForMenu.RectInLCS, this, MenuButtonConfigs);
		}
		else
		{
			GUIPokerTutorialScreenSD.Instantiate(this, CloseTutorial);
		}

        UIStyle tutorialGirlStyle = UIRender.GetStyle("tutorial_girl");
        Rect rect;
        if (AppConfig.IS_HD)
        {
            // HD places the girl at the left edge, 88 units up from the bottom plus a 36-unit
            // adjustment. With the later 34-unit shift, a 768-high view and a 300-high sprite give
            // y = 768 - 88 - 300 + 36 - 34 = 382.
            rect = new Rect(RectInLCS.x, RectInLCS.height - 88 - tutorialGirlStyle.SpriteSize.height + 34 + 2, tutorialGirlStyle.SpriteSize.width, tutorialGirlStyle.SpriteSize.height);
        }
        else
        {
            // SD right-aligns the girl and places her above the SD control bar; after the shift
            // below, the net offset is +19 over the panel top.
            rect = new Rect(RectInLCS.width - tutorialGirlStyle.SpriteSize.width, RectInLCS.height - GUIPokerControlBarSD.PANEL_HEIGHT - tutorialGirlStyle.SpriteSize.height + 19 + 34, tutorialGirlStyle.SpriteSize.width, tutorialGirlStyle.SpriteSize.height);
        }
        // Applied to both layouts, which cancels the +34 added inside each formula.
        rect.y -= 34;
        m_TutorialGirl = UIImage.Create(this, "TutorialGirl", rect, tutorialGirlStyle);

        // The balloon gets the navigation handlers as callbacks; the last flag enables the SD
        // variant when the build is not HD.
        m_Balloon = GUIPokerTutorialBalloon.Instantiate(this, OnBackButtonClick, OnNextButtonClick, false, !AppConfig.IS_HD);

		ScreenMode = PokerBase.ScreenModeType.DownRight;

        m_ActionsBar = UIPokerActionInfoBar.Instantiate(m_RootForBoard);
        m_ActionsBar.Hide();

        m_BoardCards = UIBoardCards.Create(m_RootForBoardCards, this, new Vector2(AppConfig.IS_HD ? -212.0f : -172.0f, -45.0f));
		// Must be set before the first OnNextButtonClick, which returns at once while the flag is
		// false.
		m_Initialized = true;
		// m_CurStepNum is still 0 here, so this starts Step1.
		OnNextButtonClick();
	}
			
	protected override void LoadMessage()
	{
	}

	public override bool EnableMiscButtons
	{
		get { return false; }
	}

	protected override void ReturnFromTable()
	{
		if (Account.instance.EnableMultiview)
		{
			// The slot is captured before new views are created, since creating them can change
			// what occupies slots.
			MultiviewSlot slot = Slot;
			if (!AppConfig.IS_HD)
			{
				// SD opens the poker lobby; HD calls the static Instantiate of this class again
				// without switching. In both cases Mode2 targets this view's own slot and other
				// modes target all slots.
				MenuLobby.Instantiate(null, GameID.POKER, false, (AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode2 ? Slot : MultiviewSlot.All));
			}
			else
			{
			    Instantiate(false, (AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode2 ? Slot : MultiviewSlot.All));
			}

            // In Mode2, if nothing ended up in the freed slot, the tournaments menu fills it.
            if (AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode2 && MultiviewManager.instance.GetViewInSlot(slot).IsNULL())
            {
                MenuTournaments.Instantiate(false, slot);
            }

            if (Slot == MultiviewSlot.TopLeft)
			{
				MenuMain.Instantiate(false);
			}
		}
		
		// The base return runs after the replacement views exist.
		base.ReturnFromTable();
    }


	protected override void CreateCommonUI()
	{
		base.CreateCommonUI();

        UIStyle dealerChipStyle = UIRender.GetStyle("dealer_chip");
		// The self chip sits left of the self seat, one sprite width plus 15 units from it and 5
		// units above its top. This needs m_PlaceSelf and m_PlaceJohn to be assigned already.
		m_DealerRectSelf = new Rect(	m_PlaceSelf.Rect.x - dealerChipStyle.GetSpriteSize().width - 15,
                                        m_PlaceSelf.Rect.y - 5,
                                        dealerChipStyle.SpriteSize.width,
                                        dealerChipStyle.SpriteSize.height);

        // The John chip straddles the right edge of the John seat (half a sprite width inside,
        // plus 5) and sits one default portrait height below the seat's top.
        m_DealerRectJohn = new Rect(m_PlaceJohn.Rect.xMax - 0.5f * dealerChipStyle.GetSpriteSize().width + 5,
                                    m_PlaceJohn.Rect.y + GUIPlayerViewPortrait.DEFAULT_HEIGHT,
                                    dealerChipStyle.SpriteSize.width,
                                    dealerChipStyle.SpriteSize.height);

        // A single chip node is reused for both dealers; only its Rect changes.
        m_DealerChip = UIImage.Create(m_RootForBoard, "DealerChip", m_DealerRectSelf, dealerChipStyle);
	}
	
	protected override void CreateAndInitPokerPlaces()
	{
		// Only three of the default positions are used. Positions 0 and 8 are moved to the same
		// height, -410, with different x values for HD and SD.
		var placePositions = DefaultPositions;
        placePositions[0].Position = new Vector2(AppConfig.IS_HD ? 50 : 20, -410);
        placePositions[8].Position = new Vector2(AppConfig.IS_HD ? -290 : -230, -410);

		// The ids array lists the three seats in use; the index argument passed with it is 0 for
		// Smith, 1 for self and 2 for John.
		int[] ids = {0, 4, 8};
		m_PlaceSmith = placePositions[0].CreatePlace(m_RootForPokerPlaces, ids, 0, this);
		m_PlaceSelf = placePositions[4].CreatePlace(m_RootForPokerPlaces, ids, 1, this);
        m_PlaceJohn = placePositions[8].CreatePlace(m_RootForPokerPlaces, ids, 2, this);						

		m_PlaceSmith.ShowChair();
		m_PlaceSelf.ShowChair();
		m_PlaceJohn.ShowChair();
	}

	private void OnBackButtonClick()
    {
		if (!m_Initialized)
			return;

		// By default, back goes one step earlier. Any step of the first hand (16–35) jumps back to
		// Step16, which resets and redeals the hand. Anything past 35 jumps back to Step35. For
		// example, at step 20 back runs Step16, at step 40 it runs Step35, and at step 10 it runs
		// Step9.
		int nextStepNum = m_CurStepNum - 1;

		if (m_CurStepNum >= 16 && m_CurStepNum <= 35)
        {
			nextStepNum = 16;
		}
        else if (m_CurStepNum > 35)
        {
			nextStepNum = 35;
		}

		// At step 1 the computed step is 0, which has no coroutine, so the click is logged and
		// ignored.
		if (nextStepNum <= 0) {
			Print.LogError(string.Format("Invalid nextStepNum={0}. Should be greater than 0.", nextStepNum));
			return;
		}

		string stepMethodName = GetStepCoroutineName(nextStepNum);
        // The string overload of StartCoroutine passes a single argument, which becomes the step's
        // _IsForward; false lets a step undo what the later step had shown.
        StartCoroutine(stepMethodName, false);
	}

	private void OnNextButtonClick()
    {
		if (!m_Initialized)
			return;

		// Next always goes to the following number, which must have a matching StepN method.
		int nextStepNum = m_CurStepNum + 1;
		string stepMethodName = GetStepCoroutineName(nextStepNum);
        StartCoroutine(stepMethodName, true);
	}

	private string GetStepCoroutineName(int _StepNum)
    {
		// Builds the method name for a step number, e.g. 17 becomes "Step17".
		string name = string.Format("Step{0}", _StepNum);
		return name;
	}

	private void CreateSelfPlayerView()
    {
		// Creates the view only once; later calls leave the existing view and its player as they
		// are. Step13 and Step14 toggle the same object with SetActive.
		if (m_PlayerViewSelf.IsNULL())
        {
			PlayerTutorialPoker playerSelf = Utility.CreateObject<PlayerTutorialPoker>(transform, "SelfPlayer");
			// The self seat shows the account's real amount, avatar, id and nick, with DAmount
			// fixed at 200.
			PlayerInfo playerSelfInfo = new PokerPlayerInfo
            {
				Amount = Account.instance.Info.RealAmount,
				Avatar = Account.instance.Info.Avatar,
				DAmount = 200,
				ID = Account.instance.ID,
				Nick = Account.instance.Info.Nick
			};

			playerSelf.Initialize(this, playerSelfInfo, true);
			m_PlayerViewSelf = GUIPlayerViewPortraitPoker.Instantiate(m_RootForBoard, this, m_PlaceSelf, playerSelf);
		}
	}

	private void CreateJohnPlayerView()
    {
		if (m_PlayerViewJohn.IsNULL())
        {
			PlayerTutorialPoker playerJohn = Utility.CreateObject<PlayerTutorialPoker>(transform, "JohnPlayer");
			// Scripted opponents have no avatar and use ulong.MaxValue as their id.
			PlayerInfo playerJohnInfo = new PokerPlayerInfo
            {
				Avatar = string.Empty,
				DAmount = 200,
				ID = ulong.MaxValue,
				Nick = "John"
			};

			playerJohn.Initialize(this, playerJohnInfo, true);
			m_PlayerViewJohn = GUIPlayerViewPortraitPoker.Instantiate(m_RootForBoard, this, m_PlaceJohn, playerJohn);
		}
	}

	private void CreateSmithPlayerView()
    {
		if (m_PlayerViewSmith.IsNULL())
        {
			PlayerTutorialPoker playerSmith = Utility.CreateObject<PlayerTutorialPoker>(transform, "SmithPlayer");
			PlayerInfo playerSmithInfo = new PokerPlayerInfo
            {
				Avatar = string.Empty,
				DAmount = 200,
				ID = ulong.MaxValue,
				Nick = "Smith"
			};

			playerSmith.Initialize(this, playerSmithInfo, true);
			m_PlayerViewSmith = GUIPlayerViewPortraitPoker.Instantiate(m_RootForBoard, this, m_PlaceSmith, playerSmith);
		}
	}
	
    /// <summary>
    /// Enables buttons "<-" & "->".
    /// </summary>
	private void EnableNavButtons()
    {
        // The guard avoids touching m_Balloon before Initialize has created it.
        if (!m_Initialized)
            return;

		m_Balloon.SetBackButtonState(true);
		m_Balloon.SetNextButtonState(true);
	}

    /// <summary>
    /// Disables buttons "<-" & "->".
    /// </summary>
	private void DisableNavButtons()
    {
        if (!m_Initialized)
            return;

		m_Balloon.SetBackButtonState(false);
		m_Balloon.SetNextButtonState(false);
	}

	private void ResetTable()
    {
		// Clears seat views, board cards, the combination label and highlights, and the actions
		// bar, so Step16 and Step35 can replay a hand from the same start. It needs all three
		// player views and m_CardCombinations to exist, which Step3, Step14 and Step15 ensure.
		m_PlayerViewSelf.ResetToDefaultState();
		m_PlayerViewJohn.ResetToDefaultState();
		m_PlayerViewSmith.ResetToDefaultState();

		m_BoardCards.DeleteAllCards(true);

		m_CardCombinationLabel.Hide();
		m_CardCombinations.RevertToNormalState();

		m_ActionsBar.Hide();
		
		// Clears dimming left by a finished hand (Step34 and Step41 dim some board cards) on any
		// cards still in the list.
		foreach (UIPokerCard card in m_BoardCards.Cards)
        {
			card.DisableDim();
		}
	}

    private enum GameAction
    {
        SmallBlind,
        BigBlind,
        Fold,
        Check,
        Bet,
        Call,
        Raise
    }


    /// <summary>
    /// Plays one scripted action for a seat: optionally shows the turn timer for a second, then
    /// updates the player's state string, stake and money and plays a sound. Blinds set the stake
    /// to _Amount. Call and Raise add _Amount to the stake, so the amount passed is the extra
    /// chips, not the new total. Fold dims the seat and hides its cards. Check changes only the
    /// state string, and Bet changes nothing.
    /// </summary>
    private IEnumerator DoGameActionCoroutine(GUIPlayerViewPortraitPoker _PlayerView, GameAction _Action, float _Amount, bool _WithTimeout = true)
    {
        PlayerPoker player = (PlayerPoker) _PlayerView.Player;

        // Steps pass false for the player's own moves, which already ran a finger animation, so
        // they apply at once.
        if (_WithTimeout)
        {
			const int SERVER_TIMEOUT = 60;
			
			_PlayerView.StartTimeout(SERVER_TIMEOUT);
			yield return new WaitForSeconds(1.0f); // needed because server timeout is 60s but to our Timeout would be started at this time (we need additional 1s for server-client communication)
		}
		
		// Ends any timer, including one started by an earlier step with StartTimeout(300).
		_PlayerView.EndTimeout();

        switch (_Action)
        {
            case GameAction.SmallBlind:
                player.State = "POKER_PLAYER_SMALL_BLIND";
                // Example from Step16: a small blind of 10 on 200 money leaves stake 10 and money
                // 190.
                player.Stake = _Amount;
                player.Money -= _Amount;
                _PlayerView.SetStake(player.Stake, false);
                SoundStore.PlaySfx2D("PostBet");
                break;

            case GameAction.BigBlind:
                player.State = "POKER_PLAYER_BIG_BLIND";
                player.Stake = _Amount;
                player.Money -= _Amount;
                _PlayerView.SetStake(player.Stake, false);
                SoundStore.PlaySfx2D("PostBet");
                break;

            case GameAction.Fold:
                player.State = "POKER_PLAYER_FOLD";
                _PlayerView.ShowDim();
                _PlayerView.HidePocketCards(true);
                SoundStore.PlaySfx2D("PostFold");
                break;

            case GameAction.Check:
                player.State = "POKER_PLAYER_CHECK";
                SoundStore.PlaySfx2D("PlayerCheck");
                break;

            case GameAction.Bet:
                break;

            case GameAction.Call:
                player.State = "POKER_PLAYER_CALL";
                // Example: John's stake of 20 after calling 20 becomes 60 after his raise of 40 in
                // Step26, and his money drops by 40.
                player.Stake += _Amount;
                player.Money -= _Amount;
                _PlayerView.SetStake(player.Stake, false);
                SoundStore.PlaySfx2D("PostBet");
                break;

            case GameAction.Raise:
                player.State = "POKER_PLAYER_RAISE";
                player.Stake += _Amount;
                player.Money -= _Amount;
                _PlayerView.SetStake(player.Stake, false);
                SoundStore.PlaySfx2D("PostRaise");
                break;
        }
    }

	protected override List<UIMenu.ButtonConfig> MenuButtonConfigs
	{
		get
		{
			List<UIMenu.ButtonConfig> configs = new List<UIMenu.ButtonConfig>();
			// Leave appears only outside multiview; it logs the step reached before the usual quit
			// dialog.
			if (!Account.instance.EnableMultiview)
			{
                configs.Add(new UIMenu.ButtonConfig("GAME_MENU_LEAVE", () => { CloseTutorial(); QuitToMenu(false, false, "DIALOG_LEAVE_TABLE_TITLE", "DIALOG_LEAVE_TABLE_TEXT"); }));
            }

			// Stand up and sit out are listed with no action and a callback that always returns
			// false.
			configs.Add(new UIMenu.ButtonConfig("GAME_MENU_STANDUP", null, () => false));
			configs.Add(new UIMenu.ButtonConfig("GAME_MENU_SIT_OUT", null, () => false));
			return configs;
		}
	}

	private void SetTutorialGirlAlpha(float _Alpha)
    {
		// The null check lets the fades in Step32 run even if the girl image is absent.
		if (m_TutorialGirl.IsNotNULL())
        {
			m_TutorialGirl.SetAlpha(_Alpha);
		}
	}

	private void CloseTutorial()
    {
		// Records m_CurStepNum, i.e. how far the player got, when the tutorial is left or closed.
		StatisticManager.LogPokerTutorialFinished(m_CurStepNum);
	}

    public override bool IsTutorial
    {
        get { return true; }
    }

	/// ////////////////////////////////// steps

    /**
     * Player tap "continue".
     */
    private IEnumerator Step1(bool _IsForward)
    {
        // All three chairs are shown as empty seats at the start; Step14 and Step15 replace them
        // with player views.
        m_PlaceSelf.ShowChair();
        m_PlaceJohn.ShowChair();
		m_PlaceSmith.ShowChair();

        m_Balloon.SetTipText(Utility.StringFormat(Language.Get("POKER_TUTORIAL_TIP_1"), Language.Get(AppConfig.TUTORIAL_NAME)));
		// Back is off only here, since there is no earlier step.
		m_Balloon.SetBackButtonState(false);
		m_Balloon.SetNextButtonState(true);

		m_CurStepNum = 1;

        yield return null;
    }   

    /// <summary>
    /// Allows player to continue tutorial (<-, -> buttons).
    /// </summary>
    private IEnumerator Step2(bool _IsForward)
    {
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_2"));
		EnableNavButtons();

        m_CurStepNum = 2;

        yield return null;
    }

    private IEnumerator Step3(bool _IsForward)
    {
        // The combinations window is built once, the first time Step3 runs. The factory callback
        // assigns m_CardCombinations, which Step4 onward and ResetTable rely on.
        if (m_CardCombinationsWindow.IsNULL())
        {
            Rect combinationPanelRect = RectInLCS;

            if (AppConfig.IS_HD)
            {
                // HD takes the rect of the combinations panel button in the current screen mode;
                // if there is none, the whole view rect stays as the fallback.
                Rect? maybeRect = ScreenAnimator.ButtonCurrentModeRect(GUIPokerScreenAnimatorHD.ButtonType.CombinationPanel);
                if (maybeRect != null)
                {
                    combinationPanelRect = maybeRect.Value;
                }
                else
                {
                    Print.LogError("No rect for combinations panel found!");
                }
            }
            else
            {
                combinationPanelRect = new Rect(10, 8, 300, 568);
            }

            m_CardCombinationsWindow = UIWindowFrame.Create(
                this,
                "CombinationsWindow",
                combinationPanelRect,
                (UINode _Frame, Rect _FrameRect) =>
                {
                    m_CardCombinations = UICardCombinations.Create(_Frame, _FrameRect);
                    return m_CardCombinations.Rect;
                }, null
            );
        }

		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_3"));
		EnableNavButtons();

        // Clears any highlight, so going back from Step4 leaves no combination marked.
        m_CardCombinations.RevertToNormalState();

        m_CurStepNum = 3;
        yield return null;
    }

    private IEnumerator Step4(bool _IsForward)
    {
        m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_4"));
		EnableNavButtons();

        // Steps 4 to 12 each highlight one hand ranking, from high card up to straight flush.
        m_CardCombinations.HighlightCombination(CardCombination.HighCard);

        m_CurStepNum = 4;
        yield return null;
	}
	
	private IEnumerator Step5(bool _IsForward)
    {
        m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_5"));
		EnableNavButtons();

        m_CardCombinations.HighlightCombination(CardCombination.Pair);

        m_CurStepNum = 5;
        yield return null;
	}

	private IEnumerator Step6(bool _IsForward)
    {
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_6"));
		EnableNavButtons();

		m_CardCombinations.HighlightCombination(CardCombination.TwoPairs);

        m_CurStepNum = 6;
        yield return null;
	}

    private IEnumerator Step7(bool _IsForward)
    {
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_7"));
		EnableNavButtons();

		m_CardCombinations.HighlightCombination(CardCombination.ThreeOfKind);

        m_CurStepNum = 7;
        yield return null;
    }

    private IEnumerator Step8(bool _IsForward)
    {
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_8"));
		EnableNavButtons();

        m_CardCombinations.HighlightCombination(CardCombination.Straight);

        m_CurStepNum = 8;
        yield return null;
    }

	private IEnumerator Step9(bool _IsForward)
    {
        m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_9"));
		EnableNavButtons();

        m_CardCombinations.HighlightCombination(CardCombination.Flush);

        m_CurStepNum = 9;
		yield return null;
	}

	private IEnumerator Step10(bool _IsForward)
    {
        m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_10"));
		EnableNavButtons();

        m_CardCombinations.HighlightCombination(CardCombination.FullHouse);

        m_CurStepNum = 10;
        yield return null;
	}

    private IEnumerator Step11(bool _IsForward)
    {
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_11"));
		EnableNavButtons();

		m_CardCombinations.HighlightCombination(CardCombination.FourOfKind);

        m_CurStepNum = 11;
        yield return null;
    }
	
	private IEnumerator Step12(bool _IsForward)
    {
        m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_12"));
		EnableNavButtons();

        m_CardCombinations.HighlightCombination(CardCombination.StraightFlush);

        m_CurStepNum = 12;
		yield return null;
	}
	
    private IEnumerator Step13(bool _IsForward)
    {
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_13"));
		EnableNavButtons();

        // Going back from Step14 hides the self view and shows the empty chair again.
        if (m_PlayerViewSelf.IsNotNULL())
        {
			m_PlayerViewSelf.gameObject.SetActive(false);
        }

		m_PlaceSelf.ShowChair();
        m_CardCombinations.RevertToNormalState();

        m_CurStepNum = 13;
        yield return null;
    }

	private IEnumerator Step14(bool _IsForward)
    {
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_14"));
		EnableNavButtons();

		// The self view is created on the first forward visit and reused afterwards.
		if (m_PlayerViewSelf.IsNULL())
        {
			CreateSelfPlayerView();
		}

		m_PlayerViewSelf.gameObject.SetActive(true);
		m_PlaceSelf.HideChair();

        if (AppConfig.IS_HD)
        {
            // The join message is added to the chat only in HD, stamped with the current time as
            // hours and minutes.
            string playerJoined = Utility.StringFormat(Language.Get("POKER_CHAT_PLAYER_ENTERED_GAME"), DateTime.Now.ToString("HH:mm"), m_PlayerViewSelf.Player.Info.Nick);
            AddChatText(new ChatText { Text = playerJoined, Date = DateTime.Now });
        }

		// Reached by going back from Step15: this hides the opponents Step15 showed and widens the
		// balloon again. Nav buttons stay disabled until the animation ends so a click cannot
		// start a step mid-animation.
		if (!_IsForward)
        {
			DisableNavButtons();

			if (m_PlayerViewJohn.IsNotNULL())
            {
				m_PlayerViewJohn.gameObject.SetActive(false);
			}
			if (m_PlayerViewSmith.IsNotNULL())
            {
				m_PlayerViewSmith.gameObject.SetActive(false);
			}

			m_PlaceJohn.ShowChair();
	        m_PlaceSmith.ShowChair();


            for (int i = 0; i < BALLON_ANIM_FRAMES_COUNT; i++)
            {
				// Each frame adds 100/15 to the width; in SD the x also moves left by the same
				// amount, so the right edge stays fixed, while in HD the balloon grows to the
				// right.
				m_Balloon.Rect = new Rect(m_Balloon.Rect.x - (AppConfig.IS_HD ? 0.0f : BALLOON_ANIM_WIDTH_DIFF / BALLON_ANIM_FRAMES_COUNT), m_Balloon.Rect.y, m_Balloon.Rect.width + BALLOON_ANIM_WIDTH_DIFF / BALLON_ANIM_FRAMES_COUNT, m_Balloon.Rect.height);

				yield return new WaitForEndOfFrame();
			}

			EnableNavButtons();
		}

		m_CurStepNum = 14;
		yield return null;
    }

    private IEnumerator Step15(bool _IsForward)
    {
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_15"));
		// Only the forward path seats the opponents and narrows the balloon by the full 100 units,
		// the reverse of Step14's backward animation.
		if (_IsForward) {
			DisableNavButtons();

			if (m_PlayerViewJohn.IsNULL())
            {
				CreateJohnPlayerView();
			}
			if (m_PlayerViewSmith.IsNULL())
            {
				CreateSmithPlayerView();
			}

			m_PlayerViewJohn.gameObject.SetActive(true);
			m_PlayerViewSmith.gameObject.SetActive(true);

			m_PlaceJohn.HideChair();
			m_PlaceSmith.HideChair();

            if (AppConfig.IS_HD)
            {
                string johnJoined = Utility.StringFormat(Language.Get("POKER_CHAT_PLAYER_ENTERED_GAME"), DateTime.Now.ToString("HH:mm"), m_PlayerViewJohn.Player.Info.Nick);
                AddChatText(new ChatText { Text = johnJoined, Date = DateTime.Now });

                string smithJoined = Utility.StringFormat(Language.Get("POKER_CHAT_PLAYER_ENTERED_GAME"), DateTime.Now.ToString("HH:mm"), m_PlayerViewSmith.Player.Info.Nick);
                AddChatText(new ChatText { Text = smithJoined, Date = DateTime.Now });
            }
		

            for (int i = 0; i < BALLON_ANIM_FRAMES_COUNT; i++) {
				m_Balloon.Rect = new Rect(m_Balloon.Rect.x + (AppConfig.IS_HD ? 0.0f : BALLOON_ANIM_WIDTH_DIFF / BALLON_ANIM_FRAMES_COUNT), m_Balloon.Rect.y, m_Balloon.Rect.width - BALLOON_ANIM_WIDTH_DIFF / BALLON_ANIM_FRAMES_COUNT, m_Balloon.Rect.height);

				yield return new WaitForEndOfFrame();
			}

			EnableNavButtons();
		}

        // The constant equals 15, so the recorded step number matches this step.
        m_CurStepNum = BALLON_ANIM_FRAMES_COUNT;
        yield return null;
    }
	
	private IEnumerator Step16(bool _IsForward)
    {
		// First step of the scripted hand: the table is reset, self is dealer, and all stacks are
		// set to 200 before the blinds.
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_16"));
		DisableNavButtons();

		ResetTable();
		
		m_DealerChip.Rect = m_DealerRectSelf;

		PlayerPoker playerSelf = (PlayerPoker) m_PlayerViewSelf.Player;
		PlayerPoker playerJohn = (PlayerPoker) m_PlayerViewJohn.Player;
        PlayerPoker playerSmith = (PlayerPoker) m_PlayerViewSmith.Player;

        // Stacks are assigned directly so replaying this step from Back always starts from 200
        // each.
        playerJohn.Money = playerSmith.Money = playerSelf.Money = 200.0f;

		// John posts 10 and Smith posts 20, each with the one-second timer shown first; nav
		// buttons stay disabled until both are done.
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewJohn, GameAction.SmallBlind, 10.0f));
        yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewSmith, GameAction.BigBlind, 20.0f));

		EnableNavButtons();

        m_CurStepNum = 16;
        yield return null;
    }
	
	private IEnumerator Step17(bool _IsForward)
    {
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_17"));
		if (_IsForward) {
			DisableNavButtons();

			m_PlayerViewJohn.DealPocketCards(true);
			yield return new WaitForSeconds(1.5f);

	        m_PlayerViewSmith.DealPocketCards(true);
			yield return new WaitForSeconds(1.5f);

	        // Self receives the jack and king of clubs; later steps build a pair of jacks and then
	        // a club flush from these cards.
	        m_PlayerViewSelf.DealPlayerCards(new CardInfo[]
            {
				new CardInfo(CardSuite.Clubs, CardValue.Jack),
				new CardInfo(CardSuite.Clubs, CardValue.King)
	        }, true);
			yield return new WaitForSeconds(1.5f);


			// The 300-unit timer simulates the player's turn and keeps running until
			// DoGameActionCoroutine ends it on the player's move.
			SoundStore.PlaySfx2D("PlayerTurn", -1.0f, true);
			m_PlayerViewSelf.StartTimeout(300);

			m_ActionsBar.RecalculateText(false,20,40);
			m_ActionsBar.Show();
			// SD has a separate actions panel that must be opened before the instant action
			// buttons are shown.
			if (!AppConfig.IS_HD)
                ((GUIPokerControlBarSD) m_PokerScreenPanel).ShowActionsPanel();
			
			// Call 20 and raise 40 match the 20 big blind the player faces; the same numbers go to
			// the actions bar.
			PlayerStakeEventArgsPrivate args = new PlayerStakeEventArgsPrivate
            {
				Bet = 0,
				Call = 20,
				Check = false,
				Max = 100,
				Raise = 40
			};

			m_PokerScreenPanel.ShowInstantActionsButtons(args);
			
			yield return new WaitForSeconds(0.3f);
			
			EnableNavButtons();
		}

        m_CurStepNum = 17;
        yield return null;
    }

	private IEnumerator Step18(bool _IsForward)
    {
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_18"));
		EnableNavButtons();

        m_CurStepNum = 18;
        yield return null;
    }
	
    private IEnumerator Step19(bool _IsForward)
    {
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_19"));
		DisableNavButtons();

		// The finger is created on first use here; Step23, Step29, Step32, Step39 and Step41 use
		// it without a null check.
		if (m_Finger.IsNULL())
        {
			m_Finger = UIFinger.Instantiate(this);
		}

        Rect callButtonRect = m_PokerScreenPanel.ButtonCall.RectInWCS;
		// The finger's tap on Call finishes before the buttons hide and the call is applied.
		yield return StartCoroutine(m_Finger.MoveTouchRemove(callButtonRect.center, 1.0f));
		
		m_PokerScreenPanel.HideInstantActionsButtons();
		m_ActionsBar.Hide();
		
		// Self calls 20 on a stake of 0, ending with stake 20 and money 180.
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewSelf, GameAction.Call, 20, false));
		
		m_PlayerViewJohn.StartTimeout(300);
			
		EnableNavButtons();
		
        m_CurStepNum = 19;
        yield return null;
    }
	
	private IEnumerator Step20(bool _IsForward)
    {
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_20"));
		DisableNavButtons();

		// John completes his small blind by adding 10 to reach 20, then Smith checks, closing
		// pre-flop.
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewJohn, GameAction.Call, 10, false));
		yield return new WaitForSeconds(0.5f);
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewSmith, GameAction.Check, 0));
	
		EnableNavButtons();

        m_CurStepNum = 20;
        yield return null;
    }
	

	private IEnumerator Step21(bool _IsForward)
    {

		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_21"));
		DisableNavButtons();

		PlayerPoker playerSelf = (PlayerPoker) m_PlayerViewSelf.Player;
		PlayerPoker playerJohn = (PlayerPoker) m_PlayerViewJohn.Player;
        PlayerPoker playerSmith = (PlayerPoker) m_PlayerViewSmith.Player;

        // State strings are cleared at each new street so seats stop showing the last action.
        playerSelf.State = playerJohn.State = playerSmith.State = string.Empty;
		
		// Flop: jack of diamonds, nine of clubs and two of clubs.
		List<CardInfo> flopCards = new List<CardInfo>
        {
			new CardInfo(CardSuite.Diamonds, CardValue.Jack),
			new CardInfo(CardSuite.Clubs, CardValue.Nine),
			new CardInfo(CardSuite.Clubs, CardValue.Two)
		};

		// Highlights are reset before the board is rebuilt, so none carry over when this step is
		// replayed.
		m_BoardCards.ResetCardsHighlight();
		m_BoardCards.DeleteAllCards(false);
		m_BoardCards.CreateCards(flopCards.ToArray());
		yield return new WaitForSeconds(0.9f);

		SoundStore.PlaySfx2D("PlayerTurn", -1.0f, true);
		m_PlayerViewSelf.StartTimeout(300);

		PlayerStakeEventArgsPrivate args = new PlayerStakeEventArgsPrivate
        {
			Bet = 0,
			Call = 0,
			Check = true,
			Max = 100,
			Raise = 20
		};
		m_PokerScreenPanel.ShowInstantActionsButtons(args);
		m_ActionsBar.RecalculateText(true,0,20);
		m_ActionsBar.Show();
		EnableNavButtons();

        m_CurStepNum = 21;
        yield return null;
    }
	
	private IEnumerator Step22(bool _IsForward)
    {
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_22"));
		DisableNavButtons();
		
		// Board card 0 (jack of diamonds) and player card 0 (jack of clubs) are highlighted as the
		// pair of jacks.
		m_CardCombinationLabel.Show(CardCombination.Pair);
		m_CardCombinations.HighlightCombination(CardCombination.Pair);
		
		m_BoardCards.Cards[0].EnableHighlight();
		m_PlayerViewSelf.PlayerCards[0].EnableHighlight();

		yield return new WaitForSeconds(1.5f);
		
		EnableNavButtons();

        m_CurStepNum = 22;
        yield return null;
    }
	
	private IEnumerator Step23(bool _IsForward)
    {
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_23"));
		DisableNavButtons();

        Rect checkButtonRect = m_PokerScreenPanel.ButtonCheck.RectInWCS;
		// Same finger pattern as Step19, here on the Check button.
		yield return StartCoroutine(m_Finger.MoveTouchRemove(checkButtonRect.center, 1.0f));
		
		m_PokerScreenPanel.HideInstantActionsButtons();
		m_ActionsBar.Hide();
		
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewSelf, GameAction.Check, 0, false));
		
		m_PlayerViewJohn.StartTimeout(300);

		EnableNavButtons();

        m_CurStepNum = 23;
        yield return null;
    }
	
	private IEnumerator Step24(bool _IsForward)
    {
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_24"));
		DisableNavButtons();

        yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewJohn, GameAction.Check, 0, false));
		yield return new WaitForSeconds(0.5f);

        yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewSmith, GameAction.Check, 0));

        EnableNavButtons();

        m_CurStepNum = 24;
        yield return null;
    }
	
	private IEnumerator Step25(bool _IsForward)
    {
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_25"));
		DisableNavButtons();
		
		yield return new WaitForSeconds(1.0f);
		
		PlayerPoker playerSelf = (PlayerPoker) m_PlayerViewSelf.Player;
		PlayerPoker playerJohn = (PlayerPoker) m_PlayerViewJohn.Player;
        PlayerPoker playerSmith = (PlayerPoker) m_PlayerViewSmith.Player;

        playerSelf.State = playerJohn.State = playerSmith.State = string.Empty;

        CardInfo turnCard = new CardInfo(CardSuite.Spades, CardValue.Queen);
		// Turn: queen of spades placed in board slot 3.
		m_BoardCards.CreateCard(3, turnCard, 0.0f);

		yield return new WaitForSeconds(0.8f);
		
		m_PlayerViewJohn.StartTimeout(300);
		
		EnableNavButtons();

        m_CurStepNum = 25;
        yield return null;
    }
	
	private IEnumerator Step26(bool _IsForward)
    {
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_26"));
		DisableNavButtons();
		
		// John raises 40, going from stake 20 to 60, and Smith folds, so the player faces call 40
		// or raise 80.
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewJohn, GameAction.Raise, 40, false));
		
		yield return new WaitForSeconds(0.5f);

		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewSmith, GameAction.Fold, 0));
		
		SoundStore.PlaySfx2D("PlayerTurn", -1.0f, true);

		m_PlayerViewSelf.StartTimeout(300);

		PlayerStakeEventArgsPrivate args = new PlayerStakeEventArgsPrivate
        {
			Bet = 0,
			Call = 40,
			Check = false,
			Max = 100,
			Raise = 80
		};
		m_PokerScreenPanel.ShowInstantActionsButtons(args);
		m_ActionsBar.RecalculateText(false,40,80);
		m_ActionsBar.Show();

		yield return new WaitForSeconds(0.5f);
		
		EnableNavButtons();

        m_CurStepNum = 26;
        yield return null;
    }

    private IEnumerator Step27(bool _IsForward)
    {
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_27"));
		// Only the tip text changes; the nav buttons keep the enabled state that Step26 left.
		m_CurStepNum = 27;
		yield return null;
    }

	private IEnumerator Step28(bool _IsForward)
    {
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_28"));
		m_CurStepNum = 28;
		yield return null;
    }
	
	private IEnumerator Step29(bool _IsForward)
    {
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_29"));
		DisableNavButtons();

		yield return new WaitForSeconds(1.0f);

        Rect callButtonRect = m_PokerScreenPanel.ButtonCall.RectInWCS;
        yield return StartCoroutine(m_Finger.MoveTouchRemove(callButtonRect.center, 1.0f));
		
		m_PokerScreenPanel.HideInstantActionsButtons();
		m_ActionsBar.Hide();
		
		// Self calls 40, from stake 20 to 60, matching John.
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewSelf, GameAction.Call, 40, false));
		
		EnableNavButtons();
		
        m_CurStepNum = 29;
        yield return null;
    }
	
	private IEnumerator Step30(bool _IsForward)
    {
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_30"));
		DisableNavButtons();

		yield return new WaitForSeconds(1.0f);

		PlayerPoker playerSelf = (PlayerPoker) m_PlayerViewSelf.Player;
		PlayerPoker playerJohn = (PlayerPoker) m_PlayerViewJohn.Player;
        PlayerPoker playerSmith = (PlayerPoker) m_PlayerViewSmith.Player;

        playerSelf.State = playerJohn.State = playerSmith.State = string.Empty;

        CardInfo riverCard = new CardInfo(CardSuite.Clubs, CardValue.Five);
		// River: five of clubs in board slot 4, which completes the club flush.
		m_BoardCards.CreateCard(4, riverCard, 0.0f);
		yield return new WaitForSeconds(0.8f);

		SoundStore.PlaySfx2D("PlayerTurn", -1.0f, true);
		m_PlayerViewSelf.StartTimeout(300);


		PlayerStakeEventArgsPrivate args = new PlayerStakeEventArgsPrivate
        {
			Bet = 0,
			Call = 0,
			Check = true,
			Max = 100,
			Raise = 20
		};
		m_PokerScreenPanel.ShowInstantActionsButtons(args);
		m_ActionsBar.RecalculateText(true,0,20);
		m_ActionsBar.Show();

		yield return new WaitForSeconds(1.0f);
		EnableNavButtons();

        m_CurStepNum = 30;
        yield return null;

		// Runs one frame after this step records 30, so Step31 starts without a click.
		OnNextButtonClick();
    }

	private IEnumerator Step31(bool _IsForward)
    {
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_31"));
		DisableNavButtons();
		
		m_CardCombinationLabel.Show(CardCombination.Flush);
		m_CardCombinations.HighlightCombination(CardCombination.Flush);
		
		// The flush is shown as board cards 1, 2 and 4 (nine, two, five of clubs) plus player card
		// 1 (king of clubs). Player card 0, the jack of clubs highlighted in Step22, stays lit,
		// and the jack of diamonds is unlit.
		m_BoardCards.Cards[0].DisableHighlight();
		m_BoardCards.Cards[1].EnableHighlight();
		m_BoardCards.Cards[2].EnableHighlight();
		m_BoardCards.Cards[4].EnableHighlight();
		
		m_PlayerViewSelf.PlayerCards[1].EnableHighlight();

		yield return new WaitForSeconds(1.5f);
		
		EnableNavButtons();

        m_CurStepNum = 31;
        yield return null;
    }
	
	private IEnumerator Step32(bool _IsForward)
    {
        m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_32"));
		DisableNavButtons();

		yield return new WaitForSeconds(2.5f);
		
		if (AppConfig.IS_HD)
        {
            for (int i = 0; i < BALLON_ANIM_FRAMES_COUNT; i++)
            {
                // With i from 0 to 14, alpha runs 14/15, 13/15, … down to exactly 0 on the last
                // frame. HD fades the combinations window, while SD fades the balloon and girl.
                float alpha = 1.0f - (i + 1.0f) / 15.0f;
                m_CardCombinationsWindow.SetAlpha(alpha);
                yield return new WaitForEndOfFrame();
            }
        }
        else
        {
			for (int i = 0; i < BALLON_ANIM_FRAMES_COUNT; i++)
            {
				float alpha = 1.0f - (i + 1.0f) / 15.0f;
				m_Balloon.SetAlpha(alpha);
				SetTutorialGirlAlpha(alpha);

				yield return new WaitForEndOfFrame();
			}
		}
		
        // The raise button rect is read once and reused for the final tap after the slider
        // demonstration.
        Rect raiseButtonRect = m_PokerScreenPanel.ButtonRaise.RectInWCS;

        // click on raise
        yield return StartCoroutine(m_Finger.MoveAndClick(raiseButtonRect.center, 1, 0));
		
		m_RaiseControl = m_PokerScreenPanel.RaiseControlSlider;
		// The slider is shown without taking input, so only the script moves it.
		m_RaiseControl.IgnoreEvents = true;
		m_RaiseControl.Show(20, 140, 20);
		m_RaiseControl.CurrentState = UIRaiseBet.State.Normal;
		
		float time = 0;
		// The finger is placed 15 units off the slider's value position along y, so it does not
		// cover the handle.
		Vector2 fingerpos = m_RaiseControl.CenterForValue(20);
		fingerpos.y += 15;
		yield return StartCoroutine(m_Finger.MoveAndTouch(fingerpos, 0.5f, 0));
		m_RaiseControl.Slider.Pressed = true;
		// Over 2 seconds the value eases from 20 to RAISE_AMOUNT with SmoothStep, and the finger
		// follows the handle each frame. For example, at t = 1 s the value is 35, midway between
		// 20 and 50.
		while (time < 2.0f)
        {
			float newVal = Mathf.SmoothStep(20.0f, RAISE_AMOUNT, time / 2.0f);
			m_RaiseControl.UpdateVal(newVal);
			fingerpos = m_RaiseControl.CenterForValue(newVal);
			fingerpos.y += 15;
			m_Finger.MoveInstant(fingerpos);
			yield return new WaitForEndOfFrame();
			
			time += TimeProvider.deltaTime;
		}
		
		// The loop stops before t reaches 2, so the exact end value is set afterwards.
		m_RaiseControl.UpdateVal(RAISE_AMOUNT);
		// These two finger coroutines are not awaited; the 2.3-second wait below gives them time
		// to finish before the buttons hide.
		StartCoroutine(m_Finger.TouchUp(0.5f));
		m_RaiseControl.Slider.Pressed = false;
		m_RaiseControl.CurrentState = UIRaiseBet.State.Normal;
		
		StartCoroutine(m_Finger.MoveTouchRemove(raiseButtonRect.center, 1, 0, 1));
		
		yield return new WaitForSeconds(2.3f);
		
		m_PokerScreenPanel.HideInstantActionsButtons();
		m_ActionsBar.Hide();
		m_RaiseControl.Hide();
		
		// Self adds 50, from stake 60 to 110.
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewSelf, GameAction.Raise, RAISE_AMOUNT, false));
		
		if (AppConfig.IS_HD)
        {
            for (int i = 0; i < BALLON_ANIM_FRAMES_COUNT; i++)
            {
                // Reverse of the earlier fade: alpha runs 1/15 up to exactly 1.
                float alpha = 0f + (i + 1.0f) / 15.0f;
                m_CardCombinationsWindow.SetAlpha(alpha);
                yield return new WaitForEndOfFrame();
            }
        }
        else
        {
			for (int i = 0; i < BALLON_ANIM_FRAMES_COUNT; i++)
            {
				float alpha = 0f + (i + 1.0f) / 15.0f;
				m_Balloon.SetAlpha(alpha);
				SetTutorialGirlAlpha(alpha);

				yield return new WaitForEndOfFrame();
			}
		}
		
		EnableNavButtons();

        m_CurStepNum = 32;
        yield return null;
    }
	
	private IEnumerator Step33(bool _IsForward)
    {
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_33"));
		DisableNavButtons();
		
		// John calls the 50 with the one-second timer shown, matching stake 110.
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewJohn, GameAction.Call, RAISE_AMOUNT));
		yield return new WaitForSeconds(0.5f);
		
		PlayerPoker playerSelf = (PlayerPoker) m_PlayerViewSelf.Player;
		PlayerPoker playerJohn = (PlayerPoker) m_PlayerViewJohn.Player;

		playerSelf.State = playerJohn.State = string.Empty;

		yield return new WaitForSeconds(1.0f);
		
		EnableNavButtons();

        m_CurStepNum = 33;
        yield return null;
    }
	
	private IEnumerator Step34(bool _IsForward)
    {
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_34"));
		DisableNavButtons();
		
		yield return new WaitForSeconds(1.0f);
		
		PlayerPoker playerSelf = (PlayerPoker) m_PlayerViewSelf.Player;

		// The showdown values are assigned directly rather than computed from the stakes above;
		// Step16 resets them when the hand is replayed.
		playerSelf.State = "POKER_PLAYER_FLUSH";
		playerSelf.Stake = 280;
		playerSelf.Money = 350;
		
		m_PlayerViewSelf.SetStake(playerSelf.Stake, false);
		
		// The player's two pocket cards are shown above the avatar as the winning hand.
		CardInfo[] playerCards = m_PlayerViewSelf.PlayerCards.Select(item => item.Card).ToArray();
		m_PlayerViewSelf.ShowCardsAboveAvatar(playerCards);
		
		m_PlayerViewSelf.EnableWinnerEffect(null);
		
		// Board cards 0 and 3 (jack of diamonds and queen of spades) are dimmed as not part of the
		// flush.
		m_BoardCards.Cards[0].EnableDim();
		m_BoardCards.Cards[3].EnableDim();
		
		if (AppConfig.IS_HD)
        {
			string cardType = Language.Get("POKER_CARD_SUITE_CLUBS");
			// The HD chat line lists the five flush cards with the localized clubs suit name.
			string winnerText = Utility.StringFormat(Language.Get("POKER_CHAT_PLAYER_WON"), DateTime.Now.ToString("HH:mm"), playerSelf.Info.Nick, Utility.ToDisplayCurrencyString(280), Language.Get("POKER_PLAYER_FLUSH"), string.Format("K{0} J{0} 2{0} 5{0} 9{0}", cardType));
			AddChatText(new ChatText { Text = winnerText, Date = DateTime.Now });
		}
		
		EnableNavButtons();

        m_CurStepNum = 34;
        yield return null;
    }
	
	private IEnumerator Step35(bool _IsForward)
    {
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_35"));
		DisableNavButtons();
		
		yield return new WaitForSeconds(0.5f);

		// Second hand: the table is reset and both opponents return to 200, while the player keeps
		// the winnings from the first hand.
		ResetTable();
		
		PlayerPoker playeJohn = (PlayerPoker) m_PlayerViewJohn.Player;
		PlayerPoker playerSmith = (PlayerPoker) m_PlayerViewSmith.Player;

        // The self stack is not reset here, unlike in Step16.
        playeJohn.Money = playerSmith.Money = 200.0f;
		
		EnableNavButtons();

        m_CurStepNum = 35;
        yield return null;
    }
	
	private IEnumerator Step36(bool _IsForward)
    {
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_36"));
		DisableNavButtons();
		
		float time = 0;

        const float DURATION = 1.0f;

		Rect startRect = m_DealerChip.Rect;
		Rect finishRect = m_DealerRectJohn;

		while (time < DURATION)
        {
			// The dealer chip eases from its current rect to John's over one second; width and
			// height stay unchanged.
			Rect newRect = new Rect(Mathf.SmoothStep(startRect.x, finishRect.x, time / DURATION), Mathf.SmoothStep(startRect.y, finishRect.y, time / DURATION), startRect.width, startRect.height);
			m_DealerChip.Rect = newRect;
			
			yield return new WaitForEndOfFrame();
			time += TimeProvider.deltaTime;
		}
		
		// The loop ends before the full duration, so the final rect is assigned exactly.
		m_DealerChip.Rect = finishRect;
		
		
		// With John as dealer, Smith posts 10 and self posts 20.
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewSmith, GameAction.SmallBlind, 10));
		
		yield return new WaitForSeconds(1.0f);
		
        yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewSelf, GameAction.BigBlind, 20));
		
		yield return new WaitForSeconds(1.0f);

		m_PlayerViewJohn.DealPocketCards(true);
		yield return new WaitForSeconds(1.5f);

        m_PlayerViewSmith.DealPocketCards(true);
		yield return new WaitForSeconds(1.5f);

        // Self receives the four of clubs and the ace of spades for the hand they later fold.
        m_PlayerViewSelf.DealPlayerCards(new CardInfo[]
        {
			new CardInfo(CardSuite.Clubs, CardValue.Four),
			new CardInfo(CardSuite.Spades, CardValue.Ace)
        }, true);
		yield return new WaitForSeconds(1.5f);
		
		// Smith adds 30 to his 10 blind, reaching 40, which the following step presents to the
		// player.
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewSmith, GameAction.Raise, 30));
		
		yield return new WaitForSeconds(0.5f);
		
		EnableNavButtons();

        m_CurStepNum = 36;
        yield return null;

		// Step37 starts automatically one frame after this step finishes.
		OnNextButtonClick();
    }
	
	private IEnumerator Step37(bool _IsForward)
    {
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_37"));
		DisableNavButtons();
		
		yield return new WaitForSeconds(0.5f);
		
		SoundStore.PlaySfx2D("PlayerTurn", -1.0f, true);
		m_PlayerViewSelf.StartTimeout(300);


		if (!AppConfig.IS_HD)
        {
            ((GUIPokerControlBarSD) m_PokerScreenPanel).ShowActionsPanel();
        }
			
		PlayerStakeEventArgsPrivate args = new PlayerStakeEventArgsPrivate
        {
			Bet = 0,
			Call = 20,
			Check = false,
			Max = 100,
			Raise = 40
		};
		m_PokerScreenPanel.ShowInstantActionsButtons(args);
		m_ActionsBar.RecalculateText(false,20,40);
		m_ActionsBar.Show();

		yield return new WaitForSeconds(0.3f);
		EnableNavButtons();

        m_CurStepNum = 37;
        yield return null;
    }

	private IEnumerator Step38(bool _IsForward)
    {
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_38"));
		// Text-only step; the nav buttons keep Step37's enabled state.
		m_CurStepNum = 38;
		yield return null;
    }
	
	private IEnumerator Step39(bool _IsForward)
    {
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_39"));
		DisableNavButtons();

        Rect callButtonRect = m_PokerScreenPanel.ButtonCall.RectInWCS;
        yield return StartCoroutine(m_Finger.MoveTouchRemove(callButtonRect.center, 1.0f));
		
		m_PokerScreenPanel.HideInstantActionsButtons();
		m_ActionsBar.Hide();
		
        yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewSelf, GameAction.Call, 20, false));
		// Self calls 20 on the 20 blind to match Smith's 40, then John calls 40 from stake 0.
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewJohn, GameAction.Call, 40));
		
		yield return new WaitForSeconds(1.0f);

		PlayerPoker playerSelf = (PlayerPoker) m_PlayerViewSelf.Player;
		PlayerPoker playerJohn = (PlayerPoker) m_PlayerViewJohn.Player;
        PlayerPoker playerSmith = (PlayerPoker) m_PlayerViewSmith.Player;	

		yield return new WaitForSeconds(0.5f);

		playerSelf.State = playerJohn.State = playerSmith.State = string.Empty;

		yield return new WaitForSeconds(1.0f);

		// Flop of the second hand: ten of spades, jack of hearts and three of clubs.
		List<CardInfo> flopCards = new List<CardInfo>
        {
			new CardInfo(CardSuite.Spades, CardValue.Ten),
			new CardInfo(CardSuite.Hearts, CardValue.Jack),
			new CardInfo(CardSuite.Clubs, CardValue.Three)
		};

		m_BoardCards.DeleteAllCards(false);
		m_BoardCards.CreateCards(flopCards.ToArray());
		yield return new WaitForSeconds(1.8f);
		
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewSmith, GameAction.Raise, 40));
	
		yield return new WaitForSeconds(0.5f);

		EnableNavButtons();
		
        m_CurStepNum = 39;
        yield return null;

		// Step40 starts automatically one frame later.
		OnNextButtonClick();
    }
	
	private IEnumerator Step40(bool _IsForward)
    {
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_40"));
		DisableNavButtons();
		
		yield return new WaitForSeconds(0.5f);

		SoundStore.PlaySfx2D("PlayerTurn", -1.0f, true);
		m_PlayerViewSelf.StartTimeout(300);

			
		PlayerStakeEventArgsPrivate args = new PlayerStakeEventArgsPrivate
        {
			Bet = 0,
			Call = 40,
			Check = false,
			Max = 100,
			Raise = 80
		};

		m_PokerScreenPanel.ShowInstantActionsButtons(args);
		m_ActionsBar.RecalculateText(false,40,80);
		m_ActionsBar.Show();

		EnableNavButtons();

        m_CurStepNum = 40;
        yield return null;
    }
	
	private IEnumerator Step41(bool _IsForward)
    {
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_41"));
		DisableNavButtons();

        Rect foldButtonRect = m_PokerScreenPanel.ButtonFold.RectInWCS;
        yield return StartCoroutine(m_Finger.MoveTouchRemove(foldButtonRect.center, 1.0f));
		
		m_PokerScreenPanel.HideInstantActionsButtons();
		m_ActionsBar.Hide();
		
        // Self folds without a timer, John calls, and the rest of the hand plays out among the
        // opponents with no input.
        yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewSelf, GameAction.Fold, 0, false));
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewJohn, GameAction.Call, 40));
		
		yield return new WaitForSeconds(1.0f);

		PlayerPoker playerSelf = (PlayerPoker) m_PlayerViewSelf.Player;
		PlayerPoker playerSmith = (PlayerPoker) m_PlayerViewSmith.Player;
        PlayerPoker playerJohn = (PlayerPoker) m_PlayerViewJohn.Player;

        yield return new WaitForSeconds(0.5f);

        playerSelf.State = playerJohn.State = playerSmith.State = string.Empty;

        // Turn: ace of clubs; the river below is the nine of hearts.
        CardInfo turnCard = new CardInfo(CardSuite.Clubs, CardValue.Ace);
		m_BoardCards.CreateCard(3, turnCard, 0.0f);

        yield return new WaitForSeconds(1.0f);
		
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewSmith, GameAction.Raise, 20));
		
		yield return new WaitForSeconds(1.0f);
		
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewJohn, GameAction.Call, 20));
		
		yield return new WaitForSeconds(1.0f);

        yield return new WaitForSeconds(0.5f);

        playerSelf.State = playerJohn.State = playerSmith.State = string.Empty;
		
		CardInfo riverCard = new CardInfo(CardSuite.Hearts, CardValue.Nine);
		m_BoardCards.CreateCard(4, riverCard, 0.0f);
		
		yield return new WaitForSeconds(1.0f);
		
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewSmith, GameAction.Check, 0));
		
		yield return new WaitForSeconds(1.0f);
		
		yield return StartCoroutine(DoGameActionCoroutine(m_PlayerViewJohn, GameAction.Check, 0));
		
		yield return new WaitForSeconds(2.0f);
		
		// Smith reveals eight of clubs and queen of diamonds, making the straight from eight to
		// queen.
		m_PlayerViewSmith.HidePocketCards(false);
		m_PlayerViewSmith.ShowCardsAboveAvatar(new CardInfo[]
        {
			new CardInfo(CardSuite.Clubs, CardValue.Eight),
			new CardInfo(CardSuite.Diamonds, CardValue.Queen)
        });
		m_PlayerViewSmith.EnableWinnerEffect(null);
		m_PlayerViewSmith.SetStake(240, false);
		
		// The straight is shown as both Smith cards plus board cards 0, 1 and 4 (ten of spades,
		// jack of hearts, nine of hearts). Cards 2 and 3 (three of clubs, ace of clubs) are
		// dimmed.
		m_PlayerViewSmith.PlayerCards[0].EnableHighlight();
		m_PlayerViewSmith.PlayerCards[1].EnableHighlight();
		m_BoardCards.Cards[0].EnableHighlight();
		m_BoardCards.Cards[1].EnableHighlight();
		m_BoardCards.Cards[2].EnableDim();
		m_BoardCards.Cards[3].EnableDim();
		m_BoardCards.Cards[4].EnableHighlight();
		
		playerSmith.State = "POKER_PLAYER_STRAIGHT";
		// Smith's money gains the 240 pot shown as his stake, while John's state is cleared.
		playerSmith.Money += 240;
		playerJohn.State = string.Empty;
					
		m_CardCombinationLabel.Show(CardCombination.Straight);
		
		if (AppConfig.IS_HD)
        {
			// The HD chat line lists the five straight cards with each one's localized suit name.
			string winnerText = Utility.StringFormat(Language.Get("POKER_CHAT_PLAYER_WON"), DateTime.Now.ToString("HH:mm"), playerSmith.Info.Nick, Utility.ToDisplayCurrencyString(240), Language.Get("POKER_PLAYER_STRAIGHT"), string.Format("8{0} Q{1} 10{2} J{3} 9{4}", Language.Get("POKER_CARD_SUITE_CLUBS"), Language.Get("POKER_CARD_SUITE_DIAMONDS"), Language.Get("POKER_CARD_SUITE_SPADES"), Language.Get("POKER_CARD_SUITE_HEARTS"), Language.Get("POKER_CARD_SUITE_HEARTS")));
			AddChatText(new ChatText { Text = winnerText, Date = DateTime.Now });
		}

		yield return new WaitForSeconds(1.5f);
		
		EnableNavButtons();

        m_CurStepNum = 41;
        yield return null;

		// Step42 starts automatically one frame later.
		OnNextButtonClick();
    }
	
	private IEnumerator Step42(bool _IsForward)
    {
		// Steps 42–44 only change the tip text.
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_42"));
		m_CurStepNum = 42;
		yield return null;
    }
	
	private IEnumerator Step43(bool _IsForward)
    {
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_43"));
		m_CurStepNum = 43;
		yield return null;
    }
	
	private IEnumerator Step44(bool _IsForward)
    {
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_44"));
		m_CurStepNum = 44;
		yield return null;
    }
	
	private IEnumerator Step45(bool _IsForward)
    {
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_45"));
		DisableNavButtons();
		
		yield return new WaitForSeconds(0.5f);
		
		m_CardCombinationLabel.Hide();
		
		// Clears the second hand from the table: board cards, the player's cards, Smith's revealed
		// cards and the player's fold dimming.
		m_BoardCards.DeleteAllCards(true);
		
		m_PlayerViewSelf.DeletePlayerCards();
		m_PlayerViewJohn.HidePocketCards(false);
		m_PlayerViewSmith.HideCardsAboveAvatar();
		
		PlayerPoker playerSelf = (PlayerPoker) m_PlayerViewSelf.Player;
		PlayerPoker playeJohn = (PlayerPoker) m_PlayerViewJohn.Player;
		PlayerPoker playerSmith = (PlayerPoker) m_PlayerViewSmith.Player;
		
        playeJohn.State = playerSmith.State = playerSelf.State = string.Empty;
		
		m_PlayerViewJohn.HidePocketCards(false);
		m_PlayerViewSelf.HideDim();
		
		EnableNavButtons();

        m_CurStepNum = 45;
        yield return null;
    }
	
	private IEnumerator Step46(bool _IsForward)
    {
		m_Balloon.SetTipText(Language.Get("POKER_TUTORIAL_TIP_46"));
		DisableNavButtons();
		
		yield return new WaitForSeconds(2.0f);
		
        UIStyle playNowStyle = UIRender.GetStyle("tutorial_button_play_now");
		// The Play Now root is placed inside the balloon, 27 units right of and 150 below its
		// origin, and is 230 by 50 in size.
		UINode playNowRoot = UINode.Create(m_Balloon, "PlayNowRoot", new Rect(m_Balloon.RectInLCS.x + 27, m_Balloon.RectInLCS.y + 150, 230, 50));
		playNowRoot.CentreOrigin();
		// After CentreOrigin the button rect starts at (-115, -25), half of 230 and half of 50, so
		// the button is centred on the root.
		UIButton.Create(playNowRoot, "PlayNowButton", new Rect(-115, -25, playNowRoot.RectInLCS.width, playNowRoot.RectInLCS.height),
            true,
            true,
            false,
            Language.Get("MAIN_PLAY_NOW"),
            playNowStyle,
            () =>
            {
                // Play Now asks the table manager to start a poker game; the callback passed opens
                // the main menu.
                TableManager.instance.PlayNow(
                    GameID.POKER,
                    () =>
                    {
                        MenuMain.Instantiate();
                    },
                    true
                );
            },
            UIButtonHoverModificator.AppearingEffect
        );

		// animation
        playNowRoot.transform.localScale = new Vector3(0.5f, 0.5f, 1);

		// Pop-in animation: the button scale eases from 0.5 to 1.05 over 0.3 s, then settles from
		// 1.05 to 1 over 0.1 s, with exact values assigned after each loop.
		float duration = 0.3f;
		float time = 0;
		Vector3 startScale = new Vector3(0.5f, 0.5f, 1);
		Vector3 finishScale = new Vector3(1.05f, 1.05f, 1);
		while (time < duration)
        {
			Vector3 newScale = new Vector3(Mathf.SmoothStep(startScale.x, finishScale.x, time / duration), Mathf.SmoothStep(startScale.y, finishScale.y, time / duration), 1);
			playNowRoot.transform.localScale = newScale;
			
			yield return new WaitForEndOfFrame();
			time += TimeProvider.deltaTime;
		}
		playNowRoot.transform.localScale = finishScale;
		
		duration = 0.1f;
		time = 0;
		startScale = finishScale;
		finishScale = new Vector3(1, 1, 1);
		while (time < duration)
        {
			Vector3 newScale = new Vector3(Mathf.SmoothStep(startScale.x, finishScale.x, time / duration), Mathf.SmoothStep(startScale.y, finishScale.y, time / duration), 1);
			playNowRoot.transform.localScale = newScale;
			
			yield return new WaitForEndOfFrame();
			time += TimeProvider.deltaTime;
		}
		playNowRoot.transform.localScale = finishScale;

        // Last step: the nav buttons stay disabled, so Play Now is the only control left in the
        // balloon.
        m_CurStepNum = 46;
        yield return null;
    }
}
