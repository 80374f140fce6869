/*
 * Pops once the dealer animator reports chip animations done. Start calls Update so the action can
 * end at once when no chips are moving.
 */
using UnityEngine;

public class BlackjackDealerWaitForChips : BlackjackAction
{
    Blackjack m_BJ;    

    public BlackjackDealerWaitForChips(Blackjack _BJ)
    {
        m_BJ = _BJ;
    }


    public override void Start()
    {
        Update();
    }


    public override void Stop()
    {}


    public override void Update()
    {
        if (m_BJ.DealerAnimator.ChipAnimationsAreDone())
        {
            Pop();
        }
    }

    public override void Abort()
    {}
}
