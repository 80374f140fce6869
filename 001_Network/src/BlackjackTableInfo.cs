/*
 * Holds a blackjack table's state, parsed from an XML node or created empty. The node supplies
 * category, places, deal ID, the player's buy-in, dealer cards and hand state, and an optional
 * ROUND element with type and timing. Category is looked up again in the account's categories each
 * time it is read, and Countdown is computed from the stored fire time.
 */
using System;
using System.Xml.Linq;
using UnityEngine;

public class BlackjackTableInfo : TableInfo
{
    public int CategoryID;
    public RoundType Round;
    public long DealID;
    public BlackjackHandState DealerHandState = BlackjackHandState.PLAYING;
    public float Timeout;
    /// <summary>
    /// Local clock time at which the round's countdown reaches zero, set while parsing the ROUND
    /// element.
    /// </summary>
    private DateTime FireTime;

    public CardInfo[] DealerCards;

    public BlackjackTableInfo()
        : base(GameID.BLACKJACK)
    {
    }

    public BlackjackTableInfo(XElement _Node)
        : base(GameID.BLACKJACK, _Node)
    {
        this.CategoryID = _Node.GetIntAttr("CATEGORY", 0);
        // Reads Category, which depends on CategoryID, so CategoryID must be set on the line above
        // first.
        this.Buyin = this.Category.Buyin;

        this.Places = _Node.GetIntAttr("PLACES", 0);
        this.DealID = _Node.GetLongAttr("DEAL_ID", 0);
        this.YourBuyIn = _Node.GetDoubleAttr("YOUR_BUYIN", 0);

        this.DealerCards = CardInfo.ParseAll(_Node.SelectElements("DEALER/HAND/CARDS/CARD"));
        this.DealerHandState = Network.NetUtils.ParseHandState(_Node.SelectSingleElement("DEALER/HAND"));

        XElement roundNode = _Node.SelectSingleElement("ROUND");

        if (roundNode != null)
        {
            this.Round = ParseRoundType(roundNode.GetStrAttr("TYPE"));
            // The timeout attribute is in milliseconds; for example, 15000 becomes 15.0 seconds.
            this.Timeout = roundNode.GetIntAttr("TIMEOUT") / 1000.0f;
            // The countdown is turned into an absolute local time, so Countdown can later return
            // the time remaining.
            this.FireTime = DateTime.Now.AddSeconds(roundNode.GetIntAttr("COUNTDOWN") / 1000.0f);
        }
    }

    public float Countdown
    {
        get
        {
            // Clamped at zero once the fire time has passed, so Countdown is never negative.
            return Mathf.Max(0.0f, (float)(this.FireTime - DateTime.Now).TotalSeconds);
        }
    }

    public BlackjackCategory Category
    {
        get
        {
            if (Account.instance.BlackjackCategories != null &&
                Account.instance.BlackjackCategories.ContainsKey(this.CategoryID))
            {
                return (BlackjackCategory)Account.instance.BlackjackCategories[this.CategoryID];
            }
            else
            {
                // An unknown ID or a missing category table yields a new category built with 0.
                return new BlackjackCategory(this.CategoryID, 0);
            }
        }
    }

    public override string BlindsToString()
    {
        return this.Category.BetsString();
    }

    private static RoundType ParseRoundType(string _RoundType)
    {
        // Matching ignores case, so "Check_Insurance" gives CheckInsurance; unknown strings give
        // None, and no string here maps to Result.
        switch (_RoundType.ToLowerInvariant())
        {
            case "bets":
                return RoundType.Bets;
            case "deal":
                return RoundType.Deal;
            case "insurance":
                return RoundType.Insurance;
            case "decisions":
                return RoundType.Decisions;
            case "check_insurance":
                return RoundType.CheckInsurance;
            default:
                return RoundType.None;
        }
    }

    public enum RoundType
    {
        None,
        Bets,
        Deal,
        Insurance,
        Decisions,
        CheckInsurance,
        Result
    }
}
