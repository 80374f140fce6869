/*
 * Deals one card to a hand through the dealer. Start takes a card from the animator, adds it to
 * the hand and places it at the shoe. It then calls either the dealer's Hit or its Deal, and pops
 * when that call's callback runs. m_OnFinish runs from Stop, and Abort resets the dealer.
 */
using UnityEngine;
using System;

public class BlackjackHumanDealerDealAction : BlackjackAction
{
    private const float ANIMATION_LENGTH = 0.2f;
	public const float CARD_MOVE_ANIMATION_LENGTH = 0.15f;

	private Card m_Card;
    private CardInfo m_CardInfo;
    private Blackjack m_BJ;

    private float m_StartTime;
    private bool m_TakeAfterHit;

	private BlackjackBaseDealerAnimator.Hand m_Hand;

    private bool m_Instant;

    private Action m_OnStart;
    private Action m_OnFinish;

    public BlackjackHumanDealerDealAction(Blackjack _BJ, CardInfo _CardInfo, Action _OnStart, Action _OnFinish, bool _Instant, BlackjackBaseDealerAnimator.Hand _Hand, bool _TakeAfterHit)
    {
        m_Instant = _Instant;
        m_BJ = _BJ;
        m_CardInfo = _CardInfo;

		m_Hand = _Hand;

        m_OnStart = _OnStart;
        m_OnFinish = _OnFinish;

		m_TakeAfterHit = _TakeAfterHit;
    }


    public override void Start()
    {
        if (m_OnStart != null)
        {
            m_OnStart();
        }

        m_Card = m_BJ.DealerAnimator.FetchCard(m_CardInfo);

		m_Card.transform.position = m_Hand.CardRoot.position;
		m_Card.transform.parent = m_Hand.CardRoot;
		
		m_Hand.Cards.Add(m_Card);

        m_Card.transform.position = m_BJ.TableSetup.Shoose.position;
        m_Card.ViewInHand = false;

		// This is the new card's position in the hand: 0 for the first card, 1 for the second.
		int cardIndex = m_Hand.Cards.Count - 1;

		Card holeCard = null;
		// For place index 3 and the second card, the hand's first card is passed to Deal as the
		// hole card.
		if (m_Hand.HandDesc.PlaceIndex == 3 && cardIndex == 1)
		{
			holeCard = m_Hand.Cards[0];
		}

		// Hit is used for a third or later card (index 2 and up) or when the hand description
		// holds more than one hand. A first or second card in a single hand goes through Deal.
		if(cardIndex > 1 || (m_Hand.HandDesc.Hands != null && m_Hand.HandDesc.Hands.Length > 1))
		{
			m_BJ.Dealer.Hit(m_Hand.HandDesc, cardIndex, m_Card, m_TakeAfterHit, m_Instant, delegate()
			{
				m_Card.ViewInHand = true;
			    Pop();
			});
		}
		else
		{
			m_BJ.Dealer.Deal(m_Card,holeCard, m_Hand.HandDesc, cardIndex, m_Instant, delegate()
			{
				m_Card.ViewInHand = true;
			    Pop();
			});
		}
    }

    public override void Stop()
    {
        if(m_OnFinish != null)
        {
            m_OnFinish();
        }
    }

    public override void Update()
    {}

    public override void Abort()
    {
        m_BJ.Dealer.Reset();
    }
}
