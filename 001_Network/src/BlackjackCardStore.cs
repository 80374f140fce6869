using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes and reuses the card objects of the blackjack table: FetchCard gives a card showing a
/// value (null for a face-down card), UtilizeCard takes it back; animation copies of cards are
/// lent the same way.
/// </summary>
public class BlackjackCardStore : MonoBehaviour
{
	#region Fields

	private readonly Stack<Card> m_FreeCards = new Stack<Card>();
	private readonly Stack<AnimationCard> m_FreeAnimationCards = new Stack<AnimationCard>();
	private readonly List<Card> m_UsedCards = new List<Card>();
	private BlackjackCardSet m_CardSet;
	private Blackjack m_BJ;
	private int m_NextId;

	#endregion

	#region Public

	/// <summary>The set that draws the still cards.</summary>
	public BlackjackCardSet CardSet
	{
		get
		{
			if (m_CardSet == null)
				m_CardSet = new BlackjackCardSet(this);
			return m_CardSet;
		}
	}

	/// <summary>The cards out on the table.</summary>
	public List<Card> UsedCards { get { return m_UsedCards; } }

	public void Init(Blackjack _BJ)
	{
		m_BJ = _BJ;
	}

	/// <summary>A card showing _Info (face down for null).</summary>
	public Card FetchCard(CardInfo _Info)
	{
		Card card = null;
		while (card == null && m_FreeCards.Count > 0)
			card = m_FreeCards.Pop();
		if (card == null)
		{
			GameObject go = new GameObject("Card" + m_NextId);
			go.transform.parent = transform;
			card = go.AddComponent<Card>();
			card.Id = m_NextId++;
			card.CardStore = this;
			card.CardSet = CardSet;
		}
		card.gameObject.SetActive(true);
		card.Info = _Info;
		m_UsedCards.Add(card);
		return card;
	}

	/// <summary>Takes a card back (through its card set).</summary>
	public void UtilizeCard(Card _Card)
	{
		if (_Card == null)
			return;
		if (_Card.CardSet != null)
			_Card.CardSet.UtilizeCard(_Card);
		else
			ReturnCard(_Card);
	}

	/// <summary>Lends an animation copy for _Card.</summary>
	public AnimationCard FetchAnimationCard(Card _Card)
	{
		AnimationCard anim = null;
		while (anim == null && m_FreeAnimationCards.Count > 0)
			anim = m_FreeAnimationCards.Pop();
		if (anim == null)
		{
			GameObject go = new GameObject("AnimationCard");
			go.transform.parent = transform;
			anim = go.AddComponent<AnimationCard>();
		}
		anim.gameObject.SetActive(true);
		if (_Card != null)
		{
			anim.transform.position = _Card.transform.position;
			anim.transform.rotation = _Card.transform.rotation;
		}
		return anim;
	}

	/// <summary>Takes an animation copy back.</summary>
	public void UtilizeCard(AnimationCard _Card)
	{
		if (_Card == null)
			return;
		_Card.gameObject.SetActive(false);
		_Card.transform.parent = transform;
		m_FreeAnimationCards.Push(_Card);
	}

	/// <summary>Puts the card back in the free list (called by the card set).</summary>
	public void ReturnCard(Card _Card)
	{
		if (_Card == null || !m_UsedCards.Remove(_Card))
			return;
		if (_Card.ActionsPool != null)
			_Card.ActionsPool.Clear();
		_Card.Info = null;
		_Card.PlacedHand = null;
		_Card.transform.parent = transform;
		_Card.gameObject.SetActive(false);
		m_FreeCards.Push(_Card);
	}

	#endregion
}
