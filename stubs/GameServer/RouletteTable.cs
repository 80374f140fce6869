// The game server's plain stand-in: one roulette table (seats, bets, spins), run on a timer; not the game's server rebuilt.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace GameServer
{
	/// <summary>
	/// A roulette table as the client reads it (RouletteTableInfo, EventNotify N="ROULETTE"). A spin
	/// round opens betting for SpinTimeoutMs; the client closes it CONFIRM_TIMEOUT ms before the end
	/// with ROULETTE_CONFIRMBETS. When every seat has confirmed (or the time is up) the table draws a
	/// number, pays each bet covering it (the stake back and (36 - n) / n times it) and pushes the "spin" event:
	/// the next spin's ID and time, the drawn NUMBER and MAGIC (the ball track), PLAYERS with the
	/// seats' chips and BETS with the payouts. Bets are taken from the seat's chips when placed.
	/// </summary>
	public sealed class RouletteTable
	{
		#region Fields
		/// <summary>The time of a spin round (the ball's run, the payout and the betting), in ms.</summary>
		public static int SpinTimeoutMs = 40000;
		public const int CONFIRM_TIMEOUT_MS = 3000;
		public const int PLACES = 5;
		/// <summary>The GID of roulette tables (GameID.ROULETTE).</summary>
		private const int GID = 1;

		public sealed class Seat
		{
			public long AccountID;
			public string Nick;
			public int Level;
			public double TableChips;
			public bool Confirmed;
			/// <summary>The bets of this spin: mask of the covered numbers → stake.</summary>
			public Dictionary<ulong, double> Bets = new Dictionary<ulong, double>();
		}

		private readonly object m_Sync = new object();
		private readonly Server m_Server;
		private readonly List<Seat> m_Seats = new List<Seat>();
		private readonly List<Connection> m_Watchers = new List<Connection>();
		private readonly Random m_Random;
		private Timer m_Timer;
		private long m_EventID;
		private DateTime m_SpinEnds = DateTime.UtcNow;
		private int m_LastNumber;
		private int m_LastMagic;
		#endregion

		public RouletteTable(Server _Server, long _ID, int _Type, int _Category, int _Seed)
		{
			m_Server = _Server;
			ID = _ID;
			Type = _Type;
			Category = Catalogue.RouletteCategories.FirstOrDefault(c => c.ID == _Category) ?? Catalogue.RouletteCategories[0];
			m_Random = new Random(_Seed);
		}

		#region Properties
		public long ID { get; private set; }
		/// <summary>RouletteType: 0 French, 1 American, 2 European.</summary>
		public int Type { get; private set; }
		public Catalogue.TableCategory Category { get; private set; }
		public bool Private { get; set; }
		public long SpinID { get; private set; }
		/// <summary>The number drawn by the last spin (37 is 00).</summary>
		public int LastNumber { get { return m_LastNumber; } }

		public int SeatedCount
		{
			get { lock (m_Sync) return m_Seats.Count; }
		}

		public Seat FindSeat(long _AccountID)
		{
			lock (m_Sync)
				return m_Seats.FirstOrDefault(s => s.AccountID == _AccountID);
		}
		#endregion

		#region Commands
		/// <summary>TABLE as RouletteTableInfo reads it.</summary>
		public XElement TableXml(long _ForAccount)
		{
			lock (m_Sync)
			{
				Seat own = m_Seats.FirstOrDefault(s => s.AccountID == _ForAccount);
				return new XElement("TABLE", new XAttribute("ID", ID), new XAttribute("GID", GID), new XAttribute("SERVER_ID", Catalogue.SERVER_ID),
					new XAttribute("PLACES", PLACES), new XAttribute("TYPE", Type), new XAttribute("CATEGORY", Category.ID),
					new XAttribute("PRIVATE", Private ? 1 : 0), new XAttribute("CONFIRM_TIMEOUT", CONFIRM_TIMEOUT_MS),
					new XAttribute("MINAMOUNT", Category.MinBuyin), new XAttribute("MAXAMOUNT", Category.MaxBuyin),
					new XAttribute("YOUR_BUYIN", own != null ? own.TableChips : 0), PlayersXml());
			}
		}

		/// <summary>Adds a watcher (OBSERVE): it gets the table's events, the running spin first.</summary>
		public void Watch(Connection _Connection)
		{
			lock (m_Sync)
			{
				if (m_Watchers.Contains(_Connection))
					return;
				m_Watchers.Add(_Connection);
				if (m_Timer == null)
					NextSpin();
				// The running spin with the time left: the client opens betting on it.
				Send(new[] { _Connection }, SpinEvent(Math.Max(0, (int)(m_SpinEnds - DateTime.UtcNow).TotalMilliseconds), false));
			}
		}

		/// <summary>
		/// Seats the account with _Amount chips (within the category's buy-in) taken from its
		/// balance (BALANCE pushed). Returns the seat, or null with _Error set.
		/// </summary>
		public Seat Join(Connection _Connection, UserAccount _Account, double _Amount, out string _Error)
		{
			lock (m_Sync)
			{
				_Error = null;
				Seat seat = FindSeat(_Account.ID);
				if (seat == null)
				{
					if (m_Seats.Count >= PLACES)
					{
						_Error = "TABLE_FULL";
						return null;
					}
					double amount;
					lock (m_Server.Accounts.Sync)
					{
						amount = Math.Min(Math.Max(Category.MinBuyin, Math.Min(_Amount, Category.MaxBuyin)), _Account.Chips);
						if (amount <= 0)
						{
							_Error = "NOT_ENOUGH_CHIPS";
							return null;
						}
						_Account.Chips -= (long)amount;
					}
					seat = new Seat { AccountID = _Account.ID, Nick = _Account.Nick, Level = _Account.Level, TableChips = amount };
					m_Seats.Add(seat);
					Send(m_Watchers, Event("join", PlayerXml(seat)));
					LobbyHandlers.PushBalance(m_Server, _Account);
				}
				Watch(_Connection);
				return seat;
			}
		}

		/// <summary>Adds chips from the balance to the seat (PAYINTABLE, BALANCE pushed).</summary>
		public bool PayIn(UserAccount _Account, double _Amount)
		{
			lock (m_Sync)
			{
				Seat seat = FindSeat(_Account.ID);
				if (seat == null || _Amount <= 0)
					return false;
				lock (m_Server.Accounts.Sync)
				{
					long amount = (long)Math.Min(_Amount, _Account.Chips);
					_Account.Chips -= amount;
					seat.TableChips += amount;
				}
				LobbyHandlers.PushBalance(m_Server, _Account);
				return true;
			}
		}

		/// <summary>
		/// Bets of "hash=amount,..." on spin _Spin: positive amounts are placed (taken from the
		/// seat's chips, refused past them), negative ones taken back; _All takes back every bet.
		/// </summary>
		public void Bets(long _AccountID, long _Spin, string _Bets, bool _All)
		{
			lock (m_Sync)
			{
				Seat seat = FindSeat(_AccountID);
				if (seat == null || _Spin != SpinID)
					return;
				if (_All)
					foreach (ulong hash in seat.Bets.Keys.ToList())
						ChangeBet(seat, hash, -seat.Bets[hash]);
				List<XElement> placed = new List<XElement>();
				foreach (string part in (_Bets ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
				{
					string[] pair = part.Split('=');
					ulong hash;
					double amount;
					if (pair.Length == 2 && ulong.TryParse(pair[0], out hash) && hash != 0
						&& double.TryParse(pair[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out amount)
						&& ChangeBet(seat, hash, amount) && amount > 0)
						placed.Add(BetXml(_AccountID, hash, amount, 0));
				}
				// The others see the chips placed.
				if (placed.Count > 0)
					Send(m_Watchers.Where(c => c.Account == null || c.Account.ID != _AccountID), Event("bets", new XElement("BETS", placed)));
			}
		}

		/// <summary>The seat has made its bets (CONFIRMBETS); when every seat has, the ball spins now.</summary>
		public void Confirm(long _AccountID, long _Spin)
		{
			lock (m_Sync)
			{
				Seat seat = FindSeat(_AccountID);
				if (seat == null || _Spin != SpinID)
					return;
				seat.Confirmed = true;
				Send(m_Watchers, Event("confirm", new XAttribute("PLAYER_ID", _AccountID)));
				if (m_Seats.All(s => s.Confirmed))
					Spin();
			}
		}

		/// <summary>The account stands up (its bets and chips go back to the balance, BALANCE pushed); _Leave also stops watching.</summary>
		public void Standup(Connection _Connection, long _AccountID, bool _Leave)
		{
			lock (m_Sync)
			{
				Seat seat = FindSeat(_AccountID);
				if (seat != null)
				{
					double chips = seat.TableChips + seat.Bets.Values.Sum();
					m_Seats.Remove(seat);
					UserAccount account = m_Server.Accounts.Find(_AccountID);
					if (account != null)
					{
						lock (m_Server.Accounts.Sync)
							account.Chips += (long)chips;
						LobbyHandlers.PushBalance(m_Server, account);
					}
					Send(m_Watchers, Event("leave", new XAttribute("PLAYER_ID", _AccountID)));
				}
				if (_Leave)
					m_Watchers.Remove(_Connection);
				if (m_Watchers.Count == 0 && m_Seats.Count == 0)
					StopTimer();
			}
		}
		#endregion

		#region Spin
		/// <summary>Changes one bet; false when refused.</summary>
		private bool ChangeBet(Seat _Seat, ulong _Hash, double _Amount)
		{
			double placed;
			_Seat.Bets.TryGetValue(_Hash, out placed);
			// A bet past the seat's chips is refused; a take-back gives at most what was placed.
			_Amount = Math.Max(_Amount, -placed);
			if (_Amount > _Seat.TableChips)
				return false;
			_Seat.TableChips -= _Amount;
			if (placed + _Amount > 0)
				_Seat.Bets[_Hash] = placed + _Amount;
			else
				_Seat.Bets.Remove(_Hash);
			return true;
		}

		/// <summary>
		/// Draws the number, pays the bets covering it, pushes the spin event of the next spin and clears the bets.
		/// </summary>
		private void Spin()
		{
			m_LastNumber = m_Random.Next(Type == 1 ? 38 : 37);
			m_LastMagic = m_Random.Next(int.MaxValue);
			List<XElement> bets = new List<XElement>();
			foreach (Seat seat in m_Seats)
			{
				foreach (KeyValuePair<ulong, double> bet in seat.Bets)
				{
					int covered = 0;
					for (ulong mask = bet.Key; mask != 0; mask &= mask - 1)
						covered++;
					// The stake back and (36 - n) / n times it, in whole multiples as Cell.CountWin pays.
					double payout = (bet.Key & (1UL << m_LastNumber)) != 0 ? bet.Value * ((36 - covered) / covered + 1) : 0;
					seat.TableChips += payout;
					bets.Add(BetXml(seat.AccountID, bet.Key, bet.Value, payout));
				}
				seat.Bets.Clear();
				seat.Confirmed = false;
			}
			NextSpin();
			Send(m_Watchers, SpinEvent(SpinTimeoutMs, true, bets));
		}

		private void NextSpin()
		{
			SpinID++;
			m_SpinEnds = DateTime.UtcNow.AddMilliseconds(SpinTimeoutMs);
			StopTimer();
			long spin = SpinID;
			m_Timer = new Timer(_ =>
			{
				lock (m_Sync)
				{
					if (spin != SpinID)
						return;
					if (m_Seats.Count == 0 && m_Watchers.Count == 0)
					{
						StopTimer();
						return;
					}
					Spin();
				}
			}, null, SpinTimeoutMs, Timeout.Infinite);
		}

		private void StopTimer()
		{
			if (m_Timer != null)
			{
				m_Timer.Dispose();
				m_Timer = null;
			}
		}
		#endregion

		#region XML
		/// <summary>The spin event as RouletteNetUtils.ParseSpinEvent reads it; _Bets default to the bets placed now.</summary>
		private XElement SpinEvent(int _TimeoutMs, bool _Spun, List<XElement> _Bets = null)
		{
			if (_Bets == null)
				_Bets = m_Seats.SelectMany(s => BetsXml(s)).ToList();
			XElement spin = Event("spin", new XAttribute("TIMEOUT", _TimeoutMs), new XAttribute("NUMBER", m_LastNumber),
				new XAttribute("MAGIC", m_LastMagic), new XAttribute("BALL", 0), new XAttribute("DIRECTION", _Spun ? m_LastMagic % 2 : 0),
				PlayersXml(), new XElement("BETS", _Bets));
			spin.SetAttributeValue("ID", SpinID);
			return spin;
		}

		private XElement Event(string _Type, params object[] _Content)
		{
			return new XElement("EVENT", new XAttribute("TYPE", _Type), new XAttribute("ID", ++m_EventID), _Content);
		}

		private XElement PlayersXml()
		{
			return new XElement("PLAYERS", m_Seats.Select(s => PlayerXml(s)));
		}

		/// <summary>PLAYER as PlayerInfo reads it: ID NICK LEVEL AMOUNT (balance) D_AMOUNT (table chips).</summary>
		private XElement PlayerXml(Seat _Seat)
		{
			UserAccount account = m_Server.Accounts.Find(_Seat.AccountID);
			return new XElement("PLAYER", new XAttribute("ID", _Seat.AccountID), new XAttribute("NICK", _Seat.Nick),
				new XAttribute("LEVEL", _Seat.Level), new XAttribute("AMOUNT", account != null ? account.Chips : 0),
				new XAttribute("D_AMOUNT", _Seat.TableChips));
		}

		private static IEnumerable<XElement> BetsXml(Seat _Seat)
		{
			return _Seat.Bets.Select(b => BetXml(_Seat.AccountID, b.Key, b.Value, 0)).ToList();
		}

		/// <summary>BET as NetUtils.ParseBet reads it.</summary>
		private static XElement BetXml(long _Player, ulong _Hash, double _Amount, double _Payout)
		{
			return new XElement("BET", new XAttribute("PLAYER_ID", _Player), new XAttribute("HASH", _Hash),
				new XAttribute("AMOUNT", _Amount), new XAttribute("PAYOUT", _Payout));
		}

		private void Send(IEnumerable<Connection> _To, XElement _Event)
		{
			string xml = new XElement("R", new XElement("P",
				new XElement("C", new XAttribute("N", "ROULETTE"), new XAttribute("DESK", ID), _Event))).ToString(SaveOptions.DisableFormatting);
			m_Watchers.RemoveAll(c => !c.IsOpen);
			foreach (Connection connection in _To.ToList())
				connection.Send(xml);
			m_Server.Log(string.Format("roulette {0}: {1} spin {2}", ID, _Event.Attribute("TYPE").Value, SpinID));
		}
		#endregion
	}
}
