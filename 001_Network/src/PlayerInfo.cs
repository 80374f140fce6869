/*
 * Builds a player record from a PLAYER XML element of a server response, with the XmlInclude list
 * letting XmlSerializer also handle the roulette, poker and blackjack subclasses. Parse picks the
 * subclass from a GameID, and ParseAll maps a sequence of elements through it. Identity rests on
 * ID alone: Equals, GetHashCode and both operators compare IDs, CopyFrom refuses to copy between
 * different IDs, and Clone sets the ID before calling CopyFrom. UpdateStats derives the game
 * counters from the per-game stats dictionary, and the static helpers turn a state or a last-login
 * time into localized text or a color.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;
using UnityEngine;

[XmlInclude(typeof(RoulettePlayerInfo))]
[XmlInclude(typeof(PokerPlayerInfo))]
[XmlInclude(typeof(BlackjackPlayerInfo))]
public class PlayerInfo
{
	/// <summary>
	/// Parameterless constructor used by Activator.CreateInstance in Clone and by XmlSerializer;
	/// fields keep only their initializer values.
	/// </summary>
	public PlayerInfo()
	{
	}

	public PlayerInfo(XElement _Player)
	{
		if (_Player == null)
		{
			throw new Exception("Error in XML-response format: Node PLAYER not found");
		}
		// ID is read first because the nick depends on it: the support account (SUPPORT_ID, 1)
		// shows AppConfig.CLUB_NAME instead of the NICK attribute.
		this.ID = _Player.GetULongAttr("ID");
		if (this.ID != 1UL)
		{
			this.Nick = _Player.GetStrAttr("NICK", string.Empty);
		}
		else
		{
			this.Nick = AppConfig.CLUB_NAME;
		}
		// UpdateStats ignores a null dictionary, so a null result here leaves Stats as the empty
		// initializer and all three counters at zero.
		this.UpdateStats(PlayerStats.TryParseAll(_Player.SelectSingleElement("GAMESTATS", null)));
		IEnumerable<XElement> enumerable = _Player.SelectElements("GAMES/GAME", null);
		if (enumerable != null)
		{
			foreach (XElement item in enumerable)
			{
				// A missing GID defaults to uint.MaxValue before the cast to GameID, and any entry
				// equal to GameID.INVALID is dropped rather than added.
				GameID gameID = (GameID)((uint)item.GetULongAttr("GID", uint.MaxValue));
				if (gameID != GameID.INVALID)
				{
					this.LaunchedApps.Add(gameID);
				}
			}
		}
		// Without a TOPITEMS element the four top-item fields keep their defaults (null string and
		// zeros).
		XElement xelement = _Player.SelectSingleElement("TOPITEMS", null);
		if (xelement != null)
		{
			this.TopPropertyTypeID = xelement.GetStrAttr("PROPERTY", string.Empty);
			this.TopCup = xelement.GetIntAttr("CUP", 0);
			this.TopCollectionTypeID = xelement.GetULongAttr("COLLECTION", 0UL);
			this.TopAchievementID = xelement.GetULongAttr("ACHIEVEMENT", 0UL);
		}
		this.Amount = _Player.GetDoubleAttr("AMOUNT", 0.0);
		// REALAMOUNT falls back to the AMOUNT already parsed on the line above, so these two reads
		// must stay in this order.
		this.RealAmount = _Player.GetDoubleAttr("REALAMOUNT", this.Amount);
		this.DAmount = _Player.GetDoubleAttr("D_AMOUNT", 0.0);
		this.Avatar = _Player.GetStrAttr("AVATAR", string.Empty);
		this.AvatarTag = _Player.GetStrAttr("AVATAR_TAG", string.Empty);
		this.Level = _Player.GetIntAttr("LEVEL", 0);
		this.Progress = _Player.GetFloatAttr("TNL", 0f);
		this.City = _Player.GetStrAttr("CITY", string.Empty);
		this.Country = _Player.GetStrAttr("COUNTRY", string.Empty);
		this.Status = _Player.GetStrAttr("STATUS", string.Empty);
		this.EMail = _Player.GetStrAttr("EMAIL", string.Empty);
		// GOLD_AMOUNT is read as a whole number and widened to double.
		this.Gold = (double)_Player.GetLongAttr("GOLD_AMOUNT", 0L);
		this.Online = _Player.GetBoolAttr("ONLINE", false);
		// Missing dates fall back to the local current time, which LastLoginToString later reports
		// as today.
		this.Registration = _Player.GetDateTimeAttr("REGDATE", DateTime.Now);
		this.OnlineAppID = (GameID)((uint)_Player.GetULongAttr("GID", uint.MaxValue));
		this.Inviteable = _Player.GetBoolAttr("INVITABLE", false);
		this.Login = _Player.GetStrAttr("REAL_LOGIN", string.Empty);
		this.Vip = _Player.GetBoolAttr("VIP", false);
		this.VipExpires = _Player.GetDoubleAttr("VIPEXPIRES", 0.0);
		this.LotteryTicketsNum = _Player.GetIntAttr("LOTTERY_TICKETS", 0);
		// A missing MODERATOR attribute gives AccessLevel value 1.
		this.AccessLevel = (AccessLevel)_Player.GetIntAttr("MODERATOR", 1);
		this.LastLogin = _Player.GetDateTimeAttr("LASTLOGIN", DateTime.Now);
		this.OfficialSupport = _Player.GetBoolAttr("OFFICIAL_SUPPORT", false);
		this.WeeklyTnPoints = _Player.GetULongAttr("WEEKLY_POINTS_AMOUNT", 0UL);
		this.AutoRebuyEnabled = _Player.GetBoolAttr("AUTOREBUY_ENABLED", false);
		this.FreeAmount = _Player.GetLongAttr("FREEAMOUNT", 0L);
		this.ShootOutLevel = _Player.GetIntAttr("SHOOTOUTLEVEL", 3);
		this.PokerDesksSelectionType = (PokerDeskSelectionType)_Player.GetIntAttr("DESK_SELECTION_TYPE", 0);
		XElement xelement2 = _Player.SelectSingleElement("GIFTS", null);
		// Gift stays null when there is no GIFTS element; otherwise it is built from the ACTIVE
		// attribute text.
		this.Gift = ((!(xelement2 != null)) ? null : new Gift(xelement2.GetStrAttr("ACTIVE", string.Empty)));
		// Only the first DESK is used; with none, InGameTable stays null and InGame reads false.
		IEnumerable<XElement> enumerable2 = _Player.SelectElements("DESKS/DESK", null);
		if (enumerable2 != null)
		{
			XElement xelement3 = enumerable2.FirstOrDefault<XElement>();
			if (xelement3 != null)
			{
				this.InGameTable = TableInfo.Parse(xelement3, false);
			}
		}
	}

	public bool IsFriend
	{
		get
		{
			return FriendManager.instance.IsFriend(this.ID);
		}
	}

	public bool IsAccount
	{
		get
		{
			// Returns false when no account or account info exists yet, before any ID comparison.
			return Account.instance != null && Account.instance.Info != null && this.ID == Account.instance.ID;
		}
	}

	public bool UseSupportAvatar
	{
		get
		{
			// True for SUPPORT_ID and VIP_SUPPORT_ID.
			return this.ID == 1UL || this.ID == 2UL;
		}
	}

	public bool UseSupportStatus
	{
		get
		{
			return this.OfficialSupport;
		}
	}

	public string Location
	{
		get
		{
			string text = string.Empty;
			// While IsLocate is set a localized placeholder replaces the place. Otherwise the
			// comma appears only when both parts exist: city "A" and country "B" give "A, B",
			// while an empty city gives just "B".
			if (!this.IsLocate)
			{
				if (!string.IsNullOrEmpty(this.City))
				{
					text += this.City;
				}
				if (!string.IsNullOrEmpty(this.Country))
				{
					if (!string.IsNullOrEmpty(text))
					{
						text += ", ";
					}
					text += this.Country;
				}
			}
			else
			{
				text = Language.Get("PROFILE_LOCATION_UPDATING", false, null);
			}
			return text;
		}
	}

	public bool IsModerator
	{
		get
		{
			// Depends on the numeric order of AccessLevel values: every level at or above
			// Moderator counts.
			return this.AccessLevel >= AccessLevel.Moderator;
		}
	}

	public bool InGame
	{
		get
		{
			return this.InGameTable != null;
		}
	}

	public Buyin InGameBuyIn
	{
		get
		{
			return (this.InGameTable == null) ? null : this.InGameTable.Buyin;
		}
	}

	public ulong InGameTableID
	{
		get
		{
			// Returns INVALID_ID when the player is not at a table.
			return (this.InGameTable == null) ? ulong.MaxValue : this.InGameTable.ID;
		}
	}

	public static PlayerInfo[] ParseAll(IEnumerable<XElement> _Players, GameID _GID)
	{
		// A null sequence yields an empty array rather than null.
		List<PlayerInfo> list = new List<PlayerInfo>();
		if (_Players != null)
		{
			foreach (XElement xelement in _Players)
			{
				list.Add(PlayerInfo.Parse(xelement, _GID));
			}
		}
		return list.ToArray();
	}

	public static PlayerInfo Parse(XElement _Player, GameID _GID)
	{
		switch (_GID)
		{
		case GameID.ROULETTE:
			return new RoulettePlayerInfo(_Player);
		case GameID.POKER:
			return new PokerPlayerInfo(_Player);
		case GameID.BLACKJACK:
			return new BlackjackPlayerInfo(_Player);
		// Any other GameID, including unknown ones, gets the base type.
		default:
			return new PlayerInfo(_Player);
		}
	}

	public override bool Equals(object obj)
	{
		// Only IDs are compared, so a subclass instance and a base instance with the same ID are
		// equal whatever their other fields hold.
		return obj != null && obj is PlayerInfo && this.ID == ((PlayerInfo)obj).ID;
	}

	public override int GetHashCode()
	{
		return this.ID.GetHashCode();
	}

	public override string ToString()
	{
		string text = base.ToString();
		// Appends every public instance field of the runtime type as "name : value" lines;
		// properties are not included and the first field follows the type name with no separator.
		return text + string.Join("\n", new List<FieldInfo>(base.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)).Select((FieldInfo f) => f.Name + " : " + f.GetValue(this)).ToArray<string>());
	}

	public PlayerInfo Clone()
	{
		// Uses the runtime type, so subclasses clone as themselves. The ID is copied first because
		// CopyFrom returns false on an ID mismatch.
		PlayerInfo playerInfo = Activator.CreateInstance(base.GetType()) as PlayerInfo;
		playerInfo.ID = this.ID;
		playerInfo.CopyFrom(this);
		return playerInfo;
	}

	public virtual bool CopyFrom(PlayerInfo _From)
	{
		// On mismatched IDs nothing is changed and false is returned.
		if (this.ID != _From.ID)
		{
			return false;
		}
		this.Nick = _From.Nick;
		this.Amount = _From.Amount;
		this.RealAmount = _From.RealAmount;
		this.DAmount = _From.DAmount;
		this.Avatar = _From.Avatar;
		this.AvatarTag = _From.AvatarTag;
		this.Gold = _From.Gold;
		this.Level = _From.Level;
		this.Progress = _From.Progress;
		this.WeeklyTnPoints = _From.WeeklyTnPoints;
		this.Status = _From.Status;
		this.EMail = _From.EMail;
		this.Inviteable = _From.Inviteable;
		this.Login = _From.Login;
		this.LotteryTicketsNum = _From.LotteryTicketsNum;
		this.OfficialSupport = _From.OfficialSupport;
		this.LastLogin = _From.LastLogin;
		this.Registration = _From.Registration;
		this.Vip = _From.Vip;
		this.VipExpires = _From.VipExpires;
		this.AccessLevel = _From.AccessLevel;
		this.City = _From.City;
		this.Country = _From.Country;
		this.IsLocate = _From.IsLocate;
		this.Gift = _From.Gift;
		this.TopPropertyTypeID = _From.TopPropertyTypeID;
		this.TopCollectionTypeID = _From.TopCollectionTypeID;
		this.TopAchievementID = _From.TopAchievementID;
		this.TopCup = _From.TopCup;
		this.Online = _From.Online;
		this.OnlineAppID = _From.OnlineAppID;
		// InGameTable, Gift, Stats and LaunchedApps are reference assignments, so the copy shares
		// these objects with _From.
		this.InGameTable = _From.InGameTable;
		this.TotalGamesPlayed = _From.TotalGamesPlayed;
		this.GamesPlayedInApp = _From.GamesPlayedInApp;
		this.BestWinInApp = _From.BestWinInApp;
		this.AutoRebuyEnabled = _From.AutoRebuyEnabled;
		this.Stats = _From.Stats;
		this.LaunchedApps = _From.LaunchedApps;
		this.FreeAmount = _From.FreeAmount;
		this.ShootOutLevel = _From.ShootOutLevel;
		this.PokerDesksSelectionType = _From.PokerDesksSelectionType;
		return true;
	}

	public PlayerStats GetStatsByGameID(GameID _GameID)
	{
		// Null when Stats is null or the game has no entry.
		PlayerStats result = null;
		if (this.Stats != null)
		{
			this.Stats.TryGetValue(_GameID, out result);
		}
		return result;
	}

	public bool WasPlayInGame(GameID _GameID)
	{
		PlayerStats statsByGameID = this.GetStatsByGameID(_GameID);
		return statsByGameID != null && statsByGameID.Games > 0;
	}

	public PlayerInfo.State GetState()
	{
		// An offline player reports Offline even if InGameTable is set.
		if (this.Online)
		{
			if (!this.InGame)
			{
				return PlayerInfo.State.Lobby;
			}
			return PlayerInfo.State.InGame;
		}
		else
		{
			return PlayerInfo.State.Offline;
		}
	}

	public static string StateToString(PlayerInfo.State _State)
	{
		switch (_State)
		{
		case PlayerInfo.State.InGame:
			return Language.Get("PROFILE_PLAYER_STATUS_INGAME", false, null);
		case PlayerInfo.State.Lobby:
			return Language.Get("PROFILE_PLAYER_STATUS_LOBBY", false, null);
		case PlayerInfo.State.Offline:
			return Language.Get("PROFILE_PLAYER_STATUS_OFFLINE", false, null);
		default:
			return string.Empty;
		}
	}

	public static string LastLoginToString(DateTime _LastLogin)
	{
		// Measured against local time; a future date gives a negative span and falls into today.
		// Example: 10 days gives weeks (int)(10/7) = 1, 45 days gives months (int)(45/30) = 1, 400
		// days gives years 1.
		TimeSpan timeSpan = DateTime.Now - _LastLogin;
		if (timeSpan < TimeSpan.FromDays(1.0))
		{
			return Language.Get("LAST_ACTION_TODAY", false, null);
		}
		if (timeSpan < TimeSpan.FromDays(2.0))
		{
			return Language.Get("LAST_ACTION_YESTERDAY", false, null);
		}
		if (timeSpan < TimeSpan.FromDays(7.0))
		{
			return Utility.StringFormat(Language.Get("LAST_ACTION_DAYS_AGO", false, null), new object[]
			{
				(int)timeSpan.TotalDays
			});
		}
		if (timeSpan < TimeSpan.FromDays(30.0))
		{
			return Utility.StringFormat(Language.Get("LAST_ACTION_WEEKS_AGO", false, null), new object[]
			{
				(int)(timeSpan.TotalDays / 7.0)
			});
		}
		if (timeSpan < TimeSpan.FromDays(365.0))
		{
			return Utility.StringFormat(Language.Get("LAST_ACTION_MONTHS_AGO", false, null), new object[]
			{
				(int)(timeSpan.TotalDays / 30.0)
			});
		}
		return Utility.StringFormat(Language.Get("LAST_ACTION_YEARS_AGO", false, null), new object[]
		{
			(int)(timeSpan.TotalDays / 365.0)
		});
	}

	public static Color StateToColor(PlayerInfo.State _State)
	{
		switch (_State)
		{
		case PlayerInfo.State.InGame:
			return Utility.CreateColor(108, 164, 73);
		case PlayerInfo.State.Lobby:
			return Utility.CreateColor(200, 202, 209);
		case PlayerInfo.State.Offline:
			// Offline passes 128 as the fourth component alongside full white.
			return Utility.CreateColor(byte.MaxValue, byte.MaxValue, byte.MaxValue, 128);
		default:
			return Color.white;
		}
	}

	public bool HasComplaint(ComplaintManager.ComplaintType _Complaint)
	{
		return ComplaintManager.instance.HasComplaint(this.ID, _Complaint);
	}

	/// <summary>
	/// A null argument keeps the previous Stats and counters unchanged.
	/// </summary>
	public void UpdateStats(Dictionary<GameID, PlayerStats> _Stats)
	{
		if (_Stats == null)
		{
			return;
		}
		this.Stats = _Stats;
		// Counters are reset before summing because they are rebuilt from the whole dictionary.
		// Example: game A with 10 games and best win 500 in AppConfig.GAMES_ID, game B with 4
		// games and best win 900 outside it, gives Total 14, InApp 10 and Best 500.
		this.TotalGamesPlayed = 0;
		this.GamesPlayedInApp = 0;
		this.BestWinInApp = 0L;
		foreach (KeyValuePair<GameID, PlayerStats> keyValuePair in _Stats)
		{
			this.TotalGamesPlayed += keyValuePair.Value.Games;
			if (AppConfig.GAMES_ID.Contains(keyValuePair.Key))
			{
				this.GamesPlayedInApp += keyValuePair.Value.Games;
				// BestWinInApp starts at 0, so a negative best win never replaces it.
				if (keyValuePair.Value.BestWin > this.BestWinInApp)
				{
					this.BestWinInApp = keyValuePair.Value.BestWin;
				}
			}
		}
	}

	public static bool operator ==(PlayerInfo _PlayerInfo1, PlayerInfo _PlayerInfo2)
	{
		// The static object.Equals treats two nulls as equal and one null as unequal before
		// calling the Equals override, so the operators never throw on null.
		return PlayerInfo.Equals(_PlayerInfo1, _PlayerInfo2);
	}

	public static bool operator !=(PlayerInfo _PlayerInfo1, PlayerInfo _PlayerInfo2)
	{
		return !PlayerInfo.Equals(_PlayerInfo1, _PlayerInfo2);
	}

	/// <summary>
	/// ulong.MaxValue; InGameTableID returns it when there is no table.
	/// </summary>
	public const ulong INVALID_ID = 18446744073709551615UL;

	public const ulong SUPPORT_ID = 1UL;

	public const ulong VIP_SUPPORT_ID = 2UL;

	public ulong ID;

	public string Nick;

	public double Amount;

	public double RealAmount;

	public double DAmount;

	public double Gold;

	public int Level;

	public float Progress;

	public ulong WeeklyTnPoints;

	public string Status;

	public string EMail;

	public bool Inviteable;

	public string Login;

	public int LotteryTicketsNum;

	public bool OfficialSupport;

	public long FreeAmount;

	public int ShootOutLevel;

	public PokerDeskSelectionType PokerDesksSelectionType;

	public DateTime LastLogin;

	public DateTime Registration;

	public bool Vip;

	public double VipExpires;

	public AccessLevel AccessLevel;

	public string City;

	public string Country;

	/// <summary>
	/// XmlIgnore fields are left out of XML serialization and keep their initializer values after
	/// deserialization.
	/// </summary>
	[XmlIgnore]
	public bool IsLocate;

	[XmlIgnore]
	public Gift Gift;

	public string TopPropertyTypeID;

	public ulong TopCollectionTypeID;

	public ulong TopAchievementID;

	public int TopCup;

	public string Avatar = string.Empty;

	public string AvatarTag = string.Empty;

	[XmlIgnore]
	public bool Online;

	[XmlIgnore]
	public GameID OnlineAppID = GameID.INVALID;

	[XmlIgnore]
	public TableInfo InGameTable;

	[XmlIgnore]
	public int TotalGamesPlayed;

	[XmlIgnore]
	public int GamesPlayedInApp;

	[XmlIgnore]
	public long BestWinInApp;

	[XmlIgnore]
	public bool AutoRebuyEnabled;

	[XmlIgnore]
	public Dictionary<GameID, PlayerStats> Stats = new Dictionary<GameID, PlayerStats>();

	[XmlIgnore]
	public List<GameID> LaunchedApps = new List<GameID>();

	/// <summary>
	/// Distinct powers of two so several properties can be combined in one value.
	/// </summary>
	[Flags]
	public enum PropertyFlag
	{
		Nick = 1,
		Amount = 2,
		Coins = 4,
		Level = 8,
		Online = 16,
		Id = 32,
		Location = 64,
		Status = 128,
		LastMessageDate = 512
	}

	/// <summary>
	/// Produced by GetState and mapped by StateToString and StateToColor.
	/// </summary>
	public enum State
	{
		InGame,
		Lobby,
		Offline
	}
}
