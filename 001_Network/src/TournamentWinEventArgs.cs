/*
 * Turns a finished tournament result (place, desk type, chip prize and optional weekly points)
 * into either a log notification or a dialog. DeskType sets the tournament kind: 2 is treated as
 * Sit'n'Go, and any other value as a shootout whose round is DeskType minus 2. That kind drives
 * the title, icons, win threshold and loss text. The Table property finds the open Poker view
 * seated at DeskID, and ExitTable and the dialog buttons use it to quit that table. CreateView
 * always deletes the event first, then builds the log entry from CreateIcon and CreateContent, or
 * a dialog from the Dialog* members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

public class TournamentWinEventArgs : ServerEventArgs
{
	public TournamentWinEventArgs()
	{
	}

	/// <summary>
	/// The weekly fields default to off and zero, so non-weekly results can leave them out; Title
	/// and Text then never show weekly points.
	/// </summary>
	public TournamentWinEventArgs(bool _Offline, DateTime _Date, ulong _EventID, int _Place, int _DeskType, ulong _DeskID, long _Amount, string _Comment, bool _IsWeekly = false, long _WeeklyPoints = 0L, int _WeeklyRank = 0, int _WeeklyPlace = 0) : base(_Offline, _Date, _EventID)
	{
		this.Place = _Place;
		this.DeskType = _DeskType;
		this.DeskID = _DeskID;
		this.Amount = _Amount;
		this.Comment = _Comment;
		this.IsWeekly = _IsWeekly;
		this.WeeklyPoints = _WeeklyPoints;
		this.WeeklyRank = _WeeklyRank;
		this.WeeklyPlace = _WeeklyPlace;
	}

	[XmlIgnore]
	public override ServerEventType Type
	{
		get
		{
			return ServerEventType.Tournaments;
		}
	}

	public int Place { get; set; }

	public int DeskType { get; set; }

	public ulong DeskID { get; set; }

	public long Amount { get; set; }

	public string Comment { get; set; }

	public bool IsWeekly { get; set; }

	public long WeeklyPoints { get; set; }

	public int WeeklyRank { get; set; }

	public int WeeklyPlace { get; set; }

	/// <summary>
	/// Searches only when TableManager reports a table view. Returns the first Poker view in the
	/// multiview list whose session's table ID equals DeskID, skipping views without a session, and
	/// returns null when none matches.
	/// </summary>
	private Poker Table
	{
		get
		{
			if (TableManager.instance.HasTableView(null))
			{
				using (IEnumerator<Poker> enumerator = MultiviewManager.instance.Views.OfType<Poker>().GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						Poker poker = enumerator.Current;
						Session session = poker.Session;
						if (session != null && session.Table.ID == this.DeskID)
						{
							return poker;
						}
					}
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Sit'n'Go titles take only the place, while shootout titles also take Round. For example,
	/// DeskType 4 with place 1 formats place 1, round 2.
	/// </summary>
	private string Title
	{
		get
		{
			if (this.IsSitAndGo)
			{
				return Language.Format("NOTIFICATION_BOX_TOURNAMENT_SITNGO_PLACE", new object[]
				{
					this.Place
				});
			}
			return Language.Format("NOTIFICATION_BOX_TOURNAMENT_SHOOTOUT_PLACE", new object[]
			{
				this.Place,
				this.Round
			});
		}
	}

	/// <summary>
	/// Empty for non-winners. Winners always get the chip prize, and the weekly points appear only
	/// when IsWeekly is set and WeeklyPoints is above zero.
	/// </summary>
	private string Text
	{
		get
		{
			if (this.IsWinner)
			{
				if (this.IsWeekly && this.WeeklyPoints > 0L)
				{
					return Language.Format("NOTIFICATION_QUEST_CHIPS_COINS_REWARD", new object[]
					{
						this.Amount.ToDisplayCurrencyString(false, false, true, true),
						this.WeeklyPoints
					});
				}
				return Language.Format("NOTIFICATION_QUEST_CHIPS_REWARD", new object[]
				{
					this.Amount.ToDisplayCurrencyString(false, false, true, true)
				});
			}
			return string.Empty;
		}
	}

	/// <summary>
	/// Picks one of four icons from Sit'n'Go versus shootout and win versus loss. DialogIconStyle
	/// below makes the same choice but passes false as the second argument, for the dialog frame.
	/// </summary>
	private UIStyle IconStyle
	{
		get
		{
			if (this.IsSitAndGo)
			{
				if (this.IsWinner)
				{
					return AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_sitngo_win", true);
				}
				return AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_sitngo_lose", true);
			}
			else
			{
				if (this.IsWinner)
				{
					return AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_shootout_win", true);
				}
				return AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_shootout_lose", true);
			}
		}
	}

	private UIStyle DialogIconStyle
	{
		get
		{
			if (this.IsSitAndGo)
			{
				if (this.IsWinner)
				{
					return AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_sitngo_win", false);
				}
				return AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_sitngo_lose", false);
			}
			else
			{
				if (this.IsWinner)
				{
					return AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_shootout_win", false);
				}
				return AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_shootout_lose", false);
			}
		}
	}

	/// <summary>
	/// Exit is offered only when a matching table is open, the place is 3 or worse, and multiview
	/// is off. More Tournaments appears for Sit'n'Go or when multiview is on; it leaves the table,
	/// logs the list opening, then opens the list dialog for this tournament kind.
	/// </summary>
	private UIContentButton[] DialogButtons
	{
		get
		{
			List<UIContentButton> list = new List<UIContentButton>();
			if (this.HasTable() && !this.ShouldLeaveTable && !Account.instance.EnableMultiview)
			{
				list.Add(new UIContentButton
				{
					Delegate = new Action(this.ExitTable),
					Type = UIContentButton.ButtonType.NeutralRadial,
					Text = Language.Get("POKER_TUTORIAL_BUTTON_EXIT", false, null).ToUpperInvariant()
				});
			}
			if (this.IsSitAndGo || Account.instance.EnableMultiview)
			{
				list.Add(new UIContentButton
				{
					Delegate = delegate()
					{
						this.ExitTable();
						StatisticManager.LogTournamentListOpen("tournament_win_lose_notification");
						if (this.IsSitAndGo)
						{
							UIDialogSitnGo.Instantiate();
						}
						else
						{
							UIDialogShootout.Instantiate();
						}
					},
					Type = UIContentButton.ButtonType.PositiveRadial,
					Text = Language.Get("MORE_TOURNAMENTS", false, null).ToUpperInvariant()
				});
			}
			return list.ToArray();
		}
	}

	/// <summary>
	/// Sit'n'Go pays the top 3. Shootouts also pay the top 3, except round 3 (DeskType 5), which
	/// pays the top 5. So DeskType 5 with place 4 counts as a win, while DeskType 3 with place 4
	/// does not.
	/// </summary>
	private bool IsWinner
	{
		get
		{
			if (this.DeskType == 2)
			{
				return this.Place <= 3;
			}
			return this.Place <= ((this.Round == 3) ? 5 : 3);
		}
	}

	/// <summary>
	/// For places 1 and 2 the dialog's outside-frame action exits the table, and DialogButtons
	/// leaves out the separate Exit button.
	/// </summary>
	private bool ShouldLeaveTable
	{
		get
		{
			return this.Place <= 2;
		}
	}

	private string TournamentName
	{
		get
		{
			if (!this.IsSitAndGo)
			{
				return "Shootout";
			}
			return "Sit'n'Go";
		}
	}

	private bool IsSitAndGo
	{
		get
		{
			return this.DeskType == 2;
		}
	}

	/// <summary>
	/// Only used on the shootout branches of Title and IsWinner; for Sit'n'Go it would come out as
	/// 0.
	/// </summary>
	private int Round
	{
		get
		{
			return this.DeskType - 2;
		}
	}

	/// <summary>
	/// True while an open Poker view is seated at DeskID.
	/// </summary>
	public bool HasTable()
	{
		return this.Table.IsNotNULL();
	}

	public override bool HasValidView(UIContentStyle _Style)
	{
		return true;
	}

	/// <summary>
	/// DeleteEvent runs on every call, before either view is built. The dialog banner is magenta
	/// for weekly results and blue otherwise, and the buttons are produced by a lambda that reads
	/// DialogButtons when the dialog asks for them.
	/// </summary>
	public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style)
	{
		base.DeleteEvent(null);
		if (_Style == UIContentStyle.Log)
		{
			return NotificationManager.instance.CreateLogNotification(_Group, _Rect, UINotificationUtility.IconContentStyle, base.Date, new Action<UINotification>[]
			{
				new Action<UINotification>(this.CreateIcon),
				new Action<UINotification>(this.CreateContent)
			});
		}
		Action delegateOutsideFrame = null;
		if (this.ShouldLeaveTable)
		{
			delegateOutsideFrame = new Action(this.ExitTable);
		}
		return UIDialogNotification.Instantiate(this.IsWeekly ? UIDialogNotificationContent.BannerColor.Magenta : UIDialogNotificationContent.BannerColor.Blue, this.Title.ToUpperInvariant(), null, UIDialogNotificationContent.CreateInnerFrame(this.DialogIconStyle, false, null, new Action<UINode, Rect>(this.CreateDialogIcon)), new Func<UINode, Rect, Rect>(this.CreateDialogContent), (Action _Close) => this.DialogButtons, UIDialog.BehaviourType.HideIfHidden, delegateOutsideFrame, null, null, null, null);
	}

	/// <summary>
	/// Only weekly Sit'n'Go dialogs get the personal info strip, an 80-unit band along the bottom
	/// of the icon rect. It shows the account's current weekly point total, not this event's
	/// WeeklyPoints, together with this event's rank and place.
	/// </summary>
	private void CreateDialogIcon(UINode _Parent, Rect _Rect)
	{
		if (this.IsWeekly && this.IsSitAndGo)
		{
			float up = 80f;
			Rect dimensions = new Rect(_Rect.x, _Rect.yMax - up, _Rect.width, up);
			UIWeeklyTournamentPersonalInfo.Create(_Parent, "tournament_personal_info", dimensions, Account.instance.Info.WeeklyTnPoints, this.WeeklyRank, this.WeeklyPlace);
		}
	}

	/// <summary>
	/// Insets the rect by 15 on the left and right. For winners, the text node is split in half:
	/// the reward heading on top and the chip and weekly-point strings below. Losers get one
	/// full-height line naming the tournament kind. Returns the inset rect.
	/// </summary>
	private Rect CreateDialogContent(UINode _Parent, Rect _Rect)
	{
		_Rect = new RectOffset(15, 15, 0, 0).Remove(_Rect);
		UINode uinode = UINode.Create(_Parent, "texts", _Rect, false);
		float num = uinode.RectInLCS.height / 2f;
		if (this.IsWinner)
		{
			UIText.Create(uinode, "title", new Rect(0f, 0f, uinode.RectInLCS.width, num), Language.Get("DAILY_QUESTS_DIALOG_REWARD", false, null).ToUpperInvariant(), UIRender.GetStyle("notification_value_yellow"), false, null);
			List<string> list = new List<string>
			{
				Language.Format("NOTIFICATION_MESSAGE_CHIPS_COUNT", new object[]
				{
					this.Amount.ToDisplayCurrencyString(false, false, true, true)
				})
			};
			if (this.IsWeekly && this.WeeklyPoints > 0L)
			{
				list.Add(Language.Format("TOURNAMENTS_WEEKLY_POINTS_TEXT", new object[]
				{
					this.WeeklyPoints
				}));
			}
			UITournamentRewardString.Create(uinode, "tournament_reward_string", new Rect(0f, num, uinode.RectInLCS.width, num), list.ToArray(), UIRender.GetStyle("notification_tournament_reward_text"), true);
		}
		else
		{
			UIText.Create(uinode, "text", uinode.RectInLCS, Language.Format("NOTIFICATION_TOURNAMENT_LOSE_TEXT", new object[]
			{
				this.TournamentName
			}).ToUpperInvariant(), UIRender.GetStyle("notification_text"), false, null);
		}
		return _Rect;
	}

	/// <summary>
	/// Each log builder fills its slot only when the notification has one.
	/// </summary>
	private void CreateIcon(UINotification _Notification)
	{
		if (_Notification.HasIcon)
		{
			UINotificationUtility.CreateIcon(_Notification, this.IconStyle);
		}
	}

	private void CreateContent(UINotification _Notification)
	{
		if (_Notification.HasContent)
		{
			UINotificationUtility.CreateMessage(_Notification, this.Title, new string[]
			{
				this.Text
			});
		}
	}

	/// <summary>
	/// Does nothing when no open view is seated at DeskID, so it is harmless to call after the
	/// table has already closed.
	/// </summary>
	private void ExitTable()
	{
		Poker table = this.Table;
		if (table.IsNotNULL())
		{
			table.QuitToMenu(false, false, "DIALOG_LEAVE_TABLE_TITLE", "DIALOG_LEAVE_TABLE_TEXT", null, true);
		}
	}
}
