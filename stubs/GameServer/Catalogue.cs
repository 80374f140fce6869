// The game server's plain stand-in: the small catalogue it sends at login (poker tables, desk types, categories, shop, quests, collections, achievements, cups, weekly tournament, marathon, games), shaped for the client's own parsers.
using System;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
	/// <summary>
	/// The lists of the login reply. Element and attribute names are the ones the client's parsers
	/// read: DeskType.cs and Buyin.cs, SitNGoTournamentDeskType.cs, ShootoutTournamentDeskType.cs,
	/// Category.cs and RouletteCategory.cs, ShopClass.cs and ShopItem.cs, Methods_Achievements.cs,
	/// CupInfo.cs, CupPedestal.cs. The data is public so that table handlers can use the same figures.
	/// </summary>
	public static class Catalogue
	{
		#region Data
		public sealed class PokerDeskType
		{
			public int ID;
			public long SmallBlind, BigBlind;
			public int Places;
			public long MinBuyin, MaxBuyin;
			/// <summary>
			/// The balance from which the lobby offers the category (BALANCE_MIN).
			/// </summary>
			public long MinBalance;
		}

		public sealed class SitNGoType
		{
			public int ID;
			public long SmallBlind, BigBlind;
			public int Places;
			/// <summary>
			/// The chips each player starts the tournament with.
			/// </summary>
			public long Stack;
			public long BuyIn, Fee;
			/// <summary>
			/// Shares of BuyIn * Places for places 1..3.
			/// </summary>
			public float[] Awards;
			public long[] WeeklyPoints;
		}

		public sealed class ShootoutLevel
		{
			public int Level;
			/// <summary>
			/// The poker desk type the round is played at (TN_TYPE).
			/// </summary>
			public int DeskType;
			public float BuyIn, GoldBuyIn;
			/// <summary>
			/// Prizes for places 1..5.
			/// </summary>
			public float[] Awards;
		}

		/// <summary>
		/// A roulette or blackjack category. Bets are per bet kind, keyed by how many numbers the
		/// bet covers (1 straight, 2 split, 3 street, 4 corner, 5 top line, 6 line, 12 dozen or
		/// column, 18 even chance); blackjack has the one kind 1, its box.
		/// </summary>
		public sealed class TableCategory
		{
			public int ID;
			public long[] Chips;
			public long MinBuyin, MaxBuyin;
			/// <summary>
			/// The most one player may have on the table in a round.
			/// </summary>
			public double Total;
			public BetLimit[] Bets;
		}

		public sealed class BetLimit
		{
			public int Numbers;
			public double Min, Max;

			public BetLimit(int _Numbers, double _Min, double _Max)
			{
				Numbers = _Numbers;
				Min = _Min;
				Max = _Max;
			}
		}

		/// <summary>
		/// A player the stand-in seats at its tables (not an account: nobody logs in as it).
		/// </summary>
		public sealed class TablePlayer
		{
			public long ID;
			public string Nick;
			public int Level;
			/// <summary>
			/// The seat, counted from 0 (D_PLACE, ACTIVE_PLACES).
			/// </summary>
			public int Place;
			/// <summary>
			/// The chips in front of the player at the table (D_AMOUNT). AMOUNT is not sent: at a
			/// poker table PokerPlayerInfo reads it as the bet of the current round.
			/// </summary>
			public long TableChips;

			public TablePlayer(long _ID, string _Nick, int _Level, int _Place, long _TableChips)
			{
				ID = _ID;
				Nick = _Nick;
				Level = _Level;
				Place = _Place;
				TableChips = _TableChips;
			}
		}

		/// <summary>
		/// A public poker table, played at one of PokerDeskTypes.
		/// </summary>
		public sealed class PokerTable
		{
			public long ID;
			public int DeskType;
			public int Speed;
			public int FlopPercent;
			public double HandsPerHour, AveragePot;
			public TablePlayer[] Players;
		}

		public sealed class WeeklyRank
		{
			public int Number, FirstPlace, LastPlace;
			public long Chips, Gold;
			public int Cup;

			public WeeklyRank(int _Number, int _FirstPlace, int _LastPlace, long _Chips, long _Gold, int _Cup)
			{
				Number = _Number;
				FirstPlace = _FirstPlace;
				LastPlace = _LastPlace;
				Chips = _Chips;
				Gold = _Gold;
				Cup = _Cup;
			}
		}

		/// <summary>
		/// A day of the daily-bonus marathon. Type is chips, gold, gift or property; ID the icon, or
		/// the shop TYPEID of a gift.
		/// </summary>
		public sealed class MarathonDay
		{
			public int Level;
			public string Type, ID;
			public long Quantity;

			public MarathonDay(int _Level, string _Type, string _ID, long _Quantity)
			{
				Level = _Level;
				Type = _Type;
				ID = _ID;
				Quantity = _Quantity;
			}
		}

		public sealed class Quest
		{
			public long ID;
			public int Type;
			public string Title;
			public long Goal, Reward;
		}

		/// <summary>
		/// A card collection kind: Type 1 Bronze, 2 Silver, 3 Gold; Value the card value collected;
		/// BuildTime in milliseconds.
		/// </summary>
		public sealed class CollectionKind
		{
			public long ID;
			public int Type, Value;
			public long BuildTime, Reward;
		}

		/// <summary>
		/// A game of the app family: GID as the client's GameID (0 poker, 1 roulette, 2 blackjack).
		/// </summary>
		public sealed class Game
		{
			public int GID;
			public string Name, Title;
			public int Icon, Priority;
		}

		public static readonly PokerDeskType[] PokerDeskTypes =
		{
			new PokerDeskType { ID = 1, SmallBlind = 5, BigBlind = 10, Places = 9, MinBuyin = 200, MaxBuyin = 1000, MinBalance = 200 },
			new PokerDeskType { ID = 2, SmallBlind = 25, BigBlind = 50, Places = 9, MinBuyin = 1000, MaxBuyin = 5000, MinBalance = 1000 },
			new PokerDeskType { ID = 3, SmallBlind = 100, BigBlind = 200, Places = 5, MinBuyin = 4000, MaxBuyin = 20000, MinBalance = 4000 },
		};

		public static readonly SitNGoType[] SitNGoTypes =
		{
			new SitNGoType { ID = 11, SmallBlind = 10, BigBlind = 20, Places = 5, Stack = 1500, BuyIn = 100, Fee = 10,
				Awards = new float[] { 0.5f, 0.3f, 0.2f }, WeeklyPoints = new long[] { 30, 20, 10 } },
			new SitNGoType { ID = 12, SmallBlind = 10, BigBlind = 20, Places = 9, Stack = 1500, BuyIn = 1000, Fee = 100,
				Awards = new float[] { 0.5f, 0.3f, 0.2f }, WeeklyPoints = new long[] { 90, 60, 30 } },
		};

		public static readonly ShootoutLevel[] ShootoutLevels =
		{
			new ShootoutLevel { Level = 1, DeskType = 1, BuyIn = 500, GoldBuyIn = 5, Awards = new float[] { 1000, 0, 0, 0, 0 } },
			new ShootoutLevel { Level = 2, DeskType = 2, BuyIn = 0, GoldBuyIn = 20, Awards = new float[] { 5000, 0, 0, 0, 0 } },
			new ShootoutLevel { Level = 3, DeskType = 3, BuyIn = 0, GoldBuyIn = 50, Awards = new float[] { 25000, 10000, 5000, 2500, 1000 } },
		};

		public static readonly TableCategory[] RouletteCategories =
		{
			new TableCategory { ID = 1, Chips = new long[] { 1, 5, 10, 25, 100 }, MinBuyin = 100, MaxBuyin = 5000, Total = 5000,
				Bets = new[] { new BetLimit(1, 1, 100), new BetLimit(2, 1, 200), new BetLimit(3, 1, 300), new BetLimit(4, 1, 400), new BetLimit(5, 1, 500),
					new BetLimit(6, 1, 600), new BetLimit(12, 5, 2000), new BetLimit(18, 5, 3000) } },
			new TableCategory { ID = 2, Chips = new long[] { 10, 50, 100, 500, 1000 }, MinBuyin = 1000, MaxBuyin = 50000, Total = 50000,
				Bets = new[] { new BetLimit(1, 10, 1000), new BetLimit(2, 10, 2000), new BetLimit(3, 10, 3000), new BetLimit(4, 10, 4000), new BetLimit(5, 10, 5000),
					new BetLimit(6, 10, 6000), new BetLimit(12, 50, 20000), new BetLimit(18, 50, 30000) } },
		};

		public static readonly TableCategory[] BlackjackCategories =
		{
			new TableCategory { ID = 1, Chips = new long[] { 5, 10, 25, 100, 500 }, MinBuyin = 100, MaxBuyin = 5000, Total = 500,
				Bets = new[] { new BetLimit(1, 5, 500) } },
		};
		/// <summary>
		/// The server id every table of the stand-in runs on (the LOGIN reply's SERVER_ID).
		/// </summary>
		public const int SERVER_ID = 1;

		public static readonly PokerTable[] PokerTables =
		{
			new PokerTable { ID = 101, DeskType = 1, Speed = 0, FlopPercent = 42, HandsPerHour = 60, AveragePot = 80, Players = new[] {
				new TablePlayer(11, "Lucky Lou", 7, 0, 640), new TablePlayer(12, "Ace Annie", 12, 3, 1000),
				new TablePlayer(13, "Bluff Bob", 3, 6, 220) } },
			new PokerTable { ID = 102, DeskType = 1, Speed = 1, FlopPercent = 35, HandsPerHour = 95, AveragePot = 65, Players = new[] {
				new TablePlayer(14, "River Rita", 9, 2, 800), new TablePlayer(15, "Chip Charlie", 5, 5, 410) } },
			new PokerTable { ID = 103, DeskType = 2, Speed = 0, FlopPercent = 38, HandsPerHour = 55, AveragePot = 450, Players = new[] {
				new TablePlayer(16, "Flush Fiona", 21, 1, 4200), new TablePlayer(17, "Nuts Ned", 15, 4, 2600),
				new TablePlayer(18, "Turn Tess", 18, 7, 5000), new TablePlayer(19, "Fold Frank", 4, 8, 1300) } },
			new PokerTable { ID = 104, DeskType = 3, Speed = 0, FlopPercent = 30, HandsPerHour = 50, AveragePot = 2100, Players = new[] {
				new TablePlayer(20, "High Hank", 33, 0, 15000), new TablePlayer(21, "Queen Quinn", 27, 2, 9800) } },
		};

		/// <summary>
		/// The weekly tournament running now: from last Monday 00:00 UTC for seven days.
		/// </summary>
		public const int WEEKLY_TOURNAMENT_ID = 1;
		public const string WEEKLY_TOURNAMENT_TITLE = "Weekly tournament";
		public const int WEEKLY_TOURNAMENT_CUP = 1;

		public static readonly WeeklyRank[] WeeklyRanks =
		{
			new WeeklyRank(1, 1, 1, 100000, 50, 1),
			new WeeklyRank(2, 2, 3, 50000, 20, 0),
			new WeeklyRank(3, 4, 10, 10000, 0, 0),
		};

		public static readonly MarathonDay[] MarathonDays =
		{
			new MarathonDay(1, "chips", "chips_1", 500),
			new MarathonDay(2, "chips", "chips_2", 1000),
			new MarathonDay(3, "gold", "gold_1", 5),
			new MarathonDay(4, "gift", "champagne", 1),
			new MarathonDay(5, "chips", "chips_3", 5000),
		};

		public static readonly Quest[] Quests =
		{
			new Quest { ID = 1, Type = 1, Title = "Play 10 poker hands", Goal = 10, Reward = 500 },
			new Quest { ID = 2, Type = 2, Title = "Win 3 roulette spins", Goal = 3, Reward = 300 },
		};

		public static readonly CollectionKind[] CollectionKinds =
		{
			new CollectionKind { ID = 1, Type = 1, Value = 2, BuildTime = 10 * 60 * 1000, Reward = 1000 },
			new CollectionKind { ID = 2, Type = 2, Value = 3, BuildTime = 30 * 60 * 1000, Reward = 5000 },
		};

		public static readonly Game[] Games =
		{
			new Game { GID = 0, Name = "poker", Title = "Poker", Icon = 1, Priority = 30 },
			new Game { GID = 1, Name = "roulette", Title = "Roulette", Icon = 2, Priority = 20 },
			new Game { GID = 2, Name = "blackjack", Title = "Blackjack", Icon = 3, Priority = 10 },
		};
		#endregion

		#region Login lists
		/// <summary>
		/// DESKTYPES/DESKTYPE: DeskType(XElement) reads MINBET as the small blind, MAXBET as the big
		/// blind, PLACES, BALANCE_MIN, and Buyin reads MINAMOUNT/MAXAMOUNT.
		/// </summary>
		public static XElement DeskTypes()
		{
			return new XElement("DESKTYPES", PokerDeskTypes.Select(d => new XElement("DESKTYPE",
				new XAttribute("ID", d.ID), new XAttribute("MINBET", d.SmallBlind), new XAttribute("MAXBET", d.BigBlind),
				new XAttribute("PLACES", d.Places), new XAttribute("MINAMOUNT", d.MinBuyin), new XAttribute("MAXAMOUNT", d.MaxBuyin),
				new XAttribute("BALANCE_MIN", d.MinBalance))));
		}

		/// <summary>
		/// SITNGO_DESKTYPES/DESKTYPE: the DeskType attributes (the buy-in range is the price of a
		/// seat, buy-in plus fee) and TN_BUYIN, TN_FEE, TN_FIRST..TN_THIRD, WEEKLY_TN_FIRST..THIRD.
		/// </summary>
		public static XElement SitNGoDeskTypes()
		{
			return new XElement("SITNGO_DESKTYPES", SitNGoTypes.Select(t => new XElement("DESKTYPE",
				new XAttribute("ID", t.ID), new XAttribute("MINBET", t.SmallBlind), new XAttribute("MAXBET", t.BigBlind),
				new XAttribute("PLACES", t.Places), new XAttribute("MINAMOUNT", t.BuyIn + t.Fee), new XAttribute("MAXAMOUNT", t.BuyIn + t.Fee),
				new XAttribute("BALANCE_MIN", t.BuyIn + t.Fee), new XAttribute("STACK", t.Stack),
				new XAttribute("TN_BUYIN", t.BuyIn), new XAttribute("TN_FEE", t.Fee),
				new XAttribute("TN_FIRST", t.Awards[0]), new XAttribute("TN_SECOND", t.Awards[1]), new XAttribute("TN_THIRD", t.Awards[2]),
				new XAttribute("WEEKLY_TN_FIRST", t.WeeklyPoints[0]), new XAttribute("WEEKLY_TN_SECOND", t.WeeklyPoints[1]),
				new XAttribute("WEEKLY_TN_THIRD", t.WeeklyPoints[2]))));
		}

		/// <summary>
		/// SHOOTOUT_DESKTYPES/DESKTYPE, one per round in round order (the client indexes them by
		/// round - 1): TN_LEVEL, TN_TYPE, TN_BUYIN, TN_GOLD_BUYIN, TN_FIRST..TN_FIFTH.
		/// </summary>
		public static XElement ShootoutDeskTypes()
		{
			return new XElement("SHOOTOUT_DESKTYPES", ShootoutLevels.Select(l => new XElement("DESKTYPE",
				new XAttribute("TN_LEVEL", l.Level), new XAttribute("TN_TYPE", l.DeskType), new XAttribute("TN_BUYIN", l.BuyIn),
				new XAttribute("TN_GOLD_BUYIN", l.GoldBuyIn), new XAttribute("TN_FIRST", l.Awards[0]), new XAttribute("TN_SECOND", l.Awards[1]),
				new XAttribute("TN_THIRD", l.Awards[2]), new XAttribute("TN_FOURTH", l.Awards[3]), new XAttribute("TN_FIFTH", l.Awards[4]))));
		}

		/// <summary>
		/// ROULETTE_CATEGORIES/CATEGORY: Category(XElement) reads ID, CHIPS/CHIP@AMOUNT and
		/// BUYIN@MIN/@MAX (both required); RouletteCategory reads BETS@TOTAL and
		/// BETS/BET@NUMBERS/@MIN_AMOUNT/@MAX_AMOUNT.
		/// </summary>
		public static XElement RouletteCategoryList()
		{
			return new XElement("ROULETTE_CATEGORIES", RouletteCategories.Select(c => CategoryElement(c)));
		}

		/// <summary>
		/// BLACKJACK_CATEGORIES/CATEGORY: the same shape (BlackjackCategory derives from Category),
		/// with the box limits also as MIN_BET/MAX_BET on the category.
		/// </summary>
		public static XElement BlackjackCategoryList()
		{
			return new XElement("BLACKJACK_CATEGORIES", BlackjackCategories.Select(c =>
			{
				XElement category = CategoryElement(c);
				category.Add(new XAttribute("MIN_BET", c.Bets[0].Min), new XAttribute("MAX_BET", c.Bets[0].Max));
				return category;
			}));
		}

		/// <summary>
		/// SHOP/GROUP (ShopClass: ID, NAME, PIC_ID, PROPERTY, HIDDEN, STICKY) with GIFT children
		/// (ShopItem: TYPEID, NAME, PIC_ID, VALUE = price, EXPIRATION in hours, VIP = paid in coins,
		/// DESCRIPTION, PROPERTY, FLIPPABLE, PLATINUM).
		/// </summary>
		public static XElement Shop()
		{
			return new XElement("SHOP",
				new XElement("GROUP", new XAttribute("ID", "drinks"), new XAttribute("NAME", "Drinks"), new XAttribute("PIC_ID", "drinks"),
					new XAttribute("PROPERTY", 0), new XAttribute("HIDDEN", 0), new XAttribute("STICKY", 0),
					Gift("rose", "Rose", 100, 0, "A red rose"),
					Gift("champagne", "Champagne", 500, 72, "A bottle of champagne")),
				new XElement("GROUP", new XAttribute("ID", "cars"), new XAttribute("NAME", "Cars"), new XAttribute("PIC_ID", "cars"),
					new XAttribute("PROPERTY", 1), new XAttribute("HIDDEN", 0), new XAttribute("STICKY", 0),
					Property(Gift("car", "Car", 2000, 0, "A sports car")),
					Property(Gift("yacht", "Yacht", 8000, 0, "A sailing yacht"))));
		}

		/// <summary>
		/// A property item: kept by the player (GETGIFTS) until sold or removed (REMOVEGIFT).
		/// </summary>
		private static XElement Property(XElement _Gift)
		{
			_Gift.SetAttributeValue("PROPERTY", 1);
			return _Gift;
		}

		/// <summary>The achievement that counts the poker hands played.</summary>
		public const int POKER_HANDS_ACHIEVEMENT = 201;

		/// <summary>
		/// ACHIEVEMENTS/GROUP (ID, GID, NAME, DESCRIPTION, VISIBLE) with ACHIEVEMENT children (ID,
		/// ICONID, NAME, DESCRIPTION, RANK, REWARD, DESIREDLEVEL).
		/// </summary>
		public static XElement Achievements()
		{
			return new XElement("ACHIEVEMENTS",
				new XElement("GROUP", new XAttribute("ID", 1), new XAttribute("GID", 1), new XAttribute("NAME", "Roulette"),
					new XAttribute("DESCRIPTION", "Roulette achievements"), new XAttribute("VISIBLE", 1),
					Achievement(101, "first_spin", "First spin", "Play one roulette round", 0, 100, 1),
					Achievement(102, "high_roller", "High roller", "Bet 10,000 chips in total", 1, 1000, 10000)),
				new XElement("GROUP", new XAttribute("ID", 2), new XAttribute("GID", 0), new XAttribute("NAME", "Poker"),
					new XAttribute("DESCRIPTION", "Poker achievements"), new XAttribute("VISIBLE", 1),
					Achievement(POKER_HANDS_ACHIEVEMENT, "first_hands", "First hands", "Play 5 poker hands", 0, 200, 5)));
		}

		/// <summary>
		/// CUPS/CUP: ID, PIC_ID, PEDESTAL, TITLE.
		/// </summary>
		public static XElement Cups()
		{
			return new XElement("CUPS",
				new XElement("CUP", new XAttribute("ID", 1), new XAttribute("PIC_ID", 1), new XAttribute("PEDESTAL", 1), new XAttribute("TITLE", "Weekly champion")),
				new XElement("CUP", new XAttribute("ID", 2), new XAttribute("PIC_ID", 2), new XAttribute("PEDESTAL", 2), new XAttribute("TITLE", "Lucky spin")));
		}

		/// <summary>
		/// PEDESTALS/PEDESTAL: ID, PIC_ID, FONT_COLOR, SHADOW_COLOR, BADGE_COLOR, BADGE_FONT_COLOR
		/// (#RRGGBBAA), SHADOW_DIR (up/down/none), BORDER@LEFT/RIGHT/TOP/BOTTOM.
		/// </summary>
		public static XElement Pedestals()
		{
			return new XElement("PEDESTALS",
				Pedestal(1, "#FFE9A8FF", "#5A3A00AA", "#C8961EFF", "#FFFFFFFF", "down"),
				Pedestal(2, "#F2F2F2FF", "#303030AA", "#9EA3A8FF", "#FFFFFFFF", "up"));
		}
		/// <summary>
		/// DESKS/DESK, the public poker tables, as TableInfo.Parse and PokerTableInfo read them: ID,
		/// SERVER_ID, GID 0, MINBET/MAXBET (blinds), MINAMOUNT/MAXAMOUNT (buy-in), PLACES, SPEED,
		/// FLOP_PERCENT, HANDS_PER_HOUR, AVG_POT, ACTIVE_PLACES, PLAYNOWAMOUNT, DESKTYPE 0 (regular),
		/// PRIVATE/PRO/VIP 0, RAKE, and PLAYERS/PLAYER (PokerPlayerInfo: ID, NICK, LEVEL, D_PLACE seat
		/// from 0, D_AMOUNT chips at the table, ONLINE, GID). Besides the lobby, the client reads the
		/// login list after a reconnect to find the table it sits at.
		/// </summary>
		public static XElement Desks()
		{
			return new XElement("DESKS", PokerTables.Select(t => PokerDesk(t)));
		}

		public static XElement PokerDesk(PokerTable _Table)
		{
			PokerDeskType type = PokerDeskTypes.First(d => d.ID == _Table.DeskType);
			return new XElement("DESK",
				new XAttribute("ID", _Table.ID), new XAttribute("SERVER_ID", SERVER_ID), new XAttribute("GID", 0),
				new XAttribute("MINBET", type.SmallBlind), new XAttribute("MAXBET", type.BigBlind),
				new XAttribute("MINAMOUNT", type.MinBuyin), new XAttribute("MAXAMOUNT", type.MaxBuyin),
				new XAttribute("PLACES", type.Places), new XAttribute("SPEED", _Table.Speed), new XAttribute("FLOP_PERCENT", _Table.FlopPercent),
				new XAttribute("HANDS_PER_HOUR", _Table.HandsPerHour), new XAttribute("AVG_POT", _Table.AveragePot),
				new XAttribute("ACTIVE_PLACES", string.Join(",", _Table.Players.Select(p => p.Place.ToString()).ToArray())),
				new XAttribute("PLAYNOWAMOUNT", type.MinBuyin), new XAttribute("DESKTYPE", 0),
				new XAttribute("PRIVATE", 0), new XAttribute("PRO", 0), new XAttribute("VIP", 0), new XAttribute("RAKE", 0),
				new XElement("PLAYERS", _Table.Players.Select(p => new XElement("PLAYER",
					new XAttribute("ID", p.ID), new XAttribute("NICK", p.Nick), new XAttribute("LEVEL", p.Level),
					new XAttribute("D_PLACE", p.Place), new XAttribute("D_AMOUNT", p.TableChips),
					new XAttribute("ONLINE", 1), new XAttribute("GID", 0)))));
		}

		/// <summary>
		/// QUESTS/QUEST (QuestInfo): ID, TYPE (icon), TITLE, PROGRESS, GOAL, REWARD in chips, CLAIMED.
		/// </summary>
		public static XElement QuestList()
		{
			return new XElement("QUESTS", Quests.Select(q => new XElement("QUEST",
				new XAttribute("ID", q.ID), new XAttribute("TYPE", q.Type), new XAttribute("TITLE", q.Title),
				new XAttribute("PROGRESS", 0), new XAttribute("GOAL", q.Goal), new XAttribute("REWARD", q.Reward),
				new XAttribute("CLAIMED", 0))));
		}

		/// <summary>
		/// COLLECTIONS/COLLECTION (CollectionInfo): ID (the type id), TYPE (1 Bronze, 2 Silver, 3
		/// Gold), VALUE (card value 2..14), BUILD_TIME in milliseconds, REWARD in chips.
		/// </summary>
		public static XElement CollectionList()
		{
			return new XElement("COLLECTIONS", CollectionKinds.Select(c => new XElement("COLLECTION",
				new XAttribute("ID", c.ID), new XAttribute("TYPE", c.Type), new XAttribute("VALUE", c.Value),
				new XAttribute("BUILD_TIME", c.BuildTime), new XAttribute("REWARD", c.Reward))));
		}

		/// <summary>
		/// WEEKLY_TNS/WEEKLY_TN (WeeklyTournamentInfo): ID, TITLE, CUP, TIME_TO_START and
		/// TIME_TO_FINISH in seconds from now (negative: past), RANKS/RANK (WeeklyTournamentRank:
		/// NUMBER, FIRST_PLACE, LAST_PLACE, CHIPS, GOLD, CUP, PROPERTY, ICON). One tournament, this
		/// week's.
		/// </summary>
		public static XElement WeeklyTournaments(DateTime _NowUtc)
		{
			int sinceMonday = ((int)_NowUtc.DayOfWeek + 6) % 7;
			DateTime start = _NowUtc.Date.AddDays(-sinceMonday);
			DateTime finish = start.AddDays(7);
			return new XElement("WEEKLY_TNS",
				new XElement("WEEKLY_TN", new XAttribute("ID", WEEKLY_TOURNAMENT_ID), new XAttribute("TITLE", WEEKLY_TOURNAMENT_TITLE),
					new XAttribute("CUP", WEEKLY_TOURNAMENT_CUP),
					new XAttribute("TIME_TO_START", (long)(start - _NowUtc).TotalSeconds),
					new XAttribute("TIME_TO_FINISH", (long)(finish - _NowUtc).TotalSeconds),
					new XElement("RANKS", WeeklyRanks.Select(r => new XElement("RANK",
						new XAttribute("NUMBER", r.Number), new XAttribute("FIRST_PLACE", r.FirstPlace), new XAttribute("LAST_PLACE", r.LastPlace),
						new XAttribute("CHIPS", r.Chips), new XAttribute("GOLD", r.Gold), new XAttribute("CUP", r.Cup),
						new XAttribute("PROPERTY", string.Empty), new XAttribute("ICON", r.Number))))));
		}

		/// <summary>
		/// MARATHON (MarathonInfo; the same shape as SEEDAILYBONUS's DAILY_BONUS): LEVEL (the day
		/// claimed next, from 1), TIME_LEFT in seconds until it can be claimed, MODIFIER and
		/// MODIFIER_EXPIRES (Unix seconds), AUTO_SHOW (0: the lobby does not open the marathon by
		/// itself; the mini-button does), PRIZE children (MarathonPrize: LEVEL, TYPE, ID, QUANTITY,
		/// CAPTION).
		/// </summary>
		public static XElement Marathon(string _Name, int _Level, long _SecondsLeft)
		{
			return new XElement(_Name, new XAttribute("LEVEL", _Level), new XAttribute("TIME_LEFT", _SecondsLeft),
				new XAttribute("MODIFIER", 1), new XAttribute("MODIFIER_EXPIRES", 0), new XAttribute("AUTO_SHOW", 0),
				MarathonDays.Select(d => new XElement("PRIZE", new XAttribute("LEVEL", d.Level), new XAttribute("TYPE", d.Type),
					new XAttribute("ID", d.ID), new XAttribute("QUANTITY", d.Quantity), new XAttribute("CAPTION", d.Quantity))));
		}

		/// <summary>
		/// GAMES/GAME (GameInfo): GID, NAME, TITLE, ICON_ID, PRIORITY, NEW, ENABLED, APP_ENABLED, APP_URL
		/// (the game's store link, which ExternalApp opens, e.g. from the more-games list) and an empty
		/// LAUNCH_URL (no other app is installed).
		/// </summary>
		public static XElement GameList()
		{
			return new XElement("GAMES", Games.Select(g => new XElement("GAME",
				new XAttribute("GID", g.GID), new XAttribute("NAME", g.Name), new XAttribute("TITLE", g.Title),
				new XAttribute("ICON_ID", g.Icon), new XAttribute("PRIORITY", g.Priority), new XAttribute("NEW", 0),
				new XAttribute("ENABLED", 1), new XAttribute("APP_ENABLED", 1),
				new XAttribute("APP_URL", "market://details?id=com.casino." + g.Name), new XAttribute("LAUNCH_URL", string.Empty))));
		}
		#endregion

		#region Private methods
		private static XElement CategoryElement(TableCategory _Category)
		{
			return new XElement("CATEGORY", new XAttribute("ID", _Category.ID),
				new XElement("CHIPS", _Category.Chips.Select(c => new XElement("CHIP", new XAttribute("AMOUNT", c)))),
				new XElement("BUYIN", new XAttribute("MIN", _Category.MinBuyin), new XAttribute("MAX", _Category.MaxBuyin)),
				new XElement("BETS", new XAttribute("TOTAL", _Category.Total), _Category.Bets.Select(b => new XElement("BET",
					new XAttribute("NUMBERS", b.Numbers), new XAttribute("MIN_AMOUNT", b.Min), new XAttribute("MAX_AMOUNT", b.Max)))));
		}

		private static XElement Gift(string _TypeID, string _Name, long _Price, int _ExpirationHours, string _Description)
		{
			return new XElement("GIFT", new XAttribute("TYPEID", _TypeID), new XAttribute("NAME", _Name), new XAttribute("PIC_ID", _TypeID),
				new XAttribute("VALUE", _Price), new XAttribute("EXPIRATION", _ExpirationHours), new XAttribute("VIP", 0),
				new XAttribute("DESCRIPTION", _Description), new XAttribute("PROPERTY", 0), new XAttribute("FLIPPABLE", 1), new XAttribute("PLATINUM", 0));
		}

		private static XElement Achievement(int _ID, string _Icon, string _Name, string _Description, int _Rank, double _Reward, long _Progress)
		{
			return new XElement("ACHIEVEMENT", new XAttribute("ID", _ID), new XAttribute("ICONID", _Icon), new XAttribute("NAME", _Name),
				new XAttribute("DESCRIPTION", _Description), new XAttribute("RANK", _Rank), new XAttribute("REWARD", _Reward),
				new XAttribute("DESIREDLEVEL", _Progress));
		}

		private static XElement Pedestal(int _ID, string _Font, string _Shadow, string _Badge, string _BadgeFont, string _ShadowDir)
		{
			return new XElement("PEDESTAL", new XAttribute("ID", _ID), new XAttribute("PIC_ID", _ID),
				new XAttribute("FONT_COLOR", _Font), new XAttribute("SHADOW_COLOR", _Shadow), new XAttribute("BADGE_COLOR", _Badge),
				new XAttribute("BADGE_FONT_COLOR", _BadgeFont), new XAttribute("SHADOW_DIR", _ShadowDir),
				new XElement("BORDER", new XAttribute("LEFT", 46), new XAttribute("RIGHT", 18), new XAttribute("TOP", 32), new XAttribute("BOTTOM", 18)));
		}
		#endregion
	}
}
