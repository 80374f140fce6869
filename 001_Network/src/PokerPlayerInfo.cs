using System.Xml.Linq;

/// <summary>
/// Poker-specific seat, bet and card state on top of the shared player info, filled from a server
/// PLAYER element.
/// </summary>
public class PokerPlayerInfo : PlayerInfo
{
    #region Public Properties

    public int Place;       //!< idx of table place that player occupies
    public bool Folded;     //!< true, если игрок сделал фолд
    public double MoneyLeft;    //!< money player has at the beginning of the round
    public double LastBet;      //!< money player has put on the table in the current round
    public double TotalBetAmount; //!< money player has put on the table in the hand
    public double TableAmount;
    public int CardsCount;  //!< cards player holds

    #endregion

    public PokerPlayerInfo()
    {
    }

    public PokerPlayerInfo(XElement _Player)
        : base(_Player)
    {
        MoneyLeft = _Player.GetDoubleAttr("D_AMOUNT", 0);
        LastBet = _Player.GetDoubleAttr("AMOUNT", 0);
        Place = _Player.GetIntAttr("D_PLACE", 0);
        Folded = _Player.GetBoolAttr("IS_FOLDED", false);
        TotalBetAmount = _Player.GetDoubleAttr("T_S_AMOUNT", 0);
        TableAmount = _Player.GetDoubleAttr("G_S_AMOUNT", 0);
        // Defaults to two cards when the attribute is absent, unlike the other fields, which
        // default to zero or false.
        CardsCount = _Player.GetIntAttr("CARDS_COUNT", 2);
    }

    /// <summary>
    /// Returns false only when the base copy fails; a non-poker source still returns true with the
    /// poker fields left as they were.
    /// </summary>
    public override bool CopyFrom(PlayerInfo _From)
    {
        if (!base.CopyFrom(_From))
            return false;

        var fromPokerInfo = _From as PokerPlayerInfo;

        if (fromPokerInfo != null)
        {
            Place = fromPokerInfo.Place;
            Folded = fromPokerInfo.Folded;
            MoneyLeft = fromPokerInfo.MoneyLeft;
            LastBet = fromPokerInfo.LastBet;
            TotalBetAmount = fromPokerInfo.TotalBetAmount;
            TableAmount = fromPokerInfo.TableAmount;
            CardsCount = fromPokerInfo.CardsCount;
        }

        return true;
    }
}
