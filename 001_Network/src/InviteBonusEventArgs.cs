/*
 * Represents a server chip-bonus event whose views send the player to the friends invite page.
 * CreateView first deletes the event. It then either builds a log notification by giving three
 * slot callbacks to NotificationManager, or opens a dialog with a friend icon, the formatted
 * amount and one button. Both the log button and the dialog button call InviteMore.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

public class InviteBonusEventArgs : ServerEventArgs
{
	public InviteBonusEventArgs()
	{
	}
	public InviteBonusEventArgs(bool _Offline, DateTime _Date, ulong _EventID, long _Amount, string _Comment) : base(_Offline, _Date, _EventID)
	{
		this.Amount = _Amount;
		this.Comment = _Comment;
	}
	/// <summary>
	/// Computed rather than stored, so it is kept out of XML serialization; every instance reports
	/// the Chips event type.
	/// </summary>
	[XmlIgnore]
	public override ServerEventType Type
	{
		get
		{
			return ServerEventType.Chips;
		}
	}
	public long Amount
	{
		get;
		set;
	}
	public string Comment
	{
		get;
		set;
	}
	/// <summary>
	/// Inserts the amount, formatted by the currency display helper, into a localized template;
	/// both the dialog and the log message use it.
	/// </summary>
	private string Title
	{
		get
		{
			return Language.Format("NOTIFICATION_BONUS_CHIPS_VALUE", new object[]
			{
				Utility.ToDisplayCurrencyString(this.Amount, false, false, true, true)
			});
		}
	}
	private string ButtonText
	{
		get
		{
			return Language.Get("NOTIFICATION_BOX_INVITE_MORE", false, null).ToUpperInvariant();
		}
	}
	public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style)
	{
		// Deletion runs before the style check, so it happens on both the log path and the dialog
		// path.
		this.DeleteEvent(null);
		if (_Style == UIContentStyle.Log)
		{
			return NotificationManager.instance.CreateLogNotification(_Group, _Rect, UINotificationUtility.IconContentControlStyle, this.Date, new Action<UINotification>[]
			{
				new Action<UINotification>(this.CreateIcon),
				new Action<UINotification>(this.CreateContent),
				new Action<UINotification>(this.CreateControl)
			});
		}
		// Any style other than Log gets this dialog; the button factory ignores the close action
		// it receives.
		return UIDialogNotification.Instantiate(UIDialogNotificationContent.BannerColor.Red, Language.Get("NOTIFICATION_CONGRATULATIONS", false, null).ToUpperInvariant(), Language.Get("NOTIFICATION_FRIEND", false, null).ToUpperInvariant(), UIDialogNotificationContent.CreateInnerFrame(AtlasManager.instance.PrefetchNotificationIcon("notification_friend", false), false, null, null), UIDialogNotificationContent.CreateTexts(this.Title, Language.Format("NOTIFICATION_INVITE_TEXT", new object[]
		{
			this.ButtonText
		}), true), (Action _Close) => new UIContentButton[]
		{
			new UIContentButton
			{
				Text = this.ButtonText,
				Delegate = delegate
				{
					this.InviteMore();
				},
				Type = UIContentButton.ButtonType.PositiveRadial
			}
		}, UIDialog.BehaviourType.HideIfHidden, delegate
		{
			SoundManager.instance.PlaySfx2D("GotChips", -1f);
		}, null, null, null, null);
	}
	/// <summary>
	/// Each slot callback fills its part only when the notification has that slot.
	/// </summary>
	private void CreateIcon(UINotification _Notification)
	{
		if (_Notification.HasIcon)
		{
			UINotificationUtility.CreateIcon(_Notification, AtlasManager.instance.PrefetchNotificationIcon("notification_friend", true));
		}
	}
	private void CreateContent(UINotification _Notification)
	{
		if (_Notification.HasContent)
		{
			UINotificationUtility.CreateMessage(_Notification, this.Title, new string[]
			{
				Language.Get("NOTIFICATION_BOX_BOUNS_INVITE", false, null)
			});
		}
	}
	private void CreateControl(UINotification _Notification)
	{
		if (_Notification.HasControl)
		{
			UINotificationUtility.CreateButton(_Notification, this.ButtonText, delegate
			{
				this.InviteMore();
			}, UINotificationUtility.ButtonBehaviour.ActivePermanently);
		}
	}
	private void InviteMore()
	{
		MenuFriends.Instantiate(UIFriends.PageType.Invite, null, false);
	}
}
