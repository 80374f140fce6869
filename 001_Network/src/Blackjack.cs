using System;
using System.Collections;
using System.Collections.Generic;
using Network;
using Network.Packets;
using UnityEngine;

/// <summary>
/// The blackjack table: the scene's own script. Init builds what the "BlackjackTable" scene
/// would hold (table setup with its places, dealer, dealer animator, card and chip stores,
/// camera, UI), seats the session's players, and then plays the table's events: each state event
/// (idle, bets, deal, insurance, check insurance, decisions) starts its round, the results are
/// kept for the next bets round (which pays them out), joins and leaves seat and remove players,
/// and bet events move the seats' stakes.
/// </summary>
public class Blackjack : ChipSceneTable
{
	#region Constants

	/// <summary>The number of seats.</summary>
	public const int PLACES = 3;

	/// <summary>Chip denominations in units of the table's minimum bet.</summary>

	/// <summary>The most table events played in one frame.</summary>
	private const int MAX_EVENTS_PER_FRAME = 16;

	#endregion

	#region Fields

	private BlackjackBaseDealerAnimator m_DealerAnimator;
	private Dealer m_Dealer;
	private BlackjackTableSetup m_TableSetup;
	private TableSetupAnimator m_TableAnimator;
	private GUICameraBlackjack m_GUICamera;
	private GUIPlayersAnimatorBlackjack m_GUIPlayersAnim;
	private GUIBlackjackMiscellaneous m_Miscellaneous;
	private GUIControlBarBlackjack m_GUIControlBar;
	private GUIBlackjackScreen m_Screen;
	private BlackjackCardStore m_CardStore;
	private ChipStoreBlackjack m_ChipStore;

	private BlackjackStateResultEventArgs m_LastResult;
	private bool m_Inited;
	private float m_SceneStartTime;
	private bool m_TutorialMode;

	private BlackjackPlayerAction m_ShownActions = BlackjackPlayerAction.None;
	private BlackjackTableInfo.RoundType m_ShownRound = BlackjackTableInfo.RoundType.None;
	private PlayerManualBlackjack m_ShownPlayer;

	#endregion

	#region Properties: scene parts

	/// <summary>Runs the dealer's steps: cards, chips, scores.</summary>
	public BlackjackBaseDealerAnimator DealerAnimator { get { return m_DealerAnimator; } }

	/// <summary>The dealer's figure (poses only, no art).</summary>
	public Dealer Dealer { get { return m_Dealer; } }

	/// <summary>The table's places: seats, hands, trays, deck.</summary>
	public BlackjackTableSetup TableSetup { get { return m_TableSetup; } }

	/// <summary>Moves the camera between the table views.</summary>
	public TableSetupAnimator TableAnimator { get { return m_TableAnimator; } }

	/// <summary>The table's camera (hides Table.GUICamera with the blackjack kind).</summary>
	public new GUICameraBlackjack GUICamera { get { return m_GUICamera; } }

	/// <summary>The seats' portraits and the sit/invite chairs.</summary>
	public GUIPlayersAnimatorBlackjack GUIPlayersAnim { get { return m_GUIPlayersAnim; } }

	/// <summary>Stack values, balloons, glow.</summary>
	public GUIBlackjackMiscellaneous Miscellaneous { get { return m_Miscellaneous; } }

	/// <summary>The buttons of the account's seat.</summary>
	public GUIControlBarBlackjack GUIControlBar { get { return m_GUIControlBar; } }

	/// <summary>The full-screen node that reports touches on the table.</summary>
	public GUIBlackjackScreen Screen { get { return m_Screen; } }

	/// <summary>The card objects' store.</summary>
	public BlackjackCardStore CardStore { get { return m_CardStore; } }

	/// <summary>The chip objects' store.</summary>
	public ChipStoreBlackjack ChipStore { get { return m_ChipStore; } }

	#endregion

	#region Properties: state

	/// <summary>The account's seat, or null when watching.</summary>
	public PlayerManualBlackjack ManualPlayer
	{
		get { return GetPlayerByID(Account.instance != null ? Account.instance.ID : 0) as PlayerManualBlackjack; }
	}

	/// <summary>True while the account watches (has no seat).</summary>
	public bool Spectate
	{
		get { return Session == null || Session.Spectate || ManualPlayer == null; }
	}

	/// <summary>True while the results of the last hand are paid out (spelling kept from the callers).</summary>
	public bool PayoutInProgrerss { get; set; }

	/// <summary>Seconds since the scene started.</summary>
	public float SceneTime { get { return Time.time - m_SceneStartTime; } }

	/// <summary>True in the tutorial table.</summary>
	public bool TutorialMode
	{
		get { return m_TutorialMode; }
		set { m_TutorialMode = value; }
	}

	public override bool IsTutorial { get { return m_TutorialMode; } }

	/// <summary>The running round, or null.</summary>
	public Round CurrentRound { get { return m_CurrRound; } }

	/// <summary>The table info of the session.</summary>
	public BlackjackTableInfo TableInfo
	{
		get { return Session != null ? Session.Table as BlackjackTableInfo : null; }
	}

	public override Rect ChatButtonRect
	{
		get
		{
			if (m_GUIControlBar.IsNotNULL() && m_GUIControlBar.ChatButton.IsNotNULL())
				return m_GUIControlBar.ChatButton.RectInWCS;
			return base.ChatButtonRect;
		}
	}

	#endregion

	#region Init

	/// <summary>
	/// Builds the scene, seats the session's players and starts listening to the table's events.
	/// Progress goes 0..1 through _LoadProgressUpdate.
	/// </summary>
	public override IEnumerator Init(Session _Info, string _SceneFileName, Action<float> _LoadProgressUpdate)
	{
		SceneFileName = _SceneFileName;
		Session = _Info;
		m_SceneStartTime = Time.time;
		m_ChipCategories = ReadChipCategories(TableInfo);
		Report(_LoadProgressUpdate, 0.1f);

		CreateSceneParts();
		Report(_LoadProgressUpdate, 0.4f);
		yield return null;

		CreateGUI();
		Report(_LoadProgressUpdate, 0.7f);
		yield return null;

		SubscribeEvents();
		if (TableInfo != null)
		{
			EventBuffer.BeginListenTable(TableInfo.ID);
			RestoreDealer(TableInfo);
			if (TableInfo.Players != null)
				foreach (PlayerInfo player in TableInfo.Players)
					AddBlackjackPlayer(player, false);
		}
		if (Session != null)
			Session.SpectateChanged += OnSpectateChanged;
		UpdateCamera();
		m_Inited = true;
		Report(_LoadProgressUpdate, 1f);
	}

	private static void Report(Action<float> _Progress, float _Value)
	{
		if (_Progress != null)
			_Progress(_Value);
	}

	private long[] ReadChipCategories(BlackjackTableInfo _Table)
	{
		// Chips from the table's minimum bet up: 1, 5, 25, 100, 500 times it.
		double min = 0;
		if (_Table != null && _Table.Category != null)
			min = _Table.Category.MinBet;
		return ScaleChips(min);
	}

	private static T CreatePart<T>(Transform _Parent, string _Name) where T : Component
	{
		Transform found = _Parent.FindChild(_Name);
		GameObject go = found != null ? found.gameObject : new GameObject(_Name);
		go.transform.parent = _Parent;
		T component = go.GetComponent<T>();
		if (component == null)
			component = go.AddComponent<T>();
		return component;
	}

	private static Transform CreateNode(Transform _Parent, string _Name, Vector3 _LocalPos)
	{
		Transform found = _Parent.FindChild(_Name);
		if (found != null)
			return found;
		GameObject go = new GameObject(_Name);
		go.transform.parent = _Parent;
		go.transform.localPosition = _LocalPos;
		return go.transform;
	}

	/// <summary>
	/// Creates what the scene holds: the table setup's places (three seats with one and two hand
	/// places each, dealer's hand, trays, deck), the camera, the dealer, the stores and the
	/// dealer animator.
	/// </summary>
	private void CreateSceneParts()
	{
		Transform root = ModelsRoot != null ? ModelsRoot : transform;

		// Camera first: the table setup reads two anchors under it.
		// The Camera goes on first: GUICamera takes it in Awake.
		Transform cameraNode = CreateNode(root, "Camera", Vector3.zero);
		if (cameraNode.GetComponent<Camera>() == null)
			cameraNode.gameObject.AddComponent<Camera>();
		m_GUICamera = CreatePart<GUICameraBlackjack>(root, "Camera");
		m_GUICamera.transform.position = new Vector3(0f, 2f, -1.5f);
		m_GUICamera.transform.rotation = Quaternion.Euler(50f, 0f, 0f);
		Transform listener = CreateNode(m_GUICamera.transform, "Listener", Vector3.zero);
		if (listener.GetComponent<AudioListener>() == null)
			listener.gameObject.AddComponent<AudioListener>();
		CreateNode(m_GUICamera.transform, "DealerCardUpPoint", new Vector3(0f, -0.3f, 1f));
		CreateNode(m_GUICamera.transform, "UpCardPoint", new Vector3(0f, -0.4f, 1f));
		base.GUICamera = m_GUICamera;

		m_TableAnimator = CreatePart<TableSetupAnimator>(root, "TableAnimator");

		Transform setupRoot = CreateNode(root, "TableSetup", Vector3.zero);
		BuildTableSetup(setupRoot);
		m_TableSetup = CreatePart<BlackjackTableSetup>(root, "TableSetup");

		m_CardStore = CreatePart<BlackjackCardStore>(root, "CardStore");
		m_ChipStore = CreatePart<ChipStoreBlackjack>(root, "ChipStore");
		m_Dealer = CreatePart<Dealer>(root, "Dealer");
		SoundStore = CreatePart<BlackjackSoundStore>(root, "SoundStore");

		m_GUICamera.Init(this);
		m_TableAnimator.Init(this);
		m_TableSetup.Init(this);
		m_ChipStore.Init(this);
		m_CardStore.Init(this);

		m_DealerAnimator = CreatePart<BlackjackBaseDealerAnimator>(root, "DealerAnimator");
		m_DealerAnimator.Init(this);
	}

	/// <summary>The children BlackjackTableSetup.Init finds by name, laid out around the table.</summary>
	private void BuildTableSetup(Transform _Setup)
	{
		Transform places = CreateNode(_Setup, "PlayerPlacesConfig", Vector3.zero);
		for (int i = 0; i < PLACES; i++)
		{
			// Seats on an arc in front of the dealer: left, middle, right.
			float x = (i - 1) * 0.6f;
			float z = i == 1 ? -0.5f : -0.35f;
			Transform seat = CreateNode(places, i.ToString(), new Vector3(x, 0f, z));

			Transform tray = CreateNode(seat, "TrayPlace", new Vector3(0f, 0f, -0.2f));
			if (tray.GetComponent<BlackjackChipTray>() == null)
				tray.gameObject.AddComponent<BlackjackChipTray>();

			Transform hands = CreateNode(seat, "HandsRoot", Vector3.zero);
			CreateNode(hands, "CardsPlace", new Vector3(0f, 0f, 0.1f));
			for (int n = 1; n <= 2; n++)
			{
				Transform handsN = CreateNode(hands, "Hands" + n, Vector3.zero);
				for (int h = 0; h < n; h++)
				{
					float hx = n == 1 ? 0f : (h == 0 ? -0.12f : 0.12f);
					Transform hand = CreateNode(handsN, "Hand" + h, new Vector3(hx, 0f, 0f));
					for (int s = 0; s < 3; s++)
						CreateNode(hand, "StackPlace" + s, new Vector3(0.05f * s, 0f, -0.05f));
					CreateNode(hand, "CardsPlace", new Vector3(0f, 0f, 0.08f));
					CreateNode(hand, "HandStatusPlace", new Vector3(0f, 0f, 0.2f));
				}
			}

			CreateNode(seat, "BetPlace", new Vector3(0f, 0f, -0.05f));
			Transform avatar = CreateNode(seat, "AvatarPlace", new Vector3(0f, 0f, -0.3f));
			CreateNode(avatar, "Chair", new Vector3(0f, 0f, -0.05f));
			CreateNode(seat, "Insurance", new Vector3(0f, 0f, 0.15f));
			CreateNode(seat, "InsurancePay", new Vector3(0f, 0f, 0.25f));
			// The bet zone's first child is its glow (GUIBlackjackMiscellaneous.ShowGlow), off until shown.
			Transform glow = CreateNode(CreateNode(seat, "BetZone", new Vector3(0f, 0f, -0.05f)), "Glow", Vector3.zero);
			if (glow.GetComponent<Animation>() == null)
				glow.gameObject.AddComponent<Animation>();
			glow.gameObject.SetActive(false);
			CreateNode(seat, "StackValue", new Vector3(0f, 0.05f, -0.05f));
		}

		// Dealer's chip tray: ten columns of chips.
		Transform dealerTray = CreateNode(_Setup, "DealersTray", new Vector3(0f, 0f, 0.5f));
		if (dealerTray.GetComponent<MeshRenderer>() == null)
			dealerTray.gameObject.AddComponent<MeshRenderer>();
		TrayPositions trayPositions = dealerTray.GetComponent<TrayPositions>();
		if (trayPositions == null)
			trayPositions = dealerTray.gameObject.AddComponent<TrayPositions>();
		TrayChips[] dealerColumns = new TrayChips[10];
		for (int i = 0; i < dealerColumns.Length; i++)
			dealerColumns[i] = TrayChips.CreateColumn(dealerTray.position + new Vector3(-0.25f + 0.05f * i, 0f, 0f), new Vector3(0f, 0.004f, 0f), 20, Quaternion.identity);
		trayPositions.Trays = dealerColumns;

		// The players' trays: one row of chips for each seat. Awake reads the positions, so the
		// object is activated only once they are set.
		Transform playersTray = _Setup.FindChild("PlayersTray");
		if (playersTray == null)
		{
			GameObject go = new GameObject("PlayersTray");
			go.SetActive(false);
			go.transform.parent = _Setup;
			BlackjackTrayMaster master = go.AddComponent<BlackjackTrayMaster>();
			TrayChips[] seats = new TrayChips[PLACES];
			for (int i = 0; i < PLACES; i++)
				seats[i] = TrayChips.CreateColumn(new Vector3((i - 1) * 0.6f - 0.1f, 0f, -0.55f), new Vector3(0.04f, 0f, 0f), 10, Quaternion.identity);
			master.InitPositions(seats, dealerTray.GetComponent<MeshRenderer>().material);
			go.SetActive(true);
		}

		Transform dealersHand = CreateNode(_Setup, "DealersHand", new Vector3(0f, 0f, 0.3f));
		CreateNode(dealersHand, "DealerCardBottomPoint", Vector3.zero);
		CreateNode(dealersHand, "HandStatusPlace", new Vector3(0f, 0f, 0.12f));

		CreateNode(_Setup, "PyaoutWinPlace", new Vector3(0f, 0f, 0.45f));
		CreateNode(_Setup, "InsurancePlace", new Vector3(0f, 0f, 0.2f));
		CreateNode(_Setup, "Shoose", new Vector3(0.5f, 0f, 0.4f));
		CreateNode(_Setup, "Deck", new Vector3(0.5f, 0.05f, 0.4f));
		CreateNode(_Setup, "DeckBox", new Vector3(-0.5f, 0f, 0.4f));
	}

	/// <summary>The UI: the touch screen, the chat and message roots, portraits, balloons, control bar.</summary>
	private void CreateGUI()
	{
		m_Screen = GUIBlackjackScreen.Instantiate(this);
		UIRootForPlayerChat = UINode.Create(this, "UIRootForPlayerChat", RectInLCS, false);
		m_GUIPlayersAnim = GUIPlayersAnimatorBlackjack.Instantiate(this);
		m_GUIPlayersAnim.Init();
		m_Miscellaneous = GUIBlackjackMiscellaneous.Instantiate(this);
		m_GUIControlBar = GUIControlBarBlackjack.Instantiate(this);
		UIRootForMessage = UINode.Create(this, "UIRootForMessage", RectInLCS, false);
		GUIFreeChatMsg = GUIFreeChatView.Instantiate(this);
		GUIGiftAnim = GUIGiftAnimator.Instantiate(this);
	}

	/// <summary>Shows the dealer's cards of the table state a late joiner gets.</summary>
	private void RestoreDealer(BlackjackTableInfo _Table)
	{
		if (_Table.DealerCards == null || _Table.DealerCards.Length == 0)
			return;
		if (_Table.Round == BlackjackTableInfo.RoundType.None || _Table.Round == BlackjackTableInfo.RoundType.Bets)
			return;
		List<CardInfo> cards = new List<CardInfo>(_Table.DealerCards);
		// Before the dealer plays, the hole card is face down.
		if (cards.Count == 1 && _Table.Round != BlackjackTableInfo.RoundType.Result)
			cards.Add(null);
		m_DealerAnimator.DealDiff(null, 0, cards.ToArray(), null, true);
		m_DealerAnimator.SetPoints(null, 0, _Table.DealerHandState, true, -1, true, false, true);
	}

	#endregion

	#region Lifecycle

	protected override void DoUpdate()
	{
		base.DoUpdate();
		if (!m_Inited)
			return;

		if (TableInfo != null)
		{
			int played = 0;
			while (played < MAX_EVENTS_PER_FRAME && EventBuffer.Update(TableInfo.ID))
				played++;
		}

		if (m_CurrRound != null)
			m_CurrRound.Update();

		UpdateControlBar();
	}

	protected override void DoDestroy()
	{
		UnsubscribeEvents();
		if (Session != null)
			Session.SpectateChanged -= OnSpectateChanged;
		StopRound();
		foreach (PlayerBase player in new List<PlayerBase>(Players))
		{
			PlayerBlackjack bj = player as PlayerBlackjack;
			if (bj != null)
				bj.StopListening();
		}
		if (TableInfo != null)
			EventBuffer.FinishListenTable(TableInfo.ID);
		base.DoDestroy();
	}

	/// <summary>Shows the account's actions on the control bar when they or the round change.</summary>
	private void UpdateControlBar()
	{
		if (m_GUIControlBar.IsNULL() || TableInfo == null)
			return;
		PlayerManualBlackjack manual = ManualPlayer;
		BlackjackPlayerAction actions = manual != null && !manual.Leave ? manual.Actions : BlackjackPlayerAction.None;
		if (manual == m_ShownPlayer && actions == m_ShownActions && TableInfo.Round == m_ShownRound)
			return;
		m_ShownPlayer = manual;
		m_ShownActions = actions;
		m_ShownRound = TableInfo.Round;
		m_GUIControlBar.UpdateActions(actions, manual, TableInfo.Round);
	}

	#endregion

	#region Events

	private void SubscribeEvents()
	{
		EventSink.BlackjackStateIdle += EventSink_StateIdle;
		EventSink.BlackjackStateBets += EventSink_StateBets;
		EventSink.BlackjackStateDeal += EventSink_StateDeal;
		EventSink.BlackjackStateInsure += EventSink_StateInsure;
		EventSink.BlackjackStateCheck += EventSink_StateCheck;
		EventSink.BlackjackStateResult += EventSink_StateResult;
		EventSink.BlackjackPlayerDecision += EventSink_PlayerDecision;
		EventSink.BlackjackPlayerJoin += EventSink_PlayerJoin;
		EventSink.BlackjackPlayerLeave += EventSink_PlayerLeave;
		EventSink.BlackjackPlayerBet += EventSink_PlayerBet;
	}

	private void UnsubscribeEvents()
	{
		EventSink.BlackjackStateIdle -= EventSink_StateIdle;
		EventSink.BlackjackStateBets -= EventSink_StateBets;
		EventSink.BlackjackStateDeal -= EventSink_StateDeal;
		EventSink.BlackjackStateInsure -= EventSink_StateInsure;
		EventSink.BlackjackStateCheck -= EventSink_StateCheck;
		EventSink.BlackjackStateResult -= EventSink_StateResult;
		EventSink.BlackjackPlayerDecision -= EventSink_PlayerDecision;
		EventSink.BlackjackPlayerJoin -= EventSink_PlayerJoin;
		EventSink.BlackjackPlayerLeave -= EventSink_PlayerLeave;
		EventSink.BlackjackPlayerBet -= EventSink_PlayerBet;
	}

	private void EventSink_StateIdle(BlackjackStateIdleEventArgs _Args)
	{
		if (!CheckEvent(_Args))
			return;
		m_LastResult = null;
		StartRound(new BlackjackRoundIdle(this, _Args));
	}

	private void EventSink_StateBets(BlackjackStateBetsEventArgs _Args)
	{
		if (!CheckEvent(_Args))
			return;
		// A bets state for the running bets round only updates it (the round listens itself).
		BlackjackRoundBets running = m_CurrRound as BlackjackRoundBets;
		if (running != null && running.ID == _Args.DealID && running.IsRunning)
			return;
		BlackjackStateResultEventArgs result = m_LastResult;
		m_LastResult = null;
		EnsurePlayers(_Args.Players);
		StartRound(new BlackjackRoundBets(_Args, result, this));
	}

	private void EventSink_StateDeal(BlackjackStateDealEventArgs _Args)
	{
		if (!CheckEvent(_Args))
			return;
		EnsurePlayers(_Args.Players);
		StartRound(new BlackjackRoundDeal(_Args, this));
	}

	private void EventSink_StateInsure(BlackjackStateInsureEventArgs _Args)
	{
		if (!CheckEvent(_Args))
			return;
		EnsurePlayers(_Args.Players);
		StartRound(new BlackjackRoundInsurance(_Args, this));
	}

	private void EventSink_StateCheck(BlackjackStateCheckEventArgs _Args)
	{
		if (!CheckEvent(_Args))
			return;
		EnsurePlayers(_Args.Players);
		StartRound(new BlackjackRoundCheckInsurance(_Args, this));
	}

	private void EventSink_StateResult(BlackjackStateResultEventArgs _Args)
	{
		if (!CheckEvent(_Args))
			return;
		// The results are paid out by the next bets round.
		EnsurePlayers(_Args.Players);
		m_LastResult = _Args;
		if (TableInfo != null)
			TableInfo.Round = BlackjackTableInfo.RoundType.Result;
		ResetActionsForAllPlayers();
	}

	private void EventSink_PlayerDecision(BlackjackPlayerDecisionEventArgs _Args)
	{
		if (!CheckEvent(_Args))
			return;
		if (m_CurrRound is BlackjackRoundDecisions && m_CurrRound.ID == _Args.DealID && m_CurrRound.IsRunning)
			return;
		StartRound(new BlackjackRoundDecisions(this, _Args));
	}

	private void EventSink_PlayerJoin(BlackjackPlayerJoinEventArgs _Args)
	{
		if (!CheckEvent(_Args) || _Args.Player == null)
			return;
		PlayerBase existing = GetPlayerByID(_Args.Player.ID);
		if (existing != null && !existing.Leave)
			return;
		AddBlackjackPlayer(_Args.Player, true);
	}

	private void EventSink_PlayerLeave(BlackjackPlayerLeaveEventArgs _Args)
	{
		if (!CheckEvent(_Args))
			return;
		PlayerBase player = GetPlayerByID(_Args.PlayerID);
		bool own = Account.instance != null && _Args.PlayerID == Account.instance.ID;
		if (player != null)
		{
			player.Leave = true;
			player.Unitialize();
			RemovePlayer(player);
			Destroy(player.gameObject);
		}
		if (own && Session != null && !Session.Spectate)
			Session.Spectate = true;
	}

	private void EventSink_PlayerBet(BlackjackPlayerBetEventArgs _Args)
	{
		if (!CheckEvent(_Args))
			return;
		PlayerBlackjack player = GetPlayerByID(_Args.PlayerID) as PlayerBlackjack;
		if (player == null || !player.InGame())
			return;
		BlackjackHandInfo hand = player.GetHand(_Args.HandID);
		if (hand != null)
			hand.Amount = _Args.Amount;
		player.BjInfo.Confirmed = _Args.Confirmed;
		player.BjInfo.DAmount = _Args.DAmount;
		player.Money = _Args.DAmount;
		player.SetConfirm(_Args.Confirmed);
		// The stack follows the bet the server holds (the account's own bet comes back the same
		// way while it is built); its value shows for a while until the bet is confirmed.
		bool confirmed = _Args.Confirmed;
		m_DealerAnimator.Stack(player, _Args.Amount, null, () =>
		{
			if (player.InGame())
				m_Miscellaneous.ShowStackValue(player, !confirmed);
		}, false, _Args.HandID);
	}

	private void OnSpectateChanged(bool _Spectate)
	{
		UpdateCamera();
	}

	#endregion

	#region Players

	public override bool GetRectForPlayer(PlayerBase _Player, ref Rect _Rect)
	{
		return m_GUIPlayersAnim.IsNotNULL() && m_GUIPlayersAnim.GetRectForPlayer(_Player, ref _Rect);
	}

	public override UINode GetGiftView(ulong _PlayerID)
	{
		return m_GUIPlayersAnim.IsNotNULL() ? m_GUIPlayersAnim.GetGiftView(_PlayerID) : null;
	}

	private void AddBlackjackPlayer(PlayerInfo _Info, bool _Created)
	{
		BlackjackPlayerInfo info = _Info as BlackjackPlayerInfo;
		if (info == null)
			return;
		bool own = Account.instance != null && info.ID == Account.instance.ID;
		PlayerBlackjack player;
		if (own)
			player = Utility.CreateObject<PlayerManualBlackjack>(transform, "PlayerManual");
		else
			player = Utility.CreateObject<PlayerHostBlackjack>(transform, "PlayerHost_" + info.Place);
		AddPlayer(player);
		player.Initialize(this, info, _Created);
		if (own && Session != null && Session.Spectate)
			Session.Spectate = false;
	}

	/// <summary>
	/// Seats the players a state event lists that the table does not show yet (a join missed
	/// while loading): the rounds expect a player object at every listed place.
	/// </summary>
	private void EnsurePlayers(PlayerInfo[] _Players)
	{
		if (_Players == null)
			return;
		foreach (PlayerInfo info in _Players)
		{
			BlackjackPlayerInfo bj = info as BlackjackPlayerInfo;
			if (bj == null)
				continue;
			PlayerBase seated = GetPlayerByPlace(bj.Place);
			if (seated != null && !seated.Leave)
				continue;
			PlayerBase byID = GetPlayerByID(bj.ID);
			if (byID != null && !byID.Leave)
				continue;
			AddBlackjackPlayer(bj, false);
		}
	}

	/// <summary>Clears the actions (and their timers) of every seat.</summary>
	public void ResetActionsForAllPlayers()
	{
		foreach (PlayerBase player in Players)
		{
			PlayerBlackjack bj = player as PlayerBlackjack;
			if (bj != null && bj.InGame())
				bj.SetActions(bj.BjInfo != null && TableInfo != null ? TableInfo.DealID : 0, bj.HandId, BlackjackPlayerAction.None);
		}
	}

	/// <summary>Takes cards and chips off the table (in the dealer's queue), then calls _OnFinish.</summary>
	public void ClearTable(Action _OnFinish)
	{
		m_DealerAnimator.ClearBank(false);
		m_DealerAnimator.Reset(() =>
		{
			foreach (PlayerBase player in Players)
			{
				PlayerBlackjack bj = player as PlayerBlackjack;
				if (bj != null && bj.InGame())
					m_Miscellaneous.RemoveStackValue(bj, true);
			}
			if (_OnFinish != null)
				_OnFinish();
		});
	}

	/// <summary>Clears the table at once: dealer steps, cards, chips, payouts.</summary>
	public void HardReset()
	{
		m_DealerAnimator.HardReset();
		PayoutInProgrerss = false;
		foreach (PlayerBase player in Players)
		{
			PlayerBlackjack bj = player as PlayerBlackjack;
			if (bj != null && bj.InGame())
				bj.HardReset();
		}
	}

	/// <summary>Zooms to the account's seat (_Show) or back to the table.</summary>
	public void ShowPlace(bool _Show)
	{
		PlayerManualBlackjack manual = ManualPlayer;
		if (m_GUICamera == null)
			return;
		if (manual == null || Spectate)
		{
			m_GUICamera.Spectate();
			return;
		}
		m_GUICamera.ShowPlace(manual.PlaceIndex, _Show);
	}

	/// <summary>Leaves the seat and keeps watching: BLACKJACK_STANDUP.</summary>
	public void StandupFromTable()
	{
		if (Session == null || Session.Table == null || Spectate)
			return;
		GameClient.instance.Send(new StandupBlackjack(Session.Table.ID, () =>
		{
			// The server's standup event removes the seat; Spectate follows.
		}, _Error =>
		{
			LogError("Standup failed: " + _Error);
		}, null));
	}

	private void UpdateCamera()
	{
		if (m_GUICamera == null || m_TableAnimator == null)
			return;
		ShowPlace(false);
	}

	#endregion
}
