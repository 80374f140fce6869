/*
 * Represents a server chip-bonus event that carries a count out of a maximum and a fractional
 * amount. CreateView deletes the event, then builds either a log notification from three slot
 * callbacks or a dialog with a chips-box icon whose header shows Count and MaxCount. Every button
 * calls MoreChips. MoreChips opens the store on its Chips page with an item preselected from the
 * last table's buy-in.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

public class PlayerHelpEventArgs : ServerEventArgs
{
	public PlayerHelpEventArgs()
	{
	}
	public PlayerHelpEventArgs(bool _Offline, DateTime _Date, ulong _EventID, int _Count, int _MaxCount, string _Comment, double _Amount) : base(_Offline, _Date, _EventID)
	{
		this.Count = _Count;
		this.MaxCount = _MaxCount;
		this.Comment = _Comment;
		this.Amount = _Amount;
	}
	[XmlIgnore]
	public override ServerEventType Type
	{
		get
		{
			return ServerEventType.Chips;
		}
	}
	public int Count
	{
		get;
		set;
	}
	public int MaxCount
	{
		get;
		set;
	}
	public string Comment
	{
		get;
		set;
	}
	public double Amount
	{
		get;
		set;
	}
	/// <summary>
	/// Formats the double amount through the currency display helper into the bonus title template.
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
		// Passes Count then MaxCount, in that order, as format arguments and uppercases the
		// resulting header.
		return UIDialogNotification.Instantiate(UIDialogNotificationContent.BannerColor.Red, Language.Format("NOTIFICATION_PLAYER_HELP", new object[]
		{
			this.Count,
			this.MaxCount
		}).ToUpperInvariant(), Language.Get("NOTIFICATION_PLAYER_HELP_SUBTITLE", false, null).ToUpperInvariant(), UIDialogNotificationContent.CreateInnerFrame(AtlasManager.instance.PrefetchNotificationIcon("notification_chips_box", false), false, null, null), UIDialogNotificationContent.CreateTexts(this.Title, Language.Format("NOTIFICATION_CHIPS_TEXT", new object[]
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
			UINotificationUtility.CreateIcon(_Notification, AtlasManager.instance.PrefetchNotificationIcon("notification_chips_box", true));
		}
	}
	private void CreateContent(UINotification _Notification)
	{
		if (_Notification.HasContent)
		{
			// The message line also receives Count and MaxCount as format arguments.
			UINotificationUtility.CreateMessage(_Notification, this.Title, new string[]
			{
				Language.Format("NOTIFICATION_BOX_BONUS_FROM_CASION_COUNT", new object[]
				{
					this.Count,
					this.MaxCount
				})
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
	private void MoreChips()
	{
		// With a last table, the selector picks the first item whose Amount exceeds five times the
		// table's MaxBuyin, or a FreeItem when the list's first non-free item exceeds that limit;
		// Find yields null when nothing matches. For example, a MaxBuyin of 200000 sets the limit
		// to 1000000, and from [free 100000, 500000, 2000000] the 2000000 item is chosen. Without
		// a last table, SelectDefaultItem receives 5000000.
		MenuStore.Instantiate(UIStore.PageType.Chips, (TableManager.LastTable != null) ? new StoreItem.Select((List<StoreItem> _StoreItems) => _StoreItems.Find((StoreItem _StoreItem) => (_StoreItem is FreeItem && _StoreItems.Find((StoreItem _StoreItem2) => !(_StoreItem2 is FreeItem)).Amount > 5L * TableManager.LastTable.Buyin.MaxBuyin) || _StoreItem.Amount > 5L * TableManager.LastTable.Buyin.MaxBuyin)) : StoreItem.SelectDefaultItem(5000000L), null, false);
	}
}
