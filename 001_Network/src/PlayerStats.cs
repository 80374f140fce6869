/*
 * Builds a dictionary of per-game player statistics from a stats XML element. TryParseAll walks
 * the STAT children and hands each one to TryParse. TryParse picks a poker, roulette or blackjack
 * subclass by the GID attribute, or falls back to a plain PlayerStats. Subclass constructors run
 * the base constructor first, so the shared counters are filled before the game-specific ones.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

public class PlayerStats
{
    public GameID GameID;
    public int Games;
    public int GamesWon;
    public long BestWin;

    public PlayerStats(XElement _PlayerStats)
    {
        // GID is read again here, apart from the value TryParse switched on.
        GameID = (GameID)_PlayerStats.GetULongAttr("GID");
        Games = _PlayerStats.GetIntAttr("GAMES");
        GamesWon = _PlayerStats.GetIntAttr("GAMESWON");
        BestWin = _PlayerStats.GetLongAttr("MAXAMOUNTWON");
    }

    public PlayerStats()
    {
    }

    /// <summary>
    /// Returns null when the input is null, the STAT selection is null, or anything throws; the
    /// message is logged. Elements that fail to parse are skipped, and for a repeated GID only the
    /// first entry is kept.
    /// </summary>
    public static Dictionary<GameID, PlayerStats> TryParseAll(XElement _GameStats)
    {
        if (_GameStats != null)
        {
            try
            {
                var _PlayerStats = _GameStats.SelectElements("STAT");
                if (_PlayerStats != null)
                {
                    var result = new Dictionary<GameID, PlayerStats>();
                    foreach (var item in _PlayerStats)
                    {
                        var p = TryParse(item);
                        if (p != null)
                        {
                            if (!result.ContainsKey(p.GameID))
                                result.Add(p.GameID, p);
                        }
                    }
                    return result;
                }
            }
            catch (Exception ex)
            {
                Print.LogError(ex.Message);
            }
        }
        return null;
    }

    static PlayerStats TryParse(XElement _PlayerStats)
    {
        if (_PlayerStats != null)
        {
            try
            {
                // The value is narrowed to uint before the enum cast, and any id the switch does
                // not match falls through to the base type.
                var gameID = (GameID)(uint)_PlayerStats.GetULongAttr("GID", uint.MaxValue);
                switch (gameID)
                {
                    case GameID.POKER:
                        return new PokerPlayerStats(_PlayerStats);
                    case GameID.ROULETTE:
                        return new RoulettePlayerStats(_PlayerStats);
                    case GameID.BLACKJACK:
                        return new BlackjackPlayerStats(_PlayerStats);

                    default:
                        break;
                }
                return new PlayerStats(_PlayerStats);
            }
            catch (Exception ex)
            {
                // Returning null makes TryParseAll skip this element.
                Print.LogError(ex.Message);
            }
        }
        return null;
    }


}

public class PokerPlayerStats : PlayerStats
{
    public int Tournaments;
    public int TournamentsWon;
    public WinnerCost BestHand;
    public PokerPlayerStats(XElement _PlayerStats) : base(_PlayerStats)//<STAT GID="1" GAMES="93" GAMESWON="14" TOURNAMENTS="8" TOURNAMENTSWON="0" />
    {
        Tournaments = _PlayerStats.GetIntAttr("TOURNAMENTS");
        TournamentsWon = _PlayerStats.GetIntAttr("TOURNAMENTSWON");

        // BestHand stays null when there is no COST child.
        var bh = _PlayerStats.SelectSingleElement("COST");
        if (bh != null)
        {
            this.BestHand = WinnerCost.Parse(bh);
        }
    }

    public PokerPlayerStats()
    {
    }
}
