using System.IO;
using UnityEngine;

/// <summary>
/// The device's folders for cached and kept files.
/// </summary>
public static class HWPath
{
	public static string TemporaryCachePath {
		get { return Application.temporaryCachePath; }
	}

	public static string PersistentDataPath {
		get { return Application.persistentDataPath; }
	}

	public static string Combine(string _Path1, string _Path2)
	{
		return Path.Combine(_Path1, _Path2);
	}
}
