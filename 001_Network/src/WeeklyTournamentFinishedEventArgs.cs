/*
 * Shows the result of a finished weekly tournament: the place, the point total and the reward
 * rank. CreateView deletes the event, returns nothing when Rank is null, and otherwise picks one
 * of three views. These are a log entry, a modal notification when the current view is a Table, or
 * a magenta dialog with an OK button. Every view lists the rank's rewards through GetRewardsTexts,
 * in the order cup, property, gold, chips.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class WeeklyTournamentFinishedEventArgs : ServerEventArgs
{
	/// <summary>
	/// When the active multiview view is a Table, a compact modal notification is shown instead of
	/// the full dialog.
	/// </summary>
	private bool IsTable
	{
		get
		{
			return MultiviewManager.instance.CurrentView is Table;
		}
	}

	/// <summary>
	/// A property main reward makes the dialog's icon frame use a fixed 128 by 128 size; otherwise
	/// no size is passed.
	/// </summary>
	private bool IsPropertyReward
	{
		get
		{
			return this.Rank.MainReward == WeeklyTournamentRank.RewardType.Property;
		}
	}

	public WeeklyTournamentFinishedEventArgs()
	{
	}

	public WeeklyTournamentFinishedEventArgs(bool _Offline, DateTime _DateTime, ulong _EventID, int _TournamentId, ulong _Points, int _Place, WeeklyTournamentRank _Rank) : base(_Offline, _DateTime, _EventID)
	{
		this.TournamentId = _TournamentId;
		this.Points = _Points;
		this.Place = _Place;
		this.Rank = _Rank;
	}

	[XmlIgnore]
	public override ServerEventType Type
	{
		get
		{
			return ServerEventType.Tournaments;
		}
	}

	public int TournamentId { get; set; }

	public ulong Points { get; set; }

	public int Place { get; set; }

	public WeeklyTournamentRank Rank { get; set; }

	/// <summary>
	/// Rank is checked only after DeleteEvent, so the event is deleted even when no view comes
	/// back. HasValidView still reports true in that case.
	/// </summary>
	public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style)
	{
		base.DeleteEvent(null);
		if (this.Rank == null)
		{
			return null;
		}
		if (_Style == UIContentStyle.Log)
		{
			return NotificationManager.instance.CreateLogNotification(_Group, _Rect, UINotificationUtility.IconContentStyle, base.Date, new Action<UINotification>[]
			{
				new Action<UINotification>(this.CreateIcon),
				new Action<UINotification>(this.CreateContent)
			});
		}
		if (this.IsTable)
		{
			return NotificationManager.instance.CreateModalNotificaiton(UINotificationUtility.IconContentStyle, new Action<UINotification>[]
			{
				new Action<UINotification>(this.CreateIcon),
				new Action<UINotification>(this.CreateContent)
			});
		}
		return UIDialogNotification.Instantiate(UIDialogNotificationContent.BannerColor.Magenta, Language.Format("NOTIFICATION_TOURNAMENT_WEEKLY_TITLE", new object[]
		{
			this.Place
		}).ToUpperInvariant(), Language.Get("NOTIFICATION_TOURNAMENT_WEEKLY_SUBTITLE", false, null).ToUpperInvariant(), UIDialogNotificationContent.CreateInnerFrame(this.Rank.GetIcon(), this.IsPropertyReward, this.IsPropertyReward ? new UISize?(new UISize(128f, 128f)) : null, new Action<UINode, Rect>(this.CreateDialogIcon)), new Func<UINode, Rect, Rect>(this.CreateDialogContent), (Action _Close) => new UIContentButton[]
		{
			new UIContentButton
			{
				// The OK button's delegate is the close action the dialog supplies, so pressing it
				// just closes the dialog.
				Text = Language.Get("GENERAL_OK", false, null).ToUpperInvariant(),
				Type = UIContentButton.ButtonType.PositiveRadial,
				Delegate = _Close
			}
		}, UIDialog.BehaviourType.HideIfHidden, null, null, null, null, null);
	}

	public override bool HasValidView(UIContentStyle _Style)
	{
		return true;
	}

	private void CreateIcon(UINotification _Notification)
	{
		if (_Notification.HasIcon)
		{
			UINotificationUtility.CreateIcon(_Notification, this.Rank.GetIcon());
		}
	}

	private void CreateContent(UINotification _Notification)
	{
		if (_Notification.HasContent)
		{
			UINotificationUtility.CreateMessage(_Notification, Language.Format("NOTIFICATION_TOURNAMENT_WEEKLY_TITLE", new object[]
			{
				this.Place
			}).ToUpperInvariant(), new string[]
			{
				Language.Format("TOURNAMENTS_WEEKLY_REWARD", new object[]
				{
					UIUtils.ConcatenateStrings(this.GetRewardsTexts())
				})
			});
		}
	}

	/// <summary>
	/// Places an 80-unit strip along the bottom of the icon rect, showing this event's points, the
	/// rank number and the place.
	/// </summary>
	private void CreateDialogIcon(UINode _Parent, Rect _Rect)
	{
		float up = 80f;
		Rect dimensions = new Rect(_Rect.x, _Rect.yMax - up, _Rect.width, up);
		UIWeeklyTournamentPersonalInfo.Create(_Parent, "tournament_personal_info", dimensions, this.Points, this.Rank.Number, this.Place);
	}

	/// <summary>
	/// Insets the rect by 15 on each side and splits the text node in half: the reward heading on
	/// top and the reward list below. Returns the inset rect.
	/// </summary>
	private Rect CreateDialogContent(UINode _Parent, Rect _Rect)
	{
		_Rect = new RectOffset(15, 15, 0, 0).Remove(_Rect);
		UINode uinode = UINode.Create(_Parent, "texts", _Rect, false);
		float num = uinode.RectInLCS.height / 2f;
		UIText.Create(uinode, "title", new Rect(0f, 0f, uinode.RectInLCS.width, num), Language.Get("DAILY_QUESTS_DIALOG_REWARD", false, null).ToUpperInvariant(), UIRender.GetStyle("notification_value_yellow"), false, null);
		UITournamentRewardString.Create(uinode, "tournament_reward_string", new Rect(0f, num, uinode.RectInLCS.width, num), this.GetRewardsTexts(), UIRender.GetStyle("notification_tournament_reward_text"), true);
		return _Rect;
	}

	/// <summary>
	/// Adds each reward only when it is present: a nonzero cup ID that CupManager resolves, a
	/// non-empty property ID the shop resolves, positive gold and positive chips. IDs that do not
	/// resolve are skipped, so the array can be empty. For example, cup 0, no property, 500 gold
	/// and 0 chips gives one entry.
	/// </summary>
	private string[] GetRewardsTexts()
	{
		List<string> list = new List<string>();
		if (this.Rank.RewardCupId != 0)
		{
			CupInfo cupInfo = CupManager.instance.GetCupInfo(this.Rank.RewardCupId);
			if (cupInfo != null)
			{
				list.Add(Language.Format("TOURNAMENTS_WEEKLY_CUP", new object[]
				{
					cupInfo.Title
				}));
			}
		}
		if (!string.IsNullOrEmpty(this.Rank.RewardProperty))
		{
			ShopItem itemByTypeID = ShopManager.instance.GetItemByTypeID(this.Rank.RewardProperty);
			if (itemByTypeID != null)
			{
				list.Add(itemByTypeID.Name);
			}
		}
		if (this.Rank.RewardGold > 0)
		{
			list.Add(Language.Format("SHOP_COINS_PRICE", new object[]
			{
				((long)this.Rank.RewardGold).ToDisplayCurrencyString(true, false, false, false)
			}));
		}
		if (this.Rank.RewardChips > 0)
		{
			list.Add(Language.Format("NOTIFICATION_MESSAGE_CHIPS_COUNT", new object[]
			{
				((long)this.Rank.RewardChips).ToDisplayCurrencyString(true, false, false, true)
			}));
		}
		return list.ToArray();
	}
}
