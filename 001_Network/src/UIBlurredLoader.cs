/*
 * Shows a full-screen loading overlay over a blurred screenshot of the current view, kept as one
 * static instance. Instantiate creates the loader, and creating it requests a screenshot. A frame
 * after the screenshot arrives, the coroutine builds the background and label and starts the
 * fade-in, and the stored process callback runs when the fade-in ends. DestroyInstance queues
 * completion callbacks and starts a fade-out. Update drives both fades from m_BornTime, then runs
 * the queued callbacks and removes the node, and a call that arrives mid-fade reverses the current
 * fade instead of restarting it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIBlurredLoader : UINode {
    public static UIBlurredLoader instance;

    private const float FADE_IN_TIME = 1f;
    private const float FADE_OUT_TIME = 1f;

    private State m_State;
    /// <summary>
    /// Completion callbacks from DestroyInstance; they are popped, so the one queued last runs
    /// first.
    /// </summary>
    private Stack<Action> m_Finished = new Stack<Action>();
    /// <summary>
    /// Runs once the overlay is fully faded in, and is then cleared so it runs only once.
    /// </summary>
    private Action m_Process;
    /// <summary>
    /// Set when DestroyInstance arrives during Request, before any nodes exist; the fade-in
    /// coroutine reads it and turns into a fade-out straight away.
    /// </summary>
    private bool m_DestroyRequested;

    /// <summary>
    /// Start time of the current fade; when a fade reverses, it is moved back so progress stays
    /// continuous.
    /// </summary>
    private float m_BornTime;

    private UINode m_Back;
    private UINode m_Data;
    private UIText m_Label;
    private string m_Text;

    public static void Instantiate(Action _Process, string _Text) {
        if (ExtensionUINode.IsNULL(UIBlurredLoader.instance)) {
            UIBlurredLoader.instance = Utility.CreateObject<UIBlurredLoader>(null, "Loader");
            UIBlurredLoader.instance.Create(UICamera.viewPort);
        }
        UIBlurredLoader.instance.m_Process = _Process;
        UIBlurredLoader.instance.m_Text = _Text;
        UIBlurredLoader.instance.m_DestroyRequested = false;

        // When a fading-out loader is reused, its pending completion callbacks run first and then
        // the fade reverses. In Request or FadeIn the new process waits for the end of the
        // fade-in, and in Running it runs at once.
        if (UIBlurredLoader.instance.m_State == State.FadeOut) {
            UIBlurredLoader.instance.ProcessFinishedAction();
            UIBlurredLoader.instance.SwitchToFadeInFromFadeOutState();
        } else if (UIBlurredLoader.instance.m_State == State.Running) {
            UIBlurredLoader.instance.ProcessCallback();
        }
    }

    public static void DestroyInstance(Action _Finished = null) {

        if (ExtensionUINode.IsNotNULL(UIBlurredLoader.instance)) {
            if (_Finished != null) {
                UIBlurredLoader.instance.m_Finished.Push(_Finished);
            }

            // In FadeOut or None the callback only waits in the stack.
            if (UIBlurredLoader.instance.m_State == State.Running) {
                UIBlurredLoader.instance.SwitchToFadeOutFromRunningState();
            } else if (UIBlurredLoader.instance.m_State == State.FadeIn) {
                UIBlurredLoader.instance.SwitchToFadeOutFromFadeInState();
            } else if (UIBlurredLoader.instance.m_State == State.Request) {
                UIBlurredLoader.instance.m_DestroyRequested = true;
            }
        } else {
            // No loader exists, so the completion callback runs immediately.
            if (_Finished != null) {
                _Finished();
            }
        }
    }

    /// <summary>
    /// Returns null when no loader exists. A value set before the label is built is stored and used
    /// when the label is created.
    /// </summary>
    public static string Text {
        get {
            return ExtensionUINode.IsNotNULL(UIBlurredLoader.instance) ? UIBlurredLoader.instance.m_Text : null;
        }
        set {
            if (ExtensionUINode.IsNotNULL(UIBlurredLoader.instance)) {
                UIBlurredLoader.instance.m_Text = value;

                if (ExtensionUINode.IsNotNULL(UIBlurredLoader.instance.m_Label)) {
                    UIBlurredLoader.instance.m_Label.Text = UIBlurredLoader.instance.m_Text;
                }
            }
        }
    }

    private void Update() {
        switch (this.m_State) {
            case State.FadeIn: {

                    float deltaTime = Time.time - this.m_BornTime;
                    // The background fades in over the first half of the fade and the data over
                    // the second. For example, at t = 0.25 the background gets SmoothStep at 0.5,
                    // which is 0.5, while the data's argument is -0.5, which clamps to 0.
                    float t = Mathf.Clamp01(deltaTime / FADE_IN_TIME);

                    if (ExtensionUINode.IsNotNULL(this.m_Back)) {
                        this.m_Back.SetAlpha(Mathf.SmoothStep(0f, 1f, t * 2f));
                    }

                    if (ExtensionUINode.IsNotNULL(this.m_Data)) {
                        this.m_Data.SetAlpha(Mathf.SmoothStep(0f, 1f, t * 2f - 1f));
                    }

                    if (Mathf.Approximately(t, 1f)) {
                        this.SwitchToRunningFromFadeInState();
                    }

                } break;
            case State.FadeOut: {

                    float deltaTime = Time.time - this.m_BornTime;
                    // Mirror of the fade-in: the data fades out over the first half, then the
                    // background over the second.
                    float t = Mathf.Clamp01(deltaTime / FADE_OUT_TIME);

                    if (ExtensionUINode.IsNotNULL(this.m_Back)) {
                        this.m_Back.SetAlpha(Mathf.SmoothStep(1f, 0f, t * 2f - 1f));
                    }

                    if (ExtensionUINode.IsNotNULL(this.m_Data)) {
                        this.m_Data.SetAlpha(Mathf.SmoothStep(1f, 0f, t * 2f));
                    }

                    if (Mathf.Approximately(t, 1)) {
                        this.ProcessFinishedAction();
                        // A completion callback may have called Instantiate and switched back to
                        // FadeIn, so the node is removed only if it is still fading out.
                        if (this.m_State == State.FadeOut) {
                            Remove(-1f);
                        }
                    }

                } break;
        }
    }

    protected override void DoAwake() {
        base.DoAwake();

        // Keeps the loader alive across scene loads.
        DontDestroyOnLoad(this);

        UIRender.RegisterGroup(this, UICamera.viewPort, UIPriority.Splash);
    }

    protected override void DoDestroy() {
        base.DoDestroy();

        UIRender.UnregisterGroup(this);
    }

    public override void Create(Rect _Rect) {
        base.Create(_Rect);

        this.SwitchToRequestFromNoneState();
    }

    public override UIEventType SupportEvents {
        get {
            return base.SupportEvents
                | UIEventType.Input
                | UIEventType.TwoFingerTap
                | UIEventType.TwoFingerSwipe
                | UIEventType.Scroll;
        }
    }

    public override void OnProcessEvent(UIEvent _Event) {
        base.OnProcessEvent(_Event);

        // Each event kind added in SupportEvents is passed to UseEvent here.
        if (_Event.Type == UIEventType.Input
            || _Event.Type == UIEventType.TwoFingerTap
            || _Event.Type == UIEventType.TwoFingerSwipe
            || _Event.Type == UIEventType.Scroll) {
            UseEvent(_Event);
        }
    }

    private void ProcessFinishedAction() {
        while (this.m_Finished.Count > 0) {
            this.m_Finished.Pop()();
        }
    }

    private void ProcessCallback() {
        if (this.m_Process != null) {
            if (this.m_Process != null) {
                this.m_Process();
            }
            this.m_Process = null;
        }
    }

    private void SwitchToFadeOutFromRunningState() {
        this.m_State = State.FadeOut;
        this.m_BornTime = Time.time;
    }

    private void SwitchToFadeOutFromFadeInState() {
        this.m_State = State.FadeOut;
        // Maps fade-in progress to the matching point of the fade-out so the alphas do not jump.
        // For example, 0.3 s into the fade-in gives value 0.7, so the fade-out starts at t = 0.7.
        // The background alpha is SmoothStep(0,1,0.6) ≈ 0.648 before and SmoothStep(1,0,0.4) ≈
        // 0.648 after, and the data stays at 0.
        float value = 1f - Mathf.Clamp01((Time.time - this.m_BornTime) / FADE_IN_TIME);
        this.m_BornTime = Time.time - value * FADE_OUT_TIME;
    }

    private void SwitchToFadeInFromFadeOutState() {
        this.m_State = State.FadeIn;

        // Same mirroring in the other direction: fade-out progress p becomes fade-in progress 1 -
        // p.
        float value = 1f - Mathf.Clamp01((Time.time - this.m_BornTime) / FADE_IN_TIME);
        this.m_BornTime = Time.time - value * FADE_OUT_TIME;
    }

    private void SwitchToRunningFromFadeInState() {
        this.m_State = State.Running;
        ProcessCallback();
    }

    private void SwitchToRequestFromNoneState() {
        this.m_State = State.Request;
        // The screenshot arrives asynchronously, and until then the loader stays in Request with
        // no nodes built.
        ScreenshotManager.instance.TakeScreenshot(SwitchToFadeInFromRequestState, false);
    }

    private void SwitchToFadeInFromRequestState(Texture2D _Screenshot) {
        StartCoroutine(SwitchToFadeInFromRequestStateCoroutine(_Screenshot));
    }

    private IEnumerator SwitchToFadeInFromRequestStateCoroutine(Texture2D _Screenshot) {
        // wait one update to make sure this is created
        yield return null;

        // check if instance is still valid
        if (ExtensionUINode.IsNULL(this)) {
            yield break;
        }

        this.m_State = State.FadeIn;

        // A null screenshot leaves m_Back null, which Update skips. If blurring fails, a blank
        // image with a 0.8 alpha mask stands in for the background.
        if (_Screenshot != null) {
            Texture2D blurreTexture = UIUtils.BlurTexture(_Screenshot);
            if (blurreTexture != null) {
                this.m_Back = UITextureImage.Create(this, "background", this.RectInLCS, blurreTexture, UIScaleMode.StretchToFill);
            } else {
                UIStyle style = new UIStyle(UIRender.GetStyle("blank_image"));
                style.StateNormal.ColorMask = new Color(1.0f, 1.0f, 1.0f, 0.8f);
                this.m_Back = UIImage.Create(this, "background", this.RectInLCS, style, false);
            }
            // Starts fully transparent; Update raises the alpha.
            this.m_Back.Color = new Color(0.35f, 0.35f, 0.35f, 0f);
        }

        // Parent of the label, which Update fades separately from the background.
        this.m_Data = UINode.Create(this, "data", new Rect(0f, 0f, 0f, 0f), false);
        this.m_Data.Color = new Color(1f, 1f, 1f, 0f);

        UIStyle textStyle = Account.instance.EnableVipSkin ? UIRender.GetStyle("blurred_loader_text_vip") : UIRender.GetStyle("blurred_loader_text");
        textStyle.ContentOffset.y = 0f;
        this.m_Label = UIText.Create(this.m_Data, "text", this.RectInLCS, this.m_Text, textStyle);

        // Fade-in timing starts once the nodes exist, not when the screenshot was requested.
        this.m_BornTime = Time.time;

        // A DestroyInstance from the Request phase is honoured here. With fade-in progress 0 the
        // mapped fade-out starts at t = 1, so it ends on the next Update.
        if (this.m_DestroyRequested) {
            this.m_DestroyRequested = false;
            this.SwitchToFadeOutFromFadeInState();
        }
    }

    private enum State {
        None,
        Request,
        FadeIn,
        Running,
        FadeOut,
    }
}
