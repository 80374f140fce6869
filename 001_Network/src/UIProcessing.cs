/*
 * Shows a full-screen blocking loader with a message, kept as one shared instance that survives
 * scene loads. Calls nest: each Instantiate pushes its message onto a stack and each
 * DestroyInstance pops one. The view is removed only when the stack is empty, so every Instantiate
 * needs a matching DestroyInstance. While it is shown it consumes input, two-finger and scroll
 * events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("UI/Windows/Processing")]
public class UIProcessing : UINode
{
    public static UIProcessing instance;


	private UILoader m_Loader;
    private Stack<string> m_MsgList = new Stack<string>();

	public static UIProcessing Instantiate()
	{
		return Instantiate(string.Empty);
	}

    public static UIProcessing Instantiate( string _Message )
    {
        Print.Log("UIProcessing::Instantiate");
        if (instance.IsNULL())
        {
            // The object is created only when no instance exists; later calls reuse it and push
            // another message.
            instance = Utility.CreateObject<UIProcessing>(null, "Processing");
        }
        instance.PushMsg(_Message);
        return instance;
    }

    public static void DestroyInstance()
    {
        Print.Log("UIProcessing::Remove");
        if (instance.IsNULL()) { Print.LogWarning("Trying to remove null UIProcessing"); }
        if (instance.IsNotNULL())
        {
            instance.PopMsg();
            if (instance.m_MsgList.Count == 0)
            {
                instance.Remove(-1f);
            }
        }
    }

	protected override void DoAwake()
	{
		base.DoAwake();
        UIRender.RegisterGroup(this, UICamera.viewPort, UIPriority.Processing);
        DontDestroyOnLoad(this);
        ResetHotControlAndFocusControl();
		CreateView();
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
        UIRender.UnregisterGroup(this);
        // Input capture held in HotControl is cleared as the blocker goes away.
        UIRender.HotControl = 0;
	}

    public override UIEventType SupportEvents { get { return base.SupportEvents | UIEventType.Input | UIEventType.TwoFingerTap | UIEventType.TwoFingerSwipe | UIEventType.Scroll; } }
    public override void OnProcessEvent(UIEvent _Event)
    {
        base.OnProcessEvent(_Event);

        // These event types are used here rather than passed on, which is what blocks the screen
        // beneath.
        if (_Event.Type == UIEventType.Input ||
            _Event.Type == UIEventType.TwoFingerTap ||
            _Event.Type == UIEventType.TwoFingerSwipe ||
            _Event.Type == UIEventType.Scroll)
        {
            UseEvent(_Event);
        }
    }
    
	private void CreateView()
	{
        UIBlackScreen.Create(this, "background", RectInLCS);

        m_Loader = UILoader.Create(this, "loader", RectInLCS, string.Empty, null, null, 0f);
	}

    private void PushMsg(string _Message)
    {
        // The loader always shows the most recently pushed message.
        m_MsgList.Push(_Message);
        if (m_Loader.IsNotNULL()) { m_Loader.Text = _Message; }
    }

    private void PopMsg()
    {
        if (!IsEmpty)
        {
            m_Loader.Text = m_MsgList.Pop();
        }
        else
        {
            m_Loader.Text = string.Empty;
        }
    }
}
