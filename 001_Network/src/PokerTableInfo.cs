/*
 * Describes a poker table by reading one XML node's attributes and turns its values into localized
 * display text. The XML constructor reads blinds, buy-in, speed, seat count, active seats and the
 * tournament desk type. It throws when the seat count falls outside 0 to 9, and it reads VIP only
 * when AppConfig.SUPPORT_VIP is set. GetDescription, BlindsToString and SpeedToString format these
 * values for display.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;


public class PokerTableInfo : TableInfo
{
    /// <summary>
    /// True only for Sitngo and the three shootout round desk types; any other desk type counts as
    /// a cash table.
    /// </summary>
    public bool IsTournament { get { return TournamentDeskType == PokerTournamentDeskType.Sitngo || TournamentDeskType == PokerTournamentDeskType.ShootoutRound1 || TournamentDeskType == PokerTournamentDeskType.ShootoutRound2 || TournamentDeskType == PokerTournamentDeskType.ShootoutRound3; } }
    public double MinBet;
    public double MaxBet;
    public double HandsPerHour;
    public double AveragePot;
    public int FlopPercent;
    public PokerSpeedType Speed;
    public int[] ActivePlaces;
    public PokerTournamentDeskType TournamentDeskType;
    public double Rake;

    public PokerTableInfo() : base (GameID.POKER) {}

    public PokerTableInfo(XElement _Node) : base(GameID.POKER, _Node)
    {
        MinBet = _Node.GetDoubleAttr("MINBET");
        MaxBet = _Node.GetDoubleAttr("MAXBET");
        this.Buyin = new Buyin(_Node);
        Speed = (PokerSpeedType)_Node.GetIntAttr("SPEED");
        // A node without PLACES gets 9 seats; a value such as 10 or -1 throws below.
        Places = _Node.GetIntAttr("PLACES", 9);

        if (Places < 0 || Places > 9)
            throw new Exception("Error in XML-response format: Incorrect PLACES");

        FlopPercent = _Node.GetIntAttr("FLOP_PERCENT");
        Private = _Node.GetBoolAttr("PRIVATE");
        HandsPerHour = _Node.GetDoubleAttr("HANDS_PER_HOUR");
        AveragePot = _Node.GetDoubleAttr("AVG_POT");
        ActivePlaces = GetActivePlaces(_Node.GetStrAttr("ACTIVE_PLACES"));
        YourBuyIn = _Node.GetDoubleAttr("PLAYNOWAMOUNT");
        TournamentDeskType = (PokerTournamentDeskType)_Node.GetIntAttr("DESKTYPE");
        IsPro = _Node.GetBoolAttr("PRO");
        IsVip = AppConfig.SUPPORT_VIP ? _Node.GetBoolAttr("VIP") : false;
        Rake = _Node.GetDoubleAttr("RAKE");
    }

    /// <summary>
    /// A null or empty string gives an empty array; "1,4,7" gives {1, 4, 7}. int.Parse throws on an
    /// empty entry such as the middle of "1,,7".
    /// </summary>
    private int[] GetActivePlaces(string activePlacesString)
    {
        if (string.IsNullOrEmpty(activePlacesString))
            return new int[]{};

        var strArray = activePlacesString.Split(new[] {','});
        var result = new int[strArray.Length];
        for (int i = 0; i < strArray.Length; i++)
        {
            result[i] = int.Parse(strArray[i]);
        }
        return result;
    }

    public override Dictionary<string, string> GetDescription()
    {
        var dict = base.GetDescription();
        // The VIP row is added only when VIP support is on, matching the constructor, which leaves
        // IsVip false otherwise.
        if (AppConfig.SUPPORT_VIP)
            dict[Language.Get("CREATE_POKER_TABLE_VIP")] = IsVip ? Language.Get("LOBBY_POKER_TABLE_VIP") : Language.Get("LOBBY_POKER_TABLE_REGULAR");
        // Any seat count other than 5 is shown as nine seats, and any speed other than NORMAL is
        // shown as fast.
        dict[Language.Get("LOBBY_POKER_TABLE_SEATS_COUNT") + ":"] = Places == 5 ? Language.Get("LOBBY_POKER_TABLE_FIVE_SEATS") : Language.Get("LOBBY_POKER_TABLE_NINE_SEATS");
        dict[Language.Get("LOBBY_POKER_TABLE_SPEED") + ":"] = Speed == PokerSpeedType.NORMAL ? Language.Get("LOBBY_POKER_TABLE_NORMAL") : Language.Get("LOBBY_POKER_TABLE_FAST");
        return dict;
    }

    public override string BlindsToString()
    {
        // Both blinds are cast to long, which truncates fractions: 2.5 becomes 2.
        return Utility.TwoBetsString((long)MinBet, (long)MaxBet);
    }

    public string SpeedToString()
    {
        return Speed == PokerSpeedType.NORMAL ? Language.Get("LOBBY_POKER_TABLE_NORMAL") : Language.Get("LOBBY_POKER_TABLE_FAST");
    }
}
