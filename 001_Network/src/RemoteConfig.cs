using System;

/// <summary>
/// Settings the server sends after login. Until they arrive every value stays at its default,
/// which the callers read as "not restricted".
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
	#endregion
}
