// The game server's plain stand-in: the blackjack family (BLACKJACK_SHOWTABLES, SHOWTABLESFORME, SHOWTABLE, PLAYNOW, CREATETABLE, OBSERVE, JOIN, PAYINTABLE, CREATEBET, CONFIRMBET, HIT, STAND, DOUBLEDOWN, SPLIT, SURRENDER, INSURE, STANDUP, LEAVE) over its BlackjackTables.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
	/// <summary>
	/// The blackjack commands as the client's packets send them (Network/Packets: -d table, -p
	/// place counted from 1, -m amount, -h hand, -D deal, -i True/False, -c category, -r auto
	/// rebuy). Tables answer with DESK (BlackjackTableInfo); the rounds run by themselves and push
	/// their events (BlackjackTable). One table of each category is open from the start; PLAYNOW
	/// opens another when all are full.
	/// </summary>
	public static class BlackjackHandlers
	{
		#region Fields
		private const long FIRST_TABLE_ID = 3001;
		private static readonly object s_Sync = new object();
		private static readonly Dictionary<Server, List<BlackjackTable>> s_Tables = new Dictionary<Server, List<BlackjackTable>>();
		#endregion

		public static void Register(Server _Server)
		{
			lock (s_Sync)
			{
				List<BlackjackTable> tables = new List<BlackjackTable>();
				foreach (Catalogue.TableCategory category in Catalogue.BlackjackCategories)
					tables.Add(new BlackjackTable(_Server, FIRST_TABLE_ID + tables.Count, category.ID, (int)(FIRST_TABLE_ID + tables.Count)));
				s_Tables[_Server] = tables;
			}
			_Server.Handle("BLACKJACK_SHOWTABLES", ShowTables);
			_Server.Handle("BLACKJACK_SHOWTABLESFORME", ShowTablesForMe);
			_Server.Handle("BLACKJACK_SHOWTABLE", ShowTable);
			_Server.Handle("BLACKJACK_PLAYNOW", PlayNow);
			_Server.Handle("BLACKJACK_OBSERVE", Observe);
			_Server.Handle("BLACKJACK_CREATETABLE", CreateTable);
			_Server.Handle("BLACKJACK_JOIN", Join);
			_Server.Handle("BLACKJACK_PAYINTABLE", PayIn);
			_Server.Handle("BLACKJACK_CREATEBET", (c, m) => WithSeat(c, m, (t, a) => t.CreateBet(a, m.GetDouble('m'))));
			_Server.Handle("BLACKJACK_CONFIRMBET", (c, m) => WithSeat(c, m, (t, a) => t.ConfirmBet(a, m.GetDouble('m'))));
			_Server.Handle("BLACKJACK_HIT", (c, m) => WithSeat(c, m, (t, a) => t.Decide(a, "HIT", m.GetInt('h'))));
			_Server.Handle("BLACKJACK_STAND", (c, m) => WithSeat(c, m, (t, a) => t.Decide(a, "STAND", m.GetInt('h'))));
			_Server.Handle("BLACKJACK_DOUBLEDOWN", (c, m) => WithSeat(c, m, (t, a) => t.Decide(a, "DOUBLEDOWN", m.GetInt('h'))));
			_Server.Handle("BLACKJACK_SPLIT", (c, m) => WithSeat(c, m, (t, a) => t.Decide(a, "SPLIT", m.GetInt('h'))));
			_Server.Handle("BLACKJACK_SURRENDER", (c, m) => WithSeat(c, m, (t, a) => t.Decide(a, "SURRENDER", m.GetInt('h'))));
			_Server.Handle("BLACKJACK_INSURE", (c, m) => WithSeat(c, m, (t, a) => t.Insure(a, IsTrue(m.Get('i', "false")))));
			_Server.Handle("BLACKJACK_STANDUP", (c, m) => WithSeat(c, m, (t, a) => t.Standup(c, a, false)));
			_Server.Handle("BLACKJACK_LEAVE", (c, m) => WithSeat(c, m, (t, a) => t.Standup(c, a, true)));
		}

		/// <summary>The tables of a server (for tests).</summary>
		public static List<BlackjackTable> Tables(Server _Server)
		{
			lock (s_Sync)
			{
				List<BlackjackTable> tables;
				return s_Tables.TryGetValue(_Server, out tables) ? new List<BlackjackTable>(tables) : new List<BlackjackTable>();
			}
		}

		#region Handlers
		/// <summary>"BLACKJACK_SHOWTABLES -c{category}": /R/P/DESKS/DESK of that category.</summary>
		private static void ShowTables(Connection _Connection, Command _Command)
		{
			int category = _Command.GetInt('c', 0);
			long account = _Connection.Account != null ? _Connection.Account.ID : 0;
			_Connection.Reply(_Command, new XElement("DESKS", Tables(_Connection.Server)
				.Where(t => !t.Private && (category == 0 || t.Category.ID == category)).Select(t => t.Desk(account))));
		}

		/// <summary>"BLACKJACK_SHOWTABLESFORME": /R/P/CATEGORY@ID, the highest category the balance affords.</summary>
		private static void ShowTablesForMe(Connection _Connection, Command _Command)
		{
			long chips = _Connection.Account != null ? _Connection.Account.Chips : 0;
			Catalogue.TableCategory best = Catalogue.BlackjackCategories.Where(c => c.MinBuyin <= chips).OrderByDescending(c => c.MinBuyin).FirstOrDefault()
				?? Catalogue.BlackjackCategories[0];
			_Connection.Reply(_Command, new XElement("CATEGORY", new XAttribute("ID", best.ID)));
		}

		/// <summary>"BLACKJACK_SHOWTABLE -d{table}": /R/P/DESK.</summary>
		private static void ShowTable(Connection _Connection, Command _Command)
		{
			BlackjackTable table = Find(_Connection.Server, _Command.GetLong('d'));
			if (table == null)
			{
				_Connection.Fail(_Command, "TABLE_NOT_FOUND");
				return;
			}
			_Connection.Reply(_Command, table.Desk(_Connection.Account != null ? _Connection.Account.ID : 0));
		}

		/// <summary>"BLACKJACK_PLAYNOW": /R/P/DESK of a table with a free seat (the client then joins it).</summary>
		private static void PlayNow(Connection _Connection, Command _Command)
		{
			if (!LoggedIn(_Connection, _Command))
				return;
			BlackjackTable table;
			lock (s_Sync)
			{
				List<BlackjackTable> tables = s_Tables[_Connection.Server];
				long chips = _Connection.Account.Chips;
				table = tables.Where(t => !t.Private && t.FreePlace >= 0 && t.Category.MinBuyin <= Math.Max(chips, 1)).OrderByDescending(t => t.SeatedCount).FirstOrDefault();
				if (table == null)
				{
					Catalogue.TableCategory category = Catalogue.BlackjackCategories[0];
					long id = FIRST_TABLE_ID + tables.Count;
					table = new BlackjackTable(_Connection.Server, id, category.ID, (int)id);
					tables.Add(table);
				}
			}
			_Connection.Reply(_Command, table.Desk(_Connection.Account.ID));
		}

		/// <summary>
		/// "BLACKJACK_CREATETABLE -c{category} -P{private 0/1}": opens a new table of the category
		/// (CreateBlackjackTable); /R/P/DESK (the client then joins it).
		/// </summary>
		private static void CreateTable(Connection _Connection, Command _Command)
		{
			if (!LoggedIn(_Connection, _Command))
				return;
			int categoryID = _Command.GetInt('c', Catalogue.BlackjackCategories[0].ID);
			Catalogue.TableCategory category = Catalogue.BlackjackCategories.FirstOrDefault(c => c.ID == categoryID) ?? Catalogue.BlackjackCategories[0];
			BlackjackTable table;
			lock (s_Sync)
			{
				List<BlackjackTable> tables = s_Tables[_Connection.Server];
				long id = FIRST_TABLE_ID + tables.Count;
				table = new BlackjackTable(_Connection.Server, id, category.ID, (int)id);
				table.Private = IsTrue(_Command.Get('P', "0"));
				tables.Add(table);
			}
			_Connection.Reply(_Command, table.Desk(_Connection.Account.ID));
		}

		/// <summary>"BLACKJACK_OBSERVE -d{table}": watches the table; /R/P/DESK.</summary>
		private static void Observe(Connection _Connection, Command _Command)
		{
			BlackjackTable table = Find(_Connection.Server, _Command.GetLong('d'));
			if (table == null)
			{
				_Connection.Fail(_Command, "TABLE_NOT_FOUND");
				return;
			}
			table.Watch(_Connection);
			_Connection.Reply(_Command, table.Desk(_Connection.Account != null ? _Connection.Account.ID : 0));
		}

		/// <summary>
		/// "BLACKJACK_JOIN -d{table} -p{place from 1} -m{buy-in} -r{auto rebuy}": sits down with
		/// the buy-in taken from the balance; /R/P/DESK with the seat.
		/// </summary>
		private static void Join(Connection _Connection, Command _Command)
		{
			if (!LoggedIn(_Connection, _Command))
				return;
			BlackjackTable table = Find(_Connection.Server, _Command.GetLong('d'));
			if (table == null)
			{
				_Connection.Fail(_Command, "TABLE_NOT_FOUND");
				return;
			}
			string error;
			BlackjackTable.Seat seat = table.Join(_Connection, _Connection.Account, _Command.GetInt('p', 0) - 1,
				_Command.GetDouble('m', table.Category.MinBuyin), IsTrue(_Command.Get('r', "0")), out error);
			if (seat == null)
			{
				_Connection.Fail(_Command, error);
				return;
			}
			_Connection.Reply(_Command, table.Desk(_Connection.Account.ID));
		}

		/// <summary>"BLACKJACK_PAYINTABLE -d -m -r": adds chips to the seat.</summary>
		private static void PayIn(Connection _Connection, Command _Command)
		{
			if (!LoggedIn(_Connection, _Command))
				return;
			BlackjackTable table = Find(_Connection.Server, _Command.GetLong('d'));
			if (table == null || !table.PayIn(_Connection.Account, _Command.GetDouble('m')))
			{
				_Connection.Fail(_Command, "PAYIN_FAILED");
				return;
			}
			_Connection.Reply(_Command);
		}

		/// <summary>Runs a seat's command on its table; requests get OK (or ERROR when no table).</summary>
		private static void WithSeat(Connection _Connection, Command _Command, Action<BlackjackTable, UserAccount> _Do)
		{
			if (!LoggedIn(_Connection, _Command))
				return;
			BlackjackTable table = Find(_Connection.Server, _Command.GetLong('d'));
			if (table == null)
			{
				_Connection.Fail(_Command, "TABLE_NOT_FOUND");
				return;
			}
			_Do(table, _Connection.Account);
			_Connection.Reply(_Command);
		}
		#endregion

		#region Private
		private static BlackjackTable Find(Server _Server, long _ID)
		{
			return Tables(_Server).FirstOrDefault(t => t.ID == _ID);
		}

		private static bool LoggedIn(Connection _Connection, Command _Command)
		{
			if (_Connection.Account != null)
				return true;
			_Connection.Fail(_Command, "NOT_LOGGED_IN");
			return false;
		}

		private static bool IsTrue(string _Value)
		{
			_Value = (_Value ?? string.Empty).Trim();
			return _Value == "1" || string.Equals(_Value, "true", StringComparison.OrdinalIgnoreCase);
		}
		#endregion
	}
}
