using System;
using UnityEngine;

/// <summary>
/// A notification as an entry of the event log (UIEventsList): it fills the rect the list gives,
/// with the icon square on the left, the content in the middle, the date of the event above the
/// content's right edge and the control (buttons) on the right. It is shown at once and stays
/// until the list drops it; Close removes it.
/// </summary>
public class UINotificationLog : UINotification
{
	#region Constants

	private const float PADDING = 10f;
	private const float CONTROL_WIDTH = 150f;
	private const float DATE_HEIGHT = 24f;

	#endregion

	#region Fields

	private DateTime m_Date;

	#endregion

	#region Static

	public static UINotificationLog Create(UINode _Group, Rect _Rect, DateTime _Date, NotificationStyle _Style, params Action<UINotification>[] _Modificators)
	{
		UINotificationLog node = UITools.CreateObject<UINotificationLog>(_Group, "notification_log");
		node.Create(_Rect, _Date, _Style, _Modificators);
		return node;
	}

	#endregion

	#region Properties

	/// <summary>When the event happened.</summary>
	public DateTime Date
	{
		get { return m_Date; }
	}

	public override UIStyle TitleStyle { get { return UIRender.GetStyle("notification_title"); } }
	public override UIStyle TextStyle { get { return UIRender.GetStyle("notification_text"); } }
	public override UIStyle ButtonAcceptStyle { get { return UIContentButton.ButtonType.Positive.ToStyle(); } }
	public override UIStyle ButtonDeclineStyle { get { return UIContentButton.ButtonType.Attention.ToStyle(); } }
	public override UIStyle ButtonDisabledStyle { get { return UIContentButton.ButtonType.Disabled.ToStyle(); } }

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
			float right = HasControl ? CONTROL_WIDTH + PADDING * 2f : PADDING;
			return new Rect(x, PADDING + DATE_HEIGHT, Mathf.Max(0f, RectInLCS.width - x - right), Mathf.Max(0f, RectInLCS.height - PADDING * 2f - DATE_HEIGHT));
		}
	}

	protected override Rect ControlContainerRect
	{
		get
		{
			float height = Mathf.Min(60f, RectInLCS.height - PADDING * 2f);
			return new Rect(RectInLCS.width - CONTROL_WIDTH - PADDING, (RectInLCS.height - height) / 2f, CONTROL_WIDTH, height);
		}
	}

	private float IconSize
	{
		get { return Mathf.Max(0f, RectInLCS.height - PADDING * 2f); }
	}

	#endregion

	#region Methods

	public override void Close()
	{
		Remove();
	}

	private void Create(Rect _Rect, DateTime _Date, NotificationStyle _Style, Action<UINotification>[] _Modificators)
	{
		Create(_Rect);
		m_Date = _Date;
		ApplyStyle(_Style);
		CreateIconContainer();
		CreateContentContainer();
		CreateControlContainer();

		Rect content = ContentContainerRect;
		UIText.Create(this, "date", new Rect(content.x, PADDING, content.width, DATE_HEIGHT),
			m_Date.ToLocalTime().ToString("g"), UIRender.GetStyle("notification_text"), false);

		ApplyModificators(_Modificators ?? new Action<UINotification>[0]);
	}

	#endregion
}
