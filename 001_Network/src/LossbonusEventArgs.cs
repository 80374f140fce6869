/*
 * Represents a server chip-bonus event whose views lead to the store's chips page. CreateView
 * deletes the event, then returns either a log notification assembled from three slot callbacks or
 * a dialog. The dialog has a chips-box icon, no subtitle, the formatted amount and one button.
 * Every button route ends in MoreChips.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

public class LossbonusEventArgs : ServerEventArgs
{
	public LossbonusEventArgs()
	{
	}
	public LossbonusEventArgs(bool _Offline, DateTime _Date, ulong _EventID, long _Amount, string _Comment) : base(_Offline, _Date, _EventID)
	{
		this.Amount = _Amount;
		this.Comment = _Comment;
	}
	/// <summary>
	/// Kept out of XML serialization because it is fixed: always the Chips event type.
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
	/// Formats the long amount with the currency display helper into the shared bonus title
	/// template.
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
			return Language.Get("MORE_CHIPS", false, null).ToUpperInvariant();
		}
	}
	public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style)
	{
		// Runs before the style branch, so both views delete the event.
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
		// The null argument leaves the dialog without a subtitle; the button factory's close
		// action is unused.
		return UIDialogNotification.Instantiate(UIDialogNotificationContent.BannerColor.Red, Language.Get("NOTIFICATION_BONUS", false, null).ToUpperInvariant(), null, UIDialogNotificationContent.CreateInnerFrame(AtlasManager.instance.PrefetchNotificationIcon("notification_chips_box", false), false, null, null), UIDialogNotificationContent.CreateTexts(this.Title, Language.Format("NOTIFICATION_CHIPS_TEXT", new object[]
		{
			this.ButtonText
		}), true), (Action _Close) => new UIContentButton[]
		{
			new UIContentButton
			{
				Text = this.ButtonText,
				Delegate = delegate
				{
					this.MoreChips();
				},
				Type = UIContentButton.ButtonType.PositiveRadial
			}
		}, UIDialog.BehaviourType.HideIfHidden, delegate
		{
			SoundManager.instance.PlaySfx2D("GotChips", -1f);
		}, null, null, null, null);
	}
	private void CreateIcon(UINotification _Notification)
	{
		if (_Notification.HasIcon)
		{
			// Adds the prefetched chips-box icon only when the notification has an icon slot.
			UINotificationUtility.CreateIcon(_Notification, AtlasManager.instance.PrefetchNotificationIcon("notification_chips_box", true));
		}
	}
	private void CreateContent(UINotification _Notification)
	{
		if (_Notification.HasContent)
		{
			UINotificationUtility.CreateMessage(_Notification, this.Title, new string[]
			{
				Language.Get("NOTIFICATION_BOX_BONUS_FROM_CASION", false, null)
			});
		}
	}
	private void CreateControl(UINotification _Notification)
	{
		if (_Notification.HasControl)
		{
			UINotificationUtility.CreateButton(_Notification, this.ButtonText, delegate
			{
				this.MoreChips();
			}, UINotificationUtility.ButtonBehaviour.ActivePermanently);
		}
	}
	/// <summary>
	/// Records the click under the store button statistic before the store opens on its Chips page.
	/// </summary>
	private void MoreChips()
	{
		StatisticManager.LogUIButtonClick("transaction_store_button", null);
		MenuStore.Instantiate(UIStore.PageType.Chips, null, null, false);
	}
}
