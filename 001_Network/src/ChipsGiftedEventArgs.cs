/*
 * Shows chips gifted by another user as a log row or a modal notification; both have an icon and a
 * message but no button. The message is built from the sender's Nick and the Amount, formatted by
 * Utility.ToDisplayCurrencyString. FromID, Avatar, Level, FromAmount and Comment are stored but
 * not read here.
 */
using System;

using UnityEngine;
using System.Xml.Serialization;

public class ChipsGiftedEventArgs : ServerEventArgs {
	/// <summary>
	/// Public parameterless constructor for XmlSerializer.
	/// </summary>
	public ChipsGiftedEventArgs() {
	}

	public ChipsGiftedEventArgs(
		bool _Offline,
		DateTime _Date,
		ulong _EventID,
		String _Nick,
		ulong _FromID,
		long _Amount,
		String _Comment,
		String _Avatar,
		Int32 _Level,
		long _FromAmount
		) : base(_Offline, _Date, _EventID) {
		Nick = _Nick;
		FromID = _FromID;
		Amount = _Amount;
		Comment = _Comment;
		Avatar = _Avatar;
		Level = _Level;
		FromAmount = _FromAmount;
	}

	[XmlIgnore]
	public override ServerEventType Type {
		get {
			return ServerEventType.Chips;
		}
	}

	public String Nick {
		get;
		set;
	}

	public ulong FromID {
		get;
		set;
	}

	public long Amount {
		get;
		set;
	}

	public String Comment {
		get;
		set;
	}

	public String Avatar {
		get;
		set;
	}

	public Int32 Level {
		get;
		set;
	}

	public long FromAmount {
		get;
		set;
	}

	public override UINode CreateView(
		UINode _Group,
		Rect _Rect,
		UIContentStyle _Style
		) {
		// DeleteEvent runs before either form is built.
		DeleteEvent();
		// Both branches pass IconContentStyle and only two callbacks, so there is no control area
		// to fill.
		if (_Style == UIContentStyle.Log) {
			return NotificationManager.instance.CreateLogNotification(
				_Group,
				_Rect,
				UINotificationUtility.IconContentStyle,
				Date,
				CreateIcon,
				CreateContent
				);
		} else {
			return NotificationManager.instance.CreateModalNotificaiton(
				UINotificationUtility.IconContentStyle,
				CreateIcon,
				CreateContent
				);
		}
	}

	/// <summary>
	/// The icon style comes from UIRender.GetStyle rather than from AtlasManager.
	/// </summary>
	void CreateIcon(UINotification _Notification) {
		if (_Notification.HasIcon) {
			UINotificationUtility.CreateIcon(
				_Notification,
				UIRender.GetStyle("dialog_chips_received_icon")
				);
		}
	}

	void CreateContent(UINotification _Notification) {
		if (_Notification.HasContent) {
			UINotificationUtility.CreateMessage(
				_Notification,
				Language.Format("NOTIFICATION_GIFT_USER", Nick),
				Language.Format("NOTIFICATION_MESSAGE_CHIPS_COUNT", Utility.ToDisplayCurrencyString(Amount))
				);
		}
	}
}
