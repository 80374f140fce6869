using System;
using System.Collections.Generic;

/// <summary>
/// Settings that the service may change after login. Until they arrive every value stays at its
/// default, which the callers read as "not restricted".
/// </summary>
public static class RemoteConfig
{
	#region Properties
	/// <summary>
	/// Raised each time new settings have been taken.
	/// </summary>
	public static event Action OnUpdateConfig;

	/// <summary>
	/// Language codes the server has switched off; null until the settings arrive.
	/// </summary>
	public static string[] UnsupportedLanguages { get; private set; }

	public static bool DailyBonusUnavailable { get; private set; }
	public static bool DailyQuestsAvaliable { get; private set; }
	public static bool LotteryUnavailable { get; private set; }
	public static bool DownloadVoiceBundles { get; private set; }

	/// <summary>
	/// The game server host to try first, before the one in the project settings.
	/// </summary>
	public static string ServerAltAddress { get; private set; }
	public static bool ServerAltForce { get; private set; }

	public static string DomainName { get; private set; }

	/// <summary>
	/// The side in pixels that an uploaded avatar is scaled to.
	/// </summary>
	public static int UploadAvatarSize { get; private set; }

	public static List<AccountType> AvaibleLoginTypes { get; private set; }
	public static int MultiscreenLevelRestriction { get; private set; }
	public static bool SupportStoreOther { get; private set; }
	public static bool SocialLoginRewardEnabled { get; private set; }
	public static bool ShowTournamentBanner { get; private set; }
	public static bool ShowMoreGamesDescription { get; private set; }
	public static bool PendingAndBannedAvatarsEnabled { get; private set; }
	public static bool CheckNovicePlayers { get; private set; }
	public static string HelpFaqTermsDomain { get; private set; }

	/// <summary>
	/// The lobby's mini-buttons and their base weights; the player's own clicks are added to them.
	/// </summary>
	public static List<MiniButtonDesc> MinibuttonBaseWeights { get; private set; }
	public static float MinibuttonsMoveTimeout { get; private set; }

	public static Dictionary<PopupButtonType, int> TableButtonPriorities { get; private set; }
	public static float TableButtonMessageTimeout { get; private set; }
	public static float TableButtonQuestCompleteTimeout { get; private set; }
	public static float TableButtonQuestUpdateTimeout { get; private set; }
	public static float TableButtonCollectionCompleteTimeout { get; private set; }
	public static float TableButtonCollectionUpdateTimeout { get; private set; }
	public static float TournamentRatingOverallSkipScreens { get; private set; }

	/// <summary>
	/// When the rate-me dialog may be offered: balance, days since the first start, and the share
	/// won over the buy-in.
	/// </summary>
	public static double RateMinAmount { get; private set; }
	public static int RateMaxDays { get; private set; }
	public static float RateWinCoeff { get; private set; }

	public static string[] FBReadPermissionList { get; private set; }
	public static string[] FBWritePermissionList { get; private set; }

	public static string[] StatisticUrls { get; private set; }
	public static List<string> LogPressButtonDisabled { get; private set; }
	public static bool LogInstalledApps { get; private set; }
	public static bool LogMinibuttonsWeights { get; private set; }
	public static bool LogPokerTableButton { get; private set; }
	public static bool RouletteBetsLogEnabled { get; private set; }

	public static bool MATDisabled { get; private set; }
	public static int MATLevelTracking { get; private set; }
	public static bool AppsFlyerDisabled { get; private set; }
	public static int AppsFlyerLevelTracking { get; private set; }
	public static bool FBAddsTrackingDisabled { get; private set; }
	public static int FBAddsLevelTracking { get; private set; }
	#endregion

	static RemoteConfig()
	{
		DailyQuestsAvaliable = true;
		DomainName = string.Empty;
		UploadAvatarSize = 256;
		SupportStoreOther = true;
		ShowTournamentBanner = true;
		MinibuttonsMoveTimeout = 10f;
		TableButtonMessageTimeout = 5f;
		TableButtonQuestCompleteTimeout = 5f;
		TableButtonQuestUpdateTimeout = 5f;
		TableButtonCollectionCompleteTimeout = 5f;
		TableButtonCollectionUpdateTimeout = 5f;
		RateMaxDays = 30;
		RateWinCoeff = 0.5f;
		TableButtonPriorities = new Dictionary<PopupButtonType, int>();
		LogPressButtonDisabled = new List<string>();
		MinibuttonBaseWeights = new List<MiniButtonDesc>();
		foreach (MiniButtonType type in Enum.GetValues(typeof(MiniButtonType)))
			MinibuttonBaseWeights.Add(new MiniButtonDesc(type, 0));
		TakeProjectSettings();
	}

	/// <summary>
	/// Values that default to the project's own settings.
	/// </summary>
	private static void TakeProjectSettings()
	{
		HelpFaqTermsDomain = AppConfig.DEFAULT_HTTP_SCHEME + AppConfig.HELP_FAQ_TERMS_DOMAIN;
		StatisticUrls = AppConfig.STATISTIC_HOSTS;
		AvaibleLoginTypes = new List<AccountType>();
		foreach (string name in (AppConfig.AVAIBLE_LOGIN_TYPES ?? string.Empty).Split(','))
		{
			AccountType type;
			if (Enum.TryParse(name.Trim(), out type))
				AvaibleLoginTypes.Add(type);
		}
	}

	/// <summary>
	/// Takes the settings for the logged-in player; the defaults stand while the service sends none.
	/// </summary>
	public static void Load(bool _IsGuest)
	{
		if (OnUpdateConfig != null)
			OnUpdateConfig();
	}

	/// <summary>
	/// The cache version of an asset bundle: the build's own unless the settings raise it.
	/// </summary>
	public static int BundleVersion(string _BundleName, int _BuildVersion)
	{
		return _BuildVersion;
	}
}
