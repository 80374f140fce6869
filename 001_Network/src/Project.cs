using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

/// <summary>
/// The project settings that ship with the code: Resources/Project.xml, which AppConfig loads and
/// hands over as its root PROJECT. Every setting is a child element of PROJECT named like its
/// member here:
/// <list type="bullet">
/// <item>a plain value is the element's VALUE attribute: &lt;TITLE_NAME VALUE="Casino"/&gt;;</item>
/// <item>a setting with parts has them as attributes in CAPS: &lt;BUNDLE_ID ID=".." DISPLAY_NAME=".."/&gt;;</item>
/// <item>a list holds one child element an item: &lt;GAMES_ID&gt;&lt;GAME VALUE="POKER"/&gt;..&lt;/GAMES_ID&gt;.</item>
/// </list>
/// A missing setting gives the plain default: "" for a text, false, 0, an empty list, the enum's
/// "none" (GameID.INVALID, Definition.SD, MultiviewMode.Disable, SendChipsMode.Disable). Only
/// GCM_SENDER_ID and CONTENT_PROVIDER give null, since their users read null as "not used".
/// Host and domain settings are bare host names (no scheme): the callers put DEFAULT_HTTP_SCHEME
/// or "https://" before them.
/// </summary>
public class Project
{
	#region Constants
	/// <summary>
	/// The Resources path of the settings file (Resources/Project.xml).
	/// </summary>
	public const string PROJECT_FILE_NAME = "Project";

	/// <summary>
	/// The attribute that holds a plain setting's value.
	/// </summary>
	private const string VALUE_ATTR = "VALUE";
	#endregion

	#region Nested types
	/// <summary>
	/// Which layouts the build supports: HD (tablet), SD (phone), or Both, chosen by the screen's
	/// diagonal (AppConfig.IS_HD).
	/// </summary>
	public enum Definition
	{
		HD,
		SD,
		Both
	}

	/// <summary>
	/// How several tables share the screen: not at all, fixed slots per table kind (Mode1), or
	/// the slot the player picks (Mode2).
	/// </summary>
	public enum MultiviewMode
	{
		Disable,
		Mode1,
		Mode2
	}

	/// <summary>
	/// Whether players can send chips to each other.
	/// </summary>
	public enum SendChipsMode
	{
		Disable,
		Enable
	}

	/// <summary>
	/// One regex replacement applied to store product ids (PaymentManager.ReplaceProductID), from
	/// &lt;REPLACEMENT MATCH=".." REPLACE=".."/&gt;.
	/// </summary>
	public class Replacement
	{
		public string Match { get; private set; }
		public string Replace { get; private set; }

		public Replacement(XElement _Replacement)
		{
			Match = _Replacement.GetStrAttr("MATCH", string.Empty);
			Replace = _Replacement.GetStrAttr("REPLACE", string.Empty);
		}
	}

	/// <summary>
	/// A URL scheme the app answers to, from &lt;URL_SCHEME SCHEME=".."/&gt; (no "://").
	/// </summary>
	public class UrlScheme
	{
		public string Scheme { get; private set; }

		public UrlScheme(XElement _Scheme)
		{
			Scheme = _Scheme.GetStrAttr("SCHEME", string.Empty);
		}
	}

	/// <summary>
	/// A content provider through which the sibling apps share the last login, from
	/// &lt;CONTENT_PROVIDER URI=".."/&gt;.
	/// </summary>
	public class ContentProvider
	{
		public string Uri { get; private set; }

		public ContentProvider(XElement _Provider)
		{
			Uri = _Provider.GetStrAttr("URI", string.Empty);
		}
	}

	/// <summary>
	/// An asset bundle of the project, from &lt;BUNDLE NAME=".." PATH=".." VERSION=".." PRELOAD=".."/&gt;.
	/// A missing NAME is the last part of PATH, a missing PATH is the NAME. Preloaded bundles are
	/// fetched when AssetBundleManager wakes.
	/// </summary>
	public class Bundle
	{
		public string Name { get; private set; }
		public string Path { get; private set; }
		public int Version { get; private set; }
		public bool Preload { get; private set; }

		public Bundle(XElement _Bundle)
		{
			Path = _Bundle.GetStrAttr("PATH", string.Empty);
			Name = _Bundle.GetStrAttr("NAME", Path.Split('/').Last());
			if (Path.Length == 0)
			{
				Path = Name;
			}
			Version = _Bundle.GetIntAttr("VERSION", 0);
			Preload = _Bundle.GetBoolAttr("PRELOAD", false);
		}
	}
	#endregion

	#region Properties
	#region Application
	public BundleID BUNDLE_ID { get; private set; }
	/// <summary>
	/// A language key for the title; empty means the bundle's display name.
	/// </summary>
	public string TITLE_NAME { get; private set; }
	public string PROJECT_NAME { get; private set; }
	public string COMPANY_NAME { get; private set; }
	public string COPYRIGHTING { get; private set; }
	public string VERSION { get; private set; }
	/// <summary>
	/// The game whose server command the client resolves with (GameClient); CASINO for the app
	/// holding several games.
	/// </summary>
	public GameID APP_ID { get; private set; }
	/// <summary>
	/// The games the app offers, the first being the default one.
	/// </summary>
	public List<GameID> GAMES_ID { get; private set; }
	public string CLIENT_TYPE { get; private set; }
	public int REMOTE_TYPE_ID { get; private set; }
	public UrlScheme[] URL_SCHEMES { get; private set; }
	public RegionSettings REGION_SETTINGS { get; private set; }
	public SharedPreferenceNames SHARED_PREFERENCE_NAMES { get; private set; }
	public ContentProvider CONTENT_PROVIDER { get; private set; }
	public ContentProvider[] AVAILABLE_CONTENT_PROVIDERS { get; private set; }
	public Bundle[] BUNDLES { get; private set; }
	public Replacement[] REPLACE_PRODUCT_ID { get; private set; }
	public string CLIPBOARD_GROUP { get; private set; }
	public string CLIPBOARD_KEY { get; private set; }
	/// <summary>
	/// The total memory in bytes below which memory is trimmed; 0 for never.
	/// </summary>
	public long NEEDED_TOTAL_MEMORY { get; private set; }
	#endregion

	#region Hosts
	/// <summary>
	/// The game server's resolve host, tried first; empty for cm{n}.AUTOMATION_DOMAIN_NAME.
	/// </summary>
	public string CM4_SERVER_HOST { get; private set; }
	/// <summary>
	/// The scheme with "://" that the web calls put before a host.
	/// </summary>
	public string DEFAULT_HTTP_SCHEME { get; private set; }
	public string AUTOMATION_DOMAIN_NAME { get; private set; }
	public string SUPPORT_DOMAIN_NAME { get; private set; }
	public string PUBLIC_DOMAIN_NAME { get; private set; }
	public string HELP_FAQ_TERMS_DOMAIN { get; private set; }
	/// <summary>
	/// The web store's host; empty means no purchase in the browser.
	/// </summary>
	public string STORE_HOST { get; private set; }
	public string[] STATISTIC_HOSTS { get; private set; }
	public string METRICS_URL { get; private set; }
	public string SCREENSHOT_URL { get; private set; }
	public string DOWNLOAD_APP_LINK { get; private set; }
	public string DOWNLOAD_OLD_VERSION_URL { get; private set; }
	public string SUPPORT_EMAIL { get; private set; }
	#endregion

	#region Screens
	/// <summary>
	/// The UISplash subclass that shows the loading screen; null when the name is missing or
	/// names no such class.
	/// </summary>
	public Type SPLASH_TYPE { get; private set; }
	public Definition SUPPORT_DEFINITION { get; private set; }
	/// <summary>
	/// The login types offered, as AccountType names joined with commas.
	/// </summary>
	public string AVAIBLE_LOGIN_TYPES { get; private set; }
	/// <summary>
	/// A language key naming the poker tutorial's host.
	/// </summary>
	public string TUTORIAL_NAME { get; private set; }
	#endregion

	#region Features
	public bool SUPPORT_VIP { get; private set; }
	public bool SUPPORT_LOTTERY { get; private set; }
	public bool SUPPORT_SUPPORT { get; private set; }
	public bool SUPPORT_OFFERWALL { get; private set; }
	public bool SUPPORT_VIDEOOFFERS { get; private set; }
	public bool SUPPORT_DAILY_BONUS { get; private set; }
	public bool SUPPORT_DAILYQUESTS { get; private set; }
	public bool SUPPORT_PRO_CATEGORY { get; private set; }
	public SendChipsMode SEND_CHIPS_MODE { get; private set; }
	public MultiviewMode MULTIVIEW_MODE { get; private set; }
	public int MULTIVIEW_LEVEL_RESTRICTION { get; private set; }
	public bool MULTIVIEW_DEFAULT_STATE { get; private set; }
	public bool IS_TANGO { get; private set; }
	public bool IS_ODNOKLASSNIKI { get; private set; }
	public string PPE_FIN_3_SPINS { get; private set; }
	public string PPE_WIN_3_SPINS { get; private set; }
	#endregion

	#region Outside services
	public string STATISTIC_PPID { get; private set; }
	public string STATISTIC_SECRET_ID { get; private set; }
	public string ITUNES_APP_ID { get; private set; }
	public string TAPJOY_APP_ID { get; private set; }
	public string TAPJOY_APP_SECRET { get; private set; }
	public string MAT_ADVERT_ID { get; private set; }
	public string MAT_APP_SECRET { get; private set; }
	public string APPSFLYER_DEV_KEY { get; private set; }
	public string FLURRY_ID { get; private set; }
	public string HOCKEY_APP_ID { get; private set; }
	public string FYBER_APP_ID { get; private set; }
	public string FYBER_SECURITY_TOKEN { get; private set; }
	public string FYBER_APPLOVIN_KEY { get; private set; }
	public string APPODEAL_APP_KEY { get; private set; }
	public string GOOGLE_PROJECT_NUMBER { get; private set; }
	/// <summary>
	/// Null when missing or empty, which turns push notifications off.
	/// </summary>
	public string GCM_SENDER_ID { get; private set; }
	public string PLAYPHONE_APP_SECRET { get; private set; }
	public PSNSettings PSN_SETTINGS { get; private set; }
	#endregion

	#region Social
	public string FACEBOOK_APP_ID { get; private set; }
	public string FACEBOOK_APP_SUFFIX { get; private set; }
	public string FACEBOOK_APP_SECRET { get; private set; }
	public string TANGO_APP_ID { get; private set; }
	public string YAHOO_APP_ID { get; private set; }
	public string AIPIN_QQ_APP_ID { get; private set; }
	public string IAPPPAY_APP_ID { get; private set; }
	public string IAPPPAY_APP_KEY { get; private set; }
	public string ODNOKLASSNIKI_APP_ID { get; private set; }
	public string ODNOKLASSNIKI_SCHEME { get; private set; }
	public string VIBER_APP_ID { get; private set; }
	#endregion
	#endregion

	public Project(XElement _Project)
	{
		if (_Project == null)
		{
			throw new Exception("Error in project file format: PROJECT not found");
		}

		// Application
		BUNDLE_ID = new BundleID(_Project.SelectSingleElement("BUNDLE_ID"));
		TITLE_NAME = GetStr(_Project, "TITLE_NAME");
		PROJECT_NAME = GetStr(_Project, "PROJECT_NAME");
		COMPANY_NAME = GetStr(_Project, "COMPANY_NAME");
		COPYRIGHTING = GetStr(_Project, "COPYRIGHTING");
		VERSION = GetStr(_Project, "VERSION");
		APP_ID = GetEnum(_Project, "APP_ID", GameID.INVALID);
		GAMES_ID = _Project.SelectElements("GAMES_ID/GAME")
			.Select(_Game => ParseEnum(_Game.GetStrAttr(VALUE_ATTR), GameID.INVALID))
			.Where(_Game => _Game != GameID.INVALID)
			.Distinct()
			.ToList();
		CLIENT_TYPE = GetStr(_Project, "CLIENT_TYPE");
		REMOTE_TYPE_ID = GetInt(_Project, "REMOTE_TYPE_ID");
		URL_SCHEMES = _Project.SelectElements("URL_SCHEMES/URL_SCHEME")
			.Select(_Scheme => new UrlScheme(_Scheme))
			.Where(_Scheme => _Scheme.Scheme.Length > 0)
			.ToArray();
		REGION_SETTINGS = new RegionSettings(_Project.SelectSingleElement("REGION_SETTINGS"));
		SHARED_PREFERENCE_NAMES = new SharedPreferenceNames(_Project.SelectSingleElement("SHARED_PREFERENCE_NAMES"));
		XElement provider = _Project.SelectSingleElement("CONTENT_PROVIDER");
		CONTENT_PROVIDER = provider != null ? new ContentProvider(provider) : null;
		AVAILABLE_CONTENT_PROVIDERS = _Project.SelectElements("AVAILABLE_CONTENT_PROVIDERS/CONTENT_PROVIDER")
			.Select(_Provider => new ContentProvider(_Provider))
			.ToArray();
		BUNDLES = _Project.SelectElements("BUNDLES/BUNDLE")
			.Select(_Bundle => new Bundle(_Bundle))
			.Where(_Bundle => _Bundle.Name.Length > 0)
			.ToArray();
		REPLACE_PRODUCT_ID = _Project.SelectElements("REPLACE_PRODUCT_ID/REPLACEMENT")
			.Select(_Replacement => new Replacement(_Replacement))
			.Where(_Replacement => _Replacement.Match.Length > 0)
			.ToArray();
		CLIPBOARD_GROUP = GetStr(_Project, "CLIPBOARD_GROUP");
		CLIPBOARD_KEY = GetStr(_Project, "CLIPBOARD_KEY");
		NEEDED_TOTAL_MEMORY = _Project.SelectSingleElement("NEEDED_TOTAL_MEMORY").GetLongAttr(VALUE_ATTR, 0L);

		// Hosts
		CM4_SERVER_HOST = GetStr(_Project, "CM4_SERVER_HOST");
		DEFAULT_HTTP_SCHEME = GetStr(_Project, "DEFAULT_HTTP_SCHEME");
		AUTOMATION_DOMAIN_NAME = GetStr(_Project, "AUTOMATION_DOMAIN_NAME");
		SUPPORT_DOMAIN_NAME = GetStr(_Project, "SUPPORT_DOMAIN_NAME");
		PUBLIC_DOMAIN_NAME = GetStr(_Project, "PUBLIC_DOMAIN_NAME");
		HELP_FAQ_TERMS_DOMAIN = GetStr(_Project, "HELP_FAQ_TERMS_DOMAIN");
		STORE_HOST = GetStr(_Project, "STORE_HOST");
		STATISTIC_HOSTS = GetList(_Project, "STATISTIC_HOSTS/HOST");
		METRICS_URL = GetStr(_Project, "METRICS_URL");
		SCREENSHOT_URL = GetStr(_Project, "SCREENSHOT_URL");
		DOWNLOAD_APP_LINK = GetStr(_Project, "DOWNLOAD_APP_LINK");
		DOWNLOAD_OLD_VERSION_URL = GetStr(_Project, "DOWNLOAD_OLD_VERSION_URL");
		SUPPORT_EMAIL = GetStr(_Project, "SUPPORT_EMAIL");

		// Screens
		SPLASH_TYPE = FindSplashType(GetStr(_Project, "SPLASH_TYPE"));
		SUPPORT_DEFINITION = GetEnum(_Project, "SUPPORT_DEFINITION", Definition.SD);
		AVAIBLE_LOGIN_TYPES = GetStr(_Project, "AVAIBLE_LOGIN_TYPES");
		TUTORIAL_NAME = GetStr(_Project, "TUTORIAL_NAME");

		// Features
		SUPPORT_VIP = GetBool(_Project, "SUPPORT_VIP");
		SUPPORT_LOTTERY = GetBool(_Project, "SUPPORT_LOTTERY");
		SUPPORT_SUPPORT = GetBool(_Project, "SUPPORT_SUPPORT");
		SUPPORT_OFFERWALL = GetBool(_Project, "SUPPORT_OFFERWALL");
		SUPPORT_VIDEOOFFERS = GetBool(_Project, "SUPPORT_VIDEOOFFERS");
		SUPPORT_DAILY_BONUS = GetBool(_Project, "SUPPORT_DAILY_BONUS");
		SUPPORT_DAILYQUESTS = GetBool(_Project, "SUPPORT_DAILYQUESTS");
		SUPPORT_PRO_CATEGORY = GetBool(_Project, "SUPPORT_PRO_CATEGORY");
		SEND_CHIPS_MODE = GetEnum(_Project, "SEND_CHIPS_MODE", SendChipsMode.Disable);
		MULTIVIEW_MODE = GetEnum(_Project, "MULTIVIEW_MODE", MultiviewMode.Disable);
		MULTIVIEW_LEVEL_RESTRICTION = GetInt(_Project, "MULTIVIEW_LEVEL_RESTRICTION");
		MULTIVIEW_DEFAULT_STATE = GetBool(_Project, "MULTIVIEW_DEFAULT_STATE");
		IS_TANGO = GetBool(_Project, "IS_TANGO");
		IS_ODNOKLASSNIKI = GetBool(_Project, "IS_ODNOKLASSNIKI");
		PPE_FIN_3_SPINS = GetStr(_Project, "PPE_FIN_3_SPINS");
		PPE_WIN_3_SPINS = GetStr(_Project, "PPE_WIN_3_SPINS");

		// Outside services
		STATISTIC_PPID = GetStr(_Project, "STATISTIC_PPID");
		STATISTIC_SECRET_ID = GetStr(_Project, "STATISTIC_SECRET_ID");
		ITUNES_APP_ID = GetStr(_Project, "ITUNES_APP_ID");
		TAPJOY_APP_ID = GetStr(_Project, "TAPJOY_APP_ID");
		TAPJOY_APP_SECRET = GetStr(_Project, "TAPJOY_APP_SECRET");
		MAT_ADVERT_ID = GetStr(_Project, "MAT_ADVERT_ID");
		MAT_APP_SECRET = GetStr(_Project, "MAT_APP_SECRET");
		APPSFLYER_DEV_KEY = GetStr(_Project, "APPSFLYER_DEV_KEY");
		FLURRY_ID = GetStr(_Project, "FLURRY_ID");
		HOCKEY_APP_ID = GetStr(_Project, "HOCKEY_APP_ID");
		FYBER_APP_ID = GetStr(_Project, "FYBER_APP_ID");
		FYBER_SECURITY_TOKEN = GetStr(_Project, "FYBER_SECURITY_TOKEN");
		FYBER_APPLOVIN_KEY = GetStr(_Project, "FYBER_APPLOVIN_KEY");
		APPODEAL_APP_KEY = GetStr(_Project, "APPODEAL_APP_KEY");
		GOOGLE_PROJECT_NUMBER = GetStr(_Project, "GOOGLE_PROJECT_NUMBER");
		string gcmSenderID = GetStr(_Project, "GCM_SENDER_ID");
		GCM_SENDER_ID = gcmSenderID.Length > 0 ? gcmSenderID : null;
		PLAYPHONE_APP_SECRET = GetStr(_Project, "PLAYPHONE_APP_SECRET");
		PSN_SETTINGS = new PSNSettings(_Project.SelectSingleElement("PSN_SETTINGS"));

		// Social
		FACEBOOK_APP_ID = GetStr(_Project, "FACEBOOK_APP_ID");
		FACEBOOK_APP_SUFFIX = GetStr(_Project, "FACEBOOK_APP_SUFFIX");
		FACEBOOK_APP_SECRET = GetStr(_Project, "FACEBOOK_APP_SECRET");
		TANGO_APP_ID = GetStr(_Project, "TANGO_APP_ID");
		YAHOO_APP_ID = GetStr(_Project, "YAHOO_APP_ID");
		AIPIN_QQ_APP_ID = GetStr(_Project, "AIPIN_QQ_APP_ID");
		IAPPPAY_APP_ID = GetStr(_Project, "IAPPPAY_APP_ID");
		IAPPPAY_APP_KEY = GetStr(_Project, "IAPPPAY_APP_KEY");
		ODNOKLASSNIKI_APP_ID = GetStr(_Project, "ODNOKLASSNIKI_APP_ID");
		ODNOKLASSNIKI_SCHEME = GetStr(_Project, "ODNOKLASSNIKI_SCHEME");
		VIBER_APP_ID = GetStr(_Project, "VIBER_APP_ID");
	}

	#region Reading
	/// <summary>
	/// The VALUE of the setting, trimmed; "" when it is missing.
	/// </summary>
	private static string GetStr(XElement _Project, string _Name)
	{
		return _Project.SelectSingleElement(_Name).GetStrAttr(VALUE_ATTR, string.Empty).Trim();
	}

	private static int GetInt(XElement _Project, string _Name)
	{
		return _Project.SelectSingleElement(_Name).GetIntAttr(VALUE_ATTR, 0);
	}

	private static bool GetBool(XElement _Project, string _Name)
	{
		return _Project.SelectSingleElement(_Name).GetBoolAttr(VALUE_ATTR, false);
	}

	/// <summary>
	/// The non-empty VALUEs of the items at the path, in file order.
	/// </summary>
	private static string[] GetList(XElement _Project, string _Path)
	{
		return _Project.SelectElements(_Path)
			.Select(_Item => _Item.GetStrAttr(VALUE_ATTR, string.Empty).Trim())
			.Where(_Item => _Item.Length > 0)
			.ToArray();
	}

	private static T GetEnum<T>(XElement _Project, string _Name, T _Default) where T : struct
	{
		return ParseEnum(_Project.SelectSingleElement(_Name).GetStrAttr(VALUE_ATTR), _Default);
	}

	/// <summary>
	/// A member name (any case) or a defined number; anything else, with a logged error, gives the
	/// default.
	/// </summary>
	private static T ParseEnum<T>(string _Value, T _Default) where T : struct
	{
		if (string.IsNullOrEmpty(_Value))
		{
			return _Default;
		}

		T value;
		if (Enum.TryParse(_Value.Trim(), true, out value) && Enum.IsDefined(typeof(T), value))
		{
			return value;
		}

		Print.LogError(string.Format("Project: '{0}' is no {1}", _Value, typeof(T).Name));
		return _Default;
	}

	/// <summary>
	/// The class of this program with the name, if it is a concrete UISplash; else null with a
	/// logged error. The base is matched by name so that these settings do not need the UI code.
	/// </summary>
	private static Type FindSplashType(string _Name)
	{
		if (string.IsNullOrEmpty(_Name))
		{
			return null;
		}

		Type type = typeof(Project).Assembly.GetType(_Name, false);
		if (type != null && !type.IsAbstract)
		{
			for (Type baseType = type.BaseType; baseType != null; baseType = baseType.BaseType)
			{
				if (baseType.Name == "UISplash")
				{
					return type;
				}
			}
		}

		Print.LogError("Project: SPLASH_TYPE '" + _Name + "' is no UISplash class");
		return null;
	}
	#endregion
}
