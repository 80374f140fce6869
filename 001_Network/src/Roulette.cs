using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ActionNs;

/// <summary>
/// The roulette table scene's own script ("RouletteTable"). The start gives the scene as one object
/// holding this component; Init creates what the scene would hold (models root, table config,
/// betting cells, wheel, ball, chip store and animator, boards, camera, control and info bars,
/// history, tutorial), seats the players of the session and then runs rounds: a spin event from the
/// server (EventSink.GameActionSpin) starts a RouletteRoundSpin, single play runs RouletteRoundFree
/// (NewFreeState). It also tells the chip code the table's denominations (IChipInfoProvider).
/// </summary>
public class Roulette : ChipSceneTable
{
	#region Nested types
	/// <summary>Why a bet cannot be placed.</summary>
	public enum BetErrorCode
	{
		NONE,
		PLAYER_MONEY_LIMIT,
		MAX_CELL_LIMIT,
		MIN_CELL_LIMIT,
		TABLE_BET_LIMIT,
		UNKNOWN_CHIP,
		ANONCE_LIMIT
	}

	/// <summary>The scene parts a TableSetup points at by name (voice panel, cells root, tap view).</summary>
	public class SceneConfig
	{
		/// <summary>The dealer voice panel.</summary>
		public GameObject Voice;
		/// <summary>The root of the betting cells.</summary>
		public GameObject Cells;
		/// <summary>The tap view of the voice panel.</summary>
		public GameObject TapViewVoice;
	}
	#endregion

	#region Constants
	/// <summary>The chip denominations used when the table category gives none.</summary>
	/// <summary>Cell size on the layout (world units).</summary>
	private const float CELL_WIDTH = 0.1f;
	private const float CELL_DEPTH = 0.1f;
	#endregion

	#region Fields
	[SerializeField] public Material m_SharedTabloMaterial;

	private ChipAnimator m_ChipAnimator;
	private ChipStoreRoulette m_ChipStore;
	private TableConfig m_TableConfig;
	private GUIControlBar m_GUIControlBar;
	private GUIInfoBar m_GUIInfoBar;
	private GUITutorial m_GUITutorial;
	private GUIPlayersAnimator m_GUIPlayersAnim;
	private GUIHistory m_History;
	private GUICameraRoulette m_GUICamera;
	private TableAnimationManager m_TableAnimation;
	private Tablo m_Tablo;
	private TabloNum m_TabloNum;
	private TabloVoice m_TabloVoice;
	private GUIResult m_GUIResult;
	private Weight m_Weight;
	private Ball m_Ball;
	private Wheel m_Wheel;
	private RouletteTimer m_Timer = new RouletteTimer();
	private SceneConfig m_Config = new SceneConfig();

	private List<Cell> m_CellObjectsList = new List<Cell>();
	private Dictionary<ulong, Cell> m_Cells = new Dictionary<ulong, Cell>();
	private List<Anonce> m_AnonceTrackList = new List<Anonce>();
	private Dictionary<BallType, GameObject> m_BallModels = new Dictionary<BallType, GameObject>();

	private CellType m_Result = CellType.Unknown;
	private ulong m_SpinID;
	private bool m_FirstSpin = true;
	private bool m_TutorialMode;
	private bool m_ShowOpponentsChips = true;
	private bool m_ScaleCells;
	private bool m_HelpIsOpened;
	private TableAnimationManager.TableAnimationState m_CurrAnimation = TableAnimationManager.TableAnimationState.DEFAULT;

	private TrackListStore m_TrackListStore;
	private TrackListStore.TrackDesc m_CurrentTrackDesc;
	private bool m_TrackReverse;
	private BallType m_TrackBallType = BallType.B18;

	private List<GameActionSpinEventArgs> m_PendingSpins = new List<GameActionSpinEventArgs>();
	private List<PlayerBetsEventArgs> m_BetEvents = new List<PlayerBetsEventArgs>();
	private bool m_Inited;
	private UINode m_UIRootForDraggedChip;
	private UINode m_UIRootForMenu;
	#endregion

	#region Events
	/// <summary>Raised when the player stops playing and becomes a spectator.</summary>
	public event Action ON_SWITCH_TO_SPECTATE;
	#endregion

	#region Properties: scene parts
	public ChipAnimator ChipAnimator { get { return m_ChipAnimator; } }
	public ChipStoreRoulette ChipStore { get { return m_ChipStore; } }
	public TableConfig TableConfig { get { return m_TableConfig; } }
	public GUIControlBar GUIControlBar { get { return m_GUIControlBar; } }
	public GUIInfoBar GUIInfoBar { get { return m_GUIInfoBar; } }
	public GUITutorial GUITutorial { get { return m_GUITutorial; } }
	public GUIPlayersAnimator GUIPlayersAnim { get { return m_GUIPlayersAnim; } }
	public GUIHistory History { get { return m_History; } }
	/// <summary>The table's camera (hides Table.GUICamera with the roulette kind).</summary>
	public new GUICameraRoulette GUICamera { get { return m_GUICamera; } }
	public TableAnimationManager TableAnimation { get { return m_TableAnimation; } }
	public Tablo Tablo { get { return m_Tablo; } }
	public TabloNum TabloNum { get { return m_TabloNum; } }
	public TabloVoice TabloVoice { get { return m_TabloVoice; } }
	public GUIResult GUIResult { get { return m_GUIResult; } }
	public Weight Weight { get { return m_Weight; } }
	public Ball Ball { get { return m_Ball; } }
	public Wheel Wheel { get { return m_Wheel; } }
	public RouletteTimer Timer { get { return m_Timer; } }
	/// <summary>The betting cells, in layout order.</summary>
	public List<Cell> CellObjectsList { get { return m_CellObjectsList; } }
	/// <summary>The betting cells by the hash of the numbers they cover.</summary>
	public Dictionary<ulong, Cell> Cells { get { return m_Cells; } }
	/// <summary>The announce sectors of the racetrack, by wheel number (index = table number).</summary>
	public List<Anonce> AnonceTrackList { get { return m_AnonceTrackList; } }
	/// <summary>Parent of the dragged chip view.</summary>
	public UINode UIRootForDraggedChip { get { return m_UIRootForDraggedChip ?? this; } }
	/// <summary>Parent of the game menu.</summary>
	public UINode UIRootForMenu { get { return m_UIRootForMenu ?? this; } }
	#endregion

	#region Properties: layers
	public int LayerCell { get { return Layers.Cell; } }
	public int LayerButton { get { return Layers.Button; } }
	public int LayerAnonce { get { return Layers.Anonce; } }
	public int LayerTablePlane { get { return Layers.TablePlane; } }
	#endregion

	#region Properties: state
	/// <summary>The round running now.</summary>
	public Round CurrRound { get { return m_CurrRound; } }
	/// <summary>The running round when it takes player input (the spin round), else null.</summary>
	public IControl CurrControlRound { get { return m_CurrRound as IControl; } }
	/// <summary>The number drawn by the last spin.</summary>
	public CellType Result { get { return m_Result; } }
	/// <summary>The server's id of the current spin, sent with every bet.</summary>
	public ulong SpinID { get { return m_SpinID; } }
	/// <summary>True until the first spin after joining has been played.</summary>
	public bool FirstSpin { get { return m_FirstSpin; } }
	public bool TutorialMode { get { return m_TutorialMode; } set { m_TutorialMode = value; } }
	public bool ShowOpponentsChips { get { return m_ShowOpponentsChips; } set { m_ShowOpponentsChips = value; } }
	/// <summary>True while the cells are drawn enlarged (the finger is on the layout).</summary>
	public bool ScaleCells { get { return m_ScaleCells; } set { m_ScaleCells = value; } }
	public bool HelpIsOpened { get { return m_HelpIsOpened; } set { m_HelpIsOpened = value; } }
	public TableAnimationManager.TableAnimationState CurrAnimation { get { return m_CurrAnimation; } set { m_CurrAnimation = value; } }
	/// <summary>True when the layout can be enlarged (the table has an animation manager).</summary>
	public bool SupportEnlargeTable { get { return m_TableAnimation != null; } }
	/// <summary>The wheel kind of the table (European, French, American).</summary>
	public RouletteType TableType
	{
		get
		{
			RouletteTableInfo info = Session != null ? Session.Table as RouletteTableInfo : null;
			return info != null ? info.Type : RouletteType.European;
		}
	}
	/// <summary>The recorded track the ball replays this spin.</summary>
	public TrackListStore.TrackDesc CurrentTrackDesc { get { return m_CurrentTrackDesc; } }
	/// <summary>True when the track is replayed mirrored (the ball runs the other way).</summary>
	public bool TrackReverse { get { return m_TrackReverse; } }
	/// <summary>The ball kind of the current track.</summary>
	public BallType TrackBallType { get { return m_TrackBallType; } }
	/// <summary>The wheel angle of one number pocket, in degrees.</summary>
	public float ZoneAngle { get { return 360f / Wheel.GetCells(TableType).Length; } }
	#endregion

	#region Table
	public override bool IsTutorial { get { return m_TutorialMode; } }
	#endregion

	#region Init
	/// <summary>
	/// Builds the scene and seats the session's players. Progress goes 0..1 through _LoadProgressUpdate.
	/// </summary>
	public override IEnumerator Init(Session _Info, string _SceneFileName, Action<float> _LoadProgressUpdate)
	{
		SceneFileName = _SceneFileName;
		Session = _Info;
		// The scene's 3D objects sit under the scene's own object.
		typeof(SceneTable).GetField("m_3DObjectsRoot", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(this, transform);
		RouletteTableInfo table = _Info != null ? _Info.Table as RouletteTableInfo : null;
		m_ChipCategories = ReadChipCategories(table);
		Report(_LoadProgressUpdate, 0.1f);

		CreateSceneParts();
		Report(_LoadProgressUpdate, 0.4f);
		yield return null;

		CreateCells(table);
		CreateAnonceTrack(m_Config.Cells.transform);
		SetupTable(ModelsRoot != null ? ModelsRoot : transform);
		// The cells' and tray's chip stacks, on the table's set-up places.
		m_ChipStore.Init(this);
		Report(_LoadProgressUpdate, 0.6f);
		yield return null;

		CreateGUI();
		m_TrackListStore = new TrackListStore(TableType, m_TrackBallType);
		Report(_LoadProgressUpdate, 0.8f);

		SubscribeEvents();
		if (_Info != null && _Info.Table != null && _Info.Table.Players != null)
			foreach (PlayerInfo player in _Info.Table.Players)
				AddRoulettePlayer(player, false);
		m_Inited = true;

		// Single play (no table) starts with free betting; a table waits for the server's spin.
		if (_Info == null || _Info.Table == null || _Info.IsSingle)
			NewFreeState();
		else
			ProcessPendingSpins();
		Report(_LoadProgressUpdate, 1f);
	}

	private static void Report(Action<float> _Progress, float _Value)
	{
		if (_Progress != null)
			_Progress(_Value);
	}

	private long[] ReadChipCategories(RouletteTableInfo _Table)
	{
		// The chips of the table's category (CATEGORY/CHIPS, sorted), one for each chip type; an unknown
		// category's placeholder holds a single chip of 0.
		if (_Table != null && _Table.Category != null && _Table.Category.Chips.Length > 0 && _Table.Category.Chips[0] > 0)
			return _Table.Category.Chips;
		// Else chips from the table's smallest allowed straight bet up: 1, 5, 25, 100, 500 times it.
		double min = 0;
		if (_Table != null && _Table.Category != null && _Table.Category.Bets != null)
		{
			BetMinMax straight;
			if (_Table.Category.Bets.TryGetValue(1, out straight))
				min = straight.MinBet;
		}
		return ScaleChips(min);
	}

	private T CreatePart<T>(Transform _Parent, string _Name) where T : Component
	{
		Transform found = _Parent.FindChild(_Name);
		GameObject go = found != null ? found.gameObject : new GameObject(_Name);
		go.transform.parent = _Parent;
		T component = go.GetComponent<T>();
		if (component == null)
			component = go.AddComponent<T>();
		return component;
	}

	/// <summary>The child at _Path ("a/b") under _Parent, made when the scene has none.</summary>
	private static Transform Child(Transform _Parent, string _Path)
	{
		foreach (string name in _Path.Split('/'))
		{
			Transform child = _Parent.FindChild(name);
			if (child == null)
			{
				child = new GameObject(name).transform;
				child.parent = _Parent;
			}
			_Parent = child;
		}
		return _Parent;
	}

	private void CreateSceneParts()
	{
		Transform root = ModelsRoot != null ? ModelsRoot : transform;
		m_TableConfig = CreatePart<TableConfig>(root, "TableConfig");
		m_ChipStore = CreatePart<ChipStoreRoulette>(root, "ChipStore");
		// The bank places the payout flies chips to (ChipAnimator.Awake finds them by name).
		foreach (string place in new string[] { "own_red", "own_green", "own_blue", "own_yellow", "own_purple", "opp_0", "opp_1", "opp_2", "opp_3", "opp_4" })
			Child(root, "ChipAnimator/PayoutBankPlaces/" + place);
		m_ChipAnimator = CreatePart<ChipAnimator>(root, "ChipAnimator");
		// The bank's static chip labels (own chips, then the opponents', then own again), as the scene sets them.
		ChipAnimator.StaticChipsLabelDesc[] labels = new ChipAnimator.StaticChipsLabelDesc[15];
		ChipType[] labelTypes = { ChipType.Red, ChipType.Green, ChipType.Blue, ChipType.Yellow, ChipType.Purple };
		for (int i = 0; i < labels.Length; ++i)
			labels[i] = new ChipAnimator.StaticChipsLabelDesc() { ChipType = labelTypes[i % 5], Label = CreateText(Child(root, "ChipAnimator/StaticChipsLabels"), i.ToString()).transform };
		typeof(ChipAnimator).GetField("m_StaticChipsLabels", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(m_ChipAnimator, labels);
		m_Wheel = CreatePart<Wheel>(root, "Wheel");
		// The ball's rolling sounds play on its own audio source, through its low-pass filter.
		Child(root, "Ball").gameObject.AddComponent<AudioSource>();
		Child(root, "Ball").gameObject.AddComponent<AudioLowPassFilter>();
		m_Ball = CreatePart<Ball>(root, "Ball");
		Child(root, "Weight/WeightShadow").gameObject.AddComponent<MeshRenderer>();
		m_Weight = CreatePart<Weight>(root, "Weight");
		m_Tablo = CreatePart<Tablo>(root, "Tablo");
		m_TabloNum = CreatePart<TabloNum>(root, "TabloNum");
		if (m_TabloNum.GetComponent<TextMesh>() == null)
			m_TabloNum.gameObject.AddComponent<TextMesh>();
		m_TabloVoice = CreatePart<TabloVoice>(root, "TabloVoice");
		// The dealer's messages play their voice lines through the table's store (GUIDealerMessage).
		SoundStore = CreatePart<RouletteSoundStore>(root, "SoundStore");
		m_GUIResult = CreatePart<GUIResult>(root, "GUIResult");
		m_History = CreateHistory(root);
		// The camera's engine camera and its view animations come first: GUICamera.Awake takes them.
		if (Child(root, "Camera").GetComponent<Camera>() == null)
		{
			Child(root, "Camera").gameObject.AddComponent<Camera>();
			Child(root, "Camera").gameObject.AddComponent<Animation>();
		}
		m_GUICamera = CreatePart<GUICameraRoulette>(root, "Camera");
		base.GUICamera = m_GUICamera;
		m_GUICamera.transform.position = new Vector3(0f, 2f, 0f);
		m_GUICamera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);

		m_Config.Voice = m_TabloVoice.gameObject;
		m_Config.Cells = CreatePart<Transform>(root, "Cells").gameObject;
		m_Config.TapViewVoice = CreatePart<Transform>(m_TabloVoice.transform, "TapView").gameObject;

		foreach (BallType type in Enum.GetValues(typeof(BallType)))
		{
			GameObject model = new GameObject("Ball" + type);
			model.transform.parent = m_Ball.transform;
			model.AddComponent<MeshRenderer>();
			// The ball's sounds: one blank clip of each kind.
			BallSoundStore sounds = model.AddComponent<BallSoundStore>();
			sounds.m_BallStrike1 = sounds.m_BallStrike2 = sounds.m_BallStrike3 = sounds.m_BallStrikeOut = sounds.m_BallStrikeDot
				= sounds.m_BallLoopWood = sounds.m_BallLoopPlastic = sounds.m_BallLoopOut = sounds.m_BallLaunch = new AudioClip[] { new AudioClip() };
			model.SetActive(false);
			m_BallModels[type] = model;
		}
		// The ball takes the model of its kind and listens from the table's camera.
		m_Ball.ValidateView();

		GameObject plane = CreatePart<Transform>(root, "TablePlane").gameObject;
		plane.layer = LayerTablePlane;
		plane.transform.position = new Vector3(0f, ChipAnimatorBase.GetBaseY() - 0.01f, 0f);
		plane.transform.localScale = new Vector3(3f, 0.001f, 2f);
	}

	/// <summary>The history board with the texts and buttons its scene gives it, set before it wakes.</summary>
	private GUIHistory CreateHistory(Transform _Root)
	{
		Transform board = Child(_Root, "History");
		board.gameObject.SetActive(false);
		GUIHistory history = CreatePart<GUIHistory>(_Root, "History");
		history.m_Lines = CreateText(board, "Lines");
		history.m_LinesHorizontalEuro = CreateText(board, "LinesHorizontalEuro");
		history.m_LinesHorizontalAmerican = CreateText(board, "LinesHorizontalAmerican");
		history.m_Roulettist = CreateText(board, "Roulettist");
		history.m_Roulettist2 = CreateText(board, "Roulettist2");
		history.m_Page = CreatePart<GUIStatisticButton>(board, "Page").gameObject;
		history.m_RepeatBlack = Child(board, "RepeatBlack").gameObject;
		history.m_RepeatRed = Child(board, "RepeatRed").gameObject;
		history.m_RepeatBlack_Horizontal = Child(board, "RepeatBlack_Horizontal").gameObject;
		history.m_RepeatRed_Horizontal = Child(board, "RepeatRed_Horizontal").gameObject;
		history.m_Dots = CreatePart<GUIDots>(board, "Dots");
		// The dots take the swipes on the board (GUIDots.SetVisibility turns them on and off).
		history.m_Dots.gameObject.AddComponent<CollisionObject>();
		history.m_Dots.m_Dots = new GameObject[] { Child(board, "Dots/0").gameObject, Child(board, "Dots/1").gameObject };
		foreach (GameObject dot in history.m_Dots.m_Dots)
			dot.AddComponent<MeshRenderer>();
		board.gameObject.SetActive(true);
		return history;
	}

	private static TextMesh CreateText(Transform _Parent, string _Name)
	{
		Transform text = Child(_Parent, _Name);
		text.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
		return text.gameObject.AddComponent<TextMesh>();
	}

	/// <summary>
	/// The table setup of the scene (one for every screen kind): five chairs with their pay and
	/// player places, the own and opponents' chip trays, the bank places; then TableConfig sets the
	/// table up with it.
	/// </summary>
	private void SetupTable(Transform _Root)
	{
		TableConfig.TableSetup setup = new TableConfig.TableSetup();
		setup.ConfigName = "Default";
		setup.TableModel = Child(_Root, "TableModel");
		setup.NotWinChipsPlace = Child(_Root, "NotWinChipsPlace");
		setup.PlayerWinChipsCollectPlace = Child(_Root, "PlayerWinChipsCollectPlace");
		setup.OwnWinPlace = Child(_Root, "OwnWinPlace");
		setup.OwnChipTray = CreatePart<GUIChipTray>(_Root, "OwnChipTray");
		setup.OpponentsTrays = new GUIChipTray[5];
		setup.LoseStacks = new ChipAnimator.BankPlaceDesc[5];
		Transform[] bank = new Transform[5];
		for (int i = 0; i < 5; ++i)
		{
			setup.OpponentsTrays[i] = CreatePart<GUIChipTray>(_Root, "OpponentTray" + i);
			setup.LoseStacks[i] = new ChipAnimator.BankPlaceDesc(ChipType.Unknown, Child(_Root, "LoseStacks/" + i));
			bank[i] = Child(_Root, "BankStaticPlaces/" + i);
			Transform chair = Child(m_TableConfig.transform, "Chairs/" + setup.ConfigName + "/" + i);
			chair.gameObject.SetActive(false);
			chair.gameObject.AddComponent<MeshFilter>();
			chair.gameObject.AddComponent<MeshRenderer>();
			Child(chair, "payplace");
			foreach (string place in new string[] { "playerplacespectate", "playerplaceperspective", "playerplacetop", "buttonsplacespectate", "buttonsplaceperspective", "buttonsplacetop" })
				Child(chair, "playerplace/" + place);
			chair.gameObject.AddComponent<GUIChair>();
		}
		setup.MaxChipNumInTray = 20;
		setup.BetsInfoButtonPlaceFrench = Child(_Root, "BetsInfoButtonPlaceFrench");
		setup.BetsInfoButtonPlaceOther = Child(_Root, "BetsInfoButtonPlaceOther");
		setup.TabloConfig = new TableConfig.MeshConfig();
		setup.NumConfig = new TableConfig.MeshConfig();
		setup.VoiceConfig = new TableConfig.MeshConfig();
		setup.AmericanRoulettist = new TableConfig.MeshConfig();
		Child(_Root, "AmericanRoulettist");
		// What the scene holds in the config's serialized fields.
		System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
		typeof(TableConfig).GetField("m_SetupList", flags).SetValue(m_TableConfig, new TableConfig.TableSetup[] { setup, setup, setup, setup });
		typeof(TableConfig).GetField("m_BankStaticPlaces", flags).SetValue(m_TableConfig, bank);
		m_TableConfig.Init();
	}

	/// <summary>
	/// One cell per bet kind of the layout: straight numbers on a 3 x 12 grid (0 and 00 beside it),
	/// then splits, streets, corners, lines, dozens, columns and the even chances. Each cell is a
	/// flat box on the cell layer, so CollisionManager finds it under the finger.
	/// </summary>
	private void CreateCells(RouletteTableInfo _Table)
	{
		Transform root = m_Config.Cells.transform;
		bool american = TableType == RouletteType.American;
		float y = ChipAnimatorBase.GetBaseY();
		int priority = 0;

		// Zero(s) left of the grid.
		if (american)
		{
			AddCell(root, new CellType[] { CellType.Number0 }, new Vector3(-CELL_WIDTH, y, CELL_DEPTH * 0.75f), new Vector3(CELL_WIDTH, 0.001f, CELL_DEPTH * 1.5f), priority);
			AddCell(root, new CellType[] { CellType.Number00 }, new Vector3(-CELL_WIDTH, y, -CELL_DEPTH * 0.75f), new Vector3(CELL_WIDTH, 0.001f, CELL_DEPTH * 1.5f), priority);
		}
		else
			AddCell(root, new CellType[] { CellType.Number0 }, new Vector3(-CELL_WIDTH, y, 0f), new Vector3(CELL_WIDTH, 0.001f, CELL_DEPTH * 3f), priority);

		// Straight numbers: column c (0..11), row r (0 bottom .. 2 top), number 3c + r + 1.
		for (int c = 0; c < 12; ++c)
			for (int r = 0; r < 3; ++r)
				AddCell(root, Numbers(3 * c + r + 1), GridPos(c, r, y), new Vector3(CELL_WIDTH * 0.8f, 0.001f, CELL_DEPTH * 0.8f), priority);

		// Inside bets lie on the borders of the straight cells and win over them (higher priority).
		priority = 1;
		Vector3 small = new Vector3(CELL_WIDTH * 0.2f, 0.001f, CELL_DEPTH * 0.2f);
		for (int c = 0; c < 12; ++c)
		{
			for (int r = 0; r < 3; ++r)
			{
				int n = 3 * c + r + 1;
				if (r < 2)	// vertical split n / n+1
					AddCell(root, Numbers(n, n + 1), GridPos(c, r + 0.5f, y), small, priority);
				if (c < 11)	// horizontal split n / n+3
					AddCell(root, Numbers(n, n + 3), GridPos(c + 0.5f, r, y), small, priority);
				if (r < 2 && c < 11)	// corner
					AddCell(root, Numbers(n, n + 1, n + 3, n + 4), GridPos(c + 0.5f, r + 0.5f, y), small, priority);
			}
			// street at the bottom edge of column c
			AddCell(root, Numbers(3 * c + 1, 3 * c + 2, 3 * c + 3), GridPos(c, -0.5f, y), small, priority);
			if (c < 11)	// line (six numbers)
				AddCell(root, Numbers(3 * c + 1, 3 * c + 2, 3 * c + 3, 3 * c + 4, 3 * c + 5, 3 * c + 6), GridPos(c + 0.5f, -0.5f, y), small, priority);
		}

		// Outside bets below the grid.
		priority = 0;
		for (int d = 0; d < 3; ++d)
		{
			List<int> dozen = new List<int>();
			for (int n = 12 * d + 1; n <= 12 * d + 12; ++n)
				dozen.Add(n);
			AddCell(root, Numbers(dozen.ToArray()), GridPos(4 * d + 1.5f, -1.5f, y), new Vector3(CELL_WIDTH * 3.8f, 0.001f, CELL_DEPTH * 0.8f), priority);
		}
		for (int r = 0; r < 3; ++r)
		{
			List<int> column = new List<int>();
			for (int c = 0; c < 12; ++c)
				column.Add(3 * c + r + 1);
			AddCell(root, Numbers(column.ToArray()), GridPos(12, r, y), new Vector3(CELL_WIDTH * 0.8f, 0.001f, CELL_DEPTH * 0.8f), priority);
		}
		int[][] chances = new int[][]
		{
			Range(1, 18), Range(19, 36),
			Where(n => n % 2 == 0), Where(n => n % 2 == 1),
			Where(n => Cell.GetCellColor(Cell.IntToType(n)) == CellColor.Red),
			Where(n => Cell.GetCellColor(Cell.IntToType(n)) == CellColor.Black)
		};
		float[] chanceColumn = { 0.5f, 10.5f, 2.5f, 8.5f, 4.5f, 6.5f };
		for (int i = 0; i < chances.Length; ++i)
			AddCell(root, Numbers(chances[i]), GridPos(chanceColumn[i], -2.5f, y), new Vector3(CELL_WIDTH * 1.8f, 0.001f, CELL_DEPTH * 0.8f), priority);

		// Basket bets that include the zero(s).
		if (american)
			AddCell(root, new CellType[] { CellType.Number0, CellType.Number00, CellType.Number1, CellType.Number2, CellType.Number3 }, GridPos(-0.5f, -0.5f, y), small, 1);
		else
			AddCell(root, new CellType[] { CellType.Number0, CellType.Number1, CellType.Number2, CellType.Number3 }, GridPos(-0.5f, -0.5f, y), small, 1);
	}

	/// <summary>
	/// The racetrack below the layout: one sector per number in the wheel's order, each on its
	/// number's cell; AnonceTrackList holds them by CellType (slot 0, Unknown, stays empty).
	/// </summary>
	private void CreateAnonceTrack(Transform _Root)
	{
		CellType[] wheel = Wheel.GetCells(TableType);
		Anonce[] track = new Anonce[(int)CellType.Number00 + 1];
		float width = CELL_WIDTH * 12f / wheel.Length;
		for (int i = 0; i < wheel.Length; ++i)
		{
			Transform sector = Child(_Root, "AnonceTrack/" + Cell.TypeToString(wheel[i]));
			sector.position = GridPos(i * 12f / wheel.Length, -4f, ChipAnimatorBase.GetBaseY());
			sector.localScale = new Vector3(width, 0.001f, CELL_DEPTH);
			Anonce anonce = sector.gameObject.AddComponent<Anonce>();
			anonce.Initialize(this, new ulong[] { Cell.GetHashForCellTypes(wheel[i]) });
			track[(int)wheel[i]] = anonce;
		}
		m_AnonceTrackList.AddRange(track);
	}

	private static Vector3 GridPos(float _Column, float _Row, float _Y)
	{
		return new Vector3(_Column * CELL_WIDTH, _Y, (_Row - 1f) * CELL_DEPTH);
	}

	private static int[] Range(int _From, int _To)
	{
		List<int> list = new List<int>();
		for (int n = _From; n <= _To; ++n)
			list.Add(n);
		return list.ToArray();
	}

	private static int[] Where(Func<int, bool> _Test)
	{
		return Range(1, 36).Where(_Test).ToArray();
	}

	private static CellType[] Numbers(params int[] _Numbers)
	{
		CellType[] types = new CellType[_Numbers.Length];
		for (int i = 0; i < _Numbers.Length; ++i)
			types[i] = Cell.IntToType(_Numbers[i]);
		return types;
	}

	private void AddCell(Transform _Root, CellType[] _Types, Vector3 _Pos, Vector3 _Size, int _Priority)
	{
		ulong hash = Cell.GetHashForCellTypes(_Types);
		if (m_Cells.ContainsKey(hash))
			return;
		GameObject go = new GameObject("Cell_" + hash);
		go.transform.parent = _Root;
		go.transform.position = _Pos;
		go.transform.localScale = _Size;
		go.layer = LayerCell;
		go.AddComponent<MeshRenderer>();
		Cell cell = go.AddComponent<Cell>();
		// The cell's tap view, where the payout's weight and the tutorial's finger point.
		cell.m_TapView = Child(go.transform, "TapView").gameObject;
		cell.m_SmallPos = _Pos;
		cell.m_EnlargedPos = _Pos;
		cell.Init(this, _Types, _Priority, GetBetMinMax(_Types.Length));
		m_Cells[hash] = cell;
		m_CellObjectsList.Add(cell);
	}

	/// <summary>The table's limits for a bet on _Count numbers (category BETS/BET@NUMBERS).</summary>
	private BetMinMax GetBetMinMax(int _Count)
	{
		RouletteTableInfo table = Session != null ? Session.Table as RouletteTableInfo : null;
		BetMinMax result;
		if (table != null && table.Category != null && table.Category.Bets != null && table.Category.Bets.TryGetValue(_Count, out result))
			return result;
		return new BetMinMax() { MinBet = m_ChipCategories[0], MaxBet = m_ChipCategories[m_ChipCategories.Length - 1] * 100 };
	}

	private void CreateGUI()
	{
		m_UIRootForDraggedChip = UINode.Create(this, "UIRootForDraggedChip", RectInLCS, false);
		m_UIRootForMenu = UINode.Create(this, "UIRootForMenu", RectInLCS, false);
		m_GUIPlayersAnim = GUIPlayersAnimator.Instantiate(this);
		m_GUIControlBar = GUIControlBar.Instantiate(this);
		// The bar's buttons (spin, clear, undo, repeat, chat) and the chat come with its Init.
		m_GUIControlBar.Init();
		// The HD table's chip buttons beside the layout ("choose_<chip>", where GetChooseChipRect finds them).
		// They take taps on the button layer (PlayerManual.Select); a button's scale (1, the chosen one 1.25) is in chip sizes.
		ChipType[] chips = { ChipType.Red, ChipType.Green, ChipType.Blue, ChipType.Yellow, ChipType.Purple };
		Child(transform, "ChipButtons").localScale = Vector3.one * CELL_WIDTH * 0.8f;
		for (int i = 0; i < chips.Length; ++i)
		{
			GUIChipButton button = CreatePart<GUIChipButton>(Child(transform, "ChipButtons"), "choose_" + chips[i].ToString().ToLowerInvariant());
			typeof(GUIChipButton).GetField("m_ChipType", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(button, chips[i]);
			button.transform.position = GridPos(2f * i + 1.5f, -5f, ChipAnimatorBase.GetBaseY());
			button.gameObject.layer = LayerButton;
		}
		m_GUIInfoBar = GUIInfoBar.Instantiate(this);
		// The bar's labels (balance, total bet, win, limits), its timer and the game menu come with its Init.
		m_GUIInfoBar.Init(this);
		m_GUITutorial = GUITutorial.Instantiate(this);
		// The tutorial's balloons (bet errors, hints) and its guided round start with its Init.
		m_GUITutorial.Init();
	}
	#endregion

	#region Lifecycle
	protected override void DoUpdate()
	{
		base.DoUpdate();
		if (!m_Inited)
			return;
		// The table's events wait in EventBuffer until the table plays them.
		if (Session != null && Session.Table != null)
			while (EventBuffer.Update(Session.Table.ID)) { }
		ProcessPendingSpins();
		if (m_CurrRound != null)
			m_CurrRound.Update();
		foreach (PlayerBase player in Players)
		{
			PlayerRoulette roulettePlayer = player as PlayerRoulette;
			if (roulettePlayer != null)
				roulettePlayer.Process(Time.time);
		}
	}

	/// <summary>The table takes the taps nothing in front of it used.</summary>
	public override UIEventType SupportEvents { get { return base.SupportEvents | UIEventType.TouchUp; } }

	/// <summary>A tap that no node in front used goes to the control round (the player's bet on the cell under it).</summary>
	public override void OnProcessEvent(UIEvent _Event)
	{
		base.OnProcessEvent(_Event);
		if (_Event != null && _Event.ClearType == UIEventType.TouchUp && CurrControlRound != null)
			CurrControlRound.Select(_Event);
	}

	protected override void DoDestroy()
	{
		UnsubscribeEvents();
		StopRound();
		// What the round's states held back (events, dialogs) is let go with the table, as betting does.
		DialogManager.instance.Show();
		EventManager.instance.StopDelayEvents(EventManager.GameEventTypes);
		if (Session != null && Session.Table != null)
			EventBuffer.FinishListenTable(Session.Table.ID);
		base.DoDestroy();
	}
	#endregion

	#region Events
	private void SubscribeEvents()
	{
		EventSink.GameActionSpin += EventSink_GameActionSpin;
		EventSink.PlayerJoin += EventSink_PlayerJoin;
		EventSink.PlayerLeave += EventSink_PlayerLeave;
		EventSink.PlayerBets += EventSink_PlayerBets;
		EventSink.PlayerConfirmed += EventSink_PlayerConfirmed;
	}

	private void UnsubscribeEvents()
	{
		EventSink.GameActionSpin -= EventSink_GameActionSpin;
		EventSink.PlayerJoin -= EventSink_PlayerJoin;
		EventSink.PlayerLeave -= EventSink_PlayerLeave;
		EventSink.PlayerBets -= EventSink_PlayerBets;
		EventSink.PlayerConfirmed -= EventSink_PlayerConfirmed;
	}

	private void EventSink_GameActionSpin(GameActionSpinEventArgs _Args)
	{
		if (!CheckEvent(_Args))
			return;
		m_PendingSpins.Add(_Args);
		if (m_Inited)
			ProcessPendingSpins();
	}

	private void EventSink_PlayerJoin(PlayerJoinEventArgs _Args)
	{
		if (!CheckEvent(_Args) || _Args.Player == null)
			return;
		if (GetPlayerByID(_Args.Player.ID) == null)
			AddRoulettePlayer(_Args.Player, true);
	}

	private void EventSink_PlayerLeave(PlayerLeaveEventArgs _Args)
	{
		if (!CheckEvent(_Args))
			return;
		PlayerBase player = GetPlayerByID(_Args.PlayerID);
		if (player == null)
			return;
		// Unitialize marks the player gone once its tray has faded (the tray is found while it is not).
		player.Unitialize();
		RemovePlayer(player);
	}

	private void EventSink_PlayerBets(PlayerBetsEventArgs _Args)
	{
		if (!CheckEvent(_Args))
			return;
		m_BetEvents.Add(_Args);
		if (IsBetstate())
			ProcessAllBetEvents(false);
	}

	private void EventSink_PlayerConfirmed(PlayerConfirmedEventArgs _Args)
	{
		if (!CheckEvent(_Args))
			return;
		PlayerRoulette player = GetPlayerByID(_Args.PlayerID) as PlayerRoulette;
		if (player != null)
			player.BetsConfirmed = true;
	}
	#endregion

	#region Rounds
	/// <summary>
	/// Starts the next spin round when a spin event waits and the running round no longer takes bets
	/// (or is gone). The first event after joining skips the ball: it only opens betting.
	/// </summary>
	private void ProcessPendingSpins()
	{
		if (m_PendingSpins.Count == 0)
			return;
		RouletteRoundSpin running = m_CurrRound as RouletteRoundSpin;
		if (running != null && running.IsValid && !running.IsLoopState && !running.IsBetsState)
			return;
		GameActionSpinEventArgs args = m_PendingSpins[0];
		m_PendingSpins.RemoveAt(0);
		m_SpinID = args.ID;
		bool skipSpin = m_FirstSpin;
		if (!skipSpin)
		{
			m_Result = args.Result;
			PrepareForStartOtherSpin(args.Ball, args.BallDirection, args.MinSpinTime, args.MaxSpinTime, args.Magic);
		}
		StartRound(new RouletteRoundSpin(this, skipSpin, args.Result, args.Remaining, args.Magic, args.MinSpinTime, args.MaxSpinTime,
			args.Ball, args.BallDirection, args.Players, args.Bets, m_FirstSpin));
		m_FirstSpin = false;
	}


	/// <summary>Single play: a spin decided here, betting open until the player spins.</summary>
	public void NewFreeState()
	{
		m_Result = Cell.IntToType(UnityEngine.Random.Range(0, Wheel.GetCells(TableType).Length));
		PrepareForStartOtherSpin(m_TrackBallType, UnityEngine.Random.Range(0, 2), -1f, -1f, UnityEngine.Random.Range(0, int.MaxValue));
		StartRound(new RouletteRoundFree(this));
	}

	/// <summary>True while the spin round takes bets.</summary>
	public bool IsBetstate()
	{
		RouletteRoundSpin round = m_CurrRound as RouletteRoundSpin;
		return round != null && round.IsBetsState;
	}

	/// <summary>
	/// Picks the recorded ball track for the coming spin from the server's MAGIC within the spin
	/// time window (_Min.._Max ms), the ball kind and the direction.
	/// </summary>
	public void PrepareForStartOtherSpin(BallType _Ball, int _BallDirection, float _Min, float _Max, int _Magic)
	{
		if (m_TrackListStore == null || m_TrackBallType != _Ball)
		{
			m_TrackBallType = _Ball;
			m_TrackListStore = new TrackListStore(TableType, _Ball);
			m_Ball.ValidateView();
		}
		m_TrackReverse = _BallDirection != 0;
		TrackListStore.TrackDesc track = m_TrackListStore.GetTrack(Math.Abs(_Magic), _Min, _Max);
		if (track != null)
			m_CurrentTrackDesc = track;
	}

	/// <summary>The number the ball stopped on, as the ball reports it (recorder path).</summary>
	public void ComputeResult()
	{
		ComputeResult(m_Result);
	}

	/// <summary>Takes _Result as the spin's number: the board and the history show it.</summary>
	public void ComputeResult(CellType _Result)
	{
		m_Result = _Result;
		if (m_TabloNum != null)
			m_TabloNum.SetNumber(_Result);
	}

	/// <summary>Shows the result: the number board, the history and the dealer's call.</summary>
	public void PlayResult()
	{
		if (m_TabloNum != null)
			m_TabloNum.SetNumber(m_Result);
		if (m_GUIResult != null)
			m_GUIResult.Result = m_Result;
		SendDealerMessage(Cell.TypeToString(m_Result));
	}

	/// <summary>Applies the bet events that arrived for opponents (their chips appear on the cells).</summary>
	public void ProcessAllBetEvents(bool _Instant)
	{
		List<PlayerBetsEventArgs> events = new List<PlayerBetsEventArgs>(m_BetEvents);
		m_BetEvents.Clear();
		foreach (PlayerBetsEventArgs args in events)
		{
			if (args.Bets == null)
				continue;
			foreach (PlayerBetInfo bet in args.Bets)
			{
				RouletteBetInfo rouletteBet = bet as RouletteBetInfo;
				if (rouletteBet == null || rouletteBet.PlayerID == Account.instance.ID)
					continue;
				PlayerRoulette player = GetPlayerByID(rouletteBet.PlayerID) as PlayerRoulette;
				Cell cell = FindCellByTypes(rouletteBet.Cells);
				if (player == null || cell == null)
					continue;
				player.CreateBets(_Instant, new BetInfo(rouletteBet.Amount, cell));
			}
		}
	}

	/// <summary>Drops the bet events not applied yet.</summary>
	public void CleanAllBetEvents()
	{
		m_BetEvents.Clear();
	}

	/// <summary>Updates the players' money after a spin from the spin's players and bets.</summary>
	public void CheckBenefits(PlayerInfo[] _Players, RouletteBetInfo[] _Bets)
	{
		if (_Players == null)
			return;
		foreach (PlayerInfo info in _Players)
		{
			if (info == null)
				continue;
			PlayerBase player = GetPlayerByID(info.ID);
			if (player == null)
				continue;
			player.Money = info.DAmount;
		}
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

	private void AddRoulettePlayer(PlayerInfo _Info, bool _Created)
	{
		if (_Info == null)
			return;
		PlayerRoulette player;
		if (_Info.ID == Account.instance.ID && (Session == null || !Session.Spectate))
			player = new PlayerManual();
		else
			player = new PlayerHost();
		AddPlayer(player);
		player.Initialize(this, _Info, _Created);
	}

	/// <summary>The player stops playing and watches (stand up).</summary>
	public void SwitchToSpectate()
	{
		PlayerBase own = GetPlayerByID(Account.instance.ID);
		if (Session != null)
			Session.Spectate = true;
		if (own != null)
		{
			own.Unitialize();
			RemovePlayer(own);
		}
		if (ON_SWITCH_TO_SPECTATE != null)
			ON_SWITCH_TO_SPECTATE();
	}

	/// <summary>Opens the gift shop for _Player.</summary>
	public void GiftDialogForPlayer(PlayerBase _Player)
	{
		if (_Player == null || _Player.Info == null)
			return;
		UIDialogGiftsShop.Instantiate(this, new PlayerInfo[] { _Player.Info });
	}
	#endregion

	#region Cells
	/// <summary>The cell that covers exactly _Types, null when the layout has none.</summary>
	public Cell FindCellByTypes(params CellType[] _Types)
	{
		if (_Types == null || _Types.Length == 0)
			return null;
		Cell cell;
		return m_Cells.TryGetValue(Cell.GetHashForCellTypes(_Types), out cell) ? cell : null;
	}

	/// <summary>The cell whose hash (its cell types as a bit mask, Cell.Hash) is _Hash, null when the layout has none.</summary>
	public Cell FindCellByTypes(ulong _Hash)
	{
		Cell cell;
		return m_Cells.TryGetValue(_Hash, out cell) ? cell : null;
	}

	/// <summary>Every cell whose numbers include all of _Types.</summary>
	public Cell[] FindAllCellsWithTypes(params CellType[] _Types)
	{
		if (_Types == null)
			return new Cell[0];
		ulong hash = Cell.GetHashForCellTypes(_Types);
		return m_CellObjectsList.Where(c => c != null && (c.Hash & hash) == hash).ToArray();
	}

	/// <summary>The table's smallest and largest bet (straight-up limits).</summary>
	public void GetMinMaxBets(out double _MinBet, out double _MaxBet)
	{
		BetMinMax limits = GetBetMinMax(1);
		_MinBet = limits.MinBet;
		_MaxBet = limits.MaxBet;
		RouletteTableInfo table = Session != null ? Session.Table as RouletteTableInfo : null;
		if (table != null && table.Category != null && table.Category.Total > 0)
			_MaxBet = table.Category.Total;
	}
	#endregion

	#region Scene config, art, sound
	/// <summary>The scene parts of the active table setup.</summary>
	public SceneConfig GetConfig()
	{
		return m_Config;
	}

	/// <summary>The ball model of _Type (a blank placeholder).</summary>
	public GameObject GetBallModelByType(BallType _Type)
	{
		GameObject model;
		return m_BallModels.TryGetValue(_Type, out model) ? model : null;
	}

	/// <summary>The text a dealer message key stands for.</summary>
	public string GetMessage(string _Message)
	{
		return Language.Get("ROULETTE_DEALER_" + _Message.ToUpperInvariant());
	}

	/// <summary>Shows a dealer message (key of the language sheet, or a number).</summary>
	public void SendDealerMessage(string _Message)
	{
		Log("Dealer: " + _Message);
	}

	public void PlayPlaceFirstChipSfx() { PlaySfx("place_first_chip"); }
	public void PlayPlaceNextChipSfx() { PlaySfx("place_next_chip"); }
	public void PlayRemoveOneChipSfx() { PlaySfx("remove_one_chip"); }
	public void PlayRemoveAllChipSfx() { PlaySfx("remove_all_chips"); }

	private void PlaySfx(string _Name)
	{
		// Sound is a placeholder in this build: the call is kept for the sound store of the art.
	}
	#endregion
}
