/*
 * Runs the roulette tutorial overlay: a speech-bubble hint with an arrow that points at the
 * control or table cell for the current step, plus an animated finger that performs the scripted
 * steps while tutorial mode is on. Progress is a TutorialAction stored in PlayerPrefs. The guided
 * phase goes entry, choose chip, make bet and spin. Button hints follow, and a bet error can
 * briefly take over as the shown action. Update decides visibility, lays out and fades the bubble,
 * and drives the finger each frame, while OnProcessEvent advances steps from touches. Instantiate
 * (which calls Create) and then Init must run before Update or OnProcessEvent do anything.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


[AddComponentMenu("GUI/Scripts/Tutorial")]
public class GUITutorial : UINode {
	
	/// <summary>
	/// HideAction keeps the SPIN hint hidden until this many seconds have passed since
	/// m_LastBetTime.
	/// </summary>
	const float WAIT_FOR_BET_DELAY = 2;
	/// <summary>
	/// GetFadePhase ramps alpha from 0 to 1 over this time once the fade delay has passed.
	/// </summary>
	const float FADE_TIME = 0.2f;
	const float FADE_DELAY = 0.2f;
	/// <summary>
	/// A bet error hint expires after this time in NeedShow. Subtracting it from m_LastBetTime
	/// makes the SPIN wait count as already elapsed.
	/// </summary>
	const float INSTANT_ACTION_DELAY = 2;
	/// <summary>
	/// CheckAction dismisses a shown error only after it has been visible longer than this.
	/// </summary>
	const float INSTANT_ACTION_MIN_TIME = 0.2f;
	/// <summary>
	/// Used as the fade delay for error hints, and by JumpRect as the bob amplitude in units of
	/// screen height.
	/// </summary>
	const float FADE_BET_ERROR_DELAY = 0.05f;
	/// <summary>
	/// Set to 1 the first time FINISH is reached, so the finish statistic is logged only once.
	/// </summary>
	const string TUTORIAL_FINISHED_EVENT_KEY = "TUTORIAL_FINISHED_EVENT_KEY";
	
	
	/// <summary>
	/// Order matters: the code compares actions with &lt; and &gt; (for example, "&gt; SPIN" means
	/// the guided phase is over) and advances with ++. Reordering changes the flow and the meaning
	/// of stored progress.
	/// </summary>
	public enum TutorialAction {
		UNKNOWN,
		TUTORIAL_ENTRY,
		CHOOSE_CHIP,
		MAKE_BET,
		SPIN,
		REPEAT,
		CANCEL_LAST,
		CLEAR_ALL,
		CHAT,
		BETSINFO,
		FINISH,
		BET_UNAVAIBLE_CELL_MIN,
		BET_UNAVAIBLE_CELL_MAX,
		BET_UNAVAIBLE_TOTAL_MAX,
		BET_UNAVAIBLE_PLAYER_MONEY_LIMIT,
		BET_UNAVAIBLE_ANONCE_LIMIT,
	}
	
	/// <summary>
	/// One scripted bet. GetCell converts the numbers with Cell.IntToType and asks the roulette for
	/// the cell that covers exactly that set of types.
	/// </summary>
	class BetDesc {
		private int[] m_CellNumbers;
		
		public BetDesc(ChipType _ChipType, params int[] _CellNumbers) {
			ChipType = _ChipType;
			m_CellNumbers = _CellNumbers;
		}
		
		public ChipType ChipType {
			get;
			private set;
		}
		
		public Cell GetCell(Roulette _Roulette) {
			return _Roulette.FindCellByTypes(GetCellTypes(m_CellNumbers));
		}
		
		private CellType[] GetCellTypes(params int[] _Numbers) {
			List<CellType> ret = new List<CellType>();
			for (int i = 0; i < _Numbers.Length; i ++) {
				ret.Add(Cell.IntToType(_Numbers[i]));
			}
			return ret.ToArray();
		}
	}
	
	/// <summary>
	/// The steps for one chip type: one CHOOSE_CHIP step, then one MAKE_BET step per added bet.
	/// IsDone becomes true when the bet index reaches the count, so a list with 7 bets needs 8
	/// calls to Next.
	/// </summary>
	class BetsListForOneChip {
		private ChipType m_ChipType;
		private List<BetDesc> m_Bets;
		private int m_CurrBetIndex;
		private TutorialAction m_CurrAction = TutorialAction.CHOOSE_CHIP;
		
		public BetsListForOneChip(ChipType _ChipType) {
			m_ChipType = _ChipType;
			m_Bets = new List<BetDesc>();
			m_CurrBetIndex = 0;
		}
		
		public bool IsDone {
			get {
				return m_CurrBetIndex == m_Bets.Count;
			}
		}
		
		public TutorialAction CurrAction {
			get {
				return m_CurrAction;
			}
		}
		
		public ChipType ChipType {
			get {
				return m_ChipType;
			}
		}
		
		public void AddBet(params int[] _CellNumbers) {
			m_Bets.Add(new BetDesc(m_ChipType, _CellNumbers));
		}
		
		/// <summary>
		/// The first call only consumes the choose-chip step; each later call moves to the next
		/// bet.
		/// </summary>
		public void Next() {
			if (m_CurrAction == TutorialAction.CHOOSE_CHIP) {
				m_CurrAction = TutorialAction.MAKE_BET;
			} else {
				m_CurrBetIndex++;
			}
		}
		
		/// <summary>
		/// Valid only while not IsDone, because the index equals Count once done.
		/// </summary>
		public Cell GetCell(Roulette _Roulette) {
			return m_Bets[m_CurrBetIndex].GetCell(_Roulette);
		}
	}
	
	/// <summary>
	/// The ordered per-chip lists with a cursor. The cursor starts at -1 so that each NewChip
	/// appends and points at the new list, which lets AddBet fill it. Start rewinds the cursor to 0
	/// for playback.
	/// </summary>
	class BetsMap {
		private List<BetsListForOneChip> m_BetsList;
		private int m_CurrListIndex;
		
		public BetsMap() {
			m_BetsList = new List<BetsListForOneChip>();
			m_CurrListIndex = -1;
		}
		
		public bool IsDone {
			get {
				return m_CurrListIndex == m_BetsList.Count;
			}
		}
		
		/// <summary>
		/// UNKNOWN once every list is done, because the cursor then equals Count.
		/// </summary>
		public TutorialAction CurrAction {
			get {
				if (IsDone) {
					return TutorialAction.UNKNOWN;
				}
				return m_BetsList[m_CurrListIndex].CurrAction;
			}
		}
		
		public ChipType CurrentChipType {
			get {
				return m_BetsList[m_CurrListIndex].ChipType;
			}
		}
		
		public void NewChip(ChipType _ChipType) {
			m_BetsList.Add(new BetsListForOneChip(_ChipType));
			m_CurrListIndex ++;
		}
		
		public void AddBet(params int[] _CellNumbers) {
			m_BetsList[m_CurrListIndex].AddBet(_CellNumbers);
		}
		
		public void Start() {
			m_CurrListIndex = 0;
		}
		
		/// <summary>
		/// Advances inside the current list and moves to the next chip only when that list
		/// finishes. The red list with 7 bets hands over to blue on its 8th call.
		/// </summary>
		public void Next() {
			m_BetsList[m_CurrListIndex].Next();
			if (m_BetsList[m_CurrListIndex].IsDone) {
				m_CurrListIndex ++;
			}
		}
		
		public Cell GetCell(Roulette _Roulette) {
			return m_BetsList[m_CurrListIndex].GetCell(_Roulette);
		}
	}
	
	/// <summary>
	/// Layout from GetWindowForTargetPlace. WindowRect and ArrowRect are relative to DrawArea's
	/// corner. UpsideDown means the bubble sits below the target and the arrow is flipped.
	/// </summary>
	class TutorialWindowCrd {
		public Rect WindowRect {
			get;
			set;
		}
		
		public Rect ArrowRect {
			get;
			set;
		}
		
		public Rect DrawArea {
			get;
			set;
		}
		
		public bool UpsideDown {
			get;
			set;
		}
	}
	
	private Roulette m_Roulette;
	/// <summary>
	/// Set once progress passes SPIN. While m_AfterSpin is false, NeedShow hides the button hints
	/// until a spin event arrives.
	/// </summary>
	private bool m_WaitForSpin;
	private bool m_AfterSpin;
	private bool m_Inited;
	private bool m_ShowWindow;
	/// <summary>
	/// HideAction compares against this; subtracting INSTANT_ACTION_DELAY cancels the wait.
	/// </summary>
	private float m_LastBetTime;
	/// <summary>
	/// Start of the bob cycle in GetPhase; refreshed on every TouchUp while the bubble is shown.
	/// </summary>
	private float m_LastTouchTime;
	/// <summary>
	/// Cleared by a TouchDown outside the bubble, so the TouchUp that ends the same touch cannot
	/// advance the step a second time.
	/// </summary>
	private bool m_ResetTouchDown = true;
	/// <summary>
	/// Time of the last step or error change. It drives the fade-in and the minimum time before an
	/// error can be dismissed.
	/// </summary>
	private float m_SwitchActionTime;
	private float m_InstantActionTime;
	private bool m_FirstBet;
	/// <summary>
	/// Counter from HideTutorial and UnhideTutorial, so calls must be paired. Any positive value
	/// hides the bubble.
	/// </summary>
	private int m_HideRequests;
	/// <summary>
	/// UNKNOWN means not yet loaded from PlayerPrefs; the CurrentAction getter loads it lazily.
	/// </summary>
	private TutorialAction m_CurrAction;
	/// <summary>
	/// Transient error hint that overrides CurrentAction in ShowAction; UNKNOWN when there is none.
	/// </summary>
	private TutorialAction m_ErrorAction;
	private double m_BetErrorAmount;
	private Cell m_BetErroCell;
	private UINode m_Window;
	private UIImage m_WindowFrame;
	private UIImage m_WindowArrow;
	private UIText m_Text;
	private UINode m_TutorialLogo;
	private UINode m_TutorialLogoNode;
	private UIStyle m_ArrowStyle;
	private UIStyle m_WindowStyle;
	private UIStyle m_LabelStyle;
	private string m_ContentCache;
	private Vector2 m_ContentSizeCache;
	private TutorialWindowCrd m_CrdCache;
	/// <summary>
	/// Starts at -1 so the first Crd read always computes the layout.
	/// </summary>
	private float m_CrdCacheTime = -1.0f;
	private BetsMap m_BetsMap = new BetsMap();
	/// <summary>
	/// Display-only chips stacked per cell for the scripted bets. FadeChipsCoroutine removes them.
	/// </summary>
	private Dictionary<Cell, List<Chip>> m_FakeChips = new Dictionary<Cell, List<Chip>>();
	private GUIFinger m_Finger;
	private bool m_WaitForTapFinished;
	/// <summary>
	/// The finger starts only 3 seconds after this time.
	/// </summary>
	private float m_TutorialStartTime;
	
	/// <summary>
	/// The caller must still call Init before the tutorial reacts to frames or touches.
	/// </summary>
	public static GUITutorial Instantiate(Roulette _Roulette) {
		GUITutorial ret = UITools.CreateObject<GUITutorial>(_Roulette, "Tutorial");
		ret.Create(_Roulette);
		return ret;
	}
	
	/// <summary>
	/// PlayerPrefs key for the stored step, and also the prefix of the per-action done flags.
	/// </summary>
	private string ActionKey {
		get {
			return "TUTORIAL_CURRENT_ACTION_KEY";
		}
	}
	
	/// <summary>
	/// Loads the stored step when unset, defaulting to TUTORIAL_ENTRY. During the bet phase the
	/// field is replaced by the BetsMap sub-step, so the value alternates between CHOOSE_CHIP and
	/// MAKE_BET without touching PlayerPrefs.
	/// </summary>
	public TutorialAction CurrentAction {
		get {
			if (m_CurrAction == TutorialAction.UNKNOWN && this.IsNotNULL(m_Roulette) && m_Roulette.Session != null) {
				m_CurrAction = (TutorialAction)PlayerPrefsController.GetInt(ActionKey, (int)TutorialAction.TUTORIAL_ENTRY);
				// Stored progress between the entry and SPIN means the guided bets were
				// interrupted, so the tutorial is skipped. The recursive read inside SkipTutorial
				// does not reload, because m_CurrAction is set by then.
				if (m_CurrAction > TutorialAction.TUTORIAL_ENTRY && m_ErrorAction == TutorialAction.UNKNOWN && m_CurrAction <= TutorialAction.SPIN) {
					SkipTutorial();
				}
				while (SkipAction(m_CurrAction)) {
					m_CurrAction ++;
				}
			}
			if (!m_BetsMap.IsDone) {
				if (m_CurrAction == TutorialAction.MAKE_BET || m_CurrAction == TutorialAction.CHOOSE_CHIP) {
					m_CurrAction = m_BetsMap.CurrAction;
				}
			}
			return m_CurrAction;
		}
		// Every assignment, including ++ in NextAction, persists the step.
		private set {
			PlayerPrefsController.SetInt(ActionKey, (int)value);
			m_CurrAction = value;
		}
	}
	
	private TutorialAction ShowAction {
		get {
			if (m_ErrorAction == TutorialAction.UNKNOWN) {
				return CurrentAction;
			}
			return m_ErrorAction;
		}
	}
	
	/// <summary>
	/// True only for TUTORIAL_ENTRY, CHOOSE_CHIP, MAKE_BET and FINISH.
	/// </summary>
	private bool CanTapThrough {
		get {
			if (ActionIsInstant(ShowAction) || !ActionIsForced(ShowAction) || ShowAction == TutorialAction.SPIN) {
				return false;	
			} else {
				return true;
			}
		}
	}
	
	/// <summary>
	/// Recomputed at most once per frame, keyed by Time.time.
	/// </summary>
	private TutorialWindowCrd Crd {
		get {
			if (m_CrdCacheTime != Time.time) {
				m_CrdCacheTime = Time.time;
				m_CrdCache = GetWindowForTargetPlace();
			}
			return m_CrdCache;
		}
	}
	
	/// <summary>
	/// Screen rect of the bubble without the bob offset. OnProcessEvent uses it for hit tests.
	/// </summary>
	private Rect OffsetRect {
		get {
			TutorialWindowCrd crd = Crd;
			return new Rect(crd.DrawArea.x + crd.WindowRect.x, crd.DrawArea.y + crd.WindowRect.y, crd.WindowRect.width, crd.WindowRect.height);
		}
	}
	
	private Rect WindowRect {
		get {
			TutorialWindowCrd crd = Crd;
			Rect ret = new Rect(0, 0, crd.WindowRect.width, crd.WindowRect.height);
			return new Rect(JumpRect.x + ret.x, JumpRect.y + ret.y, ret.width, ret.height);
		}
	}
	
	/// <summary>
	/// Adds the bob: GetPhase (0..1) × 0.05 × screen height. On a 640-high screen that is up to 32
	/// units, in the opposite direction when UpsideDown.
	/// </summary>
	private Rect JumpRect {
		get {
			Rect ret = OffsetRect;
			float phase = GetPhase();
			float offset = phase * FADE_BET_ERROR_DELAY * UICamera.height;
			if (Crd.UpsideDown) {
				offset *= -1;
			}
			ret.y -= offset;
			return ret;
		}
	}
	
	/// <summary>
	/// When UpsideDown, the arrow is shifted by one sprite size on each axis to match the 180°
	/// rotation that Update applies.
	/// </summary>
	private Rect ArrowRect {
		get {
			TutorialWindowCrd crd = Crd;
			return new Rect(JumpRect.x + crd.ArrowRect.x + (crd.UpsideDown ? m_ArrowStyle.SpriteSize.width : 0), JumpRect.y + crd.ArrowRect.y + (crd.UpsideDown ? m_ArrowStyle.SpriteSize.height : 0), crd.ArrowRect.width, crd.ArrowRect.height);
		}
	}
	
	/// <summary>
	/// The window rect shrunk by the window style's borders.
	/// </summary>
	private Rect LabelRect {
		get {
			return new Rect(WindowRect.x + m_WindowStyle.Border.left, WindowRect.y + m_WindowStyle.Border.top, WindowRect.width - m_WindowStyle.Border.left - m_WindowStyle.Border.right, WindowRect.height - m_WindowStyle.Border.bottom - m_WindowStyle.Border.top);
		}
	}
	
	/// <summary>
	/// The setter rebuilds or removes the window nodes only when the value actually changes.
	/// </summary>
	private bool ShowWindow {
		get {
			return m_ShowWindow;
		}
		set {
			if (m_ShowWindow == value) {
				return;
			}
			m_ShowWindow = value;
			UpdateWindowView();
		}
	}
	
	/// <summary>
	/// Non-HD: a centered banner 1% wider than the screen, 58 from the top. HD: 320 narrower than
	/// the screen, placed at screen height − 110 + 12.
	/// </summary>
	private Rect TutorialLogoRect {
		get {
			if (!AppConfig.IS_HD) {
				float offsetTop = 58;
				float width = 1.01f * UICamera.width;
				float height = 154;
				return new Rect(0.5f * (UICamera.width - width), offsetTop, width, height);
			} else {
				float width = UICamera.width - 320;
				float height = 110;
				float offsetBottom = UICamera.height - height + 12;
				return new Rect(0.5f * (UICamera.width - width), offsetBottom, width, height);
			}
		}
	}
	
	#region EVENTS
	/// <summary>
	/// Undoes the two subscriptions made in Init.
	/// </summary>
	void OnDisable() {
		EventSink.GameActionSpin -= EventSink_GameActionSpin;
		m_Roulette.ON_SWITCH_TO_SPECTATE -= OnSwitchToSpectate;
	}
	#endregion
	#region UNITY
	void Update() {
		if (!m_Inited) {
			return;
		}
		// Tutorial mode was turned off elsewhere while the finger was animating, so finish at once
		// and hide the finger.
		if (!m_Roulette.TutorialMode && m_Finger.InProgress) {
			FinishTutorial(true);
		}
		// Past SPIN with no error showing but still in tutorial mode, so finish normally.
		if (CurrentAction > TutorialAction.SPIN && m_ErrorAction == TutorialAction.UNKNOWN && m_Roulette.TutorialMode) {
			FinishTutorial();
		}
		if (!NeedShow()) {
			ShowWindow = false;
			return;
		}
		if (HideAction()) {
			ShowWindow = false;
			return;
		}
		ShowWindow = true;
		m_WindowFrame.Rect = WindowRect;
		m_WindowArrow.Rect = ArrowRect;
		
		Vector3 rotation = m_WindowArrow.transform.eulerAngles;
		rotation.z = Crd.UpsideDown ? 180 : 0;
		m_WindowArrow.transform.eulerAngles = rotation;
		
		m_Text.Rect = LabelRect;
		m_Text.Text = GetActionText();
		// The guided steps return empty text, so the bubble is deactivated and only the finger
		// guides them.
		if (m_Text.Text == string.Empty) {
			m_Window.gameObject.SetActive(false);
		} else {
			m_Window.gameObject.SetActive(true);
		}
		SetFadeColor(m_WindowFrame);
		SetFadeColor(m_WindowArrow);
		SetFadeColor(m_Text);
		// Acts only at TUTORIAL_ENTRY and starts tutorial mode. The finger step runs after it, so
		// it sees the new state.
		CheckTutorialMode();
		ProcessCurrActionWithFinger(false);
	}
	#endregion
	#region BASE
	public override void OnProcessEvent(UIEvent _Event) {
		if (!m_Inited) {
			return;
		}
		// Hit-tests the unbobbed rect, so a moving bubble keeps a stable tap area.
		bool contains = OffsetRect.Contains(_Event.Position);
		bool bet = ShowAction == TutorialAction.SPIN || ShowAction == TutorialAction.MAKE_BET;
		// While an error hint shows, any event pushes back the SPIN hint's wait.
		if (ShowAction == m_ErrorAction) {
			m_LastBetTime = Time.time;
		}
		if (bet) {
			// && binds tighter than ||, so any TouchDown or TouchMove restarts the wait. A TouchUp
			// does so only inside the bubble when tap-through is off.
			if (contains && !CanTapThrough && _Event.Type == UIEventType.TouchUp || _Event.Type == UIEventType.TouchDown || _Event.Type == UIEventType.TouchMove) {
				m_LastBetTime = Time.time;
			}
		}
		bool betChecked = false;
		// A touch inside the bubble during MAKE_BET counts as the bet and hides the bubble.
		if (ShowAction == TutorialAction.MAKE_BET) {
			if (_Event.Type == UIEventType.TouchDown || _Event.Type == UIEventType.TouchMove) {
				if (contains) {
					CheckAction(ShowAction);
					ShowWindow = false;
					betChecked = true;
				}
			}
		}
		// Only CHOOSE_CHIP swallows touches inside the bubble. betChecked keeps the touch that
		// just completed a bet from being swallowed after the step has switched to CHOOSE_CHIP.
		if (!betChecked && contains && ActionUsesEvent(ShowAction)) {
			UseEvent(_Event);
		}
		
		if (ShowWindow) {
			if (_Event.Type == UIEventType.TouchUp) {
				m_LastTouchTime = Time.time;
			}
			// Button hints advance on a TouchUp inside the bubble or a TouchDown anywhere outside
			// it.
			if (!ActionIsForced(ShowAction)) {
				if ((_Event.Type == UIEventType.TouchUp && contains && m_ResetTouchDown) || (_Event.Type == UIEventType.TouchDown && !contains)) {
					if (_Event.Type == UIEventType.TouchDown) {
						m_ResetTouchDown = false;
					}
					CheckAction(ShowAction);
				}
			}
			if (_Event.Type == UIEventType.TouchUp) {
				m_ResetTouchDown = true;
			}
		}
	}
	#endregion
	#region PUBLIC
	public void Init() {
		// Resuming at SPIN counts the first bet as already made, so later bets get the full SPIN
		// wait.
		if (CurrentAction == TutorialAction.SPIN) {
			m_FirstBet = true;
		}
		// Resuming past SPIN waits for a spin before showing button hints.
		if (CurrentAction > TutorialAction.SPIN) {
			m_WaitForSpin = true;			
		}
		m_SwitchActionTime = Time.time;
		EventSink.GameActionSpin += EventSink_GameActionSpin;
		m_Roulette.ON_SWITCH_TO_SPECTATE += OnSwitchToSpectate;
		m_Inited = true;
		m_ArrowStyle = UIRender.GetStyle("tutorial_arrow");
		m_WindowStyle = UIRender.GetStyle("tutorial_window");
		m_LabelStyle = UIRender.GetStyle("tutorial_text");
	}
	
	/// <summary>
	/// Only the five mapped error codes are shown; any other code maps to UNKNOWN and is ignored.
	/// </summary>
	public void ShowBetError(Roulette.BetErrorCode _Error, double _FixAmount, double _UserAmount, Cell _Cell) {
		TutorialAction action = BetError2Action(_Error);
		if (!ActionIsInstant(action)) {
			return;
		}
		// The error is cleared first so that CheckAction advances the MAKE_BET step rather than
		// dismissing a previous error. A rejected bet therefore still counts as the scripted bet.
		m_ErrorAction = TutorialAction.UNKNOWN;
		if (CurrentAction == TutorialAction.MAKE_BET) {
			CheckAction(CurrentAction);
			m_LastBetTime -= INSTANT_ACTION_DELAY;
		}
		m_ErrorAction = action;
		m_BetErrorAmount = _FixAmount;
		m_InstantActionTime = Time.time;
		m_SwitchActionTime = Time.time;
		m_BetErroCell = _Cell;
		
		// Only cell min and max errors are logged, keyed by the hash of the cell's types.
		if (_Error == Roulette.BetErrorCode.MAX_CELL_LIMIT) {
			StatisticManager.LogMaxBetError(Cell.GetHashForCellTypes(_Cell.Types).ToString(), _FixAmount, _UserAmount);
		}
		if (_Error == Roulette.BetErrorCode.MIN_CELL_LIMIT) {
			StatisticManager.LogMinBetError(Cell.GetHashForCellTypes(_Cell.Types).ToString(), _FixAmount, _UserAmount);
		}
	}
	
	/// <summary>
	/// First, the shown error is dismissed once it has been visible longer than
	/// INSTANT_ACTION_MIN_TIME. Otherwise a matching step is recorded done and advanced. Bet timing
	/// and the one-time finish log follow.
	/// </summary>
	public void CheckAction(TutorialAction _Action) {
		if (m_ErrorAction != TutorialAction.UNKNOWN && m_ErrorAction == _Action && Time.time - m_SwitchActionTime > INSTANT_ACTION_MIN_TIME) {
			m_ErrorAction = TutorialAction.UNKNOWN;
			m_SwitchActionTime = Time.time;
			return;
		}
		if (_Action == CurrentAction && CurrentAction != TutorialAction.FINISH) {
			// Finger steps advance only in tutorial mode; other steps advance regardless.
			if (IsFingerAction(CurrentAction) && m_Roulette.TutorialMode || !IsFingerAction(CurrentAction)) {
				// Completing SPIN or a later step in tutorial mode leaves it immediately.
				if (CurrentAction >= TutorialAction.SPIN && m_Roulette.TutorialMode) {
					FinishTutorial(true);
				}
				FinishAction(_Action);
				NextAction();
				if (CurrentAction > TutorialAction.SPIN && !m_AfterSpin) {
					m_WaitForSpin = true;
				}
			}
		}
		if (_Action == TutorialAction.MAKE_BET) {
			m_LastBetTime = Time.time;
			// The first bet cancels the SPIN wait; later bets keep the 2 s wait.
			if (!m_FirstBet) {
				m_FirstBet = true;
				m_LastBetTime -= INSTANT_ACTION_DELAY;
			}
		}
		if (CurrentAction == TutorialAction.FINISH) {
			if (PlayerPrefsController.GetInt(TUTORIAL_FINISHED_EVENT_KEY, 0) == 0) {
				PlayerPrefsController.SetInt(TUTORIAL_FINISHED_EVENT_KEY, 1);
				StatisticManager.LogRouletteTutorialFinished();
			}
		}
	}
	
	public void HideTutorial() {
		m_HideRequests ++;
	}
	
	public void UnhideTutorial() {
		m_HideRequests --;
	}
	#endregion
	#region PRIVATE
	/// <summary>
	/// The bets map is built here, so BetsMap is ready before the first CurrentAction read.
	/// </summary>
	private void Create(Roulette _Roulette) {
		base.Create(UICamera.viewPort);
		m_Roulette = _Roulette;
		InitBetsMap();
		m_TutorialLogoNode = UINode.Create(this, "logonode", new Rect(0, 0, 0, 0));
		m_Finger = GUIFinger.Instantiate(this);
		m_Finger.Hide();
	}
	
	/// <summary>
	/// Size is the text width plus the side borders by the larger of 20% of screen height and the
	/// text height. If the bubble plus arrow would not fit above the target, it goes below. With an
	/// arrow height of 20 and a target at y 100 (100 &lt; 128 + 20), winPos.y is 120 and the window
	/// y is 140.
	/// </summary>
	private TutorialWindowCrd GetWindowForTargetPlace() {
		Vector2 pos = GetActionPos(ShowAction);
		string content = GetActionText();
		if (content != m_ContentCache) {
			m_ContentCache = content;
			m_ContentSizeCache = m_LabelStyle.CalcSize(m_ContentCache, 0, true);
		}
		Vector2 size = new Vector2(m_ContentSizeCache.x + m_WindowStyle.Border.left + m_WindowStyle.Border.right, Mathf.Max(0.2f * UICamera.height, m_ContentSizeCache.y));
		bool upsideDown = pos.y < size.y + m_ArrowStyle.SpriteSize.height;
		float screenOffset = 12;
		// Centers on the target, then clamps the x to within 12 units outside the screen edges.
		Vector2 winPos = new Vector2(Mathf.Clamp(pos.x - 0.5f * size.x, -screenOffset, UICamera.width + screenOffset - size.x), upsideDown ? pos.y + m_ArrowStyle.SpriteSize.height : pos.y - size.y);
		Vector2 arrowOffset = upsideDown ? (new Vector2(0, 16)) : new Vector2(0, -9);
		// The arrow position as a fraction of width: 0.5 when centered. With width 300 and target
		// x 60, the centered x is −90, clamped to −12, giving phase −0.52 and then 0.24; it never
		// drops below 0.1.
		float phase = (pos.x - 0.5f * size.x - winPos.x) / (0.5f * size.x);
		phase = (1 + phase) / 2;
		float EDGE = 0.1f;
		phase = Mathf.Max(EDGE, phase);
		Rect windowRect = new Rect(winPos.x, winPos.y + (upsideDown ? m_ArrowStyle.SpriteSize.height : 0), size.x, size.y);
		Rect arrowRect = new Rect(windowRect.x + arrowOffset.x + phase * (windowRect.width - 2 * arrowOffset.x) - 0.5f * m_ArrowStyle.SpriteSize.width, windowRect.y + windowRect.height - m_ArrowStyle.SpriteSize.height - arrowOffset.y, m_ArrowStyle.SpriteSize.width, m_ArrowStyle.SpriteSize.height);
		
		// The rects are re-expressed relative to the area's corner; OffsetRect and JumpRect add it
		// back.
		Rect area = new Rect(windowRect.x, windowRect.y - (upsideDown ? m_ArrowStyle.SpriteSize.height : 0), windowRect.height + arrowRect.height, windowRect.width);
		windowRect = new Rect(windowRect.x - area.x, windowRect.y - area.y, windowRect.width, windowRect.height);
		// When upside down, the arrow is moved up by the window height less 4 so it sits on the
		// window's top edge.
		arrowRect = new Rect(arrowRect.x - area.x, arrowRect.y - area.y - (upsideDown ? windowRect.height - 4 : 0), arrowRect.width, arrowRect.height);

		return new TutorialWindowCrd() {
			WindowRect = windowRect,
			ArrowRect = arrowRect,
			DrawArea = area,
			UpsideDown = upsideDown
		};
	}
	
	/// <summary>
	/// The screen point the hint points at. Cell errors point at the failed cell, and limit errors
	/// at info bar pointers. TUTORIAL_ENTRY and unlisted actions give zero.
	/// </summary>
	private Vector2 GetActionPos(TutorialAction _Action) {
		switch (_Action) {
		case TutorialAction.TUTORIAL_ENTRY:
			return Vector2.zero;
		case TutorialAction.CHOOSE_CHIP:
			return m_Roulette.GUIControlBar.GetChooseChipRect(m_BetsMap.CurrentChipType).center;
		case TutorialAction.MAKE_BET:
			return GetTutorialMakeBetCrd();
		case TutorialAction.SPIN:
			return m_Roulette.GUIControlBar.SpinButtonRect.center;
		case TutorialAction.CANCEL_LAST:
			return m_Roulette.GUIControlBar.CancelButtonRect.GetTopCenterPoint();
		case TutorialAction.REPEAT:
			return m_Roulette.GUIControlBar.RepeatButtonRect.GetTopCenterPoint();
		case TutorialAction.CLEAR_ALL:
			return m_Roulette.GUIControlBar.ClearButtonRect.GetTopCenterPoint();
		case TutorialAction.CHAT:
			return m_Roulette.GUIControlBar.ChatButtonRect.GetTopCenterPoint();
		case TutorialAction.BETSINFO:
			return m_Roulette.GUIControlBar.GetBetsInfoButtonOffset();
		case TutorialAction.BET_UNAVAIBLE_CELL_MIN:
			return GetMakeBetCrd(m_BetErroCell);
		case TutorialAction.BET_UNAVAIBLE_CELL_MAX:
			return GetMakeBetCrd(m_BetErroCell);
		case TutorialAction.BET_UNAVAIBLE_PLAYER_MONEY_LIMIT:
			return m_Roulette.GUIInfoBar.BalancePointer;
		case TutorialAction.BET_UNAVAIBLE_TOTAL_MAX:
			return m_Roulette.GUIInfoBar.TotalBetPointer;
		case TutorialAction.BET_UNAVAIBLE_ANONCE_LIMIT:
			return m_Roulette.GUIInfoBar.TotalBetPointer;
		}
		return Vector2.zero;
	}
	
	/// <summary>
	/// Empty text for the guided steps hides the bubble in Update. Error texts insert the amount in
	/// currency format.
	/// </summary>
	private string GetActionText() {
		switch (ShowAction) {
		case TutorialAction.TUTORIAL_ENTRY:
			return string.Empty;
		case TutorialAction.CHOOSE_CHIP:
			return string.Empty;
		case TutorialAction.MAKE_BET:
			return string.Empty;
		case TutorialAction.SPIN:
			return string.Empty;
		case TutorialAction.CANCEL_LAST:
			return Language.Get("GAME_TUTORIAL_CANCEL_LAST");
		case TutorialAction.REPEAT:
			return Language.Get("GAME_TUTORIAL_REPEAT");
		case TutorialAction.CLEAR_ALL:
			return Language.Get("GAME_TUTORIAL_CLEAR_ALL");
		case TutorialAction.CHAT:
			return Language.Get("GAME_TUTORIAL_CHAT");
		case TutorialAction.BETSINFO:
			return Language.Get("GAME_TUTORIAL_BETS_INFO");
		case TutorialAction.BET_UNAVAIBLE_CELL_MAX:
			return Utility.StringFormat(Language.Get("GAME_TUTORIAL_MAX_CELL_BET"), m_BetErrorAmount.ToString("C", Utility.CurrencyFormatInfo));
		case TutorialAction.BET_UNAVAIBLE_CELL_MIN:
			return Utility.StringFormat(Language.Get("GAME_TUTORIAL_MIN_CELL_BET"), m_BetErrorAmount.ToString("C", Utility.CurrencyFormatInfo));
		case TutorialAction.BET_UNAVAIBLE_TOTAL_MAX:
			return Utility.StringFormat(Language.Get("GAME_TUTORIAL_MAX_BET_LIMIT"), m_BetErrorAmount.ToString("C", Utility.CurrencyFormatInfo));
		case TutorialAction.BET_UNAVAIBLE_PLAYER_MONEY_LIMIT:
			return Utility.StringFormat(Language.Get("GAME_TUTORIAL_CHIPS_LIMIT"), m_BetErrorAmount.ToString("C", Utility.CurrencyFormatInfo));
		case TutorialAction.BET_UNAVAIBLE_ANONCE_LIMIT:
			return Language.Get("GAME_TUTORIAL_ANONCE_LIMIT");
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Besides answering, this expires an error after INSTANT_ACTION_DELAY, before the checks below
	/// run.
	/// </summary>
	private bool NeedShow() {
		if (m_Roulette.Session.Spectate) {
			return false;
		}
		if (!m_Inited) {
			return false;
		}
		if (m_ErrorAction != TutorialAction.UNKNOWN && Time.time - m_InstantActionTime > INSTANT_ACTION_DELAY) {
			m_ErrorAction = TutorialAction.UNKNOWN;
			m_SwitchActionTime = Time.time;
		}
		if (m_ErrorAction == TutorialAction.UNKNOWN) {
			if (CurrentAction == TutorialAction.UNKNOWN || CurrentAction == TutorialAction.FINISH || (m_WaitForSpin && !m_AfterSpin)) {
				return false;
			}
		}
		// Outside tutorial mode, guided steps are not shown when the round has too little time
		// left, unless an error is showing.
		if (CurrentAction <= TutorialAction.SPIN && !m_Roulette.TutorialMode && !EnoughtTimeForTutorial() && m_ErrorAction == TutorialAction.UNKNOWN) {
			return false;
		}
		// Needs the local player to be a PlayerManual; each action then requires a suitable view
		// mode. Every other case logs an error and returns false.
		if (ExtensionUINode.IsNotNULL(m_Roulette) && UICamera.instance != null && m_Roulette.GetPlayerByID(Account.instance.ID) != null && m_Roulette.GetPlayerByID(Account.instance.ID) is PlayerManual) {
			PlayerManual.ViewMode viewMode = (m_Roulette.GetPlayerByID(Account.instance.ID) as PlayerManual).GetViewMode();
			switch (ShowAction) {
			case TutorialAction.TUTORIAL_ENTRY:
				return true;
			case TutorialAction.CHOOSE_CHIP:
				return viewMode != PlayerManual.ViewMode.None;
			case TutorialAction.MAKE_BET:
				return viewMode != PlayerManual.ViewMode.None;
			case TutorialAction.SPIN:
				return viewMode != PlayerManual.ViewMode.None;
			case TutorialAction.CANCEL_LAST:
				return viewMode != PlayerManual.ViewMode.None;
			case TutorialAction.REPEAT:
				return viewMode != PlayerManual.ViewMode.None;
			case TutorialAction.CLEAR_ALL:
				return viewMode != PlayerManual.ViewMode.None;
			case TutorialAction.CHAT:
				return viewMode != PlayerManual.ViewMode.None;
			case TutorialAction.BETSINFO:
				return viewMode == PlayerManual.ViewMode.Orthogonal;
			case TutorialAction.BET_UNAVAIBLE_CELL_MAX:
				return viewMode == PlayerManual.ViewMode.Orthogonal || PlayerManual.CanMakeBetsInPerspective;
			case TutorialAction.BET_UNAVAIBLE_CELL_MIN:
				return viewMode == PlayerManual.ViewMode.Orthogonal || PlayerManual.CanMakeBetsInPerspective;
			case TutorialAction.BET_UNAVAIBLE_PLAYER_MONEY_LIMIT:
				return viewMode == PlayerManual.ViewMode.Orthogonal || PlayerManual.CanMakeBetsInPerspective;
			case TutorialAction.BET_UNAVAIBLE_TOTAL_MAX:
				return viewMode == PlayerManual.ViewMode.Orthogonal || PlayerManual.CanMakeBetsInPerspective;
			case TutorialAction.BET_UNAVAIBLE_ANONCE_LIMIT:
				return viewMode == PlayerManual.ViewMode.Orthogonal || PlayerManual.CanMakeBetsInPerspective;
			}
		}
		Print.LogError("q5");
		return false;
	}
	
	/// <summary>
	/// Any hide request wins. Otherwise the SPIN hint waits WAIT_FOR_BET_DELAY after the last bet.
	/// </summary>
	private bool HideAction() {
		if (m_HideRequests > 0) {
			return true;
		}
		if (CurrentAction == TutorialAction.SPIN && Time.time - m_LastBetTime < WAIT_FOR_BET_DELAY && m_ErrorAction == TutorialAction.UNKNOWN) {
			return true;
		}
		return false;
	}
	
	private bool ActionUsesEvent(TutorialAction _Action) {
		switch (_Action) {
		case TutorialAction.CHOOSE_CHIP:
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Forced steps cannot be dismissed by tapping in OnProcessEvent.
	/// </summary>
	private bool ActionIsForced(TutorialAction _Action) {
		switch (_Action) {
		case TutorialAction.TUTORIAL_ENTRY:
		case TutorialAction.CHOOSE_CHIP:
		case TutorialAction.MAKE_BET:
		case TutorialAction.SPIN:
		case TutorialAction.FINISH:
			return true;
		}
		return false;
	}
	
	private bool ActionIsInstant(TutorialAction _Action) {
		switch (_Action) {
		case TutorialAction.BET_UNAVAIBLE_CELL_MIN:
		case TutorialAction.BET_UNAVAIBLE_CELL_MAX:
		case TutorialAction.BET_UNAVAIBLE_TOTAL_MAX:
		case TutorialAction.BET_UNAVAIBLE_PLAYER_MONEY_LIMIT:
		case TutorialAction.BET_UNAVAIBLE_ANONCE_LIMIT:
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// The chat hint is skipped in single sessions.
	/// </summary>
	private bool SkipAction(TutorialAction _Action) {
		if (_Action == TutorialAction.CHAT && m_Roulette.Session.IsSingle) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Reads the flag written by FinishAction; the key ends with the enum name, for example
	/// "_CHAT".
	/// </summary>
	private bool ActionIsDone(TutorialAction _Action) {
		return PlayerPrefsController.GetInt(string.Format("{0}_{1}", ActionKey, _Action), 0) == 1;
	}
	
	private void FinishAction(TutorialAction _Action) {
		PlayerPrefsController.SetInt(string.Format("{0}_{1}", ActionKey, _Action), 1);
		m_SwitchActionTime = Time.time;
	}
	
	private Vector2 GetTutorialMakeBetCrd() {
		return GetMakeBetCrd(m_BetsMap.GetCell(m_Roulette));
	}
	
	/// <summary>
	/// Maps the cell's tap view from world space to screen space with the roulette camera, then
	/// into UI world coordinates. A null cell gives zero.
	/// </summary>
	private Vector2 GetMakeBetCrd(Cell _Cell) {
		if (_Cell == null) {
			return Vector2.zero;
		}
		var screen = m_Roulette.GUICamera.Camera.WorldToScreenPoint(_Cell.m_TapView.transform.position);
		var local = UICamera.Camera.ScreenToWorldPoint(screen);
		return local;
	}
	
	private CellType[] GetCellTypes(params int[] _Numbers) {
		List<CellType> ret = new List<CellType>();
		for (int i = 0; i < _Numbers.Length; i ++) {
			ret.Add(Cell.IntToType(_Numbers[i]));
		}
		return ret.ToArray();
	}
	
	/// <summary>
	/// Unlisted codes give UNKNOWN, which ShowBetError ignores.
	/// </summary>
	private TutorialAction BetError2Action(Roulette.BetErrorCode _Code) {
		switch (_Code) {
		case Roulette.BetErrorCode.PLAYER_MONEY_LIMIT:
			return TutorialAction.BET_UNAVAIBLE_PLAYER_MONEY_LIMIT;
		case Roulette.BetErrorCode.MAX_CELL_LIMIT:
			return TutorialAction.BET_UNAVAIBLE_CELL_MAX;
		case Roulette.BetErrorCode.MIN_CELL_LIMIT:
			return TutorialAction.BET_UNAVAIBLE_CELL_MIN;
		case Roulette.BetErrorCode.TABLE_BET_LIMIT:
			return TutorialAction.BET_UNAVAIBLE_TOTAL_MAX;
		case Roulette.BetErrorCode.ANONCE_LIMIT:
			return TutorialAction.BET_UNAVAIBLE_ANONCE_LIMIT;
		}
		return TutorialAction.UNKNOWN;
	}
	
	/// <summary>
	/// A 3.3 s cycle from the last TouchUp: 0 for 3 s, then a triangle up to 1 and back. At 3.075
	/// s, 0.075 / 0.3 × 2 gives 0.5.
	/// </summary>
	private float GetPhase() {
		float EFFECT_TIME = 3;
		float CYCLE_TIME = 0.3f;
		float elapsed =  (Time.time - m_LastTouchTime) % (EFFECT_TIME + CYCLE_TIME);
		float ret = 0;
		if (elapsed > EFFECT_TIME) {
			float timeElapsed = elapsed - EFFECT_TIME;
			ret = (timeElapsed / CYCLE_TIME);
			ret *= 2;
			if (ret > 1) {
				ret = 2 - ret;
			}
		}
		return ret;
	}
	
	/// <summary>
	/// At 0.3 s after a switch with no error: (0.3 − 0.2) / 0.2 gives 0.5 alpha.
	/// </summary>
	private float GetFadePhase() {
		float delay = m_ErrorAction == TutorialAction.UNKNOWN ? FADE_DELAY : FADE_BET_ERROR_DELAY;
		var delta = Time.time - m_SwitchActionTime;
		var ret = delta > delay ? Mathf.Min(1, (delta - delay) / FADE_TIME) : 0;
		return ret;
	}
	
	private void SetFadeColor(UINode _Node) {
		if (this.IsNULL(_Node)) {
			return;
		}
		var curr = _Node.Color;
		curr.a = GetFadePhase();
		_Node.Color = curr;
	}
	
	/// <summary>
	/// During the bet phase the map is stepped, and the stored step increments only once the map is
	/// done. That makes MAKE_BET + 1 = SPIN after the last blue bet, so PlayerPrefs hold
	/// CHOOSE_CHIP through the whole bet phase.
	/// </summary>
	private void NextAction() {
		var betsMapAction = CurrentAction == TutorialAction.CHOOSE_CHIP || CurrentAction == TutorialAction.MAKE_BET;
		if (betsMapAction && !m_BetsMap.IsDone) {
			m_BetsMap.Next();
		}
		if (m_BetsMap.IsDone || !betsMapAction) {
			CurrentAction ++;
			while (SkipAction(CurrentAction)) {
				CurrentAction ++;
			}
		}
		ProcessCurrActionWithFinger(true);
	}
	
	/// <summary>
	/// Runs only in tutorial mode and from 3 s after it started. While the finger runs, each frame
	/// retargets it. A new step or an idle finger starts a tap at the target or re-taps a running
	/// one.
	/// </summary>
	private void ProcessCurrActionWithFinger(bool _NewActionProcessed) {
		if (!m_Roulette.TutorialMode || Time.time - m_TutorialStartTime < 3) {
			return;
		}
		if (!_NewActionProcessed && m_Finger.InProgress) {
			m_Finger.CheckTapTarget(GetActionPos(CurrentAction));
			return;
		}
		if (!m_WaitForTapFinished) {
			if (_NewActionProcessed || !m_Finger.InProgress) {
				Vector2 pos = GetActionPos(CurrentAction);
				if (!m_WaitForTapFinished || !m_Finger.InProgress) {
					if (!m_Finger.InProgress) {
						m_Finger.Tap(OnTouchDown, OnFingerMove, OnFingerANimationFinished, pos, 1, true, true);
						m_WaitForTapFinished = true;
					} else {
						m_Finger.ReTap(pos);
					}
					m_WaitForTapFinished = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Red chip: 3 bets on 35, then 4 on the group 26, 27, 29, 30. Blue chip: one bet on an
	/// 18-number set and one on a 12-number set. Playback takes 8 + 3 Next calls.
	/// </summary>
	private void InitBetsMap() {
		m_BetsMap.NewChip(ChipType.Red);
		m_BetsMap.AddBet(new int[] {35});
		m_BetsMap.AddBet(new int[] {35});
		m_BetsMap.AddBet(new int[] {35});
		m_BetsMap.AddBet(new int[] {26, 27, 29, 30});
		m_BetsMap.AddBet(new int[] {26, 27, 29, 30});
		m_BetsMap.AddBet(new int[] {26, 27, 29, 30});
		m_BetsMap.AddBet(new int[] {26, 27, 29, 30});
		m_BetsMap.NewChip(ChipType.Blue);
		m_BetsMap.AddBet(new int[] {2, 4, 6, 8, 10, 11, 13, 15, 17, 20, 22, 24, 26, 28, 29, 31, 33, 35});
		m_BetsMap.AddBet(new int[] {25, 26, 27, 28, 29, 30, 31, 32, 33, 34, 35, 36});
		m_BetsMap.Start();
	}
	
	/// <summary>
	/// Runs once, at TUTORIAL_ENTRY. It clears the player's bets, moves to CHOOSE_CHIP, shows the
	/// logo and enables tutorial mode.
	/// </summary>
	private void CheckTutorialMode() {
		if (CurrentAction == TutorialAction.TUTORIAL_ENTRY && m_ErrorAction == TutorialAction.UNKNOWN) {
			m_TutorialStartTime = Time.time;
			m_Roulette.GUIControlBar.ShowOpponentsChips(false);
			var player = m_Roulette.GetPlayerByID(Account.instance.ID) as PlayerManual;
			if (player != null) {
				player.ClearAllBets();
			}
			NextAction();
			CreateTutorialLogo();
			if (!AppConfig.IS_HD) {
				m_Roulette.GUIPlayersAnim.HideAllPlayersAndCHairs(true);
			}
			m_Roulette.TutorialMode = true;
		}
	}
	
	/// <summary>
	/// Multiplayer rounds need the timer's Duration minus Timeout to exceed 20.
	/// </summary>
	private bool EnoughtTimeForTutorial() {
		if (m_Roulette.Session.IsSingle) {
			return true;
		}
		return m_Roulette.Timer.Duration - m_Roulette.Timer.Timeout > 20;
	}
	
	/// <summary>
	/// The first chip on a cell gets a shadow parented to it and the first-chip sound. Each chip is
	/// raised 0.04 per stack count, so the third sits 0.12 above the cell.
	/// </summary>
	private void AddFakeChip(Cell _Cell, ChipType _ChipType) {
		var chip = m_Roulette.ChipStore.CreateChip(m_Roulette.GetPlayerByID(Account.instance.ID) as PlayerRoulette, _ChipType, false);
		GameObject stackShadow = null;
		if (!m_FakeChips.ContainsKey(_Cell)) {
			m_FakeChips[_Cell] = new List<Chip>();
			stackShadow = (GameObject)UnityEngine.Object.Instantiate(m_Roulette.ChipStore.ChipShadow, Vector3.zero, m_Roulette.ChipStore.ChipShadow.transform.rotation);
			m_Roulette.PlayPlaceFirstChipSfx();
		} else {
			m_Roulette.PlayPlaceNextChipSfx();
		}
		var list = m_FakeChips[_Cell];
		list.Add(chip);
		float z_offset = 0.04f;
		chip.transform.position = _Cell.transform.position + z_offset * Vector3.up * list.Count;
		if (stackShadow != null) {
        	stackShadow.transform.parent = chip.transform;
        	stackShadow.transform.localPosition = Vector3.zero;	
		}
		
        if (chip.Label == null) {
			chip.Label = m_Roulette.ChipStore.GetLabel(list);
        } else {
			chip.Label.GetComponent<TextMesh>().text = m_Roulette.ChipStore.GetTextForStackLabel(list);
        }
	}
	
	private void FadeChips() {
		// Cancels an earlier fade on this component. The logo fade runs on m_TutorialLogo and is
		// unaffected.
		StopAllCoroutines();
		StartCoroutine(FadeChipsCoroutine());
	}
	
	/// <summary>
	/// Waits 3 s, fades the chips' alpha to 0 over 1 s, then removes them and empties the
	/// dictionary.
	/// </summary>
	private IEnumerator FadeChipsCoroutine() {
		float delay = 3;
		float fadeTime = 1;
		float startTime = Time.time;
		while (Time.time - startTime < delay) {
			yield return null;
		}
		while (Time.time - startTime - delay < fadeTime) {
			float phase = Mathf.Clamp01((Time.time - startTime - delay) / fadeTime);
			foreach (var item in m_FakeChips.Values) {
				foreach (var chip in item) {
					if (chip != null) {
						chip.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 1 - phase);
					}
				}
			}
			yield return null;
		}
		foreach (var item in m_FakeChips.Values) {
			foreach (var chip in item) {
				if (chip != null) {
					chip.Remove();
				}
			}
		}
		m_FakeChips.Clear();
	}
	
	/// <summary>
	/// Creates missing nodes lazily when shown; hiding removes the window node.
	/// </summary>
	private void UpdateWindowView() {
		if (m_ShowWindow) {
			if (this.IsNULL(m_Window)) {
				m_Window = UINode.Create(this, "tutorial_window", RectInLCS);
			}
			if (this.IsNULL(m_WindowFrame)) {
				m_WindowFrame = UIImage.Create(m_Window, "window_frame", WindowRect, m_WindowStyle);
			}
			if (this.IsNULL(m_WindowArrow)) {
				m_WindowArrow = UIImage.Create(m_Window, "window_arrow", ArrowRect, m_ArrowStyle);
			}
			if (this.IsNULL(m_Text)) {
				m_Text = UIText.Create(m_Window, "text", LabelRect, GetActionText(), m_LabelStyle);
			}
		} else {
			if (this.IsNotNULL(m_Window)) {
				m_Window.Remove();
			}
		}
	}
	
	private void CreateTutorialLogo() {
		m_TutorialLogo = UINode.Create(m_TutorialLogoNode, "tutorial_logo", new Rect(0, 0, 0, 0));
		UIImage.Create(m_TutorialLogo, "window_frame", TutorialLogoRect, m_WindowStyle);
		UIText.Create(m_TutorialLogo, "tutorial_text", TutorialLogoRect, Language.Get("MAIN_FLOATING_TUTORIAL"), UIRender.GetStyle("tutorial_logo_ltext"));
		m_TutorialLogo.StartCoroutine(FadeLogoIn());
	}
	
	/// <summary>
	/// Starts transparent, waits 1.5 s, then fades to white over 0.5 s, checking the node each
	/// frame.
	/// </summary>
	private IEnumerator FadeLogoIn() {
		float a0 = 0;
		float a1 = 1;
		float phase = 0;
		float duration = 0.5f;
		float delay = 1.5f;
		if (this.IsNotNULL(m_TutorialLogo)) {
			m_TutorialLogo.Color = new Color(0, 0, 0, 0);
		}
		yield return new WaitForSeconds(delay);
		float start = Time.time;
		while ((phase = Mathf.Clamp01((Time.time - start) / duration)) < 1) {
			if (this.IsNotNULL(m_TutorialLogo)) {
				m_TutorialLogo.Color = new Color(1, 1, 1, phase * (a1 - a0));
			}
			yield return null;
		}
		if (this.IsNotNULL(m_TutorialLogo)) {
			m_TutorialLogo.Color = Color.white;
		}
	}
	
	/// <summary>
	/// An emergency finish hides the finger instantly; otherwise a running finger is allowed to
	/// disappear.
	/// </summary>
	private void FinishTutorial(bool _Emergency = false) {
		if (this.IsNotNULL(m_TutorialLogo)) {
			m_TutorialLogo.Remove();
		}
		m_Roulette.GUIPlayersAnim.HideAllPlayersAndCHairs(false);	
		m_Roulette.TutorialMode = false;
		if (!_Emergency) {
			if (m_Finger.InProgress) {
				m_Finger.Disappear();
			}
		} else {
			m_Finger.Hide();
		}
	}
	
	/// <summary>
	/// Jumps past the guided steps to REPEAT when still before SPIN, then leaves tutorial mode.
	/// </summary>
	private void SkipTutorial() {
		if (CurrentAction < TutorialAction.SPIN) {
			CurrentAction = TutorialAction.REPEAT;
        }
        FinishTutorial();
	}
	
	#region CALLBACKS
	private void EventSink_GameActionSpin(GameActionSpinEventArgs _Args) {
		// Ignores the first spin and spins with Remaining near 0. Other spins unlock the button
		// hints and fade the fake chips.
		var confirmed = Mathf.Approximately(_Args.Remaining, 0);
		var currPlayerDelay = m_Roulette.FirstSpin || confirmed;
        if (currPlayerDelay) {
        	return;
        }
		m_AfterSpin = true;
		m_WaitForSpin = false;
		FadeChips();
		if (m_Roulette.TutorialMode) {
			SkipTutorial();
		}
	}
	
	/// <summary>
	/// Finger callback: performs the step's effect, then advances it through CheckAction.
	/// </summary>
	private void OnTouchDown() {
		TutorialAction action = CurrentAction;
		if (FingerImplementedActionCheck(action)) {
			CheckAction(action);
		}
		
	}
	
	private void OnFingerMove() {
		m_Roulette.Tablo.SetActiveCells(null, true);
	}
	
	/// <summary>
	/// Simulates the step. CHOOSE_CHIP switches the chip, MAKE_BET highlights the cell and places a
	/// fake chip rather than a real bet, and SPIN spins and finishes. Other steps return false.
	/// </summary>
	private bool FingerImplementedActionCheck(TutorialAction _Action) {
		switch (_Action) {
		case TutorialAction.CHOOSE_CHIP:
			m_Roulette.GUIControlBar.SwitchChip(m_BetsMap.CurrentChipType);
			if (!AppConfig.IS_HD) {
				var plr = m_Roulette.GetPlayerByID(Account.instance.ID) as PlayerManual;
				if (plr != null) {
					plr.SwitchToViewFromPerspective();
				}
			}
			return true;
		case TutorialAction.MAKE_BET:
			m_Roulette.Tablo.SetActiveCells(new Cell[] {m_BetsMap.GetCell(m_Roulette)}, true);
			AddFakeChip(m_BetsMap.GetCell(m_Roulette), m_BetsMap.CurrentChipType);
			return true;
		case TutorialAction.SPIN:
			m_Roulette.CurrControlRound.DoSpin();
			FinishTutorial();
			return true;
		}
		return false;
	}
	
	private void OnFingerANimationFinished() {
		m_WaitForTapFinished = false;
	}
	
	private bool IsFingerAction(TutorialAction _Action) {
		switch (_Action) {
		case TutorialAction.CHOOSE_CHIP:
		case TutorialAction.MAKE_BET:
		case TutorialAction.SPIN:
			return true;
		}
		return false;
	}
	
	private void OnSwitchToSpectate() {
		FadeChips();
		SkipTutorial();
	}
	#endregion
	#endregion
}
