using UnityEngine;

/// <summary>
/// The game's access to the saved settings (UnityEngine.PlayerPrefs). Each change is saved at once,
/// so nothing is lost when the app is killed.
/// </summary>
public static class PlayerPrefsController
{
	#region Public methods
	/// <summary>
	/// The number stored under _Key, or _Default when there is none.
	/// </summary>
	public static int GetInt(string _Key, int _Default = 0)
	{
		return PlayerPrefs.GetInt(_Key, _Default);
	}

	public static void SetInt(string _Key, int _Value)
	{
		PlayerPrefs.SetInt(_Key, _Value);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// The text stored under _Key, or _Default (which may be null) when there is none.
	/// </summary>
	public static string GetString(string _Key, string _Default = "")
	{
		return PlayerPrefs.GetString(_Key, _Default);
	}

	/// <summary>
	/// Stores the text; null is stored as an empty text.
	/// </summary>
	public static void SetString(string _Key, string _Value)
	{
		PlayerPrefs.SetString(_Key, _Value ?? string.Empty);
		PlayerPrefs.Save();
	}

	public static bool HasKey(string _Key)
	{
		return PlayerPrefs.HasKey(_Key);
	}

	/// <summary>
	/// Removes the value under _Key, if any.
	/// </summary>
	public static void DeleteKey(string _Key)
	{
		PlayerPrefs.DeleteKey(_Key);
		PlayerPrefs.Save();
	}
	#endregion
}
