using System;
using System.Collections.Generic;
using System.Xml.Linq;

/// <summary>
/// One game of the app family as the login reply lists it (GAMES/GAME): what the profile, the
/// achievements and the more-games dialog show, and where to find its app.
/// <code>
/// &lt;GAME GID="0" NAME="poker" TITLE="Poker" ICON_ID="1" PRIORITY="30" NEW="0" ENABLED="1"
///       APP_ENABLED="1" APP_URL="https://..." LAUNCH_URL="pokerist,pokeristhd"/&gt;
/// </code>
/// ENABLED: the game is played in this app; APP_ENABLED: its own app may be offered and opened.
/// LAUNCH_URL is a comma-separated list of URL schemes of the installed app. PRIORITY orders the
/// lists, highest first.
/// </summary>
public class GameInfo
{
	/// <summary>
	/// Lifts or lowers the games of this app above or below every priority the server sends.
	/// </summary>
	private const long CURRENT_APP_ORDER = 1L << 40;

	public GameID ID = GameID.INVALID;
	public string Name = string.Empty;
	public string Title = string.Empty;
	public ulong IconID;
	public string AppURL = string.Empty;
	public string LaunchURL = string.Empty;
	public long Priority;
	public bool New;

	private bool m_Enabled;
	private bool m_EnabledAsApp;

	public GameInfo()
	{
	}

	/// <summary>
	/// A null element is a malformed response and throws. A missing GID gives GameID.INVALID.
	/// </summary>
	public GameInfo(XElement _Game)
	{
		if (_Game == null)
		{
			throw new Exception("Error in XML-response format: Node GAME not found");
		}
		ID = (GameID)((uint)_Game.GetULongAttr("GID", uint.MaxValue));
		Name = _Game.GetStrAttr("NAME", string.Empty);
		Title = _Game.GetStrAttr("TITLE", Name);
		IconID = _Game.GetULongAttr("ICON_ID", 0);
		AppURL = _Game.GetStrAttr("APP_URL", string.Empty);
		LaunchURL = _Game.GetStrAttr("LAUNCH_URL", string.Empty);
		Priority = _Game.GetLongAttr("PRIORITY", 0);
		New = _Game.GetBoolAttr("NEW", false);
		m_Enabled = _Game.GetBoolAttr("ENABLED", true);
		m_EnabledAsApp = _Game.GetBoolAttr("APP_ENABLED", m_Enabled);
	}

	/// <summary>
	/// _AsApp asks whether the game's own app may be offered; otherwise whether the game is
	/// enabled at all.
	/// </summary>
	public bool IsEnabled(bool _AsApp)
	{
		return _AsApp ? m_EnabledAsApp : m_Enabled;
	}

	#region static

	/// <summary>
	/// Selector for Account.GetGames: the games whose app may be offered.
	/// </summary>
	public static readonly Func<GameInfo, bool> EnabledAsApp = _Game => _Game != null && _Game.IsEnabled(true);

	/// <summary>
	/// Order key for Account.GetGames (sorted descending): by priority, with the games of this app
	/// (AppConfig.GAMES_ID) first when _CurrentAppFirst, last otherwise.
	/// </summary>
	public static Func<GameInfo, long> ByPriorityAndCurAppsOrder(bool _CurrentAppFirst)
	{
		return _Game =>
		{
			if (!AppConfig.GAMES_ID.Contains(_Game.ID))
				return _Game.Priority;
			return _CurrentAppFirst ? _Game.Priority + CURRENT_APP_ORDER : _Game.Priority - CURRENT_APP_ORDER;
		};
	}

	/// <summary>
	/// A null input gives an empty list. Games with an unknown GID are kept (they can still be
	/// shown), in the order sent.
	/// </summary>
	public static List<GameInfo> ParseAll(IEnumerable<XElement> _Games)
	{
		List<GameInfo> games = new List<GameInfo>();
		if (_Games != null)
		{
			foreach (XElement game in _Games)
			{
				games.Add(new GameInfo(game));
			}
		}
		return games;
	}

	#endregion
}
