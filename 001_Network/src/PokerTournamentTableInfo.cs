/*
 * Adds a tournament buy-in, a fee and three prize rates (TN_FIRST to TN_THIRD) to the poker table
 * data. Pot is buy-in times seat count, so 100 × 9 gives 900. ToString shows "$buy-in + $fee" and
 * reports 0 players when Players is null.
 */
using System.Xml.Linq;
using UnityEngine;


public class PokerTournamentTableInfo : PokerTableInfo
{
    #region Public Properties

    public long TournamentBuyIn;
    public long TournamentFee;
    public float[] PlaceAwardRate;

    #endregion

    public float Pot { get { return TournamentBuyIn * Places; } }

    public override string ToString()
    {
        return string.Format(Language.Get("TABLE_INFO_TOURNAMENT"), string.Format("${0} + ${1}", Utility.CashToCompactString(TournamentBuyIn), Utility.CashToCompactString(TournamentFee)), Players != null ? Players.Length : 0, Places);
    }

    #region	Constructors

    public PokerTournamentTableInfo() {}

    public PokerTournamentTableInfo(XElement _Node) : base(_Node)
    {
        TournamentBuyIn = _Node.GetLongAttr("TN_BUYIN");
        TournamentFee = _Node.GetLongAttr("TN_FEE");
        PlaceAwardRate = new[] {_Node.GetFloatAttr("TN_FIRST"), _Node.GetFloatAttr("TN_SECOND"), _Node.GetFloatAttr("TN_THIRD")};
    }
	#endregion
}
