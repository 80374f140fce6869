/*
 * Turns touch drags and scroll-wheel input into movement of a child "movable" node inside this
 * node's rect, with optional momentum, spring-back to bounds and snapping to the nearest child.
 * OnProcessEvent handles input: it records the press, waits for a small travel threshold before
 * dragging, and accumulates momentum. LateUpdate then advances the spring and the decaying
 * momentum every frame. Every position change goes through UpdateOffset, which raises OnUpdate
 * and, once per movement, OnBegin; OnFinish follows only after such an OnBegin. m_Scale masks and
 * weights each axis, and m_OriginsRect, the box of active child centres rebuilt by UpdateRects,
 * drives recentering and its bounds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIDraggable : UINode {
    /// <summary>
    /// Only MomentumAndSpring is ever checked: with it, bounds are restored by a spring, and with
    /// either other value by an instant snap.
    /// </summary>
    public enum DragEffect {
        None = 0,
        Momentum = 1,
        MomentumAndSpring = 2,
    }

    /// <summary>
    /// Spring strength for recentering and MoveBy; MoveToEnd adds 5 to it, and RestrictWithinBounds
    /// uses 13 directly.
    /// </summary>
    private const float RECENTER_SPRING_FORCE = 8f;
    /// <summary>
    /// Smallest correction that still triggers a move, and the lower bound of a spring's snap
    /// threshold.
    /// </summary>
    private const float MOVEMENT_TRESHOLD = 0.001f;
    /// <summary>
    /// Scaled distance a pressed touch must travel from the press point before moves shift the
    /// content, so taps do not scroll.
    /// </summary>
    private const float MIN_MOVEMENT_OFFSET = 3f;
    /// <summary>
    /// Fraction of the child range moved per unit of wheel delta in recenter mode; WindowsWebPlayer
    /// uses 0.008 instead.
    /// </summary>
    private const float SCROLL_WHEEL_SPEED_FOR_RECENTER = 0.001f;

    public delegate void FinishEventHalder(bool _Instant);
    public delegate void BeginEventHandler(bool _Instant);
    public delegate void UpdateEventHandler(bool _Instant);

    /// <summary>
    /// _Instant tells listeners whether the change was applied at once rather than over frames of a
    /// spring or momentum.
    /// </summary>
    public event FinishEventHalder OnFinish;
    public event BeginEventHandler OnBegin;
    public event UpdateEventHandler OnUpdate;

    public static UIDraggable Create(UINode _Group, string _ID, Rect _Rect, Vector2 _Scale, bool _Recenter) {
        UIDraggable result = UITools.CreateObject<UIDraggable>(_Group, _ID);
        result.Create(_Rect, _Scale, _Recenter);
        return result;
    }

    private DragEffect m_DragEffect = DragEffect.MomentumAndSpring;
    public bool Restrict {
        get {
            return m_Restrict;
        }
        set {
            m_Restrict = value;
        }
    }
    public DragEffect Effect {
        get {
            return m_DragEffect;
        }
        set {
            m_DragEffect = value;
        }
    }

    /// <summary>
    /// Last seen movable rect; LateUpdate runs a bounds check whenever the current rect differs.
    /// The inverted MinMax sentinel never equals a real rect, so it forces a check on the next
    /// frame.
    /// </summary>
    private Rect m_MovableRect;
    /// <summary>
    /// Box spanning the centres of active children, not their edges; its width or height is zero
    /// when all centres share that coordinate.
    /// </summary>
    private Rect m_OriginsRect;
    /// <summary>
    /// Active children counted by UpdateRects; scroll stepping and scroll targets need more than
    /// one.
    /// </summary>
    private int m_ChildsNum;

    /// <summary>
    /// Fed by drag deltas and decayed by UITools.SpringDampen in LateUpdate; it is also used to
    /// project where motion will stop when picking the closest child.
    /// </summary>
    private Vector2 m_Momentum = Vector2.zero;

    private UINode m_Movable;

    /// <summary>
    /// Node last chosen by Recenter or MoveTo; any other move clears it.
    /// </summary>
    private UINode m_Target;
    /// <summary>
    /// True between an OnBegin and its matching OnFinish, so each is raised once per movement.
    /// </summary>
    private bool m_Fired;
    /// <summary>
    /// Set once a press has travelled past MIN_MOVEMENT_OFFSET; only then do TouchMove events move
    /// the content.
    /// </summary>
    private bool m_Moving;
    private Vector2 m_TouchPos = Vector2.zero;
    private Vector2 m_Scale = Vector2.one;

    private bool m_Pressed;
    private bool m_Restrict = true;
    /// <summary>
    /// Drag deltas are multiplied by 0.01 times this (1.1 at the default) before being blended into
    /// momentum; GetClosestChild also projects momentum by a tenth of it.
    /// </summary>
    private float m_MomentumAmount = 110f;
    private float m_Scroll;
    private bool m_Spring;
    private float m_LastChangeTime;
    /// <summary>
    /// Absolute offset the spring is heading to, not a delta.
    /// </summary>
    private Vector2 m_SpringTarget = Vector2.zero;
    private float m_SpringStrength = 10f;
    /// <summary>
    /// Normalised position of the focused child along the centres box (0..1 when restricted),
    /// stepped by the scroll wheel in recenter mode.
    /// </summary>
    private float m_ScrollTarget;
    private bool m_Recenter = true;
    /// <summary>
    /// Zero means not computed yet; UpdateSpring derives it on the spring's first step.
    /// </summary>
    private float m_SpringThreshold;
    private bool m_Lock;
    private bool m_CanMoveWithRect = true;

    /// <summary>
    /// While locked, OnProcessEvent ignores presses, releases, drags and wheel input; LateUpdate
    /// still runs momentum and springs.
    /// </summary>
    public bool Lock {
        get {
            return m_Lock;
        }
        set {
            m_Lock = value;
        }
    }

    /// <summary>
    /// Lets UpdateSizes shift the content along y when this node's height changes.
    /// </summary>
    public bool CanMoveWithRect {
        get {
            return m_CanMoveWithRect;
        }
        set {
            m_CanMoveWithRect = value;
        }
    }

    public bool Pressed {
        get {
            return m_Pressed;
        }
        // Invalidating only on a real change keeps SupportEvents in step with the press state.
        private set {
            if (m_Pressed == value) {
                return;
            }
            m_Pressed = value;
            InvalidateSupportEvents();
        }
    }

    public float LastChangeTime {
        get {
            return m_LastChangeTime;
        }
        set {
            m_LastChangeTime = value;
        }
    }

    public UINode Target {
        get {
            return m_Target;
        }
    }

    public Vector2 DefaultVelocity {
        get;
        set;
    }

    /// <summary>
    /// Replacing the movable removes the previous node and moves the size subscription to the new
    /// one; the new node must already be a direct child of this draggable.
    /// </summary>
    public UINode Movable {
        get {
            return m_Movable;
        }
        set {
            if (ExtensionUINode.IsEqual(m_Movable, value)) {
                return;
            }
            if (ExtensionUINode.IsNotNULL(m_Movable)) {
                m_Movable.OnChangeSize -= UpdateRects;
                m_Movable.Remove();
                m_Movable = null;
            }
            if (ExtensionUINode.IsNotNULL(value)) {
                // A movable that is not a direct child is rejected and m_Movable stays
                // null.
                if (value.transform.parent != transform) {
                    Print.LogError("Linked movable node must be child as this draggable node");
                    return;
                }
                m_Movable = value;
                m_Movable.OnChangeSize += UpdateRects;
                m_Movable.OptimizeStrategy = UIOptimizeStrategy.Parallel;
            }

            // Sentinel rect, so the next LateUpdate sees a change and runs a bounds check for the
            // new content.
            m_MovableRect = Rect.MinMaxRect(float.MaxValue, float.MaxValue, float.MinValue, float.MinValue);
            m_LastChangeTime = Time.time;

            // Skipped when null is assigned, in which case no movable remains.
            if (ExtensionUINode.IsNotNULL(m_Movable)) {
                m_Movable.EnableAttribute(UIAttributeMoving.ID);
                UpdateRects();
            }
        }
    }

    /// <summary>
    /// TouchDown and Scroll are always wanted; TouchUp and TouchMove are wanted only while pressed.
    /// </summary>
    public override UIEventType SupportEvents {
        get {
            UIEventType result = base.SupportEvents | UIEventType.TouchDown | UIEventType.Scroll;
            if (Pressed) {
                result |= UIEventType.TouchUp | UIEventType.TouchMove;
            }
            return result;
        }
    }

    /// <summary>
    /// A fresh zero-size movable child is made here and kept by reference; callers may later swap
    /// it through Movable.
    /// </summary>
    public void Create(Rect _Rect, Vector2 _Scale, bool _Recenter) {
        base.Create(_Rect);
        m_Scale = _Scale;
        m_Recenter = _Recenter;
        // Same sentinel as in the Movable setter, forcing a bounds check on the first LateUpdate.
        m_MovableRect = Rect.MinMaxRect(float.MaxValue, float.MaxValue, float.MinValue, float.MinValue);

        m_Movable = UINode.Create(this, "movable", new Rect(0f, 0f, 0f, 0f));
        m_Movable.OptimizeStrategy = UIOptimizeStrategy.Parallel;
        // Size changes of the content rebuild the centres box, keeping recenter bounds current as
        // children are added.
        m_Movable.OnChangeSize += UpdateRects;

        m_Movable.EnableAttribute(UIAttributeMoving.ID);
        // As the Movable setter does: with no child yet the centres box is empty (infinite), so
        // the first bounds check springs nowhere instead of towards a zero box.
        UpdateRects();
    }

    /// <summary>
    /// Empties the content, then ResetMoves snaps it back to zero offset, clears all motion state
    /// and closes any open begin/finish pair.
    /// </summary>
    public void Reset() {
        m_MovableRect = Rect.MinMaxRect(float.MaxValue, float.MaxValue, float.MinValue, float.MinValue);
        m_Movable.RemoveAllNodes();
        m_Movable.ApplyBoundChildRectToSelf(false);
        ResetMoves();
    }

    /// <summary>
    /// UpdateOffset runs first, so a changed offset raises OnUpdate and OnBegin, and the final
    /// FireFinishEvent answers them with OnFinish. If the offset is unchanged, OnFinish fires only
    /// when an earlier movement was still open.
    /// </summary>
    public void ResetMoves() {
        UpdateOffset(Vector2.zero, true);

        Pressed = false;
        m_Moving = false;
        m_Momentum = Vector2.zero;
        m_Scroll = 0f;
        m_Spring = false;
        m_LastChangeTime = Time.time;
        m_Target = null;

        m_MomentumAmount = 110f;
        m_SpringTarget = Vector2.zero;
        m_SpringStrength = 10f;
        m_SpringThreshold = 0f;

        FireFinishEvent(true);
    }

    /// <summary>
    /// Targets whichever active child is nearest the view centre after projecting the current
    /// momentum (see GetClosestChild).
    /// </summary>
    public void Recenter(bool _Instant) {
        Recenter(GetClosestChild(), _Instant);
    }

    /// <summary>
    /// With a null child, for example when no child is active, only the target and scroll target
    /// are cleared; motion already in progress continues.
    /// </summary>
    public void Recenter(UINode _Closest, bool _Instant) {
        if (ExtensionUINode.IsNotNULL(_Closest)) {

            Pressed = false;
            m_Target = _Closest;
            m_Momentum = Vector2.zero;
            m_Scroll = 0f;
            m_Spring = false;
            m_LastChangeTime = Time.time;
            m_Moving = false;
            // Syncing the seen rect stops LateUpdate from treating the current layout as a change
            // and starting a competing bounds spring.
            m_MovableRect = m_Movable.RectInLCS;

            Vector2 offset = OffsetToTarget(_Closest, true);
            if (_Instant) {
                UpdateOffset(m_Movable.Offset + offset, _Instant);
                FireFinishEvent(_Instant);
            } else {
                // A non-instant recenter completes in UpdateSpring, which raises OnFinish on
                // arrival.
                Spring(offset, RECENTER_SPRING_FORCE);
            }

            // Example: centres from x=0 to 400, closest centre at x=200 and scale (1,0) give
            // (200/400)*1 = 0.5, and y is dropped by the zero scale. With one child there is no
            // range to normalise over.
            if (m_ChildsNum > 1) {
                m_ScrollTarget = Vector2.Dot(Vector2.Scale(_Closest.Rect.center - m_OriginsRect.GetMin(), m_OriginsRect.GetSafeInvSize()), m_Scale);
            } else {
                m_ScrollTarget = 0f;
            }

        } else {
            m_Target = null;
            m_ScrollTarget = 0f;
        }
    }

    /// <summary>
    /// Measures from the current offset, so the answer reflects what is on screen plus projected
    /// momentum.
    /// </summary>
    public UINode GetClosestChild() {
        return GetClosestChild(m_Movable.Offset);
    }

    /// <summary>
    /// Aligns the content's far edge with the view's far edge when the content is larger or
    /// overflows there; otherwise it aligns the near edges. Example: view 0..300 and content
    /// 0..1000 give constrain.x = 300 - 1000 = -700, while content 0..200 gives 0.
    /// </summary>
    public void MoveToEnd(bool _Instant) {
        Rect childsRect = m_Movable.Rect;
        Vector2 childsMax = new Vector2(childsRect.xMax, childsRect.yMax);
        Vector2 parentMax = new Vector2(RectInLCS.xMax, RectInLCS.yMax);
        Vector2 childsMin = new Vector2(childsRect.xMin, childsRect.yMin);
        Vector2 parentMin = new Vector2(RectInLCS.xMin, RectInLCS.yMin);

        Vector2 constrain = Vector2.zero;
        if (childsMax.x > parentMax.x) {
            constrain.x = parentMax.x - childsMax.x;
        } else {
            constrain.x = childsRect.width > RectInLCS.width ? (parentMax.x - childsMax.x) : (parentMin.x - childsMin.x);
        }

        if (childsMax.y > parentMax.y) {
            constrain.y = parentMax.y - childsMax.y;
        } else {
            constrain.y = childsRect.height > RectInLCS.height ? (parentMax.y - childsMax.y) : (parentMin.y - childsMin.y);
        }

        // Below the threshold nothing is reset and no event fires.
        if (constrain.magnitude > MOVEMENT_TRESHOLD) {

            Pressed = false;
            m_MovableRect = m_Movable.RectInLCS;
            m_Target = null;
            m_Momentum = Vector2.zero;
            m_Scroll = 0f;
            m_Spring = false;
            m_LastChangeTime = Time.time;
            m_Moving = false;

            if (_Instant) {
                UpdateOffset(m_Movable.Offset + constrain, _Instant);
                m_Momentum = Vector2.zero;
                m_Scroll = 0f;
                FireFinishEvent(_Instant);
            } else {
                // A slightly stiffer spring than recentering uses.
                Spring(constrain, RECENTER_SPRING_FORCE + 5f);
            }
        }
    }

    /// <summary>
    /// Movements below UICamera.pixelSize on both axes return before any state is touched, so a
    /// tiny nudge cancels neither a drag nor a spring.
    /// </summary>
    public void MoveBy(Vector2 _Movement, bool _Instant) {
        if (Mathf.Abs(_Movement.x) < UICamera.pixelSize && Mathf.Abs(_Movement.y) < UICamera.pixelSize) {
            return;
        }

        // Any running drag, momentum, spring or target is cancelled, so the new move is the only
        // motion.
        Pressed = false;
        m_Momentum = Vector2.zero;
        m_Scroll = 0f;
        m_Spring = false;
        m_LastChangeTime = Time.time;
        m_Moving = false;
        m_MovableRect = m_Movable.RectInLCS;
        m_Target = null;

        if (_Movement.magnitude > MOVEMENT_TRESHOLD) {
            if (_Instant) {
                UpdateOffset(m_Movable.Offset + _Movement, _Instant);
                FireFinishEvent(_Instant);
            } else {
                Spring(_Movement, RECENTER_SPRING_FORCE);
            }
        }
    }

    /// <summary>
    /// Uses the minimal in-view offset rather than centring. The target is stored after MoveBy
    /// because MoveBy clears it.
    /// </summary>
    public void MoveTo(UINode _Closest, bool _Instant) {
        if (ExtensionUINode.IsNotNULL(_Closest)) {
            Vector2 offset = OffsetToTarget(_Closest, false);
            MoveBy(offset, _Instant);
            m_Target = _Closest;
        } else {
            m_Target = null;
        }
    }

    /// <summary>
    /// Any overlap in world space counts, even a partial one.
    /// </summary>
    public bool IsVisible(UINode _Child) {
        return RectInWCS.Overlaps(_Child.RectInWCS);
    }

    /// <summary>
    /// The target may be nested below the movable: its position is summed over each node's Rect up
    /// to the movable, giving its rect in movable coordinates. If the walk ends at a null parent,
    /// the node is outside the movable and zero is returned.
    /// </summary>
    public Vector2 OffsetToTarget(UINode _Target, bool _Center = true) {
        UINode approachTargetNode = _Target;
        if (ExtensionUINode.IsNULL(approachTargetNode)) {
            return Vector2.zero;
        }

        Rect targetRectInParentLCS = _Target.Rect;
        // Position is zeroed so the loop's first pass adds the target's own Rect position, and
        // later passes add each ancestor's.
        targetRectInParentLCS.x = 0f;
        targetRectInParentLCS.y = 0f;
        do {
            targetRectInParentLCS = new Rect(targetRectInParentLCS.x + approachTargetNode.Rect.x, targetRectInParentLCS.y + approachTargetNode.Rect.y, targetRectInParentLCS.width, targetRectInParentLCS.height);
            approachTargetNode = approachTargetNode.Parent;
        }
        while (ExtensionUINode.IsNotEqual(approachTargetNode, m_Movable) && ExtensionUINode.IsNotNULL(approachTargetNode));

        if (ExtensionUINode.IsNULL(approachTargetNode)) {
            Print.LogError("UIDraggable.MoveTo can only be called to childs of the movable!");
            return Vector2.zero;
        }
        return OffsetToTarget(targetRectInParentLCS, _Center);
    }

    public Vector2 OffsetToTarget(Rect _TargetRect, bool _Center) {
        // Centring returns the offset that puts the target centre on the view centre. Example:
        // view centre (150,100), movable offset (0,0) and target centre (400,100) give (-250,0).
        if (_Center) {
            Vector2 childCenter = m_Movable.Offset + _TargetRect.center;
            Vector2 parentCenter = RectInLCS.center;
            Vector2 offset = parentCenter - childCenter;

            if (m_Scale.x == 0f) {
                offset.x = 0f;
            }

            if (m_Scale.y == 0f) {
                offset.y = 0f;
            }

            return offset;
        } else {
            // Computes the minimal move that brings the target fully into view. A target smaller
            // than the view is pushed back by however far it sticks out past an edge; a target as
            // large or larger is aligned to the view's min edge. Example: view 0..300 and target
            // 250..350 give constrain.x = 300 - 350 = -50.
            Vector2 movableOffset = m_Movable.Offset;
            Vector2 childsMax = new Vector2(_TargetRect.xMax + movableOffset.x, _TargetRect.yMax + movableOffset.y);
            Vector2 childsMin = new Vector2(_TargetRect.xMin + movableOffset.x, _TargetRect.yMin + movableOffset.y);
            Vector2 parentMax = new Vector2(RectInLCS.xMax, RectInLCS.yMax);
            Vector2 parentMin = new Vector2(RectInLCS.xMin, RectInLCS.yMin);

            Vector2 constrain = Vector2.zero;
            if (_TargetRect.width < RectInLCS.width) {
                if (childsMax.x > parentMax.x) {
                    constrain.x = parentMax.x - childsMax.x;
                }

                if (childsMin.x < parentMin.x) {
                    constrain.x = parentMin.x - childsMin.x;
                }
            } else {
                constrain.x = parentMin.x - childsMin.x;
            }

            if (_TargetRect.height < RectInLCS.height) {
                if (childsMax.y > parentMax.y) {
                    constrain.y = parentMax.y - childsMax.y;
                }

                if (childsMin.y < parentMin.y) {
                    constrain.y = parentMin.y - childsMin.y;
                }
            } else {
                constrain.y = parentMin.y - childsMin.y;
            }
            return constrain;
        }
    }

    /// <summary>
    /// Shifting the spring target by the same delta keeps an active spring heading to the same
    /// place relative to the content.
    /// </summary>
    public void UpdateOffsetWithSpringTarget(Vector2 _Delta, bool _FireEvents) {
        if (ExtensionUINode.IsNotNULL(m_Movable)) {
            m_Movable.Offset += _Delta;
            m_SpringTarget += _Delta;
            if (_FireEvents) {
                Print.LogError("It is not implement");
            }
        }
    }

    /// <summary>
    /// Returns true when a correction above MOVEMENT_TRESHOLD was needed. An instant request, or
    /// any effect other than MomentumAndSpring, snaps the content and kills momentum; otherwise a
    /// spring of strength 13 pulls it back.
    /// </summary>
    public bool RestrictWithinBounds(bool _Instant) {
        Vector2 constrain = CalculateConstrainOffset();
        if (constrain.magnitude > MOVEMENT_TRESHOLD) {

            if (_Instant || m_DragEffect != DragEffect.MomentumAndSpring) {
                UpdateOffset(m_Movable.Offset + constrain, _Instant);
                m_Momentum = Vector2.zero;
                m_Scroll = 0f;
            } else {
                Spring(constrain, 13f);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Each frame, a layout change triggers a bounds check, an active spring advances, and when not
    /// pressed momentum decays and moves the content, with bounds and recentering reapplied after
    /// each step.
    /// </summary>
    public void LateUpdate() {
        if (ExtensionUINode.IsNULL(m_Movable)) {
            return;
        }

        if (m_Movable.RectInLCS != m_MovableRect) {

            m_MovableRect = m_Movable.RectInLCS;
            // The check is skipped while pressed, so the content does not fight the finger.
            if (!Pressed && m_Restrict) {
                RestrictWithinBounds(false);
            }
        }

        if (m_Spring) {
            UpdateSpring(Time.deltaTime);
        }

        if (!Pressed) {
            m_Momentum -= m_Scale * (m_Scroll * 0.05f);

            // A momentum step ends the frame here; the trailing dampen below runs only once
            // momentum has died out or while pressed.
            if (m_Momentum.magnitude > 0.0001f) {
                m_Scroll = UITools.SpringLerp(m_Scroll, 0f, 20f, Time.deltaTime);
                Vector2 delta = UITools.SpringDampen(ref m_Momentum, 9f, Time.deltaTime, DefaultVelocity);
                UpdateOffset(m_Movable.Offset + delta, false);

                if (m_Restrict) {
                    RestrictWithinBounds(false);
                }

                if (m_Recenter) {
                    // Recenter zeroes momentum and starts a spring. In recenter mode a flick is
                    // therefore turned, after one frame, into a spring to the child nearest the
                    // projected stop point.
                    Recenter(false);
                }
                return;
            }

            // Momentum at or below 0.0001 is cleared outright, so tiny drift does not keep moving
            // the content.
            m_Scroll = 0f;
            m_Momentum = Vector2.zero;
        } else {
            m_Scroll = 0f;
            m_LastChangeTime = Time.time;
        }

        // While pressed, momentum keeps decaying and the result is discarded, so holding still
        // before release leaves little flick.
        UITools.SpringDampen(ref m_Momentum, 9f, Time.deltaTime, DefaultVelocity);
    }

    /// <summary>
    /// Unsubscribing stops the movable's size changes from calling back into a destroyed draggable.
    /// </summary>
    protected override void DoDestroy() {
        base.DoDestroy();
        if (ExtensionUINode.IsNotNULL(m_Movable)) {
            m_Movable.OnChangeSize -= UpdateRects;
        }
    }

    /// <summary>
    /// Dropping the press also drops TouchUp and TouchMove from SupportEvents, so a disabled
    /// draggable does not keep a drag open.
    /// </summary>
    protected override void DoDisable() {
        base.DoDisable();
        Pressed = false;
    }

    /// <summary>
    /// Press handling runs before the base call, while release, drag and wheel handling run after
    /// it. All of it is skipped while locked or without a movable.
    /// </summary>
    public override void OnProcessEvent(UIEvent _Event) {
        if (ExtensionUINode.IsNotNULL(m_Movable) && !m_Lock && _Event.Type == UIEventType.TouchDown) {
            Vector2 touchPoint = _Event.GetLocalPosition(transform);
            // Only a press inside this node's own rect starts tracking; it halts momentum and
            // springs so the content stays under the finger.
            if (RectInLCS.Contains(touchPoint)) {
                Pressed = true;
                m_Momentum = Vector2.zero;
                m_Scroll = 0f;
                m_Spring = false;
                m_LastChangeTime = Time.time;
                m_TouchPos = touchPoint;
                m_Moving = false;
            }
        }

        base.OnProcessEvent(_Event);
        if (ExtensionUINode.IsNotNULL(m_Movable) && !m_Lock) {

            // On release, the content springs back inside bounds (spring effect only; other
            // effects were already snapped during the drag). In recenter mode it also springs to
            // the nearest child, using the momentum gathered.
            if (_Event.Type == UIEventType.TouchUp && Pressed) {
                Pressed = false;
                m_LastChangeTime = Time.time;
                m_Moving = false;
                if (m_Restrict && m_DragEffect == DragEffect.MomentumAndSpring) {
                    RestrictWithinBounds(false);
                }

                if (m_Recenter) {
                    Recenter(false);
                }
            }

            // Example: with scale (1,0), a move of (2,5) from the press point scales to (2,0),
            // length 2, which is under 3, so vertical motion never starts a horizontal drag.
            if (_Event.Type == UIEventType.TouchMove && !m_Moving && Pressed) {
                Vector2 pointOffset = _Event.GetLocalPosition(transform) - m_TouchPos;
                pointOffset.Scale(m_Scale);
                if (pointOffset.magnitude > MIN_MOVEMENT_OFFSET) {
                    m_Moving = true;
                }
            }

            if (_Event.Type == UIEventType.TouchMove && m_Moving && Pressed) {
                Vector2 delta = _Event.GetLocalDelta(transform);
                delta.Scale(m_Scale);
                if (delta.magnitude > 0.0f) {
                    UIRender.HotControl = UniqueID;
                }

                // Lerping by 0.3 toward momentum + delta*1.1 adds 0.33*delta, so a delta of 10
                // raises momentum by 3.3.
                m_Momentum = Vector2.Lerp(m_Momentum, m_Momentum + delta * (0.01f * m_MomentumAmount), 0.3f);
                Vector2 constrain = CalculateConstrainOffset();
                constrain.Scale(m_Scale);
                // Past the bounds by more than 1 (scaled), the drag moves at half speed and
                // momentum is halved, giving resistance to overdrag.
                if (m_Restrict && constrain.magnitude > 1f) {
                    UpdateOffset(m_Movable.Offset + delta * 0.5f, false);
                    m_Momentum *= 0.5f;
                } else {
                    UpdateOffset(m_Movable.Offset + delta, false);
                }

                // Without the spring effect the content is snapped back inside on every move, so
                // overdrag never shows.
                if (m_Restrict && m_DragEffect != DragEffect.MomentumAndSpring) {
                    RestrictWithinBounds(true);
                }
            }

            // Wheel input inside the world-space rect cancels a press and is consumed at the end.
            if (_Event.Type == UIEventType.Scroll && RectInWCS.Contains(_Event.Position)) {
                if (Pressed) {
                    Pressed = false;
                    m_Moving = false;
                    m_LastChangeTime = Time.time;
                }

                Vector2 scrollDelta = _Event.GetLocalDelta(transform);
                // Horizontal and vertical wheel deltas merge into one signed amount, with y
                // inverted.
                float scroll = scrollDelta.x - scrollDelta.y;
                if (m_Recenter) {
                    if (m_ChildsNum > 1) {
                        // Example: speed 0.001, scroll 100 and 4 children lower the target by
                        // 0.025; restriction clamps it to 0..1.
                        m_ScrollTarget -= GetScrollWheelSpeed() * scroll / m_ChildsNum;
                        if (m_Restrict) {
                            m_ScrollTarget = Mathf.Clamp01(m_ScrollTarget);
                        }
                        UINode closestChild = GetClosestChild(m_Movable.Offset);
                        // This offset would put the scroll-target fraction of the centres box on
                        // the view centre. Recentering starts only when it picks a different
                        // child, so small wheel steps accumulate until they cross to the next
                        // child.
                        UINode newClosestChild = GetClosestChild(RectInLCS.center - m_OriginsRect.GetMin() - Vector2.Scale(m_OriginsRect.GetSize() * m_ScrollTarget, m_Scale));
                        if (ExtensionUINode.IsNotEqual(closestChild, newClosestChild)) {
                            Recenter(newClosestChild, false);
                        }
                    }
                } else {
                    // Free mode moves the content directly by the scaled wheel amount and snaps it
                    // back inside at once.
                    m_Momentum = Vector2.zero;
                    m_Scroll = 0f;
                    m_Spring = false;
                    UpdateOffset(m_Movable.Offset + m_Scale * scroll, false);

                    if (m_Restrict) {
                        RestrictWithinBounds(true);
                    }
                }
                UseEvent(_Event);
            }
        }
    }

    /// <summary>
    /// When this node's height changes, the content shifts along y so its yMax edge follows, and
    /// the spring target moves with it so a running spring is not thrown off. Bounds and
    /// recentering are then reapplied unless pressed.
    /// </summary>
    protected override void UpdateSizes(Rect _Prev, Rect _New) {
        base.UpdateSizes(_Prev, _New);
        if (ExtensionUINode.IsNotNULL(m_Movable)) {

            if (m_CanMoveWithRect) {
                float prevBottom = _Prev.height;
                float newBottom = _New.height;
                // Example, shrinking from 500 to 400: content with yMax 450 moves by 400 - 450 =
                // -50 to end at the new edge. Content with yMax 600, already past the old edge,
                // moves by the full -100.
                if (newBottom < prevBottom) {
                    bool isAngleBottomScroll = m_Movable.Rect.yMax > prevBottom;
                    bool hasToChangeOffset = m_Movable.Rect.yMax > newBottom;
                    if (hasToChangeOffset) {
                        Vector2 offset = Vector2.zero;
                        if (isAngleBottomScroll) {
                            offset.y = (newBottom - prevBottom);
                        } else {
                            offset.y = newBottom - m_Movable.Rect.yMax;
                        }
                        m_SpringTarget += offset;
                        m_Movable.Offset += offset;
                    }
                } else if (newBottom > prevBottom) {
                    // When growing, content with a negative yMin shifts by the smaller of that
                    // overhang and the growth. Example: yMin -80 and growth 100 shift by 80, while
                    // yMin 0 shifts nothing.
                    float bottomOffset = Mathf.Max(0f - m_Movable.Rect.yMin, 0f);
                    Vector2 offset = new Vector2(0f, Mathf.Min(bottomOffset, newBottom - prevBottom));
                    m_SpringTarget += offset;
                    m_Movable.Offset += offset;
                }
            }

            if (!Pressed) {
                if (m_Restrict) {
                    RestrictWithinBounds(false);
                }

                if (m_Recenter) {
                    Recenter(false);
                }
            }
        }
    }

    private float GetScrollWheelSpeed() {
        if (Application.platform == RuntimePlatform.WindowsWebPlayer) {
            return 0.008f;
        }
        return SCROLL_WHEEL_SPEED_FOR_RECENTER;
    }

    /// <summary>
    /// Distance runs from each active child's centre plus _Offset to the view centre. When not
    /// pressed, that centre is first moved back by momentum*11 to aim where a flick will stop:
    /// momentum (2,0) shifts it by (-22,0). Returns null when no child is active.
    /// </summary>
    private UINode GetClosestChild(Vector2 _Offset) {
        Vector2 parentCenter = RectInLCS.center;
        if (!Pressed) {
            parentCenter -= m_Momentum * (m_MomentumAmount * 0.1f);
        }

        float minSqrDistance = float.MaxValue;
        UINode closestChild = null;
        List<UINode> childs = m_Movable.GetChilds();
        foreach (UINode child in childs) {
            if (child.IsActiveSelf == false) {
                continue;
            }

            float sqrDistance = Vector2.SqrMagnitude(_Offset + child.Rect.center - parentCenter);
            if (sqrDistance < minSqrDistance) {
                minSqrDistance = sqrDistance;
                closestChild = child;
            }
        }
        return closestChild;
    }

    /// <summary>
    /// The flag is set even with no listener, so a later OnFinish stays paired with this movement.
    /// </summary>
    private void FireBeginEvent(bool _Instant) {
        if (!m_Fired && OnBegin != null) {
            OnBegin(_Instant);
        }
        m_Fired = true;
    }

    /// <summary>
    /// Clearing the flag here makes any finish without a preceding begin silent.
    /// </summary>
    private void FireFinishEvent(bool _Instant) {
        if (m_Fired && OnFinish != null) {
            OnFinish(_Instant);
        }
        m_Fired = false;
    }

    /// <summary>
    /// For the first change of a movement, OnUpdate fires before OnBegin. An unchanged offset
    /// raises nothing but still refreshes LastChangeTime.
    /// </summary>
    private void UpdateOffset(Vector2 _Offset, bool _Instant) {
        bool hasChanged = m_Movable.Offset != _Offset;
        m_Movable.Offset = _Offset;
        m_LastChangeTime = Time.time;
        if (hasChanged && OnUpdate != null) {
            OnUpdate(_Instant);
        }
        if (hasChanged) {
            FireBeginEvent(_Instant);
        }
    }

    private void UpdateSpring(float _Delta) {
        // An infinite offset or target stops the spring at once instead of moving the content.
        if (m_Movable.Offset.x == float.PositiveInfinity || m_Movable.Offset.y == float.PositiveInfinity || m_SpringTarget.x == float.PositiveInfinity || m_SpringTarget.y == float.PositiveInfinity || m_Movable.Offset.x == float.NegativeInfinity || m_Movable.Offset.y == float.NegativeInfinity || m_SpringTarget.x == float.NegativeInfinity || m_SpringTarget.y == float.NegativeInfinity) {
            m_Spring = false;
            return;
        }

        bool stop = false;
        // The threshold is 0.5% of the starting distance, but at least MOVEMENT_TRESHOLD: a
        // 200-unit spring snaps once within 1 unit, then stops and raises OnFinish.
        if (m_SpringThreshold == 0f) {
            m_SpringThreshold = (m_SpringTarget - m_Movable.Offset).magnitude * 0.005f;

            if (m_SpringThreshold < MOVEMENT_TRESHOLD) {
                m_SpringThreshold = MOVEMENT_TRESHOLD;
            }
        }

        Vector2 value = UITools.SpringLerp(m_Movable.Offset, m_SpringTarget, m_SpringStrength, _Delta);
        if (m_SpringThreshold >= (value - m_SpringTarget).magnitude) {
            value = m_SpringTarget;
            m_Spring = false;
            stop = true;
        }

        // The offset is applied before OnFinish, so listeners see the final position.
        UpdateOffset(value, false);

        if (stop) {
            FireFinishEvent(false);
        }
    }

    /// <summary>
    /// In recenter mode, the view centre is constrained against the centres box shifted by the
    /// current offset, the range in which some child can sit centred. Otherwise the content box is
    /// widened to at least the view size before UITools.ConstrainRect, so smaller content is
    /// treated as a view-sized box at its min corner.
    /// </summary>
    private Vector2 CalculateConstrainOffset() {
        if (m_Recenter) {
            Rect cnt = m_OriginsRect;
            cnt.x += m_Movable.Offset.x;
            cnt.y += m_Movable.Offset.y;
            return UITools.ConstrainRect(cnt, RectInLCS.center);
        } else {
            float parentWidth = RectInLCS.width;
            float parentHeght = RectInLCS.height;
            Rect movableRectInParentLCS = m_Movable.Rect;

            Vector2 childMin = new Vector2(movableRectInParentLCS.x, movableRectInParentLCS.y);
            Vector2 childMax = new Vector2(movableRectInParentLCS.x + Mathf.Max(parentWidth, movableRectInParentLCS.width), movableRectInParentLCS.y + Mathf.Max(parentHeght, movableRectInParentLCS.height));
            Vector2 parentMin = new Vector2(RectInLCS.xMin, RectInLCS.yMin);
            Vector2 parentMax = new Vector2(RectInLCS.xMax, RectInLCS.yMax);

            return UITools.ConstrainRect(childMin, childMax, parentMin, parentMax);
        }
    }

    /// <summary>
    /// The target is absolute (current offset plus constraint), and resetting the threshold makes
    /// UpdateSpring size it for this new distance.
    /// </summary>
    private void Spring(Vector2 _Constraint, float _Strength) {
        m_Spring = true;
        m_SpringTarget = m_Movable.Offset + _Constraint;
        m_SpringStrength = _Strength;
        m_SpringThreshold = 0f;
    }

    /// <summary>
    /// Example: active centres (50,20), (150,20) and (250,20) give a box at (50,20) sized 200 by 0.
    /// With no active child the corners stay infinite and the count is zero.
    /// </summary>
    private void UpdateRects() {
        Vector2 referencePoint = new Vector2(float.PositiveInfinity, float.PositiveInfinity);
        Vector2 anotherPoint = new Vector2(float.NegativeInfinity, float.NegativeInfinity);
        m_ChildsNum = 0;

        List<UINode> childs = m_Movable.GetChilds();
        foreach (UINode child in childs) {
            if (child.IsActiveSelf == false) {
                continue;
            }
            m_ChildsNum++;
            referencePoint = Vector2.Min(referencePoint, child.Rect.center);
            anotherPoint = Vector2.Max(anotherPoint, child.Rect.center);
        }

        m_OriginsRect = new Rect(referencePoint.x, referencePoint.y, anotherPoint.x - referencePoint.x, anotherPoint.y - referencePoint.y);
    }
}
