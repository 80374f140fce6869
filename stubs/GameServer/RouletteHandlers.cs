// The game server's plain stand-in: the roulette family (ROULETTE_SHOWTABLES, SHOWTABLESFORME, SHOWTABLE, PLAYNOW, CREATETABLE, OBSERVE, JOIN, PAYINTABLE, CREATEBETS, CANCELBETS, CONFIRMBETS, STANDUP, LEAVE) over its RouletteTables.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
	/// <summary>
	/// The roulette commands as the client's packets send them (Network/Packets: -d table, -t
	/// roulette type by name or number, -c category, -m amount, -s spin, -b "hash=amount,..", -a
	/// all). Tables answer with TABLE (RouletteTableInfo); spins run by themselves and push their
	/// events (RouletteTable). One table of each category and type is open from the start; PLAYNOW
	/// opens another when all of the type are full.
	/// </summary>
	public static class RouletteHandlers
	{
		#region Fields
		private const long FIRST_TABLE_ID = 2001;
		private static readonly string[] TYPES = { "French", "American", "European" };
		private static readonly object s_Sync = new object();
		private static readonly Dictionary<Server, List<RouletteTable>> s_Tables = new Dictionary<Server, List<RouletteTable>>();
		#endregion

		public static void Register(Server _Server)
		{
			lock (s_Sync)
			{
				List<RouletteTable> tables = new List<RouletteTable>();
				foreach (Catalogue.TableCategory category in Catalogue.RouletteCategories)
					for (int type = 0; type < TYPES.Length; type++)
						tables.Add(new RouletteTable(_Server, FIRST_TABLE_ID + tables.Count, type, category.ID, (int)(FIRST_TABLE_ID + tables.Count)));
				s_Tables[_Server] = tables;
			}
			_Server.Handle("ROULETTE_SHOWTABLES", ShowTables);
			_Server.Handle("ROULETTE_SHOWTABLESFORME", ShowTablesForMe);
			_Server.Handle("ROULETTE_SHOWTABLE", (c, m) => WithTable(c, m, false, t => { }));
			_Server.Handle("ROULETTE_PLAYNOW", PlayNow);
			_Server.Handle("ROULETTE_CREATETABLE", CreateTable);
			_Server.Handle("ROULETTE_OBSERVE", (c, m) => WithTable(c, m, false, t => t.Watch(c)));
			_Server.Handle("ROULETTE_JOIN", Join);
			_Server.Handle("ROULETTE_PAYINTABLE", (c, m) => WithTable(c, m, true, t => t.PayIn(c.Account, m.GetDouble('m'))));
			_Server.Handle("ROULETTE_CREATEBETS", (c, m) => WithTable(c, m, true, t => t.Bets(c.Account.ID, m.GetLong('s'), m.Get('b'), false)));
			_Server.Handle("ROULETTE_CANCELBETS", (c, m) => WithTable(c, m, true, t => t.Bets(c.Account.ID, m.GetLong('s'), m.Get('b'), m.Get('a') == "1")));
			_Server.Handle("ROULETTE_CONFIRMBETS", (c, m) => WithTable(c, m, true, t => t.Confirm(c.Account.ID, m.GetLong('s'))));
			_Server.Handle("ROULETTE_STANDUP", (c, m) => WithTable(c, m, true, t => t.Standup(c, c.Account.ID, false)));
			_Server.Handle("ROULETTE_LEAVE", (c, m) => WithTable(c, m, true, t => t.Standup(c, c.Account.ID, true)));
		}

		/// <summary>The tables of a server (for tests).</summary>
		public static List<RouletteTable> Tables(Server _Server)
		{
			lock (s_Sync)
			{
				List<RouletteTable> tables;
				return s_Tables.TryGetValue(_Server, out tables) ? new List<RouletteTable>(tables) : new List<RouletteTable>();
			}
		}

		#region Handlers
		/// <summary>"ROULETTE_SHOWTABLES -t{types} -c{category} -e -v -n{count}": /R/P/TABLES/TABLE.</summary>
		private static void ShowTables(Connection _Connection, Command _Command)
		{
			int[] types = (_Command.Get('t') ?? string.Empty).Split(',').Select(ParseType).Where(t => t >= 0).ToArray();
			int category = _Command.GetInt('c', 0);
			_Connection.Reply(_Command, new XElement("TABLES", Tables(_Connection.Server)
				.Where(t => !t.Private && (category == 0 || t.Category.ID == category) && (types.Length == 0 || types.Contains(t.Type)))
				.Take(Math.Max(1, _Command.GetInt('n', 20))).Select(t => t.TableXml(AccountID(_Connection)))));
		}

		/// <summary>"ROULETTE_SHOWTABLESFORME": /R/P/CATEGORY@ID, the highest category the balance affords.</summary>
		private static void ShowTablesForMe(Connection _Connection, Command _Command)
		{
			long chips = _Connection.Account != null ? _Connection.Account.Chips : 0;
			Catalogue.TableCategory best = Catalogue.RouletteCategories.Where(c => c.MinBuyin <= chips).OrderByDescending(c => c.MinBuyin).FirstOrDefault()
				?? Catalogue.RouletteCategories[0];
			_Connection.Reply(_Command, new XElement("CATEGORY", new XAttribute("ID", best.ID)));
		}

		/// <summary>"ROULETTE_PLAYNOW -t{type}": /R/P/TABLE of the type with a free seat (the client then joins it).</summary>
		private static void PlayNow(Connection _Connection, Command _Command)
		{
			if (!LoggedIn(_Connection, _Command))
				return;
			int type = Math.Max(0, ParseType(_Command.Get('t')));
			long chips = _Connection.Account.Chips;
			RouletteTable table = Tables(_Connection.Server).Where(t => !t.Private && t.Type == type && t.SeatedCount < RouletteTable.PLACES && t.Category.MinBuyin <= Math.Max(chips, 1))
				.OrderByDescending(t => t.Category.MinBuyin).FirstOrDefault() ?? Open(_Connection.Server, type, Catalogue.RouletteCategories[0].ID, false);
			_Connection.Reply(_Command, table.TableXml(_Connection.Account.ID));
		}

		/// <summary>"ROULETTE_CREATETABLE -t{type} -c{category} -P{private 0/1}": /R/P/TABLE of a new table.</summary>
		private static void CreateTable(Connection _Connection, Command _Command)
		{
			if (!LoggedIn(_Connection, _Command))
				return;
			RouletteTable table = Open(_Connection.Server, Math.Max(0, ParseType(_Command.Get('t'))), _Command.GetInt('c', 0), _Command.Get('P') == "1");
			_Connection.Reply(_Command, table.TableXml(_Connection.Account.ID));
		}

		/// <summary>"ROULETTE_JOIN -d{table} -m{buy-in} -r{auto rebuy}": sits down; /R/P/TABLE with the seat.</summary>
		private static void Join(Connection _Connection, Command _Command)
		{
			if (!LoggedIn(_Connection, _Command))
				return;
			RouletteTable table = Find(_Connection.Server, _Command.GetLong('d'));
			string error = "TABLE_NOT_FOUND";
			if (table == null || table.Join(_Connection, _Connection.Account, _Command.GetDouble('m'), out error) == null)
			{
				_Connection.Fail(_Command, error);
				return;
			}
			_Connection.Reply(_Command, table.TableXml(_Connection.Account.ID));
		}

		/// <summary>
		/// Runs a command on its table (-d); requests get /R/P/TABLE, or ERROR when there is no
		/// such table (or no login where _Seat says one is needed).
		/// </summary>
		private static void WithTable(Connection _Connection, Command _Command, bool _Seat, Action<RouletteTable> _Do)
		{
			if (_Seat && !LoggedIn(_Connection, _Command))
				return;
			RouletteTable table = Find(_Connection.Server, _Command.GetLong('d'));
			if (table == null)
			{
				_Connection.Fail(_Command, "TABLE_NOT_FOUND");
				return;
			}
			_Do(table);
			_Connection.Reply(_Command, table.TableXml(AccountID(_Connection)));
		}
		#endregion

		#region Private
		private static RouletteTable Open(Server _Server, int _Type, int _Category, bool _Private)
		{
			lock (s_Sync)
			{
				List<RouletteTable> tables = s_Tables[_Server];
				long id = FIRST_TABLE_ID + tables.Count;
				RouletteTable table = new RouletteTable(_Server, id, _Type, _Category, (int)id) { Private = _Private };
				tables.Add(table);
				return table;
			}
		}

		/// <summary>A RouletteType by name ("European") or number; -1 when neither.</summary>
		private static int ParseType(string _Value)
		{
			_Value = (_Value ?? string.Empty).Trim();
			int number;
			if (int.TryParse(_Value, out number))
				return number;
			return Array.FindIndex(TYPES, t => string.Equals(t, _Value, StringComparison.OrdinalIgnoreCase));
		}

		private static RouletteTable Find(Server _Server, long _ID)
		{
			return Tables(_Server).FirstOrDefault(t => t.ID == _ID);
		}

		private static long AccountID(Connection _Connection)
		{
			return _Connection.Account != null ? _Connection.Account.ID : 0;
		}

		private static bool LoggedIn(Connection _Connection, Command _Command)
		{
			if (_Connection.Account != null)
				return true;
			_Connection.Fail(_Command, "NOT_LOGGED_IN");
			return false;
		}
		#endregion
	}
}
