/*
 * Gives the dealer's closed card its real card info, if the animator returns such a card, and pops
 * at once within Start.
 */
using UnityEngine;

public class BlackjackDealerSetClosedCard : BlackjackAction
{
    private Blackjack m_BJ;
    private CardInfo m_CardInfo;

    public BlackjackDealerSetClosedCard(Blackjack _BJ, CardInfo _CardInfo)
    {
        m_BJ = _BJ;
        m_CardInfo = _CardInfo;
    }


    public override void Start()
    {
        Card card = m_BJ.DealerAnimator.GetClosedDealerCard();
        if (card != null)
        {
            card.Info = m_CardInfo;
        }
        Pop();
    }


    public override void Stop()
    {}


    public override void Update()
    {}

    public override void Abort()
    {}
}
