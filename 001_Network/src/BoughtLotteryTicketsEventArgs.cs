/*
 * Turns a server event that credits lottery tickets, bought or as a bonus, into a log row or a
 * dialog. It has the same shape as the other purchase events. Its button label, button action and
 * log layout depend on RemoteConfig.LotteryUnavailable and on IsStoreAvailable. These flags are
 * read each time a property is evaluated, so the view follows the configuration in force when it
 * is built.
 */
using System;

using UnityEngine;
using System.Xml.Serialization;

public class BoughtLotteryTicketsEventArgs : ServerEventArgs {
	/// <summary>
	/// Public and empty so XmlSerializer can create the event before it fills the properties.
	/// </summary>
	public BoughtLotteryTicketsEventArgs() {
	}

	public BoughtLotteryTicketsEventArgs(
		bool _Offline,
		DateTime _Date,
		ulong _EventID,
		long _Amount,
		String _Comment,
		TranscationReason _Reason
		) : base(_Offline, _Date, _EventID) {
		Amount = _Amount;
		Comment = _Comment;
		Reason = _Reason;
	}

	/// <summary>
	/// Left out of the XML because the class fixes the value.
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

	public String Comment {
		get;
		set;
	}

	public TranscationReason Reason {
		get;
		set;
	}

	/// <summary>
	/// True only when the lottery is not switched off and the store supports its other page; with
	/// LotteryUnavailable true this is false whatever SupportStoreOther says.
	/// </summary>
	bool IsStoreAvailable {
		get {
			return !RemoteConfig.LotteryUnavailable &&
				RemoteConfig.SupportStoreOther;
		}
	}

	/// <summary>
	/// Amount goes into the count format; a CASINO_BONUS of 3 formats
	/// NOTIFICATION_BOX_COUNT_FREE_LOTTERY_TICKETS with 3. Other reasons give an empty title.
	/// </summary>
	String Title {
		get {
			switch (Reason) {
			case TranscationReason.PURCHASE:
				return Language.Format("NOTIFICATION_BOX_COUNT_LOTTERY_TICKETS", Amount);
			case TranscationReason.PURCHASE_BONUS:
			case TranscationReason.CASINO_BONUS:
				return Language.Format("NOTIFICATION_BOX_COUNT_FREE_LOTTERY_TICKETS", Amount);
			default:
				return String.Empty;
			}
		}
	}

	String Text {
		get {
			switch (Reason) {
			case TranscationReason.PURCHASE:
				return Language.Get("NOTIFICATION_PURCHASE");
			case TranscationReason.CASINO_BONUS:
				return String.Empty;
			case TranscationReason.PURCHASE_BONUS:
				return Language.Get("NOTIFICATION_BOX_BONUS_FOR_BOUGHT_TICKETS");
			default:
				return String.Empty;
			}
		}
	}

	String DialogTitle {
		get {
			switch (Reason) {
			case TranscationReason.PURCHASE:
				return Language.Get("NOTIFICATION_PURCHASE").ToUpperInvariant();
			case TranscationReason.PURCHASE_BONUS:
			case TranscationReason.CASINO_BONUS:
				return Language.Get("NOTIFICATION_BONUS").ToUpperInvariant();
			default:
				return String.Empty;
			}
		}
	}

	String DialogText {
		get {
			switch (Reason) {
			case TranscationReason.PURCHASE:
				return Language.Get("NOTIFICATION_PURCHASE_TICKETS").ToUpperInvariant();
			case TranscationReason.CASINO_BONUS:
				return String.Empty;
			case TranscationReason.PURCHASE_BONUS:
				return Language.Get("NOTIFICATION_BONUS_TICKETS").ToUpperInvariant();
			default:
				return String.Empty;
			}
		}
	}

	/// <summary>
	/// Checks run in this order: an available store gives the more-tickets label, a switched-off
	/// lottery gives more-chips, and anything else gives the withdraw label. LotteryUnavailable
	/// true already makes IsStoreAvailable false, so the second check only catches that case.
	/// </summary>
	String ButtonText {
		get {
			if (IsStoreAvailable) {
				return Language.Get("MORE_LOTTERY_TICKETS").ToUpperInvariant();
			}
			if (RemoteConfig.LotteryUnavailable) {
				return Language.Get("MORE_CHIPS").ToUpperInvariant();
			}
			return Language.Get("WITHDRAW_TICKETS").ToUpperInvariant();
		}
	}

	UIStyle IconStyle {
		get {
			switch (Reason) {
			case TranscationReason.PURCHASE:
				return AtlasManager.instance.PrefetchNotificationIcon("notification_purchase_tickets");
			case TranscationReason.PURCHASE_BONUS:
			case TranscationReason.CASINO_BONUS:
				return AtlasManager.instance.PrefetchNotificationIcon("notification_bonus_tickets");
			default:
				return UIStyle.none;
			}
		}
	}

	UIStyle DialogIconStyle {
		get {
			switch (Reason) {
			case TranscationReason.PURCHASE:
				return AtlasManager.instance.PrefetchNotificationIcon("notification_purchase_tickets", false);
			case TranscationReason.PURCHASE_BONUS:
			case TranscationReason.CASINO_BONUS:
				return AtlasManager.instance.PrefetchNotificationIcon("notification_bonus_tickets", false);
			default:
				return UIStyle.none;
			}
		}
	}

	/// <summary>
	/// Non-casino reasons use magenta here, where the gold and VIP events use yellow.
	/// </summary>
	UIDialogNotificationContent.BannerColor BannerColor {
		get {
			if (Reason == TranscationReason.CASINO_BONUS) {
				return UIDialogNotificationContent.BannerColor.Red;
			}
			return UIDialogNotificationContent.BannerColor.Magenta;
		}
	}

	public override UINode CreateView(
		UINode _Group,
		Rect _Rect,
		UIContentStyle _Style
		) {
		// DeleteEvent runs first, before either form is built.
		DeleteEvent();
		// The log row gets a control area only when the store is available or the lottery is off,
		// which are the cases where MoreTickets opens a page. Otherwise IconContentStyle leaves
		// the area out, and CreateControl's HasControl check skips the button.
		if (_Style == UIContentStyle.Log) {
			return NotificationManager.instance.CreateLogNotification(
				_Group,
				_Rect,
				IsStoreAvailable || RemoteConfig.LotteryUnavailable ? UINotificationUtility.IconContentControlStyle : UINotificationUtility.IconContentStyle,
				Date,
				CreateIcon,
				CreateContent,
				CreateControl
				);
		} else {
			// The second text line puts ButtonText into the balance sentence when the lottery is
			// off, and into the withdraw sentence otherwise.
			return UIDialogNotification.Instantiate(
				BannerColor,
				DialogTitle,
				DialogText,
				UIDialogNotificationContent.CreateInnerFrame(
					DialogIconStyle
					),
				UIDialogNotificationContent.CreateTexts(
					Title,
					RemoteConfig.LotteryUnavailable
						? Language.Format(
							"NOTIFICATION_BALANCE_TEXT",
							ButtonText
						  )
						: Language.Format(
							"NOTIFICATION_WITHDRAW_TICKETS_TEXT",
							ButtonText
						  ),
					Reason == TranscationReason.CASINO_BONUS ||
					Reason == TranscationReason.PURCHASE_BONUS
					),
				_Close => new UIContentButton[] {
					new UIContentButton() {
						Text = ButtonText,
						Delegate = MoreTickets,
						Type = UIContentButton.ButtonType.PositiveRadial
					}
				},
				UIDialog.BehaviourType.HideIfHidden,
				() => SoundManager.instance.PlaySfx2D("GotCoins"),
				null,
				null,
				null,
				null
				);
		}
	}

	/// <summary>
	/// Each callback builds its part only when the notification's style includes that area.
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
				MoreTickets,
				UINotificationUtility.ButtonBehaviour.ActivePermanently
				);
		}
	}

	/// <summary>
	/// Follows the same order as ButtonText: the other page when the store is available, the chips
	/// page when the lottery is off, and no store page in the remaining case.
	/// </summary>
	void MoreTickets() {
		if (IsStoreAvailable) {
			MenuStore.Instantiate(
				UIStore.PageType.Other,
				null
				);
		} else if (RemoteConfig.LotteryUnavailable) {
			MenuStore.Instantiate(
				UIStore.PageType.Chips,
				null
				);
		}
	}
}
