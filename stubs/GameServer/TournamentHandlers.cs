// The game server's plain stand-in: the poker tournaments (TN_PLAYNOW sit-n-go and shootout tables, played as its PokerTables until one stack is left) and the weekly tournament rating (SEEWEEKLYTN, CLAIMWEEKLYTN, INVITEBUDDYWEEKLYTN) from the weekly points of the sit-n-go places, paid by rank when the week ends.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace GameServer
{
	/// <summary>
	/// "TN_PLAYNOW -b{buy-in}" (a sit-n-go of Catalogue.SitNGoTypes) or "TN_PLAYNOW -t{desk type}"
	/// (a shootout round of Catalogue.ShootoutLevels): the price is taken from the chips, a table of
	/// the lobby is opened with stand-in players, the player sits there with the tournament stack
	/// and gets C N="PLAYNOW_TOURNAMENT" with M/DESK. The hands run as at any PokerTable; when the
	/// player's stack is gone, or his is the last one, his place is known: the prize of the place
	/// is paid and comes as the TOURNAMENT_WIN user event, with the weekly points of a sit-n-go
	/// place (the type's WEEKLY_TN_FIRST..THIRD) for the weekly rating. The player's
	/// shootout round (SHOOTOUTLEVEL, 3 for round 1) is bought with chips, a round above it with
	/// coins; a round won opens the next one, a round lost or the last one won leads back to round 1.
	/// </summary>
	public static class TournamentHandlers
	{
		#region Data
		/// <summary>A tournament table and the player it was opened for.</summary>
		private sealed class Tournament
		{
			public long DeskID;
			public int DeskType;
			public long AccountID;
			public long[] Prizes;
			/// <summary>The weekly points of places 1.. (none for a shootout).</summary>
			public long[] WeeklyPoints;
			/// <summary>The player's seat: its chips are the stack lent for the tournament.</summary>
			public PokerTable.Seat Seat;
			/// <summary>The seat's chips when last looked at (what leaving the table gives back).</summary>
			public long Stack;
			public Timer Watch;
		}

		/// <summary>How often a tournament table is looked at for its end.</summary>
		public static int CheckMs = 200;
		/// <summary>How long after the TN_PLAYNOW answer the table is pushed.</summary>
		public static int TableDelayMs = 1000;

		private static readonly object m_Lock = new object();
		private static readonly List<Tournament> m_Tournaments = new List<Tournament>();
		private static readonly Dictionary<long, long> m_WeeklyPoints = new Dictionary<long, long>();
		private static readonly HashSet<Tuple<long, long>> m_Invitations = new HashSet<Tuple<long, long>>();
		private static readonly Dictionary<long, int> m_ShootoutLevels = new Dictionary<long, int>();
		private static long m_NextDeskID = 9001;
		private static Timer m_WeekEnd;
		#endregion

		public static void Register(Server _Server)
		{
			_Server.Handle("TN_PLAYNOW", PlayNow);
			_Server.Handle("SEEWEEKLYTN", SeeWeeklyTournament);
			_Server.Handle("CLAIMWEEKLYTN", ClaimWeeklyTournament);
			_Server.Handle("INVITEBUDDYWEEKLYTN", InviteBuddyWeeklyTournament);
			// The week's tournament ends on Monday 00:00 UTC, as Catalogue.WeeklyTournaments times it.
			DateTime now = DateTime.UtcNow;
			TimeSpan left = now.Date.AddDays(7 - ((int)now.DayOfWeek + 6) % 7) - now;
			m_WeekEnd = new Timer(_ => FinishWeeklyTournament(_Server), null, left, TimeSpan.FromDays(7));
		}

		/// <summary>The shootout level of the player (PLAYER@SHOOTOUTLEVEL): 3 + the rounds he won.</summary>
		public static int ShootoutLevel(long _AccountID)
		{
			lock (m_Lock)
			{
				int level;
				return m_ShootoutLevels.TryGetValue(_AccountID, out level) ? level : 3;
			}
		}

		#region Play now
		private static void PlayNow(Connection _Connection, Command _Command)
		{
			UserAccount account = _Connection.Account;
			if (account == null)
			{
				_Connection.Fail(_Command, "NOT_LOGGED_IN");
				return;
			}

			int deskType, places;
			long price, stack, coins = 0, fee = 0;
			long[] prizes, weekly = new long[0];
			if (_Command.Has('b'))
			{
				Catalogue.SitNGoType type = Catalogue.SitNGoTypes.FirstOrDefault(t => t.BuyIn == _Command.GetLong('b'));
				if (type == null)
				{
					_Connection.Fail(_Command, "TN_NOT_FOUND");
					return;
				}
				deskType = 2;
				places = type.Places;
				fee = type.Fee;
				price = type.BuyIn + fee;
				weekly = type.WeeklyPoints;
				stack = type.Stack;
				prizes = type.Awards.Select(a => (long)(a * type.BuyIn * type.Places)).ToArray();
			}
			else
			{
				Catalogue.ShootoutLevel level = Catalogue.ShootoutLevels.FirstOrDefault(l => l.DeskType == _Command.GetInt('t'));
				if (level == null)
				{
					_Connection.Fail(_Command, "TN_NOT_FOUND");
					return;
				}
				deskType = 2 + level.Level;
				places = 5;
				bool above = deskType > ShootoutLevel(account.ID);
				price = above ? 0 : (long)level.BuyIn;
				coins = above ? (long)level.GoldBuyIn : 0;
				stack = 1500;
				prizes = level.Awards.Select(a => (long)a).ToArray();
			}

			lock (_Connection.Server.Accounts.Sync)
			{
				if (account.Chips < price || account.Gold < coins)
				{
					_Connection.Fail(_Command, account.Chips < price ? "NOT_ENOUGH_CHIPS" : "NOT_ENOUGH_COINS");
					return;
				}
				// The stack is lent to the balance for the seat to take it back.
				account.Chips += stack - price;
				account.Gold -= coins;
			}
			if (coins > 0)
				PushProfile(_Connection.Server, account);

			Tournament tournament = new Tournament { DeskType = deskType, AccountID = account.ID, Prizes = prizes, WeeklyPoints = weekly, Stack = stack };
			LobbyHandlers.LobbyTable lobby = new LobbyHandlers.LobbyTable { DeskType = 2, Places = places, TournamentType = deskType, SmallBlind = 25, BigBlind = 50, MinBuyin = stack, MaxBuyin = stack };
			lock (m_Lock)
				lobby.ID = tournament.DeskID = m_NextDeskID++;
			for (int place = 1; place < places; place++)
				lobby.Players.Add(new Catalogue.TablePlayer(lobby.ID * 10 + place, "Player " + place, place, place, stack));
			LobbyHandlers.AddTable(lobby);

			PokerTable table = PokerHandlers.Find(_Connection.Server, lobby.ID);
			table.BotsRebuy = false;
			string error;
			table.Join(_Connection, account, 0, stack, false, out error);
			LobbyHandlers.SitDown(lobby.ID, account, 0, stack);
			table.Watch(_Connection);
			tournament.Seat = table.Seats.First(x => x != null && x.AccountID == account.ID);

			lock (m_Lock)
				m_Tournaments.Add(tournament);
			tournament.Watch = new Timer(_ => Check(_Connection.Server, tournament, table), null, CheckMs, CheckMs);

			XElement desk = LobbyHandlers.Desk(lobby);
			desk.Add(new XAttribute("TN_BUYIN", price - fee), new XAttribute("TN_FEE", fee), new XAttribute("STACK", stack));
			_Connection.Reply(_Command);
			// The table comes once the client has the answer (its loader closes on it).
			string xml = LobbyHandlers.Notify("PLAYNOW_TOURNAMENT", new XElement("M", desk));
			System.Threading.Tasks.Task.Delay(TableDelayMs).ContinueWith(_ => _Connection.Server.Push(_Connection, xml));
		}

		/// <summary>
		/// Between hands: the player out of chips (or gone from the table) takes the place after
		/// the stacks still in; the last stack takes place 1. The player's stack is noted each time.
		/// </summary>
		private static void Check(Server _Server, Tournament _Tournament, PokerTable _Table)
		{
			PokerTable.Seat[] seats = _Table.Seats;
			PokerTable.Seat own = seats.FirstOrDefault(s => s != null && s.AccountID == _Tournament.AccountID);
			if (own != null)
				_Tournament.Stack = own.Chips;
			if (own != null && _Table.Street != PokerTable.HandStreet.None)
				return;
			int others = seats.Count(s => s != null && s.AccountID != _Tournament.AccountID && s.Chips > 0);
			int place;
			if (own == null || own.Chips <= 0)
				place = others + 1;
			else if (others == 0)
				place = 1;
			else
				return;

			lock (m_Lock)
			{
				if (!m_Tournaments.Remove(_Tournament))
					return;
				_Tournament.Watch.Dispose();
			}
			Finish(_Server, _Tournament, place, own == null);
		}

		private static void Finish(Server _Server, Tournament _Tournament, int _Place, bool _Left)
		{
			UserAccount account = _Server.Accounts.Find(_Tournament.AccountID);
			long prize = _Place <= _Tournament.Prizes.Length ? _Tournament.Prizes[_Place - 1] : 0;
			lock (_Server.Accounts.Sync)
			{
				// The stack was lent: what the seat gave back to the balance on leaving is taken
				// again, a seat still there keeps none; the prize comes instead.
				_Tournament.Seat.Chips = 0;
				if (_Left)
					account.Chips -= Math.Min(_Tournament.Stack, account.Chips);
				account.Chips += prize;
			}
			long points = _Place <= _Tournament.WeeklyPoints.Length ? _Tournament.WeeklyPoints[_Place - 1] : 0;
			AddWeeklyPoints(account.ID, points);
			if (_Tournament.DeskType > 2)
				lock (m_Lock)
					m_ShootoutLevels[account.ID] = _Place == 1 && _Tournament.DeskType < 5 ? _Tournament.DeskType + 1 : 3;
			// The balance and the profile (its weekly points) come before the result that shows them.
			LobbyHandlers.PushBalance(_Server, account);
			PushProfile(_Server, account);
			int weeklyPlace = Rated(_Server, Snapshot(), 0).IndexOf(account) + 1;
			Catalogue.WeeklyRank weeklyRank = Catalogue.WeeklyRanks.FirstOrDefault(r => r.FirstPlace <= weeklyPlace && weeklyPlace <= r.LastPlace);
			EventHandlers.Add(_Server, account.ID, new XElement("EVENT", new XAttribute("TYPE", "TOURNAMENT_WIN"),
				new XAttribute("PLACE", _Place), new XAttribute("DESK_TYPE", _Tournament.DeskType), new XAttribute("DESK_ID", _Tournament.DeskID),
				new XAttribute("AMOUNT", prize), new XAttribute("WEEKLY", _Tournament.WeeklyPoints.Length > 0 ? 1 : 0), new XAttribute("WEEKLY_POINTS", points),
				new XAttribute("WEEKLY_RANK", weeklyRank != null ? weeklyRank.Number : 0), new XAttribute("WEEKLY_PLACE", weeklyPlace)));
		}

		/// <summary>Pushes the player's PROFILE (coins, shootout level, weekly points).</summary>
		public static void PushProfile(Server _Server, UserAccount _Account)
		{
			XElement player;
			lock (_Server.Accounts.Sync)
				player = LoginHandlers.Player(_Account);
			_Server.Push(_Account.ID, LobbyHandlers.Notify("PROFILE", new XElement("M", player)));
		}
		#endregion

		#region Weekly tournament
		/// <summary>Adds to the player's weekly points.</summary>
		public static void AddWeeklyPoints(long _AccountID, long _Points)
		{
			lock (m_Lock)
				m_WeeklyPoints[_AccountID] = Points(m_WeeklyPoints, _AccountID) + _Points;
		}

		/// <summary>The player's weekly points (PLAYER@WEEKLY_POINTS_AMOUNT).</summary>
		public static long WeeklyPoints(long _AccountID)
		{
			lock (m_Lock)
				return Points(m_WeeklyPoints, _AccountID);
		}

		private static Dictionary<long, long> Snapshot()
		{
			lock (m_Lock)
				return new Dictionary<long, long>(m_WeeklyPoints);
		}

		/// <summary>The players with weekly points, most first (their places from 1).</summary>
		private static List<UserAccount> Rated(Server _Server, Dictionary<long, long> _Points, long _AskingID)
		{
			lock (_Server.Accounts.Sync)
				return _Server.Accounts.All.Where(a => Points(_Points, a.ID) > 0 || a.ID == _AskingID)
					.OrderByDescending(a => Points(_Points, a.ID)).ThenBy(a => a.ID).ToList();
		}

		/// <summary>
		/// Ends the week's tournament: each player with points gets the reward of the rank his place
		/// falls in (chips, gold and its CUP, if any, paid here once) and the WEEKLY_TOURNAMENT_FINISHED user event
		/// with his POINTS, PLACE and the RANK; the points start again from none.
		/// </summary>
		public static void FinishWeeklyTournament(Server _Server)
		{
			Dictionary<long, long> points = Snapshot();
			lock (m_Lock)
				m_WeeklyPoints.Clear();
			XElement[] ranks = Catalogue.WeeklyTournaments(DateTime.UtcNow).Element("WEEKLY_TN").Element("RANKS").Elements("RANK").ToArray();
			List<UserAccount> rated = Rated(_Server, points, 0);
			for (int place = 1; place <= rated.Count; place++)
			{
				UserAccount account = rated[place - 1];
				XElement rank = ranks.FirstOrDefault(r => (int)r.Attribute("FIRST_PLACE") <= place && place <= (int)r.Attribute("LAST_PLACE"));
				if (rank != null)
					lock (_Server.Accounts.Sync)
					{
						account.Chips += (long)rank.Attribute("CHIPS");
						account.Gold += (long)rank.Attribute("GOLD");
						if ((int)rank.Attribute("CUP") != 0)
							CupHandlers.Award(account.ID, (int)rank.Attribute("CUP"));
					}
				EventHandlers.Add(_Server, account.ID, new XElement("EVENT", new XAttribute("TYPE", "WEEKLY_TOURNAMENT_FINISHED"),
					new XAttribute("TOURNAMENT_ID", Catalogue.WEEKLY_TOURNAMENT_ID), new XAttribute("POINTS", points[account.ID]),
					new XAttribute("PLACE", place), rank));
				LobbyHandlers.PushBalance(_Server, account);
				PushProfile(_Server, account);
			}
		}

		/// <summary>
		/// "SEEWEEKLYTN": /R/P/WEEKLY_TN with TOP (the players with points, as PLAYER with PLACE and
		/// WEEKLY_POINTS_AMOUNT, the points of this week's sit-n-go places, most first: the first ten
		/// and the asking player) and RANKS/RANK (the prizes of the login list).
		/// </summary>
		private static void SeeWeeklyTournament(Connection _Connection, Command _Command)
		{
			if (_Connection.Account == null)
			{
				_Connection.Fail(_Command, "NOT_LOGGED_IN");
				return;
			}
			XElement top = new XElement("TOP");
			List<UserAccount> rated = Rated(_Connection.Server, Snapshot(), _Connection.Account.ID);
			lock (_Connection.Server.Accounts.Sync)
				for (int place = 1; place <= rated.Count; place++)
					if (place <= 10 || rated[place - 1] == _Connection.Account)
					{
						XElement player = LoginHandlers.Player(rated[place - 1]);
						player.Add(new XAttribute("PLACE", place));
						top.Add(player);
					}
			XElement tournament = Catalogue.WeeklyTournaments(DateTime.UtcNow).Element("WEEKLY_TN");
			XElement reply = new XElement("WEEKLY_TN", tournament.Attributes(), top, tournament.Element("RANKS"));
			_Connection.Reply(_Command, reply);
		}

		private static long Points(Dictionary<long, long> _Points, long _AccountID)
		{
			long points;
			return _Points.TryGetValue(_AccountID, out points) ? points : 0;
		}

		/// <summary>
		/// "CLAIMWEEKLYTN -t{id}": the rewards of a finished week are paid with its end
		/// (FinishWeeklyTournament), so none is left to claim.
		/// </summary>
		private static void ClaimWeeklyTournament(Connection _Connection, Command _Command)
		{
			if (_Connection.Account == null)
			{
				_Connection.Fail(_Command, "NOT_LOGGED_IN");
				return;
			}
			_Connection.Fail(_Command, "WEEKLY_TN_NO_REWARD");
		}

		/// <summary>
		/// "INVITEBUDDYWEEKLYTN -p{player}": accepted when the player exists; the invitation is kept
		/// (Invited).
		/// </summary>
		private static void InviteBuddyWeeklyTournament(Connection _Connection, Command _Command)
		{
			if (_Connection.Account == null)
			{
				_Connection.Fail(_Command, "NOT_LOGGED_IN");
				return;
			}
			long playerID = _Command.GetLong('p', 0);
			if (_Connection.Server.Accounts.Find(playerID) == null)
				_Connection.Fail(_Command, "PLAYER_NOT_FOUND");
			else
			{
				lock (m_Lock)
					m_Invitations.Add(Tuple.Create(_Connection.Account.ID, playerID));
				_Connection.Reply(_Command);
			}
		}

		/// <summary>Whether _From invited _To to the weekly tournament.</summary>
		public static bool Invited(long _From, long _To)
		{
			lock (m_Lock)
				return m_Invitations.Contains(Tuple.Create(_From, _To));
		}
		#endregion
	}
}
