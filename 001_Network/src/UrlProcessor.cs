using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens the links the app follows: web pages, store pages of other games, links in messages and
/// pushes. A link of the app's own schemes ("pil://cmd/playnow?desk_id=..&amp;server_id=..", or
/// one of AppConfig.URL_SCHEMES) is a command the app carries out itself when commands are
/// allowed; every other link goes to the device (Application.OpenURL).
/// </summary>
public static class UrlProcessor
{
	#region Constants

	/// <summary>The scheme of the commands that pushes and messages carry.</summary>
	public const string COMMAND_SCHEME = "pil";

	private const string COMMAND_HOST = "cmd";
	private const string COMMAND_PLAYNOW = "playnow";
	private const string PARAM_CMD = "cmd";
	private const string PARAM_DESK_ID = "desk_id";
	private const string PARAM_SERVER_ID = "server_id";
	private const string PARAM_REFERRER = "referrer";

	#endregion

	#region Public methods

	/// <summary>
	/// Opens _Url. With _ProcessCommands a link of the app's own schemes is carried out inside the
	/// app instead of being handed to the device. _Query, when given, is meant for the app that
	/// the link opens: a store page gets it as its install referrer, any other link as extra query
	/// parameters.
	/// </summary>
	public static void Open(string _Url, bool _ProcessCommands = false, string _Query = null)
	{
		if (string.IsNullOrEmpty(_Url))
		{
			Print.LogWarning("UrlProcessor: empty url");
			return;
		}

		string url = _Url.Trim();
		if (IsCommand(url))
		{
			if (_ProcessCommands)
			{
				ProcessCommand(url);
			}
			else
			{
				Print.LogWarning("UrlProcessor: command links are not allowed here: " + url);
			}
			return;
		}

		if (!string.IsNullOrEmpty(_Query))
		{
			url = AddQuery(url, _Query);
		}

		Print.Log("UrlProcessor: open " + url);
		Application.OpenURL(url);
	}

	/// <summary>
	/// True for a link of the app's own schemes ("pil" and AppConfig.URL_SCHEMES).
	/// </summary>
	public static bool IsCommand(string _Url)
	{
		string scheme = GetScheme(_Url);
		if (string.IsNullOrEmpty(scheme))
		{
			return false;
		}

		if (string.Equals(scheme, COMMAND_SCHEME, StringComparison.OrdinalIgnoreCase))
		{
			return true;
		}

		Project.UrlScheme[] schemes = AppConfig.URL_SCHEMES;
		if (schemes != null)
		{
			foreach (Project.UrlScheme own in schemes)
			{
				if (own != null && string.Equals(own.Scheme, scheme, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
		}

		return false;
	}

	#endregion

	#region Commands

	/// <summary>
	/// Carries out a command link. The command is the path after "cmd/" or the "cmd" parameter,
	/// e.g. "pil://cmd/playnow?desk_id=5&amp;server_id=2" or "casino://?cmd=playnow&amp;..".
	/// </summary>
	private static void ProcessCommand(string _Url)
	{
		Dictionary<string, string> parameters = ParseQuery(_Url);
		string command = GetCommandName(_Url, parameters);

		Print.Log(string.Format("UrlProcessor: command '{0}' from {1}", command, _Url));

		switch (command)
		{
			case COMMAND_PLAYNOW:
				PlayNow(parameters);
				break;
			case "":
				// A bare link of the app's scheme only brings the app to the front.
				break;
			default:
				Print.LogWarning("UrlProcessor: unknown command " + command);
				break;
		}
	}

	/// <summary>
	/// Opens the table the link names (desk_id on server_id) for the logged player's current game;
	/// without a desk, it plays the game's quickest table.
	/// </summary>
	private static void PlayNow(Dictionary<string, string> _Parameters)
	{
		if (Account.instance == null || Account.instance.Status != AccountStatus.Logged)
		{
			Print.LogWarning("UrlProcessor: playnow needs a logged player");
			return;
		}

		string deskText;
		ulong deskID;
		if (!_Parameters.TryGetValue(PARAM_DESK_ID, out deskText) || !ulong.TryParse(deskText, out deskID))
		{
			TableManager.instance.PlayNow(Account.instance.CurrentGame, null);
			return;
		}

		TableInfo table = new TableInfo(Account.instance.CurrentGame);
		table.ID = deskID;
		string serverID;
		if (_Parameters.TryGetValue(PARAM_SERVER_ID, out serverID) && serverID != null)
		{
			table.ServerID = serverID;
		}

		// The table's details (game, places, stakes) come from the server before it is observed.
		TableManager.instance.Observe(table, null, null, true);
	}

	private static string GetCommandName(string _Url, Dictionary<string, string> _Parameters)
	{
		string command;
		if (_Parameters.TryGetValue(PARAM_CMD, out command) && !string.IsNullOrEmpty(command))
		{
			return command.ToLowerInvariant();
		}

		// "scheme://cmd/playnow?.." : the part after "cmd/".
		string rest = StripScheme(_Url);
		int queryStart = rest.IndexOfAny(new char[] { '?', '#' });
		if (queryStart >= 0)
		{
			rest = rest.Substring(0, queryStart);
		}

		string[] parts = rest.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length >= 2 && string.Equals(parts[0], COMMAND_HOST, StringComparison.OrdinalIgnoreCase))
		{
			return parts[1].ToLowerInvariant();
		}
		if (parts.Length == 1 && !string.Equals(parts[0], COMMAND_HOST, StringComparison.OrdinalIgnoreCase))
		{
			return parts[0].ToLowerInvariant();
		}

		return string.Empty;
	}

	#endregion

	#region Url helpers

	private static string GetScheme(string _Url)
	{
		int colon = _Url.IndexOf(':');
		if (colon <= 0)
		{
			return null;
		}

		string scheme = _Url.Substring(0, colon);
		foreach (char c in scheme)
		{
			if (!char.IsLetterOrDigit(c) && c != '+' && c != '-' && c != '.')
			{
				return null;
			}
		}

		return scheme;
	}

	private static string StripScheme(string _Url)
	{
		string scheme = GetScheme(_Url);
		string rest = scheme == null ? _Url : _Url.Substring(scheme.Length + 1);
		return rest.TrimStart('/');
	}

	/// <summary>
	/// The query parameters of _Url, unescaped; a later repeat of a key wins.
	/// </summary>
	private static Dictionary<string, string> ParseQuery(string _Url)
	{
		Dictionary<string, string> result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		int start = _Url.IndexOf('?');
		if (start < 0)
		{
			return result;
		}

		string query = _Url.Substring(start + 1);
		int fragment = query.IndexOf('#');
		if (fragment >= 0)
		{
			query = query.Substring(0, fragment);
		}

		foreach (string pair in query.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
		{
			int eq = pair.IndexOf('=');
			string key = eq < 0 ? pair : pair.Substring(0, eq);
			string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
			result[Uri.UnescapeDataString(key.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
		}

		return result;
	}

	/// <summary>
	/// A store page ("market:" or a Play Store web page) gets _Query as its referrer parameter, so
	/// the installed game receives it; any other link gets the parameters appended.
	/// </summary>
	private static string AddQuery(string _Url, string _Query)
	{
		string query = _Query.TrimStart('?', '&');
		if (query.Length == 0)
		{
			return _Url;
		}

		string separator = _Url.Contains("?") ? "&" : "?";
		if (IsStorePage(_Url))
		{
			return _Url + separator + PARAM_REFERRER + "=" + Uri.EscapeDataString(query);
		}

		return _Url + separator + query;
	}

	private static bool IsStorePage(string _Url)
	{
		return _Url.StartsWith("market:", StringComparison.OrdinalIgnoreCase)
			|| _Url.IndexOf("play.google.com/store", StringComparison.OrdinalIgnoreCase) >= 0;
	}

	#endregion
}
