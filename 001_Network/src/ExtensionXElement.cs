/*
 * Reads attributes and nodes from the server's XML replies without throwing on absent data. The
 * two select helpers turn a null node into no result: null for one element, an empty array for
 * many. Every typed getter goes through GetStrAttr. A null element, a missing attribute and text
 * that does not parse therefore all end in the caller's default. Numbers are parsed with the
 * invariant culture, so a reply reads the same whatever the device's locale is.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

/// <summary>
/// XPath selection and typed attribute reading for the server's XML replies. A missing node or
/// attribute, or one that does not parse, gives the default value.
/// </summary>
public static class ExtensionXElement
{
	#region Select
	public static XElement SelectSingleElement(this XNode _Node, string _Path, IXmlNamespaceResolver _Resolver = null)
	{
		// Because a null node gives null instead of an exception, selections can be chained, and a
		// missing step only makes the final result null.
		return _Node == null ? null : _Node.XPathSelectElement(_Path, _Resolver);
	}

	public static IEnumerable<XElement> SelectElements(this XNode _Node, string _Path, IXmlNamespaceResolver _Resolver = null)
	{
		// Callers can run foreach over the result without a null check.
		return _Node == null ? new XElement[0] : _Node.XPathSelectElements(_Path, _Resolver);
	}
	#endregion

	#region Attributes
	public static string GetStrAttr(this XElement _Element, string _Name, string _Default = null)
	{
		XAttribute attr = _Element == null ? null : _Element.Attribute(_Name);
		return attr == null ? _Default : attr.Value;
	}

	public static int GetIntAttr(this XElement _Element, string _Name, int _Default = 0)
	{
		int value;
		// TryParse returns false for a null string, so a missing attribute falls to _Default.
		// "12.0", thousands separators and values past int range such as "3000000000" also give
		// the default.
		return int.TryParse(GetStrAttr(_Element, _Name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : _Default;
	}

	public static long GetLongAttr(this XElement _Element, string _Name, long _Default = 0)
	{
		long value;
		return long.TryParse(GetStrAttr(_Element, _Name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : _Default;
	}

	public static ulong GetULongAttr(this XElement _Element, string _Name, ulong _Default = 0)
	{
		ulong value;
		// A negative text such as "-1" does not parse as ulong and gives the default.
		return ulong.TryParse(GetStrAttr(_Element, _Name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : _Default;
	}

	public static float GetFloatAttr(this XElement _Element, string _Name, float _Default = 0f)
	{
		float value;
		// NumberStyles.Float takes a decimal point and an exponent but no group separators, so
		// "1e3" gives 1000 and "1,5" gives the default.
		return float.TryParse(GetStrAttr(_Element, _Name), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : _Default;
	}

	public static double GetDoubleAttr(this XElement _Element, string _Name, double _Default = 0.0)
	{
		double value;
		return double.TryParse(GetStrAttr(_Element, _Name), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : _Default;
	}

	/// <summary>
	/// "1" and "true" read as true, "0" and "false" as false.
	/// </summary>
	public static bool GetBoolAttr(this XElement _Element, string _Name, bool _Default = false)
	{
		string value = GetStrAttr(_Element, _Name);
		if (value == null)
			return _Default;
		// After trimming, " 1 " reads as true. Any other text, such as "yes" or "2", gives the
		// default, not false.
		value = value.Trim();
		if (value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase))
			return true;
		if (value == "0" || string.Equals(value, "false", StringComparison.OrdinalIgnoreCase))
			return false;
		return _Default;
	}

	/// <summary>
	/// A date is sent either as Unix seconds or as a date text.
	/// </summary>
	public static DateTime GetDateTimeAttr(this XElement _Element, string _Name, DateTime _Default)
	{
		string value = GetStrAttr(_Element, _Name);
		long seconds;
		DateTime date;
		// An all-digit value is tried first and is taken as seconds after the Unix epoch in UTC;
		// for example "60" is one minute past it. The result is converted to the device's local
		// time.
		if (long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out seconds))
			return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds).ToLocalTime();
		// Text dates are returned as parsed, with DateTimeStyles.None and no conversion to local
		// time, unlike the seconds form above.
		if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
			return date;
		return _Default;
	}
	#endregion
}
