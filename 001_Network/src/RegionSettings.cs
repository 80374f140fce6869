using System;
using System.Xml.Linq;

/// <summary>
/// The region the build is made for, from &lt;REGION_SETTINGS TYPE=".."/&gt; of the PROJECT file. The
/// names are those of RegionSettingsType (BugReport.cs): "Default" or "Japan"; missing gives
/// "Default". It is kept as the name so that the settings do not depend on that file.
/// </summary>
public class RegionSettings
{
	public const string DEFAULT_TYPE = "Default";

	#region Properties
	public string Type { get; private set; }

	public bool IsDefault
	{
		get { return string.Equals(Type, DEFAULT_TYPE, StringComparison.OrdinalIgnoreCase); }
	}
	#endregion

	public RegionSettings()
		: this(null)
	{
	}

	public RegionSettings(XElement _Settings)
	{
		string type = _Settings.GetStrAttr("TYPE", DEFAULT_TYPE).Trim();
		Type = type.Length == 0 ? DEFAULT_TYPE : type;
	}
}
