using System;
using System.Collections.Specialized;
using System.Text;

/// <summary>
/// Reading and building the query part of URLs.
/// </summary>
public static class UrlTools
{
	/// <summary>
	/// Query parameters by name; ToString gives them back as "a=1&amp;b=2", escaped.
	/// </summary>
	public class HttpValueCollection : NameValueCollection
	{
		public override string ToString()
		{
			StringBuilder query = new StringBuilder();
			foreach (string key in AllKeys) {
				if (query.Length > 0)
					query.Append('&');
				query.Append(Uri.EscapeDataString(key ?? string.Empty)).Append('=').Append(Uri.EscapeDataString(this[key] ?? string.Empty));
			}
			return query.ToString();
		}
	}

	public static class HttpUtility
	{
		/// <summary>
		/// Adds "name=value" to the URL's query, after '?' or '&amp;' as the URL already has one.
		/// </summary>
		public static string AddParam(string _Url, string _Name, string _Value)
		{
			string separator = _Url.IndexOf('?') < 0 ? "?" : (_Url.EndsWith("?") || _Url.EndsWith("&") ? string.Empty : "&");
			return _Url + separator + Uri.EscapeDataString(_Name) + "=" + Uri.EscapeDataString(_Value ?? string.Empty);
		}

		/// <summary>
		/// Reads "?a=1&amp;b=2" (the '?' is optional) into _Values; a later value of a name replaces
		/// an earlier one.
		/// </summary>
		public static void ParseQueryString(string _Query, Encoding _Encoding, HttpValueCollection _Values)
		{
			if (string.IsNullOrEmpty(_Query))
				return;
			foreach (string pair in _Query.TrimStart('?').Split('&')) {
				if (pair.Length == 0)
					continue;
				int equals = pair.IndexOf('=');
				string name = equals < 0 ? pair : pair.Substring(0, equals);
				string value = equals < 0 ? string.Empty : pair.Substring(equals + 1);
				_Values[Unescape(name)] = Unescape(value);
			}
		}

		private static string Unescape(string _Text)
		{
			return Uri.UnescapeDataString(_Text.Replace('+', ' '));
		}
	}
}
