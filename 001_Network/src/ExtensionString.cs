using System.Globalization;

/// <summary>
/// Short forms for building command texts: "ADDBUDDY -u{0}".F(id).
/// </summary>
public static class ExtensionString
{
	public static string F(this string _Format, params object[] _Args)
	{
		return string.Format(CultureInfo.InvariantCulture, _Format, _Args);
	}
}
