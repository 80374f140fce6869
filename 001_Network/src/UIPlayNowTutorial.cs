/*
 * Shows a coach mark over a given button. It darkens the whole viewport except a padded window
 * around the button, fades in a finger sprite, and moves the finger to the button's center. The
 * finger presses the button, briefly putting it in its hover state, then moves off, fades out and
 * removes the overlay. The static factory builds the node, and Create(UIButton) lays out the
 * dimmed frame and starts one coroutine chain. OnProcessEvent consumes touch-downs outside the
 * button while the overlay is up, and any multiview change removes the overlay at once.
 */
using System.Collections;
using UnityEngine;


public class UIPlayNowTutorial : UINode
{
    /// <summary>
    /// Seconds for each fade and for the finger's final move off screen.
    /// </summary>
    private const float ALPHA_DURATION = 0.6f;

    private UIButton m_Button;
    private UINode m_Finger;

    /// <summary>
    /// Filled lazily by FingerOffset and null until first read.
    /// </summary>
    private Vector2? m_FingerOffset;

    /// <summary>
    /// Static, so every instance shares one flag and its value outlives removed overlays.
    /// </summary>
    private static bool m_NeedToShow = false;

    public override UIEventType SupportEvents
    {
        get
        {
            // TouchDown is added so OnProcessEvent receives presses to filter.
            return base.SupportEvents | UIEventType.TouchDown;
        }
    }

    public static UIPlayNowTutorial Create(UINode _Parent, UIButton _PlayNowButton)
    {
        UIPlayNowTutorial playNowTutorial = UITools.CreateObject<UIPlayNowTutorial>(_Parent, "playnow_tutorial");
        playNowTutorial.Create(_PlayNowButton);

        return playNowTutorial;
    }

    public static bool NeedToShow
    {
        get
        {
            return m_NeedToShow;
        }
        set
        {
            m_NeedToShow = value;
        }
    }

    private UIStyle FingerStyle
    {
        get
        {
            return UIRender.GetStyle("hand_one_finger");
        }
    }

    private Vector2 FingerOffset
    {
        get
        {
            if (!m_FingerOffset.HasValue)
            {
                UIStyle fingerStyle = FingerStyle;
                // x comes from the style's left padding and y from its right padding; every
                // MoveFingerToPoint target is shifted by this pair.
                m_FingerOffset = new Vector2(fingerStyle.Padding.left, fingerStyle.Padding.right);
            }
            return m_FingerOffset.Value;
        }
    }

    public override void OnProcessEvent(UIEvent _Event)
    {
        if (IsNULL(this))
            return;

        // Check events skip the filtering and go straight to the base handler.
        if (_Event.IsCheck)
        {
            base.OnProcessEvent(_Event);
            return;
        }

        if (_Event.Type != UIEventType.TouchDown)
            return;

        Vector2 _pos = _Event.GetLocalPosition(m_Button.transform);

        // Presses outside the button's local rect are marked used; presses inside are left unused.
        // Both still reach the base handler afterwards.
        if (!m_Button.RectInLCS.Contains(_pos))
        {
            UseEvent(_Event);
        }

        base.OnProcessEvent(_Event);
    }

    protected override void DoEnable()
    {
        base.DoEnable();

        if (IsNotNULL(MultiviewManager.instance))
        {
            // Any multiview change removes the overlay; DoDisable detaches the same handler, so a
            // disabled node is not called.
            MultiviewManager.instance.OnMultiviewChanged += HandleOnMultiviewChanged;
        }
    }

    protected override void DoDisable()
    {
        base.DoDisable();

        if (IsNotNULL(MultiviewManager.instance))
        {
            MultiviewManager.instance.OnMultiviewChanged -= HandleOnMultiviewChanged;
        }
    }

    private void Create(UIButton _PlayNowButton)
    {
        Create(UICamera.viewPort);
        
        m_Button = _PlayNowButton;

        // RectOffset.Add grows the button's world rect by 80 on the left and right and 50 on the
        // top and bottom, so a 200x100 button gives a 360x200 window.
        Rect _rect = (new RectOffset(80, 80, 50, 50)).Add(m_Button.RectInWCS);
        UINode bottomlessBlackScreen = CreateBlackScreenAround(UICamera.viewPort, _rect);
        
        // The dimming and the selection frame ignore events, leaving this node's OnProcessEvent to
        // decide what a touch does.
        bottomlessBlackScreen.IgnoreEvents = true;

        var innerImage = UIImage.Create(bottomlessBlackScreen, "inner", _rect, UIRender.GetStyle("playnow_tutorial_selection"));
        innerImage.IgnoreEvents = true;

        // Starts fully transparent so the first AnimateAlpha call fades in from 0.
        Alpha = 0.0f;

        StartTutorial();
    }

    private void HandleOnMultiviewChanged(MultiviewSlot _Slot)
    {
        if (IsNotNULL(this))
        {
            // Removes the overlay even mid-animation; AnimateAlpha checks IsNULL(this) after each
            // frame, so a running fade stops.
            Remove();
        }
    }

    private IEnumerator ShowFingerCoroutine(Vector2 _FromPos, Vector2 _TouchPos, Vector2 _ToPos)
    {
        // The finger is made once, at the start point and at its sprite size, and it ignores
        // events.
        if (IsNULL(m_Finger))
        {
            UIStyle fingerStyle = FingerStyle;
            m_Finger = UIImage.Create(this, "Finger", new Rect(_FromPos.x, _FromPos.y, fingerStyle.SpriteSize.width, fingerStyle.SpriteSize.height), fingerStyle);
            m_Finger.IgnoreEvents = true;
        }

        // Timeline: 0.6 s fade-in, 1.3 s move, 0.2 s pause, 1.1 s press, 0.3 s pause, 0.6 s move
        // and 0.6 s fade-out. That is about 4.7 s in total before the node removes itself.
        yield return StartCoroutine(AnimateAlpha(this, ALPHA_DURATION, 1.0f));

        yield return StartCoroutine(MoveFingerToPoint(_TouchPos, 1.3f));
        yield return new WaitForSeconds(0.2f);
        yield return StartCoroutine(FingerTouch(0.4f, 0.3f, 0.4f));
        yield return new WaitForSeconds(0.3f);

        yield return StartCoroutine(MoveFingerToPoint(_ToPos, ALPHA_DURATION));
        yield return StartCoroutine(AnimateAlpha(this, ALPHA_DURATION, 0.0f));

        if (IsNotNULL(this))
        {
            Remove();
        }
    }

    private IEnumerator FingerTouch(float _TouchDownDuration, float _Delay, float _TouchUpDuration)
    {
        // This is not yielded, so the button's hover runs alongside the press. With a 0.4 s press,
        // the hover starts after 0.22 s and ends 0.7 s later, at 0.92 s, before the 1.1 s press is
        // over.
        StartCoroutine(ImitateButtonTouch(_TouchDownDuration * 0.55f, 0.7f));

        float time = 0.0f;
        // Shrinks the finger from scale 1 to 0.9 with SmoothStep easing; z scale is kept.
        while(time < _TouchDownDuration)
        {
            float newScale = Mathf.SmoothStep(1.0f, 0.9f, time / _TouchDownDuration);
            m_Finger.transform.localScale = new Vector3(newScale, newScale, m_Finger.transform.localScale.z);

            yield return new WaitForEndOfFrame();

            time += Time.deltaTime;
        }
        // Snaps to the exact end scale, because the loop never evaluates the fraction at 1.
        m_Finger.transform.localScale = new Vector3(0.9f, 0.9f, m_Finger.transform.localScale.z);

        yield return new WaitForSeconds(_Delay);

        time = 0.0f;
        // Eases back from 0.9 to full size after the hold.
        while(time < _TouchUpDuration)
        {
            float newScale = Mathf.SmoothStep(0.9f, 1.0f, time / _TouchUpDuration);
            m_Finger.transform.localScale = new Vector3(newScale, newScale, m_Finger.transform.localScale.z);

            yield return new WaitForEndOfFrame();

            time += Time.deltaTime;
        }
        m_Finger.transform.localScale = new Vector3(1.0f, 1.0f, m_Finger.transform.localScale.z);
    }

    private IEnumerator ImitateButtonTouch(float _Delay, float _TouchDelay)
    {
        yield return new WaitForSeconds(_Delay);
        m_Button.AreaHovered();

        yield return new WaitForSeconds(_TouchDelay);
        m_Button.AreaHoverEnded();
    }

    private IEnumerator MoveFingerToPoint(Vector2 _TargetPoint, float _Duration)
    {
        Vector2 targetPos = new Vector2(_TargetPoint.x + FingerOffset.x, _TargetPoint.y + FingerOffset.y);

        float time = 0.0f;

        // Starts from wherever the finger is now, so consecutive moves chain. Each axis eases with
        // SmoothStep using the same time fraction.
        Vector3 fromPos = m_Finger.transform.localPosition;
        while(time < _Duration)
        {
            float newX = Mathf.SmoothStep(fromPos.x, targetPos.x, time / _Duration);
            float newY = Mathf.SmoothStep(fromPos.y, targetPos.y, time / _Duration);

            m_Finger.transform.localPosition = new Vector3(newX, newY, m_Finger.transform.localPosition.z);

            yield return new WaitForEndOfFrame();

            time += Time.deltaTime;
        }
        // The final snap gives the exact target, since frame steps rarely land on _Duration.
        m_Finger.transform.localPosition = new Vector3(targetPos.x, targetPos.y, m_Finger.transform.localPosition.z);
    }

    private IEnumerator AnimateAlpha(UINode _Node, float _Delay, float _Alpha)
    {
        // The deadline uses Time.time, while each step adds the change linearly by Time.deltaTime.
        // Fading 0 to 1 over 0.6 s at 60 fps adds about 0.028 per frame, and the closing
        // assignment corrects any overshoot or shortfall.
        float startTime = Time.time;
        // Exits at once when the node already has the target alpha.
        if (_Node.Alpha.CompareTo(_Alpha) == 0)
            yield break;

        float alphaDif = _Alpha - _Node.Alpha;
        while (Time.time < startTime + _Delay)
        {
            _Node.Alpha += alphaDif * Time.deltaTime / _Delay;

            yield return new WaitForEndOfFrame();
            // Stops if the overlay was removed during the frame wait.
            if (IsNULL(this))
                yield break;
        }

        _Node.Alpha = _Alpha;
    }

    private void StartTutorial()
    {
        // The finger starts at 70% of the width, 10 units past the height edge.
        Vector2 beginPos = new Vector2(UICamera.width * 0.70f, UICamera.height + 10.0f);

        //_TouchPos is the center of m_Button's rectangle
        Vector2 touchPos = m_Button.RectInWCS.center;

        // FingerOffset.x is subtracted here and added back by MoveFingerToPoint, so the finger
        // ends at x = UICamera.width exactly.
        Vector2 endPos = new Vector2(UICamera.width - FingerOffset.x, UICamera.height * 1.00f);

        StartCoroutine(ShowFingerCoroutine(beginPos, touchPos, endPos));
    }

    private UINode CreateBlackScreenAround(Rect _Rect, Rect _InnerRect)
    {
        UIStyle bgStyle = UIRender.GetStyle("playnow_tutorial_bg");
        UINode backgroundRoot = UINode.Create(this, "background_root", _Rect);

        backgroundRoot.IgnoreEvents = true;
        Rect rootRect = backgroundRoot.Rect;

        // Four strips tile the root around the hole: left of it from y 0 to yMax, and above it
        // from xMin to the right edge. A third strip lies right of it from yMin down, and a fourth
        // below it from x 0 to xMax. Only _InnerRect stays uncovered.
        UIImage.Create(backgroundRoot, "top_left", new Rect(0.0f, 0.0f, _InnerRect.xMin, _InnerRect.yMax), bgStyle);
        UIImage.Create(backgroundRoot, "top_right", new Rect(_InnerRect.xMin, 0.0f, rootRect.width - _InnerRect.xMin, _InnerRect.yMin), bgStyle);
        UIImage.Create(backgroundRoot, "down_right", new Rect(_InnerRect.xMax, _InnerRect.yMin, rootRect.width - _InnerRect.xMax, rootRect.height - _InnerRect.yMin), bgStyle);
        UIImage.Create(backgroundRoot, "top_left", new Rect(0.0f, _InnerRect.yMax, _InnerRect.xMax, rootRect.height - _InnerRect.yMax), bgStyle);

        return backgroundRoot;
    }
}
