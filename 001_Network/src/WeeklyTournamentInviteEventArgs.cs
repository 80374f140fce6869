/*
 * Shows another player's invitation to the weekly tournament as an avatar, a message naming that
 * player and a Play button. The same three builders feed either a log entry or a modal
 * notification. Both views need PlayerInfo: without it CreateView returns null and HasValidView
 * reports false.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class WeeklyTournamentInviteEventArgs : ServerEventArgs
{
	public WeeklyTournamentInviteEventArgs()
	{
	}

	public WeeklyTournamentInviteEventArgs(PlayerInfo _PlayerInfo) : base(false)
	{
		this.PlayerInfo = _PlayerInfo;
	}

	[XmlIgnore]
	public override ServerEventType Type
	{
		get
		{
			return ServerEventType.Tournaments;
		}
	}

	public PlayerInfo PlayerInfo { get; set; }

	/// <summary>
	/// Unlike the result events, this view does not call DeleteEvent.
	/// </summary>
	public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style)
	{
		if (this.PlayerInfo == null)
		{
			return null;
		}
		if (_Style == UIContentStyle.Log)
		{
			return NotificationManager.instance.CreateLogNotification(_Group, _Rect, UINotificationUtility.IconContentControlStyle, base.Date, new Action<UINotification>[]
			{
				new Action<UINotification>(this.CreateIcon),
				new Action<UINotification>(this.CreateContent),
				new Action<UINotification>(this.CreateControl)
			});
		}
		return NotificationManager.instance.CreateModalNotificaiton(UINotificationUtility.IconContentControlStyle, new Action<UINotification>[]
		{
			new Action<UINotification>(this.CreateIcon),
			new Action<UINotification>(this.CreateContent),
			new Action<UINotification>(this.CreateControl)
		});
	}

	public override bool HasValidView(UIContentStyle _Style)
	{
		return this.PlayerInfo != null;
	}

	private void CreateIcon(UINotification _Notification)
	{
		if (_Notification.HasIcon)
		{
			UINotificationUtility.CreateAvatar(_Notification, this.PlayerInfo);
		}
	}

	private void CreateContent(UINotification _Notification)
	{
		if (_Notification.HasContent)
		{
			// CreateContent uses PlayerInfo.Nick directly; CreateView's null check comes before
			// any builder is handed over.
			UINotificationUtility.CreateTitle(_Notification, Language.Format("NOTIFICATION_MESSAGE_INVITE_WEEKLY_TOURNAMENT", new object[]
			{
				this.PlayerInfo.Nick
			}));
		}
	}

	/// <summary>
	/// Play logs the tournament list opening with this source tag, then opens the tournament menu
	/// or dialog preset to the Sit'n'Go desk type.
	/// </summary>
	private void CreateControl(UINotification _Notification)
	{
		if (_Notification.HasControl)
		{
			UINotificationUtility.CreateButton(_Notification, Language.Get("NOTIFICATION_MESSAGE_PLAY", false, null).ToUpperInvariant(), delegate()
			{
				StatisticManager.LogTournamentListOpen("weekly_tournament_invite_notification");
				MenuTournaments.InstantiateMenuOrDialog(new PokerTournamentDeskType?(PokerTournamentDeskType.Sitngo));
			}, UINotificationUtility.ButtonBehaviour.ActivePermanently);
		}
	}
}
