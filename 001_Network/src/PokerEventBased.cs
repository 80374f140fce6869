/*
 * Drives a poker table's UI from game events pushed through EventSink. DoAwake subscribes one
 * handler per event type and DoDestroy removes the same set. Initialize stores the session and
 * table state, builds the board, pot label, chip stack and collection animator, then calls
 * UpdateTable to rebuild seats from that state. Each handler passes CheckEvent first, then updates
 * the shared State (cards, pot, current seat, timer, dealer, player list), the PlayerPoker objects
 * and the seat views through PlayersAnimator. GameEnded starts a winners coroutine that reveals
 * cards, plays rake and chip flights and lowers the pot. While it runs, m_LastGameEndInfo is
 * non-null, which defers suspend resets and card-collection animations; GameStarted fast-forwards
 * it through StopWinnersCoroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class PokerEventBased : PokerBase
{
	#region Const

	/// <summary>
	/// Seconds waited after the last winner has been animated and the pot label hidden, before the
	/// deferred card-collection animation plays.
	/// </summary>
	private const float COLLECTION_ANIMATION_TIMEOUT = 1.0F;

	#endregion

	#region Fields

	/// <summary>
	/// Seat places built by CreateAndInitPokerPlaces, handed to PlayersAnimator.Init in UpdateTable
	/// and removed by FreePokerPlaces.
	/// </summary>
	private List<UIPokerPlace> m_Places;
	/// <summary>
	/// Pot label. It is hidden while the pot is zero and parents m_PotImage. Bet chips fly to its
	/// rect when no pot image exists.
	/// </summary>
	private UILabel m_TablePot;
	/// <summary>
	/// Chip stack that carries each winner's winnings from the pot position to the winner's seat in
	/// the winners coroutine.
	/// </summary>
	private UIChipStack m_ChipStack;
	/// <summary>
	/// Chip icon beside the pot text. UpdatePotLabel creates it the first time a pot maps to chip
	/// styles and only re-shows or hides it afterwards.
	/// </summary>
	private UIImage m_PotImage;
	private UICardCollectionAnimator m_CollectionAnimator;

	/// <summary>
	/// Set on NewHand. PlayerReturned reads it to choose None or StandBy for the account's player
	/// returning from sit-out.
	/// </summary>
	protected bool m_IsNewHand;

	/// <summary>
	/// Non-null from GameEnded until the winners sequence finishes or is cut short. GameSuspended,
	/// CollectionUpdated and StopWinnersCoroutine treat it as the "winners are being shown" flag.
	/// </summary>
	private GameEndedEventArgs m_LastGameEndInfo;
	/// <summary>
	/// Index of the winner the coroutine last started processing; it is -1 before the first.
	/// StopWinnersCoroutine posts chat lines only for winners past this index.
	/// </summary>
	private int m_LastWinnerPlayed = 0;
	/// <summary>
	/// Cards from the latest CollectionUpdated, held until ShowCollectionAnimation plays them and
	/// clears the list.
	/// </summary>
	private List<CardInfo> m_CollectedCards;
	/// <summary>
	/// Starts true and is set true again on CardsReady. PlayerReturned uses it to pick the account
	/// player's phase when that player was not sitting out.
	/// </summary>
	private bool m_CardsReceived = true;

	#endregion

	#region Properties

	/// <summary>
	/// Gets the root view for all players.
	/// </summary>
	public UINode UIRootForPlayers { get; private set; }

	/// <summary>
	/// Gets the cards that are the part of the game.
	/// </summary>
	public UIBoardCards BoardCards { get; private set; }

	/// <summary>
	/// Gets the game state of this table.
	/// </summary>
	public PokerTableState State { get; protected set; }

	/// <summary>
	/// True only in a tournament with a game in progress. The value is passed to every place at
	/// creation, so it takes effect only when the places are built.
	/// </summary>
	protected virtual bool DisablePlaceButtons
	{
		get
		{
			return (Session.Tournament && State.GameInProgress);
		}
	}

	/// <summary>
	/// Gift buttons are on by default; subclasses may override this.
	/// </summary>
	public virtual bool EnableGiftButtons
	{
		get
		{
			return true;
		}
	}

	/// <summary>
	/// The player associated with current account.
	/// </summary>
	protected PlayerManualPoker ManualPlayer
	{
		get
		{
			// Scans Players on every access and takes the first non-null Manual player, so the
			// result is null when the account is not seated.
			PlayerBase player = Players.FirstOrDefault(pl => pl != null && pl.Type == PlayerType.Manual);
			// The cast assumes any Manual-typed player is a PlayerManualPoker; a different Manual
			// type would throw InvalidCastException here.
			return player != null ? (PlayerManualPoker)player : null;
		}
	}

	/// <summary>
	/// List of all table players (casted from PlayerBase to PlayerPoker)
	/// </summary>
	public PlayerPoker[] PokerPlayers { get { return Players.Cast<PlayerPoker>().ToArray(); } }

	/// <summary>
	/// Объект, расположенным над полом, в котором переседают
	/// все анимации с игровыми фишками, а так же отображается пот
	/// </summary>
	public GUIPlayersAnimatorPoker PlayersAnimator { get; private set; }

	///////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// The size of the Stake area.
	/// </summary>
	public static Vector2 StakeSize { get { return new Vector2(84, 25); } }

	/// <summary>
	/// Gets the rect for the table pot.
	/// </summary>
	protected Rect TablePotRect
	{
		get
		{
			// With StakeSize 84×25 this gives x = -42, y = -120 - 12.5 = -132.5 and size 84×25, a
			// stake-sized box centred on x = 0 above the board centre.
			return new Rect(-(StakeSize.x / 2f), -120 - (StakeSize.y / 2f), StakeSize.x, StakeSize.y);
		}
	}

	/// <summary>
	/// Gets the style of the table pot
	/// </summary>
	protected UIStyle TablePotLabelStyle
	{
		// The HD flag selects the larger pot background style.
		get { return (AppConfig.IS_HD) ? UIRender.GetStyle("pot_back_right_hd") : UIRender.GetStyle("pot_back_right"); }
	}


	#endregion

	#region Handlers

	/// <summary>
	/// Builds the players root node and PlayersAnimator before Initialize runs, since UpdateTable
	/// and every handler reach seat views through PlayersAnimator.
	/// </summary>
	protected override void DoAwake()
	{
		base.DoAwake();

		UIRootForPlayers = UINode.Create(m_RootForBoard, "Players", m_RootForBoard.RectInLCS, true);
		PlayersAnimator = GUIPlayersAnimatorPoker.Instantiate(this);

		// Each subscription here has a matching removal in DoDestroy. Add new handlers in pairs,
		// or the sink keeps delegates that point at a destroyed table.
		EventSink.GameStarted += EventSink_GameStarted;
		EventSink.NewHand += EventSink_NewHand;
		EventSink.SmallBlind += EventSink_SmallBlind;
		EventSink.BigBlind += EventSink_BigBlind;
		EventSink.AmountChanged += EventSink_AmountChanged;
		EventSink.CardsReady += EventSink_CardsReady;
		EventSink.Flop += EventSink_Flop;
		EventSink.Turn += EventSink_Turn;
		EventSink.River += EventSink_River;
		EventSink.PlayerEnterGame += EventSink_PlayerEnterGame;
		EventSink.PlayerLeaveGame += EventSink_PlayerLeaveGame;
		EventSink.PlayerSitOut += EventSink_PlayerSitOut;
		EventSink.PlayerReturned += EventSink_PlayerReturned;
		EventSink.PlayerStake += EventSink_PlayerStake;
		EventSink.Call += EventSink_Call;
		EventSink.Raise += EventSink_Raise;
		EventSink.Bet += EventSink_Bet;
		EventSink.Check += EventSink_Check;
		EventSink.Fold += EventSink_Fold;
		EventSink.Ante += EventSink_Ante;
		EventSink.CollectPot += EventSink_CollectPot;
		EventSink.GameEnded += EventSink_GameEnded;
		EventSink.PlayerCards += EventSink_PlayerCards;
		EventSink.GameSuspended += EventSink_GameSuspended;
		EventSink.CollectionUpdated += EventSink_CollectionUpdated;
	}

	/// <summary>
	/// Removes exactly the handlers added in DoAwake, after the base teardown.
	/// </summary>
	protected override void DoDestroy()
	{
		base.DoDestroy();

		EventSink.GameStarted -= EventSink_GameStarted;
		EventSink.NewHand -= EventSink_NewHand;
		EventSink.SmallBlind -= EventSink_SmallBlind;
		EventSink.BigBlind -= EventSink_BigBlind;
		EventSink.AmountChanged -= EventSink_AmountChanged;
		EventSink.CardsReady -= EventSink_CardsReady;
		EventSink.Flop -= EventSink_Flop;
		EventSink.Turn -= EventSink_Turn;
		EventSink.River -= EventSink_River;
		EventSink.PlayerEnterGame -= EventSink_PlayerEnterGame;
		EventSink.PlayerLeaveGame -= EventSink_PlayerLeaveGame;
		EventSink.PlayerSitOut -= EventSink_PlayerSitOut;
		EventSink.PlayerReturned -= EventSink_PlayerReturned;
		EventSink.PlayerStake -= EventSink_PlayerStake;
		EventSink.Call -= EventSink_Call;
		EventSink.Raise -= EventSink_Raise;
		EventSink.Bet -= EventSink_Bet;
		EventSink.Check -= EventSink_Check;
		EventSink.Fold -= EventSink_Fold;
		EventSink.Ante -= EventSink_Ante;
		EventSink.CollectPot -= EventSink_CollectPot;
		EventSink.GameEnded -= EventSink_GameEnded;
		EventSink.PlayerCards -= EventSink_PlayerCards;
		EventSink.GameSuspended -= EventSink_GameSuspended;
		EventSink.CollectionUpdated -= EventSink_CollectionUpdated;
	}

	#endregion

	/// <summary>
	/// Order matters. Session and State must be set before InitializePoker and UpdateTable read
	/// them. BoardCards and m_TablePot must exist before UpdateTable, which calls
	/// BoardCards.CreateCards, and UpdatePotLabel does nothing while the label is missing.
	/// </summary>
	public virtual void Initialize(Session _Session, PokerTableState _State, bool _CreateControls = true)
	{
		Session = _Session;
		State = _State;

		// Records this session's table as the most recently opened one.
		TableManager.LastTable = Session.Table;

		InitializePoker(_CreateControls);

		GUICamera = Utility.CreateObject<GUICamera>(transform, "GUICamera");
		GUICamera.tag = "ScreenCamera";
		GUIFreeChatMsg = GUIFreeChatView.Instantiate(this);

		BoardCards = UIBoardCards.Create(
			m_RootForBoardCards,
			this,
			new Vector2(-212f, -35f));

		m_TablePot = UILabel.Create(m_RootForBoardPot, "Pot", TablePotRect, string.Empty, TablePotLabelStyle);
		// Starts hidden; UpdatePotLabel shows the label only for a non-zero pot.
		m_TablePot.gameObject.SetActive(false);

		// Zero-sized rect at the pot box's top-left (-42, -132.5), which the winners coroutine
		// uses as the start of each chip flight.
		m_ChipStack = UIChipStack.Create(m_RootForBoard, new Rect(TablePotRect.x, TablePotRect.y, 0, 0), 10);

		m_CollectionAnimator = UICardCollectionAnimator.Create(
			m_RootForBoard,
			"collection_animator",
			m_RootForBoard.RectInLCS,
			this);

		// true marks the players as created along with the table, as opposed to later arrivals
		// from PlayerEnterGame, which pass false.
		UpdateTable(true);
	}

	/// <summary>
	/// Обвновление стола и интерфейса
	/// </summary>
	/// <param name="_Response"></param>
	public virtual void UpdateTable(bool _Created)
	{
		// Rebuilds the whole table view from the current State snapshot: seats, players, stakes,
		// money, board cards, pot, pocket cards, dimming, dealer and turn timer.
		if (m_CardCombinationLabel.IsNotNULL())
		{
			m_CardCombinationLabel.Hide();
		}

		// Seats go to the animator before any player is created, so the SetStake and SetMoney
		// calls below find their seat views.
		PlayersAnimator.Init(m_Places);
		BoardCards.CreateCards(State.Cards);

		Log("Players: " + State.Players.Count + " Cards: " + (State.Cards != null ? State.Cards.Length.ToString() : "null"));
		foreach (PokerPlayerInfo pokerPlayerInfo in State.Players)
		{
			Log("Initializing player: " + pokerPlayerInfo);
			// A player whose ID is already seated is skipped by CreateAndInitializePlayer, but the
			// stake and money below are still applied to that place.
			CreateAndInitializePlayer(pokerPlayerInfo, _Created);

			PlayersAnimator.SetStake(pokerPlayerInfo.Place, pokerPlayerInfo.TableAmount);
			PlayersAnimator.SetMoney(pokerPlayerInfo.Place, pokerPlayerInfo.MoneyLeft);
		}

		UpdatePotLabel(State.TableMoney);

		// Partitions seats. Non-folded players holding cards get face-down cards, and folded
		// players are dimmed. For example, place 0 with 2 cards, place 2 folded and place 4 with 0
		// cards gives dedicated {0} and folds {2}, leaving place 4 untouched.
		List<int> dedicated = new List<int>();
		List<int> folds = new List<int>();

		foreach (PokerPlayerInfo p in State.Players)
		{
			if (!p.Folded)
			{
				if (p.CardsCount > 0) dedicated.Add(p.Place);
			}
			else
			{
				folds.Add(p.Place);
			}
		}

		// Outside tournaments, card backs are restored without animation because this is a state
		// restore, not a deal.
		if (!Session.Tournament)
		{
			DealPocketCards(dedicated, false);
		}
		DimPlayers(folds, true);

		PlayersAnimator.SetDealer(State.DealerPlace);
		// Resumes the turn timer for State.Current with the remaining time carried in State.Time.
		PlayersAnimator.StartTimeout(State.Current, State.Time);
	}

	public void SetCardsReceived(bool _Received)
	{
		// Public so other code can mark the account as not dealt in; PlayerReturned then keeps or
		// sets StandBy instead of BeforeFirstGame.
		m_CardsReceived = _Received;
		Log("Cards received: " + _Received);
	}

	public override GUIPlayerChatView.BaloonStyle GetBaloonStyle(PlayerBase _Player)
	{
		// Balloon style is chosen by the player's seat index, not by the player.
		return PlayersAnimator.GetBaloonStyle(_Player.PlaceIndex);
	}

	#region Среагировать на события

	/// <summary>
	/// Игра будет обнулена и начнется новый этап.
	/// Можно обработать разные эфекты в связи с тем, что только начнется новый этап игры.
	/// </summary>
	/// <param name="_Args"></param>
	protected virtual void EventSink_GameStarted(GameStartedEventArgs _Args)
	{
		// Every handler starts with this filter and ignores the event when CheckEvent rejects it.
		if (!CheckEvent(_Args))
		{
			return;
		}
		LogPokerEvent(_Args, "GameStarted");
		m_GameSuspendPhase = false;
		// If the previous hand's winners are still animating, this jumps them to their final state
		// before the table is reset; otherwise it returns at once.
		StopWinnersCoroutine();
		AddChatText(new ChatText
		{
			Text = Language.Get("POKER_TUTORIAL_TIP_36"),
			Nick = Language.Get("DEALER")
		});

		Session.GameInProcess = true;
		// Zeroing the pot also hides the pot label and chip icon through UpdatePotLabel.
		State.TableMoney = 0;
		UpdatePotLabel(State.TableMoney);

		// Clears revealed cards, pocket cards, card highlights and action text on every seat.
		ResetPlayers();

		m_GameEndedPhase = false;
		HighlightedCardCombination = CardCombination.None;
	}

	/// <summary>
	/// Определяется дилер и начинается новый раунд торгов.
	/// </summary>
	/// <param name="_Args"></param>
	protected virtual void EventSink_NewHand(NewHandEventArgs _Args)
	{
		if (!CheckEvent(_Args))
		{
			return;
		}
		// Board cards and the combination label are cleared at the start of each hand, before the
		// new dealer button is placed.
		State.Cards = null;
		BoardCards.DeleteAllCards(true);
		m_CardCombinationLabel.Hide();

		State.DealerPlace = _Args.DealerPlace;
		PlayersAnimator.SetDealer(State.DealerPlace);

		// Clears the per-round buy-in flag and records that a new hand has begun.
		DidBuyInThisRound = false;
		m_IsNewHand = true;
	}

	/// <summary>
	/// Один из игроков поставил малый блайнд.
	/// </summary>
	/// <param name="_Args"></param>
	protected virtual void EventSink_SmallBlind(SmallBlindEventArgs _Args)
	{
		if (!CheckEvent(_Args))
		{
			return;
		}
		// The small blind is drawn as a normal stake. If no player sits at that place, nothing
		// else happens, not even the stake update.
		LogCommonActionEvent(_Args, "smallblinds " + _Args.LastBet);

		PlayerPoker p = GetPlayer(_Args.Who);

		if (p == null)
			return;

		p.State = "POKER_PLAYER_SMALL_BLIND";

		PlayersAnimator.SetStake(_Args.Who, _Args.TotalBetAmount);
		PlayersAnimator.SetMoney(_Args.Who, _Args.MoneyLeft);

		// Un-dims the blind's seat. The bet sound plays only when the seat view exists.
		GUIPlayerViewPortraitPoker pp = PlayersAnimator.GetPlayerView(_Args.Who);
		if (!pp.IsNotNULL())
			return;
		pp.HideDim();

		SoundStore.PlaySfx2D("PostBet");
	}

	/// <summary>
	/// Один из игроков поставил большой блайнд.
	/// </summary>
	/// <param name="_Args"></param>
	protected virtual void EventSink_BigBlind(BigBlindEventArgs _Args)
	{
		if (!CheckEvent(_Args))
		{
			return;
		}
		// Same flow as the small blind, with the big-blind action text.
		LogCommonActionEvent(_Args, "bigblinds " + _Args.LastBet);

		PlayerPoker p = GetPlayer(_Args.Who);

		if (p == null)
			return;

		p.State = "POKER_PLAYER_BIG_BLIND";

		PlayersAnimator.SetStake(_Args.Who, _Args.TotalBetAmount);
		PlayersAnimator.SetMoney(_Args.Who, _Args.MoneyLeft);

		GUIPlayerViewPortraitPoker pp = PlayersAnimator.GetPlayerView(_Args.Who);
		if (!pp.IsNotNULL())
			return;
		pp.HideDim();

		SoundStore.PlaySfx2D("PostBet");
	}

	/// <summary>
	/// Изменение суммы у игрока
	/// </summary>
	/// <param name="_Args"></param>
	protected virtual void EventSink_AmountChanged(AmountChangedEventArgs _Args)
	{
		if (!CheckEvent(_Args))
		{
			return;
		}
		LogPokerEvent(_Args, _Args.Who + " updated money to " + _Args.Amount);

		PlayerPoker p = GetPlayer(_Args.Who);
		if (p == null)
			return;

		// The difference is taken before overwriting Money so the seat can show the change. For
		// example, Money 100 and Amount 150 gives +50, and Amount 80 gives -20.
		double diff = _Args.Amount - p.Money;
		p.Money = _Args.Amount;

		GUIPlayerViewPortraitPoker pp = PlayersAnimator.GetPlayerView(_Args.Who);
		if (pp.IsNotNULL())
			pp.ShowMoneyChanged(diff);
	}

	/// <summary>
	/// Карты раздаются игрокам одна за другой
	/// Дилер заранее всем раздает всем карты рубашкой вверх (пост флоп)
	/// и отран століе (карты на столе, Пот)
	/// Можно обработать разные анимационные эфекты в связи с событием раздачи карт
	/// </summary>
	/// <param name="_Args"></param>
	protected virtual void EventSink_CardsReady(CardsReadyEventArgs _Args)
	{
		if (!CheckEvent(_Args))
		{
			return;
		}
		LogPokerEvent(_Args, "Cards ready");
		// Clears board data and view for the new deal, then deals animated card backs to the
		// listed seats and un-dims them.
		State.Cards = null;

		BoardCards.CreateCards(null);
		DealPocketCards(_Args.Places, true);
		DimPlayers(_Args.Places, false);

		SetCardsReceived(true);
	}

	/// <summary>
	/// Открываются все карты игроков.
	/// Можно обработать разные эфекты в связи с окончанием раунда.
	/// </summary>
	/// <param name="_Args"></param>
	protected virtual void EventSink_Flop(PokerStageEventArgs _Args)
	{
		if (!CheckEvent(_Args))
		{
			return;
		}
		// Each stage event carries the full board, so cards are replaced wholesale rather than
		// appended. The pot is taken from the server value, and per-street action text is cleared.
		State.Cards = _Args.Cards;
		BoardCards.CreateCards(_Args.Cards);

		State.TableMoney = _Args.PotAmount;
		UpdatePotLabel(State.TableMoney);

		ResetPlayersStates();
	}

	protected virtual void EventSink_Turn(PokerStageEventArgs _Args)
	{
		if (!CheckEvent(_Args))
		{
			return;
		}
		// Same as the flop: full board, server pot, cleared action text.
		State.Cards = _Args.Cards;
		BoardCards.CreateCards(_Args.Cards);

		State.TableMoney = _Args.PotAmount;
		UpdatePotLabel(State.TableMoney);

		ResetPlayersStates();
	}

	protected virtual void EventSink_River(PokerStageEventArgs _Args)
	{
		if (!CheckEvent(_Args))
		{
			return;
		}
		// Same as the flop and turn for the final board card.
		State.Cards = _Args.Cards;
		BoardCards.CreateCards(_Args.Cards);

		State.TableMoney = _Args.PotAmount;
		UpdatePotLabel(State.TableMoney);

		ResetPlayersStates();
	}

	protected virtual void EventSink_PlayerEnterGame(PlayerEnterGameEventArgs _Args)
	{
		if (!CheckEvent(_Args))
		{
			return;
		}
		LogPokerEvent(_Args, _Args.Nick + " entered game at place " + _Args.Who);
		// The info is added to State before creation, so it stays in State even when
		// CreateAndInitializePlayer rejects a duplicate ID and returns null.
		State.Players.Add(_Args.Player);

		PlayerPoker pp = CreateAndInitializePlayer(_Args.Player, false);
		if (pp == null)
			return;

		GUIPlayerViewPortraitPoker view = PlayersAnimator.GetPlayerView(pp.PlaceIndex);

		if (!view.IsNotNULL())
			return;
		// New arrivals stay dimmed until CardsReady deals them in.
		view.ShowDim();

		// When the arrival is the account's own seat, the manual player waits for its first game.
		if (IsMyPlace(_Args.Player.Place) )
		{
			if (ManualPlayer != null)
				ManualPlayer.SetPhase(PokerPlayerPhase.BeforeFirstGame);
		}
	}

	protected virtual void EventSink_PlayerLeaveGame(PlayerLeaveGameEventArgs _Args)
	{
		if (!CheckEvent(_Args))
		{
			return;
		}
		LogPokerEvent(_Args, _Args.Nick + " leaves game from place " + _Args.Who);

		// The seat view is the source of truth here. Without a view at that place, nothing is
		// removed, not even the State entry.
		GUIPlayerViewPortraitPoker view = PlayersAnimator.GetPlayerView(_Args.Who);

		if (!view.IsNotNULL())
			return;
		
		if (IsMyPlace(_Args.Who))
		{
			// Leaving the table as the account switches the session to spectating and drops the
			// manual player's phase.
			Session.Spectate = true;
			if (view.IsNotNULL())
			{
				view.DeletePlayerCards();
			}
			if (ManualPlayer != null)
				ManualPlayer.Phase = PokerPlayerPhase.None;
		}

		// The player is taken from the view rather than from GetPlayer, so removal follows
		// whatever the seat shows.
		PlayerPoker player = (PlayerPoker)view.Player;

		State.Players.Remove(player.Info as PokerPlayerInfo);
		UnitializeAndRemovePlayer(player);
	}

	protected virtual void EventSink_PlayerSitOut(PlayerSitOutEventArgs _Args)
	{
		if (!CheckEvent(_Args))
		{
			return;
		}
		// Dims the seat and sends its current bet chips to the pot icon, or to the pot label when
		// no icon exists yet.
		GUIPlayerViewPortraitPoker view = PlayersAnimator.GetPlayerView(_Args.Who);
		if (view.IsNotNULL())
		{
			view.ShowDim();
			if (m_PotImage.IsNotNULL())
				view.FinishBetRound(m_PotImage.RectInWCS);
			else
				view.FinishBetRound(m_TablePot.RectInWCS);
		}
		PlayerPoker p = GetPlayer(_Args.Who);
		if (p == null)
		{
			Print.Log("EventSink_PlayerSitOut player is null who=" + _Args.Who);
		}
		else
		{
			p.State = "POKER_PLAYER_SITOUT";
		}
		
		// The account's own cards are removed but its timer keeps running; other seats have their
		// turn timer ended. PlayerReturned ends the account's timer.
		if (IsMyPlace(_Args.Who))
		{
			if (view.IsNotNULL())
			{
				view.DeletePlayerCards();
			}
		}
		else
		{
			PlayersAnimator.EndTimeout(_Args.Who);
		}
	}

	/// <summary>
	/// Игрок вернулся игру после того, как вышел из игры.
	/// Можно обработать разные эфекты в связи с возвращения игрока в игру.
	/// Обрабатывается ответ в зависимости от того, кто инициировал игру в себя.
	/// Наличие пришедших аргументов событий зависит от того, кто инициировал игру в себя.
	/// </summary>
	/// <param name="_Args"></param>
	protected virtual void EventSink_PlayerReturned(PlayerReturnedEventArgs _Args)
	{
		if (!CheckEvent(_Args))
		{
			return;
		}
		// Only the account's own return is handled. Coming back from Sitout gives None on a new
		// hand, otherwise StandBy. If it was not sitting out, it gets BeforeFirstGame when cards
		// were received. Otherwise it gets StandBy, unless it is already BeforeFirstGame.
		if (IsMyPlace(_Args.Who))
		{
			PlayersAnimator.EndTimeout(_Args.Who);
			if (ManualPlayer != null)
			{
				if(ManualPlayer.Phase == PokerPlayerPhase.Sitout)
				{
					if (m_IsNewHand)
					{
						ManualPlayer.SetPhase(PokerPlayerPhase.None);
					}
					else
					{
						ManualPlayer.SetPhase(PokerPlayerPhase.StandBy);
					}
				}
				else if(m_CardsReceived)
				{
					ManualPlayer.SetPhase(PokerPlayerPhase.BeforeFirstGame);
				}
				else
				{
					if(ManualPlayer.Phase != PokerPlayerPhase.BeforeFirstGame)
						ManualPlayer.SetPhase(PokerPlayerPhase.StandBy);
				}
			}
		}
	}

	/// <summary>
	/// Сумма на столе, которая введена игроком.
	/// Можно обработать разные эфекты в связи со ставкой игрока на столе.
	/// Изменено значение или отменено значение.
	/// </summary>
	/// <param name="_Args"></param>
	protected virtual void EventSink_PlayerStake(PlayerStakeEventArgs _Args)
	{
		if (!CheckEvent(_Args))
		{
			return;
		}
		LogCommonActionEvent(_Args, "stake. Last bet: " + _Args.LastBet);

		// Status 1 marks the start of a player's turn: the current seat and time are stored and
		// the timer starts. Other statuses are ignored here.
		if (_Args.Status == 1)
		{
			State.Current = _Args.Who;
			State.Time = _Args.Time;
			PlayersAnimator.StartTimeout(State.Current, State.Time);

			PlayerPoker p = GetPlayer(_Args.Who);

			if (p == null)
			{
				Print.Log("EventSink_PlayerStake player is null who=" + _Args.Who);
			}
			else
			{
				p.State = string.Empty;
			}
		}
	}

	protected virtual void EventSink_Call(CallEventArgs _Args)
	{
		if (!CheckEvent(_Args))
		{
			return;
		}
		LogCommonActionEvent(_Args, "calls. Last bet: " + _Args.LastBet);

		// A zero LastBet leaves stake and money untouched. Zero money left after the call shows as
		// all-in.
		if (_Args.LastBet != 0)
		{
			PlayersAnimator.SetStake(_Args.Who, _Args.TotalBetAmount);
			PlayersAnimator.SetMoney(_Args.Who, _Args.MoneyLeft);

			PlayerPoker p = GetPlayer(_Args.Who);

			if (p == null)
			{
				Print.Log("EventSink_Call player is null who=" + _Args.Who);
			}
			else
			{
				p.Money = _Args.MoneyLeft;
				p.State = (_Args.MoneyLeft == 0d) ? "POKER_PLAYER_ALL_IN" : "POKER_PLAYER_CALL";
			}
		}
		
		// Status 2 marks the end of the action: the bet sound plays and the seat's stake timer
		// stops.
		if (_Args.Status == 2)
		{
			SoundStore.PlaySfx2D("PostBet");
			PlayersAnimator.EndStakeTimeout(_Args.Who);
		}
	}

	protected virtual void EventSink_Raise(RaiseEventArgs _Args)
	{
		if (!CheckEvent(_Args))
		{
			return;
		}
		LogCommonActionEvent(_Args, "raises. Last bet: " + _Args.LastBet);
		
		// Same flow as Call, with raise text and the raise sound.
		if (_Args.LastBet != 0)
		{
			PlayersAnimator.SetStake(_Args.Who, _Args.TotalBetAmount);
			PlayersAnimator.SetMoney(_Args.Who, _Args.MoneyLeft);

			PlayerPoker p = GetPlayer(_Args.Who);

			if (p == null)
			{
				Print.Log("EventSink_Raise player is null who=" + _Args.Who);
			}
			else
			{
				p.Money = _Args.MoneyLeft;
				p.State = (_Args.MoneyLeft == 0d) ? "POKER_PLAYER_ALL_IN" : "POKER_PLAYER_RAISE";
			}
		}
		
		if (_Args.Status == 2)
		{
			SoundStore.PlaySfx2D("PostRaise");
			PlayersAnimator.EndStakeTimeout(_Args.Who);
		}
	}

	protected virtual void EventSink_Bet(BetEventArgs _Args)
	{
		if (!CheckEvent(_Args))
		{
			return;
		}
		LogCommonActionEvent(_Args, "bets. Last bet: " + _Args.LastBet);
		
		// Same flow as Raise, and a bet also shows the raise action text.
		if (_Args.LastBet != 0)
		{
			PlayersAnimator.SetStake(_Args.Who, _Args.TotalBetAmount);
			PlayersAnimator.SetMoney(_Args.Who, _Args.MoneyLeft);

			PlayerPoker p = GetPlayer(_Args.Who);

			if (p == null)
			{
				Print.Log("EventSink_Bet is null, who=" + _Args.Who);
			}
			else
			{
				p.Money = _Args.MoneyLeft;
				p.State = (_Args.MoneyLeft == 0d) ? "POKER_PLAYER_ALL_IN" : "POKER_PLAYER_RAISE";
			}

		}
		
		if (_Args.Status == 2)
		{
			SoundStore.PlaySfx2D("PostBet");
			PlayersAnimator.EndStakeTimeout(_Args.Who);
		}
	}

	protected virtual void EventSink_Fold(FoldEventArgs _Args)
	{
		if (!CheckEvent(_Args))
		{
			return;
		}
		LogCommonActionEvent(_Args, "folds. Last bet: " + _Args.LastBet);
		
		// A fold is applied only on Status 2. The seat's Stake is set to LastBet, its cards are
		// hidden with animation and the seat is dimmed.
		if (_Args.Status == 2)
		{
			SoundStore.PlaySfx2D("PlayerFold");
			PlayerPoker p = GetPlayer(_Args.Who);
			if (p == null)
				return;
			
			p.State = "POKER_PLAYER_FOLD";
			p.Stake = _Args.LastBet;
			
			PlayersAnimator.HidePocketCards(_Args.Who, true);

			p.Money = _Args.MoneyLeft;
			PlayersAnimator.EndStakeTimeout(_Args.Who);
			
			GUIPlayerViewPortraitPoker pp = PlayersAnimator.GetPlayerView(_Args.Who);
			if (!pp.IsNotNULL())
				return;
			pp.ShowDim();
		}
	}

	protected virtual void EventSink_Check(CheckEventArgs _Args)
	{
		if (!CheckEvent(_Args))
		{
			return;
		}
		LogCommonActionEvent(_Args, "checks. Last bet: " + _Args.LastBet);
		
		// A check moves no chips. On Status 2 only the text, sound and timer change, and all three
		// are skipped when no player sits at that place.
		if (_Args.Status == 2)
		{
			PlayerPoker p = GetPlayer(_Args.Who);

			if (p == null)
			{
				Print.Log("EventSink_Check, player is null, who=" + _Args.Who);
			}
			else
			{
				p.State = "POKER_PLAYER_CHECK";

				SoundStore.PlaySfx2D("PlayerCheck");
				PlayersAnimator.EndStakeTimeout(_Args.Who);
			}
		}
	}

	protected virtual void EventSink_Ante(AnteEventArgs _Args)
	{
		if (!CheckEvent(_Args))
		{
			return;
		}
		LogCommonActionEvent(_Args, "ante " + (_Args.Status == 1 ? "start" : "finish"));

		
		// Status 1 starts the ante turn: timer on and seat un-dimmed. Status 2 applies the posted
		// ante to stake and money and ends the timer.
		if (_Args.Status == 1)
		{
			State.Current = _Args.Who;
			State.Time = _Args.Time;
			PlayersAnimator.StartTimeout(State.Current, State.Time);

			GUIPlayerViewPortraitPoker pp = PlayersAnimator.GetPlayerView(_Args.Who);
			if (!pp.IsNotNULL())
				return;
			pp.HideDim();
		}
		else if (_Args.Status == 2)
		{
			PlayersAnimator.SetStake(_Args.Who, _Args.TotalBetAmount);
			PlayersAnimator.SetMoney(_Args.Who, _Args.MoneyLeft);

			PlayerPoker p = GetPlayer(_Args.Who);

			if (p == null)
			{
				UnityEngine.Debug.Log("EventSink_Ante Player is null");
			}
			else
			{
				p.Money = _Args.MoneyLeft;
				p.State = "POKER_PLAYER_ANTE";
			}
			PlayersAnimator.EndStakeTimeout(_Args.Who);
			SoundStore.PlaySfx2D("PostBet");

			DialogManager.instance.Show();
		}
	}

	/// <summary>
	/// Сбор фишек игрока. После раздачи карт текущий игрок снимает фишки со своей ставки,
	/// чтобы можно было опять делать ставку.
	/// </summary>
	/// <param name="_Args"></param>
	protected virtual void EventSink_CollectPot(CollectPotEventArgs _Args)
	{
		if (!CheckEvent(_Args))
		{
			return;
		}
		// Clears street action text before the bets are swept into the pot.
		ResetPlayersStates();

		//  Если нет ни одной ставки, звук переброски фишек не воспроизводим
		foreach (Stake st in _Args.Stakes)
		{
			if (st.Value > 0)
			{
				SoundStore.PlaySfx2D("MoveChips");
				break;
			}
		}

		// Every listed seat's bet flies to the pot icon if present, else to the pot label.
		foreach (Stake st in _Args.Stakes)
		{
			GUIPlayerViewPortraitPoker pp = PlayersAnimator.GetPlayerView(st.Place);
			if (!pp.IsNotNULL())
				continue;

			if (m_PotImage.IsNotNULL())
				pp.FinishBetRound(m_PotImage.RectInWCS);
			else
				pp.FinishBetRound(m_TablePot.RectInWCS);
		}
	}

	/// <summary>
	/// Конец игры с выбором и описанием победителей.
	/// </summary>
	/// <param name="_Args"></param>
	protected virtual void EventSink_GameEnded(GameEndedEventArgs _Args)
	{
		if (!CheckEvent(_Args))
		{
			return;
		}

		// The pot is set to the full game amount here; the winners coroutine then subtracts rake
		// and each win from it.
		State.TableMoney = _Args.GameAmount;
		UpdatePotLabel(State.TableMoney);
		Session.GameInProcess = false;

		m_GameEndedPhase = true;

		// Set here as well as in the coroutine, so the flag is on before the coroutine's first
		// step runs.
		m_LastGameEndInfo = _Args;

		StartCoroutine(ShowWinnersCoroutine(_Args));

		// The account player's phase is cleared at hand end unless it is sitting out.
		if (ManualPlayer != null && ManualPlayer.Phase != PokerPlayerPhase.Sitout)
			ManualPlayer.SetPhase(PokerPlayerPhase.None);
	}

	protected virtual void EventSink_GameSuspended(GameSuspendedEventArgs _Args)
	{
		if (!CheckEvent(_Args))
		{
			return;
		}
		LogPokerEvent(_Args, "GameSuspend");
		// While winners are being shown, the reset is deferred. The coroutine checks
		// m_GameSuspendPhase at its end and calls ResetTableState then.
		m_GameSuspendPhase = true;
		if (m_LastGameEndInfo == null)
		{
			ResetTableState();
		}
	}
	#endregion

	/// <summary>
	/// Returns the table to an empty look: no board, zero pot, cleared seats, no highlighted
	/// combination.
	/// </summary>
	private void ResetTableState()
	{
		State.Cards = null;
		State.TableMoney = 0;
		UpdatePotLabel(State.TableMoney);

		ResetPlayers();

		m_GameEndedPhase = false;
		HighlightedCardCombination = CardCombination.None;
		
		BoardCards.DeleteAllCards(true);
		m_CardCombinationLabel.Hide();
	}
	
	private void EventSink_CollectionUpdated(CollectionUpdatedEventArgs _Args)
	{
		if (!CheckEvent(_Args))
		{
			return;
		}
		// Replaces any earlier pending list rather than appending to it. If winners are animating,
		// playback waits for the coroutine end or for StopWinnersCoroutine.
		m_CollectedCards = _Args.Cards.ToList();
		if (m_LastGameEndInfo == null)
		{
			ShowCollectionAnimation();
		}
	}
	
	protected virtual void EventSink_PlayerCards(CardsCombinationEventArgs _Args)
	{
		if (!CheckEvent(_Args))
		{
			return;
		}
		// Stores the combination reported for the account's cards.
		HighlightedCardCombination = _Args.CardCombination;
	}

	protected override void LoadMessage()
	{
		// The free-chat view takes messages whose sender is not seated. A message is dequeued
		// before the ScreenAnimator check, so a suppressed message is consumed without being
		// shown.
		if (GUIFreeChatMsg.IsNotNULL() && !GUIFreeChatMsg.Active)
		{
			ChatText chatText = DequeueChatMessage(_ChatText => GetPlayerByID(_ChatText.PlayerID) == null);
			if (ScreenAnimator.IsNULL() || (ScreenAnimator.IsNotNULL() && !ScreenAnimator.IgnoreFreeChatNotification))
				GUIFreeChatMsg.ProcessMessage(chatText);
		}

		foreach (PlayerBase playerBase in Players)
		{
			// Each present poker player with an idle chat view takes its own next message by
			// player ID.
			if (playerBase != null && !playerBase.Leave && playerBase.Info != null && playerBase is PlayerPoker && (playerBase as PlayerPoker).ChatView.IsNotNULL() && !(playerBase as PlayerPoker).ChatView.Active)
			{
				ChatText chatText = DequeueChatMessage(_ChatText => _ChatText.PlayerID == playerBase.Info.ID);

				if (playerBase is PlayerPoker)
					(playerBase as PlayerPoker).ChatView.ProcessMessage(chatText);
			}
		}
	}

	protected override void CreateCommonUI()
	{
		base.CreateCommonUI();

		// Adds the dealer figure centred horizontally near the table's lower edge.
		UIStyle style = UIRender.GetStyle("poker_girl");

		UIImage.Create(
			m_RootForTable,
			"Girl",
			new Rect(-style.SpriteSize.width / 2, -317, style.SpriteSize.width, style.SpriteSize.height),
			style);
	}

	public virtual void LogPokerEvent(PokerEventArgs _Args, string _Log)
	{
		// Prefixes every event log with the event's timestamp.
		Log(_Args.Timestamp + " : " + _Log);
	}

	void LogCommonActionEvent(CommonActionEventArgs _Args, string _Log)
	{
		// Adds the actor's nick and remaining money to action logs.
		LogPokerEvent(_Args, _Args.Nick + " " + _Log + " Money Left: " + _Args.MoneyLeft);
	}

	public override UINode GetGiftView(ulong _PlayerID)
	{
		// Looks the seat view up by player ID rather than by place; returns null when no view
		// matches.
		GUIPlayerViewPortraitPoker pp = PlayersAnimator.GetPlayerView(_PlayerID);
		return (pp.IsNULL()) ? null : pp.GiftView;
	}

	public override bool GetRectForPlayer(PlayerBase _Player, ref Rect _Rect)
	{
		// Returns false for a null player or an empty seat; otherwise writes the seat's
		// world-space rect.
		if (_Player != null)
		{
			GUIPlayerViewPortraitPoker pp = PlayersAnimator.GetPlayerView(_Player.PlaceIndex);
			if (!pp.IsNotNULL())
				return false;

			_Rect = pp.RectInWCS;
			return true;
		}
		return false;
	}

	public PlayerPoker GetPlayer(int _PlaceIndex)
	{
		// Returns the first non-null player at that place, or null. PokerPlayers builds a new
		// array on each call.
		PlayerPoker player = PokerPlayers.FirstOrDefault(item => item != null && item.PlaceIndex == _PlaceIndex);
		return player;
	}

	protected void DealPocketCards(IEnumerable<int> _Places, bool _Animated)
	{
		foreach (int place in _Places)
		{
			// The account's own seat never gets card backs from this method.
			if(!IsMyPlace(place))
			{
				PlayersAnimator.DealPocketCards(place, _Animated);
			}
		}
	}

	protected void DimPlayers(IEnumerable<int> _Places, bool _Dim)
	{
		// Places without a seat view are skipped silently.
		foreach (int place in _Places)
		{
			GUIPlayerViewPortraitPoker pp = PlayersAnimator.GetPlayerView(place);
			if (!pp.IsNotNULL())
				continue;

			if (_Dim)
			{
				pp.ShowDim();
			}
			else
			{
				pp.HideDim();
			}
		}
	}


	/// <summary>
	/// Обновляет значение текущего банка (элемент графического интерфейса)
	/// </summary>
	/// <param name="_Value">Значение текущего банка</param>
	protected void UpdatePotLabel(double _Value)
	{
		// Does nothing until Initialize has created the label.
		if (!m_TablePot.IsNotNULL())
		{
			return;
		}

		string txt = _Value.ToDisplayCurrencyString(true);
		m_TablePot.Text = txt;

		// updating label
		Vector2 size = m_TablePot.Style.CalcScreenSize(m_TablePot.Text, 0, true);

		// The label keeps a fixed left edge of -36 and its width follows the text, so longer
		// amounts extend to the right.
		m_TablePot.Rect = new Rect(
			-36,
			m_TablePot.Rect.y,
			size.x,
			m_TablePot.Rect.height);

		// The label is hidden only for exactly zero.
		m_TablePot.gameObject.SetActive(!(_Value == 0d));

		// Chip styles come from the pot truncated to a whole number, so 250.75 is looked up as
		// 250.
		List<string> styles = ((long)_Value).GetChipStyleFromValue();
		if (styles.Count > 0)
		{
			if (m_PotImage.IsNULL())
			{
				// The icon uses the last style of the list, and only when it is first created;
				// later calls just re-show it with that original style.
				m_PotImage = UIImage.Create(m_TablePot, "Chip", new Rect(-12, -3, 32, 32), UIRender.GetStyle(styles[styles.Count - 1]));
			}
			else
			{
				m_PotImage.gameObject.SetActive(true);
			}
		}
		else if (m_PotImage.IsNotNULL())
		{
			m_PotImage.gameObject.SetActive(false);
		}
	}

	private void ResetPlayers()
	{
		// Seats without a view are skipped, but action text is still cleared for them afterwards.
		foreach (PlayerPoker player in Players)
		{
			if (player == null)
				continue;

			GUIPlayerViewPortraitPoker pp = PlayersAnimator.GetPlayerView(player.PlaceIndex);
			if (!pp.IsNotNULL())
				continue;

			pp.HideCardsAboveAvatar();
			pp.DeletePlayerCards();
			pp.ResetPlayerCardsHighlight();
		}
		ResetPlayersStates();
	}

	private void ResetPlayersStates()
	{
		// Clears action text on each entry of Players.
		foreach (PlayerPoker player in Players)
		{
			player.State = string.Empty;
		}
	}

	protected PlayerPoker CreateAndInitializePlayer(PokerPlayerInfo _Info, bool _Created)
	{
		// if we already have a player with this info then return null

		foreach (PlayerBase player in Players)
		{
			// Players are unique by ID: a repeat adds nothing and returns null, which callers
			// treat as "no new player".
			if (player.Info.ID == _Info.ID)
			{
				LogWarning("An attempt to add a player with ID : " + _Info.ID + " to the table but the table already contains him.");
				return null;
			}
		}

		// creating and initializig a new player

		PlayerPoker player2 = CreatePlayer(_Info);

		if (player2 != null)
		{
			// Initialize runs before AddPlayer, so the player is set up before it joins the
			// Players list.
			player2.Initialize(this, _Info, _Created);
			AddPlayer(player2);
		}
		else
		{
			LogError("Couldn't create player: " + _Info);
		}

		return player2;
	}

	/// <summary>
	/// Создает объект для игрока в соответствии с его данными
	/// </summary>
	/// <param name="_Info">Данные о игроке</param>
	/// <returns></returns>
	protected virtual PlayerPoker CreatePlayer(PokerPlayerInfo _Info)
	{
		PlayerPoker player;

		// The account's own info gets a manual player; everyone else gets a host player.
		if (_Info.IsAccount)
		{
			player = Utility.CreateObject<PlayerManualPoker>(transform, "PlayerManual");
		}
		else
		{
			player = Utility.CreateObject<PlayerHostPoker>(transform, "PlayerHost");
		}

		return player;
	}

	protected bool IsMyPlace(int _Place)
	{
		// False for any place without a seat view.
		GUIPlayerViewPortraitPoker pp = PlayersAnimator.GetPlayerView(_Place);
		if (!pp.IsNotNULL())
			return false;

		return pp.Player.Info.IsAccount;
	}

	protected void UnitializeAndRemovePlayer(PlayerPoker _Player)
	{
		// The player is removed from the list before it is torn down and its GameObject destroyed.
		RemovePlayer(_Player);

		_Player.Unitialize();
		UnityEngine.Object.Destroy(_Player.gameObject);
	}

	protected virtual void CleanupTable()
	{
		// Clears dealer flags, stakes and pocket cards without animation. It ends turn timers
		// except that of the account player while sitting out.
		foreach (PlayerPoker player in PokerPlayers)
		{
			player.IsDealer = false;
			player.Stake = 0;
			PlayersAnimator.HidePocketCards(player.PlaceIndex, false);

			if (!(player.Type == PlayerType.Manual && ManualPlayer.Phase == PokerPlayerPhase.Sitout))
				PlayersAnimator.EndTimeout(player.PlaceIndex);
		}

		ResetPlayersStates();
	}

	/// <summary>
	/// Hook run after the winners sequence finishes or is skipped; empty here for subclasses.
	/// </summary>
	protected virtual void ShowWinnersCoroutineDone(GameEndedEventArgs _Args)
	{}

	private void ShowCollectionAnimation()
	{
		// Nothing happens for a null or empty list.
		if (m_CollectedCards == null || m_CollectedCards.Count < 1)
		{
			return;
		}
		if (m_CollectionAnimator.IsNotNULL())
		{
			// The animator gets a copy because the list is cleared right after. It flies to the
			// collection button when a poker screen exists.
			m_CollectionAnimator.PlayCollectCards(
				new List<CardInfo>(m_CollectedCards),
				m_PokerScreen.IsNotNULL() ? m_PokerScreen.CollectionButton : null);
		}
		m_CollectedCards.Clear();
	}

	#region Показать победителей

	private IEnumerator ShowWinnersCoroutine(GameEndedEventArgs _Args)
	{
		// When StopAllCoroutines interrupts this, the two lines after the yield never run, which
		// is why StopWinnersCoroutine clears the flag and calls the hook itself.
		m_LastGameEndInfo = _Args;
		yield return StartCoroutine(ShowWinnersCoroutineInternal(_Args));
		m_LastGameEndInfo = null;
		ShowWinnersCoroutineDone(_Args);
	}

	void AddWinnerInfoToChat(PokerWinner winner)
	{
		// A winner with a hand value is announced with combination and cards; one without uses the
		// closed-cards message.
		if (winner.Cost != null)
		{
			AddChatText(new ChatText
			{
				Text = Utility.StringFormat(Language.Get("POKER_CHAT_PLAYER_WON"),
					DateTime.Now.ToShortTimeString(),
					winner.Nick,
					winner.MoneyWon.ToDisplayCurrencyString(true),
					winner.Cost != null ? winner.Cost.Combination.ToLocalizedName() : string.Empty,
					winner.Cost != null && winner.Cost.Cards != null
						? string.Join(" ", winner.Cost.Cards.Select(item => item.GetPokerCardLocalizedName()).ToArray()) : string.Empty),
				Nick = Language.Get("DEALER")
			});
		}
		else
		{
			AddChatText(new ChatText
			{
				Text = Utility.StringFormat(Language.Get("POKER_CHAT_PLAYER_WON_CLOSED_CARDS"),
					DateTime.Now.ToShortTimeString(),
					winner.Nick,
					winner.MoneyWon.ToDisplayCurrencyString(true)),
				Nick = Language.Get("DEALER")
			});
		}
	}

	/// <summary>
	/// Rake labels still animating. ShowRakeAnimation removes each at its end; StopWinnersCoroutine
	/// removes any left over.
	/// </summary>
	private List<UINode> m_Rakes = new List<UINode>();

	private void StopWinnersCoroutine()
	{
		// Runs only while a winners sequence is in progress.
		if (m_LastGameEndInfo == null)
		{
			return;
		}
		// Stops every coroutine on this component, not only the winners sequence.
		StopAllCoroutines();

		foreach (UINode node in m_Rakes)
		{
			if (node.IsNotNULL())
			{
				node.Remove(-1);
			}
		}
		m_Rakes.Clear();

		CleanupTable();
		BoardCards.ResetCardsHighlight();

		int i = 0;

		// Applies each winner's final money and last win without animation and removes leftover
		// highlights and stakes.
		foreach (PokerWinner winner in m_LastGameEndInfo.Winners)
		{
			if (winner == null)
				continue;
			// Posts chat only for winners the coroutine had not reached. For example, with 3
			// winners and m_LastWinnerPlayed = 1, only the third winner is added to chat.
			if (i > m_LastWinnerPlayed)
			{
				AddWinnerInfoToChat(winner);
			}

			PlayerPoker player = GetPlayer(winner.Place);
			if (player == null)
				continue;

			player.Money = winner.MoneyLeft;
			player.LastWin = winner.MoneyWon;

			GUIPlayerViewPortraitPoker pp = PlayersAnimator.GetPlayerView(winner.Place);
			if ((winner.Cards.Length == 2) && (winner.Cost != null))
			{
				pp = PlayersAnimator.GetPlayerView(winner.Place);
				if (pp.IsNotNULL())
				{
					pp.ResetPlayerCardsHighlight();
				}
			}
			if (pp.IsNotNULL())
			{
				pp.DeletePlayerStake();
			}

			i++;
		}

		// The card collection deferred during the winners sequence plays now, then the hook runs
		// and the flag is cleared.
		ShowCollectionAnimation();
		ShowWinnersCoroutineDone(m_LastGameEndInfo);
		m_LastGameEndInfo = null;
	}
	private IEnumerator ShowWinnersCoroutineInternal(GameEndedEventArgs _Args)
	{
		// Phase one reveals, for 1.5 s each, the two cards of winners that have a hand value.
		// Phase two animates each winner's rake and winnings in turn.
		LogPokerEvent(_Args, string.Format("Game ended. Winners: {0}", string.Join(", ", _Args.Winners.Select(item => item.Nick).ToArray())));
		m_LastWinnerPlayed = -1;

		CleanupTable();

		foreach (PokerWinner winner in _Args.Winners)
		{
			if ((winner != null) && (winner.Cards.Length == 2) && (winner.Cost != null))
			{
				GUIPlayerViewPortraitPoker view = PlayersAnimator.GetPlayerView(winner.Place);
				if (view.IsNotNULL())
				{
					view.ShowCardsAboveAvatar(winner.Cards);
					yield return StartCoroutine(TimeProvider.WaitForSeconds(1.5f));
				}
				else
				{
					// Yields one frame for winners without a seat view, instead of waiting 1.5 s.
					yield return null;
				}
			}
		}

		BoardCards.ResetCardsHighlight();

		if(ManualPlayer != null)
		{
			GUIPlayerViewPortraitPoker playerView = PlayersAnimator.GetPlayerView(ManualPlayer.PlaceIndex);
			if (playerView.IsNotNULL())
			{
				playerView.ResetPlayerCardsHighlight();
			}
		}

		// The pot restarts from the game amount and shrinks per winner. For example, 1000 with
		// rake 50 and wins of 600 and 350 shows 950, 350, then 0.
		State.TableMoney = _Args.GameAmount;

		foreach (PokerWinner winner in _Args.Winners)
		{
			// Incremented before the null check so the index always matches the winner's position
			// in the list.
			m_LastWinnerPlayed++;
			if (winner == null)
				continue;

			if (winner.RakeAmount > 0)
			{
				yield return StartCoroutine(ShowRakeAnimation(winner.RakeAmount));
			}

			PlayersAnimator.EnableWinnerEffect(winner.Place);

			PlayerPoker player = GetPlayer(winner.Place);

			if (player == null)
				continue;

			// The win is shown as the seat's stake while the chips fly, then zeroed after the 2 s
			// wait.
			player.Stake = winner.MoneyWon;
			player.Money = winner.MoneyLeft;
			player.State = "POKER_PLAYER_WINNER";
			player.LastWin = winner.MoneyWon;

			if ((winner.Cards.Length == 2) && (winner.Cost != null))
			{
				// When cards are shown, the winner text is replaced by the combination name, and
				// that combination is highlighted on board and seat.
				player.State = winner.Cost.Combination.ToName();

				m_CardCombinationLabel.Show(winner.Cost.Combination);
				HighlightCards(winner.Cost.Combination, winner.Cost.Cards.ToList(), winner.Place);
				HighlightedCardCombination = winner.Cost.Combination;
			}

			State.TableMoney -= winner.MoneyWon;
			UpdatePotLabel(State.TableMoney);

			AddWinnerInfoToChat(winner);

			// The chip stack is refilled with chips for this win and flown from the pot corner to
			// the seat centre.
			List<string> chipStyles = winner.MoneyWon.GetChipStyleFromValue();
			m_ChipStack.gameObject.SetActive(true);
			m_ChipStack.DeleteChips();
			m_ChipStack.CreateChips(chipStyles);
			
			SoundStore.PlaySfx2D("MoveChips");
		
			Vector3 startPos = m_ChipStack.ChipTransform.localPosition;

			GUIPlayerViewPortraitPoker view = PlayersAnimator.GetPlayerView(winner.Place);
			if (!view.IsNotNULL())
				continue;

			view.SetStake(player.Stake, true);

			// The target is converted into the chip stack's local space to match startPos.
			Vector3 endPos = m_ChipStack.ChipTransform.InverseTransformPoint(view.RectInWCS.center);

			m_ChipStack.MoveChips(startPos, endPos);

			yield return StartCoroutine(TimeProvider.WaitForSeconds(2f));

			BoardCards.ResetCardsHighlight();

			if ((winner.Cards.Length == 2) && (winner.Cost != null))
			{
				view = PlayersAnimator.GetPlayerView(winner.Place);
				if (view.IsNotNULL())
				{
					view.ResetPlayerCardsHighlight();
				}
			}

			if (player != null)
			{
				player.Stake = 0;
			}
			if (view.IsNotNULL())
			{
				view.DeletePlayerStake();
			}

			m_CardCombinationLabel.Hide();
			HighlightedCardCombination = CardCombination.None;

			yield return StartCoroutine(TimeProvider.WaitForNewFrame());
		}

		// After all winners, the pot label is hidden whatever amount is left.
		m_TablePot.gameObject.SetActive(false);

		yield return StartCoroutine(TimeProvider.WaitForSeconds(COLLECTION_ANIMATION_TIMEOUT));
		ShowCollectionAnimation();
		// Applies a suspend that arrived while winners were being shown.
		if (m_GameSuspendPhase)
		{
			ResetTableState();
		}
	}

	private IEnumerator ShowRakeAnimation(long _Amount)
	{
		// The rake leaves the pot even when no chip style exists and the label animation is
		// skipped.
		State.TableMoney -= _Amount;
		UpdatePotLabel(State.TableMoney);

		List<string> chipStyles = _Amount.GetChipStyleFromValue();
		UIStyle lastChipStyle = null;

		if (chipStyles.Count > 0)
			lastChipStyle = UIRender.GetStyle(chipStyles[chipStyles.Count - 1]);

		if (lastChipStyle == null)
			yield break;

		// The rake label starts at the pot label's rect, slides down by the pot height plus 4 (25
		// + 4 = 29) while fading in over 0.3 s, shows the amount for 0.6 s, then slides 50 further
		// while fading out.
		UINode node = UINode.Create(m_RootForBoardPot, "rake", m_TablePot.Rect, false);
		m_Rakes.Add(node);

		UILabel label = UILabel.Create(node, "pot", new Rect(0, 0, TablePotRect.width, TablePotRect.height), Language.Get("POKER_TABLE_RAKE"), TablePotLabelStyle);

		UIImage.Create(label, "Chip", new Rect(-12, -3, 32, 32), lastChipStyle);

		float t = 0;
		float start = node.transform.localPosition.y;
		float end = start - TablePotRect.height - 4;
		const float duration = 0.3f;

		while (t < duration)
		{
			float phase = Mathf.Clamp01(t / duration);
			node.transform.localPosition = new Vector3(node.transform.localPosition.x, Mathf.Lerp(start, end, phase),node.transform.localPosition.z);
			node.Alpha = phase;
			yield return null;
			// Stops if the table was destroyed during the frame wait.
			if (this.IsNULL())
				yield break;
			t += Time.deltaTime;
		}

		label.Text = _Amount.ToDisplayCurrencyString(true);

		yield return new WaitForSeconds(0.6f);
		if (this.IsNULL())
			yield break;

		t = 0;
		start = node.transform.localPosition.y;
		end = start - 50;

		while (t < duration)
		{
			float phase = Mathf.Clamp01(t / duration);
			node.transform.localPosition = new Vector3(node.transform.localPosition.x, Mathf.Lerp(start, end, phase), node.transform.localPosition.z);

			node.Alpha = 1-phase;
			yield return null;
			if (this.IsNULL())
				yield break;
			t += Time.deltaTime;
		}

		m_Rakes.Remove(node);
		node.Remove(-1);
	}

	/// <summary>
	/// Highlights the combination both on the board and on the given seat's cards; a missing seat
	/// view only skips the seat part.
	/// </summary>
	protected void HighlightCards(CardCombination _Combination, List<CardInfo> _Cards, int _PlaceIndex, bool _DoDim = true)
	{
		BoardCards.HighlightCards(_Combination, _Cards, _DoDim);

		GUIPlayerViewPortraitPoker view = PlayersAnimator.GetPlayerView(_PlaceIndex);
		if (!view.IsNotNULL())
			return;
		view.HighlightPlayerCards(_Combination, _Cards, _DoDim);
	}

	#endregion

	#region Pokerplaces

	/// <summary>
	/// Создает игровые плэйсы на покерном столе.
	/// </summary>
	protected override void CreateAndInitPokerPlaces()
	{
		// Five seats use configs 0, 2, 4, 6, 8, and nine seats use all of 0 to 8. Visual positions
		// count up in index order, so with five seats config 4 gets visual position 2.
		m_Places = new List<UIPokerPlace>();
		PlacePositionConfig[] placePositionConfig = DefaultPositions;

		List<int> allStandartPositions = new List<int> {0, 2, 4, 6, 8};
		if (State.SeatPlaces.Length == 9) allStandartPositions.AddRange(new List<int>() {1, 3, 5, 7});

		int visualPosition = 0;
		for (int index = 0; index < 9; index++)
		{
			if (!allStandartPositions.Contains(index)) continue;
			
			m_Places.Add(placePositionConfig[index].CreatePlace(
				m_RootForPokerPlaces,
				State.SeatPlaces,
				visualPosition, this, DisablePlaceButtons));
			visualPosition++;
		}

		foreach (UIPokerPlace uiPokerPlace in m_Places)
		{
			uiPokerPlace.ShowChair();
		}
	}

	protected override void CreateDealerChair(PokerTableInfo _TableInfo)
	{
		// VIP tables get the VIP variant of the dealer chair style.
		UIStyle style = UIRender.GetStyle(string.Format("chair_0{0}", (_TableInfo != null && _TableInfo.IsVip) ? "_vip" : string.Empty));

		UIImage.Create(
			m_RootForTableShadows, 
			"DealerChair",
			new Rect(-style.SpriteSize.width / 2 - 2.0f, -295, style.SpriteSize.width, style.SpriteSize.height), 
			style); 
	}

	protected void FreePokerPlaces()
	{
		// Removes every place node and empties the list.
		foreach (UIPokerPlace pokerPlace in m_Places)
		{
			pokerPlace.Remove(-1);
		}
		m_Places.Clear();
	}

	#endregion
}
