/*
 * Settings asset that Language loads from Resources, listing the sheet titles, the language codes
 * and their names, and the default code, which Language lower-cases before use.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Settings asset describing the available languages and sheets.
/// </summary>
[System.Serializable]
public class LanguagesInfo : ScriptableObject
{
    public bool UseSystemLanguagePerDefault = true;
    public string DefaultLangCode = "EN";
    public List<string> SheetTitles = new List<string>();
    public List<string> LanguageCodes = new List<string>();
    public List<string> LanguageNames = new List<string>();

    public Dictionary<string, string> CodeToName
    {
        get
        {
            // Codes and names pair by index, so unequal counts give null, and a repeated code
            // keeps the name at its last index.
            if (LanguageCodes.Count != LanguageNames.Count)
            {
                return null;
            }

            Dictionary<string, string> codeToName = new Dictionary<string, string>();
            for (int index = 0; index < LanguageCodes.Count; index++)
            {
                codeToName[LanguageCodes[index]] = LanguageNames[index];
            }

            return codeToName;
        }
    }
}
