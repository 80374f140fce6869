using System;
using UnityEngine;

/// <summary>
/// A notification that pops in at the top of the screen (NotificationManager queues it and calls
/// Notify when the previous one is gone). Its width and height grow with the content between the
/// minimum and maximum sizes; it slides down, stays its lifetime (a tap on the control or Close
/// ends it sooner), slides up and removes itself.
/// </summary>
public class UINotificationModal : UINotification
{
	#region Constants

	private const float PADDING = 12f;
	private const float CONTROL_HEIGHT = 56f;
	private const float SLIDE_TIME = 0.3f;

	#endregion

	#region Fields

	private UISize m_MinSize;
	private UISize m_MaxSize;
	private float m_LifeTime;
	private float m_ShownTime;
	private bool m_Shown;
	private bool m_Closing;
	private float m_Progress;

	#endregion

	#region Static

	public static UINotificationModal Create(NotificationManager _Manager, UISize _MinSize, UISize _MaxSize, NotificationStyle _Style, float _LifeTime, params Action<UINotification>[] _Modificators)
	{
		UINotificationModal node = UITools.CreateObject<UINotificationModal>(_Manager, "notification_modal");
		node.Create(_MinSize, _MaxSize, _Style, _LifeTime, _Modificators);
		return node;
	}

	#endregion

	#region Properties

	public override UIStyle TitleStyle { get { return UIRender.GetStyle("notification_title"); } }
	public override UIStyle TextStyle { get { return UIRender.GetStyle("notification_text"); } }
	public override UIStyle ButtonAcceptStyle { get { return UIContentButton.ButtonType.Positive.ToStyle(); } }
	public override UIStyle ButtonDeclineStyle { get { return UIContentButton.ButtonType.Attention.ToStyle(); } }
	public override UIStyle ButtonDisabledStyle { get { return UIContentButton.ButtonType.Disabled.ToStyle(); } }

	/// <summary>Seconds the notification stays once in.</summary>
	public float LifeTime
	{
		get { return m_LifeTime; }
		set { m_LifeTime = value; }
	}

	/// <summary>The icon's rect in the icon container.</summary>
	public override Rect IconRect { get { return new Rect(0f, 0f, IconSize, IconSize); } }

	/// <summary>The content's rect in the content container.</summary>
	public override Rect ContentRect { get { return new Rect(0f, 0f, ContentContainerRect.width, ContentContainerRect.height); } }

	/// <summary>The control's rect in the control container.</summary>
	public override Rect ControlRect { get { return new Rect(0f, 0f, ControlContainerRect.width, ControlContainerRect.height); } }

	protected override Rect IconContainerRect
	{
		get { return new Rect(PADDING, PADDING, IconSize, IconSize); }
	}

	protected override Rect ContentContainerRect
	{
		get
		{
			float x = HasIcon ? IconSize + PADDING * 2f : PADDING;
			float bottom = HasControl ? CONTROL_HEIGHT + PADDING : 0f;
			return new Rect(x, PADDING, Mathf.Max(0f, RectInLCS.width - x - PADDING), Mathf.Max(0f, RectInLCS.height - PADDING * 2f - bottom));
		}
	}

	protected override Rect ControlContainerRect
	{
		get
		{
			float x = HasIcon ? IconSize + PADDING * 2f : PADDING;
			return new Rect(x, RectInLCS.height - CONTROL_HEIGHT - PADDING, Mathf.Max(0f, RectInLCS.width - x - PADDING), CONTROL_HEIGHT);
		}
	}

	private float IconSize
	{
		get { return Mathf.Max(0f, m_MinSize.height - PADDING * 2f); }
	}

	#endregion

	#region Methods

	/// <summary>Slides the notification in; the lifetime runs from then.</summary>
	public override void Notify()
	{
		m_Shown = true;
		m_Closing = false;
		m_ShownTime = Time.time;
		gameObject.SetActive(true);
	}

	/// <summary>Slides the notification out; it removes itself at the end.</summary>
	public override void Close()
	{
		if (!m_Shown)
		{
			Remove();
			return;
		}
		m_Closing = true;
	}

	private void Create(UISize _MinSize, UISize _MaxSize, NotificationStyle _Style, float _LifeTime, Action<UINotification>[] _Modificators)
	{
		m_MinSize = _MinSize;
		m_MaxSize = _MaxSize;
		m_LifeTime = _LifeTime;

		// Built at the largest size, then shrunk to what the content needs.
		Create(new Rect((UICamera.width - _MaxSize.width) / 2f, -_MaxSize.height, _MaxSize.width, _MaxSize.height));
		ApplyStyle(_Style);
		CreateIconContainer();
		CreateContentContainer();
		CreateControlContainer();
		ApplyModificators(_Modificators ?? new Action<UINotification>[0]);
		FitToContent();

		// Hidden in the queue until Notify.
		gameObject.SetActive(false);
	}

	private void FitToContent()
	{
		float contentHeight = ContentContainer.IsNotNULL() ? UINotificationUtility.GetTotalHeight(ContentContainer, 0f) : 0f;
		float needed = contentHeight + PADDING * 2f + (HasControl ? CONTROL_HEIGHT + PADDING : 0f);
		float height = Mathf.Clamp(needed, m_MinSize.height, m_MaxSize.height);
		float width = m_MaxSize.width;
		Rect = new Rect((UICamera.width - width) / 2f, -height, width, height);
		if (ControlContainer.IsNotNULL())
			ControlContainer.Rect = ControlContainerRect;
	}

	private void Update()
	{
		if (!m_Shown)
			return;

		if (!m_Closing && Time.time - m_ShownTime >= SLIDE_TIME + m_LifeTime)
			m_Closing = true;

		m_Progress = Mathf.Clamp01(m_Progress + (m_Closing ? -Time.deltaTime : Time.deltaTime) / SLIDE_TIME);
		Rect rect = Rect;
		rect.y = Mathf.Lerp(-rect.height, 0f, m_Progress);
		Rect = rect;

		if (m_Closing && m_Progress <= 0f)
			Remove();
	}

	#endregion
}
