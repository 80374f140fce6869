/*
 * Splits a two-card seed hand into two hands. The first card replaces whatever the first hand
 * held, and the second card is appended to the second hand. Each card is moved to its hand's card
 * root and told which hand it now belongs to. Any other card count leaves all hands untouched and
 * only pops.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The real dealer splits a pair: the seed hand's first card stays with the first hand, the
/// second goes to the second hand.
/// </summary>
public class BlackjackHumanDealerSplitCardsAction : BlackjackAction
{
	private BlackjackBaseDealerAnimator.Hand m_Seed;
	private BlackjackBaseDealerAnimator.Hand m_Hand0;
	private BlackjackBaseDealerAnimator.Hand m_Hand1;
	private Dealer m_Dealer;

	public BlackjackHumanDealerSplitCardsAction(BlackjackBaseDealerAnimator.Hand _Seed, BlackjackBaseDealerAnimator.Hand _Hand0, BlackjackBaseDealerAnimator.Hand _Hand1, Dealer _Dealer)
	{
		m_Seed = _Seed;
		m_Hand0 = _Hand0;
		m_Hand1 = _Hand1;
		m_Dealer = _Dealer;
	}

	public override void Start()
	{
		if (m_Seed != null && m_Hand0 != null && m_Hand1 != null && m_Seed.Cards.Count == 2)
		{
			// Copies are taken first because the seed's own lists are emptied on the next lines;
			// without them, the cards would be lost.
			List<Card> cards = new List<Card>(m_Seed.Cards);
			List<CardInfo> infos = new List<CardInfo>(m_Seed.CardInfos);
			m_Seed.Cards.Clear();
			m_Seed.CardInfos.Clear();
			m_Hand0.Cards.Clear();
			m_Hand0.CardInfos.Clear();
			m_Hand0.Cards.Add(cards[0]);
			// If the seed has fewer infos than cards, the card's own Info is used. With one info,
			// the first hand gets infos[0] and the second gets cards[1].Info.
			m_Hand0.CardInfos.Add(infos.Count > 0 ? infos[0] : cards[0].Info);
			// The second hand is not cleared, so any cards it already holds stay ahead of this
			// one.
			m_Hand1.Cards.Add(cards[1]);
			m_Hand1.CardInfos.Add(infos.Count > 1 ? infos[1] : cards[1].Info);
			if (m_Hand0.CardRoot != null)
				cards[0].transform.position = m_Hand0.CardRoot.position;
			if (m_Hand1.CardRoot != null)
				cards[1].transform.position = m_Hand1.CardRoot.position;
			cards[0].PlacedHand = m_Hand0.HandDesc;
			cards[1].PlacedHand = m_Hand1.HandDesc;
		}
		Pop();
	}
}
