/*
 * Base class for a full-screen splash: a subclass supplies the skin path, and the concrete type
 * comes from AppConfig.SPLASH_TYPE. A single static instance holds a progress value that callers
 * either set directly or tween toward a target over a given time. Removal is either immediate,
 * running the queued callbacks, or "finishing". When finishing, progress first tweens to 1 over
 * REST_TIME, and then DoUpdate calls DestroyInstance again to run the callbacks and remove the
 * node. OnSplashRemoved fires when the node is destroyed, and while shown the splash consumes
 * input, two-finger and scroll events.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

[AddComponentMenu("UI/Windows/Splash")]
public abstract class UISplash : UINode
{
    private const float REST_TIME = 1f;

    public static event Action OnSplashRemoved;

    public static UISplash instance;
    protected float m_Progress;
    /// <summary>
    /// -1 means no tween is running.
    /// </summary>
    protected float m_TargetProgress = -1f;
    protected string m_Message = string.Empty;
    protected float m_Speed;
	protected float m_SlowDownRange;
    protected float m_FinalProgress;

    private bool m_Finishing = false;
    /// <summary>
    /// Callbacks to run when the splash goes away, pushed by DestroyInstance.
    /// </summary>
    private Stack<Action> m_Finished = new Stack<Action>();
    private UISkin m_Skin;
    private UIText m_Label;

	protected abstract string SkinPath {get;}

	public static UISplash Instantiate()
	{
		return Instantiate(string.Empty);
	}

    public static UISplash Instantiate(string _Msg)
    {
        Print.Log("LoginSplash Instantiate");
        // Any existing splash is dropped at once: clearing m_Finishing sends DestroyInstance down
        // the immediate path, which runs its callbacks.
        if (instance.IsNotNULL()) { instance.m_Finishing = false; DestroyInstance(); }

		GameObject cObj = new GameObject("Processing");
        instance = cObj.AddComponent(AppConfig.SPLASH_TYPE) as UISplash;
        instance.m_Progress = 0f;
        instance.Message = _Msg;
        return instance;
    }

    public static void HardRemove()
    {
        if (instance.IsNULL()) { return; }
        Print.Log("Splash HardRemove");
        // Destroys the object immediately, without the finishing tween or the queued callbacks.
        DestroyImmediate(instance.gameObject);
    }

    public static void DestroyInstance(bool _Finishing = false, Action _Finished = null)
    {
        if (instance.IsNULL()) { Print.LogWarning("Trying to remove null Splash"); return; }

        Print.Log("Splash Remove");

        // Only the first call decides whether to finish; while finishing, later calls just add
        // callbacks and restart the tween toward 1.
        if (!instance.m_Finishing)
        {
            instance.m_Finishing = _Finishing;
            instance.m_FinalProgress = 1f;
        }
        if (_Finished != null)
        {
            instance.m_Finished.Push(_Finished);
        }

        if (!instance.m_Finishing)
        {
            // The callbacks run before removal, popped in stack order, so the most recently
            // added runs first.
            UISplash cInstance = instance;
            while (cInstance.m_Finished.Count > 0) { cInstance.m_Finished.Pop()(); }
            cInstance.Remove(-1f);
        }
        else
        {
            // Once progress reaches 1, DoUpdate clears m_Finishing and calls back into this
            // method.
            SetProgressRange(instance.m_FinalProgress, REST_TIME);
        }
    }

    public static void UpdateProgress(float _Progress)
    {
        // A direct value cancels any tween, and it is ignored while finishing so the final tween
        // is not disturbed.
        if (instance.IsNULL() || instance.m_Finishing) { return; }
        instance.m_Progress = _Progress;
        instance.m_TargetProgress = -1f;
    }

	public static void SetProgressRange(float _TargetPhase, float _TargetTime, float _SlowDownRange = -1f)
    {
        if (instance.IsNULL()) { return; }
		instance.m_TargetProgress = _TargetPhase;
		instance.m_SlowDownRange = _SlowDownRange;
        // Speed is in units per second needed to close the gap in _TargetTime; going from 0.4 to 1
        // over 1 s gives 0.6 per second.
        instance.m_Speed = _TargetTime <= 0 ? 0f : Mathf.Abs(_TargetPhase - instance.m_Progress) / _TargetTime;
    }

    /// <summary>
    /// The skin is loaded on first use.
    /// </summary>
    protected UISkin Skin { get { return m_Skin ?? LoadSkin(); } }
    protected string MarkLabel { get { return AppConfig.COMPANY_NAME; } }
    public string Message
    {
        get { return m_Message; }
        set 
        { 
            m_Message = value;
            if (m_Label.IsNotNULL())
            {
                UIStyle cLabelStyle = Skin.GetStyle("splash_label");
                Vector2 cLabelSize = cLabelStyle.CalcSize(m_Message);
                // The label is anchored to the bottom-right corner, 20 from the right and 10 from
                // the bottom, and sized to its text.
                m_Label.Rect = new Rect(RectInLCS.width - 20f - cLabelSize.x, RectInLCS.height - 10f - cLabelSize.y, cLabelSize.x, cLabelSize.y);
                m_Label.Text = m_Message;
            }
        }
    }

    public override UIEventType SupportEvents { get { return base.SupportEvents | UIEventType.Input | UIEventType.TwoFingerTap | UIEventType.TwoFingerSwipe | UIEventType.Scroll; } }

    void Update()
    {
        DoUpdate();
    }

	protected virtual void DoUpdate()
	{
        if (m_TargetProgress >= 0f)
        {
			float cDeltaPhase = m_TargetProgress - m_Progress;
			float cActualSpeed = Mathf.Sign(cDeltaPhase) * m_Speed;
			// Inside the slow-down range the speed scales with the remaining distance; with range
			// 0.2 and 0.1 left it is half of m_Speed.
			if (m_SlowDownRange > 0 && Mathf.Abs(cDeltaPhase) < m_SlowDownRange) {
				cActualSpeed = Mathf.Sign(cDeltaPhase) * Mathf.Lerp(0, m_Speed, Mathf.Abs(cDeltaPhase) / m_SlowDownRange);
			}
            // The clamp bounds stop a step from passing the target: [0, target] when rising and
            // [target, 1] when falling.
            m_Progress = Mathf.Clamp(
                m_Progress + (cActualSpeed) * Time.deltaTime,
                cDeltaPhase < 0f ? m_TargetProgress : 0,
                cDeltaPhase > 0f ? m_TargetProgress : 1f);
            // Reaching the target ends the tween, and when finishing it also triggers the removal.
            if (m_Progress == m_TargetProgress || (m_Finishing && m_Progress == m_FinalProgress))
            {
                m_TargetProgress = -1f;
                if (m_Finishing)
                {
                    m_Finishing = false;
                    DestroyInstance();
                }
            }
        }
    }

	protected override void DoAwake()
	{
		base.DoAwake();
        DontDestroyOnLoad(this);
        ResetHotControlAndFocusControl();

        UIRender.RegisterGroup(this, UICamera.viewPort, UIPriority.Splash);

        CreateView();
	}

    protected override void DoDestroy()
    {
        base.DoDestroy();
        m_Skin = null;
        UIRender.UnregisterGroup(this);

        if (OnSplashRemoved != null)
        {
            OnSplashRemoved();
        }
    }

    public override void OnProcessEvent(UIEvent _Event)
    {
        if (_Event.Type == UIEventType.Input ||
            _Event.Type == UIEventType.TwoFingerTap ||
            _Event.Type == UIEventType.TwoFingerSwipe ||
            _Event.Type == UIEventType.Scroll)
        {
            // Events are used before the base class handles them.
            UseEvent(_Event);
        }
        base.OnProcessEvent(_Event);
    }

	protected virtual void CreateView()
	{
        UIStyle cLabelStyle = Skin.GetStyle("splash_label");
        Vector2 cLabelSize = cLabelStyle.CalcSize(m_Message);
		m_Label = UIText.Create(this, "splash_label", new Rect(RectInLCS.width - 20f - cLabelSize.x, RectInLCS.height - 10f - cLabelSize.y, cLabelSize.x, cLabelSize.y), m_Message, cLabelStyle, false);
	}

    protected virtual UISkin LoadSkin()
    {
        // The skin is loaded from Resources under "Skins/" plus SkinPath and then validated; a
        // missing asset leaves m_Skin null, so the next access tries to load it again.
        if (m_Skin == null) { m_Skin = UnityEngine.Resources.Load("Skins/" + SkinPath, typeof(UISkin)) as UISkin; }

        if (m_Skin != null) { UIRender.ValidateSkin(m_Skin); }

        return m_Skin;
    }
}
