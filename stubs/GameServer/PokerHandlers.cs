// The game server's plain stand-in: the poker table family (OBSERVE, RESERVE, JOIN, SETMONEY, FOLD, CHECK, CALL, BET, RAISE, ANTE, SBLIND, BBLIND, SITOUT, RETURN, STANDUP, LEAVEDESK, NEED_TIMEOUT) over its PokerTables.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
	/// <summary>
	/// The poker commands as the client's packets send them (Network/Packets: -d desk, -p place
	/// counted from 0, -m chips, -r auto rebuy 0/1). Every table of Catalogue.PokerTables is open
	/// from the start with the catalogue's players seated; the hands run by themselves
	/// (PokerTable). JOIN has no constructor in the client's tree (Bases_additions.cs
	/// JoinPokerTable); its command is taken as "JOIN -d{desk} -p{place} -m{chips} -r{0|1}" and
	/// answered /R/P/STATE@D_PLACE, which its parser reads. A private table the lobby created
	/// (LobbyHandlers, which also answers DESKS and PLAYNOW) gets its PokerTable when first asked
	/// for; the lobby is told who sits and watches.
	/// </summary>
	public static class PokerHandlers
	{
		#region Fields
		private static readonly object s_Sync = new object();
		private static readonly Dictionary<Server, List<PokerTable>> s_Tables = new Dictionary<Server, List<PokerTable>>();
		#endregion

		public static void Register(Server _Server)
		{
			lock (s_Sync)
			{
				List<PokerTable> tables = new List<PokerTable>();
				foreach (Catalogue.PokerTable table in Catalogue.PokerTables)
					tables.Add(new PokerTable(_Server, table, (int)table.ID));
				s_Tables[_Server] = tables;
			}
			_Server.Handle("OBSERVE", Observe);
			_Server.Handle("RESERVE", Reserve);
			_Server.Handle("JOIN", Join);
			_Server.Handle("SETMONEY", SetMoney);
			foreach (string verb in new[] { "FOLD", "CHECK", "CALL", "BET", "RAISE" })
			{
				string action = verb;
				_Server.Handle(action, (c, m) => WithTable(c, m, (t, a) => t.Action(a.ID, action, m.GetLong('m'))));
			}
			foreach (string verb in new[] { "ANTE", "SBLIND", "BBLIND" })
			{
				string blind = verb;
				_Server.Handle(blind, (c, m) => WithTable(c, m, (t, a) => t.PostBlind(a.ID, blind)));
			}
			_Server.Handle("NEED_TIMEOUT", (c, m) => WithTable(c, m, (t, a) => t.NeedTimeout(a.ID)));
			_Server.Handle("SITOUT", SitOut);
			_Server.Handle("RETURN", (c, m) => WithTable(c, m, (t, a) => t.Return(a.ID), "NOT_SEATED"));
			_Server.Handle("STANDUP", (c, m) => WithTable(c, m, (t, a) =>
			{
				LobbyHandlers.StandUp(t.ID, a.ID);
				return t.Standup(a.ID);
			}, "NOT_SEATED"));
			_Server.Handle("LEAVEDESK", LeaveDesk);
		}

		/// <summary>The tables of a server (for tests).</summary>
		public static List<PokerTable> Tables(Server _Server)
		{
			lock (s_Sync)
			{
				List<PokerTable> tables;
				return s_Tables.TryGetValue(_Server, out tables) ? new List<PokerTable>(tables) : new List<PokerTable>();
			}
		}

		/// <summary>The table with that ID; a table of the lobby that has none yet gets one.</summary>
		public static PokerTable Find(Server _Server, long _ID)
		{
			lock (s_Sync)
			{
				List<PokerTable> tables;
				if (!s_Tables.TryGetValue(_Server, out tables))
					return null;
				PokerTable table = tables.FirstOrDefault(t => t.ID == _ID);
				if (table != null)
					return table;

				LobbyHandlers.LobbyTable lobby = LobbyHandlers.FindTable(_ID);
				if (lobby == null)
					return null;
				Catalogue.PokerTable info = new Catalogue.PokerTable
				{
					ID = lobby.ID, DeskType = lobby.DeskType, Speed = lobby.Speed, FlopPercent = lobby.FlopPercent,
					HandsPerHour = lobby.HandsPerHour, AveragePot = lobby.AveragePot,
					Players = lobby.Players.Where(p => _Server.Accounts.Find(p.ID) == null).ToArray(),
				};
				table = new PokerTable(_Server, info, (int)lobby.ID, lobby.Places);
				tables.Add(table);
				return table;
			}
		}

		#region Handlers
		/// <summary>"OBSERVE -d{desk}": /R/P with the table's state; the connection gets its events from now on.</summary>
		private static void Observe(Connection _Connection, Command _Command)
		{
			PokerTable table = Find(_Connection.Server, _Command.GetLong('d'));
			if (table == null)
			{
				_Connection.Fail(_Command, "TABLE_NOT_FOUND");
				return;
			}
			table.Watch(_Connection);
			if (_Connection.Account != null)
				LobbyHandlers.Watch(table.ID, _Connection.Account.ID);
			_Connection.Reply(_Command, table.State(_Connection.Account != null ? _Connection.Account.ID : 0));
		}

		/// <summary>"RESERVE -d{desk} [-p{place}]": holds the seat while the player picks the buy-in (no reply).</summary>
		private static void Reserve(Connection _Connection, Command _Command)
		{
			PokerTable table = Find(_Connection.Server, _Command.GetLong('d'));
			if (table != null && _Connection.Account != null)
				table.Reserve(_Connection.Account.ID, _Command.Has('p') ? _Command.GetInt('p', -1) : -1);
		}

		/// <summary>"JOIN -d{desk} -p{place} -m{chips} -r{0|1}": /R/P/STATE@D_PLACE, the place taken.</summary>
		private static void Join(Connection _Connection, Command _Command)
		{
			if (!LoggedIn(_Connection, _Command))
				return;
			PokerTable table = Find(_Connection.Server, _Command.GetLong('d'));
			if (table == null)
			{
				_Connection.Fail(_Command, "TABLE_NOT_FOUND");
				return;
			}
			string error;
			long chips = (long)Math.Floor(_Command.GetDouble('m', 0));
			int place = table.Join(_Connection, _Connection.Account, _Command.GetInt('p', -1), chips, IsTrue(_Command.Get('r', "0")), out error);
			if (place < 0)
			{
				_Connection.Fail(_Command, error ?? "JOIN_FAILED");
				return;
			}
			PokerTable.Seat seat = table.Seats.FirstOrDefault(x => x != null && x.AccountID == _Connection.Account.ID);
			LobbyHandlers.SitDown(table.ID, _Connection.Account, place, seat != null ? seat.Chips : chips);
			_Connection.Reply(_Command, new XElement("STATE", new XAttribute("D_PLACE", place)));
		}

		/// <summary>"SETMONEY -d{desk} -m{chips} -r{0|1}": more chips from the balance to the seat.</summary>
		private static void SetMoney(Connection _Connection, Command _Command)
		{
			if (!LoggedIn(_Connection, _Command))
				return;
			PokerTable table = Find(_Connection.Server, _Command.GetLong('d'));
			string error = "TABLE_NOT_FOUND";
			if (table != null && table.AddMoney(_Connection.Account, (long)Math.Floor(_Command.GetDouble('m', 0)), IsTrue(_Command.Get('r', "0")), out error))
				_Connection.Reply(_Command);
			else
				_Connection.Fail(_Command, error ?? "SETMONEY_FAILED");
		}

		/// <summary>"SITOUT -d{desk}": /R/P/SITOUT@TIME, the seconds the seat is kept.</summary>
		private static void SitOut(Connection _Connection, Command _Command)
		{
			if (!LoggedIn(_Connection, _Command))
				return;
			PokerTable table = Find(_Connection.Server, _Command.GetLong('d'));
			int time = table != null ? table.SitOut(_Connection.Account.ID) : -1;
			if (time < 0)
				_Connection.Fail(_Command, "NOT_SEATED");
			else
				_Connection.Reply(_Command, new XElement("SITOUT", new XAttribute("TIME", time)));
		}

		/// <summary>"LEAVEDESK -d{desk}": the seat (if any) is left and the table's events stop.</summary>
		private static void LeaveDesk(Connection _Connection, Command _Command)
		{
			PokerTable table = Find(_Connection.Server, _Command.GetLong('d'));
			if (table == null)
			{
				_Connection.Fail(_Command, "TABLE_NOT_FOUND");
				return;
			}
			if (_Connection.Account != null)
			{
				table.Standup(_Connection.Account.ID);
				LobbyHandlers.Leave(table.ID, _Connection.Account.ID);
			}
			table.Unwatch(_Connection);
			_Connection.Reply(_Command);
		}

		#endregion

		#region Helpers
		private static bool LoggedIn(Connection _Connection, Command _Command)
		{
			if (_Connection.Account != null)
				return true;
			_Connection.Fail(_Command, "NOT_LOGGED_IN");
			return false;
		}

		/// <summary>Runs _Do on the -d table with the account; answers OK, or _Error when it returns false.</summary>
		private static void WithTable(Connection _Connection, Command _Command, Func<PokerTable, UserAccount, bool> _Do, string _Error = "NOT_YOUR_TURN")
		{
			if (!LoggedIn(_Connection, _Command))
				return;
			PokerTable table = Find(_Connection.Server, _Command.GetLong('d'));
			if (table == null)
			{
				_Connection.Fail(_Command, "TABLE_NOT_FOUND");
				return;
			}
			if (_Do(table, _Connection.Account))
				_Connection.Reply(_Command);
			else
				_Connection.Fail(_Command, _Error);
		}

		private static bool IsTrue(string _Value)
		{
			return _Value == "1" || string.Equals(_Value, "true", StringComparison.OrdinalIgnoreCase);
		}
		#endregion
	}
}
