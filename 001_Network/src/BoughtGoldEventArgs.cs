/*
 * Turns a server event that credits gold coins, bought or given as a bonus, into a view.
 * CreateView picks the form from the requested style. The log form gives NotificationManager the
 * CreateIcon, CreateContent and CreateControl callbacks. The dialog form is built from the Dialog*
 * properties. Each text and icon is worked out from Reason and Amount when it is read, so changing
 * them before CreateView changes the view. The button in both forms opens the coins page of the
 * store.
 */
using System;

using UnityEngine;
using System.Xml.Serialization;

public class BoughtGoldEventArgs : ServerEventArgs {
	/// <summary>
	/// Kept public and empty because XmlSerializer needs a parameterless constructor; the public
	/// properties are then filled from the XML.
	/// </summary>
	public BoughtGoldEventArgs() {
	}

	public BoughtGoldEventArgs(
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
	/// Type is fixed by the class, so it is left out of the XML.
	/// </summary>
	[XmlIgnore]
	public override ServerEventType Type {
		get {
			return ServerEventType.Chips;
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
	/// Title is the only text that carries Amount; a PURCHASE of 500 formats
	/// NOTIFICATION_PURCHASE_COINS_VALUE with 500. Reasons other than the three handled give an
	/// empty string.
	/// </summary>
	String Title {
		get {
			switch (Reason) {
			case TranscationReason.PURCHASE:
				return Language.Format("NOTIFICATION_PURCHASE_COINS_VALUE", Amount);
			case TranscationReason.PURCHASE_BONUS:
			case TranscationReason.CASINO_BONUS:
				return Language.Format("NOTIFICATION_BONUS_COINS_VALUE", Amount);
			default:
				return String.Empty;
			}
		}
	}

	/// <summary>
	/// CASINO_BONUS has no body text, while PURCHASE_BONUS does, though both share the bonus title
	/// and icon.
	/// </summary>
	String Text {
		get {
			switch (Reason) {
			case TranscationReason.PURCHASE:
				return Language.Get("NOTIFICATION_PURCHASE");
			case TranscationReason.CASINO_BONUS:
				return String.Empty;
			case TranscationReason.PURCHASE_BONUS:
				return Language.Get("NOTIFICATION_BOX_BONUS_FOR_BOUGHT_GOLD");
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
				return Language.Get("NOTIFICATION_PURCHASE_COINS").ToUpperInvariant();
			case TranscationReason.CASINO_BONUS:
				return String.Empty;
			case TranscationReason.PURCHASE_BONUS:
				return Language.Get("NOTIFICATION_BONUS_COINS").ToUpperInvariant();
			default:
				return String.Empty;
			}
		}
	}

	String ButtonText {
		get {
			return Language.Get("MORE_GOLD").ToUpperInvariant();
		}
	}

	/// <summary>
	/// The log icon uses PrefetchNotificationIcon's default second argument, while DialogIconStyle
	/// passes false for the same image names; unhandled reasons get UIStyle.none.
	/// </summary>
	UIStyle IconStyle {
		get {
			switch (Reason) {
			case TranscationReason.PURCHASE:
				return AtlasManager.instance.PrefetchNotificationIcon("notification_purchase_coins");
			case TranscationReason.PURCHASE_BONUS:
			case TranscationReason.CASINO_BONUS:
				return AtlasManager.instance.PrefetchNotificationIcon("notification_bonus_coins");
			default:
				return UIStyle.none;
			}
		}
	}

	UIStyle DialogIconStyle {
		get {
			switch (Reason) {
			case TranscationReason.PURCHASE:
				return AtlasManager.instance.PrefetchNotificationIcon("notification_purchase_coins", false);
			case TranscationReason.PURCHASE_BONUS:
			case TranscationReason.CASINO_BONUS:
				return AtlasManager.instance.PrefetchNotificationIcon("notification_bonus_coins", false);
			default:
				return UIStyle.none;
			}
		}
	}

	/// <summary>
	/// Only CASINO_BONUS gets a red banner; purchases and purchase bonuses are yellow.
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
		// DeleteEvent runs before either view is built, whatever style is asked for.
		DeleteEvent();
		// Log style gives a list row with icon, content and control areas; any other style gives a
		// dialog.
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
			// The last CreateTexts argument is true for both bonus reasons and false for a plain
			// purchase.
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
						"NOTIFICATION_BALANCE_TEXT",
						ButtonText
						),
					Reason == TranscationReason.CASINO_BONUS ||
					Reason == TranscationReason.PURCHASE_BONUS
					),
				_Close => new UIContentButton[] {
					new UIContentButton() {
						// The dialog's single button uses the same text and action as the log
						// row's button.
						Text = ButtonText,
						Delegate = MoreCoins,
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
	/// Each callback checks the matching Has flag first, so an area the style leaves out gets
	/// nothing built.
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
				MoreCoins,
				UINotificationUtility.ButtonBehaviour.ActivePermanently
				);
		}
	}

	/// <summary>
	/// Records the click under transaction_store_button before opening the coins page.
	/// </summary>
	void MoreCoins() {
		StatisticManager.LogUIButtonClick("transaction_store_button");
		MenuStore.Instantiate(
			UIStore.PageType.Coins,
			null
			);
	}
}
