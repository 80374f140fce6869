/*
 * Shows chips won in the daily lottery as a log row or a magenta dialog, with Amount formatted
 * into Title. RemoteConfig.LotteryUnavailable, read at each use, decides both the button label and
 * whether pressing the button opens the lottery dialog.
 */
using System;

using UnityEngine;
using System.Xml.Serialization;

public class EverydayLotteryEventArgs : ServerEventArgs {
	/// <summary>
	/// Public parameterless constructor for XmlSerializer.
	/// </summary>
	public EverydayLotteryEventArgs() {
	}

	public EverydayLotteryEventArgs(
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

	String Title {
		get {
			return Language.Format(
				"NOTIFICATION_MESSAGE_CHIPS_COUNT",
				Utility.ToDisplayCurrencyString(Amount)
				);
		}
	}

	/// <summary>
	/// With the lottery off the button only says OK; MoreChips then opens nothing.
	/// </summary>
	String ButtonText {
		get {
			return RemoteConfig.LotteryUnavailable
				? Language.Get("GENERAL_OK").ToUpperInvariant()
				: Language.Get("LOTTERY_PLAY_MOTE").ToUpperInvariant();
		}
	}

	public override UINode CreateView(
		UINode _Group,
		Rect _Rect,
		UIContentStyle _Style
		) {
		// DeleteEvent runs before either form is built.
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
			// The dialog passes null where the other events pass a subtitle, and false as the last
			// CreateTexts argument.
			return UIDialogNotification.Instantiate(
				UIDialogNotificationContent.BannerColor.Magenta,
				Language.Get(
					"NOTIFICATION_BOX_EVERY_DAY_LOTTARY_TITLE"
					).ToUpperInvariant(),
				null,
				UIDialogNotificationContent.CreateInnerFrame(
					AtlasManager.instance.PrefetchNotificationIcon(
						"notification_lottery_win",
						false
						)
					),
				UIDialogNotificationContent.CreateTexts(
					Title,
					Language.Get(
						"MESSAGES_EVENT_EVERY_DAY_LOTTERY_TEXT"
						),
					false
					),
				_Close => new UIContentButton[] {
					new UIContentButton() {
						Text = ButtonText,
						Delegate = MoreChips,
						Type = UIContentButton.ButtonType.PositiveRadial
					}
				},
				UIDialog.BehaviourType.HideIfHidden,
				() => SoundManager.instance.PlaySfx2D("Bonus"),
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
					"notification_lottery_win"
					)
				);
		}
	}

	/// <summary>
	/// The log row's second line uses the same key as the dialog title.
	/// </summary>
	void CreateContent(UINotification _Notification) {
		if (_Notification.HasContent) {
			UINotificationUtility.CreateMessage(
				_Notification,
				Title,
				Language.Get(
					"NOTIFICATION_BOX_EVERY_DAY_LOTTARY_TITLE"
					)
				);
		}
	}

	void CreateControl(UINotification _Notification) {
		if (_Notification.HasControl) {
			UINotificationUtility.CreateButton(
				_Notification,
				ButtonText,
				MoreChips,
				UINotificationUtility.ButtonBehaviour.ActivePermanently
				);
		}
	}

	/// <summary>
	/// Opens the lottery dialog, not the store, with false as its argument, and only while the
	/// lottery is on.
	/// </summary>
	void MoreChips() {
		if (!RemoteConfig.LotteryUnavailable) {
			UIDialogLottery.Instantiate(false);
		}
	}
}
