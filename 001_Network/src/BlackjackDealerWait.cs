/*
 * Waits until the dealer animator reports that no card is animating, then pops. In instant mode it
 * pops right in Start. m_OnFinish runs from Stop rather than when the wait ends in Update.
 */
using UnityEngine;
using System;

public class BlackjackDealerWait : BlackjackAction
{
    private Blackjack m_BJ;

    private bool m_Instant;

    private Action m_OnStart;
    private Action m_OnFinish;

    public BlackjackDealerWait(Blackjack _BJ, Action _OnStart, Action _OnFinish, bool _Instant)
    {
        m_Instant = _Instant;
        m_BJ = _BJ;

        m_OnStart = _OnStart;
        m_OnFinish = _OnFinish;
    }


    public override void Start()
    {
        if (m_OnStart != null)
        {
            m_OnStart();
        }


        if (m_Instant)
        {
            Pop();
        }
    }


    public override void Stop()
    {
        if (m_OnFinish != null)
        {
            m_OnFinish();
        }
    }


    public override void Update()
    {
        if(!m_BJ.DealerAnimator.CardsIsAnimating())
        {
            Pop();
        }
    }

    public override void Abort()
    {}
}
