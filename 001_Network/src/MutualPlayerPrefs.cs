/// <summary>
/// The settings the game's apps have in common (those IMutualPlayerPrefs lists): the login and the
/// player's choices, each read with the value to use when it was never stored. They are kept through
/// PlayerPrefsController under the fixed keys below; switches are stored as 1 (on) or 0 (off).
/// </summary>
public static class MutualPlayerPrefs
{
	#region Constants
	private const string AUTH_TOKEN_KEY = "MUTUAL_AUTH_TOKEN";
	private const string LOGIN_KEY = "MUTUAL_LOGIN";
	private const string PASSWORD_KEY = "MUTUAL_PASSWORD";
	private const string LOGIN_TYPE_KEY = "MUTUAL_LOGIN_TYPE";
	private const string USE_BONUS_KEY = "MUTUAL_USE_BONUS";
	private const string VR_ENABLED_KEY = "MUTUAL_VR_ENABLED";
	private const string ENABLE_MULTIVIEW_KEY = "MUTUAL_ENABLE_MULTIVIEW";
	private const string ENABLE_CARD_HINTS_KEY = "MUTUAL_ENABLE_CARD_HINTS";
	private const string ENABLE_GIFTS_KEY = "MUTUAL_ENABLE_GIFTS";
	private const string ENABLE_FRIENDS_ONLINE_STATUSES_KEY = "MUTUAL_ENABLE_FRIENDS_ONLINE_STATUSES";
	private const string ENABLE_VIBRATION_KEY = "MUTUAL_ENABLE_VIBRATION";
	private const string POKER_TABLE_SEATS_KEY = "MUTUAL_POKER_TABLE_SEATS";
	private const string POKER_TABLE_SPEED_KEY = "MUTUAL_POKER_TABLE_SPEED";
	private const string POKER_TABLE_FULL_KEY = "MUTUAL_POKER_TABLE_FULL";
	private const string POKER_TABLE_DIFFICULTY_KEY = "MUTUAL_POKER_TABLE_DIFFICULTY";
	private const string POKER_TABLE_VIP_KEY = "MUTUAL_POKER_TABLE_VIP";
	private const string POKER_DESK_CATEGORY_KEY = "MUTUAL_POKER_DESK_CATEGORY";

	/// <summary>
	/// Marks a first start that found settings of an older version; cleared once a login is stored.
	/// </summary>
	private const string FIRST_LAUNCH_WITH_OLD_PREFS_KEY = "MUTUAL_FIRST_LAUNCH_WITH_OLD_PREFS";
	#endregion

	#region Login
	public static string GetAuthToken(string _Default)
	{
		return PlayerPrefsController.GetString(AUTH_TOKEN_KEY, _Default);
	}

	public static void SetAuthToken(string _Value)
	{
		PlayerPrefsController.SetString(AUTH_TOKEN_KEY, _Value);
	}

	public static string GetLogin(string _Default)
	{
		return PlayerPrefsController.GetString(LOGIN_KEY, _Default);
	}

	public static void SetLogin(string _Value)
	{
		PlayerPrefsController.SetString(LOGIN_KEY, _Value);
	}

	public static string GetPassword(string _Default)
	{
		return PlayerPrefsController.GetString(PASSWORD_KEY, _Default);
	}

	/// <summary>
	/// The name of the AccountType last logged in with, e.g. "Guest".
	/// </summary>
	public static string GetLoginType(string _Default)
	{
		return PlayerPrefsController.GetString(LOGIN_TYPE_KEY, _Default);
	}

	public static void SetLoginType(string _Value)
	{
		PlayerPrefsController.SetString(LOGIN_TYPE_KEY, _Value);
	}

	/// <summary>
	/// Clears the old-settings first-start mark, if there is one.
	/// </summary>
	public static void DeleteFirstLaunchWithOldPrefs()
	{
		if (PlayerPrefsController.HasKey(FIRST_LAUNCH_WITH_OLD_PREFS_KEY))
		{
			PlayerPrefsController.DeleteKey(FIRST_LAUNCH_WITH_OLD_PREFS_KEY);
		}
	}
	#endregion

	#region Switches
	public static int GetUseBonus(int _Default)
	{
		return PlayerPrefsController.GetInt(USE_BONUS_KEY, _Default);
	}

	public static void SetUseBonus(int _Value)
	{
		PlayerPrefsController.SetInt(USE_BONUS_KEY, _Value);
	}

	/// <summary>
	/// Whether voice recognition is on.
	/// </summary>
	public static int GetVREnabled(int _Default)
	{
		return PlayerPrefsController.GetInt(VR_ENABLED_KEY, _Default);
	}

	public static void SetVREnabled(int _Value)
	{
		PlayerPrefsController.SetInt(VR_ENABLED_KEY, _Value);
	}

	public static int GetEnableMultiview(int _Default)
	{
		return PlayerPrefsController.GetInt(ENABLE_MULTIVIEW_KEY, _Default);
	}

	public static void SetEnableMultiview(int _Value)
	{
		PlayerPrefsController.SetInt(ENABLE_MULTIVIEW_KEY, _Value);
	}

	public static int GetEnableCardHints(int _Default)
	{
		return PlayerPrefsController.GetInt(ENABLE_CARD_HINTS_KEY, _Default);
	}

	public static void SetEnableCardHints(int _Value)
	{
		PlayerPrefsController.SetInt(ENABLE_CARD_HINTS_KEY, _Value);
	}

	public static int GetEnableGifts(int _Default)
	{
		return PlayerPrefsController.GetInt(ENABLE_GIFTS_KEY, _Default);
	}

	public static void SetEnableGifts(int _Value)
	{
		PlayerPrefsController.SetInt(ENABLE_GIFTS_KEY, _Value);
	}

	public static int GetEnableFriendsOnlineStatuses(int _Default)
	{
		return PlayerPrefsController.GetInt(ENABLE_FRIENDS_ONLINE_STATUSES_KEY, _Default);
	}

	public static void SetEnableFriendsOnlineStatuses(int _Value)
	{
		PlayerPrefsController.SetInt(ENABLE_FRIENDS_ONLINE_STATUSES_KEY, _Value);
	}

	public static int GetEnableVibration(int _Default)
	{
		return PlayerPrefsController.GetInt(ENABLE_VIBRATION_KEY, _Default);
	}

	public static void SetEnableVibration(int _Value)
	{
		PlayerPrefsController.SetInt(ENABLE_VIBRATION_KEY, _Value);
	}
	#endregion

	#region Poker lobby filters
	/// <summary>
	/// A PokerTableSeats value.
	/// </summary>
	public static int GetPokerTableSeats(int _Default)
	{
		return PlayerPrefsController.GetInt(POKER_TABLE_SEATS_KEY, _Default);
	}

	public static void SetPokerTableSeats(int _Value)
	{
		PlayerPrefsController.SetInt(POKER_TABLE_SEATS_KEY, _Value);
	}

	/// <summary>
	/// A PokerTableSpeed value.
	/// </summary>
	public static int GetPokerTableSpeed(int _Default)
	{
		return PlayerPrefsController.GetInt(POKER_TABLE_SPEED_KEY, _Default);
	}

	public static void SetPokerTableSpeed(int _Value)
	{
		PlayerPrefsController.SetInt(POKER_TABLE_SPEED_KEY, _Value);
	}

	/// <summary>
	/// Whether full tables are listed.
	/// </summary>
	public static int GetPokerTableFull(int _Default)
	{
		return PlayerPrefsController.GetInt(POKER_TABLE_FULL_KEY, _Default);
	}

	public static void SetPokerTableFull(int _Value)
	{
		PlayerPrefsController.SetInt(POKER_TABLE_FULL_KEY, _Value);
	}

	/// <summary>
	/// A PokerTableDifficulty value.
	/// </summary>
	public static int GetPokerTableDifficulty(int _Default)
	{
		return PlayerPrefsController.GetInt(POKER_TABLE_DIFFICULTY_KEY, _Default);
	}

	public static void SetPokerTableDifficulty(int _Value)
	{
		PlayerPrefsController.SetInt(POKER_TABLE_DIFFICULTY_KEY, _Value);
	}

	/// <summary>
	/// A PokerTableVIP value.
	/// </summary>
	public static int GetPokerTableVIP(int _Default)
	{
		return PlayerPrefsController.GetInt(POKER_TABLE_VIP_KEY, _Default);
	}

	public static void SetPokerTableVIP(int _Value)
	{
		PlayerPrefsController.SetInt(POKER_TABLE_VIP_KEY, _Value);
	}

	/// <summary>
	/// The index of the chosen poker desk category.
	/// </summary>
	public static int GetPokerDeskCategory(int _Default)
	{
		return PlayerPrefsController.GetInt(POKER_DESK_CATEGORY_KEY, _Default);
	}

	public static void SetPokerDeskCategory(int _Value)
	{
		PlayerPrefsController.SetInt(POKER_DESK_CATEGORY_KEY, _Value);
	}
	#endregion
}
