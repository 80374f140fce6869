// The game server's plain stand-in: one Texas hold'em table (seats, deck, blinds, betting rounds, showdown, pots) and the poker events it pushes, shaped for the client's parsers (Network/EventNotify.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace GameServer
{
	/// <summary>
	/// A no-limit Texas hold'em table at one of Catalogue.PokerDeskTypes. The hands follow each
	/// other by themselves while two seats can play and someone watches (OBSERVE or a seat): the dealer button moves, the blinds are
	/// posted (a player's seat is asked with SBLIND_PRIVATE / BBLIND_PRIVATE and posts with SBLIND
	/// / BBLIND, or is posted for after a short wait), two cards are dealt from a shuffled deck,
	/// then the betting rounds (preflop, flop, turn, river) ask each seat in turn (STAKE, and
	/// STAKE_PRIVATE with what the player may do) until the bets are even; the seats of the
	/// catalogue's players act by a plain rule. A hand ends when one seat is left or at the
	/// showdown, where the best five of seven cards win the pot and its side pots (split on a
	/// tie). Every change is pushed to the table's watchers as C N=".." DESK="id" ID="event" with
	/// the data in M, in the shapes Network/EventNotify.cs reads; private events go only to the
	/// seat's own connections. Places count from 1 (the client takes 0 for none; slot 0 stays empty),
	/// the catalogue's from 0. Thread-safe: every entry point locks the table;
	/// timers run on the thread pool.
	/// </summary>
	public sealed class PokerTable
	{
		#region Settings
		/// <summary>Seconds a seat has to act (TIME of STAKE).</summary>
		public static int TurnSeconds = 15;
		/// <summary>The wait after a turn's time is up before the server acts for the seat.</summary>
		public static int TimeoutGraceMs = 2000;
		/// <summary>How long a player's seat is waited for to post a blind.</summary>
		public static int BlindWaitMs = 3000;
		/// <summary>How long a seat of the catalogue "thinks".</summary>
		public static int BotThinkMs = 900;
		/// <summary>The pause between two hands (winner animations).</summary>
		public static int BetweenHandsMs = 5000;
		/// <summary>The pause after the deal and after each board card round.</summary>
		public static int StagePauseMs = 1200;
		/// <summary>Seconds a sitting-out player keeps the seat (TIME of SITOUT).</summary>
		public static int SitOutSeconds = 120;
		/// <summary>Seconds a seat stays reserved for a player who buys in.</summary>
		public static int ReserveSeconds = 30;
		/// <summary>The extra seconds NEED_TIMEOUT gives.</summary>
		public static int ExtraSeconds = 20;
		#endregion

		#region Nested types
		/// <summary>A card: suit 1..4 (Clubs, Spades, Hearts, Diamonds), value 2..14 (ace 14).</summary>
		public struct Card
		{
			public int Suit;
			public int Value;

			public Card(int _Suit, int _Value)
			{
				Suit = _Suit;
				Value = _Value;
			}

			public XElement ToXml()
			{
				return new XElement("CARD", new XAttribute("SUITE", Suit), new XAttribute("VALUE", Value));
			}

			public override string ToString()
			{
				return "A23456789TJQKA"[Value - 1 == 13 ? 0 : Value - 1].ToString() + "cshd"[Suit - 1];
			}
		}

		/// <summary>A seat: a player of the catalogue (bot) or an account.</summary>
		public sealed class Seat
		{
			public int Place;
			public long AccountID;
			public string Nick = string.Empty;
			public int Level = 1;
			public bool Bot;
			/// <summary>The chips in front of the seat (not bet yet).</summary>
			public long Chips;
			/// <summary>What the seat bet in the current betting round.</summary>
			public long RoundBet;
			/// <summary>What the seat put in during the hand.</summary>
			public long HandBet;
			public List<Card> Cards = new List<Card>();
			public bool InHand;
			public bool Folded;
			public bool AllIn;
			/// <summary>Acted since the last raise of the round.</summary>
			public bool Acted;
			public bool SittingOut;
			public DateTime SitOutEnds;
			public bool AutoRebuy;
			/// <summary>Joined while a hand went on: plays from the next hand.</summary>
			public bool WaitsForHand;
		}

		/// <summary>The streets of a hand.</summary>
		public enum HandStreet { None, Blinds, Preflop, Flop, Turn, River, Showdown }

		/// <summary>The value of five cards: the combination (as CardCombination, 2 best .. 11) and the tie breakers.</summary>
		public sealed class HandValue : IComparable<HandValue>
		{
			public int Combination;
			public int[] Ranks;
			public List<Card> Cards;

			/// <summary>Greater is better.</summary>
			public int CompareTo(HandValue _Other)
			{
				if (Combination != _Other.Combination)
					return _Other.Combination.CompareTo(Combination);
				for (int i = 0; i < Math.Min(Ranks.Length, _Other.Ranks.Length); i++)
					if (Ranks[i] != _Other.Ranks[i])
						return Ranks[i].CompareTo(_Other.Ranks[i]);
				return 0;
			}
		}
		#endregion

		#region Fields
		private readonly object m_Sync = new object();
		private readonly Server m_Server;
		private readonly Seat[] m_Seats;
		private readonly List<Connection> m_Watchers = new List<Connection>();
		private readonly Dictionary<int, KeyValuePair<long, DateTime>> m_Reserved = new Dictionary<int, KeyValuePair<long, DateTime>>();
		private readonly List<Card> m_Deck = new List<Card>();
		private readonly List<Card> m_Board = new List<Card>();
		private readonly Random m_Random;
		private Timer m_Timer;
		private int m_TimerGeneration;
		private long m_EventID;
		private int m_Dealer = -1;
		private int m_SmallBlindPlace = -1;
		private int m_BigBlindPlace = -1;
		private int m_Current = -1;
		private DateTime m_TurnEnds = DateTime.UtcNow;
		private long m_CurrentBet;
		private long m_MinRaise;
		private long m_CollectedPot;
		private bool m_BlindPending;
		private int m_RaisesThisRound;
		#endregion

		#region Public
		public PokerTable(Server _Server, Catalogue.PokerTable _Table, int _Seed, int _Places = 0)
		{
			m_Server = _Server;
			ID = _Table.ID;
			Info = _Table;
			Type = Catalogue.PokerDeskTypes.FirstOrDefault(d => d.ID == _Table.DeskType) ?? Catalogue.PokerDeskTypes[0];
			m_Seats = new Seat[(_Places > 0 ? _Places : Type.Places) + 1];
			m_Random = new Random(_Seed);
			Street = HandStreet.None;
			foreach (Catalogue.TablePlayer player in _Table.Players)
			{
				if (player.Place >= 0 && player.Place + 1 < m_Seats.Length)
					m_Seats[player.Place + 1] = new Seat { Place = player.Place + 1, AccountID = player.ID, Nick = player.Nick, Level = player.Level, Bot = true, Chips = player.TableChips };
			}
		}

		/// <summary>Whether a stand-in player out of chips buys in again (not at a tournament table).</summary>
		public bool BotsRebuy = true;
		public long ID { get; private set; }
		public Catalogue.PokerTable Info { get; private set; }
		public Catalogue.PokerDeskType Type { get; private set; }
		public HandStreet Street { get; private set; }
		public long HandID { get; private set; }

		/// <summary>The place whose turn it is, -1 when nobody's.</summary>
		public int Current
		{
			get { lock (m_Sync) return m_Current; }
		}

		public int Places
		{
			get { return m_Seats.Length - 1; }
		}

		/// <summary>The seats (a copy of the array), for tests.</summary>
		public Seat[] Seats
		{
			get { lock (m_Sync) return (Seat[])m_Seats.Clone(); }
		}

		/// <summary>The board cards dealt so far.</summary>
		public List<Card> Board
		{
			get { lock (m_Sync) return new List<Card>(m_Board); }
		}

		/// <summary>The chips in the middle: the pot collected plus the bets of the round.</summary>
		public long Pot
		{
			get { lock (m_Sync) return m_CollectedPot + m_Seats.Where(s => s != null).Sum(s => s.RoundBet); }
		}

		public int FreePlace(long _ForAccount)
		{
			lock (m_Sync)
			{
				for (int i = 1; i < m_Seats.Length; i++)
					if (m_Seats[i] == null && !IsReservedForOther(i, _ForAccount))
						return i;
				return -1;
			}
		}

		/// <summary>Stacks the deck: the next cards dealt are _Cards (in order), for tests.</summary>
		public void StackDeck(IEnumerable<Card> _Cards)
		{
			lock (m_Sync)
				m_Deck.InsertRange(0, _Cards);
		}

		/// <summary>
		/// The table as the OBSERVE reply reads it (PokerTableState): DESKINFO, PLAYERS, CCARD,
		/// CARDS (the account's own cards), DEALER, GAMOUNT, CURRENT, LSTATE (6 in a hand) and RESERVED.
		/// </summary>
		public XElement[] State(long _ForAccount)
		{
			lock (m_Sync)
			{
				Seat own = SeatOf(_ForAccount);
				int left = m_Current >= 0 ? Math.Max(0, (int)Math.Ceiling((m_TurnEnds - DateTime.UtcNow).TotalSeconds)) : 0;
				return new XElement[]
				{
					new XElement("DESKINFO", new XAttribute("SEAT_PLACES", string.Join(",", Enumerable.Range(1, m_Seats.Length - 1).Select(i => i.ToString()).ToArray())),
						new XAttribute("MAXAMOUNT", Type.MaxBuyin), new XAttribute("MINBET", Type.SmallBlind), new XAttribute("MAXBET", Type.BigBlind)),
					new XElement("PLAYERS", m_Seats.Where(s => s != null).Select(s => PlayerXml(s))),
					new XElement("CCARD", m_Board.Select(c => c.ToXml())),
					new XElement("CARDS", own != null && own.InHand && !own.Folded ? own.Cards.Select(c => c.ToXml()) : Enumerable.Empty<XElement>()),
					new XElement("DEALER", new XAttribute("PLACE", Math.Max(0, m_Dealer))),
					new XElement("GAMOUNT", new XAttribute("VALUE", m_CollectedPot)),
					new XElement("CURRENT", new XAttribute("WHO", m_Current), new XAttribute("TIME", left)),
					new XElement("LSTATE", new XAttribute("VALUE", InHand ? 6 : 0)),
					new XElement("RESERVED", m_Reserved.Where(r => r.Value.Value > DateTime.UtcNow).Select(r => new XElement("PLAYER", new XAttribute("ID", r.Value.Key), new XAttribute("PLACE", r.Key)))),
				};
			}
		}

		/// <summary>The table as DESK (TableInfo / PokerTableInfo), with the seats as they are now.</summary>
		public XElement Desk()
		{
			lock (m_Sync)
			{
				XElement desk = Catalogue.PokerDesk(Info);
				desk.SetAttributeValue("ACTIVE_PLACES", string.Join(",", m_Seats.Where(s => s != null).Select(s => s.Place.ToString()).ToArray()));
				XElement players = desk.Element("PLAYERS");
				if (players != null)
					players.ReplaceNodes(m_Seats.Where(s => s != null).Select(s => new XElement("PLAYER",
						new XAttribute("ID", s.AccountID), new XAttribute("NICK", s.Nick), new XAttribute("LEVEL", s.Level),
						new XAttribute("D_PLACE", s.Place), new XAttribute("D_AMOUNT", s.Chips), new XAttribute("ONLINE", 1), new XAttribute("GID", 0))));
				return desk;
			}
		}

		/// <summary>Adds a watcher (OBSERVE): it gets the table's events.</summary>
		public void Watch(Connection _Connection)
		{
			lock (m_Sync)
			{
				if (!m_Watchers.Contains(_Connection))
					m_Watchers.Add(_Connection);
				ScheduleNextHand();
			}
		}

		/// <summary>Stops a watcher (LEAVEDESK).</summary>
		public void Unwatch(Connection _Connection)
		{
			lock (m_Sync)
				m_Watchers.Remove(_Connection);
		}

		/// <summary>Holds a free seat for the account for a while (RESERVE).</summary>
		public void Reserve(long _Account, int _Place)
		{
			lock (m_Sync)
			{
				if (_Place < 1 || _Place >= m_Seats.Length)
					_Place = FreePlace(_Account);
				if (_Place < 0 || m_Seats[_Place] != null || IsReservedForOther(_Place, _Account))
					return;
				m_Reserved[_Place] = new KeyValuePair<long, DateTime>(_Account, DateTime.UtcNow.AddSeconds(ReserveSeconds));
			}
		}

		/// <summary>
		/// Seats the account at _Place (another free seat when taken) with _Amount chips taken from
		/// its balance (JOIN). Returns the place, or -1 with _Error set.
		/// </summary>
		public int Join(Connection _Connection, UserAccount _Account, int _Place, long _Amount, bool _AutoRebuy, out string _Error)
		{
			lock (m_Sync)
			{
				_Error = null;
				Seat own = SeatOf(_Account.ID);
				if (own != null)
					return own.Place;

				if (_Place < 1 || _Place >= m_Seats.Length || m_Seats[_Place] != null || IsReservedForOther(_Place, _Account.ID))
					_Place = FreePlace(_Account.ID);
				if (_Place < 0)
				{
					_Error = "NO_FREE_PLACE";
					return -1;
				}

				long amount = _Amount <= 0 ? Type.MinBuyin : _Amount;
				amount = Math.Min(amount, Type.MaxBuyin);
				lock (m_Server.Accounts.Sync)
				{
					amount = Math.Min(amount, _Account.Chips);
					if (amount < Type.MinBuyin || amount <= 0)
					{
						_Error = "NOT_ENOUGH_CHIPS";
						return -1;
					}
					_Account.Chips -= amount;
				}

				Seat seat = new Seat { Place = _Place, AccountID = _Account.ID, Nick = _Account.Nick, Level = _Account.Level, Chips = amount, AutoRebuy = _AutoRebuy, WaitsForHand = InHand };
				m_Seats[_Place] = seat;
				m_Reserved.Remove(_Place);
				if (!m_Watchers.Contains(_Connection))
					m_Watchers.Add(_Connection);

				Push("ENTER", null, PlayerXml(seat));
				LobbyHandlers.PushBalance(m_Server, _Account);
				ScheduleNextHand();
				return _Place;
			}
		}

		/// <summary>Adds chips from the balance to the account's seat, up to the maximum buy-in (SETMONEY).</summary>
		public bool AddMoney(UserAccount _Account, long _Amount, bool _AutoRebuy, out string _Error)
		{
			lock (m_Sync)
			{
				_Error = null;
				Seat seat = SeatOf(_Account.ID);
				if (seat == null)
				{
					_Error = "NOT_SEATED";
					return false;
				}
				long room = Math.Max(0, Type.MaxBuyin - seat.Chips);
				long amount = Math.Min(Math.Max(0, _Amount), room);
				lock (m_Server.Accounts.Sync)
				{
					amount = Math.Min(amount, _Account.Chips);
					_Account.Chips -= amount;
				}
				seat.Chips += amount;
				seat.AutoRebuy = _AutoRebuy;
				Push("AMOUNT", new object[] { new XAttribute("WHO", seat.Place), new XAttribute("AMOUNT", seat.Chips) });
				LobbyHandlers.PushBalance(m_Server, _Account);
				ScheduleNextHand();
				return true;
			}
		}

		/// <summary>The account's seat sits out (SITOUT); answers the seconds it keeps the seat, -1 when not seated.</summary>
		public int SitOut(long _Account)
		{
			lock (m_Sync)
			{
				Seat seat = SeatOf(_Account);
				if (seat == null)
					return -1;
				if (!seat.SittingOut)
				{
					seat.SittingOut = true;
					seat.SitOutEnds = DateTime.UtcNow.AddSeconds(SitOutSeconds);
					Push("SITOUT", new object[] { new XAttribute("WHO", seat.Place), new XAttribute("TIME", SitOutSeconds) });
					if (seat.InHand && !seat.Folded && m_Current == seat.Place)
						Act(seat, "FOLD", 0);
				}
				return SitOutSeconds;
			}
		}

		/// <summary>The account's seat comes back (RETURN).</summary>
		public bool Return(long _Account)
		{
			lock (m_Sync)
			{
				Seat seat = SeatOf(_Account);
				if (seat == null)
					return false;
				if (seat.SittingOut)
				{
					seat.SittingOut = false;
					Push("RETURN", new object[] { new XAttribute("WHO", seat.Place) });
					ScheduleNextHand();
				}
				return true;
			}
		}

		/// <summary>The account leaves its seat; the chips go back to the balance (STANDUP, LEAVEDESK).</summary>
		public bool Standup(long _Account)
		{
			lock (m_Sync)
			{
				Seat seat = SeatOf(_Account);
				if (seat == null)
					return false;
				RemoveSeat(seat);
				return true;
			}
		}

		/// <summary>A betting action of the account's seat: FOLD, CHECK, CALL, BET, RAISE (-m the chips put in now).</summary>
		public bool Action(long _Account, string _Verb, long _Amount)
		{
			lock (m_Sync)
			{
				Seat seat = SeatOf(_Account);
				if (seat == null || m_Current != seat.Place || !seat.InHand || seat.Folded)
					return false;
				Act(seat, _Verb, _Amount);
				return true;
			}
		}

		/// <summary>A blind posted by the account (SBLIND, BBLIND, ANTE).</summary>
		public bool PostBlind(long _Account, string _Verb)
		{
			lock (m_Sync)
			{
				Seat seat = SeatOf(_Account);
				if (seat == null || !m_BlindPending)
					return false;
				if ((_Verb == "SBLIND" && seat.Place == m_SmallBlindPlace && seat.RoundBet == 0) ||
					(_Verb == "BBLIND" && seat.Place == m_BigBlindPlace && seat.RoundBet == 0))
				{
					PostBlinds();
					return true;
				}
				return false;
			}
		}

		/// <summary>More time for the account to act (NEED_TIMEOUT).</summary>
		public bool NeedTimeout(long _Account)
		{
			lock (m_Sync)
			{
				Seat seat = SeatOf(_Account);
				if (seat == null || m_Current != seat.Place)
					return false;
				m_TurnEnds = m_TurnEnds.AddSeconds(ExtraSeconds);
				int ms = (int)Math.Max(0, (m_TurnEnds - DateTime.UtcNow).TotalMilliseconds);
				int place = seat.Place;
				SetTimer(ms, () => TurnTimeUp(place));
				return true;
			}
		}

		/// <summary>A closed connection: its watching ends; its seat stays (the hands fold it by time).</summary>
		public void Disconnected(Connection _Connection)
		{
			lock (m_Sync)
				m_Watchers.Remove(_Connection);
		}

		public bool IsSeated(long _Account)
		{
			lock (m_Sync)
				return SeatOf(_Account) != null;
		}
		#endregion

		#region Hand flow
		private bool InHand
		{
			get { return Street != HandStreet.None; }
		}

		private IEnumerable<Seat> Seated
		{
			get { return m_Seats.Where(s => s != null); }
		}

		/// <summary>Someone sits or watches: the table plays only then.</summary>
		private bool Watched
		{
			get
			{
				m_Watchers.RemoveAll(c => !c.IsOpen);
				return m_Watchers.Count > 0;
			}
		}

		private bool CanPlay(Seat _Seat)
		{
			return _Seat != null && !_Seat.SittingOut && _Seat.Chips > 0;
		}

		/// <summary>Starts a hand after the pause when two seats can play and someone watches.</summary>
		private void ScheduleNextHand()
		{
			if (InHand || m_Timer != null)
				return;
			if (Seated.Count(CanPlay) < 2 || !Watched)
				return;
			SetTimer(BetweenHandsMs / 2, StartHand);
		}

		private void StartHand()
		{
			CancelTimer();
			ExpireSitOuts();
			RebuyBots();
			if (Seated.Count(CanPlay) < 2 || !Watched)
			{
				Street = HandStreet.None;
				return;
			}

			HandID++;
			m_Board.Clear();
			m_CollectedPot = 0;
			m_CurrentBet = 0;
			m_MinRaise = Type.BigBlind;
			Shuffle();
			foreach (Seat seat in Seated)
			{
				seat.Cards.Clear();
				seat.RoundBet = 0;
				seat.HandBet = 0;
				seat.Folded = false;
				seat.AllIn = false;
				seat.Acted = false;
				seat.WaitsForHand = false;
				seat.InHand = CanPlay(seat);
			}

			m_Dealer = NextPlace(m_Dealer, s => s.InHand);
			List<Seat> players = InHandOrder(m_Dealer).ToList();
			if (players.Count == 2)
			{
				// Heads-up: the dealer posts the small blind.
				m_SmallBlindPlace = m_Dealer;
				m_BigBlindPlace = NextPlace(m_Dealer, s => s.InHand);
			}
			else
			{
				m_SmallBlindPlace = NextPlace(m_Dealer, s => s.InHand);
				m_BigBlindPlace = NextPlace(m_SmallBlindPlace, s => s.InHand);
			}

			Street = HandStreet.Blinds;
			Push("GAMESTART", null);
			Push("NEWHAND", new object[] { new XAttribute("DEALER", m_Dealer) });

			// The players' seats are asked to post; the blinds go in when they answer or after a while.
			m_BlindPending = true;
			bool ask = false;
			foreach (int place in new[] { m_SmallBlindPlace, m_BigBlindPlace })
			{
				Seat seat = m_Seats[place];
				if (!seat.Bot)
				{
					PushPrivate(seat, place == m_SmallBlindPlace ? "SBLIND_PRIVATE" : "BBLIND_PRIVATE", null);
					ask = true;
				}
			}
			if (ask)
				SetTimer(BlindWaitMs, PostBlinds);
			else
				PostBlinds();
		}

		private void PostBlinds()
		{
			if (!m_BlindPending)
				return;
			m_BlindPending = false;
			CancelTimer();
			// A blind's seat left (STANDUP, LEAVEDESK) while the blinds were asked for: the hand is dealt again without it.
			if (new[] { m_SmallBlindPlace, m_BigBlindPlace }.Any(p => m_Seats[p] == null || !m_Seats[p].InHand))
			{
				StartHand();
				return;
			}

			Bet(m_Seats[m_SmallBlindPlace], Type.SmallBlind);
			PushAction("SBLIND", m_Seats[m_SmallBlindPlace], (int)Math.Min(Type.SmallBlind, m_Seats[m_SmallBlindPlace].RoundBet));
			Bet(m_Seats[m_BigBlindPlace], Type.BigBlind);
			PushAction("BBLIND", m_Seats[m_BigBlindPlace], (int)Math.Min(Type.BigBlind, m_Seats[m_BigBlindPlace].RoundBet));
			m_CurrentBet = Math.Max(m_Seats[m_SmallBlindPlace].RoundBet, m_Seats[m_BigBlindPlace].RoundBet);
			m_MinRaise = Type.BigBlind;

			// Two cards to each seat in the hand, one at a time from the seat after the dealer.
			List<Seat> order = InHandOrder(m_Dealer).ToList();
			for (int round = 0; round < 2; round++)
				foreach (Seat seat in order)
					seat.Cards.Add(Draw());
			Push("CARDS", new object[] { new XAttribute("PLACES", string.Join(",", order.Select(s => s.Place.ToString()).ToArray())) });
			foreach (Seat seat in order.Where(s => !s.Bot))
			{
				PushPrivate(seat, "CARDS_PRIVATE", seat.Cards.Select(c => (object)c.ToXml()).ToArray());
				PushCombination(seat);
			}

			Street = HandStreet.Preflop;
			m_RaisesThisRound = 0;
			foreach (Seat seat in Seated)
				seat.Acted = false;
			int first = NextPlace(m_BigBlindPlace, s => s.InHand && !s.Folded && !s.AllIn);
			SetTimer(StagePauseMs, () => StartTurn(first));
		}

		/// <summary>Gives the turn to that seat (or ends the round when nobody needs to act).</summary>
		private void StartTurn(int _Place)
		{
			CancelTimer();
			if (RoundIsOver())
			{
				EndBettingRound();
				return;
			}
			Seat seat = _Place >= 0 ? m_Seats[_Place] : null;
			if (seat == null || !seat.InHand || seat.Folded || seat.AllIn)
			{
				int next = NextPlace(_Place, s => s.InHand && !s.Folded && !s.AllIn);
				if (next < 0 || next == _Place)
				{
					EndBettingRound();
					return;
				}
				seat = m_Seats[next];
			}

			m_Current = seat.Place;
			// A seat that sat out during the hand is not asked: it folds.
			if (seat.SittingOut)
			{
				Act(seat, "FOLD", 0);
				return;
			}
			m_TurnEnds = DateTime.UtcNow.AddSeconds(TurnSeconds);
			PushAction("STAKE", seat, 0, 1, TurnSeconds);

			long toCall = Math.Max(0, m_CurrentBet - seat.RoundBet);
			if (!seat.Bot)
			{
				PushPrivate(seat, "STAKE_PRIVATE", new object[]
				{
					new XAttribute("CHECK", toCall == 0 ? 1 : 0),
					new XAttribute("CALL", Math.Min(toCall, seat.Chips)),
					new XAttribute("RAISE", m_CurrentBet > 0 ? Math.Min(toCall + m_MinRaise, seat.Chips) : 0),
					new XAttribute("BET", m_CurrentBet == 0 ? Math.Min(Type.BigBlind, seat.Chips) : 0),
					new XAttribute("MAX", seat.Chips),
				});
				int place = seat.Place;
				SetTimer(TurnSeconds * 1000, () => TurnTimeUp(place));
			}
			else
			{
				Seat bot = seat;
				SetTimer(BotThinkMs, () => BotAct(bot));
			}
		}

		private void TurnTimeUp(int _Place)
		{
			Seat seat = m_Seats[_Place];
			if (seat == null || m_Current != _Place)
				return;
			Push("TIMEOUT", new object[] { new XAttribute("WHO", _Place), new XAttribute("TIME", 0) });
			// The client answers a timeout of its own seat with a check or a fold; the server does it after a grace.
			SetTimer(TimeoutGraceMs, () =>
			{
				if (m_Current == _Place && m_Seats[_Place] == seat)
					Act(seat, m_CurrentBet - seat.RoundBet <= 0 ? "CHECK" : "FOLD", 0);
			});
		}

		/// <summary>Carries out an action of the seat in turn.</summary>
		private void Act(Seat _Seat, string _Verb, long _Amount)
		{
			long toCall = Math.Max(0, m_CurrentBet - _Seat.RoundBet);
			string verb = (_Verb ?? string.Empty).ToUpperInvariant();
			if (verb == "CHECK" && toCall > 0)
				verb = "CALL";
			if (verb == "CALL" && toCall == 0)
				verb = "CHECK";
			if ((verb == "BET" || verb == "RAISE") && _Amount <= toCall)
				verb = toCall == 0 ? "CHECK" : "CALL";
			if (verb == "BET" && m_CurrentBet > 0)
				verb = "RAISE";
			if (verb == "RAISE" && m_CurrentBet == 0)
				verb = "BET";

			long put = 0;
			switch (verb)
			{
				case "FOLD":
					_Seat.Folded = true;
					break;
				case "CALL":
					put = Bet(_Seat, toCall);
					break;
				case "BET":
				case "RAISE":
				{
					long wanted = Math.Max(_Amount, Math.Min(toCall + m_MinRaise, _Seat.Chips));
					put = Bet(_Seat, Math.Min(wanted, _Seat.Chips));
					long raise = _Seat.RoundBet - m_CurrentBet;
					if (raise > 0)
					{
						m_RaisesThisRound++;
						if (raise >= m_MinRaise)
							m_MinRaise = raise;
						m_CurrentBet = _Seat.RoundBet;
						foreach (Seat other in Seated)
							if (other != _Seat)
								other.Acted = false;
					}
					break;
				}
				default:
					verb = "CHECK";
					break;
			}
			_Seat.Acted = true;
			m_Current = -1;
			CancelTimer();
			PushAction(verb, _Seat, put, 2, 0);

			if (Seated.Count(s => s.InHand && !s.Folded) <= 1)
			{
				SetTimer(StagePauseMs / 2, EndHandByFolds);
				return;
			}
			int next = NextPlace(_Seat.Place, s => s.InHand && !s.Folded && !s.AllIn);
			SetTimer(400, () => StartTurn(next));
		}

		private bool RoundIsOver()
		{
			List<Seat> live = Seated.Where(s => s.InHand && !s.Folded).ToList();
			if (live.Count <= 1)
				return true;
			List<Seat> canAct = live.Where(s => !s.AllIn).ToList();
			if (canAct.Count == 0)
				return true;
			if (canAct.Count == 1 && canAct[0].RoundBet >= m_CurrentBet && live.All(s => s.AllIn || s.RoundBet >= m_CurrentBet) && (canAct[0].Acted || live.Count(s => s.AllIn) > 0 && canAct[0].RoundBet >= m_CurrentBet && m_CurrentBet > 0))
				return true;
			return canAct.All(s => s.Acted && s.RoundBet == m_CurrentBet);
		}

		private void EndBettingRound()
		{
			m_Current = -1;
			CollectBets();

			if (Seated.Count(s => s.InHand && !s.Folded) <= 1)
			{
				EndHandByFolds();
				return;
			}

			switch (Street)
			{
				case HandStreet.Preflop:
					Draw(); // burn
					m_Board.Add(Draw()); m_Board.Add(Draw()); m_Board.Add(Draw());
					Street = HandStreet.Flop;
					PushStage("FLOP");
					break;
				case HandStreet.Flop:
					Draw();
					m_Board.Add(Draw());
					Street = HandStreet.Turn;
					PushStage("TURN");
					break;
				case HandStreet.Turn:
					Draw();
					m_Board.Add(Draw());
					Street = HandStreet.River;
					PushStage("RIVER");
					break;
				default:
					Showdown();
					return;
			}

			foreach (Seat seat in Seated.Where(s => s.InHand && !s.Folded && !s.Bot))
				PushCombination(seat);

			m_CurrentBet = 0;
			m_MinRaise = Type.BigBlind;
			m_RaisesThisRound = 0;
			foreach (Seat seat in Seated)
				seat.Acted = false;
			int first = NextPlace(m_Dealer, s => s.InHand && !s.Folded && !s.AllIn);
			SetTimer(StagePauseMs, () => StartTurn(first));
		}

		/// <summary>The bets of the round go into the pot (COLLECTPOT with each seat's stake).</summary>
		private void CollectBets()
		{
			List<XElement> stakes = new List<XElement>();
			foreach (Seat seat in Seated)
			{
				if (seat.RoundBet > 0)
					stakes.Add(new XElement("STAKE", new XAttribute("PLACE", seat.Place), new XAttribute("VALUE", seat.RoundBet)));
				m_CollectedPot += seat.RoundBet;
				seat.RoundBet = 0;
			}
			Push("COLLECTPOT", stakes.Cast<object>().ToArray());
		}

		private void EndHandByFolds()
		{
			CancelTimer();
			if (Seated.Any(s => s.RoundBet > 0))
				CollectBets();
			Seat winner = Seated.FirstOrDefault(s => s.InHand && !s.Folded);
			long pot = m_CollectedPot;
			List<XElement> winners = new List<XElement>();
			if (winner != null)
			{
				winner.Chips += pot;
				winners.Add(WinnerXml(winner, pot, false, null));
			}
			FinishHand(pot, winners);
		}

		private void Showdown()
		{
			Street = HandStreet.Showdown;
			List<Seat> live = Seated.Where(s => s.InHand && !s.Folded).ToList();
			Dictionary<Seat, HandValue> values = live.ToDictionary(s => s, s => Evaluate(s.Cards.Concat(m_Board).ToList()));
			Dictionary<Seat, long> won = live.ToDictionary(s => s, s => 0L);

			// The pot and its side pots: each level of what the live seats put in makes a pot for
			// the seats that reached it; folded seats' chips go in as they were put in.
			long total = m_CollectedPot;
			List<long> levels = live.Select(s => s.HandBet).Distinct().OrderBy(v => v).ToList();
			long previous = 0;
			long paid = 0;
			foreach (long level in levels)
			{
				long pot = Seated.Where(s => s.InHand).Sum(s => Math.Max(0, Math.Min(s.HandBet, level) - previous));
				previous = level;
				List<Seat> contenders = live.Where(s => s.HandBet >= level).ToList();
				if (pot <= 0 || contenders.Count == 0)
					continue;
				HandValue best = contenders.Select(s => values[s]).OrderByDescending(v => v).First();
				List<Seat> best_seats = contenders.Where(s => values[s].CompareTo(best) == 0).OrderBy(s => s.Place).ToList();
				long share = pot / best_seats.Count;
				long rest = pot - share * best_seats.Count;
				foreach (Seat seat in best_seats)
				{
					won[seat] += share + (rest-- > 0 ? 1 : 0);
				}
				paid += pot;
			}
			// Whatever no live seat could claim (a folded seat put in more) goes to the best hand.
			if (paid < total && live.Count > 0)
			{
				Seat best = live.OrderByDescending(s => values[s]).First();
				won[best] += total - paid;
			}

			List<XElement> winners = new List<XElement>();
			foreach (Seat seat in live.Where(s => won[s] > 0))
			{
				seat.Chips += won[seat];
				winners.Add(WinnerXml(seat, won[seat], true, values[seat]));
			}
			FinishHand(total, winners);
		}

		private void FinishHand(long _Pot, List<XElement> _Winners)
		{
			Push("GAMEEND", new object[] { new XAttribute("AMOUNT", _Pot), _Winners.Cast<object>().ToArray() });
			m_CollectedPot = 0;
			m_Current = -1;
			m_Board.Clear();
			lock (m_Server.Accounts.Sync)
				foreach (Seat seat in Seated.Where(s => s.InHand && !s.Bot))
					ProgressHandlers.PokerHandPlayed(seat.AccountID);
			foreach (Seat seat in Seated)
			{
				seat.InHand = false;
				seat.RoundBet = 0;
				seat.HandBet = 0;
				seat.AllIn = false;
				seat.Folded = false;
			}
			Street = HandStreet.None;

			// Seats with no chips left: an auto-rebuy tops up from the balance, the others stand up.
			foreach (Seat seat in Seated.Where(s => s.Chips <= 0 && !s.Bot).ToList())
			{
				UserAccount account = m_Server.Accounts.Find(seat.AccountID);
				long amount = 0;
				if (seat.AutoRebuy && account != null)
				{
					lock (m_Server.Accounts.Sync)
					{
						amount = Math.Min(Type.MinBuyin, account.Chips);
						account.Chips -= amount;
					}
				}
				if (amount > 0)
				{
					seat.Chips = amount;
					Push("AMOUNT", new object[] { new XAttribute("WHO", seat.Place), new XAttribute("AMOUNT", seat.Chips) });
				}
				else
					RemoveSeat(seat);
			}
			SetTimer(BetweenHandsMs, StartHand);
		}
		#endregion

		#region Bots
		/// <summary>The plain rule of the catalogue's seats.</summary>
		private void BotAct(Seat _Seat)
		{
			if (m_Current != _Seat.Place)
				return;
			long toCall = Math.Max(0, m_CurrentBet - _Seat.RoundBet);
			int strength = BotStrength(_Seat);
			long pot = m_CollectedPot + Seated.Sum(s => s.RoundBet);

			if (toCall == 0)
			{
				if (strength >= 3 && _Seat.Chips > Type.BigBlind * 2 && m_RaisesThisRound < 2)
					Act(_Seat, "BET", Math.Min(_Seat.Chips, Math.Max(Type.BigBlind, pot / 2)));
				else
					Act(_Seat, "CHECK", 0);
				return;
			}
			// A seat of the catalogue raises at most the second raise of a round.
			if (strength >= 4 && _Seat.Chips > toCall + m_MinRaise && m_RaisesThisRound < 2)
				Act(_Seat, "RAISE", toCall + m_MinRaise);
			else if (strength >= 2 || toCall <= Type.BigBlind || (strength >= 1 && toCall * 3 <= pot))
				Act(_Seat, "CALL", 0);
			else
				Act(_Seat, "FOLD", 0);
		}

		/// <summary>0 nothing, 1 a draw or high cards, 2 a pair, 3 two pairs or trips, 4 better.</summary>
		private int BotStrength(Seat _Seat)
		{
			if (m_Board.Count == 0)
			{
				Card a = _Seat.Cards[0], b = _Seat.Cards[1];
				if (a.Value == b.Value)
					return a.Value >= 10 ? 4 : 2;
				if (Math.Max(a.Value, b.Value) >= 13 || a.Suit == b.Suit && Math.Abs(a.Value - b.Value) <= 2)
					return 1;
				return 0;
			}
			HandValue value = Evaluate(_Seat.Cards.Concat(m_Board).ToList());
			switch (value.Combination)
			{
				case 11: return _Seat.Cards.Any(c => c.Value >= 13) ? 1 : 0;
				case 10: return 2;
				case 9:
				case 8: return 3;
				default: return 4;
			}
		}

		/// <summary>Seats of the catalogue that ran out of chips buy in again.</summary>
		private void RebuyBots()
		{
			if (!BotsRebuy)
				return;
			foreach (Seat seat in Seated.Where(s => s.Bot && s.Chips <= 0))
			{
				seat.Chips = Type.MinBuyin * 2;
				Push("AMOUNT", new object[] { new XAttribute("WHO", seat.Place), new XAttribute("AMOUNT", seat.Chips) });
			}
		}
		#endregion

		#region Hand value
		/// <summary>The best five of the cards (5 to 7 of them).</summary>
		public static HandValue Evaluate(List<Card> _Cards)
		{
			if (_Cards.Count <= 5)
				return Evaluate5(_Cards);
			HandValue best = null;
			int n = _Cards.Count;
			int[] pick = new int[5];
			// Every choice of five indices in increasing order.
			for (pick[0] = 0; pick[0] < n; pick[0]++)
				for (pick[1] = pick[0] + 1; pick[1] < n; pick[1]++)
					for (pick[2] = pick[1] + 1; pick[2] < n; pick[2]++)
						for (pick[3] = pick[2] + 1; pick[3] < n; pick[3]++)
							for (pick[4] = pick[3] + 1; pick[4] < n; pick[4]++)
							{
								HandValue value = Evaluate5(pick.Select(i => _Cards[i]).ToList());
								if (best == null || value.CompareTo(best) > 0)
									best = value;
							}
			return best;
		}

		private static HandValue Evaluate5(List<Card> _Five)
		{
			List<Card> cards = _Five.OrderByDescending(c => c.Value).ToList();
			bool flush = cards.All(c => c.Suit == cards[0].Suit);
			List<int> values = cards.Select(c => c.Value).ToList();
			bool straight = values.Distinct().Count() == 5 && values[0] - values[4] == 4;
			int straightHigh = values[0];
			if (!straight && values.SequenceEqual(new List<int> { 14, 5, 4, 3, 2 }))
			{
				straight = true;
				straightHigh = 5;
				cards = cards.Skip(1).Concat(cards.Take(1)).ToList();
			}
			var groups = values.GroupBy(v => v).OrderByDescending(g => g.Count()).ThenByDescending(g => g.Key).ToList();
			int[] ranks = groups.Select(g => g.Key).ToArray();
			int combination;
			if (straight && flush)
				combination = straightHigh == 14 ? 2 : 3;
			else if (groups[0].Count() == 4)
				combination = 4;
			else if (groups[0].Count() == 3 && groups[1].Count() == 2)
				combination = 5;
			else if (flush)
				combination = 6;
			else if (straight)
				combination = 7;
			else if (groups[0].Count() == 3)
				combination = 8;
			else if (groups[0].Count() == 2 && groups[1].Count() == 2)
				combination = 9;
			else if (groups[0].Count() == 2)
				combination = 10;
			else
				combination = 11;
			if (straight)
				ranks = new[] { straightHigh };

			// The cards in the order the client highlights them: the cards that make the hand first.
			List<Card> ordered = straight || flush ? cards : groups.SelectMany(g => cards.Where(c => c.Value == g.Key)).ToList();
			return new HandValue { Combination = combination, Ranks = ranks, Cards = ordered };
		}
		#endregion

		#region Helpers
		private Seat SeatOf(long _Account)
		{
			return m_Seats.FirstOrDefault(s => s != null && s.AccountID == _Account);
		}

		private bool IsReservedForOther(int _Place, long _Account)
		{
			KeyValuePair<long, DateTime> reserved;
			return m_Reserved.TryGetValue(_Place, out reserved) && reserved.Key != _Account && reserved.Value > DateTime.UtcNow;
		}

		/// <summary>The next place after _Place (round the table) whose seat matches; -1 for none.</summary>
		private int NextPlace(int _Place, Func<Seat, bool> _Match)
		{
			for (int i = 1; i <= m_Seats.Length; i++)
			{
				int place = ((_Place < 0 ? -1 : _Place) + i + m_Seats.Length) % m_Seats.Length;
				if (m_Seats[place] != null && _Match(m_Seats[place]))
					return place;
			}
			return -1;
		}

		private IEnumerable<Seat> InHandOrder(int _After)
		{
			for (int i = 1; i <= m_Seats.Length; i++)
			{
				Seat seat = m_Seats[((_After < 0 ? -1 : _After) + i) % m_Seats.Length];
				if (seat != null && seat.InHand)
					yield return seat;
			}
		}

		/// <summary>Puts chips of the seat in (at most what it has); answers what went in.</summary>
		private long Bet(Seat _Seat, long _Amount)
		{
			long put = Math.Max(0, Math.Min(_Amount, _Seat.Chips));
			_Seat.Chips -= put;
			_Seat.RoundBet += put;
			_Seat.HandBet += put;
			if (_Seat.Chips == 0 && _Seat.InHand)
				_Seat.AllIn = true;
			return put;
		}

		private void Shuffle()
		{
			m_Deck.Clear();
			for (int suit = 1; suit <= 4; suit++)
				for (int value = 2; value <= 14; value++)
					m_Deck.Add(new Card(suit, value));
			for (int i = m_Deck.Count - 1; i > 0; i--)
			{
				int j = m_Random.Next(i + 1);
				Card t = m_Deck[i];
				m_Deck[i] = m_Deck[j];
				m_Deck[j] = t;
			}
		}

		private Card Draw()
		{
			if (m_Deck.Count == 0)
				Shuffle();
			Card card = m_Deck[0];
			m_Deck.RemoveAt(0);
			return card;
		}

		private void RemoveSeat(Seat _Seat)
		{
			if (_Seat.InHand && !_Seat.Folded && InHand)
			{
				_Seat.Folded = true;
				if (m_Current == _Seat.Place)
				{
					m_Current = -1;
					CancelTimer();
					PushAction("FOLD", _Seat, 0, 2, 0);
					int next = NextPlace(_Seat.Place, s => s.InHand && !s.Folded && !s.AllIn);
					if (Seated.Count(s => s.InHand && !s.Folded) <= 1)
						SetTimer(StagePauseMs / 2, EndHandByFolds);
					else
						SetTimer(400, () => StartTurn(next));
				}
				else
				{
					PushAction("FOLD", _Seat, 0, 2, 0);
					if (Seated.Count(s => s.InHand && !s.Folded) <= 1)
						SetTimer(StagePauseMs / 2, EndHandByFolds);
				}
			}

			// What the seat bet this hand stays in the pot; the chips in front go back.
			m_CollectedPot += _Seat.RoundBet;
			_Seat.RoundBet = 0;
			if (!_Seat.Bot)
			{
				UserAccount account = m_Server.Accounts.Find(_Seat.AccountID);
				if (account != null)
				{
					lock (m_Server.Accounts.Sync)
						account.Chips += _Seat.Chips;
					LobbyHandlers.PushBalance(m_Server, account);
				}
			}
			_Seat.Chips = 0;
			m_Seats[_Seat.Place] = null;
			Push("LEAVE", new object[] { new XAttribute("WHO", _Seat.Place), new XAttribute("NICK", _Seat.Nick) });
		}

		private void ExpireSitOuts()
		{
			foreach (Seat seat in Seated.Where(s => s.SittingOut && s.SitOutEnds <= DateTime.UtcNow).ToList())
				RemoveSeat(seat);
		}

		/// <summary>The PLAYER element as PokerPlayerInfo reads it.</summary>
		private XElement PlayerXml(Seat _Seat)
		{
			return new XElement("PLAYER",
				new XAttribute("ID", _Seat.AccountID), new XAttribute("NICK", _Seat.Nick), new XAttribute("LEVEL", _Seat.Level),
				new XAttribute("D_PLACE", _Seat.Place), new XAttribute("D_AMOUNT", _Seat.Chips),
				new XAttribute("T_S_AMOUNT", _Seat.RoundBet), new XAttribute("G_S_AMOUNT", _Seat.RoundBet),
				new XAttribute("IS_FOLDED", _Seat.InHand && _Seat.Folded ? 1 : 0),
				new XAttribute("CARDS_COUNT", _Seat.InHand && !_Seat.Folded ? 2 : 0),
				new XAttribute("SITOUT", _Seat.SittingOut ? 1 : 0), new XAttribute("ONLINE", 1), new XAttribute("GID", 0));
		}

		private XElement WinnerXml(Seat _Seat, long _Won, bool _Shown, HandValue _Value)
		{
			XElement winner = new XElement("WINNER",
				new XAttribute("PLACE", _Seat.Place), new XAttribute("ID", _Seat.AccountID), new XAttribute("NICK", _Seat.Nick),
				new XAttribute("AMOUNT", _Won), new XAttribute("D_AMOUNT", _Seat.Chips), new XAttribute("RAKE", 0));
			if (_Shown && _Value != null)
			{
				winner.Add(_Seat.Cards.Select(c => c.ToXml()));
				winner.Add(new XElement("COST", new XAttribute("COMBINATION", _Value.Combination), _Value.Cards.Select(c => c.ToXml())));
			}
			return winner;
		}

		/// <summary>The seat's best hand so far, to its own connections (PLAYERCARDS).</summary>
		private void PushCombination(Seat _Seat)
		{
			if (_Seat.Cards.Count < 2)
				return;
			List<Card> cards = _Seat.Cards.Concat(m_Board).ToList();
			HandValue value = cards.Count >= 5 ? Evaluate(cards) : Evaluate2(_Seat.Cards);
			PushPrivate(_Seat, "PLAYERCARDS", new object[] { new XAttribute("COMBINATION", value.Combination), value.Cards.Select(c => (object)c.ToXml()).ToArray() });
		}

		private static HandValue Evaluate2(List<Card> _Two)
		{
			List<Card> cards = _Two.OrderByDescending(c => c.Value).ToList();
			bool pair = cards[0].Value == cards[1].Value;
			return new HandValue { Combination = pair ? 10 : 11, Ranks = new[] { cards[0].Value }, Cards = pair ? cards : cards.Take(1).ToList() };
		}

		/// <summary>An action event (SBLIND, BBLIND, STAKE, CALL, ...) as CommonActionEventArgs reads it.</summary>
		private void PushAction(string _Name, Seat _Seat, long _Amount, int _Status = 2, int _Time = 0)
		{
			Push(_Name, new object[]
			{
				new XAttribute("WHO", _Seat.Place), new XAttribute("NICK", _Seat.Nick), new XAttribute("STATUS", _Status),
				new XAttribute("TIME", _Time), new XAttribute("AMOUNT", _Amount), new XAttribute("T_S_AMOUNT", _Seat.RoundBet),
				new XAttribute("D_AMOUNT", _Seat.Chips),
			});
		}

		private void PushStage(string _Name)
		{
			Push(_Name, new object[] { new XAttribute("POT", m_CollectedPot), m_Board.Select(c => (object)c.ToXml()).ToArray() });
		}

		private string EventXml(string _Name, object[] _Data)
		{
			XElement data = new XElement("M");
			if (_Data != null)
			{
				foreach (object content in _Data)
				{
					object[] many = content as object[];
					if (many != null)
						foreach (object c in many)
							data.Add(c);
					else
						data.Add(content);
				}
			}
			return new XElement("R", new XElement("P",
				new XElement("C", new XAttribute("N", _Name), new XAttribute("DESK", ID), new XAttribute("ID", ++m_EventID), data))).ToString(SaveOptions.DisableFormatting);
		}

		private void Push(string _Name, object[] _Data, params object[] _More)
		{
			object[] all = (_Data ?? new object[0]).Concat(_More ?? new object[0]).ToArray();
			string xml = EventXml(_Name, all);
			m_Watchers.RemoveAll(c => !c.IsOpen);
			foreach (Connection connection in m_Watchers.ToList())
				connection.Send(xml);
			m_Server.Log(string.Format("poker {0}: {1} hand {2}", ID, _Name, HandID));
		}

		/// <summary>An event for the seat's own connections only.</summary>
		private void PushPrivate(Seat _Seat, string _Name, object[] _Data)
		{
			string xml = EventXml(_Name, _Data);
			foreach (Connection connection in m_Watchers.ToList())
			{
				if (connection.IsOpen && connection.Account != null && connection.Account.ID == _Seat.AccountID)
					connection.Send(xml);
			}
		}
		#endregion

		#region Timer
		private void SetTimer(int _Ms, Action _Then)
		{
			CancelTimer();
			int generation = ++m_TimerGeneration;
			m_Timer = new Timer(_ =>
			{
				lock (m_Sync)
				{
					if (generation != m_TimerGeneration)
						return;
					m_Timer = null;
					try
					{
						_Then();
					}
					catch (Exception e)
					{
						m_Server.Log("poker " + ID + " hand failed: " + e);
					}
				}
			}, null, Math.Max(0, _Ms), Timeout.Infinite);
		}

		private void CancelTimer()
		{
			m_TimerGeneration++;
			if (m_Timer != null)
			{
				m_Timer.Dispose();
				m_Timer = null;
			}
		}
		#endregion
	}
}
