using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;
using Network;


#region PokerTableState

/// <summary>
/// Snapshot of one table's hand parsed from server XML; replays start from a clone of it.
/// </summary>
public class PokerTableState
{
    public List<PokerPlayerInfo>    Players;        //!< List of Players
    public int                      DealerPlace;    //!< on which place dealer button is placed
    public CardInfo[]               Cards;          //!< it is more convenient to use separate variable for cards that are on the table
    public CardInfo[]               PrivateCards;   //!< cards that belongs to us
    public long                     TableMoney;     //!< Stores overall amount of money on the table
    public int                      Current;        //!< Whos move is now (place)
    public int[]                    SeatPlaces;     //!< possible places for this table
    public int                      MaxAmount;      //!< maximum bet player can put
    public int                      Time;
    public ulong                    DeskID;         //!< table identifier
    public bool                     GameInProgress; //!< true, if some game in progress on the table
    public ReservedPlace[]          ReservedPlaces; //!< information about reserved places

    /// <summary>
    /// False when the player list is missing or no player is the account.
    /// </summary>
    public bool AutoRebuyEnabled
    {
        get
        {
            if (Players == null)
                return false;

            var account = Players.FirstOrDefault(x => x.IsAccount);
            return account != null ? account.AutoRebuyEnabled : false;
        }
    }

    private PokerTableState() {}

    public PokerTableState(XElement _Node, ulong _DeskID)
    {
        Players         = NetUtils.ParseAllPokerPlayers(_Node.SelectElements("PLAYERS/PLAYER"));
        Cards           = CardInfo.ParseAll(_Node.SelectElements("CCARD/CARD"));
        PrivateCards    = CardInfo.ParseAll(_Node.SelectElements("CARDS/CARD"));
        // Each SelectSingleElement here expects the child to exist; the shown code has no fallback
        // for a missing DEALER, GAMOUNT, CURRENT, DESKINFO or LSTATE.
        DealerPlace     = _Node.SelectSingleElement("DEALER").GetIntAttr("PLACE");
        TableMoney      = _Node.SelectSingleElement("GAMOUNT").GetLongAttr("VALUE");
        Current         = _Node.SelectSingleElement("CURRENT").GetIntAttr("WHO");
        Time            = _Node.SelectSingleElement("CURRENT").GetIntAttr("TIME");
        SeatPlaces      = NetUtils.ParseIntArray(_Node.SelectSingleElement("DESKINFO").GetStrAttr("SEAT_PLACES"));
        MaxAmount       = _Node.SelectSingleElement("DESKINFO").GetIntAttr("MAXAMOUNT");
        // A game counts as in progress only when LSTATE equals 6.
        GameInProgress  = _Node.SelectSingleElement("LSTATE").GetIntAttr("VALUE") == 6;
        ReservedPlaces  = NetUtils.ParseReceivedPlaces(_Node.SelectElements("RESERVED/PLAYER"));
        // The desk ID is not read from the node and must be supplied by the caller.
        DeskID          = _DeskID;
    }

    /// <summary>
    /// Players are cloned one by one and the arrays copied, so the clone's lists and arrays are
    /// separate from the source's.
    /// </summary>
    public PokerTableState Clone()
    {
        return new PokerTableState
        {
            Players = Players.Select(p => p.Clone() as PokerPlayerInfo).ToList(),
            DealerPlace     = DealerPlace,
            Cards           = Cards != null ? (CardInfo[])Cards.Clone() : null,
            PrivateCards    = PrivateCards != null ? (CardInfo[])PrivateCards.Clone() : null,
            TableMoney      = TableMoney,
            Current         = Current,
            SeatPlaces      = (int[])SeatPlaces.Clone(),
            MaxAmount       = MaxAmount,
            Time            = Time,
            DeskID          = DeskID,
            GameInProgress  = GameInProgress,
            ReservedPlaces  = ReservedPlaces != null ? (ReservedPlace[])ReservedPlaces.Clone() : null
        };
    }
}
#endregion
