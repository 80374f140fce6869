/*
 * Represents a non-loggable notice that a video or task offer finished and a reward is pending.
 * Only the Modal style yields a view, built from an icon callback and a message callback. Every
 * other style returns null, and this event never calls DeleteEvent.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

public class OfferCompleteEventArgs : ServerEventArgs
{
	public OfferCompleteEventArgs() : base(false)
	{
	}
	public OfferCompleteEventArgs(bool _IsVideo) : base(false)
	{
		this.IsVideo = _IsVideo;
	}
	[XmlIgnore]
	public override ServerEventType Type
	{
		get
		{
			return ServerEventType.NotLoggable;
		}
	}
	/// <summary>
	/// Private, so XmlSerializer does not write it; instances built with the parameterless
	/// constructor report false and show the task-offer text.
	/// </summary>
	private bool IsVideo
	{
		get;
		set;
	}
	public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style)
	{
		if (_Style == UIContentStyle.Modal)
		{
			return NotificationManager.instance.CreateModalNotificaiton(UINotificationUtility.IconContentStyle, new Action<UINotification>[]
			{
				new Action<UINotification>(this.CreateIcon),
				new Action<UINotification>(this.CreateContent)
			});
		}
		return null;
	}
	private void CreateIcon(UINotification _Notification)
	{
		if (_Notification.HasIcon)
		{
			UINotificationUtility.CreateIcon(_Notification, UIRender.GetStyle("notification_video_offer"));
		}
	}
	private void CreateContent(UINotification _Notification)
	{
		if (_Notification.HasContent)
		{
			UINotificationUtility.CreateMessage(_Notification, this.IsVideo ? Language.Get("NOTIFICATION_VIDEO_OFFER_COMPLETE", false, null) : Language.Get("NOTIFICATION_TASK_OFFER_COMPLETE", false, null), new string[]
			{
				Language.Get("NOTIFICATION_WAIT_FOR_REWARD", false, null)
			});
		}
	}
}
