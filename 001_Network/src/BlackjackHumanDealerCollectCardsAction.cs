/*
 * Gets the cards to collect, runs m_OnStart and passes the cards to the dealer's ResetCards. The
 * action pops when ResetCards calls back, or at once when the list is null or empty. m_OnFinish
 * runs from Stop, and Abort resets the dealer.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BlackjackHumanDealerCollectCardsAction : BlackjackAction
{
	public delegate List<Card> GetCardDelegate();
    private const float RESET_DELAY = 0.14f;
    private const float ANIMATION_MOVE_LENGTH = 0.28f;
    private const float ANIMATION_ROTATE_LENGTH = 0.16f;
    private const float DIV = 1.08f;
    private const float CARD_WIDTH = 0.002f;

    private Blackjack m_BJ;
    private float m_StartTime;

    private System.Action m_OnStart;
    private System.Action m_OnFinish;

    private GetCardDelegate m_GetCards;

    public BlackjackHumanDealerCollectCardsAction(Blackjack _BJ, GetCardDelegate _GetCards, System.Action _OnStart, System.Action _OnFinish)
    {
        m_BJ = _BJ;
        m_OnStart = _OnStart;
        m_OnFinish = _OnFinish;
        m_GetCards = _GetCards;
    }


    public override void Start()
    {        
        List<Card> cards = m_GetCards();

        if (m_OnStart != null)
        {
            m_OnStart();
        }

        if (cards == null || cards.Count == 0)
        {
            Pop();
            return;
        }

        // Completion depends on the callback; until ResetCards calls it, the action stays active,
        // since Update does nothing.
        m_BJ.Dealer.ResetCards(cards, delegate()
        {
            Pop();
        });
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
    }

    public override void Abort()
    {
        m_BJ.Dealer.Reset();
    }
}
