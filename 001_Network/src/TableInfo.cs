using System;
using System.Collections.Generic;
using System.Xml.Linq;

/// <summary>
/// A table of any game as the server lists it: the base of PokerTableInfo, BlackjackTableInfo and
/// RouletteTableInfo. Parse picks the subclass from the table's game. Poker and blackjack send the
/// table as DESK, roulette as TABLE, with the same base attributes and the seated players:
/// <code>
/// &lt;DESK ID="12" SERVER_ID="1" GID="0" PLACES="9" PRIVATE="0" ...game attributes...&gt;
///   &lt;PLAYERS&gt;&lt;PLAYER ID="7" NICK="Ann" .../&gt;&lt;/PLAYERS&gt;
/// &lt;/DESK&gt;
/// </code>
/// GID is the table's GameID; without it a TABLE is roulette and a DESK is poker. Each PLAYER is
/// read by PlayerInfo.Parse for the table's game.
/// </summary>
public class TableInfo
{
	#region Public Properties

	public const ulong INVALID_ID = ulong.MaxValue;

	/// <summary>
	/// ulong.MaxValue (INVALID_ID) marks a table that the server has not created yet.
	/// </summary>
	public ulong ID = INVALID_ID;
	/// <summary>
	/// The game server the table runs on, as GameClient.ChangeServer takes it.
	/// </summary>
	public string ServerID = string.Empty;
	public GameID GameID = GameID.INVALID;
	public Buyin Buyin;
	public int Places;
	public bool Private;
	public bool IsPro;
	public bool IsVip;
	/// <summary>
	/// The chips the player would sit down with (the play-now amount).
	/// </summary>
	public double YourBuyIn;
	/// <summary>
	/// Never null: a table without a PLAYERS list has no players.
	/// </summary>
	public PlayerInfo[] Players = new PlayerInfo[0];
	/// <summary>
	/// Whether the player's stack is topped up to the buy-in by itself when it runs low: the
	/// AUTOREBUY_ENABLED attribute, as for PlayerInfo; the buy-in dialog starts from it.
	/// </summary>
	public bool AutoRebuyEnabled;

	#endregion

	#region Constructors

	public TableInfo()
	{
	}

	public TableInfo(GameID _GameID)
	{
		GameID = _GameID;
	}

	/// <summary>
	/// Reads the attributes every game shares; the subclasses read the rest, and may read Places,
	/// Private and the buy-in again in their own way.
	/// </summary>
	public TableInfo(GameID _GameID, XElement _Node)
	{
		if (_Node == null)
		{
			throw new Exception("Error in XML-response format: Node DESK not found");
		}

		GameID = _GameID;
		ID = _Node.GetULongAttr("ID", INVALID_ID);
		ServerID = _Node.GetStrAttr("SERVER_ID", string.Empty);
		Places = _Node.GetIntAttr("PLACES", 0);
		Private = _Node.GetBoolAttr("PRIVATE", false);
		IsPro = _Node.GetBoolAttr("PRO", false);
		IsVip = _Node.GetBoolAttr("VIP", false);
		YourBuyIn = _Node.GetDoubleAttr("YOUR_BUYIN", 0);
		AutoRebuyEnabled = _Node.GetBoolAttr("AUTOREBUY_ENABLED", false);
		Buyin = new Buyin(_Node);
		Players = PlayerInfo.ParseAll(_Node.SelectElements("PLAYERS/PLAYER"), _GameID);
	}

	#endregion

	/// <summary>
	/// True when the player's real balance reaches the minimum buy-in, as for DeskType and Category.
	/// </summary>
	public bool Available
	{
		get { return Buyin != null && Buyin.Available; }
	}

	/// <summary>
	/// Whether the player with that ID is seated at the table (one of Players).
	/// </summary>
	public bool HasPlayer(ulong _PlayerID)
	{
		foreach (PlayerInfo player in Players)
		{
			if (player != null && player.ID == _PlayerID)
				return true;
		}
		return false;
	}

	/// <summary>
	/// The stakes in the lobby's short form; the subclasses show their own blinds or bets.
	/// </summary>
	public virtual string BlindsToString()
	{
		return Buyin != null ? Buyin.ToString() : string.Empty;
	}

	/// <summary>
	/// Caption to value lines for the table's info box, in display order.
	/// </summary>
	public virtual Dictionary<string, string> GetDescription()
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		dict[Language.Get("LOBBY_POKER_TABLE_PRO_STAKES") + ":"] = BlindsToString();
		if (Buyin != null)
			dict[Language.Get("LOBBY_POKER_TABLE_PRO_BUYINS") + ":"] = Buyin.ToString();
		return dict;
	}

	#region static

	/// <summary>
	/// Builds the subclass for the table's game: PokerTableInfo (PokerTournamentTableInfo for
	/// sit-and-go and shootout desks, DESKTYPE 2..5), RouletteTableInfo or BlackjackTableInfo. A table
	/// of another game (e.g. a friend's table in another app) throws when _Strict, and otherwise gives
	/// a plain TableInfo, enough for ExternalApp.OpenTable. A null node throws.
	/// </summary>
	public static TableInfo Parse(XElement _Node, bool _Strict = true)
	{
		if (_Node == null)
		{
			throw new Exception("Error in XML-response format: Node DESK not found");
		}

		GameID gameID = GetGameID(_Node);
		switch (gameID)
		{
			case GameID.POKER:
				return IsTournamentDesk(_Node) ? new PokerTournamentTableInfo(_Node) : new PokerTableInfo(_Node);
			case GameID.ROULETTE:
				return new RouletteTableInfo(_Node);
			case GameID.BLACKJACK:
				return new BlackjackTableInfo(_Node);
			default:
				if (_Strict)
				{
					throw new Exception(string.Format("Error in XML-response format: unknown GID '{0}' of table {1}", _Node.GetStrAttr("GID"), _Node.GetStrAttr("ID")));
				}
				return new TableInfo(gameID, _Node);
		}
	}

	/// <summary>
	/// A null input gives an empty array; every node must parse (strict).
	/// </summary>
	public static TableInfo[] ParseAll(IEnumerable<XElement> _Nodes)
	{
		List<TableInfo> tables = new List<TableInfo>();
		if (_Nodes != null)
		{
			foreach (XElement node in _Nodes)
			{
				tables.Add(Parse(node));
			}
		}
		return tables.ToArray();
	}

	private static GameID GetGameID(XElement _Node)
	{
		// A missing GID reads as uint.MaxValue before the cast, as in PlayerInfo.
		GameID gameID = (GameID)((uint)_Node.GetULongAttr("GID", uint.MaxValue));
		if (gameID == GameID.INVALID)
		{
			gameID = _Node.Name.LocalName == "TABLE" ? GameID.ROULETTE : GameID.POKER;
		}
		return gameID;
	}

	private static bool IsTournamentDesk(XElement _Node)
	{
		PokerTournamentDeskType type = (PokerTournamentDeskType)_Node.GetIntAttr("DESKTYPE");
		return type == PokerTournamentDeskType.Sitngo || type == PokerTournamentDeskType.ShootoutRound1
			|| type == PokerTournamentDeskType.ShootoutRound2 || type == PokerTournamentDeskType.ShootoutRound3;
	}

	#endregion
}
