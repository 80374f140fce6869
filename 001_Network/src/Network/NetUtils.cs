using System;
using System.Globalization;
using System.Xml.Linq;

namespace Network
{
	/// <summary>
	/// Reading of server data shared by several packets and events. This part turns user events
	/// into ServerEventArgs: the EVENT nodes of the GETUSEREVENTS reply (/R/P/EVENTS/EVENT) and the
	/// pushed ones (/R/P/EVENT, see EventServer). Each node is
	/// <code>&lt;EVENT ID="server event id" TYPE="..." DATE="unix seconds" OFFLINE="0|1" .../&gt;</code>
	/// ID is what DELETEUSEREVENT -n takes; a missing DATE reads as now; OFFLINE="1" marks an event
	/// that happened while the client was away (GETUSEREVENTS passes its own flag as well). TYPE is
	/// matched in any case; unknown types are skipped. REASON is a TranscationReason name or
	/// number (PURCHASE 0, PURCHASE_BONUS 1, CASINO_BONUS 2); booleans are 0/1.
	///
	/// | TYPE                       | args                               | attributes / children                                  |
	/// |----------------------------|------------------------------------|--------------------------------------------------------|
	/// | BOUGHT_GOLD                | BoughtGoldEventArgs                | AMOUNT COMMENT REASON                                  |
	/// | BOUGHT_CHIPS               | BoughtChipsEventArgs               | AMOUNT COMMENT REASON                                  |
	/// | BOUGHT_VIP                 | BoughtVipEventArgs                 | AMOUNT COMMENT REASON                                  |
	/// | BOUGHT_LOTTERY_TICKETS     | BoughtLotteryTicketsEventArgs      | AMOUNT COMMENT REASON                                  |
	/// | CHIPS_GIFTED               | ChipsGiftedEventArgs               | NICK FROM_ID AMOUNT COMMENT AVATAR LEVEL FROM_AMOUNT   |
	/// | EARNED_CHIPS               | EarnedChipsEventArgs               | AMOUNT COMMENT                                         |
	/// | EVERYDAY_LOTTERY           | EverydayLotteryEventArgs           | AMOUNT COMMENT                                         |
	/// | INVITE_BONUS               | InviteBonusEventArgs               | AMOUNT COMMENT                                         |
	/// | LOSS_BONUS                 | LossbonusEventArgs                 | AMOUNT COMMENT                                         |
	/// | PLAYER_HELP                | PlayerHelpEventArgs                | COUNT MAX_COUNT COMMENT AMOUNT                         |
	/// | TOURNAMENT_WIN             | TournamentWinEventArgs             | PLACE DESK_TYPE DESK_ID AMOUNT COMMENT WEEKLY WEEKLY_POINTS WEEKLY_RANK WEEKLY_PLACE |
	/// | WEEKLY_TOURNAMENT_FINISHED | WeeklyTournamentFinishedEventArgs  | TOURNAMENT_ID POINTS PLACE; RANK child (read by WeeklyTournamentRank) |
	/// | MESSAGE                    | MessageReceiveEventArgs            | MSG child (read by Message)                            |
	///
	/// Raising: BOUGHT_GOLD, BOUGHT_CHIPS, BOUGHT_LOTTERY_TICKETS, TOURNAMENT_WIN and
	/// WEEKLY_TOURNAMENT_FINISHED raise their EventSink event, MESSAGE raises MessageEnqueue; then
	/// every event goes to EventSink.ServerEvent, where the event list takes it in.
	/// </summary>
	public static partial class NetUtils
	{
		/// <summary>
		/// Parses one user event node and raises it. Returns the event, or null when the node is
		/// of an unknown type or can't be read (the error is logged, so one bad node does not stop
		/// the others).
		/// </summary>
		public static ServerEventArgs ProcessEvent(bool _Offline, XElement _Event)
		{
			ServerEventArgs args = null;
			try
			{
				args = ParseEvent(_Offline, _Event);
				if (args != null)
				{
					RaiseEvent(args);
				}
			}
			catch (Exception e)
			{
				Print.LogError("[NetUtils] Can't process user event: " + _Event);
				Print.LogException(e);
			}
			return args;
		}

		/// <summary>
		/// Reads one user event node; null for an unknown TYPE.
		/// </summary>
		public static ServerEventArgs ParseEvent(bool _Offline, XElement _Event)
		{
			if (_Event == null)
			{
				return null;
			}
			bool offline = _Offline || _Event.GetBoolAttr("OFFLINE", false);
			DateTime date = _Event.GetDateTimeAttr("DATE", DateTime.Now);
			ulong id = _Event.GetULongAttr("ID", 0UL);
			long amount = _Event.GetLongAttr("AMOUNT", 0L);
			string comment = _Event.GetStrAttr("COMMENT", string.Empty);

			switch (_Event.GetStrAttr("TYPE", string.Empty).Trim().ToUpperInvariant())
			{
				case "BOUGHT_GOLD":
					return new BoughtGoldEventArgs(offline, date, id, amount, comment, ParseReason(_Event));
				case "BOUGHT_CHIPS":
					return new BoughtChipsEventArgs(offline, date, id, amount, comment, ParseReason(_Event));
				case "BOUGHT_VIP":
					return new BoughtVipEventArgs(offline, date, id, amount, comment, ParseReason(_Event));
				case "BOUGHT_LOTTERY_TICKETS":
					return new BoughtLotteryTicketsEventArgs(offline, date, id, amount, comment, ParseReason(_Event));
				case "CHIPS_GIFTED":
					return new ChipsGiftedEventArgs(offline, date, id,
						_Event.GetStrAttr("NICK", string.Empty),
						_Event.GetULongAttr("FROM_ID", 0UL),
						amount,
						comment,
						_Event.GetStrAttr("AVATAR", string.Empty),
						_Event.GetIntAttr("LEVEL", 0),
						_Event.GetLongAttr("FROM_AMOUNT", 0L));
				case "EARNED_CHIPS":
					return new EarnedChipsEventArgs(offline, date, id, amount, comment);
				case "EVERYDAY_LOTTERY":
					return new EverydayLotteryEventArgs(offline, date, id, amount, comment);
				case "INVITE_BONUS":
					return new InviteBonusEventArgs(offline, date, id, amount, comment);
				case "LOSS_BONUS":
					return new LossbonusEventArgs(offline, date, id, amount, comment);
				case "PLAYER_HELP":
					return new PlayerHelpEventArgs(offline, date, id,
						_Event.GetIntAttr("COUNT", 0),
						_Event.GetIntAttr("MAX_COUNT", 0),
						comment,
						_Event.GetDoubleAttr("AMOUNT", 0.0));
				case "TOURNAMENT_WIN":
					return new TournamentWinEventArgs(offline, date, id,
						_Event.GetIntAttr("PLACE", 0),
						_Event.GetIntAttr("DESK_TYPE", 0),
						_Event.GetULongAttr("DESK_ID", 0UL),
						amount,
						comment,
						_Event.GetBoolAttr("WEEKLY", false),
						_Event.GetLongAttr("WEEKLY_POINTS", 0L),
						_Event.GetIntAttr("WEEKLY_RANK", 0),
						_Event.GetIntAttr("WEEKLY_PLACE", 0));
				case "WEEKLY_TOURNAMENT_FINISHED":
					{
						XElement rank = _Event.SelectSingleElement("RANK");
						return new WeeklyTournamentFinishedEventArgs(offline, date, id,
							_Event.GetIntAttr("TOURNAMENT_ID", 0),
							_Event.GetULongAttr("POINTS", 0UL),
							_Event.GetIntAttr("PLACE", 0),
							rank != null ? new WeeklyTournamentRank(rank) : null);
					}
				case "MESSAGE":
					{
						XElement message = _Event.SelectSingleElement("MSG");
						return new MessageReceiveEventArgs(offline, date, id, message != null ? new Message(message) : null);
					}
			}
			return null;
		}

		/// <summary>
		/// Raises the event's own EventSink event, if it has one, then EventSink.ServerEvent.
		/// </summary>
		public static void RaiseEvent(ServerEventArgs _Args)
		{
			if (_Args is BoughtGoldEventArgs)
			{
				EventSink.InvokeBoughtGold((BoughtGoldEventArgs)_Args);
			}
			else if (_Args is BoughtChipsEventArgs)
			{
				EventSink.InvokeBoughtChips((BoughtChipsEventArgs)_Args);
			}
			else if (_Args is BoughtLotteryTicketsEventArgs)
			{
				EventSink.InvokeBoughtLotteryTickets((BoughtLotteryTicketsEventArgs)_Args);
			}
			else if (_Args is TournamentWinEventArgs)
			{
				EventSink.InvokeTournamentWin((TournamentWinEventArgs)_Args);
			}
			else if (_Args is WeeklyTournamentFinishedEventArgs)
			{
				EventSink.InvokeWeeklyTournamentFinished((WeeklyTournamentFinishedEventArgs)_Args);
			}
			else if (_Args is MessageReceiveEventArgs)
			{
				EventSink.InvokeMessageEnqueue((MessageReceiveEventArgs)_Args);
			}
			EventSink.InvokeServerEvent(_Args);
		}

		/// <summary>
		/// REASON as a TranscationReason name or number; PURCHASE when missing or unknown.
		/// </summary>
		private static TranscationReason ParseReason(XElement _Event)
		{
			string value = _Event.GetStrAttr("REASON", string.Empty).Trim();
			int number;
			if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
			{
				return Enum.IsDefined(typeof(TranscationReason), number) ? (TranscationReason)number : TranscationReason.PURCHASE;
			}
			foreach (TranscationReason reason in Enum.GetValues(typeof(TranscationReason)))
			{
				if (string.Equals(reason.ToString(), value, StringComparison.OrdinalIgnoreCase))
				{
					return reason;
				}
			}
			return TranscationReason.PURCHASE;
		}
	}
}
