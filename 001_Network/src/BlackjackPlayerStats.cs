/*
 * Extends the base player stats with BestHand, read from the CARD children of COST. BestHand stays
 * null when COST is absent.
 */
using System.Xml.Linq;

public class BlackjackPlayerStats : PlayerStats
{
    public CardInfo[] BestHand;
    public BlackjackPlayerStats(XElement _PlayerStats) 
        : base(_PlayerStats)
    {
        XElement bestHands = _PlayerStats.SelectSingleElement("COST");
        if (bestHands != null)
        {
            BestHand = CardInfo.ParseAll(bestHands.SelectElements("CARD"));
        }
    }
    
    public BlackjackPlayerStats()
    {
    }
}
