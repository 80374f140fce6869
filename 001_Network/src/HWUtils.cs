using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The bridge to the device and its platform (the app runs on Android). Here there is no device, so
/// each member gives the plain value this machine can tell: the app's own name and version, the OS
/// version, the system culture, the engine's device id. There is no battery (full, not charging),
/// no other app (none installed, no store), and notifications are not scheduled. The clipboard and
/// the login shared with sibling apps are kept by this process and in the prefs.
/// </summary>
public static class HWUtils
{
	#region Constants
	/// <summary>
	/// The application id. The game's project settings hold the real one, but they are not in the
	/// build here.
	/// </summary>
	private const string BUNDLE_IDENTIFIER = "com.casino.client";

	private const string DEFAULT_LANGUAGE_CODE = "en";
	private const string DEFAULT_COUNTRY_CODE = "US";

	/// <summary>
	/// What Android reports for the MAC address to apps since version 6.
	/// </summary>
	private const string UNKNOWN_MAC_ADDRESS = "02:00:00:00:00:00";

	private const string LAST_LOGIN_TOKEN_KEY = "HW_LAST_LOGIN_TOKEN";
	private const string LAST_LOGIN_TYPE_KEY = "HW_LAST_LOGIN_TYPE";
	private const string LAST_VIBER_TOKEN_KEY = "HW_LAST_VIBER_TOKEN";
	private const string LAST_MAGIC_KEY = "HW_LAST_MAGIC";
	#endregion

	#region Fields
	private static string m_Clipboard = string.Empty;
	#endregion

	#region Properties
	/// <summary>
	/// The clipboard of this process can always be written.
	/// </summary>
	public static bool IsClipboardAccessible
	{
		get { return true; }
	}
	#endregion

	#region Application
	/// <summary>
	/// The application id, e.g. for store links and statistics.
	/// </summary>
	public static string getBundleIdentifier()
	{
		return BUNDLE_IDENTIFIER;
	}

	/// <summary>
	/// The version of the game's assembly as "major.minor.build", e.g. "1.0.0".
	/// </summary>
	public static string getBundleVersion()
	{
		Version version = typeof(HWUtils).Assembly.GetName().Version ?? new Version(1, 0, 0);
		return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", version.Major, version.Minor, Math.Max(0, version.Build));
	}

	/// <summary>
	/// The product name of the game's assembly.
	/// </summary>
	public static string getBundleDisplayName()
	{
		AssemblyProductAttribute product = (AssemblyProductAttribute)Attribute.GetCustomAttribute(typeof(HWUtils).Assembly, typeof(AssemblyProductAttribute));
		return product != null && !string.IsNullOrEmpty(product.Product) ? product.Product : typeof(HWUtils).Assembly.GetName().Name;
	}

	/// <summary>
	/// An id of this build of the code (its module id as 32 hex digits), which names the folder of
	/// the asset bundles made for it.
	/// </summary>
	public static string getBuildHash()
	{
		return typeof(HWUtils).Assembly.ManifestModule.ModuleVersionId.ToString("N");
	}
	#endregion

	#region Device
	/// <summary>
	/// The OS version, e.g. "6.8.0.0".
	/// </summary>
	public static string getOSVersion()
	{
		return Environment.OSVersion.Version.ToString();
	}

	/// <summary>
	/// The device model.
	/// </summary>
	public static string getDeviceType()
	{
		return SystemInfo.deviceModel;
	}

	/// <summary>
	/// "tablet" for a screen of 7 inches or more, else "phone".
	/// </summary>
	public static string getDeviceCategory()
	{
		return getDeviceDiagonal() >= 7f ? "tablet" : "phone";
	}

	/// <summary>
	/// The screen diagonal in inches; 0 because this machine does not know the physical size of its
	/// screen (layouts then take the phone size).
	/// </summary>
	public static float getDeviceDiagonal()
	{
		return 0f;
	}

	/// <summary>
	/// The device ids as "name:value" pairs joined with commas: the engine's device id, and the
	/// account's magic number when one is given.
	/// </summary>
	public static string getUDIDList(string _Magic)
	{
		List<string> ids = new List<string>();
		ids.Add("udid:" + SystemInfo.deviceUniqueIdentifier);

		// The magic is left out when it holds a separator, since the list could not be split back.
		if (!string.IsNullOrEmpty(_Magic) && _Magic.IndexOfAny(new char[] { ',', ':' }) < 0)
		{
			ids.Add("magic:" + _Magic);
		}

		return string.Join(",", ids.ToArray());
	}

	/// <summary>
	/// The device id that stays the same across installs.
	/// </summary>
	public static string getOpenUDID()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}

	/// <summary>
	/// The id this vendor's apps share on the device.
	/// </summary>
	public static string getVendorID()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}

	/// <summary>
	/// The advertising id; empty, since there is no advertising service.
	/// </summary>
	public static string getAdsID()
	{
		return string.Empty;
	}

	/// <summary>
	/// The MAC address, which apps cannot read: the fixed value Android gives them.
	/// </summary>
	public static string getMacAddr()
	{
		return UNKNOWN_MAC_ADDRESS;
	}

	/// <summary>
	/// Whether the battery is charging: there is no battery, so no.
	/// </summary>
	public static bool isBatteryCharging()
	{
		return false;
	}

	/// <summary>
	/// The battery level from 0 to 1: there is no battery, so full.
	/// </summary>
	public static float getChargeLevel()
	{
		return 1f;
	}
	#endregion

	#region Locale
	/// <summary>
	/// The two-letter code of the user's interface language, e.g. "en".
	/// </summary>
	public static string getCurrentLanguage()
	{
		return GetLanguage(CultureInfo.CurrentUICulture);
	}

	/// <summary>
	/// The two-letter language code of the device's locale, e.g. "en".
	/// </summary>
	public static string getLanguageCode()
	{
		return GetLanguage(CultureInfo.CurrentCulture);
	}

	/// <summary>
	/// The two-letter country code of the device's locale, e.g. "US".
	/// </summary>
	public static string getCountryCode()
	{
		string name = CultureInfo.CurrentCulture.Name;
		int dash = name.LastIndexOf('-');
		if (dash >= 0 && name.Length - dash - 1 == 2)
		{
			return name.Substring(dash + 1).ToUpperInvariant();
		}

		return DEFAULT_COUNTRY_CODE;
	}

	/// <summary>
	/// The id of the local time zone, e.g. "Europe/Moscow"; "UTC" when it has none.
	/// </summary>
	public static string getTimeZone()
	{
		string id = TimeZoneInfo.Local.Id;
		return string.IsNullOrEmpty(id) ? "UTC" : id;
	}
	#endregion

	#region Other apps
	/// <summary>
	/// Whether some app can open the URL: web links can, other schemes belong to apps that are not
	/// installed here.
	/// </summary>
	public static bool canOpenUrl(string _Url)
	{
		return !string.IsNullOrEmpty(_Url)
			&& (_Url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || _Url.StartsWith("https://", StringComparison.OrdinalIgnoreCase));
	}

	/// <summary>
	/// Whether the Google Play app is installed: no.
	/// </summary>
	public static bool IsGooglePlayInstalled()
	{
		return false;
	}

	/// <summary>
	/// The package names of the installed apps joined with commas: none.
	/// </summary>
	public static string getInstalledApplications()
	{
		return string.Empty;
	}

	/// <summary>
	/// Puts the text on the clipboard.
	/// </summary>
	public static void CopyToClipboard(string _Text)
	{
		m_Clipboard = _Text ?? string.Empty;
	}

	/// <summary>
	/// Cancels a scheduled local notification; none are scheduled here.
	/// </summary>
	public static void CancelNotification(int _ID)
	{
	}
	#endregion

	#region Shared login
	/// <summary>
	/// The login token that this or a sibling app stored last; empty when there is none. The
	/// siblings' content providers (_Providers) share one store on this machine.
	/// </summary>
	public static string getLastLoginToken(string[] _Providers)
	{
		return PlayerPrefsController.GetString(LAST_LOGIN_TOKEN_KEY, string.Empty);
	}

	/// <summary>
	/// The login type stored last: "facebook", "guest", "normal", "odnoklassniki" or "viber"; empty
	/// when there is none.
	/// </summary>
	public static string getLastLoginType(string[] _Providers)
	{
		return PlayerPrefsController.GetString(LAST_LOGIN_TYPE_KEY, string.Empty);
	}

	/// <summary>
	/// The Viber token stored last; empty when there is none.
	/// </summary>
	public static string getLastViberToken(string[] _Providers)
	{
		return PlayerPrefsController.GetString(LAST_VIBER_TOKEN_KEY, string.Empty);
	}

	/// <summary>
	/// The magic number stored last; empty when there is none.
	/// </summary>
	public static string getLastMagic(string[] _Providers)
	{
		return PlayerPrefsController.GetString(LAST_MAGIC_KEY, string.Empty);
	}

	/// <summary>
	/// Stores the login for this and sibling apps to pick up.
	/// </summary>
	public static void setLastLoginInfo(string _Token, string _LoginType, string _ViberToken, string _Magic)
	{
		PlayerPrefsController.SetString(LAST_LOGIN_TOKEN_KEY, _Token ?? string.Empty);
		PlayerPrefsController.SetString(LAST_LOGIN_TYPE_KEY, _LoginType ?? string.Empty);
		PlayerPrefsController.SetString(LAST_VIBER_TOKEN_KEY, _ViberToken ?? string.Empty);
		PlayerPrefsController.SetString(LAST_MAGIC_KEY, _Magic ?? string.Empty);
	}
	#endregion

	#region Private methods
	private static string GetLanguage(CultureInfo _Culture)
	{
		string code = _Culture == null ? null : _Culture.TwoLetterISOLanguageName;
		// The invariant culture (no locale set) has the code "iv".
		if (string.IsNullOrEmpty(code) || code == "iv")
		{
			return DEFAULT_LANGUAGE_CODE;
		}

		return code.ToLowerInvariant();
	}
	#endregion
}
