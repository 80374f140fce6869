// The game server's plain stand-in: the lobby (poker table lists, friends' tables, private tables) and the social commands (players, buddies, chat, gifts, chips, inbox, coin purchases), from what it keeps in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
	/// <summary>
	/// The poker tables the lobby lists (the catalogue's public tables and the private ones players
	/// create), the players who sit or watch at each (other table handlers call SitDown, StandUp,
	/// Watch and Leave), the friend requests, the inbox threads and the gifts players own.
	/// Everything lives as long as the server runs.
	/// </summary>
	public static class LobbyHandlers
	{
		#region Data
		/// <summary>
		/// A poker table of the lobby: a catalogue table or a private one.
		/// </summary>
		public sealed class LobbyTable
		{
			public long ID;
			public int DeskType;
			public int Speed;
			public int Places;
			public bool Private;
			public bool Pro;
			public long SmallBlind, BigBlind, MinBuyin, MaxBuyin;
			public int FlopPercent;
			public double HandsPerHour, AveragePot;
			public long CreatorID;
			/// <summary>
			/// DESKTYPE: 0, or the tournament of a table TournamentHandlers opened (not listed).
			/// </summary>
			public int TournamentType;
			/// <summary>
			/// Seated players: stand-in players of the catalogue and players of this server.
			/// </summary>
			public readonly List<Catalogue.TablePlayer> Players = new List<Catalogue.TablePlayer>();
			/// <summary>
			/// Accounts that sit or watch (chat goes to them).
			/// </summary>
			public readonly HashSet<long> Listeners = new HashSet<long>();

			public bool IsFull { get { return Players.Count >= Places; } }
		}

		/// <summary>
		/// One private message of an inbox thread.
		/// </summary>
		private sealed class InboxMessage
		{
			public long ID;
			public long From;
			public string Text;
			public long Date;
			public bool Deleted;
		}

		/// <summary>
		/// The conversation of two players.
		/// </summary>
		private sealed class InboxThread
		{
			public long ID;
			public long A, B;
			public readonly List<InboxMessage> Messages = new List<InboxMessage>();
			public readonly Dictionary<long, long> ReadUpTo = new Dictionary<long, long>();
			public readonly HashSet<long> RemovedFor = new HashSet<long>();

			public long Other(long _Me) { return _Me == A ? B : A; }
		}

		/// <summary>
		/// Chips a player must keep to send chips (GETTRANSFERLIMIT / TRANSFER), as the client's
		/// UIDialogChipsSend asks.
		/// </summary>
		public const long TRANSFER_MIN_BALANCE = 30000;
		/// <summary>
		/// The most chips a player may send a day (GETTRANSFERLIMIT answers 0 once sent).
		/// </summary>
		public const long TRANSFER_MAX = 1000000;

		private static readonly object m_Lock = new object();
		private static readonly List<LobbyTable> m_Tables = new List<LobbyTable>();
		private static readonly Dictionary<long, HashSet<long>> m_Friends = new Dictionary<long, HashSet<long>>();
		private static readonly Dictionary<long, HashSet<long>> m_Requests = new Dictionary<long, HashSet<long>>();
		/// <summary>
		/// Chips each player sent on the day (under Accounts.Sync).
		/// </summary>
		private static readonly Dictionary<long, KeyValuePair<DateTime, long>> m_Sent = new Dictionary<long, KeyValuePair<DateTime, long>>();
		private static readonly List<InboxThread> m_Threads = new List<InboxThread>();
		/// <summary>
		/// The gifts each player keeps (under its own lock: PLAYER reads them under Accounts.Sync).
		/// </summary>
		private static readonly Dictionary<long, Dictionary<string, int[]>> m_Gifts = new Dictionary<long, Dictionary<string, int[]>>();
		private static long m_NextTableID = 5001;
		private static long m_NextThreadID = 1;
		private static long m_NextMessageID = 1;
		#endregion

		public static void Register(Server _Server)
		{
			lock (m_Lock)
			{
				if (m_Tables.Count == 0)
				{
					foreach (Catalogue.PokerTable table in Catalogue.PokerTables)
						m_Tables.Add(FromCatalogue(table));
				}
			}

			_Server.Handle("DESKS", Desks);
			_Server.Handle("DESKSINFO", DesksInfo);
			_Server.Handle("DESK", DesksInfo);
			_Server.Handle("SEARCHUSER", SearchUser);
			_Server.Handle("CREATEPRIVATEDESK", CreatePrivateDesk);
			_Server.Handle("PLAYNOW", PlayNow);

			_Server.Handle("FINDUSERS", FindUsers);
			_Server.Handle("ADDBUDDY", AddBuddy);
			_Server.Handle("ACCEPTBUDDY", AcceptBuddy);
			_Server.Handle("REMOVEBUDDY", RemoveBuddy);
			_Server.Handle("INVITEBUDDY", InviteBuddy);
			_Server.Handle("CHATADD", ChatAdd);
			_Server.Handle("GIFT", Gift);
			_Server.Handle("BUYGIFT", Gift);
			_Server.Handle("GETGIFTS", GetGifts);
			_Server.Handle("REMOVEGIFT", RemoveGift);
			_Server.Handle("GETTRANSFERLIMIT", GetTransferLimit);
			_Server.Handle("TRANSFER", Transfer);
			_Server.Handle("GETMESSAGETHREADS", GetMessageThreads);
			_Server.Handle("GETMESSAGETHREAD", GetMessageThread);
			_Server.Handle("POSTMESSAGE", PostMessage);
			_Server.Handle("ADDMESSAGE", PostMessage);
			_Server.Handle("REMOVEMESSAGE", RemoveMessage);
			_Server.Handle("REMOVEMESSAGETHREAD", RemoveMessageThread);
		}

		#region Tables (for the other handlers)
		/// <summary>
		/// A copy of the lobby's tables.
		/// </summary>
		public static List<LobbyTable> Tables
		{
			get { lock (m_Lock) return new List<LobbyTable>(m_Tables); }
		}

		public static LobbyTable FindTable(long _ID)
		{
			lock (m_Lock) return m_Tables.FirstOrDefault(t => t.ID == _ID);
		}

		public static void AddTable(LobbyTable _Table)
		{
			lock (m_Lock) m_Tables.Add(_Table);
		}

		/// <summary>
		/// Seats a player of this server at a table (the first free seat when _Place is negative);
		/// false when the table is full or unknown.
		/// </summary>
		public static bool SitDown(long _TableID, UserAccount _Account, int _Place, long _TableChips)
		{
			lock (m_Lock)
			{
				LobbyTable table = m_Tables.FirstOrDefault(t => t.ID == _TableID);
				if (table == null)
					return false;
				table.Players.RemoveAll(p => p.ID == _Account.ID);
				if (table.IsFull)
					return false;
				if (_Place < 0 || table.Players.Any(p => p.Place == _Place))
					_Place = Enumerable.Range(0, table.Places).First(i => table.Players.All(p => p.Place != i));
				table.Players.Add(new Catalogue.TablePlayer(_Account.ID, _Account.Nick, _Account.Level, _Place, _TableChips));
				table.Listeners.Add(_Account.ID);
				return true;
			}
		}

		public static void StandUp(long _TableID, long _AccountID)
		{
			lock (m_Lock)
			{
				LobbyTable table = m_Tables.FirstOrDefault(t => t.ID == _TableID);
				if (table != null)
					table.Players.RemoveAll(p => p.ID == _AccountID);
			}
		}

		/// <summary>
		/// The player watches the table (gets its chat).
		/// </summary>
		public static void Watch(long _TableID, long _AccountID)
		{
			lock (m_Lock)
			{
				LobbyTable table = m_Tables.FirstOrDefault(t => t.ID == _TableID);
				if (table != null)
					table.Listeners.Add(_AccountID);
			}
		}

		/// <summary>
		/// The player left the table: he neither sits nor watches.
		/// </summary>
		public static void Leave(long _TableID, long _AccountID)
		{
			lock (m_Lock)
			{
				LobbyTable table = m_Tables.FirstOrDefault(t => t.ID == _TableID);
				if (table == null)
					return;
				table.Players.RemoveAll(p => p.ID == _AccountID);
				table.Listeners.Remove(_AccountID);
			}
		}

		/// <summary>
		/// DESK as TableInfo.Parse / PokerTableInfo read it (the catalogue's format).
		/// </summary>
		public static XElement Desk(LobbyTable _Table)
		{
			return new XElement("DESK",
				new XAttribute("ID", _Table.ID), new XAttribute("SERVER_ID", Catalogue.SERVER_ID), new XAttribute("GID", 0),
				new XAttribute("MINBET", _Table.SmallBlind), new XAttribute("MAXBET", _Table.BigBlind),
				new XAttribute("MINAMOUNT", _Table.MinBuyin), new XAttribute("MAXAMOUNT", _Table.MaxBuyin),
				new XAttribute("PLACES", _Table.Places), new XAttribute("SPEED", _Table.Speed), new XAttribute("FLOP_PERCENT", _Table.FlopPercent),
				new XAttribute("HANDS_PER_HOUR", _Table.HandsPerHour), new XAttribute("AVG_POT", _Table.AveragePot),
				new XAttribute("ACTIVE_PLACES", string.Join(",", _Table.Players.Select(p => p.Place.ToString()).ToArray())),
				new XAttribute("PLAYNOWAMOUNT", _Table.MinBuyin), new XAttribute("DESKTYPE", _Table.TournamentType),
				new XAttribute("PRIVATE", _Table.Private ? 1 : 0), new XAttribute("PRO", _Table.Pro ? 1 : 0), new XAttribute("VIP", 0), new XAttribute("RAKE", 0),
				new XElement("PLAYERS", _Table.Players.Select(p => new XElement("PLAYER",
					new XAttribute("ID", p.ID), new XAttribute("NICK", p.Nick), new XAttribute("LEVEL", p.Level),
					new XAttribute("D_PLACE", p.Place), new XAttribute("D_AMOUNT", p.TableChips),
					new XAttribute("ONLINE", 1), new XAttribute("GID", 0)))));
		}

		private static LobbyTable FromCatalogue(Catalogue.PokerTable _Table)
		{
			Catalogue.PokerDeskType type = Catalogue.PokerDeskTypes.First(d => d.ID == _Table.DeskType);
			LobbyTable table = new LobbyTable
			{
				ID = _Table.ID, DeskType = _Table.DeskType, Speed = _Table.Speed, Places = type.Places,
				SmallBlind = type.SmallBlind, BigBlind = type.BigBlind, MinBuyin = type.MinBuyin, MaxBuyin = type.MaxBuyin,
				FlopPercent = _Table.FlopPercent, HandsPerHour = _Table.HandsPerHour, AveragePot = _Table.AveragePot,
			};
			foreach (Catalogue.TablePlayer player in _Table.Players)
				table.Players.Add(new Catalogue.TablePlayer(player.ID, player.Nick, player.Level, player.Place, player.TableChips));
			return table;
		}
		#endregion

		#region Lobby
		/// <summary>
		/// "DESKS -c{count} -p{0|5|9} -e{0 empty|1 full|2 partly, joined by |} -g{speeds} -w{vip}
		/// [-b{small blind}] [-a{difficulty 1..3}] -v{access}" or "DESKS -P1 -c{count}" (pro tables):
		/// /R/P/DESKS/DESK of the tables that pass every filter given, fullest first.
		/// </summary>
		private static void Desks(Connection _Connection, Command _Command)
		{
			if (!LoggedIn(_Connection, _Command))
				return;

			int count = _Command.GetInt('c', 20);
			bool pro = _Command.GetInt('P', 0) == 1;
			int seats = _Command.GetInt('p', 0);
			HashSet<int> fill = Set(_Command.Raw('e', null));
			HashSet<int> speeds = Set(_Command.Raw('g', null));
			long minBet = _Command.GetLong('b', 0);
			int difficulty = _Command.GetInt('a', 0);

			long me = _Connection.Account.ID;
			List<XElement> found = AllDesks(_Connection.Server).Where(d =>
			{
				bool isPrivate = Attr(d, "PRIVATE") == 1;
				if ((Attr(d, "PRO") == 1) != pro)
					return false;
				if (isPrivate && !CanSee(Attr(d, "ID"), me))
					return false;
				if (pro)
					return true;
				int places = (int)Attr(d, "PLACES");
				int players = d.Descendants("PLAYER").Count();
				if (seats > 0 && places != seats)
					return false;
				if (fill != null)
				{
					int state = players == 0 ? 0 : (players >= places ? 1 : 2);
					if (!fill.Contains(state))
						return false;
				}
				if (speeds != null && !speeds.Contains((int)Attr(d, "SPEED")))
					return false;
				if (minBet > 0 && Attr(d, "MINBET") != minBet)
					return false;
				if (difficulty > 0 && DeskTypeOf(d) != difficulty)
					return false;
				return true;
			})
			.OrderByDescending(d => d.Descendants("PLAYER").Count()).ThenBy(d => Attr(d, "ID"))
			.Take(count > 0 ? count : int.MaxValue)
			.ToList();

			XElement desks = new XElement("DESKS", found);
			if (found.Count > 0)
				desks.SetAttributeValue("START_ID", Attr(found[0], "ID"));
			_Connection.Reply(_Command, desks);
		}

		/// <summary>
		/// "DESKSINFO -d{id}": /R/P/DESKS/DESK of that table; "DESK -d{id}" (a private table just
		/// created): /R/P/DESK.
		/// </summary>
		private static void DesksInfo(Connection _Connection, Command _Command)
		{
			if (!LoggedIn(_Connection, _Command))
				return;
			long id = _Command.GetLong('d', 0);
			XElement desk = AllDesks(_Connection.Server).FirstOrDefault(d => Attr(d, "ID") == id);
			if (desk == null)
			{
				_Connection.Fail(_Command, "DESK_NOT_FOUND");
				return;
			}
			_Connection.Reply(_Command, _Command.Verb == "DESK" ? desk : new XElement("DESKS", desk));
		}

		/// <summary>
		/// "SEARCHUSER -u{ids} -f0" (the tables of those players) or "SEARCHUSER -f1" (the tables of
		/// the caller's friends): /R/P/DESKS/DESK.
		/// </summary>
		private static void SearchUser(Connection _Connection, Command _Command)
		{
			if (!LoggedIn(_Connection, _Command))
				return;

			HashSet<long> players;
			if (_Command.GetInt('f', 0) == 1)
			{
				lock (m_Lock)
					players = new HashSet<long>(Friends(_Connection.Account.ID));
			}
			else
			{
				players = new HashSet<long>(Ids(_Command.Raw('u', string.Empty)));
			}

			XElement desks = new XElement("DESKS", AllDesks(_Connection.Server)
				.Where(d => d.Descendants("PLAYER").Any(p => players.Contains(Attr(p, "ID")))));
			_Connection.Reply(_Command, desks);
		}

		/// <summary>
		/// "CREATEPRIVATEDESK [-b{small blind}] [-P1] [-a{difficulty}] -n{places} -s{0|1 speed}":
		/// makes a private table of the stakes asked (the desk type of that small blind, or of the
		/// difficulty, else the smallest), holds a seat for the creator and replies /R/P/DESK. The
		/// table stands in the creator's and his friends' lists.
		/// </summary>
		private static void CreatePrivateDesk(Connection _Connection, Command _Command)
		{
			if (!LoggedIn(_Connection, _Command))
				return;

			long smallBlind = _Command.GetLong('b', 0);
			int difficulty = _Command.GetInt('a', 0);
			bool pro = _Command.GetInt('P', 0) == 1;
			int places = _Command.GetInt('n', 0);
			int speed = _Command.GetInt('s', 0) == 1 ? 1 : 0;

			Catalogue.PokerDeskType type = Catalogue.PokerDeskTypes.FirstOrDefault(d => smallBlind > 0 && d.SmallBlind == smallBlind)
				?? Catalogue.PokerDeskTypes.FirstOrDefault(d => difficulty > 0 && d.ID == difficulty)
				?? Catalogue.PokerDeskTypes[0];

			long chips;
			lock (_Connection.Server.Accounts.Sync)
				chips = _Connection.Account.Chips;
			if (chips < type.MinBuyin)
			{
				_Connection.Fail(_Command, "NOT_ENOUGH_CHIPS");
				return;
			}

			XElement desk;
			lock (m_Lock)
			{
				LobbyTable table = new LobbyTable
				{
					ID = m_NextTableID++, DeskType = type.ID, Speed = speed, Places = places == 5 || places == 9 ? places : type.Places,
					Private = true, Pro = pro, SmallBlind = type.SmallBlind, BigBlind = type.BigBlind,
					MinBuyin = type.MinBuyin, MaxBuyin = type.MaxBuyin, CreatorID = _Connection.Account.ID,
				};
				m_Tables.Add(table);
				desk = Desk(table);
			}
			// The creator's seat is held for him.
			PokerHandlers.Find(_Connection.Server, Attr(desk, "ID")).Reserve(_Connection.Account.ID, -1);
			_Connection.Reply(_Command, desk);
		}
		/// <summary>
		/// "PLAYNOW[ -n]": answers OK, then pushes C N="PLAYNOW" with M/DESK, the fullest public
		/// table with a free seat whose buy-in the caller's chips cover, where a seat is reserved for
		/// him (the client observes and joins it), or C N="PLAYNOW_FAILED" when there is none.
		/// </summary>
		private static void PlayNow(Connection _Connection, Command _Command)
		{
			if (!LoggedIn(_Connection, _Command))
				return;

			long chips;
			lock (_Connection.Server.Accounts.Sync)
				chips = _Connection.Account.Chips;
			XElement desk;
			lock (m_Lock)
			{
				LobbyTable table = m_Tables.Where(t => !t.Private && !t.Pro && t.TournamentType == 0 && !t.IsFull && t.MinBuyin <= chips)
					.OrderByDescending(t => t.Players.Count).ThenBy(t => t.ID).FirstOrDefault();
				desk = table != null ? Desk(table) : null;
			}
			if (desk != null)
				PokerHandlers.Find(_Connection.Server, Attr(desk, "ID")).Reserve(_Connection.Account.ID, -1);
			_Connection.Reply(_Command);
			_Connection.Server.Push(_Connection, desk != null ? Notify("PLAYNOW", new XElement("M", desk)) : Notify("PLAYNOW_FAILED", new XElement("M")));
		}
		#endregion

		#region Players and buddies
		/// <summary>
		/// "FINDUSERS -q{nick or e-mail, escaped} -l{max}" or "FINDUSERS -u{id} -l{max}":
		/// /R/P/PLAYERS/BDY of the players found (nick or e-mail starting with the text, any case).
		/// </summary>
		private static void FindUsers(Connection _Connection, Command _Command)
		{
			if (!LoggedIn(_Connection, _Command))
				return;

			int max = _Command.GetInt('l', 20);
			long id = _Command.GetLong('u', 0);
			string query = (_Command.Get('q', string.Empty) ?? string.Empty).Trim();

			Server server = _Connection.Server;
			HashSet<long> online = Online(server);
			XElement players = new XElement("PLAYERS");
			lock (server.Accounts.Sync)
			{
				IEnumerable<UserAccount> found = server.Accounts.All.Where(a =>
					id != 0 ? a.ID == id
					: query.Length > 0 && ((a.Nick ?? string.Empty).StartsWith(query, StringComparison.OrdinalIgnoreCase)
						|| (!string.IsNullOrEmpty(a.Login) && a.Login.StartsWith(query, StringComparison.OrdinalIgnoreCase))));
				foreach (UserAccount account in found.OrderBy(a => a.Nick).Take(max > 0 ? max : 20))
				{
					XElement node = LoginHandlers.Player(account);
					node.Name = "BDY";
					node.SetAttributeValue("ONLINE", online.Contains(account.ID) ? 1 : 0);
					players.Add(node);
				}
			}
			_Connection.Reply(_Command, players);
		}

		/// <summary>
		/// "ADDBUDDY -u{id}": makes the friendship at once (the client builds no ACCEPTBUDDY and
		/// reads no FRIENDSHIP_REQUEST, so nobody could answer a request), with no user event (it
		/// reads no ACCEPTED_AS_BUDDY either). Replies /R/P/CODE VALUE 1; an unknown player or the
		/// caller himself is an error with ERROR_ID.
		/// </summary>
		private static void AddBuddy(Connection _Connection, Command _Command)
		{
			if (!LoggedIn(_Connection, _Command))
				return;

			Server server = _Connection.Server;
			UserAccount me = _Connection.Account;
			long id = _Command.GetLong('u', 0);
			UserAccount other = server.Accounts.Find(id);
			if (other == null || other.ID == me.ID)
			{
				_Connection.Fail(_Command, "PLAYER_NOT_FOUND", "ADDBUDDY_ERROR_NOT_FOUND");
				return;
			}

			lock (m_Lock)
			{
				Requests(me.ID).Remove(id);
				MakeFriends(server, me.ID, id);
			}
			_Connection.Reply(_Command, new XElement("CODE", new XAttribute("VALUE", 1)));
		}

		/// <summary>
		/// "ACCEPTBUDDY -n{id}": accepts the player's friendship request.
		/// </summary>
		private static void AcceptBuddy(Connection _Connection, Command _Command)
		{
			if (!LoggedIn(_Connection, _Command))
				return;

			Server server = _Connection.Server;
			UserAccount me = _Connection.Account;
			long id = _Command.GetLong('n', 0);
			bool accepted;
			lock (m_Lock)
			{
				accepted = Requests(me.ID).Remove(id);
				if (accepted)
					MakeFriends(server, me.ID, id);
			}
			if (!accepted)
			{
				_Connection.Fail(_Command, "NO_REQUEST");
				return;
			}
			_Connection.Reply(_Command);
		}

		/// <summary>
		/// "REMOVEBUDDY -p{id}": ends the friendship (both ways).
		/// </summary>
		private static void RemoveBuddy(Connection _Connection, Command _Command)
		{
			if (!LoggedIn(_Connection, _Command))
				return;

			Server server = _Connection.Server;
			long me = _Connection.Account.ID;
			long id = _Command.GetLong('p', 0);
			lock (m_Lock)
			{
				Friends(me).Remove(id);
				Friends(id).Remove(me);
				Requests(me).Remove(id);
			}
			lock (server.Accounts.Sync)
				SocialHandlers.Unfriend(me, id);
			_Connection.Reply(_Command);
		}

		/// <summary>
		/// "INVITEBUDDY -p{id} -d{desk}": sends the player a GAME_INVITE user event for the table.
		/// </summary>
		private static void InviteBuddy(Connection _Connection, Command _Command)
		{
			if (!LoggedIn(_Connection, _Command))
				return;

			Server server = _Connection.Server;
			UserAccount me = _Connection.Account;
			long id = _Command.GetLong('p', 0);
			long desk = _Command.GetLong('d', 0);
			if (server.Accounts.Find(id) == null)
			{
				_Connection.Fail(_Command, "PLAYER_NOT_FOUND");
				return;
			}
			EventHandlers.Add(server, id, new XElement("EVENT", new XAttribute("TYPE", "GAME_INVITE"),
				new XAttribute("FROM_ID", me.ID), new XAttribute("NICK", me.Nick), new XAttribute("DESK_ID", desk), new XAttribute("GID", 0)));
			_Connection.Reply(_Command);
		}

		/// <summary>
		/// "CHATADD -d{desk} -m{escaped text}": relays the message to everyone at the table (and the
		/// sender) as the notification &lt;C N="CHAT" DESK=".."&gt;&lt;M WHO="id" NICK=".." TEXT=".."/&gt;.
		/// </summary>
		private static void ChatAdd(Connection _Connection, Command _Command)
		{
			if (!LoggedIn(_Connection, _Command))
				return;

			UserAccount me = _Connection.Account;
			long desk = _Command.GetLong('d', 0);
			string text = _Command.Get('m', string.Empty) ?? string.Empty;
			if (text.Length == 0)
			{
				_Connection.Fail(_Command, "EMPTY_MESSAGE");
				return;
			}

			HashSet<long> listeners = new HashSet<long>();
			lock (m_Lock)
			{
				LobbyTable table = m_Tables.FirstOrDefault(t => t.ID == desk);
				if (table != null)
				{
					listeners.UnionWith(table.Listeners);
					listeners.UnionWith(table.Players.Select(p => p.ID));
				}
			}
			listeners.Add(me.ID);

			_Connection.Reply(_Command);
			string xml = Notify("CHAT", new XElement("M", new XAttribute("WHO", me.ID), new XAttribute("NICK", me.Nick),
				new XAttribute("TEXT", text), new XAttribute("TIME", DateTimeOffset.UtcNow.ToUnixTimeSeconds())), desk);
			foreach (long id in listeners)
				_Connection.Server.Push(id, xml);
		}
		#endregion

		#region Gifts and chips
		/// <summary>
		/// "GIFT -g{type} -u{ids}" (and "BUYGIFT"): buys the shop item for each player (the caller
		/// when none is given) at its price in chips (coins for VIP items); a property item is kept
		/// by each receiver (GETGIFTS). Replies /R/P/GIFT TYPEID; no user event tells the receivers
		/// (the client reads no GIFT_RECEIVED).
		/// </summary>
		private static void Gift(Connection _Connection, Command _Command)
		{
			if (!LoggedIn(_Connection, _Command))
				return;

			Server server = _Connection.Server;
			UserAccount me = _Connection.Account;
			string type = _Command.Get('g', string.Empty) ?? string.Empty;
			XElement item = ShopItem(type);
			if (item == null)
			{
				_Connection.Fail(_Command, "GIFT_NOT_FOUND");
				return;
			}
			long price = ParseLong((string)item.Attribute("VALUE"));
			bool coins = (string)item.Attribute("VIP") == "1";

			List<long> receivers = Ids(_Command.Raw('u', string.Empty)).Distinct().ToList();
			if (receivers.Count == 0)
				receivers.Add(me.ID);
			if (receivers.Any(r => server.Accounts.Find(r) == null))
			{
				_Connection.Fail(_Command, "PLAYER_NOT_FOUND");
				return;
			}

			lock (server.Accounts.Sync)
			{
				long total = price * receivers.Count;
				if ((coins ? me.Gold : me.Chips) < total)
				{
					_Connection.Fail(_Command, coins ? "NOT_ENOUGH_COINS" : "NOT_ENOUGH_CHIPS");
					return;
				}
				if (coins)
					me.Gold -= total;
				else
					me.Chips -= total;
			}

			lock (m_Gifts)
			{
				foreach (long id in receivers)
				{
					int[] counts = GiftCounts(id, type);
					counts[0]++;
					if (id == me.ID)
						counts[1]++;
					else
						counts[2]++;
				}
			}

			PushBalance(server, me);
			foreach (long id in receivers)
				TournamentHandlers.PushProfile(server, server.Accounts.Find(id));
			_Connection.Reply(_Command, new XElement("GIFT", new XAttribute("TYPEID", type), new XAttribute("DAILY_BONUS", 0)));
		}

		/// <summary>
		/// "GETGIFTS -u{id}": /R/P/GIFTS (TOP the type the player has most of) with GIFT TYPEID
		/// COUNT BOUGHT GIVEN, as Property reads them.
		/// </summary>
		private static void GetGifts(Connection _Connection, Command _Command)
		{
			if (!LoggedIn(_Connection, _Command))
				return;

			long id = _Command.GetLong('u', _Connection.Account.ID);
			XElement gifts = new XElement("GIFTS");
			lock (m_Gifts)
			{
				Dictionary<string, int[]> owned;
				if (m_Gifts.TryGetValue(id, out owned))
				{
					foreach (KeyValuePair<string, int[]> pair in owned.OrderByDescending(p => p.Value[0]))
					{
						gifts.Add(new XElement("GIFT", new XAttribute("TYPEID", pair.Key), new XAttribute("COUNT", pair.Value[0]),
							new XAttribute("BOUGHT", pair.Value[1]), new XAttribute("GIVEN", pair.Value[2])));
					}
					gifts.SetAttributeValue("TOP", TopGift(id));
				}
			}
			_Connection.Reply(_Command, gifts);
		}

		/// <summary>
		/// PLAYER's TOPITEMS, whose PROPERTY the profile's property tile reads: GETGIFTS' TOP. Null
		/// while the player keeps nothing.
		/// </summary>
		public static XElement TopItems(long _AccountID)
		{
			string top;
			lock (m_Gifts)
				top = TopGift(_AccountID);
			return top == null ? null : new XElement("TOPITEMS", new XAttribute("PROPERTY", top));
		}

		/// <summary>The type the player keeps most of, or null (call under m_Gifts).</summary>
		private static string TopGift(long _AccountID)
		{
			Dictionary<string, int[]> owned;
			if (!m_Gifts.TryGetValue(_AccountID, out owned))
				return null;
			return owned.Where(p => p.Value[0] > 0).OrderByDescending(p => p.Value[0]).Select(p => p.Key).FirstOrDefault();
		}

		/// <summary>
		/// "REMOVEGIFT -g{type} -s{1 sell, 0 remove}": -s1 sells one bought copy at its price times
		/// the login's SELL_COEFF (1), -s0 throws away one given copy.
		/// </summary>
		private static void RemoveGift(Connection _Connection, Command _Command)
		{
			if (!LoggedIn(_Connection, _Command))
				return;

			Server server = _Connection.Server;
			UserAccount me = _Connection.Account;
			XElement item = ShopItem(_Command.Get('g', string.Empty) ?? string.Empty);
			string type = item != null ? (string)item.Attribute("TYPEID") : string.Empty;
			bool sell = _Command.GetInt('s', 0) == 1;
			lock (m_Gifts)
			{
				Dictionary<string, int[]> owned;
				int[] counts;
				if (item == null || !m_Gifts.TryGetValue(me.ID, out owned) || !owned.TryGetValue(type, out counts) || counts[sell ? 1 : 2] == 0)
				{
					_Connection.Fail(_Command, "GIFT_NOT_FOUND");
					return;
				}
				counts[0]--;
				counts[sell ? 1 : 2]--;
			}
			if (sell)
			{
				lock (server.Accounts.Sync)
					me.Chips += ParseLong((string)item.Attribute("VALUE"));
				PushBalance(server, me);
			}
			TournamentHandlers.PushProfile(server, me);
			_Connection.Reply(_Command);
		}

		/// <summary>
		/// "GETTRANSFERLIMIT": /R/P/LIMIT VALUE, the most chips the player may send now (0 below
		/// TRANSFER_MIN_BALANCE or with the day's TRANSFER_MAX sent).
		/// </summary>
		private static void GetTransferLimit(Connection _Connection, Command _Command)
		{
			if (!LoggedIn(_Connection, _Command))
				return;
			long limit;
			lock (_Connection.Server.Accounts.Sync)
				limit = TransferLimit(_Connection.Account);
			_Connection.Reply(_Command, new XElement("LIMIT", new XAttribute("VALUE", limit)));
		}

		/// <summary>
		/// "TRANSFER -u{id} -m{amount}": moves chips to the player (within the limit); he gets a
		/// CHIPS_GIFTED user event, both get a BALANCE notification.
		/// </summary>
		private static void Transfer(Connection _Connection, Command _Command)
		{
			if (!LoggedIn(_Connection, _Command))
				return;

			Server server = _Connection.Server;
			UserAccount me = _Connection.Account;
			long id = _Command.GetLong('u', 0);
			long amount = _Command.GetLong('m', 0);
			UserAccount other = server.Accounts.Find(id);
			if (other == null || other.ID == me.ID)
			{
				_Connection.Fail(_Command, "PLAYER_NOT_FOUND");
				return;
			}

			long fromAmount;
			lock (server.Accounts.Sync)
			{
				if (amount <= 0 || amount > TransferLimit(me))
				{
					_Connection.Fail(_Command, "TRANSFER_LIMIT");
					return;
				}
				me.Chips -= amount;
				other.Chips += amount;
				m_Sent[me.ID] = new KeyValuePair<DateTime, long>(DateTime.UtcNow.Date, SentToday(me) + amount);
				fromAmount = me.Chips;
			}

			EventHandlers.Add(server, other.ID, new XElement("EVENT", new XAttribute("TYPE", "CHIPS_GIFTED"),
				new XAttribute("NICK", me.Nick), new XAttribute("FROM_ID", me.ID), new XAttribute("AMOUNT", amount),
				new XAttribute("COMMENT", string.Empty), new XAttribute("LEVEL", me.Level), new XAttribute("FROM_AMOUNT", fromAmount)));
			PushBalance(server, me);
			PushBalance(server, other);
			_Connection.Reply(_Command);
		}
		#endregion

		#region Inbox
		/// <summary>
		/// "GETMESSAGETHREADS": /R/P/MSGTHREADS/MSGTHREAD (ID, PLAYER_ID, UNREAD, DATE, the other
		/// player's PLAYER and every MSG: the inbox shows a thread from this list), newest first.
		/// </summary>
		private static void GetMessageThreads(Connection _Connection, Command _Command)
		{
			if (!LoggedIn(_Connection, _Command))
				return;
			long me = _Connection.Account.ID;
			XElement threads = new XElement("MSGTHREADS");
			List<InboxThread> mine;
			lock (m_Lock)
				mine = m_Threads.Where(t => (t.A == me || t.B == me) && !t.RemovedFor.Contains(me) && t.Messages.Count > 0)
					.OrderByDescending(t => t.Messages.Last().Date).ToList();
			foreach (InboxThread thread in mine)
				threads.Add(ThreadNode(_Connection.Server, thread, me, true));
			_Connection.Reply(_Command, threads);
		}

		/// <summary>
		/// "GETMESSAGETHREAD -t{thread}" or "-p{player}": /R/P/MSGTHREAD with every message; the
		/// thread counts as read.
		/// </summary>
		private static void GetMessageThread(Connection _Connection, Command _Command)
		{
			if (!LoggedIn(_Connection, _Command))
				return;
			long me = _Connection.Account.ID;
			long threadID = _Command.GetLong('t', 0);
			long playerID = _Command.GetLong('p', 0);
			InboxThread thread;
			lock (m_Lock)
			{
				thread = threadID != 0 ? m_Threads.FirstOrDefault(t => t.ID == threadID && (t.A == me || t.B == me))
					: FindThread(me, playerID, playerID != 0 && playerID != me && _Connection.Server.Accounts.Find(playerID) != null);
			}
			if (thread == null)
			{
				_Connection.Fail(_Command, "THREAD_NOT_FOUND");
				return;
			}
			XElement node = ThreadNode(_Connection.Server, thread, me, true);
			lock (m_Lock)
			{
				if (thread.Messages.Count > 0)
					thread.ReadUpTo[me] = thread.Messages.Last().ID;
			}
			_Connection.Reply(_Command, node);
		}

		/// <summary>
		/// "POSTMESSAGE -p{player}[-t{thread}] -s{escaped text}" (and "ADDMESSAGE"): adds the
		/// message to the thread of the two players; the other player gets a MESSAGE user event
		/// with the MSG. A request gets /R/P/MSGTHREAD back.
		/// </summary>
		private static void PostMessage(Connection _Connection, Command _Command)
		{
			if (!LoggedIn(_Connection, _Command))
				return;

			Server server = _Connection.Server;
			long me = _Connection.Account.ID;
			// The client joins its keys with no space ("-p5-t9"), so -t may sit inside -p's value.
			long playerID = FirstNumber(_Command.Raw('p', null));
			long threadID = _Command.Has('t') ? FirstNumber(_Command.Raw('t', null)) : FirstNumber(AfterKey(_Command.Raw('p', null), "-t"));
			string text = _Command.Get('s', string.Empty) ?? string.Empty;

			InboxThread thread;
			InboxMessage message;
			lock (m_Lock)
			{
				thread = threadID != 0 ? m_Threads.FirstOrDefault(t => t.ID == threadID && (t.A == me || t.B == me)) : null;
				if (thread == null && playerID != 0 && playerID != me && server.Accounts.Find(playerID) != null)
					thread = FindThread(me, playerID, true);
				if (thread == null || text.Length == 0)
				{
					thread = null;
					message = null;
				}
				else
				{
					message = new InboxMessage { ID = m_NextMessageID++, From = me, Text = text, Date = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
					thread.Messages.Add(message);
					thread.RemovedFor.Clear();
					thread.ReadUpTo[me] = message.ID;
				}
			}
			if (thread == null)
			{
				if (_Command.IsRequest)
					_Connection.Fail(_Command, "THREAD_NOT_FOUND");
				return;
			}

			EventHandlers.Add(server, thread.Other(me), new XElement("EVENT", new XAttribute("TYPE", "MESSAGE"), MessageNode(message, thread.ID)));
			if (_Command.IsRequest)
				_Connection.Reply(_Command, ThreadNode(server, thread, me, true));
		}

		/// <summary>
		/// "REMOVEMESSAGE -t{message}": marks the caller's own message deleted and tells him with a
		/// MESSAGE user event carrying it (the client leaves the removal to the server).
		/// </summary>
		private static void RemoveMessage(Connection _Connection, Command _Command)
		{
			if (_Connection.Account == null)
				return;
			long me = _Connection.Account.ID;
			long id = _Command.GetLong('t', 0);
			List<XElement> removed = new List<XElement>();
			lock (m_Lock)
			{
				foreach (InboxThread thread in m_Threads)
				{
					InboxMessage message = thread.Messages.FirstOrDefault(m => m.ID == id && m.From == me);
					if (message != null)
					{
						message.Deleted = true;
						removed.Add(MessageNode(message, thread.ID));
					}
				}
			}
			foreach (XElement message in removed)
				EventHandlers.Add(_Connection.Server, me, new XElement("EVENT", new XAttribute("TYPE", "MESSAGE"), message));
			if (_Command.IsRequest)
				_Connection.Reply(_Command);
		}

		/// <summary>
		/// "REMOVEMESSAGETHREAD -t{thread}": hides the thread from the caller's list until a new
		/// message comes.
		/// </summary>
		private static void RemoveMessageThread(Connection _Connection, Command _Command)
		{
			if (_Connection.Account == null)
				return;
			long me = _Connection.Account.ID;
			long id = _Command.GetLong('t', 0);
			lock (m_Lock)
			{
				InboxThread thread = m_Threads.FirstOrDefault(t => t.ID == id && (t.A == me || t.B == me));
				if (thread != null)
					thread.RemovedFor.Add(me);
			}
			if (_Command.IsRequest)
				_Connection.Reply(_Command);
		}

		private static InboxThread FindThread(long _Me, long _Other, bool _Create)
		{
			InboxThread thread = m_Threads.FirstOrDefault(t => (t.A == _Me && t.B == _Other) || (t.A == _Other && t.B == _Me));
			if (thread == null && _Create)
			{
				thread = new InboxThread { ID = m_NextThreadID++, A = _Me, B = _Other };
				m_Threads.Add(thread);
			}
			return thread;
		}

		private static XElement ThreadNode(Server _Server, InboxThread _Thread, long _Me, bool _All)
		{
			long other = _Thread.Other(_Me);
			XElement node = new XElement("MSGTHREAD", new XAttribute("ID", _Thread.ID), new XAttribute("PLAYER_ID", other));
			UserAccount account = _Server.Accounts.Find(other);
			if (account != null)
			{
				lock (_Server.Accounts.Sync)
					node.Add(LoginHandlers.Player(account));
			}
			lock (m_Lock)
			{
				long read;
				_Thread.ReadUpTo.TryGetValue(_Me, out read);
				node.SetAttributeValue("UNREAD", _Thread.Messages.Count(m => m.From != _Me && m.ID > read));
				if (_Thread.Messages.Count > 0)
					node.SetAttributeValue("DATE", _Thread.Messages.Last().Date);
				IEnumerable<InboxMessage> messages = _All ? _Thread.Messages : _Thread.Messages.Skip(Math.Max(0, _Thread.Messages.Count - 1));
				foreach (InboxMessage message in messages)
					node.Add(MessageNode(message, _Thread.ID));
			}
			return node;
		}

		private static XElement MessageNode(InboxMessage _Message, long _ThreadID)
		{
			return new XElement("MSG", new XAttribute("ID", _Message.ID), new XAttribute("PLAYER_ID", _Message.From),
				new XAttribute("THREAD_ID", _ThreadID), new XAttribute("DATE", _Message.Date),
				new XAttribute("TEXT", Uri.EscapeDataString(_Message.Text)), new XAttribute("DELETED", _Message.Deleted ? 1 : 0),
				new XAttribute("LINK", 0));
		}
		#endregion

		#region Helpers
		/// <summary>
		/// Every poker table as its DESK element: the live tables of PokerHandlers (their seats as
		/// they are now), else the catalogue's, and the private tables created here.
		/// </summary>
		private static List<XElement> AllDesks(Server _Server)
		{
			List<XElement> desks = new List<XElement>();
			HashSet<long> ids = new HashSet<long>();
			// Tournament tables are not listed; private ones are listed as the lobby keeps them.
			lock (m_Lock)
				ids.UnionWith(m_Tables.Where(t => t.TournamentType != 0).Select(t => t.ID));
			HashSet<long> lobbyOnly = new HashSet<long>(ids);
			lock (m_Lock)
				lobbyOnly.UnionWith(m_Tables.Where(t => t.Private).Select(t => t.ID));
			foreach (PokerTable live in PokerHandlers.Tables(_Server).Where(t => !lobbyOnly.Contains(t.ID)))
			{
				XElement desk = live.Desk();
				if (desk != null && ids.Add(Attr(desk, "ID")))
					desks.Add(desk);
			}
			lock (m_Lock)
			{
				foreach (LobbyTable table in m_Tables)
				{
					if (ids.Add(table.ID))
						desks.Add(Desk(table));
				}
			}
			return desks;
		}

		/// <summary>
		/// A private table shows to its creator and his friends; other tables to everyone.
		/// </summary>
		private static bool CanSee(long _TableID, long _AccountID)
		{
			lock (m_Lock)
			{
				LobbyTable table = m_Tables.FirstOrDefault(t => t.ID == _TableID);
				if (table == null || !table.Private)
					return true;
				return table.CreatorID == _AccountID || IsFriend(table.CreatorID, _AccountID);
			}
		}

		/// <summary>
		/// The desk type (1 easy .. 3 hard) whose small blind the DESK has.
		/// </summary>
		private static int DeskTypeOf(XElement _Desk)
		{
			long minBet = Attr(_Desk, "MINBET");
			Catalogue.PokerDeskType type = Catalogue.PokerDeskTypes.FirstOrDefault(d => d.SmallBlind == minBet);
			return type != null ? type.ID : 0;
		}

		private static long Attr(XElement _Node, string _Name)
		{
			XAttribute attribute = _Node.Attribute(_Name);
			return attribute != null ? ParseLong(attribute.Value) : 0;
		}

		private static bool LoggedIn(Connection _Connection, Command _Command)
		{
			if (_Connection.Account != null)
				return true;
			_Connection.Fail(_Command, "NOT_LOGGED_IN");
			return false;
		}

		private static HashSet<long> Friends(long _AccountID)
		{
			HashSet<long> friends;
			if (!m_Friends.TryGetValue(_AccountID, out friends))
			{
				friends = new HashSet<long>();
				m_Friends[_AccountID] = friends;
			}
			return friends;
		}

		private static HashSet<long> Requests(long _AccountID)
		{
			HashSet<long> requests;
			if (!m_Requests.TryGetValue(_AccountID, out requests))
			{
				requests = new HashSet<long>();
				m_Requests[_AccountID] = requests;
			}
			return requests;
		}

		private static bool IsFriend(long _A, long _B)
		{
			return Friends(_A).Contains(_B);
		}

		/// <summary>
		/// Both ways, here and in SocialHandlers' buddy lists (call under m_Lock).
		/// </summary>
		private static void MakeFriends(Server _Server, long _A, long _B)
		{
			Friends(_A).Add(_B);
			Friends(_B).Add(_A);
			lock (_Server.Accounts.Sync)
				SocialHandlers.Befriend(_A, _B);
		}

		/// <summary>
		/// The shop's GIFT element of that type, or null.
		/// </summary>
		private static XElement ShopItem(string _Type)
		{
			return Catalogue.Shop().Descendants("GIFT").FirstOrDefault(g => (string)g.Attribute("TYPEID") == _Type);
		}

		private static int[] GiftCounts(long _AccountID, string _Type)
		{
			Dictionary<string, int[]> owned;
			if (!m_Gifts.TryGetValue(_AccountID, out owned))
			{
				owned = new Dictionary<string, int[]>();
				m_Gifts[_AccountID] = owned;
			}
			int[] counts;
			if (!owned.TryGetValue(_Type, out counts))
			{
				counts = new int[3];
				owned[_Type] = counts;
			}
			return counts;
		}

		private static long TransferLimit(UserAccount _Account)
		{
			if (_Account.Chips < TRANSFER_MIN_BALANCE)
				return 0;
			return Math.Min(TRANSFER_MAX - SentToday(_Account), _Account.Chips - TRANSFER_MIN_BALANCE / 3);
		}

		private static long SentToday(UserAccount _Account)
		{
			KeyValuePair<DateTime, long> sent;
			return m_Sent.TryGetValue(_Account.ID, out sent) && sent.Key == DateTime.UtcNow.Date ? sent.Value : 0;
		}

		private static HashSet<long> Online(Server _Server)
		{
			return new HashSet<long>(_Server.Connections.Where(c => c.IsOpen && c.Account != null).Select(c => c.Account.ID));
		}

		/// <summary>
		/// The BALANCE notification with the player's chips.
		/// </summary>
		public static void PushBalance(Server _Server, UserAccount _Account)
		{
			long chips;
			lock (_Server.Accounts.Sync)
				chips = _Account.Chips;
			_Server.Push(_Account.ID, Notify("BALANCE", new XElement("M", new XAttribute("AMOUNT", chips), new XAttribute("FREEAMOUNT", chips))));
		}

		/// <summary>
		/// A pushed notification: &lt;R&gt;&lt;P&gt;&lt;C N=".." [DESK=".."]&gt;M&lt;/C&gt;&lt;/P&gt;&lt;/R&gt;.
		/// </summary>
		public static string Notify(string _Name, XElement _M, long _Desk = 0)
		{
			XElement c = new XElement("C", new XAttribute("N", _Name));
			if (_Desk != 0)
				c.SetAttributeValue("DESK", _Desk);
			c.Add(_M);
			return new XElement("R", new XElement("P", c)).ToString(SaveOptions.DisableFormatting);
		}

		/// <summary>
		/// Numbers of a "a|b|c" or "a,b" list; null for an empty switch (no filter).
		/// </summary>
		private static HashSet<int> Set(string _Raw)
		{
			if (string.IsNullOrEmpty(_Raw))
				return null;
			HashSet<int> set = new HashSet<int>();
			foreach (string part in Uri.UnescapeDataString(_Raw).Split(new[] { '|', ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int value;
				if (int.TryParse(part.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
					set.Add(value);
			}
			return set.Count > 0 ? set : null;
		}

		/// <summary>
		/// Player IDs of a list separated by anything that is not a digit.
		/// </summary>
		private static List<long> Ids(string _Raw)
		{
			List<long> ids = new List<long>();
			if (string.IsNullOrEmpty(_Raw))
				return ids;
			foreach (string part in System.Text.RegularExpressions.Regex.Split(Uri.UnescapeDataString(_Raw), "[^0-9]+"))
			{
				long id;
				if (part.Length > 0 && long.TryParse(part, NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
					ids.Add(id);
			}
			return ids;
		}

		private static long FirstNumber(string _Raw)
		{
			if (string.IsNullOrEmpty(_Raw))
				return 0;
			System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(_Raw, "^[0-9]+");
			long value;
			return match.Success && long.TryParse(match.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
		}

		private static string AfterKey(string _Raw, string _Key)
		{
			if (string.IsNullOrEmpty(_Raw))
				return null;
			int index = _Raw.IndexOf(_Key, StringComparison.Ordinal);
			return index >= 0 ? _Raw.Substring(index + _Key.Length) : null;
		}

		private static long ParseLong(string _Text)
		{
			double value;
			return double.TryParse(_Text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? (long)value : 0;
		}
		#endregion
	}
}
