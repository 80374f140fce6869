// The game server's plain stand-in: the progress, profile and settings family (daily bonus, lottery, quests, collections, nick/status/avatar, push settings, online count, redeem codes), kept per player in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
	/// <summary>
	/// The commands of the progress, tournament, profile and settings screens. What each player has
	/// (the day of the daily bonus and when it was claimed, the lottery ticket drawn, quest progress,
	/// the card collection, status, push settings) lives here, in memory, under Accounts.Sync.
	/// </summary>
	public static class ProgressHandlers
	{
		#region Types
		/// <summary>What the stand-in keeps of one player.</summary>
		private sealed class State
		{
			/// <summary>The marathon day claimed next (1-based).</summary>
			public int BonusLevel = 1;
			public DateTime? BonusClaimed;
			/// <summary>The ticket shown by SEELOTTERYTICKET and paid by USELOTTERYTICKET.</summary>
			public XElement Ticket;
			public long TicketWin;
			public int TicketCount;
			public readonly Dictionary<int, long> QuestProgress = new Dictionary<int, long>();
			public readonly HashSet<int> QuestsClaimed = new HashSet<int>();
			/// <summary>The index in Catalogue.CollectionKinds of the collection under way.</summary>
			public int CollectionIndex;
			public int CollectionState = COLLECTION_COLLECTED;
			public DateTime CollectionBuildStart;
			public string Status = string.Empty;
			public int AvatarVersion;
			public readonly Dictionary<int, bool> Pushes = new Dictionary<int, bool>();
			public readonly HashSet<string> Redeemed = new HashSet<string>();
		}
		#endregion

		#region Constants
		/// <summary>Hours between two daily bonuses.</summary>
		public const int BONUS_PERIOD_HOURS = 24;
		/// <summary>Hours after which an unclaimed day breaks the marathon back to day 1.</summary>
		public const int BONUS_BREAK_HOURS = 48;

		// CollectionState of the client (Collection.cs).
		public const int COLLECTION_COLLECTING = 0;
		public const int COLLECTION_COLLECTED = 1;
		public const int COLLECTION_BUILDING = 2;
		public const int COLLECTION_BUILT = 3;
		public const int COLLECTION_CLAIMED = 4;

		/// <summary>The quest (Catalogue.Quests) that counts the poker hands played.</summary>
		public const int POKER_HANDS_QUEST = 1;

		/// <summary>Gold that finishes the building of a collection at once.</summary>
		public const long COLLECTION_SKIP_COST = 5;

		/// <summary>The values of the lottery's blocks (chips).</summary>
		private static readonly long[] LOTTERY_MULTIPLIERS = { 100, 200, 500, 1000, 2000, 5000, 10000, 50000 };
		private static readonly double[] LOTTERY_COEFFICIENTS = { 1, 2, 3 };

		/// <summary>Redeem codes the stand-in knows and the chips each gives (once per player).</summary>
		public static readonly Dictionary<string, long> RedeemCodes = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase)
		{
			{ "WELCOME", 1000 },
			{ "BONUS5000", 5000 },
		};

		public const int NICK_MIN = 3;
		public const int NICK_MAX = 20;
		#endregion

		#region Fields
		private static readonly Dictionary<long, State> m_States = new Dictionary<long, State>();
		#endregion

		public static void Register(Server _Server)
		{
			_Server.Handle("SEEDAILYBONUS", SeeDailyBonus);
			_Server.Handle("CLAIMDAILYBONUS", ClaimDailyBonus);
			_Server.Handle("SEELOTTERYTICKET", SeeLotteryTicket);
			_Server.Handle("USELOTTERYTICKET", UseLotteryTicket);
			_Server.Handle("CLAIMQUESTREWARD", ClaimQuestReward);
			_Server.Handle("GETCOLLECTION", GetCollection);
			_Server.Handle("STARTBUILDINGCOLLECTION", StartBuildingCollection);
			_Server.Handle("INSTANTBUILDCOLLECTION", InstantBuildCollection);
			_Server.Handle("CLAIMCOLLECTIONREWARD", ClaimCollectionReward);
			_Server.Handle("SETNICK", SetNick);
			_Server.Handle("SETSTATUS", SetStatus);
			_Server.Handle("SAVEAVATAR", SaveAvatar);
			_Server.Handle("GETSETTINGS", GetSettings);
			_Server.Handle("UPDATESETTINGS", UpdateSettings);
			_Server.Handle("GETONLINECOUNT", GetOnlineCount);
			_Server.Handle("REDEEM", Redeem);
		}

		#region Public helpers
		/// <summary>
		/// Adds progress to a quest of a player (for the table handlers; call under Accounts.Sync).
		/// </summary>
		public static void AddQuestProgress(long _AccountID, int _QuestID, long _Delta)
		{
			State state = Get(_AccountID);
			long progress;
			state.QuestProgress.TryGetValue(_QuestID, out progress);
			state.QuestProgress[_QuestID] = progress + _Delta;
		}

		/// <summary>
		/// A poker hand a player was dealt in (PokerTable): the quest and the achievement of poker hands move (call
		/// under Accounts.Sync).
		/// </summary>
		public static void PokerHandPlayed(long _AccountID)
		{
			AddQuestProgress(_AccountID, POKER_HANDS_QUEST, 1);
			AchievementHandlers.AddProgress(_AccountID, Catalogue.POKER_HANDS_ACHIEVEMENT, 1);
		}

		/// <summary>
		/// The login's QUESTS with the player's progress and claims (call under Accounts.Sync).
		/// </summary>
		public static XElement Quests(long _AccountID)
		{
			State state = Get(_AccountID);
			XElement quests = Catalogue.QuestList();
			foreach (XElement quest in quests.Elements("QUEST"))
			{
				int id = (int)quest.Attribute("ID");
				long progress;
				state.QuestProgress.TryGetValue(id, out progress);
				quest.SetAttributeValue("PROGRESS", progress);
				quest.SetAttributeValue("CLAIMED", state.QuestsClaimed.Contains(id) ? 1 : 0);
			}
			return quests;
		}

		/// <summary>
		/// The login's MARATHON: the player's day and wait (call under Accounts.Sync).
		/// </summary>
		public static XElement Marathon(long _AccountID)
		{
			XElement marathon = DailyBonus(Get(_AccountID), DateTime.UtcNow);
			marathon.Name = "MARATHON";
			return marathon;
		}

		/// <summary>
		/// The most a lottery ticket can pay (the login's MAX_LOTTERY_WIN): the highest block that DrawTicket lets
		/// win, at the highest coefficient.
		/// </summary>
		public static long MaxLotteryWin
		{
			get { return (long)Math.Round(LOTTERY_MULTIPLIERS[LOTTERY_MULTIPLIERS.Length / 2 - 1] * LOTTERY_COEFFICIENTS.Max()); }
		}

		/// <summary>
		/// The status text a player set (call under Accounts.Sync).
		/// </summary>
		public static string GetStatus(long _AccountID)
		{
			return Get(_AccountID).Status;
		}

		/// <summary>
		/// How many avatars a player saved (SAVEAVATAR; call under Accounts.Sync).
		/// </summary>
		public static int GetAvatarVersion(long _AccountID)
		{
			return Get(_AccountID).AvatarVersion;
		}
		#endregion

		#region Daily bonus
		/// <summary>
		/// "SEEDAILYBONUS": /R/P/DAILY_BONUS in the MARATHON shape: LEVEL, the day claimed next, and
		/// TIME_LEFT, seconds until it can be claimed (0: now).
		/// </summary>
		private static void SeeDailyBonus(Connection _Connection, Command _Command)
		{
			UserAccount account = _Connection.Account;
			if (account == null)
			{
				_Connection.Fail(_Command, "NOT_LOGGED_IN");
				return;
			}
			XElement bonus;
			lock (_Connection.Server.Accounts.Sync)
			{
				bonus = DailyBonus(Get(account.ID), DateTime.UtcNow);
			}
			_Connection.Reply(_Command, bonus);
		}

		/// <summary>
		/// "CLAIMDAILYBONUS -r{0|1}": pays the prize of the day (chips or gold; gifts are only shown)
		/// and moves to the next day; -r1 declines the bonus, which only starts the wait. Replies
		/// DAILY_BONUS with the new state, or an error when the bonus is not due yet.
		/// </summary>
		private static void ClaimDailyBonus(Connection _Connection, Command _Command)
		{
			UserAccount account = _Connection.Account;
			if (account == null)
			{
				_Connection.Fail(_Command, "NOT_LOGGED_IN");
				return;
			}
			bool reject = _Command.GetInt('r', 0) != 0;
			DateTime now = DateTime.UtcNow;
			XElement bonus = null;
			lock (_Connection.Server.Accounts.Sync)
			{
				State state = Get(account.ID);
				UpdateBonusLevel(state, now);
				if (SecondsLeft(state, now) <= 0)
				{
					if (!reject)
					{
						Catalogue.MarathonDay day = Catalogue.MarathonDays[(state.BonusLevel - 1) % Catalogue.MarathonDays.Length];
						if (day.Type == "chips")
							account.Chips += day.Quantity;
						else if (day.Type == "gold")
							account.Gold += day.Quantity;
					}
					state.BonusLevel = state.BonusLevel % Catalogue.MarathonDays.Length + 1;
					state.BonusClaimed = now;
					bonus = DailyBonus(state, now);
				}
			}
			if (bonus == null)
				_Connection.Fail(_Command, "DAILY_BONUS_NOT_AVAILABLE");
			else
			{
				_Connection.Reply(_Command, bonus);
				LobbyHandlers.PushBalance(_Connection.Server, account);
				TournamentHandlers.PushProfile(_Connection.Server, account);
			}
		}

		private static XElement DailyBonus(State _State, DateTime _Now)
		{
			UpdateBonusLevel(_State, _Now);
			return Catalogue.Marathon("DAILY_BONUS", _State.BonusLevel, SecondsLeft(_State, _Now));
		}

		/// <summary>A day missed for BONUS_BREAK_HOURS starts the marathon again.</summary>
		private static void UpdateBonusLevel(State _State, DateTime _Now)
		{
			if (_State.BonusClaimed.HasValue && (_Now - _State.BonusClaimed.Value).TotalHours >= BONUS_BREAK_HOURS)
			{
				_State.BonusLevel = 1;
				_State.BonusClaimed = null;
			}
		}

		private static long SecondsLeft(State _State, DateTime _Now)
		{
			if (!_State.BonusClaimed.HasValue)
				return 0;
			double left = (_State.BonusClaimed.Value.AddHours(BONUS_PERIOD_HOURS) - _Now).TotalSeconds;
			return Math.Max(0L, (long)Math.Ceiling(left));
		}
		#endregion

		#region Lottery
		/// <summary>
		/// "SEELOTTERYTICKET": /R/P/LOTTERY for the player's next ticket (no LOTTERY when the player
		/// has none). The ticket is drawn here and kept until it is used: a win is one multiplier
		/// drawn (HAPPENED) and a coefficient; the prize is their product.
		/// </summary>
		private static void SeeLotteryTicket(Connection _Connection, Command _Command)
		{
			UserAccount account = _Connection.Account;
			if (account == null)
			{
				_Connection.Fail(_Command, "NOT_LOGGED_IN");
				return;
			}
			XElement ticket = null;
			lock (_Connection.Server.Accounts.Sync)
			{
				if (account.LotteryTickets > 0)
				{
					State state = Get(account.ID);
					if (state.Ticket == null)
						DrawTicket(account, state);
					ticket = new XElement(state.Ticket);
				}
			}
			if (ticket == null)
				_Connection.Reply(_Command);
			else
				_Connection.Reply(_Command, ticket);
		}

		/// <summary>
		/// "USELOTTERYTICKET": spends a ticket and pays the prize of the ticket shown (drawing one if
		/// none was); /R/P/PLAYER with the new LOTTERY_TICKETS and AMOUNT.
		/// </summary>
		private static void UseLotteryTicket(Connection _Connection, Command _Command)
		{
			UserAccount account = _Connection.Account;
			if (account == null)
			{
				_Connection.Fail(_Command, "NOT_LOGGED_IN");
				return;
			}
			XElement player = null;
			lock (_Connection.Server.Accounts.Sync)
			{
				if (account.LotteryTickets > 0)
				{
					State state = Get(account.ID);
					if (state.Ticket == null)
						DrawTicket(account, state);
					account.LotteryTickets--;
					account.Chips += state.TicketWin;
					state.Ticket = null;
					state.TicketWin = 0;
					player = LoginHandlers.Player(account);
				}
			}
			if (player == null)
				_Connection.Fail(_Command, "NO_LOTTERY_TICKETS");
			else
			{
				_Connection.Reply(_Command, player);
				LobbyHandlers.PushBalance(_Connection.Server, account);
			}
		}

		private static void DrawTicket(UserAccount _Account, State _State)
		{
			_State.TicketCount++;
			int seed = unchecked((int)(_Account.ID * 7919 + _State.TicketCount * 104729));
			Random random = new Random(seed);
			bool win = random.Next(2) == 0;
			int winIndex = win ? random.Next(LOTTERY_MULTIPLIERS.Length / 2) : -1;
			int coefficientIndex = win ? random.Next(LOTTERY_COEFFICIENTS.Length) : -1;

			_State.TicketWin = win ? (long)Math.Round(LOTTERY_MULTIPLIERS[winIndex] * LOTTERY_COEFFICIENTS[coefficientIndex]) : 0;
			_State.Ticket = new XElement("LOTTERY", new XAttribute("SEED", Math.Abs(seed)),
				new XElement("MULTIPLIERS", LOTTERY_MULTIPLIERS.Select((m, i) => new XElement("M",
					new XAttribute("VALUE", m), new XAttribute("HAPPENED", i == winIndex ? 1 : 0)))),
				new XElement("COEFFICIENTS", LOTTERY_COEFFICIENTS.Select((c, i) => new XElement("C",
					new XAttribute("VALUE", c), new XAttribute("HAPPENED", i == coefficientIndex ? 1 : 0)))));
		}
		#endregion

		#region Quests
		/// <summary>
		/// "CLAIMQUESTREWARD -q{id}": pays the REWARD chips of a quest whose goal the player reached.
		/// </summary>
		private static void ClaimQuestReward(Connection _Connection, Command _Command)
		{
			UserAccount account = _Connection.Account;
			if (account == null)
			{
				_Connection.Fail(_Command, "NOT_LOGGED_IN");
				return;
			}
			int id = _Command.GetInt('q', 0);
			Catalogue.Quest quest = Catalogue.Quests.FirstOrDefault(q => q.ID == id);
			if (quest == null)
			{
				_Connection.Fail(_Command, "QUEST_NOT_FOUND");
				return;
			}
			string error = null;
			lock (_Connection.Server.Accounts.Sync)
			{
				State state = Get(account.ID);
				long progress;
				state.QuestProgress.TryGetValue(id, out progress);
				if (state.QuestsClaimed.Contains(id))
					error = "QUEST_ALREADY_CLAIMED";
				else if (progress < quest.Goal)
					error = "QUEST_NOT_COMPLETED";
				else
				{
					state.QuestsClaimed.Add(id);
					account.Chips += (long)Math.Round((double)quest.Reward);
				}
			}
			if (error != null)
				_Connection.Fail(_Command, error);
			else
			{
				_Connection.Reply(_Command);
				LobbyHandlers.PushBalance(_Connection.Server, account);
			}
		}
		#endregion

		#region Collections
		/// <summary>
		/// "GETCOLLECTION": /R/P/COLLECTION, the player's collection under way. The stand-in deals no
		/// cards, so a new collection starts collected, ready to be built.
		/// </summary>
		private static void GetCollection(Connection _Connection, Command _Command)
		{
			CollectionCommand(_Connection, _Command, delegate(UserAccount _Account, State _State) { return null; });
		}

		/// <summary>
		/// "STARTBUILDINGCOLLECTION": a collected collection starts building (BUILD_TIME of its kind).
		/// </summary>
		private static void StartBuildingCollection(Connection _Connection, Command _Command)
		{
			CollectionCommand(_Connection, _Command, delegate(UserAccount _Account, State _State)
			{
				if (_State.CollectionState != COLLECTION_COLLECTED)
					return "COLLECTION_NOT_COLLECTED";
				_State.CollectionState = COLLECTION_BUILDING;
				_State.CollectionBuildStart = DateTime.UtcNow;
				return null;
			});
		}

		/// <summary>
		/// "INSTANTBUILDCOLLECTION": finishes the building at once for COLLECTION_SKIP_COST gold.
		/// </summary>
		private static void InstantBuildCollection(Connection _Connection, Command _Command)
		{
			CollectionCommand(_Connection, _Command, delegate(UserAccount _Account, State _State)
			{
				if (_State.CollectionState != COLLECTION_BUILDING)
					return "COLLECTION_NOT_BUILDING";
				if (_Account.Gold < COLLECTION_SKIP_COST)
					return "NOT_ENOUGH_GOLD";
				_Account.Gold -= COLLECTION_SKIP_COST;
				_State.CollectionState = COLLECTION_BUILT;
				return null;
			});
		}

		/// <summary>
		/// "CLAIMCOLLECTIONREWARD": pays the REWARD chips of a built collection; the next kind of
		/// collection follows, replied as collecting (the order of the client's states). The stand-in
		/// deals no cards, so it is collected at once after, and COLLECTION_STATE tells the client to fetch it.
		/// </summary>
		private static void ClaimCollectionReward(Connection _Connection, Command _Command)
		{
			bool claimed = false;
			CollectionCommand(_Connection, _Command, delegate(UserAccount _Account, State _State)
			{
				if (_State.CollectionState != COLLECTION_BUILT)
					return "COLLECTION_NOT_BUILT";
				_Account.Chips += Catalogue.CollectionKinds[_State.CollectionIndex].Reward;
				_State.CollectionIndex = (_State.CollectionIndex + 1) % Catalogue.CollectionKinds.Length;
				_State.CollectionState = COLLECTION_COLLECTING;
				claimed = true;
				return null;
			});
			if (claimed)
			{
				lock (_Connection.Server.Accounts.Sync)
					Get(_Connection.Account.ID).CollectionState = COLLECTION_COLLECTED;
				_Connection.Server.Push(_Connection.Account.ID, LobbyHandlers.Notify("COLLECTION_STATE", new XElement("M", new XAttribute("INSTANT", 0))));
			}
		}

		/// <summary>
		/// Runs a change of the collection (null: done, else the error), replies the collection and pushes the chips and coins.
		/// </summary>
		private static void CollectionCommand(Connection _Connection, Command _Command, Func<UserAccount, State, string> _Change)
		{
			UserAccount account = _Connection.Account;
			if (account == null)
			{
				_Connection.Fail(_Command, "NOT_LOGGED_IN");
				return;
			}
			string error;
			XElement collection;
			lock (_Connection.Server.Accounts.Sync)
			{
				State state = Get(account.ID);
				UpdateCollection(state, DateTime.UtcNow);
				error = _Change(account, state);
				collection = Collection(state, DateTime.UtcNow);
			}
			if (error != null)
				_Connection.Fail(_Command, error);
			else
			{
				_Connection.Reply(_Command, collection);
				LobbyHandlers.PushBalance(_Connection.Server, account);
				TournamentHandlers.PushProfile(_Connection.Server, account);
			}
		}

		private static void UpdateCollection(State _State, DateTime _Now)
		{
			if (_State.CollectionState == COLLECTION_BUILDING
				&& (_Now - _State.CollectionBuildStart).TotalMilliseconds >= Catalogue.CollectionKinds[_State.CollectionIndex].BuildTime)
			{
				_State.CollectionState = COLLECTION_BUILT;
			}
		}

		/// <summary>
		/// COLLECTION as Collection(XElement) reads it: TYPEID, STATE, PROGRESS (ms built),
		/// EXPIRES (0: never), SKIP_COST.
		/// </summary>
		private static XElement Collection(State _State, DateTime _Now)
		{
			Catalogue.CollectionKind kind = Catalogue.CollectionKinds[_State.CollectionIndex];
			long progress = 0;
			if (_State.CollectionState == COLLECTION_BUILDING)
				progress = Math.Min((long)kind.BuildTime, (long)(_Now - _State.CollectionBuildStart).TotalMilliseconds);
			else if (_State.CollectionState >= COLLECTION_BUILT)
				progress = kind.BuildTime;
			return new XElement("COLLECTION", new XAttribute("TYPEID", kind.ID), new XAttribute("STATE", _State.CollectionState),
				new XAttribute("PROGRESS", progress), new XAttribute("EXPIRES", 0), new XAttribute("SKIP_COST", COLLECTION_SKIP_COST));
		}
		#endregion

		#region Profile
		/// <summary>
		/// "SETNICK -n{escaped nick}": NICK_MIN..NICK_MAX characters, not blank.
		/// </summary>
		private static void SetNick(Connection _Connection, Command _Command)
		{
			UserAccount account = _Connection.Account;
			if (account == null)
			{
				_Connection.Fail(_Command, "NOT_LOGGED_IN");
				return;
			}
			string nick = (_Command.Get('n', string.Empty) ?? string.Empty).Trim();
			if (nick.Length < NICK_MIN || nick.Length > NICK_MAX)
			{
				_Connection.Fail(_Command, "BAD_NICK");
				return;
			}
			lock (_Connection.Server.Accounts.Sync)
			{
				account.Nick = nick;
			}
			_Connection.Reply(_Command);
		}

		/// <summary>
		/// "SETSTATUS -s{escaped status}": the status text, at most 140 characters.
		/// </summary>
		private static void SetStatus(Connection _Connection, Command _Command)
		{
			UserAccount account = _Connection.Account;
			if (account == null)
			{
				_Connection.Fail(_Command, "NOT_LOGGED_IN");
				return;
			}
			string status = _Command.Get('s', string.Empty) ?? string.Empty;
			if (status.Length > 140)
			{
				_Connection.Fail(_Command, "BAD_STATUS");
				return;
			}
			lock (_Connection.Server.Accounts.Sync)
			{
				Get(account.ID).Status = status;
			}
			_Connection.Reply(_Command);
		}

		/// <summary>
		/// "SAVEAVATAR": the photo was uploaded; the stand-in counts a new version of the avatar.
		/// </summary>
		private static void SaveAvatar(Connection _Connection, Command _Command)
		{
			UserAccount account = _Connection.Account;
			if (account == null)
			{
				_Connection.Fail(_Command, "NOT_LOGGED_IN");
				return;
			}
			lock (_Connection.Server.Accounts.Sync)
			{
				Get(account.ID).AvatarVersion++;
			}
			_Connection.Reply(_Command);
		}
		#endregion

		#region Settings
		/// <summary>
		/// "GETSETTINGS": /R/P/SETTINGS/PUSHES with DAILY_BONUS, GIFTS, FRIENDS, INVITES, MESSAGES
		/// (1 on, 0 off; all on at first).
		/// </summary>
		private static void GetSettings(Connection _Connection, Command _Command)
		{
			UserAccount account = _Connection.Account;
			if (account == null)
			{
				_Connection.Fail(_Command, "NOT_LOGGED_IN");
				return;
			}
			XElement settings;
			lock (_Connection.Server.Accounts.Sync)
			{
				settings = Settings(Get(account.ID));
			}
			_Connection.Reply(_Command, settings);
		}

		/// <summary>
		/// "UPDATESETTINGS -t{PushType 1..5} -v{0|1}": sets one push and replies the settings.
		/// </summary>
		private static void UpdateSettings(Connection _Connection, Command _Command)
		{
			UserAccount account = _Connection.Account;
			if (account == null)
			{
				_Connection.Fail(_Command, "NOT_LOGGED_IN");
				return;
			}
			int type = _Command.GetInt('t', 0);
			if (type < 1 || type > 5)
			{
				_Connection.Fail(_Command, "BAD_PUSH_TYPE");
				return;
			}
			XElement settings;
			lock (_Connection.Server.Accounts.Sync)
			{
				State state = Get(account.ID);
				state.Pushes[type] = _Command.GetInt('v', 1) != 0;
				settings = Settings(state);
			}
			_Connection.Reply(_Command, settings);
		}

		private static XElement Settings(State _State)
		{
			Func<int, int> on = delegate(int _Type)
			{
				bool value;
				return !_State.Pushes.TryGetValue(_Type, out value) || value ? 1 : 0;
			};
			return new XElement("SETTINGS", new XElement("PUSHES",
				new XAttribute("DAILY_BONUS", on(1)), new XAttribute("GIFTS", on(2)), new XAttribute("FRIENDS", on(3)),
				new XAttribute("INVITES", on(4)), new XAttribute("MESSAGES", on(5))));
		}
		#endregion

		#region Misc
		/// <summary>
		/// "GETONLINECOUNT": /R/P/ONLINECOUNT VALUE, the players logged in now.
		/// </summary>
		private static void GetOnlineCount(Connection _Connection, Command _Command)
		{
			int count = _Connection.Server.Connections.Where(c => c.IsOpen && c.Account != null).Select(c => c.Account.ID).Distinct().Count();
			_Connection.Reply(_Command, new XElement("ONLINECOUNT", new XAttribute("VALUE", count)));
		}

		/// <summary>
		/// "REDEEM -c{code}": a known code pays its chips once per player.
		/// </summary>
		private static void Redeem(Connection _Connection, Command _Command)
		{
			UserAccount account = _Connection.Account;
			if (account == null)
			{
				_Connection.Fail(_Command, "NOT_LOGGED_IN");
				return;
			}
			string code = (_Command.Get('c', string.Empty) ?? string.Empty).Trim();
			long chips;
			string error = null;
			lock (_Connection.Server.Accounts.Sync)
			{
				State state = Get(account.ID);
				if (!RedeemCodes.TryGetValue(code, out chips))
					error = "BAD_REDEEM_CODE";
				else if (!state.Redeemed.Add(code.ToUpperInvariant()))
					error = "REDEEM_CODE_USED";
				else
					account.Chips += chips;
			}
			if (error != null)
				_Connection.Fail(_Command, error);
			else
				_Connection.Reply(_Command);
		}
		#endregion

		#region Private
		/// <summary>The state of a player (call under Accounts.Sync).</summary>
		private static State Get(long _AccountID)
		{
			State state;
			if (!m_States.TryGetValue(_AccountID, out state))
			{
				state = new State();
				m_States[_AccountID] = state;
			}
			return state;
		}
		#endregion
	}
}
