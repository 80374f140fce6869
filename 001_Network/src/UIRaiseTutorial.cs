/*
 * Plays a scripted, non-interactive demo of raising a bet over a dimmed screen. Create first
 * removes any running tutorial, then starts the Play coroutine. Play builds a fake raise button
 * and a fake raise control and moves an animated finger. The finger taps the button, drags the
 * slider thumb from the minimum to the centre value, then taps the button again. At the end the
 * screen fades back and the tutorial removes itself. DoAwake records the static instance that
 * InProgress and KillTutorial read, and DoDestroy unregisters the render group. Every event
 * reaching the node is consumed while it exists.
 */
using UnityEngine;
using System.Collections;

public class UIRaiseTutorial : UINode
{
    //positions
    private const int SLOT_HEIGHT = 300;
    private const int SLOT_WIDTH = 400;
    private const int SLOT_PADDING = 10;

    /// <summary>
    /// Set in DoAwake. InProgress and KillTutorial both depend on it being non-null.
    /// </summary>
    static UIRaiseTutorial m_Instance;

    public static UIRaiseTutorial Create(UIRaiseBet _RaiseControl, GameID _GameID, double _minValue, double _maxValue, Rect _ButtonRect)
    {
        // Only one tutorial is tracked, so a new Create first removes the one already running.
        if(InProgress)
        {
            KillTutorial();
        }

        UIRaiseTutorial tutorial = UITools.CreateObject<UIRaiseTutorial>(null, "raise_tutorial");

        tutorial.StartCoroutine(tutorial.Play(_RaiseControl, _GameID, _minValue, _maxValue, _ButtonRect));

        return tutorial;
    }


    public static void KillTutorial()
    {
        if(m_Instance.IsNotNULL())
        {
            m_Instance.Remove(-1f);
        }
    }

    public static bool InProgress
    {
        get
        {
            return m_Instance.IsNotNULL();
        }
    }

    public override UIEventType SupportEvents
    {
        get
        {
            // Adds UIEventType.All so that OnProcessEvent sees every event type and can swallow
            // it.
            return base.SupportEvents | UIEventType.All;
        }
    }

    Rect TopLeftBaloonRect
    {
        get
        {
            float padding = SLOT_PADDING;
            float height = SLOT_HEIGHT;
            // A 400 by 300 slot placed 10 units in from the top-left corner.
            return new Rect(padding, padding, SLOT_WIDTH, height);
        }
    }

    Rect BottomLeftBaloonRect
    {
        get
        {
            float padding = SLOT_PADDING;
            float height = SLOT_HEIGHT;
            // Same size as the top-left slot, with its bottom edge 10 units above the bottom of
            // the camera.
            return new Rect(padding, UICamera.height - height - padding, SLOT_WIDTH, height);
        }
    }

    protected override void DoAwake ()
    {
        base.DoAwake ();

        m_Instance = this;

        // The group covers the whole viewport at tutorial priority, so the demo draws over the
        // table. DontDestroyOnLoad keeps it alive across scene loads until it removes itself.
        UIRender.RegisterGroup(this, UICamera.viewPort, UIPriority.MultiviewTutorial);
        DontDestroyOnLoad(this);
        // Clearing the hot control drops any press already in progress when the tutorial starts or
        // ends.
        UIRender.HotControl = 0;
    }

    protected override void DoDestroy ()
    {
        base.DoDestroy ();

        UIRender.UnregisterGroup(this);

        UIRender.HotControl = 0;
    }

    public override void OnProcessEvent (UIEvent _Event)
    {
        // Every event is marked used, so no input reaches the controls underneath while the demo
        // plays.
        UseEvent(_Event);
    }

    IEnumerator Play(UIRaiseBet _RaiseControl, GameID _GameID, double _minValue, double _maxValue, Rect _ButtonRect)
    {
        Create(UICamera.viewPort);

        //BLACK SCREEN
        UINode _BlackScreen = UIBlackScreen.Create(this, "background_tutorial", UICamera.viewPort);
        _BlackScreen.IgnoreEvents = true;
        // Starts fully transparent and is faded in by the first SmoothAction.
        _BlackScreen.Alpha = 0f;

        //BUTTON
        GUIPokerScreenButton fakeButton = GUIPokerScreenButton.Create(this, "fake_button", _ButtonRect, Language.Get("POKER_PANEL_RAISE_DEFAULT"));

        //fake raise
        UIRaiseBet fakeRaiseControl = UIRaiseBet.Create(this, "fake_raise_control", _RaiseControl.RectInWCS, null, null, _GameID);

        // Kept hidden until the finger has tapped the fake button.
        fakeRaiseControl.Hide();

        UIFinger finger = UIFinger.Instantiate(this);

        // This fade is started without being awaited, so the dimming runs at the same time as the
        // first finger move.
        StartCoroutine(SmoothAction((time) => { _BlackScreen.Alpha = Mathf.SmoothStep(0f, 1f, time); }, 1f));

        yield return StartCoroutine(finger.MoveAndTouch(_ButtonRect.center, 0.5f, 0f));

        fakeButton.AreaHovered();

        yield return StartCoroutine(finger.TouchUp(0.5f));

        fakeButton.AreaHoverEnded();

        fakeRaiseControl.Show(_minValue, _maxValue, _minValue, true);
        fakeRaiseControl.CurrentState = UIRaiseBet.State.Normal;

        fakeButton.Text = Language.Get("POKER_PANEL_RAISE_CONFIRM");

        float _Duration = 1f;
        float _StartVal = (float)fakeRaiseControl.Min;
        float _FinishVal = (float)fakeRaiseControl.Center;

        Vector2 _FingerPos = fakeRaiseControl.CenterForValue(_StartVal);
        // The 15-unit offset places the fingertip slightly below the thumb centre, both here and
        // during the drag.
        _FingerPos.y += 15f;

        yield return StartCoroutine(finger.MoveAndTouch(_FingerPos, 0.5f, 0f));

        fakeRaiseControl.Slider.Pressed = true;
        fakeRaiseControl.CurrentState = UIRaiseBet.State.Fast;

        // Each frame the value eases from Min to Center over one second. The thumb and the finger
        // are moved to that value together.
        yield return StartCoroutine(SmoothAction((time) =>
        {
            float _Val = Mathf.SmoothStep(_StartVal, _FinishVal, time / _Duration);

            fakeRaiseControl.UpdateVal(_Val, true);

            _FingerPos = fakeRaiseControl.CenterForValue(_Val);
            _FingerPos.y += 15f;

            finger.MoveInstant(_FingerPos);
        }, _Duration));

        // SmoothAction stops before time reaches _Duration, so the last eased value falls short of
        // _FinishVal. This line snaps the slider to the exact centre.
        fakeRaiseControl.UpdateVal(_FinishVal, true);

        StartCoroutine(finger.TouchUp(0.5f));

        fakeRaiseControl.Slider.Pressed = false;
        fakeRaiseControl.CurrentState = UIRaiseBet.State.Normal;

        StartCoroutine(finger.MoveTouchRemove(_ButtonRect.center, 1f, 0f, 0.5f));

        // Waits the same one second the finger spends moving back, then fakes the second tap on
        // the button.
        yield return new WaitForSeconds(1f);

        fakeButton.AreaHovered();

        yield return new WaitForSeconds(0.5f);

        fakeButton.AreaHoverEnded();

        fakeRaiseControl.Hide();

        yield return StartCoroutine(SmoothAction((time) => { _BlackScreen.Alpha = Mathf.SmoothStep(1f, 0f, time); }, 1f));

        // Removing the tutorial also clears m_Instance through DoDestroy's path, so InProgress
        // becomes false again.
        KillTutorial();
    }

    /// <summary>
    /// Calls the action once per frame with the elapsed seconds, starting at 0, and stops as soon
    /// as elapsed time reaches _duration. The action therefore never sees time equal to _duration,
    /// and a zero duration runs it not at all.
    /// </summary>
    IEnumerator SmoothAction(System.Action<float> _UpdateAction, float _duration)
    {
        float time = 0;

        while(time < _duration)
        {
            _UpdateAction(time);
            yield return new WaitForEndOfFrame();
            time += Time.deltaTime;
        }
    }
}
