/*
 * Drives the local player's side of a roulette table. It turns pointer input into highlights,
 * draggable chips and bets, keeps the round's bet history together with Money and TotalBet, and
 * reports bet creation, cancellation and confirmation to the game server. Drag handles pointer
 * movement and touch-down: it records touched cells and arms a drag request. Select completes the
 * gesture by placing, moving or removing a bet, and Process() ages the touch trail between them.
 * Initialize must run before the input methods. BeginPlay opens a betting round, and EndPlay
 * closes it by sending one summed entry per cell and saving the bets for RepeatAllBets.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

[AddComponentMenu("Scripts/Players/PlayerManual")]
public class PlayerManual : PlayerRoulette, IControl
{
    /// <summary>
    /// One sample of the touch trail: the cell under the finger, the Time.time of the sample and
    /// its screen position. Select searches these samples to pick the cell that was touched about
    /// DRAG_CHIP_DELAY earlier.
    /// </summary>
    private class TouchCellInfo
    {
        public Cell MajorCell;
        public float TouchTime;
        public Vector2 TouchPos;
        public TouchCellInfo(Cell _MajorCell, float _TouchTime, Vector2 _TouchPos)
        {
            MajorCell = _MajorCell;
            TouchTime = _TouchTime;
            TouchPos = _TouchPos;
        }
    }
    /// <summary>
    /// Pending request to start dragging a chip. A null Cell means a fresh chip of the selected
    /// type; otherwise Drag picks up the newest bet on that cell once the pointer has moved past
    /// DragChipInertion.
    /// </summary>
    public class DragChipRequest
    {
        public Cell Cell { get; private set; }
        public DragChipRequest(Cell _Cell)
        {
            Cell = _Cell;
        }
    }
    public enum ViewMode
    {
        None,
        Perspective,
        Orthogonal
    };
    private const string LOCK_BETS_VIEW_KEY = "can_make_bets_in_perspective";
    /// <summary>
    /// PlayerPrefs key under which StartViewMode stores the view mode as an int.
    /// </summary>
    public const string START_VIEW_MODE_KEY = "start_view_mode_bets_key";
    private PlayerInfo m_Info;
    private ViewMode m_ViewMode = ViewMode.Perspective;
    /// <summary>
    /// Bets placed this round, in order. Only positive amounts are added, and a dragged chip's
    /// BetIndex points into this list, so its entries must keep their positions while a chip is
    /// being dragged.
    /// </summary>
    private List<BetInfo> m_History = new List<BetInfo>();
    /// <summary>
    /// Copy of m_History taken by EndPlay and replayed by RepeatAllBets; it stays null until the
    /// first round is closed.
    /// </summary>
    private List<BetInfo> m_PrevBets = null;
    /// <summary>
    /// TotalBet at the moment of EndPlay; RepeatIsValid requires at least this much Money.
    /// </summary>
    private double m_PrevCost = 0;
    private Roulette m_Roulette;
    private GUIControlBar m_ControlBar;
    /// <summary>
    /// Button that Drag last reported as hovered, so it receives OutButton when the pointer leaves
    /// it or when Select runs.
    /// </summary>
    private GameObject m_LastOveredButton = null;
    /// <summary>
    /// m_CurrTime of the last user action or view switch; Process(float) returns the camera to
    /// perspective once more than 5 seconds pass without one.
    /// </summary>
    private float m_LastActionTime = 0;
    /// <summary>
    /// Time value passed into Process(float); BeginPlay resets it to 0 together with
    /// m_LastActionTime.
    /// </summary>
    private float m_CurrTime = 0;
    /// <summary>
    /// Touch trail filled by Drag and extended by Process(); every Select that gets past its early
    /// checks clears it.
    /// </summary>
    private List<TouchCellInfo> m_TouchHistory = new List<TouchCellInfo>();
    /// <summary>
    /// Screen point of the touch-down that armed the current drag request; the drag distance is
    /// measured from here.
    /// </summary>
    private Vector2 m_TouchDownPoint;
    /// <summary>
    /// Used both as the look-back age in Select's trail search and as the time window after
    /// touch-down within which a fast move cancels a drag request that produced no chip.
    /// </summary>
    private const float DRAG_CHIP_DELAY = 0.1f;
    private const float SELECT_CELL_TIME_OFFSET = 0.1f;
    private const float SELECT_CELL_POS_OFFSET = 5f;
    private float m_TouchDownTime = 0f;
    /// <summary>
    /// Null when no drag is pending; ResetDraggedChip clears it.
    /// </summary>
    private DragChipRequest m_DragChipRequest = null;
    /// <summary>
    /// m_FirstBegin makes the first BeginPlay call InitStartView. m_BeginPlayCalled is true from
    /// BeginPlay until EndPlay, which keeps a repeated BeginPlay from switching the view again.
    /// </summary>
    private bool m_FirstBegin = true;
    private GUIChatView m_ChatView = null;
    private bool m_BeginPlayCalled = false;

    /// <summary>
    /// Move threshold for turning a drag request into a chip: 2% of the screen width, e.g. 38.4 on
    /// a 1920-wide screen. Drag compares it with the touch-down distance times UICamera.pixelSize.
    /// </summary>
    private float DragChipInertion
    {
        get { return UICamera.GetScreenWidth() * 0.02f; }
    }
    /// <summary>
    /// Arms a drag for _SourcCell, or for a new chip when it is null. With _ResetTouchDownTime, the
    /// drag distance and delay are measured from this event rather than an earlier touch-down. Drag
    /// also calls this on touch-down.
    /// </summary>
    public void RequestDragChip(UIEvent _Event, Cell _SourcCell = null, bool _ResetTouchDownTime = false)
    {
        m_DragChipRequest = new DragChipRequest(_SourcCell);
        if (_ResetTouchDownTime)
        {
            m_TouchDownTime = Time.time;
            m_TouchDownPoint = UICamera.Camera.WorldToScreenPoint(_Event.Position);
        }
    }
    /// <summary>
    /// Persisted start view; it defaults to Perspective when the key is missing.
    /// </summary>
    public static ViewMode StartViewMode
    {
        get { return (ViewMode)PlayerPrefsController.GetInt(START_VIEW_MODE_KEY, (int)ViewMode.Perspective); }
        set { PlayerPrefsController.SetInt(START_VIEW_MODE_KEY, (int)value); }
    }
    /// <summary>
    /// Bets may be placed from the perspective camera only when AppConfig.IS_HD is true. Otherwise,
    /// touching a cell or announce while in perspective first switches to the orthogonal view.
    /// </summary>
    public static bool CanMakeBetsInPerspective
    {
        get { return AppConfig.IS_HD; }
    }
    //control
    public ViewMode GetViewMode()
    {
        return m_ViewMode;
    }
    /// <summary>
    /// Spectators can never bet. Everyone else can bet until bets are confirmed and while a view is
    /// active; Initialize and EndPlay set ViewMode.None to close betting.
    /// </summary>
    public bool CanMakeBets()
    {
        if(ExtensionUINode.IsNotNULL(m_Roulette) && m_Roulette.Session != null && m_Roulette.Session.Spectate)
            return false;
        return !BetsConfirmed && m_ViewMode != ViewMode.None;
    }
    /// <summary>
    /// Example: with 150 bet last round, Money 120 makes a repeat invalid and Money 150 makes it
    /// valid. The comparison uses current Money, which does not yet include the refund of bets
    /// already on the table.
    /// </summary>
    public bool RepeatIsValid()
    {
        return m_PrevBets != null && m_PrevBets.Count > 0 && Money >= m_PrevCost;
    }
	/// <summary>
	/// Switches only when the current view is orthogonal; Unitialize uses it to leave the table in
	/// perspective.
	/// </summary>
	public void SwitchToViewFromOrto() {
		if (m_ViewMode == PlayerManual.ViewMode.Orthogonal)
			this.SwitchView (PlayerManual.ViewMode.Perspective);
	}
	/// <summary>
	/// Counterpart that moves from perspective to orthogonal and does nothing in any other mode.
	/// </summary>
	public void SwitchToViewFromPerspective() {
		if (m_ViewMode == PlayerManual.ViewMode.Perspective)
			this.SwitchView (PlayerManual.ViewMode.Orthogonal);
	}			
    /// <summary>
    /// Handles a selection at the event position. Buttons receive ProcessButton, announce hits
    /// place announce bets, and cell hits place the dragged or selected chip, taking a dragged chip
    /// off its old cell first. Past the early checks, it always removes any dragged chip and clears
    /// the touch trail, so each selection completes whatever drag Drag started.
    /// </summary>
    public void Select(UIEvent _Event)
    {
        if (!CanMakeBets())
            return;

        if(ExtensionUINode.IsNotNULL(m_Roulette) && m_Roulette.TutorialMode)
            return;

        m_LastActionTime = m_CurrTime;
        // Event positions are in UICamera world space; converting them to screen coordinates lets
        // the ray be cast through the table camera instead.
        Vector2 Point = UICamera.Camera.WorldToScreenPoint(_Event.Position);

        // Only cells, buttons and announces are tested here; the table plane is tested separately
        // when a dragged chip is dropped off the cells.
        CollisionManager.HitInfo Hit = CollisionManager.Raycast(m_Roulette.GUICamera.Camera.ScreenPointToRay(Point), Layers.GetFlags(new int[] { m_Roulette.LayerCell, m_Roulette.LayerButton , m_Roulette.LayerAnonce}));
        // Highlights set by Drag are cleared before acting.
        SetSpelledCells(null);
        SetSpelledAnonce(null);
        Cell CellTarget = null;
        if (m_LastOveredButton != null)
            m_LastOveredButton.SendMessage("OutButton", _Event);
        if (Hit != null)
        {
            //if Button
            if (Hit.Collision.layer == m_Roulette.LayerButton)
            {
                Hit.Collision.SendMessage("ProcessButton", _Event);
            }
            else if (!m_Roulette.Session.Spectate)//If no spectator
            {
                //if Cell    
                if (Hit.Collision.layer == m_Roulette.LayerCell)
                {
                    CellTarget = Hit.Collision.GetComponent<Cell>();
                }
                //if Anonce
                else if (Hit.Collision.layer == m_Roulette.LayerAnonce)
                {
                    Anonce _Anonce = Hit.Collision.GetComponent<Anonce>();
                    // Without perspective betting, the first tap on an announce only switches the
                    // camera. The bet is made on a later tap, once the orthogonal animation has
                    // finished with an AnimationPhase of at least 1.
                    if (_Anonce != null && m_ViewMode == ViewMode.Perspective && !CanMakeBetsInPerspective)
                        SwitchView(ViewMode.Orthogonal);
                    else if (_Anonce != null && ((m_ViewMode == ViewMode.Orthogonal && m_Roulette.GUICamera.AnimationPhase >= 1f) || (CanMakeBetsInPerspective && m_Roulette.GUICamera.AnimationPhase.InRange(0f, 1f) == false)))
                    {
                            // The hit object's name is the identifier sent to statistics, and the
                            // announce position is where the chip animation starts.
                            CteateBetsWithSelectedChipType(Hit.Collision.gameObject.name, _Anonce.Cells, _Anonce.transform.position);
                    }
                }
            }
        }

        // Same camera rule as for announces: a cell tap in perspective without perspective betting
        // only changes the view.
        if (CellTarget != null && m_ViewMode == ViewMode.Perspective && !CanMakeBetsInPerspective)
        {
            SwitchView(PlayerManual.ViewMode.Orthogonal);
        }
        else
        {
            // Bets are placed only when the camera is settled: orthogonal with the animation
            // complete, or, with perspective betting, AnimationPhase.InRange(0, 1) returning
            // false.
            if (CellTarget != null && ((m_ViewMode == ViewMode.Orthogonal && m_Roulette.GUICamera.AnimationPhase >= 1f) || (CanMakeBetsInPerspective && m_Roulette.GUICamera.AnimationPhase.InRange(0f, 1f) == false)))
            {
                // Looks for the trail sample taken about DRAG_CHIP_DELAY ago at nearly this point.
                // Its age must be within 0.03 s of 0.1 s, i.e. between 0.07 and 0.13 s, and it
                // must lie less than 5 pixels away. When such a sample is found and no chip is
                // being dragged, its cell replaces the cell under the release point.
                TouchCellInfo MainCell = m_TouchHistory.Find(delegate(TouchCellInfo _Info)
                {
                    float Eps = 0.03f;
                    return Mathf.Abs((_Info.TouchTime - Time.time + DRAG_CHIP_DELAY)) < Eps && (_Info.TouchPos - Point).sqrMagnitude < 5 * 5;
                });
                if (MainCell != null && ExtensionUINode.IsNULL(GUIDraggedChip.instance))
                    CellTarget = MainCell.MajorCell;
                
                Roulette.BetErrorCode Error;
                // A dragged chip keeps its own type; otherwise the chip selected in the control
                // bar is used.
                var type = ExtensionUINode.IsNotNULL(GUIDraggedChip.instance) ? GUIDraggedChip.instance.ChipType : m_ControlBar.SelectedChipType;
                // A chip dragged from a cell is first taken off that cell. Drag gives the chip a
                // BetInfo holding the negated amount, so adding it to TotalBet and subtracting it
                // from Money refunds the bet: a dragged 50 holds -50, TotalBet drops by 50 and
                // Money rises by 50. The history entry at BetIndex is removed as well.
                if (ExtensionUINode.IsNotNULL(GUIDraggedChip.instance))
                {
                    if (GUIDraggedChip.instance.Bet.Cell != null)
                    {
                        // OnCancelBet only notifies the server; the money adjustment follows here.
                        OnCancelBet(new BetInfo((long)GUIDraggedChip.instance.Bet.Amount, GUIDraggedChip.instance.Bet.Cell));
                        m_History.RemoveAt(GUIDraggedChip.instance.BetIndex);
                        TotalBet += GUIDraggedChip.instance.Bet.Amount;
                        Money -= GUIDraggedChip.instance.Bet.Amount;
                    }
                }
                // Available can be less than the chip cost when the cell's maximum leaves less
                // room; it is 0 on any error.
                double Available = IsBetWithCurrentChipAvaibleForTheCell(CellTarget, type, out Error);
                if (Error == Roulette.BetErrorCode.NONE)
                {
                    // _FromCell is set only for a chip moved between cells and is passed on to the
                    // bet log. Available is truncated to long for CreateBet.
                    Cell _FromCell = null;
                    if (ExtensionUINode.IsNotNULL(GUIDraggedChip.instance))
                        _FromCell = GUIDraggedChip.instance.Bet.Cell;
                    
                    //received bets limit
                    CreateBet(Vector3.zero, (long)Available, _FromCell, CellTarget);

                    double ChipCost = m_Roulette.GetChipCostByType(type);
                    // The part of the chip that did not fit is animated back to the player; e.g. a
                    // 100 chip on a cell with 40 of room bets 40 and returns 60.
                    if (ChipCost - Available > 0)
                        m_Roulette.ChipAnimator.PlayChangeAnimation(this, ChipCost - Available, CellTarget, true, Vector3.zero);

                    // Logs the full chip cost, not the amount actually placed.
                    StatisticManager.LogMakeBetWithChip(Cell.GetHashForCellTypes(CellTarget.Types).ToString(), m_Roulette.GetChipCostByType(type), type);
                }
                else
                {
                    m_Roulette.SoundStore.PlaySfx2D("BetUnavaible", -1f, false);
                    // With too little money, a buy-in dialog opens. Its confirm callback stores
                    // the auto-rebuy choice, sends a pay-in packet for the table and shows an info
                    // dialog.
                    if (Error == Roulette.BetErrorCode.PLAYER_MONEY_LIMIT)
                    {
						UIDialogChipsBuyInGame.Instantiate(m_Roulette, m_Roulette.Session.Table, m_Roulette, (_Amount, _AutoRebuyEnabled) =>
						{
							m_Roulette.Session.AutoRebuyEnabled = _AutoRebuyEnabled;
							GameClient.instance.Send(new Network.Packets.RoulettePayInTable(m_Roulette.Session.Table.ID, _Amount, _AutoRebuyEnabled));
                            UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("GENERAL_INFO"), Language.Get("DIALOG_CHIPS_ADDINGAME_INFO"), true, UIDialog.BehaviourType.HideIfHidden, true);
						}, () => { }, m_Roulette.Session.AutoRebuyEnabled);
                    }
                    else
                    {
                        // Every other error shows a hint with the limit chosen by
                        // FixBetErrorAmount.
                        m_Roulette.GUITutorial.ShowBetError(Error, FixBetErrorAmount(Error, CellTarget), m_Roulette.GetChipCostByType(type), CellTarget);
                    }
                    // Except for an unknown chip or missing money, the rejected chip is animated
                    // back to the player.
                    if (Error != Roulette.BetErrorCode.UNKNOWN_CHIP && Error != Roulette.BetErrorCode.PLAYER_MONEY_LIMIT)
                        m_Roulette.ChipAnimator.PlayChangeAnimation(this, m_Roulette.GetChipCostByType(type), CellTarget, true, Vector3.zero);
                }
            }
            else if (ExtensionUINode.IsNotNULL(GUIDraggedChip.instance))
            {
                // A chip dragged from a cell and released off every cell is returned. It animates
                // to the table-plane point under the pointer, raised by 0.05, and its bet is
                // cancelled with the same refund as above. A fresh chip released off the cells
                // only disappears in ResetDraggedChip.
                if (GUIDraggedChip.instance.Bet.Cell != null)
                {
                    CollisionManager.HitInfo _Hit = CollisionManager.Raycast(m_Roulette.GUICamera.Camera.ScreenPointToRay(Point), Layers.GetFlags(new int[] { m_Roulette.LayerTablePlane}));
                    if (_Hit != null)
                    {
                        Vector3 _Pos = _Hit.Point + new Vector3(0, 0.05f, 0);
                        m_Roulette.ChipAnimator.PlayChangeAnimation(this, m_Roulette.GetChipCostByType(GUIDraggedChip.instance.ChipType), null, true, _Pos);
                    }
                    OnCancelBet(new BetInfo((long)GUIDraggedChip.instance.Bet.Amount, GUIDraggedChip.instance.Bet.Cell));
                    m_History.RemoveAt(GUIDraggedChip.instance.BetIndex);
                    TotalBet += GUIDraggedChip.instance.Bet.Amount;
                    Money -= GUIDraggedChip.instance.Bet.Amount;
                }

            }
        }
        
        // Runs on every path past the early returns, so no dragged chip or pending request
        // outlives a selection.
        ResetDraggedChip();
        m_TouchHistory.Clear();
    }
    /// <summary>
    /// Repeats the newest trail sample with the current time, so a finger resting on one cell still
    /// leaves samples of every age for Select's look-back. With an empty trail, nothing is added.
    /// </summary>
    public void Process()
    {
        if (m_TouchHistory.Count > 0)
        {
            TouchCellInfo Last = m_TouchHistory[m_TouchHistory.Count-1];
            m_TouchHistory.Add(new TouchCellInfo(Last.MajorCell, Time.time, Last.TouchPos));
        }
    }
    /// <summary>
    /// Handles pointer movement and touch-down. It updates button hover and highlights, records
    /// cell samples and arms a drag request on touch-down. Once the pointer is more than
    /// DragChipInertion from the touch-down point, it spawns the dragged chip.
    /// </summary>
    public void Drag(UIEvent _Event)
    {
        if (!CanMakeBets())
            return;

        if(ExtensionUINode.IsNotNULL(m_Roulette) && m_Roulette.TutorialMode)
            return;

        m_LastActionTime = m_CurrTime;
        Vector2 Point = UICamera.Camera.WorldToScreenPoint(_Event.Position);

        CollisionManager.HitInfo Hit = CollisionManager.Raycast(m_Roulette.GUICamera.Camera.ScreenPointToRay(Point), Layers.GetFlags(new int[] { m_Roulette.LayerCell, m_Roulette.LayerButton , m_Roulette.LayerAnonce}));
        SetSpelledCells(null);
        SetSpelledAnonce(null);
        Cell CellTarget = null;
        if (Hit != null)
        {
            //if Button
            if (Hit.Collision.layer == m_Roulette.LayerButton)
            {
                // OverButton reaches the new button before OutButton reaches the previous one, and
                // staying over the same object sends no OutButton.
                Hit.Collision.SendMessage("OverButton", _Event);
                if (m_LastOveredButton != null && m_LastOveredButton != Hit.Collision)
                    m_LastOveredButton.SendMessage("OutButton", _Event);
                m_LastOveredButton = Hit.Collision;

            }
            else
            {
                if (m_LastOveredButton != null)
                    m_LastOveredButton.SendMessage("OutButton", _Event);
                m_LastOveredButton = null;
            }
    
            //if Cell    
            if (Hit.Collision.layer == m_Roulette.LayerCell)
            {
                CellTarget = Hit.Collision.GetComponent<Cell>();
            }
            //if Anonce
            if (Hit.Collision.layer == m_Roulette.LayerAnonce)
            {
                Anonce _Anonce = Hit.Collision.GetComponent<Anonce>();
                if (_Anonce != null)
                {                  
                  SetSpelledAnonce(_Anonce);
                }
            }
        }

        if (CellTarget != null)
        {
            SetSpelledCells(new Cell[1] { CellTarget });
            m_TouchHistory.Add(new TouchCellInfo(CellTarget, Time.time, Point));
            // Count is divided as an integer before the float conversion, so 5 samples give index
            // 2. When there are more than two samples and the sample at that index satisfies
            // TouchTime - Time.time > DRAG_CHIP_DELAY, every sample from that index on is removed.
            int HalfHistory = Mathf.CeilToInt((float)(m_TouchHistory.Count/2));
            if(m_TouchHistory.Count > 2 && m_TouchHistory[HalfHistory].TouchTime - Time.time > DRAG_CHIP_DELAY)
            {
               m_TouchHistory.RemoveRange(HalfHistory, m_TouchHistory.Count - HalfHistory);
            }
        }

        // A touch-down on a cell arms a drag for that cell's bets. If a request is already armed
        // through RequestDragChip, it is re-armed with the cell under the pointer, which may be
        // null. A touch-down with neither does nothing.
        if (_Event.Type == UIEventType.TouchDown)
        {
            if ((CellTarget != null) || (m_DragChipRequest != null))
            {
                m_TouchDownPoint = Point;
                m_TouchDownTime = Time.time;
                RequestDragChip(_Event, CellTarget);
            }
        }

        // Drag distance from the touch-down point, in UI units.
        float _Inertion = (m_TouchDownPoint - Point).magnitude * UICamera.pixelSize;
        if (m_DragChipRequest != null && _Inertion > DragChipInertion)
        {
            // Picks up the newest bet on the source cell by searching the history from its end,
            // and subtracts that bet's chips from the cell display. The history entry stays in
            // place until Select cancels it.
            if ((m_DragChipRequest.Cell) != null)
            {
                for(int _BetIndex = m_History.Count - 1; _BetIndex >=0 ; _BetIndex--)
                {
                    BetInfo _Bet = m_History[_BetIndex];
                    if (_Bet.Cell == m_DragChipRequest.Cell)
                    {
                        GUIDraggedChip.Instantiate(m_Roulette, m_Roulette.GetChipTypeByCost((long)_Bet.Amount), _Bet.Amount, new BetInfo(-_Bet.Amount, m_DragChipRequest.Cell), _BetIndex, _Event.Position);
                        m_Roulette.ChipAnimator.AddChipsWithoutAnimation(this, _Bet.Cell, -_Bet.Amount, false, 0);
                        break;
                    }
                }
            }
            else
            {
				// With no source cell, a new chip of the selected type is created with an empty
				// BetInfo and index -1; Select treats it as not yet on the table.
				GUIDraggedChip.Instantiate(m_Roulette, m_Roulette.GUIControlBar.SelectedChipType, m_Roulette.GetChipCostByType(m_Roulette.GUIControlBar.SelectedChipType), new BetInfo(0, null), -1, _Event.Position);
            }
            // Dragging forces the orthogonal view whenever perspective betting is off.
            if (!CanMakeBetsInPerspective)
                SwitchView(ViewMode.Orthogonal);
        }

        // A request that moved past the threshold within DRAG_CHIP_DELAY of touch-down but
        // produced no chip, for example because the source cell had no bet, is dropped.
        if (ExtensionUINode.IsNULL(GUIDraggedChip.instance) && m_DragChipRequest != null && _Inertion > DragChipInertion && (Time.time - m_TouchDownTime < DRAG_CHIP_DELAY))
        {
            ResetDraggedChip();
        }
    }
    /// <summary>
    /// Forwards a swipe to a GUIDots button only when both ends hit that same button; the vector
    /// passed is start minus end in screen pixels. Unlike the other input methods, it does not
    /// check CanMakeBets.
    /// </summary>
    public void Swipe(Vector2 _StartPoint, Vector2 _EndPoint)
    {
        m_LastActionTime = m_CurrTime;
        _StartPoint = UICamera.Camera.WorldToScreenPoint(_StartPoint);
        _EndPoint = UICamera.Camera.WorldToScreenPoint(_EndPoint);

        CollisionManager.HitInfo StartHit = CollisionManager.Raycast(m_Roulette.GUICamera.Camera.ScreenPointToRay(_StartPoint), Layers.GetFlags(new int[] { m_Roulette.LayerCell, m_Roulette.LayerButton, m_Roulette.LayerAnonce }));
        CollisionManager.HitInfo EndHit = CollisionManager.Raycast(m_Roulette.GUICamera.Camera.ScreenPointToRay(_EndPoint), Layers.GetFlags(new int[] { m_Roulette.LayerCell, m_Roulette.LayerButton, m_Roulette.LayerAnonce }));

        GameObject _StartSwipe = null, _EndSwipe = null;
        if (StartHit != null && StartHit.Collision.layer == m_Roulette.LayerButton)
            _StartSwipe = StartHit.Collision;
        if (EndHit != null && EndHit.Collision.layer == m_Roulette.LayerButton && EndHit.Collision == _StartSwipe)
            _EndSwipe = EndHit.Collision;

        if (_EndSwipe != null && _EndSwipe.GetComponent<GUIDots>() != null)
        {
            _EndSwipe.GetComponent<GUIDots>().Swipe(_StartPoint - _EndPoint);
        }
    }
    /// <summary>
    /// The idle timer is refreshed even when betting is closed. With _RepeatSelection false,
    /// choosing the chip that is already selected is ignored and does not switch the view.
    /// </summary>
    public void SelectChip(ChipType _Type, bool _RepeatSelection = true)
    {
        m_LastActionTime = m_CurrTime;
        if (!CanMakeBets())
            return;
        if (!_RepeatSelection && m_ControlBar.SelectedChipType == _Type)
            return;
        m_ControlBar.SelectedChipType = _Type;
        //if OrthogonalView
        if (m_ViewMode == ViewMode.Perspective && !CanMakeBetsInPerspective)
        {
            SwitchView(ViewMode.Orthogonal);
        }

    }
    /// <summary>
    /// Returns every bet of this round. Per-cell totals are animated back in CellObjectsList order,
    /// one CancelBet packet is sent with the all-bets flag and an empty list, and all of TotalBet
    /// goes back to Money. Cells not in CellObjectsList get no return animation.
    /// </summary>
    public void ClearAllBets()
    {
        m_LastActionTime = m_CurrTime;

        if (!CanMakeBets())
            return;

        Dictionary<Cell, double> CellToAmount = new Dictionary<Cell, double>();
        foreach (BetInfo _Info in m_History)
        {
            if (!CellToAmount.ContainsKey(_Info.Cell))
                CellToAmount[_Info.Cell] = 0;
            CellToAmount[_Info.Cell] += _Info.Amount;
        }
        Dictionary<Cell, double> SortedCellToAmount = new Dictionary<Cell, double>();
        foreach (Cell _Cell in m_Roulette.CellObjectsList)
        {
            if (CellToAmount.ContainsKey(_Cell))
                SortedCellToAmount[_Cell] = CellToAmount[_Cell];
        }

        foreach (KeyValuePair<Cell, double> _Pair in SortedCellToAmount)
            m_Roulette.ChipAnimator.PlayBetAnimation(this, _Pair.Key.transform.position, ChipType.Unknown, 0.05f, false, 0, true, _Pair.Value, new BetInfo(-_Pair.Value, _Pair.Key));

        // Server packets are skipped while the connector is blocked or when the table ID equals
        // ulong.MaxValue; local state is cleared either way.
        if (!Connector.instance.Blocked && m_Roulette.Session.Table.ID != ulong.MaxValue)
        {
            GameClient.instance.Send(new Network.Packets.CancelBet(m_Roulette.Session.Table.ID, m_Roulette.SpinID, true, new BetInfo[] {}));
        }

        m_History.Clear();
        Money += TotalBet;
        TotalBet = 0;
    }
    /// <summary>
    /// Undoes only the newest history entry: it removes that entry's chips, notifies the server and
    /// moves its amount from TotalBet back to Money. With an empty history it does nothing.
    /// </summary>
    public void ClearLastBet()
    {
        m_LastActionTime = m_CurrTime;
        if (!CanMakeBets())
            return;

        if (m_History.Count > 0)
        {
            BetInfo LastBet = m_History[m_History.Count - 1];
            m_History.RemoveAt(m_History.Count - 1);
            m_Roulette.ChipAnimator.AddChipsWithoutAnimation(this, LastBet.Cell, -LastBet.Amount, true, LastBet.Amount);
            OnCancelBet(LastBet);
            TotalBet -= LastBet.Amount;
            Money += LastBet.Amount;
        }
    }
    /// <summary>
    /// Replaces the current bets with the previous round's. ClearAllBets refunds what is on the
    /// table, then the saved bets are animated and charged through OnBetCreated. The funds check
    /// uses Money from before that refund.
    /// </summary>
    public void RepeatAllBets()
    {
        m_LastActionTime = m_CurrTime;

        if (!CanMakeBets())
        {
            Print.LogWarning("You can't make bets");
            return;
        }
        if (!RepeatIsValid())
        {
            Print.LogWarning("Your previous bet is NaN");
            return;
        }
        if (Money >= m_PrevCost)
        {
            ClearAllBets();
            if (m_PrevBets != null)
            {
                m_Roulette.ChipAnimator.PlayBetAnimation(this, Vector3.zero, ChipType.Unknown, 0.025f, true, 0.2f, true, 0, m_PrevBets.ToArray());
                OnBetCreated(m_PrevBets.ToArray());
            }
        }
        else
        {
            Print.LogWarning("You have not money to repeat the bets");
        }
    }
    /// <summary>
    /// Turns a list of cell types into table cells and bets the selected chip on each one, as for
    /// an announce; a type listed twice gets two chips.
    /// </summary>
    public void RepeatCells(List<CellType> _Cells)
    {
        m_LastActionTime = m_CurrTime;
        
        if (!CanMakeBets() || _Cells == null || _Cells.Count == 0)
            return;

        Cell[] _CellsArray = new Cell[_Cells.Count];
        for (int i = 0; i < _Cells.Count; i++)
        {
            _CellsArray[i] = m_Roulette.FindCellByTypes(_Cells[i]);
        }

        CteateBetsWithSelectedChipType("RepeatCells", _CellsArray, null);
    }
    /// <summary>
    /// Asks the table animation to enlarge the table while a view is active; spectators, a missing
    /// animation and view None are ignored.
    /// </summary>
    public void EnlargeTable()
    {
        if (m_Roulette.Session.Spectate)
            return;

		if (m_Roulette.TableAnimation == null)
			return;

        if (m_ViewMode == ViewMode.Orthogonal || m_ViewMode == ViewMode.Perspective)
        {
			m_Roulette.TableAnimation.EnlargeTableFunc();
        }
    }
    /// <summary>
    /// The tutorial's spin step is reported even when betting is closed. A single-player session
    /// moves to a new free state; otherwise EndPlay closes the round and confirms the bets.
    /// </summary>
    public void DoSpin()
    {
        m_Roulette.GUITutorial.CheckAction(GUITutorial.TutorialAction.SPIN);

        if (!CanMakeBets())
            return;

        if (m_Roulette.Session.IsSingle)
        {
            m_Roulette.NewFreeState();
        }
        else
        {
            EndPlay();
        }
    }
    #region PLAYER_INFO
    public override PlayerType Type
    {
        get { return PlayerType.Manual; }
    }
    public override PlayerInfo Info
    {
        get { return m_Info; }
    }
    public override string Name
    {
        get { return m_Info.Nick; }
    }
    /// <summary>
    /// Reads and writes the PlayerInfo's DAmount directly, so all bet arithmetic in this class
    /// changes the stored player info.
    /// </summary>
    public override double Money
    {
        get { return m_Info.DAmount; }
        set { m_Info.DAmount = value; }
    }
    public override Texture Avatar
    {
        get;
        set;
    }
    public override double TotalBet
    {
        get;
        set;
    }

    public override double LastWin
    {
        get;
        set;
    }

    public override bool Leave
    {
        get;
        set;
    }
    public override int ChipColor
    {
        get;
        set;
    }
    public override int PlaceIndex
    {
        get;
        set;
    }

    public override bool BetsConfirmed
    {
        get;
        set;
    }

    public override Gift Gift
    {
        get;
        set;
    }

    public bool DisplayWin
    {
        get;
        set;
    }

    public override GUIChatView ChatView
    {
        get { return m_ChatView; }
    }
    #endregion
    /// <summary>
    /// Must run before any input or play method. It stores the Roulette (the table must be one, or
    /// the cast throws) and its control bar, registers this player with the info bar, control bar
    /// and players animation, and creates the chat view. The view starts as None, so CanMakeBets is
    /// false until BeginPlay.
    /// </summary>
    public override void Initialize(Table _Table, PlayerInfo _Info, bool _Created)
    {
        base.Initialize(_Table, _Info, _Created);

        m_Info = _Info;
        m_Roulette = (Roulette)_Table;
        m_ControlBar = m_Roulette.GUIControlBar;
        PlaceIndex = -1;

        // The confirmation state comes from the player info, which must be a RoulettePlayerInfo.
        BetsConfirmed = ((RoulettePlayerInfo)_Info).Confirmed;
        m_ViewMode = ViewMode.None;
        this.Gift = _Info.Gift;
        DisplayWin = false;
        m_Roulette.GUIInfoBar.Player = this;
        m_Roulette.GUIControlBar.Player = this;
        Leave = false;
        m_Roulette.GUIPlayersAnim.RegisterPlayer(this);
        // When AppConfig.IS_HD is true, a player chat view is created under the message root;
        // otherwise a self chat view keyed by the account ID.
        m_ChatView = AppConfig.IS_HD ? GUIPlayerChatView.Instantiate(m_Roulette.UIRootForMessage, m_Roulette, this) : (GUIChatView)GUISelfChatView.Instantiate(m_Roulette, Account.instance.ID);
        GetTray().Refresh(this);
    }
    /// <summary>
    /// Reverses Initialize: fades out the tray, detaches both bars, marks Leave, removes this
    /// player's chips and returns an orthogonal view to perspective.
    /// </summary>
    public override void Unitialize()
    {
        GetTray().FadeOut();
        m_Roulette.GUIInfoBar.Player = null;
        m_Roulette.GUIControlBar.Player = null;
        Leave = true;
        m_Roulette.GUIPlayersAnim.UnregisterPlayer(this);
        m_Roulette.ChipAnimator.RemoveChipsForPlayer(this);
        m_Roulette.GUIPlayersAnim.ChairUpdate();

        SwitchToViewFromOrto();
        if (ExtensionUINode.IsNotNULL(m_ChatView))
        {
            m_ChatView.Remove(-1);
        }
    }
    /// <summary>
    /// Opens a betting round: clears history and confirmation and resets both timers to 0. The
    /// first call sets the start view; later calls switch to perspective only after an EndPlay,
    /// since a second BeginPlay without one finds m_BeginPlayCalled still true. TotalBet and Money
    /// are not touched here.
    /// </summary>
    public override void BeginPlay()
    {
        if (m_FirstBegin)
            InitStartView();

        if (!m_FirstBegin && !m_BeginPlayCalled)
            SwitchView(ViewMode.Perspective);

        m_LastActionTime = 0;
        m_CurrTime = 0;

        m_Roulette.ScaleCells = true;
        m_History.Clear();
        BetsConfirmed = false;
        DisplayWin = false;
        m_FirstBegin = false;
        m_BeginPlayCalled = true;
        m_Roulette.GUIControlBar.ShowOpponentsChips(true);
    }

    /// <summary>
    /// Repeated chips are charged and sent exactly like new bets.
    /// </summary>
    public override void OnRepeatChip(params BetInfo[] _Bets)
    {
        OnBetCreated(_Bets);
    }
    public override void RememberRepeatedChips(params BetInfo[] _Bets)
    {
    }
    /// <summary>
    /// Closes the round. It snapshots history and TotalBet for RepeatAllBets, sets the view to None
    /// (camera to perspective, betting closed) and sends one ConfirmBets entry per cell.
    /// m_BeginPlayCalled is cleared before the CanMakeBets check, so it resets even when the round
    /// was already closed.
    /// </summary>
    public override void EndPlay()
    {
        m_BeginPlayCalled = false;
        if (!CanMakeBets())
            return;
        
        m_PrevBets = new List<BetInfo>(m_History);
        m_PrevCost = TotalBet;
        SwitchView(ViewMode.None);

        List<RouletteBetInfo> Result = new List<RouletteBetInfo>();
        // Bets are summed per cell hash; e.g. two 25 chips and one 50 on the same cell give a
        // single entry of 100. FindCellByTypes turns the hash back into that cell's types.
        Dictionary<ulong, double> _CellsInfo = new Dictionary<ulong, double>();
        foreach (BetInfo _Info in m_History)
        {
            if (!_CellsInfo.ContainsKey(_Info.Cell.Hash))
                _CellsInfo[_Info.Cell.Hash] = 0;
            _CellsInfo[_Info.Cell.Hash] += _Info.Amount;
        }

        foreach (KeyValuePair<ulong, double> _Pair in _CellsInfo)
        {
            Result.Add(new RouletteBetInfo()
            {
                Amount = _Pair.Value,
                Cells = m_Roulette.FindCellByTypes(_Pair.Key).Types
            });
        }

        if (m_Roulette.Session.Table.ID != ulong.MaxValue)
        {
            GameClient.instance.Send(new Network.Packets.ConfirmBets(m_Roulette.Session.Table.ID, m_Roulette.SpinID, Result.ToArray(), m_Roulette.Session.IsSingle, () =>
            {
				// The callback may run after the component is destroyed, and Unity's overloaded
				// null check on this stops it in that case. A non-empty bet list then shows a
				// reset-bets error dialog and logs it.
				if (this == null)
					return;
                if(Result.Count != 0)
                {
                    UIDialogText.Instantiate("RESET_ALL_BETS", Language.Get("ERROR"), Language.Get("ERROR_RESET_ALL_BETS"), true, UIDialog.BehaviourType.Nothing, false);
                    StatisticManager.LogErrorMessage("RESET_ALL_BETS");
                }   
            }));
        }

        ResetDraggedChip();
        SetSpelledCells(null);
        SetSpelledAnonce(null);
        // While bets are locked, cell scaling is turned off and opponents' chips are shown.
        m_Roulette.ScaleCells = false;
        m_Roulette.ShowOpponentsChips = true;
        BetsConfirmed = true;
    }
    /// <summary>
    /// Takes the table time on each call. After more than 5 seconds with no action in the
    /// orthogonal view, and with no help, tutorial or dragged chip open, it returns the camera to
    /// perspective; e.g. a last action at 12.0 switches at the first call after 17.0.
    /// </summary>
    public override void Process(float _Time)
    {
        m_CurrTime = _Time;
        if (m_CurrTime - m_LastActionTime > 5f && m_ViewMode == ViewMode.Orthogonal && !m_Roulette.HelpIsOpened && !m_Roulette.TutorialMode && ExtensionUINode.IsNULL(GUIDraggedChip.instance))
        {
            SwitchView(ViewMode.Perspective);
        }

    }

    /// <summary>
    /// Removes any dragged chip and drops the pending request; Select and EndPlay both rely on this
    /// to end a drag.
    /// </summary>
    private void ResetDraggedChip()
    {
        if (ExtensionUINode.IsNotNULL(GUIDraggedChip.instance))
        {
            GUIDraggedChip.instance.Remove(-1);
        }
        m_DragChipRequest = null;
    }
    /// <summary>
    /// Passing null clears the highlight.
    /// </summary>
    private void SetSpelledCells(Cell[] _Cells)
    {
        m_Roulette.Tablo.SetActiveCells(_Cells);
    }
    private void SetSpelledAnonce(Anonce _Anonce)
    {
        m_Roulette.Tablo.ActiveAnonce = _Anonce;
    }

    /// <summary>
    /// Validates and places a multi-cell bet with the selected chip, for announces and RepeatCells.
    /// On failure it plays the rejection sound and shows either a buy-in dialog or an error hint,
    /// but unlike Select it animates no chip back. _ID is used only for statistics.
    /// </summary>
    private void CteateBetsWithSelectedChipType(string _ID, Cell[] _Cells, Vector3? _Source) 
    {
        double ChipTypeCost = m_Roulette.GetChipCostByType(m_ControlBar.SelectedChipType);
        Roulette.BetErrorCode Error = IsAnonceBetValid(this, _Cells, ChipTypeCost);
        if (Error == Roulette.BetErrorCode.NONE)
        {
            CreateAnonceBet(_Cells, _Source);
            StatisticManager.LogMakeBetWithAnonce(_ID, m_Roulette.GetChipCostByType(m_ControlBar.SelectedChipType), m_ControlBar.SelectedChipType);
        }
        else
        {
            m_Roulette.SoundStore.PlaySfx2D("BetUnavaible", -1f, false);
            if (Error == Roulette.BetErrorCode.PLAYER_MONEY_LIMIT)
            {
                UIDialogChipsBuyInGame.Instantiate(m_Roulette, m_Roulette.Session.Table, m_Roulette, (_Amount, _AutoRebuyEnabled) =>
                {
                    m_Roulette.Session.AutoRebuyEnabled = _AutoRebuyEnabled;
                    GameClient.instance.Send(new Network.Packets.RoulettePayInTable(m_Roulette.Session.Table.ID, _Amount, _AutoRebuyEnabled));
                    UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("GENERAL_INFO"), Language.Get("DIALOG_CHIPS_ADDINGAME_INFO"), true, UIDialog.BehaviourType.HideIfHidden, true);
                }, () => { }, m_Roulette.Session.AutoRebuyEnabled);
            }
            else
            {
                m_Roulette.GUITutorial.ShowBetError(Error, 0, m_Roulette.GetChipCostByType(m_ControlBar.SelectedChipType), null);
            }
        }
    }
    /// <summary>
    /// For each distinct cell, bets the chip cost times the number of times the cell appears,
    /// capped at the room left under the cell's maximum, and splits that amount into chip-sized
    /// BetInfos. Example: a 25 chip on a cell listed twice with 30 of room bets 30 as 25 plus 5 and
    /// animates the other 20 back. Cells with no room are skipped.
    /// </summary>
    private void CreateAnonceBet(Cell[] _Cells, Vector3? _Source)
    {
        double _ChipCost = m_Roulette.GetChipCostByType(m_ControlBar.SelectedChipType);
        List<BetInfo> _BetList = new List<BetInfo>();
        var CellsByGroup = _Cells.GroupBy(cell => cell);
        foreach (var _Group in CellsByGroup)
        {
            Cell _Target = _Group.Key;
            double _CellBets = GetCellBets(_Target);
            double _CellAvaibleBet = _Target.BetMinMax.MaxBet - _CellBets;

            double _CellBetsAmount = _ChipCost * _Group.Count();

            double _Amount = _CellBetsAmount <= _CellAvaibleBet ? _CellBetsAmount : _CellAvaibleBet;
            double _MoneyOut = _CellBetsAmount - _Amount;

            if (_Amount <= 0)
                continue;

            // Without a source position, the animation starts from Vector3.zero with the flag set
            // to true, as happens for RepeatCells.
            m_Roulette.ChipAnimator.PlayBetAnimation(this, _Source == null ? Vector3.zero : _Source.Value, m_ControlBar.SelectedChipType, 0, _Source == null, 0.4f, true, _MoneyOut, new BetInfo[1] { new BetInfo(_Amount, _Target) });
            while (_Amount > 0)
            {
                BetInfo _Info = new BetInfo(Math.Min(_ChipCost, _Amount), _Target);
                _BetList.Add(_Info);
                _Amount -= _ChipCost;
            }
        }

        // All pieces reach the server and the history in a single OnBetCreated call.
        OnCreateBet(_BetList);
    }
    /// <summary>
    /// Places _Amount on each cell only if Money covers all of them; otherwise nothing happens.
    /// Positive amounts go through OnBetCreated, which charges Money and records history. Zero or
    /// negative amounts only send a cancel, with no change to Money.
    /// </summary>
    private void CreateBet(Vector3 _SpawnPoint, long _Amount, Cell _FromCell, params Cell[] _Cells)
    {
        if (Money >= _Amount * _Cells.Length)
        {
            foreach (Cell _Cell in _Cells)
            {
                m_Roulette.GUITutorial.CheckAction(GUITutorial.TutorialAction.MAKE_BET);
                m_Roulette.ChipAnimator.AddChipsWithoutAnimation(this, _Cell, _Amount, true, 0);
                BetInfo _Info = new BetInfo(_Amount, _Cell);
                if (_Info.Amount > 0)
                {
                    if (RemoteConfig.RouletteBetsLogEnabled)
                    {
                        StatisticManager.LogRuletteBets(_Amount, _FromCell, _Cell);
                    }
                    OnBetCreated(_Info);
                }
                else
                {
                    OnCancelBet(_Info);
                }
            }
        }
    }
    /// <summary>
    /// Wraps GetAvaibleBet, first turning an unselected chip into UNKNOWN_CHIP; that check reads
    /// the control bar's selection rather than _ChipType. Returns 0 on any error.
    /// </summary>
    private double IsBetWithCurrentChipAvaibleForTheCell(Cell _Cell, ChipType _ChipType, out Roulette.BetErrorCode _Error)
    {
        if (m_ControlBar.SelectedChipType == ChipType.Unknown)
        {
            _Error = Roulette.BetErrorCode.UNKNOWN_CHIP;
            return 0;
        }

        long _ChipCost = m_Roulette.GetChipCostByType(_ChipType);
        Roulette.BetErrorCode Error;
        double Available = GetAvaibleBet(this, _Cell, _ChipCost, out Error);
        if (Error != Roulette.BetErrorCode.NONE)
        {
            _Error = Error;
            return 0;
        }
        _Error =  Roulette.BetErrorCode.NONE;
        return Available;
    }
    /// <summary>
    /// Opponents' chips are hidden only in the orthogonal view. None and Perspective both move the
    /// camera to perspective and enable gift instead of help. The mode is stored and the idle timer
    /// restarted; the control bar and camera are skipped when absent.
    /// </summary>
    private void SwitchView(ViewMode _ViewMode)
    {
        m_Roulette.ShowOpponentsChips = (_ViewMode != ViewMode.Orthogonal);
        switch (_ViewMode)
        {
            case ViewMode.None:
            case ViewMode.Perspective:
                if (ExtensionUINode.IsNotNULL(m_ControlBar))
                {
                    m_ControlBar.EnableGift(true);
                    m_ControlBar.EnableHelp(false);
                }

                if (m_Roulette.GUICamera != null)
                    m_Roulette.GUICamera.SwitchToView(GUICameraRoulette.ViewModeRoulette.Perspective);
                break;
            case ViewMode.Orthogonal:
                if (ExtensionUINode.IsNotNULL(m_ControlBar))
                {
                    m_ControlBar.EnableGift(false);
                    m_ControlBar.EnableHelp(true);
                }

                if (m_Roulette.GUICamera != null)
                    m_Roulette.GUICamera.SwitchToView(GUICameraRoulette.ViewModeRoulette.Orthogonal);
                break;
        }
        m_ViewMode = _ViewMode;
        m_LastActionTime = m_CurrTime;
    }
    /// <summary>
    /// Chooses the limit shown with an error hint: the cell's minimum or maximum, the category
    /// total, or the chip cost when money is short; 0 for any other code.
    /// </summary>
    private double FixBetErrorAmount(Roulette.BetErrorCode _Code, Cell _Cell)
    {
        RouletteCategory _Category = (m_Roulette.Session.Table as RouletteTableInfo).Category;
        double _MinBet = double.MaxValue;
        double _MaxBet = 0;
        foreach (BetMinMax _Bet in _Category.Bets.Values)
        {
            _MinBet = _Bet.MinBet < _MinBet ? _Bet.MinBet : _MinBet;
            _MaxBet = _Bet.MaxBet > _MaxBet ? _Bet.MaxBet : _MaxBet;
        }
        switch (_Code)
        {
            case Roulette.BetErrorCode.MIN_CELL_LIMIT:
                return _Cell.BetMinMax.MinBet;

            case Roulette.BetErrorCode.MAX_CELL_LIMIT:
                return _Cell.BetMinMax.MaxBet;

            case Roulette.BetErrorCode.TABLE_BET_LIMIT:
                return  _Category.Total;

            case Roulette.BetErrorCode.PLAYER_MONEY_LIMIT:
                return m_Roulette.GetChipCostByType(m_ControlBar.SelectedChipType);
                
            default:
                return 0;
        }        
    }
    /// <summary>
    /// Checks in order the cell's minimum, the room under the cell's maximum, the player's money
    /// and then the table total, returning 0 with the first failure. Example: with cell minimum 10,
    /// maximum 100, 90 already on the cell and a 25 chip, the sum 115 passes the minimum and the
    /// room is 10, so 10 is returned if money and total allow. A sum of exactly 0 skips the minimum
    /// check. Existing bets are read from this player's history, not from _Player.
    /// </summary>
    private double GetAvaibleBet(PlayerRoulette _Player, Cell _Cell, double _MoneyIn, out Roulette.BetErrorCode _Error)
    {
        double _CellInfo = GetCellBets(_Cell);
        if (_CellInfo + _MoneyIn != 0 && _CellInfo + _MoneyIn < _Cell.BetMinMax.MinBet)
        {
            Print.LogWarning("You have reached the limit of the minimum bet on the cell");
            _Error = Roulette.BetErrorCode.MIN_CELL_LIMIT;
            return 0;
        }
        double _CellAvaibleBet = _Cell.BetMinMax.MaxBet - _CellInfo;
        double _Amount = _CellAvaibleBet < _MoneyIn ? _CellAvaibleBet : _MoneyIn;
        if (_Amount <= 0)
        {
            Print.LogWarning("You have reached the limit of the maximum bet on the cell");
            _Error = Roulette.BetErrorCode.MAX_CELL_LIMIT;
            return 0;
        }
        if (_Player.Money < _Amount)
        {
            Print.LogWarning("You don't have enought chips for this bet");
            _Error = Roulette.BetErrorCode.PLAYER_MONEY_LIMIT;
            return 0;
        }
        RouletteCategory _Category = (m_Roulette.Session.Table as RouletteTableInfo).Category;
        if (_Player.TotalBet + _Amount > _Category.Total)
        {
            Print.LogWarning("You have reached the limit of the maximum bet on the table");
            _Error = Roulette.BetErrorCode.TABLE_BET_LIMIT;
            return 0;
        }
        _Error = Roulette.BetErrorCode.NONE;
        return _Amount;
    }
    /// <summary>
    /// Sums the capped amount per distinct cell, as CreateAnonceBet will place it. It then fails
    /// with ANONCE_LIMIT if nothing fits, TABLE_BET_LIMIT if the category total would be exceeded,
    /// or PLAYER_MONEY_LIMIT, checked in that order. Cell minimums are not checked here.
    /// </summary>
    private Roulette.BetErrorCode IsAnonceBetValid(PlayerRoulette _Player, Cell[] _Cells, double _Money)
    {
        if (m_ControlBar.SelectedChipType == ChipType.Unknown)
        {
            Print.LogWarning("You can not select chip for bets");
            return Roulette.BetErrorCode.UNKNOWN_CHIP;
        }

        RouletteCategory _Category = (m_Roulette.Session.Table as RouletteTableInfo).Category;
        double _Amount = 0;
        var CellsByGroup = _Cells.GroupBy(cell => cell);
        foreach (var _Group in CellsByGroup)
        {
            Cell _Target = _Group.Key;
            double _CellBets = GetCellBets(_Target);
            double _CellAvaibleBet = _Target.BetMinMax.MaxBet - _CellBets;
            double _CellBetsAmount = _Money * _Group.Count();
            _Amount += _CellBetsAmount <= _CellAvaibleBet ? _CellBetsAmount : _CellAvaibleBet;
        }

        if (_Amount == 0)
        {
            Print.LogWarning("You have reached the limit of the maximum bet for all of anonce cells");
            return Roulette.BetErrorCode.ANONCE_LIMIT;
        }
        
        if (_Player.TotalBet + _Amount > _Category.Total)
        {
            Print.LogWarning("You have reached the limit of the maximum bet on the table for this anonce");
            return Roulette.BetErrorCode.TABLE_BET_LIMIT;
        }
        
        if (_Player.Money < _Amount)
        {
            Print.LogWarning("You don't have enought chips for this bet for this anonce");
            return Roulette.BetErrorCode.PLAYER_MONEY_LIMIT;
        }
        return Roulette.BetErrorCode.NONE;
    }
    /// <summary>
    /// Sums this round's bets on a cell by hash, so several entries for one cell add up.
    /// </summary>
    private double GetCellBets(Cell _Cell)
    {
        double _Result = 0;
        foreach (BetInfo _Bet in m_History)
        {
            if (_Cell.Hash == _Bet.Cell.Hash)
                _Result += _Bet.Amount;
        }
        return _Result;
    }

    /// <summary>
    /// Notifies the server of cancelled bets; the caller adjusts Money and TotalBet. The roulettist
    /// in the history view is disabled even when the list is empty.
    /// </summary>
    public void OnCancelBet(params BetInfo[] _Bets)
    {
        m_Roulette.History.DisableRoulettist();
        if (_Bets == null || _Bets.Length == 0)
            return;

        if (!Connector.instance.Blocked && m_Roulette.Session.Table.ID != ulong.MaxValue)
        {
            GameClient.instance.Send(new Network.Packets.CancelBet(m_Roulette.Session.Table.ID, m_Roulette.SpinID, false, _Bets));
        }
    }

    public void OnCreateBet(List<BetInfo> _Bets)
    {
        OnBetCreated(_Bets.ToArray());
    }
    /// <summary>
    /// Sends new bets, then charges each amount to Money and adds it to TotalBet. Only positive
    /// amounts enter the history, so a negative BetInfo refunds money without leaving an entry.
    /// </summary>
    public void OnBetCreated(params BetInfo[] _Bets)
    {
        m_Roulette.History.DisableRoulettist();
        if (_Bets == null || _Bets.Length == 0)
            return;

        //send bets to server
        if (!Connector.instance.Blocked && m_Roulette.Session.Table.ID != ulong.MaxValue)
        {
            GameClient.instance.Send(new Network.Packets.CreateBets(m_Roulette.Session.Table.ID, m_Roulette.SpinID, _Bets));
        }

        foreach (BetInfo _Info in _Bets)
        {
            Money -= _Info.Amount;
            TotalBet += _Info.Amount;
            if (_Info.Amount > 0)
                m_History.Add(_Info);
        }
    }

    /// <summary>
    /// Applies bets given from outside without contacting the server: chips appear at once, and
    /// money and history update as in OnBetCreated. With _InstantBets false, nothing happens.
    /// </summary>
    public override void CreateBets(bool _InstantBets, params BetInfo[] _Bets)
    {
        if (_Bets == null || _Bets.Length == 0)
            return;
        if (_InstantBets)
        {
            foreach (BetInfo _Info in _Bets)
            {
                m_Roulette.ChipAnimator.AddChipsWithoutAnimation(this, _Info.Cell, _Info.Amount, false, 0);
                if (_Info.Amount > 0)
                    m_History.Add(_Info);
                TotalBet += _Info.Amount;
                Money -= _Info.Amount;
            }
        }
    }

    /// <summary>
    /// Sums this round's bets on the cell identified by the given types and returns copies of them;
    /// lastBetInfo stays null when none match.
    /// </summary>
    public override double TotalLastBet(CellType[] _Cells, out BetInfo[] lastBetInfo)
    {
        double _Amount = 0;
        lastBetInfo = null;
        List<BetInfo> _LastBet = new List<BetInfo>();
        ulong _Hash = Cell.GetHashForCellTypes(_Cells);
        foreach (BetInfo _Bet in m_History)
        {
            if (_Bet.Cell.Hash == _Hash)
            {
                _Amount += _Bet.Amount;
                _LastBet.Add(new BetInfo(_Bet.Amount, _Bet.Cell));
            }
        }
        if (_LastBet.Count > 0)
        {
            lastBetInfo = _LastBet.ToArray();
        }
        return _Amount;
    }

    /// <summary>
    /// The tray is handed back through a ref argument and stays null if the players animation
    /// provides none.
    /// </summary>
    private GUIChipTray GetTray()
    {
        GUIChipTray _Tray = null;
        m_Roulette.GUIPlayersAnim.GetChipTray(this, ref _Tray);
        return _Tray;
    }

    /// <summary>
    /// Sets the view for the first round, using perspective directly.
    /// </summary>
    private void InitStartView()
    {
		SwitchView(ViewMode.Perspective);
    }
}
