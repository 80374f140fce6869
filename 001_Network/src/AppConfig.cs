/*
 * Exposes the app's settings as static properties, most of them read straight from a Project
 * parsed from an XML resource on first use. The private Instance getter loads and caches that
 * Project, so the first setting that reads it triggers the load. If the load fails, the error is
 * logged, the cache stays null and the next access tries again. A few values are derived instead:
 * IS_HD is computed once and cached, LOGIN_PARAMS assembles a string of switches, and some links
 * come from RemoteConfig and HWUtils. DEFAULT_PROXY_URL is the only setting with a setter.
 */
using System;
using UnityEngine;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;


public class AppConfig
{
    
    /// <summary>
    /// Stays null until a load succeeds.
    /// </summary>
    private static Project m_Instance;
    
    /// <summary>
    /// Initial value behind DEFAULT_PROXY_URL. The setter replaces it for every later reader, since
    /// the field is static.
    /// </summary>
    private static string m_DefaultProxyURL = "http://203.0.113.10/proxyroute/";
    
    /// <summary>
    /// Lazy getter with no locking. It returns null when the resource is missing or parsing throws,
    /// and pass-through settings such as BUNDLE_ID dereference the result directly, so in that case
    /// they throw NullReferenceException.
    /// </summary>
    private static Project Instance
    {
        get
        {
            if (m_Instance == null)
            {
                //Loading the project as a resource
                TextAsset projectResource = Resources.Load(Project.PROJECT_FILE_NAME) as TextAsset;
                if (projectResource != null)
                {
                    try
                    {
                        // Any exception from parsing the text or from building the Project is
                        // caught and logged, leaving m_Instance null.
                        XDocument prefs = XDocument.Parse(projectResource.text);
                        m_Instance = new Project(prefs.SelectSingleElement("PROJECT"));
                    }
                    catch (Exception e)
                    {
                        Print.LogException(e);
                    }
                }
                else
                {
                    // Nothing is cached on this path, so the error is logged again on each access.
                    Print.LogError("Cant load project file");
                }
            }

            return m_Instance;
        }
    }
    			
    public static BundleID BUNDLE_ID
    {
        get { 
            return Instance.BUNDLE_ID;
        }
    }
    
    public static GameID APP_ID
    {
        get { 
            return Instance.APP_ID;
        }
    }
    
    public static GameID DEFAULT_GAME_ID
    {
        get {
            // Takes the first entry of GAMES_ID, so an empty game list makes this throw.
            return GAMES_ID[0];
        }
    }
    
    public static List<GameID> GAMES_ID
    {
        get {
            return Instance.GAMES_ID;
        }
    }
    
    public static string CM4_SERVER_HOST
    {
        get { 
            return Instance.CM4_SERVER_HOST;
        }
    }		
    
    public static string[] STATISTIC_HOSTS
    {
        get {
            return Instance.STATISTIC_HOSTS;
        }
    }
    
    public static string PUBLIC_DOMAIN_NAME
    {
        get {
            return Instance.PUBLIC_DOMAIN_NAME;
        }
    }
    
    public static string SCREENSHOT_URL
    {
        get {
            return Instance.SCREENSHOT_URL;
        }
    }
    
    public static string DOWNLOAD_APP_LINK
    {
        get {
            return Instance.DOWNLOAD_APP_LINK;
        }
    }
    
    public static string HELP_FAQ_TERMS_DOMAIN
    {
        get {
            return Instance.HELP_FAQ_TERMS_DOMAIN;
        }
    }
    
    public static string AUTOMATION_DOMAIN_NAME
    {
        get {
            return Instance.AUTOMATION_DOMAIN_NAME;
        }
    }
    
    public static string STORE_HOST {
        get { 
            
            return Instance.STORE_HOST;
        }
    }
    
    public static string SUPPORT_DOMAIN_NAME {
        get { 
            return Instance.SUPPORT_DOMAIN_NAME;
        }
    }
    
    public static string SUPPORT_EMAIL {
        get { 
            return Instance.SUPPORT_EMAIL;
        }
    }
    	
    public static Project.Replacement[] REPLACE_PRODUCT_ID {
        get { 
            return Instance.REPLACE_PRODUCT_ID;
        }
    }
    
    public static string CLIPBOARD_GROUP
    {
        get { 
            return Instance.CLIPBOARD_GROUP;
        }
    }
    
    public static string CLIPBOARD_KEY {
        get { 
            return Instance.CLIPBOARD_KEY;
        }
    }
    			
    /// <summary>
    /// HD and SD fix the answer. Both decides by the device diagonal: 8.0 or more gives true, and
    /// 7.9 gives false. Any other SUPPORT_DEFINITION value leaves m_IsHD null, and the cast below
    /// then throws InvalidOperationException.
    /// </summary>
    public static bool IS_HD {
        get {
            if ((m_IsHD == null))
            {
                switch (Instance.SUPPORT_DEFINITION)
                {
                    case Project.Definition.HD:
                        m_IsHD = true;
                        break;

                    case Project.Definition.SD:
                        m_IsHD = false;
                        break;

                    case Project.Definition.Both:
                                                
                        m_IsHD = HWUtils.getDeviceDiagonal() >= 8.0f;
                        break;
                }
            }

            return (bool)m_IsHD;
        }
    }

    /// <summary>
    /// Null means not yet computed. Once set, the value is kept for the rest of the process.
    /// </summary>
    private static Boolean? m_IsHD = null;

    public static PSNSettings PSN_SETTINGS
    {
        get {
            return Instance.PSN_SETTINGS;
        }
    }
    
    public static string VERSION {
        get {
            return Instance.VERSION;
        }
    }
    
    public static string LOCALIZED_TITLE_NAME {
        get {
            // Falls back to the bundle's DisplayName when TITLE_NAME is null or empty. Otherwise
            // TITLE_NAME is the key passed to Language.Get, with DisplayName as its third
            // argument.
            return string.IsNullOrEmpty(Instance.TITLE_NAME) ? Instance.BUNDLE_ID.DisplayName : Language.Get(Instance.TITLE_NAME, false, Instance.BUNDLE_ID.DisplayName);
        }
    }
    
    
    public static string COMPANY_NAME {
        get {
            return Instance.COMPANY_NAME;
        }
    }
    
    public static string COPYRIGHTING {
        get { 
            return Instance.COPYRIGHTING ;
        }
    }
    
    public static string PROJECT_NAME {
        get {
            return Instance.PROJECT_NAME;
        }
    }
    
    public static string ITUNES_APP_ID {
        get {
            return Instance.ITUNES_APP_ID;
        }
    }
    		
    public static string STATISTIC_PPID {
        get {
            return Instance.STATISTIC_PPID;
        }
    }
    
    public static string STATISTIC_SECRET_ID {
        get {
            return Instance.STATISTIC_SECRET_ID;
        }
    }
    
    public static string TAPJOY_APP_ID {
        get {
            return Instance.TAPJOY_APP_ID;
        }
    }
    
    public static string TAPJOY_APP_SECRET {
        get {
            return Instance.TAPJOY_APP_SECRET;
        }
    }
    
    public static string MAT_ADVERT_ID {
        get {
            return Instance.MAT_ADVERT_ID;
        }
    }
    
    public static string MAT_APP_SECRET {
        get {
            return Instance.MAT_APP_SECRET;
        }
    }
    
    public static string APPSFLYER_DEV_KEY {
        get {
            return Instance.APPSFLYER_DEV_KEY;
        }
    }
    
    public static string FLURRY_ID {
        get {
            return Instance.FLURRY_ID;
        }
    }
    
    public static string TUTORIAL_NAME {
        get {
            return Instance.TUTORIAL_NAME;
        }
    }

    /// <summary>
    /// Alias of PROJECT_NAME, so both return the same string.
    /// </summary>
    public static string CLUB_NAME
    {
        get
        {
            // Goes through the PROJECT_NAME property, so it also triggers the project load.
            return PROJECT_NAME;
        }
    }
    			    
				
    public static string METRICS_URL
    {
        get
        {
            return Instance.METRICS_URL;
        }
    }
    
    public static string HOCKEY_APP_ID
    {
        get 
        { 
            return Instance.HOCKEY_APP_ID;
        }
    }
    
    public static string FYBER_APP_ID
    {
        get
        { 
            return Instance.FYBER_APP_ID;
        }
    }

    public static string FYBER_SECURITY_TOKEN
    {
        get
        {
            return Instance.FYBER_SECURITY_TOKEN;
        }
    }
    
    public static string FYBER_APPLOVIN_KEY
    {
        get {
            return Instance.FYBER_APPLOVIN_KEY;
        }
    }
    
    public static string APPODEAL_APP_KEY
    {
        get {
            return Instance.APPODEAL_APP_KEY;
        }
    }
    
    public static string GOOGLE_PROJECT_NUMBER
    {
        get {
            return Instance.GOOGLE_PROJECT_NUMBER;
        }
    }
    
    public static string CLIENT_TYPE
    {
        get
        {
            return Instance.CLIENT_TYPE;
        }
    }
    
    public static int REMOTE_TYPE_ID
    {
        get {
            return Instance.REMOTE_TYPE_ID;
        }
    }

    public static string DEFAULT_HTTP_SCHEME 
    {
        get {
            return Instance.DEFAULT_HTTP_SCHEME;
        }
    }

    public static long NEEDED_TOTAL_MEMORY
    {
        get {
            return Instance.NEEDED_TOTAL_MEMORY;
        }
    }

    public static string DOWNLOAD_OLD_VERSION_URL
    {
        get {
            return Instance.DOWNLOAD_OLD_VERSION_URL;
        }
    }

    public static bool IS_GPU_SUPPORTED
    {
        get {
            // Matches names containing "adreno", then any non-digits, then 205, followed by either
            // the end or at least one non-digit. "Adreno (TM) 205" matches, which makes the result
            // false. "Adreno 2050" does not match and gives true. RegexOptions.IgnoreCase makes
            // letter case irrelevant.
            string regex = ".*" + "adreno" + @"\D*205(?(\z)\z|\D+.*)";
            string graphDeviceName = SystemInfo.graphicsDeviceName;

            bool res = Regex.Match(graphDeviceName, regex, RegexOptions.IgnoreCase).Success;
            return !res;
        }
    }

    public static bool IS_MEMORY_TRIM_NEEDED
    {
        get {
            // True for any positive NEEDED_TOTAL_MEMORY. Zero or a negative value means no
            // trimming.
            return NEEDED_TOTAL_MEMORY > 0;
        }
    }

    public static string LOGIN_PARAMS {
        get
        {
            // Base feature list. Optional features are appended with a leading comma depending on
            // remote flags, video-offer support, the configured games and the pro category
            // setting. The string is rebuilt on every read, so flag changes show up on the next
            // access.
            string loginParams = "messaging,crosslogin,externalgames,authtokens,change_server,sticky_gifts,giftlessevents,claim_bonuses,gift_offer,weekly_tns,new_profile";       
            
            // Note the inverted flag: daily_marathon is added when the daily bonus is not marked
            // unavailable. The lottery check below works the same way.
            if (!RemoteConfig.DailyBonusUnavailable)
            {
                loginParams += ",daily_marathon";
            }
            
            if (RemoteConfig.DailyQuestsAvaliable) 
            {
                loginParams += ",daily_quests";
            }
            
            if (OffersManager.IsSupportVideoOffers)
            {
                loginParams += ",videooffers";
            }
            
            if (!RemoteConfig.LotteryUnavailable) 
            {
                loginParams += ",scratchlottery";
            }                    

            // GAMES_ID comes from the project file, so each game token appears only when that game
            // is configured.
            if (AppConfig.GAMES_ID.Contains(GameID.POKER))
            {
                loginParams += ",texaspoker";
            }

            if (AppConfig.GAMES_ID.Contains(GameID.ROULETTE))
            {
                loginParams += ",roulette,earlyspin";
            }

            if (AppConfig.GAMES_ID.Contains(GameID.BLACKJACK))
            {
                loginParams += ",blackjack";
            }

            if (Instance.SUPPORT_PRO_CATEGORY) 
            {
                loginParams += ",pro_desks";
            }
            
            return string.Join(" ", 
                               new string[] {
                                   "-V" + loginParams,
                                   string.Format("-A{0}", HWUtils.getBundleIdentifier()),
                                   string.Format("-Z{0}", WWW.EscapeURL(Account.instance.Magic)),
                                   string.Format("-v{0}", PROTOCOL_VERSION),
                                   string.Format("-q{0}", WWW.EscapeURL(HWUtils.getDeviceType())),
                                   string.Format("-U{0}", WWW.EscapeURL(HWUtils.getUDIDList(Account.instance.Magic))),
                                   string.Format("-m{0}", WWW.EscapeURL(HWUtils.getBundleVersion())),
                                   string.Format("-l{0}_{1}", HWUtils.getLanguageCode(), HWUtils.getCountryCode()),
                                   string.Format("-L{0}", Language.Current),
                                   string.Format("-e{0}", HWUtils.getTimeZone())
                               });
        }
    }

    #region Common think
    public static bool IS_TANGO 
    {
        get {
            return Instance.IS_TANGO;
        }
    }

    public static bool IS_ODNOKLASSNIKI
    {
        get {
            return Instance.IS_ODNOKLASSNIKI;
        }
    }

    public static string PPE_FIN_3_SPINS
    {
        get {
            return Instance.PPE_FIN_3_SPINS;
        }
    }

    public static string PPE_WIN_3_SPINS
    {
        get {
            return Instance.PPE_WIN_3_SPINS;
        }
    }
    #endregion

    #region Social Configs
    public static bool SUPPORT_FACEBOOK
    {
        get { 
            // Support is inferred from the app ID being non-empty, not from a separate flag.
            return !string.IsNullOrEmpty(FACEBOOK_APP_ID);
        }
    }

    public static string FACEBOOK_APP_ID
    {
        get {
            return Instance.FACEBOOK_APP_ID;
        }
    }

    public static string FACEBOOK_APP_SUFFIX
    {
        get {
            return Instance.FACEBOOK_APP_SUFFIX;
        }
    }

    public static string FACEBOOK_APP_SECRET
    {
        get {
            return Instance.FACEBOOK_APP_SECRET;
        }
    }

    public static Project.UrlScheme[] URL_SCHEMES
    {
        get {
            return Instance.URL_SCHEMES;
        }
    }

    public static string TANGO_APP_ID
    {
        get {
            return Instance.TANGO_APP_ID;
        }
    }

    public static string YAHOO_APP_ID
    {
        get {
            return Instance.YAHOO_APP_ID;
        }
    }

    public static string AIPIN_QQ_APP_ID
    {
        get {
            return Instance.AIPIN_QQ_APP_ID;
        }
    }

    public static string IAPPPAY_APP_ID
    {
        get {
            return Instance.IAPPPAY_APP_ID;
        }
    }

    public static string IAPPPAY_APP_KEY
    {
        get {
            return Instance.IAPPPAY_APP_KEY;
        }
    }

    public static string ODNOKLASSNIKI_APP_ID
    {
        get {
            return Instance.ODNOKLASSNIKI_APP_ID;
        }
    }

    public static string ODNOKLASSNIKI_SCHEME
    {
        get {
            return Instance.ODNOKLASSNIKI_SCHEME;
        }
    }

    public static string VIBER_APP_ID
    {
        get {
            return Instance.VIBER_APP_ID;
        }
    }
    #endregion

    #region Screens Configure
    public static Type SPLASH_TYPE
    {
        get {
            return Instance.SPLASH_TYPE;
        }
    }

    public static string AVAIBLE_LOGIN_TYPES 
    {
        get {
            return Instance.AVAIBLE_LOGIN_TYPES;
        }
    }
    #endregion

    #region Available Features

    public static bool SUPPORT_VIP
    {
        get {
            return Instance.SUPPORT_VIP;
        }
    }
    
    public static bool SUPPORT_MULTIVIEW 
    {
        get {
            // Any mode other than Disable counts as supported.
            return MULTIVIEW_MODE != Project.MultiviewMode.Disable;
        }
    }
    
    public static Project.MultiviewMode MULTIVIEW_MODE
    {
        get {
            return Instance.MULTIVIEW_MODE;
        }
    }
    
    public static bool SUPPORT_LOTTERY
    {
        get {
            return Instance.SUPPORT_LOTTERY;
        }
    }
    
    public static Project.SendChipsMode SEND_CHIPS_MODE
    {
        get {
            return Instance.SEND_CHIPS_MODE;
        }
    }

    public static bool SUPPORT_SUPPORT
    {
        get {
            return Instance.SUPPORT_SUPPORT;
        }
    }

    public static bool SUPPORT_OFFERWALL
    {
        get {
            return Instance.SUPPORT_OFFERWALL;
        }
    }

    public static bool SUPPORT_VIDEOOFFERS 
    {
        get {
            return Instance.SUPPORT_VIDEOOFFERS;
        }
    }

    public static bool SUPPORT_DAILY_BONUS
    {
        get {
            return Instance.SUPPORT_DAILY_BONUS;
        }
    }

    public static bool SUPPORT_DAILYQUESTS 
    {
        get {
            return Instance.SUPPORT_DAILYQUESTS;
        }
    }
    #endregion

    public static RegionSettings REGION_SETTINGS
    {
        get {
            return Instance.REGION_SETTINGS;
        }
    }

    public static string PLAYPHONE_APP_SECRET 
    {
        get {
            return Instance.PLAYPHONE_APP_SECRET;
        }
    }

    public static Project.Bundle[] BUNDLES
    {
        get {
            return Instance.BUNDLES;
        }
    }

    public static Project.ContentProvider CONTENT_PROVIDER
    {
        get {
            return Instance.CONTENT_PROVIDER;
        }
    }

    public static Project.ContentProvider[] AVAILABLE_CONTENT_PROVIDERS
    {
        get {
            return Instance.AVAILABLE_CONTENT_PROVIDERS;
        }
    }
    
    public static string GCM_SENDER_ID
    {
        get {
            return Instance.GCM_SENDER_ID;
        }
    }
        
    public static SharedPreferenceNames SHARED_PREFERENCE_NAMES
    {
        get {
            return Instance.SHARED_PREFERENCE_NAMES;
        }
    }

    public static string DEFAULT_URL_SCHEME
    {
        get {
            Project.UrlScheme[] schemes = Instance.URL_SCHEMES;
            if((schemes == null) || (schemes.Length == 0))
                return string.Empty;
            
            return schemes[0].Scheme + "://";
        }
    }

    public static string SITE_URL
    {
        get { 
            // Built on every read from RemoteConfig.DomainName and the current account ID, without
            // touching the project file. For example, account ID 42 gives a query of ?uid=42 after
            // the domain.
            return string.Format("{0}/?uid={1}", RemoteConfig.DomainName, Account.instance.ID);
        }
    }

    public static string RATE_ME_LINK
    {        
        get {
            string googleMarketLinkBaseFmt = "https://play.google.com/store/apps/details?id={0}";
            
            if(HWUtils.IsGooglePlayInstalled())
                return string.Format("market://details?id={0}", HWUtils.getBundleIdentifier());
            
            return string.Format(googleMarketLinkBaseFmt, HWUtils.getBundleIdentifier());
        }
    }

    public static string PROTOCOL_VERSION
    {
        get {
            // Fixed value, sent as the -v part of LOGIN_PARAMS.
            return "30";
        }
    }

    public static int UPLOAD_AVATAR_SIZE
    {
        get {
            // Read from RemoteConfig rather than from the project file.
            return RemoteConfig.UploadAvatarSize;
        }
    }

    public static int NICK_MAX_LENGTH
    {
        get {
            // Fixed limit, not read from the project file.
            return 11;
        }
    }

    /// <summary>
    /// Reads through Instance, so the project is loaded on first access if no other setting has
    /// loaded it yet.
    /// </summary>
    public static int MULTIVIEW_LEVEL_RESTRICTION
    {
        get {
            return Instance.MULTIVIEW_LEVEL_RESTRICTION;
        }
    }

    public static bool MULTIVIEW_DEFAULT_STATE
    {
        get {
            return Instance.MULTIVIEW_DEFAULT_STATE;
        }
    }

    public static string DEFAULT_PROXY_URL
    {
        // The getter and setter touch only the static field, so using this property never loads
        // the project file.
        get { return AppConfig.m_DefaultProxyURL; }
        set { AppConfig.m_DefaultProxyURL = value; }
    }
}
