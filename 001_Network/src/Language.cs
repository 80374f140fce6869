using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Maintains the current language.
/// </summary>
public class Language : MonoBehaviour
{
    #region Constants
    /// <summary>
    /// PlayerPrefs key for the language the user last chose explicitly.
    /// </summary>
    private const string LOCALIZATION_KEY = "M2H_lastLanguage";

    private const string ASSET_INFO_NAME = "Languages/LanguagesInfo";
    #endregion

    #region Fields

    private static Language instance;

    private static readonly List<string> RTL_LANGUAGE_CODES = new List<string> { "ar", "he" };

    private static LanguagesInfo m_Info;

    /// <summary>
    /// Contains all available languages.
    /// </summary>
    private static List<string> m_AvailableLanguages;

    /// <summary>
    /// The currently loaded language.
    /// </summary>
    private static string m_CurrentLanguage;

    private static bool m_IsRTL;

    private static Dictionary<string, Dictionary<string, object>> m_CurrentEntrySheets;

    private static bool m_ShowLanguageKeys = false;

    private static Dictionary<string, string> m_CodeToName = new Dictionary<string, string>();
    #endregion

    #region Constructor

    /// <summary>
    /// Runs once, on first use of any Language member, and only in play mode. The info asset must
    /// load before LoadAvailableLanguages and Default read it.
    /// </summary>
    static Language()
    {
        if (Application.isPlaying)
        {
            PluginUtility.CreateSinglton<Language>();

            m_Info = LoadInfoFile();

            m_CodeToName = m_Info.CodeToName;
            if (m_CodeToName == null)
            {
                Print.LogError("Cant load languages file");
            }

            LoadAvailableLanguages();

            // Grab the last loaded localization file during our previous session
            string lastLanguage = PlayerPrefsController.GetString(LOCALIZATION_KEY, string.Empty).ToLower();
            // The saved language is used only if it is still bundled and not remotely disabled.
            // Otherwise the default is used.
            if (!string.IsNullOrEmpty(lastLanguage) && m_AvailableLanguages.Contains(lastLanguage) &&
                IsSupportLanguage(lastLanguage))
            {
                SwitchLanguage(lastLanguage);
            }
            else
            {
                // Passing true keeps the default out of PlayerPrefs, so later launches still
                // follow the system language.
                SwitchLanguage(Language.Default, true);
            }
        }
    }

    private void Awake()
    {
        instance = this;
    }
    #endregion

    #region Properties

    /// <summary>
    /// All available languages.
    /// </summary>
    public static List<string> All
    {
        get
        {
            return m_AvailableLanguages;
        }
    }

    public static string Default
    {
        get
        {
            // The system language is used only if it is bundled and supported. Otherwise the
            // configured code is lowercased, for example "EN" becomes "en".
            if (m_Info.UseSystemLanguagePerDefault)
            {
                string code = HWUtils.getCurrentLanguage().ToLower();
                if (m_AvailableLanguages.Contains(code + string.Empty) && IsSupportLanguage(code))
                {
                    return code;
                }
            }

            return m_Info.DefaultLangCode.ToLowerInvariant();
        }
    }

    /// <summary>
    /// The currently loaded language.
    /// </summary>
    public static string Current
    {
        get
        {
            return m_CurrentLanguage;
        }
    }


    public static bool ShowLanguageKeys
    {
        get
        {
            return m_ShowLanguageKeys;
        }
        set
        {
            m_ShowLanguageKeys = value;
        }
    }

    public static bool IsRTL
    {
        get
        {
            return m_IsRTL;
        }
    }

    #endregion

    #region MonoBehaviour Methods

    private void Start()
    {
        // Unsubscribed in OnDestroy, so remote updates never call into a destroyed instance.
        RemoteConfig.OnUpdateConfig += UpdateRemoteConfig;
    }

    private void OnDestroy()
    {
        RemoteConfig.OnUpdateConfig -= UpdateRemoteConfig;
    }
    #endregion

    #region Methods

    /// <summary>
    /// Returns null when the asset is missing or the JSON fails to parse. Parse exceptions are
    /// logged, not thrown.
    /// </summary>
    public static Dictionary<string, object> LoadLanguageFile(string _Language, string _SheetTitle)
    {
        TextAsset sheetAsset = LoadAsset(_Language, _SheetTitle);

        if (sheetAsset == null)
        {
            return null;
        }

        try
        {
            // Deserialize the json file
            return MiniJSON.Deserialize(sheetAsset.text) as Dictionary<string, object>;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

        return null;
    }

    /// <summary>
    /// Switch from the currently loaded language to another.
    /// </summary>
    /// <param name="_Language">The localization text file to load.</param>
    public static bool SwitchLanguage(string _Language, bool _SwitchToDefault = false)
    {
        // If the language asset is available, switch to it
        if (m_AvailableLanguages.Contains(_Language + string.Empty))
        {
            DoSwitch(_Language, _SwitchToDefault);
            return true;
        }
        else
        {
            // The first available language is used only when no language has been loaded yet. The
            // method still returns false in that case.
            Print.LogError("Could not switch from language " + m_CurrentLanguage + " to " + _Language);
            // If the currentLanguage is still not set, try to switch to any language, as a last-resort
            if (string.IsNullOrEmpty(m_CurrentLanguage))
            {
                if (m_AvailableLanguages.Count > 0)
                {
                    DoSwitch(m_AvailableLanguages[0], _SwitchToDefault);
                    Print.LogError("Switched to " + m_CurrentLanguage + " instead");
                }
                else
                    Print.LogError("Please verify that you have the file: Resources/Languages/" + _Language +
                                   string.Empty);
            }
        }

        return false;
    }

    public static string GetLocalizedName(string _Code)
    {
        if (!m_CodeToName.ContainsKey(_Code))
        {
            return "UNKNOWN";
        }

        return m_CodeToName[_Code];
    }

    /// <summary>
    /// Get a text using the given key from the currently loaded language.
    /// </summary>
    /// <param name="_Key">The key in the localization text file to look up.</param>
    /// <param name="_Verbose">Whether to generate warnings in the console when the requested information is not available.</param>
    /// <param name="_Default">The value that will be returned in case there is no value associated with the provided key</param>
    /// <returns>The value corresponding to the key, or _Default if the key has not been set, or
    /// the value corresponding to the key, or a warning message otherwise.</returns>
    public static string Get(string _Key, bool _Verbose = false, string _Default = null)
    {
        // The first entry of SheetTitles is the default sheet, so that list must not be empty.
        return Get(_Key, m_Info.SheetTitles[0], _Verbose, _Default);
    }

    /// <summary>
    /// Get a String using the given key from the currently loaded language and the provided sheet
    /// </summary>
    /// <param name="_Key">The key which identifies the String</param>
    /// <param name="_SheetTitle">The Name of the SpreadSheet that the key is part of</param>
    /// <param name="_Verbose">Whether to generate warnings in the console when the requested information is not available.</param>
    /// <param name="_Default">The value that will be returned in case there is no value associated with the provided key</param>
    /// <returns>The value corresponding to the key, or _Default if the key has not been set, or  
    /// the value corresponding to the key, or a warning message otherwise.</returns>
    public static string Get(string _Key, string _SheetTitle, bool _Verbose = false, string _Default = null)
    {
        // Key display mode bypasses every lookup and returns the key itself.
        if (ShowLanguageKeys)
        {
            return _Key;
        }

        if (_Key == null)
        {
            if (!_Verbose)
            {
                Print.LogError("The key is null!");
            }

            return (_Default == null) ? ("KEY IS NULL") : _Default;
        }

        if (_SheetTitle == null)
        {
            if (!_Verbose)
            {
                Print.LogError("The sheetTitle is null!");
            }

            return (_Default == null) ? ("SHEET IS NULL") : _Default;
        }

        if ((m_CurrentEntrySheets == null) || (!m_CurrentEntrySheets.ContainsKey(_SheetTitle)))
        {
            if (!_Verbose)
            {
                if (m_CurrentEntrySheets == null)
                {
                    Print.LogError("I don't have any sheets!");
                }
                else
                {
                    Print.LogError("The sheet with title " + "\"" + _SheetTitle + "\"" + " does not exist!");
                }
            }

            return (_Default == null) ? ("MISSING SHEET:" + _SheetTitle) : _Default;
        }

        if (m_CurrentEntrySheets[_SheetTitle] == null || !m_CurrentEntrySheets[_SheetTitle].ContainsKey(_Key))
        {
            if (!_Verbose)
            {
                Print.LogError("MISSING LANG:" + _Key);
            }

            return (_Default == null) ? ("MISSING LANG:" + _Key) : _Default;
        }

        // return the localized text
        return (string)m_CurrentEntrySheets[_SheetTitle][_Key];
    }

    public static string Format(string _Key, params object[] _Args)
    {
        return Utility.StringFormat(Get(_Key), _Args);
    }

    private static LanguagesInfo LoadInfoFile()
    {
        return Resources.Load<LanguagesInfo>(ASSET_INFO_NAME);
    }

    private static void UpdateRemoteConfig()
    {
        // Remote updates that arrive before Awake has set the instance are ignored.
        if (instance == null)
        {
            return;
        }

        // If the current language becomes remotely disabled, the app switches to the default
        // without saving it, then restarts so all texts reload.
        if (!IsSupportLanguage(m_CurrentLanguage))
        {
            SwitchLanguage(Language.Default, true);

            GameManager.instance.RestartApp();
        }
    }

    private static void LoadAvailableLanguages()
    {
        m_AvailableLanguages = new List<string>();

        // Both codes and sheets are required. Otherwise the list stays empty and every switch
        // fails.
        if (m_Info.LanguageCodes == null || m_Info.LanguageCodes.Count <= 0 || m_Info.SheetTitles == null ||
            m_Info.SheetTitles.Count <= 0)
        {
            Print.Log("No languages available");
            return;
        }

        // The list is ordered by the platform's code list, not the asset's. A code must appear in
        // both. The asset lookup is case-sensitive, and the stored code is lowercased.
        foreach (LanguageCodes.Code code in LanguageCodes.GetAll(Application.platform))
        {
            if (!IsSupportLanguage(code.Name))
            {
                continue;
            }

            if (m_Info.LanguageCodes.Contains(code.Name))
            {
                m_AvailableLanguages.Add((code.Name + string.Empty).ToLowerInvariant());
            }
        }

        Print.Log("Available languages: " + string.Join("\n", m_AvailableLanguages.ToArray()));
    }

    private static bool IsSupportLanguage(string _Code)
    {
        // Until the remote list exists, every language counts as supported, and the Korean OS
        // check below is also skipped.
        if (RemoteConfig.UnsupportedLanguages == null)
        {
            return true;
        }

        // Korean is rejected on OS versions starting with "2.3".
        if (_Code == "ko" && HWUtils.getOSVersion().StartsWith("2.3"))
        {
            return false;
        }

        // Codes are matched against the remote list ignoring case.
        return
            RemoteConfig.UnsupportedLanguages.FirstOrDefault(
                r => string.Compare(_Code, r, StringComparison.OrdinalIgnoreCase) == 0) == null;
    }

    private static void DoSwitch(string _Language, bool _SwitchToDefault)
    {
        // Lowercased to match the lowercase available list and the resource folder names.
        _Language = _Language.ToLower();
        if (!_SwitchToDefault)
        {
            PlayerPrefsController.SetString(LOCALIZATION_KEY, _Language + string.Empty);
        }

        m_CurrentLanguage = _Language;
        m_IsRTL = RTL_LANGUAGE_CODES.Contains(_Language);
        // A fresh dictionary ensures no sheet from the previous language survives. A sheet that
        // fails to load is stored as null.
        m_CurrentEntrySheets = new Dictionary<string, Dictionary<string, object>>();

        foreach (string sheetTitle in m_Info.SheetTitles)
        {
            // Load the file and set the current language to it
            m_CurrentEntrySheets[sheetTitle] = LoadLanguageFile(_Language, sheetTitle);
        }

        Print.Log("Switch language: " + _Language);
    }

    private static TextAsset LoadAsset(string _Language, string _SheetTitle)
    {
        // For example, sheet "Menu" and code "FR" load Resources/Languages/Menu/fr.
        return Resources.Load<TextAsset>(string.Format("Languages/{0}/{1}", _SheetTitle, _Language.ToLower()));
    }
    #endregion
}
