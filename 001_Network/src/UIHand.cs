/*
 * Shows a tutorial hand, with one or two fingers, that slides from below the screen to a point and
 * back in a loop, with pulsing tap markers at that point. Create builds both hand sets hidden;
 * ShowAnnoyingTap hides both, picks one as m_ActiveSet and starts the tweens. The tweens are
 * iTween value tweens on this object that report through named callback methods, and all of those
 * act on m_ActiveSet, so Create must run before a tap is shown.
 */
using UnityEngine;
using System.Collections;

public class UIHand : UINode
{

    /// <summary>
    /// A hand image plus the tap markers shown with it: one marker for the one-finger hand, two for
    /// the two-finger hand.
    /// </summary>
    private class HandSet
    {
        public UINode             Hand = null;
        public System.Collections.Generic.List<UINode> Taps = null;
    }

    const float MOVE_TIME = 1f;
    const float MOVE_DELAY = 1f;
    const float TAP_TIME = 0.8f;

    public static UIHand Create(UINode _Parent, string _ID)
    {
        UIHand obj_new = UITools.CreateObject<UIHand>(_Parent, _ID);
        obj_new.Create();
        return obj_new;
    }

    /// <summary>
    /// Stops the tweens on this object so that no callback runs on a destroyed node.
    /// </summary>
    protected override void DoDestroy()
    {
        base.DoDestroy();
        iTween.Stop(gameObject);
    }

    private HandSet m_OneFingerSet = null;
    private HandSet m_TwoFIngerSet = null;
    private HandSet m_ActiveSet    = null;

    /// <summary>
    /// The local flag is fixed to false, so this returns the hand_one_finger style.
    /// </summary>
    private UIStyle OneFingerStyle {get {bool hand_tutorial_enabled = false; return hand_tutorial_enabled ? UIRender.GetStyle("tutorial_cursor") : UIRender.GetStyle("hand_one_finger");}}
    private UIStyle TwoFingerStyle {get {return UIRender.GetStyle("hand_two_finger");}}
    private UIStyle TapStyle       {get {return UIRender.GetStyle("multiview_tutorial_touch");}}

    /// <summary>
    /// Start of the slide: 70% across the screen and 100 px below its bottom edge; hidden hands are
    /// also parked here.
    /// </summary>
    private Vector2 OutOfScreen {get{return new Vector2(0.7f * UICamera.width, UICamera.height + 100f);}}
    private Vector3 HandTapScale{get{ return new Vector3(0.9f, 0.9f, 1f);}}
    private Vector3 TapScale{get{ return new Vector3(0.7f, 0.7f, 1f);}}
    /// <summary>
    /// Padding left and padding right of the hand style give the x and y offset of the hand image
    /// inside its node.
    /// </summary>
    private Vector2 OneFingerHandTapStyleOffset {get{ UIStyle _style = OneFingerStyle; return new Vector2((float)_style.Padding.left, (float)_style.Padding.right);} }
    private Vector2 TwoFingerHandTapStyleOffset {get{ UIStyle _style = TwoFingerStyle; return new Vector2((float)_style.Padding.left, (float)_style.Padding.right);} }
    /// <summary>
    /// Padding top and padding bottom of the two-finger style give the gap between successive tap
    /// markers.
    /// </summary>
    private Vector2 FingerTwoTaOffset {get{ UIStyle _style = TwoFingerStyle; return new Vector2((float)_style.Padding.top, (float)_style.Padding.bottom);} }

    public void ShowAnnoyingTap(Vector2 _Crd, bool _TwoFinger)
    {
        SetActiveHand(m_OneFingerSet, false);
        SetActiveHand(m_TwoFIngerSet, false);

        if (_TwoFinger)
            m_ActiveSet = m_TwoFIngerSet;
        else
            m_ActiveSet = m_OneFingerSet;

        AnimateHandMovement(_Crd);
    }

    /// <summary>
    /// Each tween is stopped by name before it is started again, so repeated calls do not stack
    /// tweens.
    /// </summary>
    private void AnimateHandMovement(Vector2 _Crd)
    {
        SetActiveHand(m_ActiveSet, true);

        string animation_name = "hand_movement";
        
        iTween.StopByName(gameObject, animation_name);
        Hashtable args = new Hashtable();
        args.Add("name", animation_name);
        args.Add("easetype", iTween.EaseType.linear);
        // Ping-pong with a 1 s leg after a 1 s delay: the hand slides in, then back out, and
        // repeats.
        args.Add("looptype", iTween.LoopType.pingPong);
        args.Add("time",  MOVE_TIME);
        args.Add("delay", MOVE_DELAY);
        args.Add("onupdate", "OnHandPosUpdate");
        args.Add("oncomplete", "OnHandMovementComplete");
        args.Add("from", OutOfScreen);
        args.Add("to", _Crd);
        iTween.ValueTo(gameObject, args);

        // Tap i sits at _Crd plus i times the two-finger offset, so the second marker is shifted
        // by one gap.
        for ( int i = 0; i < m_ActiveSet.Taps.Count; ++i )
        {
            UINode tap = m_ActiveSet.Taps[i];
            tap.Offset = _Crd + (float)i * FingerTwoTaOffset;
        }

        
        // Markers pulse between full size and 0.7 in 0.3 s legs.
        string animation_name_t = "tap1_scale";
        iTween.StopByName(gameObject, animation_name_t);
        args = new Hashtable();
        args.Add("name", animation_name_t);
        args.Add("easetype", iTween.EaseType.linear);
        args.Add("looptype", iTween.LoopType.pingPong);
        args.Add("time",  0.3f);
        args.Add("delay", 0.1f);
        args.Add("onupdate", "OnUpdateTapScale");
        args.Add("from", Vector3.one);
        args.Add("to", TapScale);
        iTween.ValueTo(gameObject, args);

    }

    /// <summary>
    /// Dips the hand: it shrinks to 0.9 over 0.4 s after a 0.1 s delay, then grows back over the
    /// next 0.4 s. The second tween is delayed by 0.5 s so it starts when the first ends. Both
    /// tweens share one name, so StopByName stops both.
    /// </summary>
    private void AnimateHandTap()
    {
        if (UITools.IsNULL(this)) return;

        float hand_tap_delay = 0.5f - TAP_TIME * 0.5f;
        string animation_name = "hand_tap";
        iTween.StopByName(gameObject, animation_name);
        Hashtable args = new Hashtable();
        args.Add("name", animation_name);
        args.Add("easetype", iTween.EaseType.linear);
        args.Add("time", TAP_TIME * 0.5f);
        args.Add("delay", hand_tap_delay);
        args.Add("onupdate", "OnHandScaleUpdate");
        args.Add("from", Vector3.one);
        args.Add("to", HandTapScale);
        iTween.ValueTo(gameObject, args);

        args = new Hashtable();
        args.Add("name", animation_name);
        args.Add("easetype", iTween.EaseType.linear);
        args.Add("time", TAP_TIME * 0.5f);
        args.Add("delay", TAP_TIME * 0.5f + hand_tap_delay);
        args.Add("onupdate", "OnHandScaleUpdate");
        args.Add("from", HandTapScale);
        args.Add("to", Vector3.one);
        iTween.ValueTo(gameObject, args);
    }

    private void OnUpdateTapScale(Vector3 _Scale)
    {
        if (UITools.IsNULL(this)) return;

        foreach (UINode tap in m_ActiveSet.Taps)
        {
            if (UITools.IsNotNULL(tap))
                tap.transform.localScale = _Scale;
        }
    }

    private void OnHandScaleUpdate(Vector3 _Scale)
    {
        if (UITools.IsNULL(this)) return;

        if (UITools.IsNotNULL(m_ActiveSet.Hand))
            m_ActiveSet.Hand.transform.localScale = _Scale;
    }

    private void OnHandPosUpdate(Vector2 _Value)
    {
        if (UITools.IsNULL(this)) return;

        if (UITools.IsNotNULL(m_ActiveSet.Hand))
            m_ActiveSet.Hand.Offset = _Value;
    }

    private void OnHandMovementComplete()
    {
        AnimateHandTap();
    }

    /// <summary>
    /// Hiding also moves the hand back off-screen, so the next slide starts from there.
    /// </summary>
    private void SetActiveHand(HandSet _Set, bool _Active)
    {
        if (!_Active)
            _Set.Hand.Offset = OutOfScreen;
        _Set.Hand.gameObject.SetActive(_Active);
        foreach (UINode tap in _Set.Taps)
            tap.gameObject.SetActive(_Active);
    }

    /// <summary>
    /// The node has zero size and ignores events, so it never takes touches meant for the UI
    /// beneath it.
    /// </summary>
    private void Create()
    {
        base.Create(new Rect(0f, 0f, 0f, 0f));
        IgnoreEvents = true;
        
        UIStyle tap_style = TapStyle;
        UISize size = tap_style.GetSpriteSize(UIStyleStateType.Normal, UISuffix.None);
        Rect tap_rect = new Rect(0f, 0f, size.width, size.height);
        // Marker images are centered on their node origin, so scaling pulses around the marker's
        // center.
        Rect tap_img_rect = new Rect(-0.5f*tap_rect.width, -0.5f*tap_rect.height, size.width, size.height);
        UINode tap = UINode.Create(this, "tap", tap_rect);
        UIImage.Create(tap, "tap", tap_img_rect, tap_style);
        
        UIStyle one_finger_style = OneFingerStyle;
        size = one_finger_style.GetSpriteSize(UIStyleStateType.Normal, UISuffix.None);
        UINode one_finger_node = UINode.Create(this, "one_finger", new Rect(0, 0, size.width, size.height), false);
        Vector2 otfs = OneFingerHandTapStyleOffset;
        UIImage.Create(one_finger_node, "one_finger", new Rect(otfs.x, otfs.y, size.width, size.height), one_finger_style);
        m_OneFingerSet = new HandSet() {Hand = one_finger_node, Taps = new System.Collections.Generic.List<UINode>(){tap}};

        // The two-finger set gets two new markers of its own rather than sharing the one-finger
        // marker.
        tap = UINode.Create(this, "tap", tap_rect);
        UIImage.Create(tap, "tap", tap_img_rect, tap_style);
        UINode tap2 = UINode.Create(this, "tap", tap_rect);
        UIImage.Create(tap2, "tap", tap_img_rect, tap_style);

        UIStyle two_finger_style = TwoFingerStyle;
        size = two_finger_style.GetSpriteSize(UIStyleStateType.Normal, UISuffix.None);
        UINode two_finger_node = UINode.Create(this, "two_finger", new Rect(0, 0, size.width, size.height), false);
        Vector2 tfs = TwoFingerHandTapStyleOffset;
        UIImage.Create(two_finger_node, "two_finger", new Rect(tfs.x, tfs.y, size.width, size.height), two_finger_style);
        m_TwoFIngerSet = new HandSet() {Hand = two_finger_node, Taps = new System.Collections.Generic.List<UINode>(){tap, tap2}};

        SetActiveHand(m_OneFingerSet, false);
        SetActiveHand(m_TwoFIngerSet, false);
    }

};
