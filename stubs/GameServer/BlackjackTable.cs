// The game server's plain stand-in: one blackjack table (seats, shoe, rounds, payouts) and the BLACKJACK events it pushes, shaped for BlackjackNetUtils.Parse.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace GameServer
{
	/// <summary>
	/// A blackjack table of three seats played from a six-deck shoe. The rounds follow each other
	/// by themselves: bets (until every seated player confirmed or the time is up), deal (two
	/// cards to each hand, one open card and the hole card to the dealer), insurance when the
	/// dealer shows an ace, check insurance (the dealer peeks at an ace or a ten), decisions (each
	/// hand in seat order: hit, stand, double, split once, surrender on the first two cards), the
	/// dealer draws to 17 (standing on soft 17), results and payouts (win 1:1, blackjack 3:2, push
	/// returns the bet, insurance 2:1, surrender returns half). Every change is pushed to the
	/// table's watchers as one C N="BLACKJACK" DESK=".." holding one EVENT, in the shapes
	/// BlackjackNetUtils.Parse reads. Places are 1-based on the wire (PLACE_ID, D_PLACE, -p).
	/// Thread-safe: every entry point locks the table; round timers run on the thread pool.
	/// </summary>
	public sealed class BlackjackTable
	{
		#region Settings
		/// <summary>Milliseconds to place bets (the round ends sooner when every seat confirmed).</summary>
		public static int BetsTimeoutMs = 15000;
		/// <summary>Milliseconds a hand has to decide; then it stands.</summary>
		public static int DecisionTimeoutMs = 15000;
		/// <summary>Milliseconds to answer insurance; then it is declined.</summary>
		public static int InsuranceTimeoutMs = 8000;
		/// <summary>The pause after the results before the next bets round (whose countdown covers the payout animations).</summary>
		public static int ResultsPauseMs = 1500;
		/// <summary>The pause after the deal before insurance or decisions (deal animations).</summary>
		public static int DealPauseMs = 1500;

		public const int PLACES = 3;
		public const int DECKS = 6;
		#endregion

		#region Nested types
		public enum RoundType { None, Bets, Deal, Insurance, CheckInsurance, Decisions, Result }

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

			/// <summary>Blackjack points: ace 1, faces 10.</summary>
			public int Points
			{
				get { return Value == 14 ? 1 : (Value >= 10 ? 10 : Value); }
			}

			public XElement ToXml()
			{
				return new XElement("CARD", new XAttribute("SUITE", Suit), new XAttribute("VALUE", Value));
			}
		}

		/// <summary>One hand of a seat (or the dealer's).</summary>
		public sealed class Hand
		{
			public int Number = 1;
			public List<Card> Cards = new List<Card>();
			public double Bet;
			public double Insurance;
			/// <summary>Insurance paid back (stake included), -1 before it is settled.</summary>
			public double InsurancePayout = -1;
			/// <summary>What the hand returns (stake included), -1 before it is settled.</summary>
			public double Payout = -1;
			public bool Done;
			public bool Doubled;
			public bool Surrendered;
			public bool FromSplit;
			/// <summary>The insurance was offered and answered (or declined by time).</summary>
			public bool InsuranceAnswered;
			/// <summary>NONE, PLAYING, BUST, BJ, WIN, LOSE, DRAW.</summary>
			public string State = "PLAYING";

			public int Hard
			{
				get { return Cards.Sum(c => c.Points); }
			}

			/// <summary>The best value: an ace counts 11 when that does not bust.</summary>
			public int Best
			{
				get
				{
					int hard = Hard;
					return Cards.Any(c => c.Value == 14) && hard + 10 <= 21 ? hard + 10 : hard;
				}
			}

			public bool IsSoft
			{
				get { return Cards.Any(c => c.Value == 14) && Hard + 10 <= 21; }
			}

			public bool IsNatural
			{
				get { return Cards.Count == 2 && Best == 21 && !FromSplit; }
			}

			public bool IsBust
			{
				get { return Hard > 21; }
			}
		}

		/// <summary>A seated player.</summary>
		public sealed class Seat
		{
			public int Place;
			public long AccountID;
			public string Nick;
			public int Level;
			public double TableChips;
			public bool AutoRebuy;
			/// <summary>The bet being built (CREATEBET), before it is confirmed.</summary>
			public double PendingBet;
			public bool Confirmed;
			/// <summary>True when the seat plays the current deal.</summary>
			public bool InDeal;
			public List<Hand> Hands = new List<Hand>();
		}
		#endregion

		#region Fields
		private readonly object m_Sync = new object();
		private readonly Server m_Server;
		private readonly Seat[] m_Seats = new Seat[PLACES];
		private readonly List<Connection> m_Watchers = new List<Connection>();
		private readonly List<Card> m_Shoe = new List<Card>();
		private readonly Random m_Random;
		private Hand m_Dealer = new Hand();
		private Timer m_Timer;
		private int m_TimerGeneration;
		private long m_EventID;
		private bool m_Reshuffled;
		private DateTime m_RoundEnds = DateTime.UtcNow;
		private int m_RoundTimeoutMs;
		/// <summary>The seat and hand deciding now (Decisions round).</summary>
		private int m_TurnPlace = -1;
		private int m_TurnHand = -1;
		#endregion

		#region Public
		public BlackjackTable(Server _Server, long _ID, int _Category, int _Seed)
		{
			m_Server = _Server;
			ID = _ID;
			Category = Catalogue.BlackjackCategories.FirstOrDefault(c => c.ID == _Category) ?? Catalogue.BlackjackCategories[0];
			m_Random = new Random(_Seed);
			Round = RoundType.None;
			Shuffle();
		}

		public long ID { get; private set; }
		public Catalogue.TableCategory Category { get; private set; }
		/// <summary>A private table (CREATETABLE -P1): not listed, not offered by PLAYNOW.</summary>
		public bool Private { get; set; }
		public RoundType Round { get; private set; }
		public long DealID { get; private set; }

		public double MinBet
		{
			get { return Category.Bets[0].Min; }
		}

		public double MaxBet
		{
			get { return Category.Bets[0].Max; }
		}

		public int SeatedCount
		{
			get { lock (m_Sync) return m_Seats.Count(s => s != null); }
		}

		public int FreePlace
		{
			get
			{
				lock (m_Sync)
				{
					for (int i = 0; i < PLACES; i++)
						if (m_Seats[i] == null)
							return i;
					return -1;
				}
			}
		}

		/// <summary>Stacks the shoe: the next cards dealt are _Cards (in order), for tests.</summary>
		public void StackShoe(IEnumerable<Card> _Cards)
		{
			lock (m_Sync)
				m_Shoe.InsertRange(0, _Cards);
		}

		/// <summary>The table as DESK (TableInfo / BlackjackTableInfo): seats, dealer, round.</summary>
		public XElement Desk(long _ForAccount)
		{
			lock (m_Sync)
			{
				Seat own = m_Seats.FirstOrDefault(s => s != null && s.AccountID == _ForAccount);
				XElement desk = new XElement("DESK",
					new XAttribute("ID", ID), new XAttribute("GID", 2), new XAttribute("SERVER_ID", Catalogue.SERVER_ID),
					new XAttribute("PLACES", PLACES), new XAttribute("CATEGORY", Category.ID), new XAttribute("PRIVATE", Private ? 1 : 0),
					new XAttribute("MINAMOUNT", Category.MinBuyin), new XAttribute("MAXAMOUNT", Category.MaxBuyin),
					new XAttribute("DEAL_ID", DealID), new XAttribute("YOUR_BUYIN", own != null ? own.TableChips : 0),
					PlayersXml(m_Seats.Where(s => s != null), true),
					new XElement("DEALER", DealerHandXml(Round == RoundType.Result)),
					new XElement("ROUND", new XAttribute("TYPE", RoundName(Round)),
						new XAttribute("TIMEOUT", m_RoundTimeoutMs), new XAttribute("COUNTDOWN", CountdownMs())));
				return desk;
			}
		}

		/// <summary>Adds a watcher (OBSERVE): it gets the table's events.</summary>
		public void Watch(Connection _Connection)
		{
			lock (m_Sync)
				if (!m_Watchers.Contains(_Connection))
					m_Watchers.Add(_Connection);
		}

		/// <summary>
		/// Seats the account at _Place (0-based; another free seat when taken) with _Amount
		/// chips taken from its balance (BALANCE pushed). Returns the seat, or null with _Error set.
		/// </summary>
		public Seat Join(Connection _Connection, UserAccount _Account, int _Place, double _Amount, bool _AutoRebuy, out string _Error)
		{
			lock (m_Sync)
			{
				_Error = null;
				Watch(_Connection);
				Seat existing = FindSeat(_Account.ID);
				if (existing != null)
					return existing;
				if (_Place < 0 || _Place >= PLACES || m_Seats[_Place] != null)
					_Place = Array.FindIndex(m_Seats, s => s == null);
				if (_Place < 0)
				{
					_Error = "TABLE_FULL";
					return null;
				}
				double amount = Math.Max(Category.MinBuyin, Math.Min(_Amount, Category.MaxBuyin));
				lock (m_Server.Accounts.Sync)
				{
					amount = Math.Min(amount, _Account.Chips);
					if (amount < MinBet)
					{
						_Error = "NOT_ENOUGH_CHIPS";
						return null;
					}
					_Account.Chips -= (long)amount;
				}
				Seat seat = new Seat { Place = _Place, AccountID = _Account.ID, Nick = _Account.Nick, Level = _Account.Level, TableChips = amount, AutoRebuy = _AutoRebuy };
				seat.Hands.Add(new Hand());
				m_Seats[_Place] = seat;
				Send("join", new XElement("PLAYER", PlayerContent(seat, false)));
				LobbyHandlers.PushBalance(m_Server, _Account);
				if (Round == RoundType.None)
					StartBets();
				else if (Round == RoundType.Bets)
					// The bets round already running takes the new seat.
					SendBets();
				return seat;
			}
		}

		/// <summary>Adds chips to the account's seat from its balance (PAYINTABLE, BALANCE pushed).</summary>
		public bool PayIn(UserAccount _Account, double _Amount)
		{
			lock (m_Sync)
			{
				Seat seat = FindSeat(_Account.ID);
				if (seat == null || _Amount <= 0)
					return false;
				lock (m_Server.Accounts.Sync)
				{
					double amount = Math.Min(_Amount, _Account.Chips);
					if (amount <= 0)
						return false;
					_Account.Chips -= (long)amount;
					seat.TableChips += (long)amount;
				}
				LobbyHandlers.PushBalance(m_Server, _Account);
				return true;
			}
		}

		/// <summary>The account leaves its seat (its chips go back to the balance, BALANCE pushed); _Leave also stops watching.</summary>
		public void Standup(Connection _Connection, UserAccount _Account, bool _Leave)
		{
			lock (m_Sync)
			{
				Seat seat = FindSeat(_Account.ID);
				if (seat != null)
				{
					// The seat's chips go back to the balance; a bet already in a running deal is lost.
					double back = seat.TableChips;
					lock (m_Server.Accounts.Sync)
						_Account.Chips += (long)back;
					m_Seats[seat.Place] = null;
					Send(_Leave ? "leave" : "standup", new XElement("PLAYER", PlayerContent(seat, false)));
					LobbyHandlers.PushBalance(m_Server, _Account);
					if (Round == RoundType.Decisions && m_TurnPlace == seat.Place)
						NextTurn();
					else if (Round == RoundType.Bets)
						CheckAllConfirmed();
					if (SeatedCount == 0 && Round == RoundType.Bets)
						GoIdle();
				}
				if (_Leave)
					m_Watchers.Remove(_Connection);
			}
		}

		/// <summary>CREATEBET: the bet being built (shown to the others, not taken yet).</summary>
		public void CreateBet(UserAccount _Account, double _Amount)
		{
			lock (m_Sync)
			{
				Seat seat = FindSeat(_Account.ID);
				if (seat == null || Round != RoundType.Bets || seat.Confirmed)
					return;
				seat.PendingBet = ClampBet(seat, _Amount);
				seat.Hands[0].Bet = seat.PendingBet;
				SendBet(seat, false);
			}
		}

		/// <summary>CONFIRMBET: the bet is placed; the deal starts when every seat confirmed.</summary>
		public void ConfirmBet(UserAccount _Account, double _Amount)
		{
			lock (m_Sync)
			{
				Seat seat = FindSeat(_Account.ID);
				if (seat == null || Round != RoundType.Bets || seat.Confirmed)
					return;
				double bet = ClampBet(seat, _Amount);
				if (bet < MinBet)
					return;
				seat.PendingBet = 0;
				seat.Confirmed = true;
				seat.TableChips -= bet;
				seat.Hands.Clear();
				seat.Hands.Add(new Hand { Number = 1, Bet = bet });
				SendBet(seat, true);
				CheckAllConfirmed();
			}
		}

		/// <summary>A decision for the hand in turn: HIT, STAND, DOUBLEDOWN, SPLIT, SURRENDER.</summary>
		public void Decide(UserAccount _Account, string _Decision, int _Hand)
		{
			lock (m_Sync)
			{
				Seat seat = FindSeat(_Account.ID);
				if (seat == null || Round != RoundType.Decisions || seat.Place != m_TurnPlace)
					return;
				Hand hand = seat.Hands.FirstOrDefault(h => h.Number == m_TurnHand);
				if (hand == null || hand.Done || (_Hand > 0 && _Hand != hand.Number))
					return;
				switch (_Decision)
				{
					case "HIT":
						Hit(seat, hand);
						break;
					case "STAND":
						hand.Done = true;
						Send("stand", PlaceAttrs(seat), HandXml(hand, false));
						NextTurn();
						break;
					case "DOUBLEDOWN":
						if (CanDouble(seat, hand))
							Double(seat, hand);
						break;
					case "SPLIT":
						if (CanSplit(seat, hand))
							Split(seat, hand);
						break;
					case "SURRENDER":
						if (CanSurrender(seat, hand))
						{
							hand.Done = true;
							hand.Surrendered = true;
							hand.State = "LOSE";
							hand.Payout = hand.Bet / 2;
							seat.TableChips += hand.Payout;
							Send("stand", PlaceAttrs(seat), HandXml(hand, false));
							NextTurn();
						}
						break;
				}
			}
		}

		/// <summary>INSURE -i: takes (half the bet) or declines insurance.</summary>
		public void Insure(UserAccount _Account, bool _Insure)
		{
			lock (m_Sync)
			{
				Seat seat = FindSeat(_Account.ID);
				if (seat == null || Round != RoundType.Insurance || !seat.InDeal)
					return;
				Hand hand = seat.Hands[0];
				if (hand.InsuranceAnswered)
					return;
				hand.InsuranceAnswered = true;
				if (_Insure && seat.TableChips >= hand.Bet / 2)
				{
					hand.Insurance = hand.Bet / 2;
					seat.TableChips -= hand.Insurance;
				}
				Send("insure", PlaceAttrs(seat), new XAttribute("INSURANCE", hand.Insurance), new XAttribute("D_AMOUNT", seat.TableChips));
				if (m_Seats.Where(s => s != null && s.InDeal).All(s => s.Hands[0].InsuranceAnswered))
					CheckInsurance();
			}
		}
		#endregion

		#region Rounds
		private void StartBets()
		{
			StandUpGone();
			if (SeatedCount == 0)
			{
				GoIdle();
				return;
			}
			DealID++;
			Round = RoundType.Bets;
			m_Dealer = new Hand();
			m_Reshuffled = false;
			if (m_Shoe.Count < 52)
			{
				Shuffle();
				m_Reshuffled = true;
			}
			foreach (Seat seat in m_Seats.Where(s => s != null))
			{
				seat.Confirmed = false;
				seat.PendingBet = 0;
				seat.InDeal = false;
				seat.Hands.Clear();
				seat.Hands.Add(new Hand());
			}
			SetTimer(BetsTimeoutMs, EndBets);
			SendBets();
		}

		private void SendBets()
		{
			Send("bets", new XAttribute("DEAL_ID", DealID), new XAttribute("RESHUFFLE", m_Reshuffled ? 1 : 0),
				new XAttribute("TIMEOUT", m_RoundTimeoutMs), new XAttribute("COUNTDOWN", CountdownMs()),
				PlayersXml(m_Seats.Where(s => s != null), false));
		}

		/// <summary>
		/// Seats whose account has no open connection watching the table any more (the client went
		/// away) stand up between deals; their chips go back to the balance.
		/// </summary>
		private void StandUpGone()
		{
			m_Watchers.RemoveAll(c => !c.IsOpen);
			for (int i = 0; i < PLACES; i++)
			{
				Seat seat = m_Seats[i];
				if (seat == null || m_Watchers.Any(c => c.Account != null && c.Account.ID == seat.AccountID))
					continue;
				UserAccount account = m_Server.Accounts.Find(seat.AccountID);
				if (account != null)
					lock (m_Server.Accounts.Sync)
						account.Chips += (long)seat.TableChips;
				m_Seats[i] = null;
				Send("standup", new XElement("PLAYER", PlayerContent(seat, false)));
			}
		}

		private void CheckAllConfirmed()
		{
			if (Round != RoundType.Bets)
				return;
			List<Seat> seated = m_Seats.Where(s => s != null).ToList();
			// Seats that cannot cover the minimum bet do not hold the round up.
			if (seated.Count > 0 && seated.All(s => s.Confirmed || s.TableChips < MinBet))
				EndBets();
		}

		private void EndBets()
		{
			if (Round != RoundType.Bets)
				return;
			List<Seat> playing = m_Seats.Where(s => s != null && s.Confirmed).ToList();
			if (playing.Count == 0)
			{
				// Nobody bet: wait a little and open betting again (or rest when nobody sits).
				foreach (Seat seat in m_Seats.Where(s => s != null))
					seat.PendingBet = 0;
				GoIdle();
				if (SeatedCount > 0)
					SetTimer(ResultsPauseMs, StartBets);
				return;
			}
			Deal(playing);
		}

		private void GoIdle()
		{
			Round = RoundType.None;
			m_RoundTimeoutMs = 0;
			CancelTimer();
			Send("idle", new XAttribute("DEAL_ID", DealID));
		}

		private void Deal(List<Seat> _Playing)
		{
			Round = RoundType.Deal;
			m_RoundTimeoutMs = 0;
			foreach (Seat seat in _Playing)
				seat.InDeal = true;
			for (int round = 0; round < 2; round++)
			{
				foreach (Seat seat in _Playing)
					seat.Hands[0].Cards.Add(Draw());
				m_Dealer.Cards.Add(Draw());
			}
			foreach (Seat seat in _Playing)
				if (seat.Hands[0].IsNatural)
				{
					seat.Hands[0].State = "BJ";
					seat.Hands[0].Done = true;
				}
			Send("deal", new XAttribute("DEAL_ID", DealID),
				new XElement("DEALER", DealerHandXml(false)),
				PlayersXml(_Playing, false));

			Card up = m_Dealer.Cards[0];
			if (up.Value == 14 && _Playing.Any(s => s.TableChips >= s.Hands[0].Bet / 2))
				SetTimer(DealPauseMs, StartInsurance);
			else if (up.Points == 10 || up.Value == 14)
				SetTimer(DealPauseMs, CheckInsurance);
			else
				SetTimer(DealPauseMs, StartDecisions);
		}

		private void StartInsurance()
		{
			Round = RoundType.Insurance;
			List<Seat> playing = Playing();
			foreach (Seat seat in playing)
			{
				Hand hand = seat.Hands[0];
				// A seat that cannot afford it is asked nothing.
				hand.InsuranceAnswered = seat.TableChips < hand.Bet / 2;
			}
			SetTimer(InsuranceTimeoutMs, CheckInsurance);
			Send("insurance", new XAttribute("DEAL_ID", DealID), new XAttribute("TIMEOUT", m_RoundTimeoutMs), new XAttribute("COUNTDOWN", CountdownMs()),
				PlayersXml(playing, false));
			if (playing.All(s => s.Hands[0].InsuranceAnswered))
				CheckInsurance();
		}

		/// <summary>The dealer peeks: a blackjack ends the deal (insurance pays 2:1), else play goes on.</summary>
		private void CheckInsurance()
		{
			if (Round != RoundType.Insurance && Round != RoundType.Deal)
				return;
			Round = RoundType.CheckInsurance;
			CancelTimer();
			bool dealerBJ = m_Dealer.IsNatural;
			List<Seat> playing = Playing();
			foreach (Seat seat in playing)
			{
				Hand hand = seat.Hands[0];
				hand.InsuranceAnswered = true;
				if (hand.Insurance > 0)
				{
					hand.InsurancePayout = dealerBJ ? hand.Insurance * 3 : 0;
					seat.TableChips += hand.InsurancePayout;
				}
			}
			if (dealerBJ)
				m_Dealer.State = "BJ";
			Send("check_insurance", new XAttribute("DEAL_ID", DealID),
				new XElement("DEALER", DealerHandXml(dealerBJ)),
				PlayersXml(playing, false));
			if (dealerBJ)
				SetTimer(DealPauseMs, Results);
			else
				SetTimer(DealPauseMs, StartDecisions);
		}

		private void StartDecisions()
		{
			if (Round == RoundType.Result)
				return;
			Round = RoundType.Decisions;
			m_TurnPlace = -1;
			m_TurnHand = -1;
			NextTurn();
		}

		/// <summary>Offers the decisions to the next hand not done, or lets the dealer play.</summary>
		private void NextTurn()
		{
			CancelTimer();
			foreach (Seat seat in Playing())
			{
				foreach (Hand hand in seat.Hands)
				{
					if (hand.Done)
						continue;
					if (hand.Best >= 21)
					{
						hand.Done = true;
						continue;
					}
					m_TurnPlace = seat.Place;
					m_TurnHand = hand.Number;
					OfferDecisions(seat, hand);
					return;
				}
			}
			m_TurnPlace = -1;
			m_TurnHand = -1;
			Results();
		}

		private void OfferDecisions(Seat _Seat, Hand _Hand)
		{
			long deal = DealID;
			int place = _Seat.Place, number = _Hand.Number;
			SetTimer(DecisionTimeoutMs, () =>
			{
				// Time is up: the hand stands.
				if (DealID != deal || Round != RoundType.Decisions || m_TurnPlace != place || m_TurnHand != number)
					return;
				Seat seat = m_Seats[place];
				Hand hand = seat != null ? seat.Hands.FirstOrDefault(h => h.Number == number) : null;
				if (hand == null)
				{
					NextTurn();
					return;
				}
				hand.Done = true;
				Send("stand", PlaceAttrs(seat), HandXml(hand, false));
				NextTurn();
			});
			Send("decisions", PlaceAttrs(_Seat), new XAttribute("D_AMOUNT", _Seat.TableChips),
				new XAttribute("TIMEOUT", m_RoundTimeoutMs), new XAttribute("COUNTDOWN", CountdownMs()), new XAttribute("DEAL_ID", DealID),
				HandXml(_Hand, true, _Seat));
		}

		private void Hit(Seat _Seat, Hand _Hand)
		{
			Card card = Draw();
			_Hand.Cards.Add(card);
			if (_Hand.IsBust)
			{
				_Hand.State = "BUST";
				_Hand.Payout = 0;
				_Hand.Done = true;
			}
			else if (_Hand.Best == 21)
				_Hand.Done = true;
			Send("hit", PlaceAttrs(_Seat), HandXml(_Hand, false), card.ToXml());
			if (_Hand.Done)
				NextTurn();
			else
				OfferDecisions(_Seat, _Hand);
		}

		private void Double(Seat _Seat, Hand _Hand)
		{
			_Seat.TableChips -= _Hand.Bet;
			_Hand.Bet *= 2;
			_Hand.Doubled = true;
			Card card = Draw();
			_Hand.Cards.Add(card);
			_Hand.Done = true;
			if (_Hand.IsBust)
			{
				_Hand.State = "BUST";
				_Hand.Payout = 0;
			}
			Send("doubledown", PlaceAttrs(_Seat), HandXml(_Hand, false), card.ToXml(), new XAttribute("D_AMOUNT", _Seat.TableChips));
			NextTurn();
		}

		private void Split(Seat _Seat, Hand _Hand)
		{
			_Seat.TableChips -= _Hand.Bet;
			Hand second = new Hand { Number = _Seat.Hands.Max(h => h.Number) + 1, Bet = _Hand.Bet, FromSplit = true };
			second.Cards.Add(_Hand.Cards[1]);
			_Hand.Cards.RemoveAt(1);
			_Hand.FromSplit = true;
			_Hand.Cards.Add(Draw());
			second.Cards.Add(Draw());
			_Seat.Hands.Insert(_Seat.Hands.IndexOf(_Hand) + 1, second);
			// Split aces get one card each.
			if (_Hand.Cards[0].Value == 14)
			{
				_Hand.Done = true;
				second.Done = true;
			}
			Send("split", PlaceAttrs(_Seat), new XAttribute("HAND_ID", _Hand.Number), new XAttribute("D_AMOUNT", _Seat.TableChips),
				HandXml(_Hand, false), HandXml(second, false));
			NextTurn();
		}

		/// <summary>The dealer plays (when a hand is still live), then every hand is paid.</summary>
		private void Results()
		{
			Round = RoundType.Result;
			CancelTimer();
			List<Seat> playing = Playing();
			bool live = playing.Any(s => s.Hands.Any(h => !h.IsBust && !h.Surrendered && h.State != "BJ"));
			if (live && !m_Dealer.IsNatural)
				while (m_Dealer.Best < 17)
					m_Dealer.Cards.Add(Draw());
			int dealer = m_Dealer.Best;
			bool dealerBust = m_Dealer.IsBust;
			bool dealerBJ = m_Dealer.IsNatural;
			m_Dealer.State = dealerBJ ? "BJ" : (dealerBust ? "BUST" : "PLAYING");

			foreach (Seat seat in playing)
			{
				foreach (Hand hand in seat.Hands)
				{
					if (hand.Surrendered)
						continue;
					if (hand.IsBust)
					{
						hand.State = "BUST";
						hand.Payout = 0;
						continue;
					}
					if (hand.IsNatural)
					{
						hand.State = dealerBJ ? "DRAW" : "BJ";
						hand.Payout = dealerBJ ? hand.Bet : hand.Bet * 2.5;
					}
					else if (dealerBJ)
					{
						hand.State = "LOSE";
						hand.Payout = 0;
					}
					else if (dealerBust || hand.Best > dealer)
					{
						hand.State = "WIN";
						hand.Payout = hand.Bet * 2;
					}
					else if (hand.Best == dealer)
					{
						hand.State = "DRAW";
						hand.Payout = hand.Bet;
					}
					else
					{
						hand.State = "LOSE";
						hand.Payout = 0;
					}
					seat.TableChips += hand.Payout;
				}
			}
			Send("results", new XAttribute("DEAL_ID", DealID),
				new XElement("DEALER", DealerHandXml(true)),
				PlayersXml(playing, false));
			SetTimer(ResultsPauseMs, StartBets);
		}
		#endregion

		#region Rules
		private double ClampBet(Seat _Seat, double _Amount)
		{
			double bet = Math.Min(Math.Min(_Amount, MaxBet), _Seat.TableChips);
			return bet < 0 ? 0 : Math.Floor(bet);
		}

		private bool CanDouble(Seat _Seat, Hand _Hand)
		{
			return _Hand.Cards.Count == 2 && _Seat.TableChips >= _Hand.Bet;
		}

		private bool CanSplit(Seat _Seat, Hand _Hand)
		{
			return _Hand.Cards.Count == 2 && _Seat.Hands.Count == 1 && _Hand.Cards[0].Points == _Hand.Cards[1].Points && _Seat.TableChips >= _Hand.Bet;
		}

		private bool CanSurrender(Seat _Seat, Hand _Hand)
		{
			return _Hand.Cards.Count == 2 && _Seat.Hands.Count == 1 && !_Hand.FromSplit;
		}

		private void Shuffle()
		{
			m_Shoe.Clear();
			for (int d = 0; d < DECKS; d++)
				for (int suit = 1; suit <= 4; suit++)
					for (int value = 2; value <= 14; value++)
						m_Shoe.Add(new Card(suit, value));
			for (int i = m_Shoe.Count - 1; i > 0; i--)
			{
				int j = m_Random.Next(i + 1);
				Card t = m_Shoe[i];
				m_Shoe[i] = m_Shoe[j];
				m_Shoe[j] = t;
			}
		}

		private Card Draw()
		{
			if (m_Shoe.Count == 0)
				Shuffle();
			Card card = m_Shoe[0];
			m_Shoe.RemoveAt(0);
			return card;
		}

		private Seat FindSeat(long _AccountID)
		{
			return m_Seats.FirstOrDefault(s => s != null && s.AccountID == _AccountID);
		}

		private List<Seat> Playing()
		{
			return m_Seats.Where(s => s != null && s.InDeal).ToList();
		}
		#endregion

		#region Xml
		private static string RoundName(RoundType _Round)
		{
			switch (_Round)
			{
				case RoundType.Bets: return "bets";
				case RoundType.Deal: return "deal";
				case RoundType.Insurance: return "insurance";
				case RoundType.CheckInsurance: return "check_insurance";
				case RoundType.Decisions: return "decisions";
				case RoundType.Result: return "results";
			}
			return "none";
		}

		private long CountdownMs()
		{
			return Math.Max(0L, (long)(m_RoundEnds - DateTime.UtcNow).TotalMilliseconds);
		}

		private object[] PlaceAttrs(Seat _Seat)
		{
			return new object[] { new XAttribute("PLACE_ID", _Seat.Place + 1), new XAttribute("PLAYER_ID", _Seat.AccountID) };
		}

		private XElement PlayersXml(IEnumerable<Seat> _Seats, bool _Snapshot)
		{
			return new XElement("PLAYERS", _Seats.Select(s => new XElement("PLAYER", PlayerContent(s, _Snapshot))));
		}

		/// <summary>PLAYER as BlackjackPlayerInfo reads it: ID NICK LEVEL D_AMOUNT D_PLACE CONFIRMED, HANDS/HAND.</summary>
		private object[] PlayerContent(Seat _Seat, bool _Snapshot)
		{
			UserAccount account = m_Server.Accounts.Find(_Seat.AccountID);
			return new object[] {
				new XAttribute("ID", _Seat.AccountID), new XAttribute("NICK", _Seat.Nick), new XAttribute("LEVEL", _Seat.Level),
				new XAttribute("AMOUNT", account != null ? account.Chips : 0), new XAttribute("D_AMOUNT", _Seat.TableChips),
				new XAttribute("D_PLACE", _Seat.Place + 1), new XAttribute("CONFIRMED", _Seat.Confirmed ? 1 : 0),
				new XAttribute("AUTOREBUY_ENABLED", _Seat.AutoRebuy ? 1 : 0),
				new XElement("HANDS", _Seat.Hands.Select(h => HandXml(h, true, _Seat))) };
		}

		/// <summary>
		/// HAND as BlackjackHandInfo reads it: NUMBER BET INSURANCE INSURANCE_PAYOUT BET_PAYOUT
		/// VALUE_SOFT STATE, CARDS/CARD, and with _Decisions the DECISIONS the hand may take now.
		/// </summary>
		private XElement HandXml(Hand _Hand, bool _Decisions, Seat _Seat = null)
		{
			XElement hand = new XElement("HAND",
				new XAttribute("NUMBER", _Hand.Number), new XAttribute("BET", _Hand.Bet),
				new XAttribute("INSURANCE", _Hand.Insurance), new XAttribute("INSURANCE_PAYOUT", _Hand.InsurancePayout),
				new XAttribute("BET_PAYOUT", _Hand.Payout), new XAttribute("VALUE_SOFT", _Hand.Best),
				new XAttribute("STATE", _Hand.Cards.Count == 0 ? "NONE" : _Hand.State),
				new XElement("CARDS", _Hand.Cards.Select(c => c.ToXml())));
			if (_Decisions && _Seat != null)
			{
				bool bet = Round == RoundType.Bets && !_Seat.Confirmed && _Seat.TableChips >= MinBet;
				bool turn = Round == RoundType.Decisions && m_TurnPlace == _Seat.Place && m_TurnHand == _Hand.Number && !_Hand.Done;
				bool insure = Round == RoundType.Insurance && _Seat.InDeal && !_Hand.InsuranceAnswered;
				hand.Add(new XElement("DECISIONS",
					new XAttribute("BET", bet ? 1 : 0),
					new XAttribute("SURRENDER", turn && CanSurrender(_Seat, _Hand) ? 1 : 0),
					new XAttribute("STAND", turn ? 1 : 0),
					new XAttribute("HIT", turn ? 1 : 0),
					new XAttribute("DOUBLE", turn && CanDouble(_Seat, _Hand) ? 1 : 0),
					new XAttribute("SPLIT", turn && CanSplit(_Seat, _Hand) ? 1 : 0),
					new XAttribute("INSURE", insure ? 1 : 0)));
			}
			return hand;
		}

		/// <summary>The dealer's HAND: with _All every card, else only the open one (the hole card is hidden).</summary>
		private XElement DealerHandXml(bool _All)
		{
			Hand shown = new Hand { Number = 0, State = m_Dealer.State };
			if (m_Dealer.Cards.Count > 0)
				shown.Cards.AddRange(_All ? m_Dealer.Cards : m_Dealer.Cards.Take(1));
			XElement hand = HandXml(shown, false);
			return hand;
		}

		/// <summary>Pushes one EVENT of _Type to every watcher.</summary>
		private void Send(string _Type, params object[] _Content)
		{
			XElement ev = new XElement("EVENT", new XAttribute("TYPE", _Type), new XAttribute("ID", ++m_EventID));
			foreach (object content in _Content)
			{
				object[] many = content as object[];
				if (many != null)
					foreach (object c in many)
						ev.Add(c);
				else
					ev.Add(content);
			}
			string xml = new XElement("R", new XElement("P",
				new XElement("C", new XAttribute("N", "BLACKJACK"), new XAttribute("DESK", ID), ev))).ToString(SaveOptions.DisableFormatting);
			m_Watchers.RemoveAll(c => !c.IsOpen);
			foreach (Connection connection in m_Watchers.ToList())
				connection.Send(xml);
			m_Server.Log(string.Format("blackjack {0}: {1} deal {2}", ID, _Type, DealID));
		}

		private void SendBet(Seat _Seat, bool _Confirmed)
		{
			Send("bet", new XAttribute("DEAL_ID", DealID), PlaceAttrs(_Seat), new XAttribute("HAND_ID", 1),
				new XAttribute("AMOUNT", _Seat.Hands[0].Bet), new XAttribute("D_AMOUNT", _Seat.TableChips),
				new XAttribute("CONFIRMED", _Confirmed ? 1 : 0));
		}
		#endregion

		#region Timer
		private void SetTimer(int _Ms, Action _Then)
		{
			CancelTimer();
			m_RoundTimeoutMs = _Ms;
			m_RoundEnds = DateTime.UtcNow.AddMilliseconds(_Ms);
			int generation = ++m_TimerGeneration;
			m_Timer = new Timer(_ =>
			{
				lock (m_Sync)
				{
					if (generation != m_TimerGeneration)
						return;
					try
					{
						_Then();
					}
					catch (Exception e)
					{
						m_Server.Log("blackjack " + ID + " round failed: " + e);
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
