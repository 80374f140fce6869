/*
 * Turns a server event that credits VIP, bought or as a bonus, into a log row or a dialog.
 * CreateView chooses the form from the style. The log form gives NotificationManager the
 * CreateIcon, CreateContent and CreateControl callbacks. The dialog form is assembled from the
 * Dialog* properties. Texts and icons are switched on Reason when they are read, and the button in
 * both forms opens the VIP page of the store.
 */
using System;

using UnityEngine;
using System.Xml.Serialization;

public class BoughtVipEventArgs : ServerEventArgs {
	/// <summary>
	/// XmlSerializer needs this public parameterless constructor to rebuild the event.
	/// </summary>
	public BoughtVipEventArgs() {
	}

	public BoughtVipEventArgs(
		bool _Offline,
		System.DateTime _Date,
		ulong _EventID,
		long _Amount,
		string _Comment,
		TranscationReason _Reason
		) : base(_Offline, _Date, _EventID) {
		Amount = _Amount;
		Comment = _Comment;
		Reason = _Reason;
	}

	/// <summary>
	/// Excluded from XML because each instance reports the same value.
	/// </summary>
	[XmlIgnore]
	public override ServerEventType Type {
		get {
			return ServerEventType.Other;
		}
	}

	public long Amount {
		get;
		set;
	}

	public string Comment {
		get;
		set;
	}

	public TranscationReason Reason {
		get;
		set;
	}

	/// <summary>
	/// A PURCHASE of 30 formats NOTIFICATION_PURCHASE_VIP_VALUE with 30; both bonus reasons share
	/// NOTIFICATION_BONUS_VIP_VALUE, and other reasons give an empty title.
	/// </summary>
	string Title {
		get {
			switch (Reason) {
			case TranscationReason.PURCHASE:
				return Language.Format("NOTIFICATION_PURCHASE_VIP_VALUE", Amount);
			case TranscationReason.PURCHASE_BONUS:
			case TranscationReason.CASINO_BONUS:
				return Language.Format("NOTIFICATION_BONUS_VIP_VALUE", Amount);
			default:
				return string.Empty;
			}
		}
	}

	string Text {
		get {
			switch (Reason) {
			case TranscationReason.PURCHASE:
				return Language.Get("NOTIFICATION_PURCHASE");
			case TranscationReason.CASINO_BONUS:
				return string.Empty;
			case TranscationReason.PURCHASE_BONUS:
				return Language.Get("NOTIFICATION_BOX_BONUS_FOR_BOUGHT_VIP");
			default:
				return string.Empty;
			}
		}
	}

	string DialogTitle {
		get {
			switch (Reason) {
			case TranscationReason.PURCHASE:
				return Language.Get("NOTIFICATION_PURCHASE").ToUpperInvariant();
			case TranscationReason.PURCHASE_BONUS:
			case TranscationReason.CASINO_BONUS:
				return Language.Get("NOTIFICATION_BONUS").ToUpperInvariant();
			default:
				return string.Empty;
			}
		}
	}

	/// <summary>
	/// CASINO_BONUS leaves the dialog subtitle empty while keeping the bonus title and icon.
	/// </summary>
	string DialogText {
		get {
			switch (Reason) {
			case TranscationReason.PURCHASE:
				return Language.Get("NOTIFICATION_PURCHASE_VIP").ToUpperInvariant();
			case TranscationReason.CASINO_BONUS:
				return string.Empty;
			case TranscationReason.PURCHASE_BONUS:
				return Language.Get("NOTIFICATION_BONUS_VIP").ToUpperInvariant();
			default:
				return string.Empty;
			}
		}
	}

	string ButtonText {
		get {
			return Language.Get("MORE_VIP").ToUpperInvariant();
		}
	}

	UIStyle IconStyle {
		get {
			switch (Reason) {
			case TranscationReason.PURCHASE:
				return AtlasManager.instance.PrefetchNotificationIcon("notification_purchase_vip");
			case TranscationReason.PURCHASE_BONUS:
			case TranscationReason.CASINO_BONUS:
				return AtlasManager.instance.PrefetchNotificationIcon("notification_bonus_vip");
			default:
				return UIStyle.none;
			}
		}
	}

	/// <summary>
	/// Passes false to PrefetchNotificationIcon for the same image names that IconStyle fetches
	/// with the default argument.
	/// </summary>
	UIStyle DialogIconStyle {
		get {
			switch (Reason) {
			case TranscationReason.PURCHASE:
				return AtlasManager.instance.PrefetchNotificationIcon("notification_purchase_vip", false);
			case TranscationReason.PURCHASE_BONUS:
			case TranscationReason.CASINO_BONUS:
				return AtlasManager.instance.PrefetchNotificationIcon("notification_bonus_vip", false);
			default:
				return UIStyle.none;
			}
		}
	}

	/// <summary>
	/// Red only for CASINO_BONUS, yellow for every other reason.
	/// </summary>
	UIDialogNotificationContent.BannerColor BannerColor {
		get {
			if (Reason == TranscationReason.CASINO_BONUS) {
				return UIDialogNotificationContent.BannerColor.Red;
			}
			return UIDialogNotificationContent.BannerColor.Yellow;
		}
	}

	public override UINode CreateView(
		UINode _Group,
		Rect _Rect,
		UIContentStyle _Style
		) {
		// DeleteEvent is called before the view is chosen or built.
		DeleteEvent();
		if (_Style == UIContentStyle.Log) {
			return NotificationManager.instance.CreateLogNotification(
				_Group,
				_Rect,
				UINotificationUtility.IconContentControlStyle,
				Date,
				CreateIcon,
				CreateContent,
				CreateControl
				);
		} else {
			// Built like the gold dialog, but the second text uses NOTIFICATION_VIP_TEXT and the
			// show callback plays GotChips.
			return UIDialogNotification.Instantiate(
				BannerColor,
				DialogTitle,
				DialogText,
				UIDialogNotificationContent.CreateInnerFrame(
					DialogIconStyle
					),
				UIDialogNotificationContent.CreateTexts(
					Title,
					Language.Format(
						"NOTIFICATION_VIP_TEXT",
						ButtonText
						),
					Reason == TranscationReason.CASINO_BONUS ||
					Reason == TranscationReason.PURCHASE_BONUS
					),
				_Close => new UIContentButton[] {
					new UIContentButton() {
						Text = ButtonText,
						Delegate = MoreVip,
						Type = UIContentButton.ButtonType.PositiveRadial
					}
				},
				UIDialog.BehaviourType.HideIfHidden,
				() => SoundManager.instance.PlaySfx2D("GotChips"),
				null,
				null,
				null,
				null
				);
		}
	}

	/// <summary>
	/// The HasIcon check skips the icon when the style has no icon area.
	/// </summary>
	void CreateIcon(UINotification _Notification) {
		if (_Notification.HasIcon) {
			UINotificationUtility.CreateIcon(
				_Notification,
				IconStyle
				);
		}
	}

	void CreateContent(UINotification _Notification) {
		if (_Notification.HasContent) {
			UINotificationUtility.CreateMessage(
				_Notification,
				Title,
				Text
				);
		}
	}

	void CreateControl(UINotification _Notification) {
		if (_Notification.HasControl) {
			UINotificationUtility.CreateButton(
				_Notification,
				ButtonText,
				MoreVip,
				UINotificationUtility.ButtonBehaviour.ActivePermanently
				);
		}
	}

	void MoreVip() {
		MenuStore.Instantiate(
			UIStore.PageType.Vip,
			null
			);
	}
}
