/*
 * Holds the signed-in player's account state in a singleton that is created on first access, and
 * copies most settings into player preferences through PlayerPrefsController or MutualPlayerPrefs.
 * The constructor chooses the login type and auth token. It prefers values shared by other apps
 * through content providers when they pass validation, and it subscribes to EventSink updates that
 * keep Info current. DoLogin copies the server response into the account, initialises the game
 * managers, then loads per-user settings through UpdatePersonalArguments; DoLogout tears those
 * managers down and clears Info. Most properties return a cached field, and their setters write
 * preferences before updating that field, so values survive restarts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using System.Globalization;
using System.Security.Cryptography;
using System.Text;

using Network;
using static Network.Packets.Login;

using UnityEngine;


/// <summary>
/// Handle account data and save that data into preferences
/// </summary>
public class Account {
	/// <summary>
	/// Backing field for the instance property; stays null until the first access.
	/// </summary>
	private static Account m_instance;

	/// <summary>
	/// Starts as Guest so that the constructor has a fallback when no stored or shared login type
	/// can be used.
	/// </summary>
	private AccountType m_Type = AccountType.Guest;

	private bool m_EnableSpeechKit = true;
    private bool m_EnableGifts = true;
    private bool m_EnableVibration = true;
    private bool m_EnableCardHints = true;
    private bool m_EnableFriendsOnlineStatuses = true;

	private List<GameInfo> m_Games;

	private string m_Login;

	private int m_LoginCounter;
	private int m_LoginCounterAfter10Lvl;
	private string m_AuthToken;
	private string m_ViberToken;
	private string m_Magic;
	
	/// <summary>
	/// Static cache for LastUID. Null means the preference has not been read yet in this process.
	/// </summary>
	private static ulong? m_LastUID;
	
	private RouletteType m_RouletteTypeChoose = RouletteType.European;
	
	/// <summary>
	/// Category fields start at Category.INVALID_ID and get their real per-user values in
	/// UpdatePersonalArguments, after login.
	/// </summary>
	private int m_RouletteCategoryID = Category.INVALID_ID;
	private int m_BlackjackCategoryID = Category.INVALID_ID;

	private bool m_ShowEmptyTables = true;

	private int m_MaxPlayedRouletteDeskCategoryID = Category.INVALID_ID;
	private int m_MaxPlayedBlackjackCategoryID = Category.INVALID_ID;
	/// <summary>
	/// Unlike the roulette and blackjack fields, this one starts at 0, which matches the default
	/// UpdatePersonalArguments uses for the poker key.
	/// </summary>
	private int m_MaxPlayedPokerDeskCategoryID;
	
	private bool m_UseBonus;
	private bool m_EnableMultiview = false;
	private bool m_EnableVIPSkin = false;
	private bool m_EnableBlockChat;
	private bool m_BlackjackTutorialPassed;

	private UILobbyController.GameMode m_MultiPlayToggle = UILobbyController.GameMode.SinglePlay;
	
	private int m_PokerDeskCategory;
	
	private DeskCategoriesGroup m_DeskCategoriesGroup = new DeskCategoriesGroup();

	private PokerTableSeats m_PokerTableSeats;
	private PokerTableSpeed m_PokerTableSpeed;
	private PokerTableVIP m_PokerTableVIP;
	private PokerTableDifficulty m_PokerTableDifficulty;

	private bool m_ShowPokerFullTables;
	private bool m_ShowRouletteFullTables;
	private bool m_RaiseTutorialSeen;
    private bool m_ProLongAnimationSeen;
	
	

    private PushTokenType m_PushTokenType;

	private UINodeObserver m_DialogHolder;

	public ABTest ABTest { get; set; } = ABTest.Default;

	private AccountStatus m_Status;

	private EnableNotificaitonInfo m_EnableNotificationInfo = new EnableNotificaitonInfo();
	private SocialLoginRewardInfo m_SocialLoginRewardInfo = new SocialLoginRewardInfo();

	public Account()
	{
		// These handlers stay attached for the singleton's whole lifetime. Each one checks Info
		// for null, so events that arrive before login or after logout are ignored.
		EventSink.StatsUpdated += EventSink_StatsUpdated;
		EventSink.ProfileUpdate += EventSink_ProfileUpdate;
		EventSink.BalanceUpdate += EventSink_BalanceUpdate;
		EventSink.LevelEarned += EventSink_LevelEarned;
		EventSink.AchievementGot += EventSink_AchievementGot;

		// Shared data is used only when all four checks below pass: a shared login type was read,
		// RemoteConfig allows that type, a shared token was read, and that token is non-empty.
		bool __UseSharedData = true;

		AccountType __Type = m_Type;

		string __Token = string.Empty;
        
		__UseSharedData &= this.TryGetSharedLoginType(ref __Type);
		LL("useSharedData1: " + __UseSharedData);
		__UseSharedData &= RemoteConfig.AvaibleLoginTypes.Contains(__Type);
		LL("useSharedData2: " + __UseSharedData);
		__UseSharedData &= this.TryGetSharedAuthToken(ref __Token);
		LL("useSharedData3: " + __UseSharedData);
		__UseSharedData &= !string.IsNullOrEmpty(__Token);
		LL("useSharedData4: " + __UseSharedData);

		LL("useSharedData final: " + __UseSharedData);

		bool __UseSharedViberData = true;

		string __ViberToken = string.Empty;
		// The Viber token is checked separately from the auth token, so one can come from shared
		// data while the other does not.
		__UseSharedViberData &= this.TryGetSharedViberToken(ref __ViberToken);
		LL("useSharedViberToken1: " + __UseSharedViberData);
		__UseSharedViberData &= !string.IsNullOrEmpty(__ViberToken);
		LL("useSharedViberToken2: " + __UseSharedViberData);

		try
		{
			// The stored login type wins when it exists. The shared type, or the current Guest
			// default, only fills in when nothing is stored. An unparsable stored string lands in
			// the catch below.
			this.m_Type = (AccountType)Enum.Parse(typeof(AccountType), 
				MutualPlayerPrefs.GetLoginType((__UseSharedData ? __Type : this.m_Type).ToString()));
		}
		catch (ArgumentException __Exception)
		{
			Print.Log(__Exception);
			this.m_Type = AccountType.Guest;

			// Resetting the flag stops a shared token from being paired with a type that was
			// rejected.
			__UseSharedData = false;
		}
		// A stored type that RemoteConfig no longer allows also falls back to Guest, and the
		// shared token is then dropped.
		if (!RemoteConfig.AvaibleLoginTypes.Contains(this.m_Type))
		{
			Print.LogError("Incompatible login type: " + this.m_Type);
			this.m_Type = AccountType.Guest;

			__UseSharedData = false;
		}
		
		LL("m_Type final: " + this.m_Type);
		LL("useSharedData for token: " + __UseSharedData);

		// The stored token again takes priority, and the shared token is only the fallback.
		// SetAuthData then writes both the token and the type back to preferences, so the resolved
		// pair is persisted.
		this.m_AuthToken = MutualPlayerPrefs.GetAuthToken(__UseSharedData ? __Token : string.Empty);
        this.SetAuthData(this.m_AuthToken, this.m_Type);

		this.m_ViberToken = PlayerPrefsController.GetString(VIBER_TOKEN_KEY, __UseSharedViberData ? __ViberToken : string.Empty);

		LL("m_AuthToken: " + (string.IsNullOrEmpty(this.m_AuthToken) ? "empty" : "set"));
		LL("m_ViberToken: " + (string.IsNullOrEmpty(this.m_ViberToken) ? "empty" : "set"));

        this.m_Login = MutualPlayerPrefs.GetLogin(string.Empty);

		// The VIP skin flag is read here, before login, while most other settings wait for
		// UpdatePersonalArguments.
		this.m_EnableVIPSkin = PlayerPrefsController.GetInt(ENABLE_VIP_SKIN_KEY, 0) == 1;

	}

    /// <summary>
    /// These keys are shared by every user on the device. The ID-based keys defined below are per
    /// user.
    /// </summary>
    private static readonly string
        BLACKJACK_TUTORIAL_PASSED = "BlackjackTutorialPassed",
        LOGIN_COUNTER_KEY = "LoginCounter",
        ENABLE_BLOCK_CHAT_KEY = "EnableBlockChat",
        MULTIPLAY_TOGGLE_KEY = "MultiPlayToggle",
        ROULETTE_TYPE_CHOOSE_KEY = "RouletteTypeChoose",
        ROULETTE_TABLE_FULL = "FullTableToggle",
        AUTOLOGIN_KEY = "Autologin",
        POKER_TABLE_EMPTY = "POKER_TABLE_EMPTY",
        ENABLE_VIP_SKIN_KEY = "ENABLE_VIP_SKIN_KEY",
        RATEME_MAXAMOUNT_KEY = "RATEME_MAXAMOUNT",
        RATEME_AVAIBLE_KEY = "RATEME_AVAIBLE",
        RATEME_LAST_ASK_DATE = "RATEME_LAST_ASK_DATE",
        RATEME_SHOW_NUM_KEY = "RATEME_SHOW_NUM_KEY",
        POKER_RATEME_MAX_USER_MONEY_KEY = "POKER_RATEME_MAX_USER_MONEY",
        POKER_RATEME_COUNT_KEY = "POKER_RATEME_COUNT",
        BLACKJACK_RATEME_ENABLED_KEY = "BLACKJACK_RATEME_ENABLED",
        BLACKJACK_RATEME_MAX_USER_MONEY_KEY = "BLACKJACK_RATEME_MAX_USER_MONEY",
        LAST_UID_KEY = "LAST_UID",
        LEVEL10_LOGIN_COUNT = "LEVEL10_LOGIN_COUNT",
        RAISE_TUTORIAL_SEEN_KEY = "RAISE_TUTORIAL_SEEN",
        VIBER_TOKEN_KEY = "VIBER_TOKEN_KEY",
        CURRENT_GAME_KEY = "CURRENT_GAME_KEY",
        CASINO_GAME_SELECT_WATCHED_KEY = "CASINO_GAME_SELECT_WATCHED_KEY",
        PRO_LONG_ANIMATION_SEEN_KEY = "PRO_LONG_ANIMATION_SEEN";

    #region Properties
    /// <summary>
    /// Lazy singleton: the first read runs the constructor, which means the first read also
    /// subscribes to the events and resolves the login data.
    /// </summary>
    public static Account instance
	{
		get
		{
			if (Account.m_instance == null)
			{
				Account.m_instance = new Account();
			}

			return Account.m_instance;
		}
	}

	/// <summary>
	/// Per-user keys add ID to a base name. Before Info is set, ID is ulong.MaxValue, so a key read
	/// at that point belongs to that placeholder ID and not to the player.
	/// </summary>
	private string FIRST_LOGIN_KEY { get { return Utility.CombineKey("FirstLoginKey", this.ID.ToString()); } }
	private string STARUP_DATE_KEY { get { return Utility.CombineKey("STARUP_DATE_KEY", this.ID.ToString()); } }
	private string HAS_PURCHASES_KEY { get { return Utility.CombineKey("HAS_PURCHASES_KEY", ID.ToString()); } }
	private string POKER_NOVICE_KEY { get { return Utility.CombineKey("POKER_NOVICE_KEY", ID.ToString()); } }	
	private string ROULETTE_CATEGORY_ID_KEY { get { return Utility.CombineKey("RouletteCategoryID", ID.ToString()); } }
	private string BLACKJACK_CATEGORY_ID_KEY { get { return Utility.CombineKey("BlackjackCategoryID", ID.ToString()); } }
	private string MAX_PLAYED_BJ_CATEGORY_KEY { get { return string.Format("MAX_PLAYED_BLACKJACK_CATEGORY_{0}_ID_KEY", this.ID); } }
	private string MAX_PLAYED_ROULETTE_CATEGORY_KEY { get { return string.Format("MAX_PLAYED_ROULETTE_CATEGORY_{0}_ID_KEY", this.ID); } }
	private string MAX_PLAYED_POKER_CATEGORY_KEY { get { return string.Format("MAX_PLAYED_POKER_CATEGORY_{0}_ID_KEY", this.ID); } }
	

	public static WebPlatform WebPlatform { get; set; }

	public static string WebToken { get; set; }



	public bool CasinoGameSelectWatched
	{
		get
		{
			return this.m_CasinoGameSelectWatched;
		}
		set
		{
			PlayerPrefsController.SetInt(CASINO_GAME_SELECT_WATCHED_KEY, value ? 1 : 0);
			this.m_CasinoGameSelectWatched = value;
		}
	}



	/// <summary>
	/// The setter persists the game as an int and then raises CurrentGameChanged, so listeners can
	/// rely on the value already being saved.
	/// </summary>
	public GameID CurrentGame
	{
		get
		{
			return this.m_CurrentGame;
		}
		set
		{
			PlayerPrefsController.SetInt(CURRENT_GAME_KEY, (int)value);
            this.m_CurrentGame = value;
			if(this.CurrentGameChanged != null)
				this.CurrentGameChanged(value);
		}
	}
	private GameID m_CurrentGame;
	private bool m_CasinoGameSelectWatched;
	public Action<GameID> CurrentGameChanged;



	/// <summary>
	/// Tri-state value: null when the key was never written. A stored 0 means novice and 1 means
	/// not novice. Assigning null writes nothing, so the key stays absent.
	/// </summary>
	public bool? PokerNovice
	{
		get
		{
			if (!PlayerPrefsController.HasKey(POKER_NOVICE_KEY))
				return null;
			else
				return PlayerPrefsController.GetInt(POKER_NOVICE_KEY, 0) == 0;
		}
		set
		{
			if (value != null) PlayerPrefsController.SetInt(POKER_NOVICE_KEY, (bool)value ? 0 : 1);
		}

	}

	/// <summary>
	/// Defaults to true when the key is missing. DoLogin sets it to false at the end of each login.
	/// </summary>
	public bool FirstLogin {
		get
		{
			return PlayerPrefsController.GetInt(FIRST_LOGIN_KEY, 1) == 1;
		}
		set
		{
			PlayerPrefsController.SetInt(FIRST_LOGIN_KEY, value ? 1 : 0);
		}
	}

    /// <summary>
    /// The stored encoding is inverted: 0 means true. A missing key reads as false, even though
    /// GetInt's default would be 0.
    /// </summary>
    public bool HasPurchases
    {
        get
        {
            return PlayerPrefsController.HasKey(HAS_PURCHASES_KEY) && PlayerPrefsController.GetInt(HAS_PURCHASES_KEY, 0) == 0;
        }
        set
        {
            PlayerPrefsController.SetInt(HAS_PURCHASES_KEY, value ? 0 : 1);
        }
    }

	/// <summary>
	/// Money thresholds are stored as strings and parsed with the invariant culture. Any missing or
	/// unparsable value reads as 0.
	/// </summary>
	public double PokerMaxUserMoney
	{
		get
		{
			double __Value;
			if (double.TryParse(PlayerPrefsController.GetString(POKER_RATEME_MAX_USER_MONEY_KEY, 0.0.ToString()), NumberStyles.Any, CultureInfo.InvariantCulture, out __Value))
				return __Value;
			return 0.0;
		}
		set
		{
			PlayerPrefsController.SetString(POKER_RATEME_MAX_USER_MONEY_KEY, value.ToString());
		}
	}

	public bool PokerRateMeEnabled
	{
		get
		{
			// A stored 0 means enabled, so a missing key reads as enabled.
			return PlayerPrefsController.GetInt(POKER_RATEME_COUNT_KEY, 0) == 0;
		}
		set
		{
			PlayerPrefsController.SetInt(POKER_RATEME_COUNT_KEY, value ? 0 : 1);
		}
	}

	public bool RouletteRateMeEnabled {
		get {
			// Here the encoding is the usual one: any non-zero value, or a missing key, means
			// enabled.
			return PlayerPrefsController.GetInt(RATEME_AVAIBLE_KEY, 1) != 0;
		}
		set {
			PlayerPrefsController.SetInt(RATEME_AVAIBLE_KEY, value ? 1 : 0);
		}
	}

	public double RouletteMaxAmount {
		get {
			double __Value;

			return double.TryParse(PlayerPrefsController.GetString(
				RATEME_MAXAMOUNT_KEY, 0.0.ToString()), NumberStyles.Any,
				CultureInfo.InvariantCulture, out __Value) ? __Value : 0.0;
		}
		set {
			PlayerPrefsController.SetString(RATEME_MAXAMOUNT_KEY, value.ToString());
		}
	}

	public bool BlackjackRateMeEnabled {
		get {
			return PlayerPrefsController.GetInt(BLACKJACK_RATEME_ENABLED_KEY, 1) != 0;
		}
		set {
			PlayerPrefsController.SetInt(BLACKJACK_RATEME_ENABLED_KEY, value ? 1 : 0);
		}
	}

	public double BlackjackMaxUserMoney {
		get {
			double __Value;
			if (double.TryParse(PlayerPrefsController.GetString(BLACKJACK_RATEME_MAX_USER_MONEY_KEY, 0.0.ToString()), NumberStyles.Any, CultureInfo.InvariantCulture, out __Value))
				return __Value;
			return 0.0;
		}
		set {
			PlayerPrefsController.SetString(BLACKJACK_RATEME_MAX_USER_MONEY_KEY, value.ToString());
		}
	}

	/// <summary>
	/// A missing or unparsable date falls back to InitTime, 1970-01-01, so a first-time check
	/// treats the last prompt as long ago.
	/// </summary>
	public DateTime RouletteLastRateMeShowTime {
		get {
			var __TimeString = PlayerPrefsController.GetString(RATEME_LAST_ASK_DATE, null);
			DateTime __Time;
			if (__TimeString == null || !DateTime.TryParse(__TimeString,
				CultureInfo.InvariantCulture,
			    DateTimeStyles.AllowWhiteSpaces, out __Time))
				__Time = this.InitTime();
			return __Time;
		}
		set {
			PlayerPrefsController.SetString(RATEME_LAST_ASK_DATE, value.ToString(CultureInfo.InvariantCulture));
		}
	}

	public int RouletteRateMeShowCount {
		get {
			return PlayerPrefsController.GetInt(RATEME_SHOW_NUM_KEY, 0);
		}
		set {
			PlayerPrefsController.SetInt(RATEME_SHOW_NUM_KEY, value);
		}
	}

	/// <summary>
	/// Any parse failure returns the current time instead of throwing. The value is written with
	/// the invariant culture so that it reads back the same way.
	/// </summary>
	public DateTime StartUpDate
	{
		get
		{
			try
			{
				return DateTime.Parse(PlayerPrefsController.GetString(this.STARUP_DATE_KEY, DateTime.Now.ToString()),
					CultureInfo.InvariantCulture);
			}
			catch
            {
				return DateTime.Now;
			}
		}
		set
		{
			PlayerPrefsController.SetString(this.STARUP_DATE_KEY,
				value.ToString(CultureInfo.InvariantCulture));
		}
	}

	/// <summary>
	/// Static and not tied to a user, so the flag is shared by every account on the device.
	/// </summary>
	public static bool AutoLogin
	{
		get { return PlayerPrefsController.GetInt(AUTOLOGIN_KEY, 0) == 1; }
		set { PlayerPrefsController.SetInt(AUTOLOGIN_KEY, value ? 1 : 0); }
	}

	public PushTokenType PushTokenType
	{
		get { return this.m_PushTokenType; }
		set { this.m_PushTokenType = value; }
	}

	public bool UseBonus
	{
		get
		{
			return this.m_UseBonus;
		}
		set
		{
			// Preferences are written only when the value changes. The field is updated either
			// way.
			if (this.m_UseBonus != value)
			{
				MutualPlayerPrefs.SetUseBonus(value ? 1 : 0);
			}

			this.m_UseBonus = value;
		}
	}

	public AccountType LoginType
	{
		get
		{
			return this.m_Type;
		}

		// Private so that the type can only change together with the token, through SetAuthData.
		private set
		{
			MutualPlayerPrefs.SetLoginType(value.ToString());

			this.m_Type = value;
		}
	}

	public PlayerInfo Info { get; set; }

	public double MaxLotteryWin { get; set; }

	/// <summary>
	/// Returns ulong.MaxValue as a placeholder while no player is logged in. The per-user keys
	/// above depend on this.
	/// </summary>
	public ulong ID
	{
		get
		{
			if (this.Info != null)
			{
				return this.Info.ID;
			}

			return ulong.MaxValue;
		}
	}

	public Buyin[] Buyins { get; set; }

	public Dictionary<int, Category> RouletteCategories
	{
		get
		{
			return this.m_DeskCategoriesGroup.RouletteCategories;
		}
	}

	public Dictionary<int, Category> BlackjackCategories
	{
		get
		{
			return this.m_DeskCategoriesGroup.BlackjackCategories;
		}
		set
		{
			this.m_DeskCategoriesGroup.BlackjackCategories = value;
		}
	}

	public DeskType[] PokerDeskTypes
	{
		get
		{
			return this.m_DeskCategoriesGroup.PokerDeskTypes;
		}
	}

	public DeskType[] PokerProDeskTypes
	{
		get
		{
			return this.m_DeskCategoriesGroup.PokerProDeskTypes;
		}
	}

	public MarathonInfo MarathonInfo { get; set; }

	public DeskType CurrentPokerDeskCategory
	{
		get
		{
			// Indices past the end are clamped to the last desk type. With 5 types and ID 7, for
			// example, the result is PokerDeskTypes[4].
			return (this.PokerDeskCategoryID < this.PokerDeskTypes.Length) ? this.PokerDeskTypes[this.PokerDeskCategoryID] : this.PokerDeskTypes[this.PokerDeskTypes.Length - 1];
		}
	}

	public string Login
	{
		get
		{
			return this.m_Login;
		}
		set
		{
			MutualPlayerPrefs.SetLogin(value);
            this.m_Login = value;
		}
	}

	public string Password
	{
		get { return MutualPlayerPrefs.GetPassword(string.Empty); }
	}

	public int LoginCounter
	{
		get { return this.m_LoginCounter; }
		private set
		{
			PlayerPrefsController.SetInt(LOGIN_COUNTER_KEY, value);
			this.m_LoginCounter = value;
		}
	}

	public int LoginCounterAfter10Lvl
	{
		get { return this.m_LoginCounterAfter10Lvl; }
		private set
		{
			PlayerPrefsController.SetInt(LEVEL10_LOGIN_COUNT, value);
			this.m_LoginCounterAfter10Lvl = value;
		}
	}

	public string AuthToken
	{
		get
		{
			return this.m_AuthToken;
		}
		// Storing a non-empty token also clears the old-preferences first-launch marker through
		// MutualPlayerPrefs. An empty token leaves that marker alone.
		private set
		{
			MutualPlayerPrefs.SetAuthToken(value);
            this.m_AuthToken = value;

			if (!string.IsNullOrEmpty(value))
			{
				MutualPlayerPrefs.DeleteFirstLaunchWithOldPrefs();
			}
		}
	}

	public string ViberToken
	{
		get
		{
			return this.m_ViberToken;
		}
		// The field always takes the new value, but null or empty is never written, so the
		// previously stored token stays in preferences.
		set
		{
			this.m_ViberToken = value;
			if (string.IsNullOrEmpty(value))
			{
				return;
			}
			PlayerPrefsController.SetString(Account.VIBER_TOKEN_KEY, value);
		}
	}

	public string Magic
	{
		// Resolved lazily, in this order: the shared value from content providers, then the
		// preference stored for this device (with the shared value as fallback), and finally a
		// freshly generated value. The private setter persists whatever wins.
		get
		{
			if (string.IsNullOrEmpty(this.m_Magic))
			{
				string __Magic = string.Empty;
				this.TryGetSharedMagic(ref __Magic);
				LL("shared magic: " + (string.IsNullOrEmpty(__Magic) ? "empty" : "set"));
				__Magic = PlayerPrefsController.GetString(
					this.MagicNumberPrefsKey
					, __Magic);
				LL("prefs magic: " + (string.IsNullOrEmpty(__Magic) ? "empty" : "set"));
				if (string.IsNullOrEmpty(__Magic))
				{
					__Magic = this.GenerateMagic();
				}

				this.Magic = __Magic;
			}
			return this.m_Magic;
		}

		private set
		{
			// Writes only on change, so a value that was just read from preferences is not written
			// again.
			if (this.m_Magic != value)
			{
				PlayerPrefsController.SetString(this.MagicNumberPrefsKey, value);
			}

			this.m_Magic = value;
		}
	}

	private string MagicNumberPrefsKey
	{
		get
		{
			// The key includes the device's unique identifier, so the value is per device rather
			// than per user.
			return string.Format("MAGIC_NUMBER_FOR_LOGIN_{0}", SystemInfo.deviceUniqueIdentifier);
		}
	}

	public static ulong LastUID
	{
		get
		{
			// The preference is read once per process. A missing or non-numeric value becomes
			// ulong.MaxValue.
			if (!m_LastUID.HasValue)
			{
				var __Value = (ulong)0;
				if (!ulong.TryParse(PlayerPrefsController.GetString(LAST_UID_KEY, string.Empty), out __Value))
					m_LastUID = ulong.MaxValue;
				else 
					m_LastUID = __Value;
			}
			return m_LastUID.Value;
		}
		set
		{
			// Compares with the cached nullable before writing, so setting the same UID again does
			// not touch preferences.
			if (m_LastUID != value)
				PlayerPrefsController.SetString(LAST_UID_KEY, value.ToString());
			m_LastUID = value;
		}
	}

	public bool EnableSpeechKit
	{
		get
		{
			// Reports false whenever speech is unavailable, whatever the stored preference says.
			// The setter still stores the user's choice.
			if (SpeechManager.instance == null || !SpeechManager.instance.IsAvailable())
			{
				return false;
			}

			return this.m_EnableSpeechKit;
		}
		set
		{
			if (this.m_EnableSpeechKit != value)
			{
				MutualPlayerPrefs.SetVREnabled(value ? 1 : 0);
			}

			this.m_EnableSpeechKit = value;
		}
	}

	public bool EnableMultiview
	{
		get
		{
			return AppConfig.SUPPORT_MULTIVIEW && this.m_EnableMultiview;
		}
		set
		{
			// When multiview is unsupported, the value is neither stored nor kept, and the getter
			// keeps returning false.
			if (AppConfig.SUPPORT_MULTIVIEW)
			{
				this.m_EnableMultiview = value;
				MutualPlayerPrefs.SetEnableMultiview(value ? 1 : 0);
			}

			// Runs even when unsupported: if the effective flag is off and a MultiviewManager
			// exists, its lock button is reset.
			if (  !m_EnableMultiview && MultiviewManager.instance.IsNotNULL() )
			{
				MultiviewManager.instance.ResetLockButton();
			}
		}
	}

	public bool EnableVip
	{
		get
		{
			// Reads Info directly, so this depends on a player being logged in.
			return AppConfig.SUPPORT_VIP && this.Info.Vip;
		}
	}

	public bool EnableVipSkin
	{
		get
		{
			return AppConfig.SUPPORT_VIP && this.m_EnableVIPSkin;
		}
		set
		{
			if (AppConfig.SUPPORT_VIP)
			{
				this.m_EnableVIPSkin = value;

				PlayerPrefsController.SetInt(Account.ENABLE_VIP_SKIN_KEY, this.m_EnableVIPSkin ? 1 : 0);
			}
		}
	}

	public bool EnableFriendsOnlineStatuses
	{
		get
		{
			return this.m_EnableFriendsOnlineStatuses;
		}
		set
		{
			MutualPlayerPrefs.SetEnableFriendsOnlineStatuses(value ? 1 : 0);

			this.m_EnableFriendsOnlineStatuses = value;
		}
	}

	public bool BlackjackTutorialPassed
	{
		get
		{
			return this.m_BlackjackTutorialPassed;
		}
		set
		{
			PlayerPrefsController.SetInt(Account.BLACKJACK_TUTORIAL_PASSED, value ? 1 : 0);
			this.m_BlackjackTutorialPassed = value;
		}
	}

	public bool EnableBlockChat
	{
		get
		{
			return this.m_EnableBlockChat;
		}
		set
		{
			PlayerPrefsController.SetInt(Account.ENABLE_BLOCK_CHAT_KEY, value ? 1 : 0);
			this.m_EnableBlockChat = value;
		}
	}

	public bool EnableVibration
	{
		get
		{
			// Returns false on devices without vibration support. The stored choice is kept for
			// other devices.
			return SystemInfo.supportsVibration && this.m_EnableVibration;
		}
		set
		{
			MutualPlayerPrefs.SetEnableVibration(value ? 1 : 0);

			this.m_EnableVibration = value;
		}
	}

	public bool EnableGifts
	{
		get
		{
			return this.m_EnableGifts;
		}
		set
		{
			MutualPlayerPrefs.SetEnableGifts(value ? 1 : 0);

			this.m_EnableGifts = value;
		}
	}

	public bool EnableCardHints
	{
		get
		{
			return this.m_EnableCardHints;
		}
		set
		{
			MutualPlayerPrefs.SetEnableCardHints(value ? 1 : 0);

			this.m_EnableCardHints = value;
		}
	}

	public UILobbyController.GameMode ToggleMultiPlay
	{
		get
		{
			return this.m_MultiPlayToggle;
		}
		set
		{
			PlayerPrefsController.SetString(Account.MULTIPLAY_TOGGLE_KEY, value.ToString());
			this.m_MultiPlayToggle = value;
		}
	}

	public bool GetShowFullTables(GameID _GameID)
	{
		// Only poker and roulette keep this setting. Every other game reads false.
		switch (_GameID)
		{
			case GameID.POKER:
				return this.m_ShowPokerFullTables;
			case GameID.ROULETTE:
				return this.m_ShowRouletteFullTables;
		}
		return false;
	}

	public void SetShowFullTables(GameID _GameID, bool _Value)
	{
		switch (_GameID)
		{
			case GameID.POKER:
				// Poker writes through MutualPlayerPrefs and roulette through
				// PlayerPrefsController, which matches how each is read back in
				// UpdatePersonalArguments.
				MutualPlayerPrefs.SetPokerTableFull(_Value ? 1 : 0);
				m_ShowPokerFullTables = _Value;
				break;
			case GameID.ROULETTE:
				PlayerPrefsController.SetInt(ROULETTE_TABLE_FULL, _Value ? 1 : 0);
				m_ShowRouletteFullTables = _Value;
				break;
		}
	}

	public string GetDeskBetsStringByCategoryID(GameID _GameID, int _CategoryID)
	{
		return this.m_DeskCategoriesGroup.GetBetsStringByCategoryID(_GameID, _CategoryID);
	}

	public string GetDeskBetsStringByBuyIn(GameID _GameID, Buyin _BuyIn)
	{
		// Maps the buy-in to its category ID first, then reuses the lookup by category ID.
		int __CategoryID = this.m_DeskCategoriesGroup.GetCategoryIDByBuyIn(_GameID, _BuyIn);

		return this.GetDeskBetsStringByCategoryID(_GameID, __CategoryID);
	}

	public int GetMaxAvailableDeskCategoryID(GameID _GameID, double _Amount)
	{
		return this.m_DeskCategoriesGroup.GetMaxAvailableForAmount(_GameID, _Amount);
	}

	public bool ShowEmptyTables
	{
		get
		{
			// With VIP support on, empty tables are always shown and the setter returns early, so
			// nothing is stored.
			if (AppConfig.SUPPORT_VIP)
				return true;
			return this.m_ShowEmptyTables;
		}
		set
		{
			if(AppConfig.SUPPORT_VIP)
				return;
			PlayerPrefsController.SetInt(POKER_TABLE_EMPTY, value ? 1 : 0);
			m_ShowEmptyTables = value;
		}
	}


	public RouletteType RouletteTypeChoose
	{
		get
		{
			return this.m_RouletteTypeChoose;
		}
		set
		{
			PlayerPrefsController.SetString(
				Account.ROULETTE_TYPE_CHOOSE_KEY, value.ToString());
			this.m_RouletteTypeChoose = value;
		}
	}
	


	/// <summary>
	/// Games other than poker, roulette and blackjack report category 0.
	/// </summary>
	public int GetDeskCategoryID(GameID _GameID)
	{
		switch (_GameID)
		{
			case GameID.POKER:
				return this.PokerDeskCategoryID;
			case GameID.ROULETTE:
				return this.RouletteCategoryID;
			case GameID.BLACKJACK:
				return this.BlackjackCategoryID;
		}
		return 0;
	}

	public void SetDeskCategoryID(GameID _GameID, int _CategoryID)
	{
		switch (_GameID)
		{
			case GameID.POKER:
				this.PokerDeskCategoryID = _CategoryID;
				break;
			case GameID.ROULETTE:
				this.RouletteCategoryID = _CategoryID;
				break;
			case GameID.BLACKJACK:
				this.BlackjackCategoryID = _CategoryID;
				break;
		}
	}

	public PokerTableSeats PokerTableSeats
	{
		get
		{
			return this.m_PokerTableSeats;
		}
		set
		{
			MutualPlayerPrefs.SetPokerTableSeats((int)value);
			m_PokerTableSeats = value;
		}
	}

	public PokerTableSpeed PokerTableSpeed
	{
		get
		{
			return this.m_PokerTableSpeed;
		}
		set
		{
			MutualPlayerPrefs.SetPokerTableSpeed((int)value);
			m_PokerTableSpeed = value;
		}
	}

	public PokerTableVIP PokerTableVIP
	{
		get
		{
			return this.m_PokerTableVIP;
		}
		private set
		{
			MutualPlayerPrefs.SetPokerTableVIP((int)value);
			m_PokerTableVIP = value;
		}
	}

	public bool TrySetPokerTableVIP(PokerTableVIP _Value)
	{
		// Hiding VIP tables is always allowed. Any other choice is accepted only when EnableVip is
		// true, and otherwise nothing is stored and false is returned.
		if (_Value == PokerTableVIP.DoNotShowVIP || this.EnableVip)
		{
			PokerTableVIP = _Value;
			return true;
		}

		return false;
	}

	public PokerTableDifficulty PokerTableDifficulty
	{
		get
		{
			return this.m_PokerTableDifficulty;
		}
		set
		{
			MutualPlayerPrefs.SetPokerTableDifficulty((int)value);
			this.m_PokerTableDifficulty = value;
		}
	}

	public int GetMaxPlayedDeskCategoryID(GameID _GameID)
	{
		switch (_GameID)
		{
			case GameID.POKER:
				return this.MaxPlayedPokerDeskCategoryID;
			case GameID.ROULETTE:
				return this.MaxPlayedRouletteCategoryID;
			case GameID.BLACKJACK:
				return this.MaxPlayedBlackjackCategoryID;
			default:
				return 0;
		}
	}

	/// <summary>
	/// A category counts as new relative to the highest category this user has played.
	/// DeskCategoriesGroup makes that decision.
	/// </summary>
	public bool IsCategoryNew(GameID _GameID, int _Category)
	{
		var _MaxPlayedCategoryID = GetMaxPlayedDeskCategoryID(_GameID);
		return this.m_DeskCategoriesGroup.IsCategoryNew(
			_GameID, _MaxPlayedCategoryID, _Category);
	}

	public void SetMaxPlayedDeskCategoryID(GameID _GameID, Buyin _BuyIn)
	{		
		// INVALID is rejected here, before the buy-in lookup runs.
		if (_GameID == GameID.INVALID)
		{
			return;
		}

		// Routes through the singleton instance instead of this, after turning the buy-in into a
		// category ID.
		Account.instance.SetMaxPlayedDeskCategoryID(_GameID, this.m_DeskCategoriesGroup.GetCategoryIDByBuyIn(_GameID, _BuyIn));
	}

	public void SetMaxPlayedDeskCategoryID(GameID _GameID, int _CategoryID)
	{
		Print.Log(string.Format("[Account] -> SetMaxPlayedDeskCategorID _GameID = {0}, CategoryID = {1}", _GameID, _CategoryID));
		switch (_GameID)
		{
			case GameID.POKER:
				this.MaxPlayedPokerDeskCategoryID = _CategoryID;
				break;
			case GameID.ROULETTE:
				this.MaxPlayedRouletteCategoryID = _CategoryID;
				break;
			case GameID.BLACKJACK:
				this.MaxPlayedBlackjackCategoryID = _CategoryID;
				break;
		}
	}

	/// <summary>
	/// The max-played setters only ever raise the value. With 3 stored, setting 2 is ignored, while
	/// setting 5 stores and caches 5.
	/// </summary>
	private int MaxPlayedBlackjackCategoryID
	{
		get
		{
			return this.m_MaxPlayedBlackjackCategoryID;
		}
		set
		{
			if (value > this.m_MaxPlayedBlackjackCategoryID)
			{
				PlayerPrefsController.SetInt(MAX_PLAYED_BJ_CATEGORY_KEY, value);
				this.m_MaxPlayedBlackjackCategoryID = value;
			}
		}
	}

	private int MaxPlayedRouletteCategoryID
	{
		get
		{
			return this.m_MaxPlayedRouletteDeskCategoryID;
		}
		set
		{
			if (value > this.m_MaxPlayedRouletteDeskCategoryID)
			{
				PlayerPrefsController.SetInt(MAX_PLAYED_ROULETTE_CATEGORY_KEY, value);
                m_MaxPlayedRouletteDeskCategoryID = value;
			}
		}
	}

	private int MaxPlayedPokerDeskCategoryID
	{
		get
		{
			return m_MaxPlayedPokerDeskCategoryID;
		}
		set
		{
			if (value > m_MaxPlayedPokerDeskCategoryID)
			{
				PlayerPrefsController.SetInt(MAX_PLAYED_POKER_CATEGORY_KEY, value);
				this.m_MaxPlayedPokerDeskCategoryID = value;
			}
		}
	}

	public EnableNotificaitonInfo EnableNotificaitonInfo
	{
		get
		{
			return this.m_EnableNotificationInfo;
		}
	}

	public SocialLoginRewardInfo SocialLoginRewardInfo
	{
		get
		{
			return this.m_SocialLoginRewardInfo;
		}
	}

	public double LotteryPrize { get; set; }

	public double FBBonus { get; set; }

	public bool HasFbRegBonus { get; set; }

	/// <summary>
	/// Created on first access as a GameObject that survives scene loads. DoLogout destroys it, and
	/// the next access builds a new one.
	/// </summary>
	public UINodeObserver DialogHolder
	{
		get
		{
			if (m_DialogHolder == null)
			{
                GameObject __Obj = new GameObject("DialogHolder");
				UnityEngine.Object.DontDestroyOnLoad(__Obj);

				m_DialogHolder = __Obj.AddComponent<UINodeObserver>();
			}

			return m_DialogHolder;
		}
	}

	public AccountStatus Status
	{
		get { return this.m_Status; }
		set { this.m_Status = value; }
	}

	private int BlackjackCategoryID
	{
		get
		{
			return this.m_BlackjackCategoryID;
		}
		set
		{
			PlayerPrefsController.SetInt(BLACKJACK_CATEGORY_ID_KEY, value);
			this.m_BlackjackCategoryID = value;
		}
	}

	private int RouletteCategoryID
	{
		get
		{
			return this.m_RouletteCategoryID;
		}
		set
		{
			PlayerPrefsController.SetInt(ROULETTE_CATEGORY_ID_KEY, value);
			this.m_RouletteCategoryID = value;
		}
	}

	private int PokerDeskCategoryID
	{
		get
		{
			return this.m_PokerDeskCategory;
		}
		set
		{
			MutualPlayerPrefs.SetPokerDeskCategory(value);
			this.m_PokerDeskCategory = value;
		}
	}

	public bool RaiseTutorialSeen
	{
		get
		{
			return this.m_RaiseTutorialSeen;
		}
		set
		{
			PlayerPrefsController.SetInt(RAISE_TUTORIAL_SEEN_KEY, 1);
			this.m_RaiseTutorialSeen = value;
		}
	}

	public bool ProLongAnimationSeen
	{
		get
		{
			return this.m_ProLongAnimationSeen;
		}
		set
		{
			PlayerPrefsController.SetInt(PRO_LONG_ANIMATION_SEEN_KEY, 1);
			this.m_ProLongAnimationSeen = value;
		}
	}

	#endregion

	#region Handlers

	private void EventSink_StatsUpdated(StatsUpdatedEventArgs _Args)
	{
		if (this.Info != null)
		{
			// Each handler only updates Info while a player is logged in.
			this.Info.UpdateStats(_Args.Stats);
		}
	}

	private void EventSink_BalanceUpdate(BalanceUpdateEventsArgs _Args)
	{
		if (this.Info != null)
		{
			this.Info.Amount = _Args.Amount;
			this.Info.RealAmount = _Args.FreeAmount;
			// The offers system is told the new amount right after the balance changes.
			OffersManager.SetUserAmount(this.Info);
		}
	}

	private void EventSink_ProfileUpdate(ProfileUpdateEventsArgs _Args)
	{
		// Only profile updates for the logged-in player's own ID are applied.
		if (this.Info != null && _Args.Profile.ID == this.Info.ID)
		{
			Print.Log("EventSink_ProfileUpdate");

			// Fixes ppl losing previosly stored liked message.
			bool __Liked = this.Info.IsLocate;
			// Both values are captured before CopyFrom overwrites them, because the checks below
			// compare old and new state.
			bool __PreviousVip = this.Info.Vip;

				this.Info.CopyFrom(_Args.Profile);
			OffersManager.SetUserAmount(this.Info);

			// The earlier IsLocate flag is restored when the new profile has no location.
			if (__Liked && string.IsNullOrEmpty(this.Info.Location))
			{
				this.Info.IsLocate = true;
			}

			// A change in VIP status syncs the VIP skin flag and restarts the app.
			if (__PreviousVip != this.Info.Vip)
			{
				EnableVipSkin = this.Info.Vip;
				GameManager.instance.RestartApp();
			}
		}
	}

	private void EventSink_LevelEarned(LevelEarnedEventArgs _Args)
	{
		if (this.Info == null)
		{
			return;
		}

		this.Info.Level = _Args.Level;

		AppMeasuring.LevelEarned(_Args.ID, _Args.Level);
	}

	private void EventSink_AchievementGot(AchievementGotEventArgs _Args)
	{
		if (this.Info == null)
		{
			return;
		}

		// Unachieved and already claimed achievements are skipped.
		if( !_Args.Achievement.Achieved || _Args.Achievement.Claimed)
		{
			// dont log claimed and unachieved 
			return;
		}

		// Only these three achievement IDs produce an analytics event, named "achievement_"
		// followed by the ID.
		if (_Args.Achievement.ID == (int)AchievementID.PROFILE_PICUTRE ||
			_Args.Achievement.ID == (int)AchievementID.JOIN_ROULETTE_SOCIAL_COMMUNITY ||
			_Args.Achievement.ID == (int)AchievementID.USE_SHARE
			)
				AppMeasuring.LogEvent(this.Info.ID, "achievement_" + _Args.Achievement.ID);
	}

	#endregion Handlers

	#region Methods


	/// <summary>
	/// Runs the same four checks as the constructor. Unlike the constructor, a passing result here
	/// overrides the stored login data outright and turns on AutoLogin.
	/// </summary>
	public void TryToUseSharedLoginData()
	{
		var __UseSharedData = true;

		AccountType __Type = m_Type;

		string __Token = string.Empty;

		__UseSharedData &= this.TryGetSharedLoginType(ref __Type);
		LL("useSharedData1: " + __UseSharedData);
		__UseSharedData &= RemoteConfig.AvaibleLoginTypes.Contains(__Type);
		LL("useSharedData2: " + __UseSharedData);
		__UseSharedData &= this.TryGetSharedAuthToken(ref __Token);
		LL("useSharedData3: " + __UseSharedData);
		__UseSharedData &= !string.IsNullOrEmpty(__Token);
		LL("useSharedData4: " + __UseSharedData);

		if (__UseSharedData)
		{
			Account.AutoLogin = true;
			this.SetAuthData(__Token, __Type);
		}

		bool __UseSharedViberData = true;

		string __ViberToken = string.Empty;
		__UseSharedViberData &= this.TryGetSharedViberToken(ref __ViberToken);
		LL("useSharedViberToken1: " + __UseSharedViberData);
		__UseSharedViberData &= !string.IsNullOrEmpty(__ViberToken);
		LL("useSharedViberToken2: " + __UseSharedViberData);

		// The stored Viber token still wins. The shared one only fills in when nothing is stored.
		this.m_ViberToken = PlayerPrefsController.GetString(VIBER_TOKEN_KEY, __UseSharedViberData ? __ViberToken : string.Empty);
	}

	/// <summary>
	/// The token is set before the type. Both setters persist their values.
	/// </summary>
	public void SetAuthData(string _Token, AccountType _Type)
	{
		this.AuthToken = _Token;

		this.LoginType = _Type;
	}
	public void DoLogin(ResponseArgs _Response)
	{

		Print.Log(string.Format("Logged player with ID={0} to server ID={1}", _Response.Player.ID, _Response.ServerID));
		GameClient.instance.ConnectedServerID = _Response.ServerID;
		// The comparison runs before LastUID is updated, so device tracking info is sent only when
		// a different player logs in on this device.
		if (Account.LastUID != _Response.Player.ID)
			GameManager.instance.SendDeviceTrackInfo();
		Account.LastUID = _Response.Player.ID;
		if (!string.IsNullOrEmpty(AppConfig.HOCKEY_APP_ID))
			HockeyAppWrapper.setUserID(Account.LastUID.ToString());
		// The desk category group is rebuilt from the response, replacing whatever DoLogout reset.
		m_DeskCategoriesGroup = new DeskCategoriesGroup(
			_Response.RouletteCategories, _Response.BlackjackCategories,
		    _Response.DeskTypes, _Response.ProDeskTypes);
		this.Info = _Response.Player;
		this.LotteryPrize = _Response.Lottery;
		this.FBBonus = _Response.FBBonus;
		this.HasFbRegBonus = _Response.HasFbRegBonus;
		// Goes through the AuthToken setter, so the server's token is persisted and replaces any
		// shared token.
		this.AuthToken = _Response.AuthToken;
		this.m_Games = _Response.Games;
		Account.LastUID = _Response.Player.ID;
		this.MaxLotteryWin = _Response.MaxLotteryWin ;
		this.MarathonInfo = _Response.MarathonInfo;
		this.ABTest = _Response.ABTest;
		// Only the Roulette login type stores the server's login name.
		if (this.LoginType == AccountType.Roulette)
			this.Login = _Response.Player.Login;
		// When novice status was never recorded, a player who already has poker games is marked as
		// not a novice. Players with no poker games stay undecided.
		if (this.PokerNovice == null)
		{
			PlayerStats __RouletteStats = this.Info.GetStatsByGameID(GameID.POKER);
			
			if (__RouletteStats != null && __RouletteStats.Games > 0)
				this.PokerNovice = false;
		}
		// Players without VIP status are forced to hide VIP tables.
		if (!_Response.Player.Vip)
			this.PokerTableVIP = PokerTableVIP.DoNotShowVIP;
		EventManager.instance.Initialize(true);
		AdvertisingManager.instance.ClearAds();
		var __FLSSM = SocialManager.Instance as FriendListProviderSocialManager;
		if (__FLSSM != null)
			__FLSSM.LoadInvitedFriendsCache();
		ShopManager.instance.Init(_Response.ShopGroups, _Response.SellCoeff);
		CollectionManager.instance.Init(_Response.Collections);
		AchievementManager.instance.Init(_Response.AchievementGroups);
        CupManager.instance.Init(_Response.Cups, _Response.Pedestals);        
        TournamentManager.instance.Init(_Response.SitnGoTournamentDeskTypes, _Response.ShootoutTournamentDeskTypes, _Response.WeeklyTournaments);

		GameManager.instance.CreateConnector();
		FriendManager.instance.Initialize();

		if (PaymentManager.instance != null)
			PaymentManager.instance.Initialize();
		// The remote config reload is told whether this is a guest login.
		RemoteConfig.Load(LoginType ==AccountType.Guest);
		if(m_EnableNotificationInfo.CanRequestTokenAfterLogin)
			RemoteNotificationManager.StartRemoteNotifications();
		// New or newly linked accounts are forwarded to the social manager, which OnAccountCreated
		// does only for a matching login type.
		if (_Response.AccountCreated || _Response.AccountLinked)
			this.OnAccountCreated(_Response);
		
		ExternalApp.ShareLoginData();
		// Raises the stored roulette maximum to the current balance when the balance is higher.
		this.TryChangeRouletteMaxAmount(Info.Amount);

		Account.AutoLogin = true;
		// This is true only on this user's first login. FirstLogin is cleared at the end of this
		// method, so everything in between still sees true.
		if (this.FirstLogin)
		{
            this.StartUpDate = DateTime.Now;
			UIPlayNowTutorial.NeedToShow = this.Info.Level <= 3;
		}

		if (!RemoteConfig.MATDisabled && this.Info != null)
			MobileAppTracker.login(this.Info.ID);
		
		StatisticManager.LogTimeDiff();
		StatisticManager.LogDiffData();
        if (RemoteConfig.LogInstalledApps)
            StatisticManager.LogInstalledApps();
		StatisticManager.LogConnectionStart();

		OffersManager.SetUserID(this.ID);
		OffersManager.SetUserAmount(this.Info);
        // Per-user settings are loaded here, after Info is set. The per-user keys need the real
        // ID, and several settings depend on Info.Level or Info.Amount.
        this.UpdatePersonalArguments();

		if (_Response.Player != null && AppConfig.SUPPORT_VIP)
		{
            // A VIP skin left enabled for a player who is no longer VIP is switched off, and the
            // UI atlases are rebuilt.
            if (this.EnableVipSkin && !_Response.Player.Vip)
				{
					this.EnableVipSkin = false;
					UIRuntimeAtlas.DefragmentateAtlases(true);
				}

		}
		DailyQuestManager.Init(_Response.Quests);
	    UIMultiviewTutorial.Restore();
		// Until the pro animation has been seen, the poker category jumps to the first pro desk
		// the real balance can afford. For example, with desks [regular, regular, pro min 1000,
		// pro min 500] and a balance of 800, index 3 is chosen.
		if (!ProLongAnimationSeen)
		{
			var __RealBalance = this.Info != null ? (long)this.Info.RealAmount : 0;
			var __CurrentCategoryID = 0;
			foreach (var desk in instance.PokerDeskTypes)
			{
				if (desk.IsPro && desk.MinBalance <= __RealBalance)
				{
					this.SetDeskCategoryID(GameID.POKER, __CurrentCategoryID);
					break;
				}
				__CurrentCategoryID++;
			}
		}
        this.SocialLoginRewardInfo.Init();
		MetricsManager.instance.Send(MetricsEventType.LOGIN, new Dictionary<string,string>() {{ "uid", Account.LastUID.ToString() }});
		Print.Log("Account: " + this.Info.ToString());
		if (SocialManager.Instance != null)
		{
			var __ViberManager = SocialManager.Instance as ViberSocialManager;
			if (__ViberManager != null)
				__ViberManager.OnLogin(_Response);
		}

		// Cleared last, so that every first-login branch above runs on this login.
		this.FirstLogin = false;
	}

	public void DoLogout(bool _Quit = false)
	{
		// Teardown mirrors DoLogin. Each manager is shut down only if it exists.
		Print.Log("Logout player with ID=" + this.ID);
		
		StatisticManager.LogConnectionStop();
		EventManager.instance.ClearEventQueue();

		if (this.m_DialogHolder != null)
			UnityEngine.Object.DestroyImmediate(this.m_DialogHolder.gameObject);

		// The social session is logged out only when the social manager handles the current login
		// type.
		if( SocialManager.Instance != null && LoginType == SocialManager.Instance.AccountType)
			SocialManager.Instance.Logout(_Quit);
		RemoteNotificationManager.StopRemoteNotifications();

		if (FriendManager.instance != null)
			FriendManager.instance.Unitialize();

		if (PaymentManager.instance != null)
			PaymentManager.instance.Uninitialize();

		if (OffersManager.instance != null)
			OffersManager.instance.Uninitialize();

		if (ComplaintManager.instance != null)
			ComplaintManager.instance.Uninitialize();

		if (CollectionManager.instance != null)
			CollectionManager.instance.Uninitialize();

		if (TournamentManager.instance != null)
			TournamentManager.instance.Unitialize();

		MultiviewManager.instance.ResetLockButton();

		// The FB bonus is reset for Roulette and Facebook logins. Guest and other types keep it.
		switch (this.LoginType)
		{
			case AccountType.Guest: break;
			case AccountType.Roulette:
			case AccountType.Facebook:

				FBBonus = 0;
				break;
		}
        if(Connector.instance != null)
		    GameObject.DestroyImmediate(Connector.instance.gameObject);
		// Clearing Info makes ID return ulong.MaxValue again, and the event handlers stop applying
		// updates.
		this.Info = null;
		this.ABTest = ABTest.Default;

		this.m_DeskCategoriesGroup.Reset();

		// On quit, LastUID is set to 0, so the next DoLogin with a real ID sees a different player
		// and sends device tracking info.
		if (_Quit)
			Account.LastUID = 0;
		if(SocialManager.Instance != null)
		{
			var __VerberManager = SocialManager.Instance as ViberSocialManager;
			if(__VerberManager != null)
				__VerberManager.OnLogout();
		}
	}

	public IEnumerable<GameInfo> GetGames(Func<GameInfo, bool> _Select, Func<GameInfo, long> _Order)
	{
		
		// Returns null before any login has supplied games. The filter and the descending order
		// are each skipped when their delegate is null.
		if (this.m_Games == null)
		{
			return null;
		}
		var __SelectedGames = _Select != null ? this.m_Games.Where(_Select) : this.m_Games;

		return _Order != null ? __SelectedGames.OrderByDescending(_Order) : __SelectedGames;
	}

	/// <summary>
	/// Uses the first matching entry. A game missing from the list counts as disabled.
	/// </summary>
	public bool IsGameEnabled(GameID _ID, bool _AsApp)
	{
		foreach (GameInfo __GameInfo in this.m_Games)
		{
			if (__GameInfo.ID == _ID)
			{
				return __GameInfo.IsEnabled(_AsApp);
			}
		}

		return false;
	}

	public string GetTitleByGameID(GameID _ID)
	{
        GameInfo __GameInfo = GetInfoByGameID(_ID);
		return (__GameInfo != null) ? __GameInfo.Title : string.Empty;
	}

	public GameInfo GetInfoByGameID(GameID _ID)
	{
		foreach (GameInfo __GameInfo in this.m_Games)
		{
			if (__GameInfo.ID == _ID)
			{
				return __GameInfo;
			}
		}

		return null;
	}

	/// <summary>
	/// Names are compared case-insensitively by lowering both sides with the invariant culture.
	/// </summary>
	public GameInfo GetInfoByGameName(string _Name)
	{
		foreach (GameInfo __GameInfo in this.m_Games)
		{
			if (__GameInfo.Name.ToLowerInvariant() == _Name.ToLowerInvariant())
			{
				return __GameInfo;
			}
		}
		return null;
	}

	public void IncreaseLoginCounter()
	{
		// Both counters stop at int.MaxValue instead of wrapping around.
		if (this.m_LoginCounter < int.MaxValue)
		{
			this.LoginCounter = this.m_LoginCounter + 1;
		}

		// The second counter advances only once the logged-in player has reached level 10.
		if (this.Info != null && this.Info.Level >= 10 && this.m_LoginCounterAfter10Lvl < int.MaxValue)
		{
			this.LoginCounterAfter10Lvl = this.m_LoginCounterAfter10Lvl + 1;
		}
		this.SocialLoginRewardInfo.IncreaseLoginCounter();
	}

	#endregion Methods

	public void TryChangeRouletteMaxAmount(double _NewValue)
	{
		// The stored maximum only grows. With 500 stored, 300 is ignored and 800 replaces it.
		if (_NewValue <= this.RouletteMaxAmount)
			return;
		this.RouletteMaxAmount = _NewValue;
	}


	private void LL(string _L)
	{
		Print.Log("[LL] " + _L);
	}

	private bool TryGetSharedAuthToken(ref string _Token)
	{
		LL("TryGetSharedAuthToken");
		try
		{
			// Every Try* helper passes the URI of each configured content provider to HWUtils. Any
			// exception makes the helper return false and leaves the ref argument unchanged.
			var __Arr = new string[AppConfig.AVAILABLE_CONTENT_PROVIDERS.Length];
			for (var i = 0; i < AppConfig.AVAILABLE_CONTENT_PROVIDERS.Length; ++i)
				__Arr[i] = AppConfig.AVAILABLE_CONTENT_PROVIDERS[i].Uri;
			_Token = HWUtils.getLastLoginToken(__Arr);
			// Success here only means the call did not throw. The token may still be empty, which
			// is why callers check that separately.
			return true;
		}
		catch (Exception __Exception)
		{
			Print.Log("TryGetSharedAuthToken exception: " + __Exception.Message);
		}

		LL("try failed");

		return false;
	}

	private bool TryGetSharedViberToken(ref string _Token)
	{
		LL("TryGetSharedViberToke");
		try
		{
			var __Arr = new string[AppConfig.AVAILABLE_CONTENT_PROVIDERS.Length];
			for (var i = 0; i < AppConfig.AVAILABLE_CONTENT_PROVIDERS.Length; ++i)
				__Arr[i] = AppConfig.AVAILABLE_CONTENT_PROVIDERS[i].Uri;
			_Token = HWUtils.getLastViberToken(__Arr);
			return true;
		}
		catch (Exception __Exception)
		{
			Print.Log("TryGetSharedAuthToken exception: " + __Exception.Message);
		}

		LL("try failed");

		return false;
	}

	private bool TryGetSharedLoginType(ref AccountType _AccountType)
	{
		LL("TryGetSharedLoginType");
		try
		{
			var __Arr = new string[AppConfig.AVAILABLE_CONTENT_PROVIDERS.Length];
			for (var i = 0; i < AppConfig.AVAILABLE_CONTENT_PROVIDERS.Length; ++i)
				__Arr[i] = AppConfig.AVAILABLE_CONTENT_PROVIDERS[i].Uri;
			// The shared type string is matched in lower case. An unrecognised value, or facebook
			// without Facebook support, breaks out and returns false.
			switch (HWUtils.getLastLoginType(__Arr).ToLowerInvariant())
			{
				case "facebook":
					if (AppConfig.SUPPORT_FACEBOOK)
					{
						_AccountType = AccountType.Facebook;
						return true;
					}
					break;
				case "guest":
					{
						_AccountType = AccountType.Guest;
						return true;
					}
				case "normal":
					{
						_AccountType = AccountType.Roulette;
						return true;
					}
				case "odnoklassniki":
					{
						_AccountType = AccountType.Odnoklassniki;
						return true;
					}
				case "viber":
					{
						_AccountType = AccountType.Viber;
						return true;
					}

			}
		}
		catch (Exception __Exception)
		{
			Print.Log("GetSharedLoginType exception: " + __Exception.Message);
		}

		LL("try failed");

		return false;
	}

	/// <summary>
	/// Returns nothing, so the Magic getter tells success and failure apart only by whether the
	/// string came back empty.
	/// </summary>
	private void TryGetSharedMagic(ref string _Magic)
	{
		LL("TryGetSharedMagic");
		try
		{
			var __Arr = new string[AppConfig.AVAILABLE_CONTENT_PROVIDERS.Length];
			for (var i = 0; i < AppConfig.AVAILABLE_CONTENT_PROVIDERS.Length; ++i)
				__Arr[i] = AppConfig.AVAILABLE_CONTENT_PROVIDERS[i].Uri;
			_Magic = HWUtils.getLastMagic(__Arr);
		}
		catch (Exception __Exception)
		{
			Print.Log("TryGetSharedAuthToken exception: " + __Exception.Message);
		}

		LL("try failed");
	}

	void OnAccountCreated(ResponseArgs _Response)
	{
		// Forwards only when the social manager handles the current login type.
		if (SocialManager.Instance.AccountType == this.LoginType)
		{
			SocialManager.Instance.OnCreateAccount(_Response);
		}
	}

	private double GetSeconds(DateTime _DateTime)
	{
		// Seconds elapsed since InitTime, 1970-01-01.
		return (_DateTime - this.InitTime()).TotalSeconds;
	}

	private DateTime InitTime()
	{
		return new DateTime(1970, 1, 1);
	}
	private void UpdatePersonalArguments()
	{
		// The raise tutorial also counts as seen for players above level 3, even if the key was
		// never written.
		this.m_RaiseTutorialSeen = PlayerPrefsController.HasKey(RAISE_TUTORIAL_SEEN_KEY) || this.Info.Level > 3;
		m_ProLongAnimationSeen = PlayerPrefsController.HasKey(PRO_LONG_ANIMATION_SEEN_KEY);
		// Each setting falls back to the value already in memory, which is the field default on
		// the first login, when its key is missing.
		this.m_LoginCounter = PlayerPrefsController.GetInt(LOGIN_COUNTER_KEY, this.m_LoginCounter);
		this.m_LoginCounterAfter10Lvl = PlayerPrefsController.GetInt(LEVEL10_LOGIN_COUNT, this.m_LoginCounterAfter10Lvl);
		this.m_EnableSpeechKit = MutualPlayerPrefs.GetVREnabled(this.m_EnableSpeechKit ? 1 : 0) == 1;
		// Multiview is on only when the stored flag is 1 and the player has reached the
		// remote-config level restriction.
		this.m_EnableMultiview =
			MutualPlayerPrefs.GetEnableMultiview(AppConfig.MULTIVIEW_DEFAULT_STATE ? 1 : 0) == 1
			&& Info != null
			   && Info.Level >= RemoteConfig.MultiscreenLevelRestriction;
        this.m_EnableFriendsOnlineStatuses = MutualPlayerPrefs.GetEnableFriendsOnlineStatuses(this.m_EnableFriendsOnlineStatuses ? 1 : 0) == 1;
        this.m_EnableGifts = MutualPlayerPrefs.GetEnableGifts(this.m_EnableGifts ? 1 : 0) == 1;
        this.m_EnableVibration = MutualPlayerPrefs.GetEnableVibration(this.m_EnableVibration ? 1 : 0) == 1;
		this.m_BlackjackTutorialPassed = PlayerPrefsController.GetInt(Account.BLACKJACK_TUTORIAL_PASSED, this.m_BlackjackTutorialPassed ? 1 : 0) == 1;
		this.m_EnableBlockChat = PlayerPrefsController.GetInt(Account.ENABLE_BLOCK_CHAT_KEY, this.m_EnableBlockChat ? 1 : 0) == 1;
		this.m_EnableCardHints = MutualPlayerPrefs.GetEnableCardHints(this.m_EnableCardHints ? 1 : 0) == 1;
		// Enum names are stored as strings, so a renamed enum member makes Enum.Parse throw here.
		this.m_MultiPlayToggle = (UILobbyController.GameMode)Enum.Parse( typeof( UILobbyController.GameMode), PlayerPrefsController.GetString(Account.MULTIPLAY_TOGGLE_KEY, this.m_MultiPlayToggle.ToString()));
		this.m_RouletteTypeChoose = (RouletteType)Enum.Parse(typeof(RouletteType), PlayerPrefsController.GetString(ROULETTE_TYPE_CHOOSE_KEY, this.m_RouletteTypeChoose.ToString()));
		this.m_RouletteCategoryID = PlayerPrefsController.GetInt(ROULETTE_CATEGORY_ID_KEY, Category.INVALID_ID);
		this.m_BlackjackCategoryID = PlayerPrefsController.GetInt(BLACKJACK_CATEGORY_ID_KEY, Category.INVALID_ID);
        this.m_MaxPlayedBlackjackCategoryID = PlayerPrefsController.GetInt(this.MAX_PLAYED_BJ_CATEGORY_KEY, Category.INVALID_ID);
        this.m_MaxPlayedRouletteDeskCategoryID = PlayerPrefsController.GetInt(this.MAX_PLAYED_ROULETTE_CATEGORY_KEY, Category.INVALID_ID);
		this.m_MaxPlayedPokerDeskCategoryID = PlayerPrefsController.GetInt(this.MAX_PLAYED_POKER_CATEGORY_KEY, 0);

		// For each configured game, the max-played category is raised to the highest category the
		// current balance affords. The setters ignore values lower than what is stored.
		foreach (var gameid in AppConfig.GAMES_ID)
		{
			this.SetMaxPlayedDeskCategoryID(gameid, this.GetMaxAvailableDeskCategoryID(gameid, Info.Amount));
		}


		m_ShowPokerFullTables = MutualPlayerPrefs.GetPokerTableFull(this.m_ShowPokerFullTables ? 1 : 0) == 1;
		m_ShowRouletteFullTables = PlayerPrefsController.GetInt(ROULETTE_TABLE_FULL , m_ShowRouletteFullTables ? 1 : 0) == 1;
		this.m_ShowEmptyTables = PlayerPrefsController.GetInt(POKER_TABLE_EMPTY, this.m_ShowEmptyTables ? 1 : 0) == 1;
		this.m_UseBonus = MutualPlayerPrefs.GetUseBonus(this.m_UseBonus ? 1 : 0) == 1;
		this.m_PokerTableSeats = (PokerTableSeats)MutualPlayerPrefs.GetPokerTableSeats(0);
		this.m_PokerTableSpeed = (PokerTableSpeed)MutualPlayerPrefs.GetPokerTableSpeed(0);
		this.m_PokerTableVIP = (PokerTableVIP)MutualPlayerPrefs.GetPokerTableVIP((int)PokerTableVIP.DoNotShowVIP);
		this.m_PokerTableDifficulty = (PokerTableDifficulty)MutualPlayerPrefs.GetPokerTableDifficulty(0);
		this.m_PokerDeskCategory = MutualPlayerPrefs.GetPokerDeskCategory(0);
		this.m_EnableNotificationInfo.Init();
        // The default game is BLACKJACK for a returning user who has no stored game, and the app's
        // configured default otherwise. A stored INVALID also falls back to that default.
        GameID __DefaultGame = (FirstLogin == false && (PlayerPrefsController.HasKey(CURRENT_GAME_KEY)) == false) ? GameID.BLACKJACK : AppConfig.DEFAULT_GAME_ID;
		GameID __CurrentGame = (GameID)PlayerPrefsController.GetInt(CURRENT_GAME_KEY, (int)__DefaultGame);
		if (__CurrentGame == GameID.INVALID)
			__CurrentGame = __DefaultGame;
		// Goes through the CurrentGame setter, so the value is persisted and CurrentGameChanged
		// fires.
		this.CurrentGame = __CurrentGame;
		m_CasinoGameSelectWatched = PlayerPrefsController.GetInt(CASINO_GAME_SELECT_WATCHED_KEY, 0) == 1;
	}

	/// <summary>
	/// Builds a 16-character hex nonce from cryptographic random bytes, appends it to the device
	/// identifier, and hashes the result with SHA-1. The output is "U_" plus 40 hex digits.
	/// </summary>
	private string GenerateMagic()
	{
		StringBuilder __NonceStringBuilder = new StringBuilder();
		string __Letters = "0123456789" +
					"abcdef";
		
		using (RNGCryptoServiceProvider __Rng = new RNGCryptoServiceProvider())
		{
			byte[] __RandomBytes = new byte[16];
			__Rng.GetBytes(__RandomBytes);
			for (int i = 0; i < 16; i++)
				__NonceStringBuilder.Append(__Letters[__RandomBytes[i] % 16]);
		}
		string __Nonce = __NonceStringBuilder.ToString();

		string __Key = UnityEngine.SystemInfo.deviceUniqueIdentifier + __Nonce;
		SHA1CryptoServiceProvider __Gen = new SHA1CryptoServiceProvider();
		byte[] __Result = __Gen.ComputeHash(System.Text.Encoding.Default.GetBytes(__Key));
		string __Sha1 = "U_";
		for (int i = 0; i < __Result.Length; ++i)
			__Sha1 += Convert.ToString(__Result[i], 16).PadLeft(2, '0');

		Print.Log("Generated magic number");

		return __Sha1;
	}
}
