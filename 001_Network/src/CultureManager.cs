/// <summary>
/// Date and time format strings, each read from Language.Get by key, with a default pattern such as
/// "d.MM.yyyy" passed along.
/// </summary>
public static class CultureManager
{
	public static string ShortDatePattern { get { return Language.Get("SHORT_DATE_PATTERN", true, "d.MM.yyyy"); } }
    public static string ShortTimePattern { get { return Language.Get("SHORT_TIME_PATTERN", true, "H:mm"); } }
    public static string ShortDateTimePattern { get { return Language.Get("SHORT_DATE_TIME_PATTERN", true, "d.MM.yyyy, H:mm"); } }
}
