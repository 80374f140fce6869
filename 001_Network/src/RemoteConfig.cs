using System;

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
	#endregion

	static RemoteConfig()
	{
		DailyQuestsAvaliable = true;
		DomainName = string.Empty;
		UploadAvatarSize = 256;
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
