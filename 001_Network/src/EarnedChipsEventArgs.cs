/*
 * Shows a chips bonus as a log row or as a red dialog. The dialog's title and icon are fixed
 * rather than switched on a reason. Amount reaches Title through Utility.ToDisplayCurrencyString.
 * Both forms offer a button that opens the chips page of the store through MoreChips.
 */
using System;

using UnityEngine;
using System.Xml.Serialization;

public class EarnedChipsEventArgs : ServerEventArgs {
	public EarnedChipsEventArgs() {
	}

	public EarnedChipsEventArgs(
		bool _Offline,
		DateTime _Date,
		ulong _EventID,
		long _Amount,
		String _Comment
		) : base(_Offline, _Date, _EventID) {
		Amount = _Amount;
		Comment = _Comment;
	}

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

	/// <summary>
	/// The formatted chip amount is the only part of the title that varies.
	/// </summary>
	String Title {
		get {
			return Language.Format(
				"NOTIFICATION_BONUS_CHIPS_VALUE",
				Utility.ToDisplayCurrencyString(Amount)
				);
		}
	}

	/// <summary>
	/// Reads UIOfferBanner.IsOpened at each read, so the dialog's label follows the banner's state
	/// when the dialog is built. The log row's button uses its own fixed more-chips label instead.
	/// </summary>
	String ButtonText {
		get {
			return UIOfferBanner.IsOpened
				? Language.Get("WITHDRAW_CHIPS").ToUpperInvariant()
				: Language.Get("MORE_CHIPS").ToUpperInvariant();
		}
	}

	public override UINode CreateView(
		UINode _Group,
		Rect _Rect,
		UIContentStyle _Style
		) {
		// DeleteEvent is called first in both branches.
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
			// The last CreateTexts argument is true, as in the bonus cases of the purchase events.
			return UIDialogNotification.Instantiate(
				UIDialogNotificationContent.BannerColor.Red,
				Language.Get(
					"NOTIFICATION_CONGRATULATIONS"
					).ToUpperInvariant(),
				Language.Get("NOTIFICATION_EARNED_CHIPS").ToUpperInvariant(),
				UIDialogNotificationContent.CreateInnerFrame(
					AtlasManager.instance.PrefetchNotificationIcon(
						"notification_chips_box",
						false
						)
					),
				UIDialogNotificationContent.CreateTexts(
					Title,
					Language.Format(
						"NOTIFICATION_CHIPS_TEXT",
						ButtonText
						),
					true
					),
				_Close => new UIContentButton[] {
					new UIContentButton() {
						Text = ButtonText,
						Delegate = MoreChips,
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

	void CreateIcon(UINotification _Notification) {
		if (_Notification.HasIcon) {
			UINotificationUtility.CreateIcon(
				_Notification,
				AtlasManager.instance.PrefetchNotificationIcon(
					"notification_chips_box"
					)
				);
		}
	}

	void CreateContent(UINotification _Notification) {
		if (_Notification.HasContent) {
			UINotificationUtility.CreateMessage(
				_Notification,
				Title,
				Language.Get("NOTIFICATION_BOX_BONUS_FOR_COMPLETE_TASK")
				);
		}
	}

	void CreateControl(UINotification _Notification) {
		if (_Notification.HasControl) {
			UINotificationUtility.CreateButton(
				_Notification,
				Language.Get("MORE_CHIPS").ToUpperInvariant(),
				MoreChips,
				UINotificationUtility.ButtonBehaviour.ActivePermanently
				);
		}
	}

	/// <summary>
	/// The selector given to the store returns the first FreeItem among the offered items; when
	/// there is none, it returns what StoreItem.SelectDefaultItem(5000000) picks.
	/// </summary>
	void MoreChips() {
		MenuStore.Instantiate(
			UIStore.PageType.Chips,
			items => {
				foreach (var item in items) {
					if (item is FreeItem) {
						return item;
					}
				}
				return StoreItem.SelectDefaultItem(5000000).Invoke(items);
			},
			null
			);
	}
}
