/*
 * Displays up to five community cards as a row of card views, all created closed in Create, which
 * must run before the other methods because it stores the table they log to. CreateCards compares
 * an incoming card array with the displayed slots. It flips changed slots with staggered delays
 * and closes slots past the array's end. HighlightCards and ResetCardsHighlight set dim and
 * highlight states. The delete methods close cards either at once or with per-slot delays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIBoardCards : UINode
{
	public const float CARD_GAP = 1f;

	public const float CARD_ANIM_TIME = 0.3f;

	public const float CARD_ANIM_DELAY = 0.3f;
	/// <summary>
	/// Holds one view per board slot in left-to-right order; slot index equals the board card index
	/// used by CreateCards and CreateCard.
	/// </summary>
	private readonly List<UIPokerCard> m_Cards = new List<UIPokerCard>(5);
	private Table m_Table;
	private float m_CardWidth;
	private float m_CardHeight;

	public static UIBoardCards Create(UINode _Group, Table _Table, Vector2 _Pivot)
	{
		var boardCards = UITools.CreateObject<UIBoardCards>(_Group, "BoardCards");

		// Uses the default card size of 84 by 112.
		boardCards.Create(_Table, _Pivot, 84, 112);

		return boardCards;
	}

	public static UIBoardCards Create(
		UINode _Group,
		Table _Table,
		Vector2 _Pivot,
		float _CardWidth,
		float _CardHeight)
	{
		var boardCards = UITools.CreateObject<UIBoardCards>(_Group, "BoardCards");

		boardCards.Create(_Table, _Pivot, _CardWidth, _CardHeight);

		return boardCards;
	}

	public List<UIPokerCard> Cards
	{
		get { return m_Cards; }
	}

	public void Create(Table _Table, Vector2 _Pivot, float _CardWidth, float _CardHeight)
	{
		// The row holds five cards plus 4 units for the four 1-unit gaps; with 84-wide cards the
		// width is 5 * 84 + 4 = 424.
		var width = 5 * _CardWidth + 4;
		var rect = new Rect(_Pivot.x, _Pivot.y, width, _CardHeight);

		Create(rect);

		m_Table = _Table;

		m_CardWidth = _CardWidth;
		m_CardHeight = _CardHeight;

		for (var i = 0; i < 5; i++)
		{
			var padd = m_CardWidth + 1f;
			// Card i sits i * (width + 1) to the right, plus half a card width; with 84-wide
			// cards, slot 2 is at x + 170 + 42 = x + 212.
			var cardRect = new Rect(RectInLCS.x + i * padd + m_CardWidth / 2, RectInLCS.y, m_CardWidth, m_CardHeight);

			var card = UIPokerCard.Create(this, cardRect);
			m_Cards.Add(card);

			card.CloseCardImmediate();
		}
	}

    public void CreateCards(CardInfo[] _Cards)
    {
        m_Table.Log("CreateCards " + ((_Cards != null)?string.Join("-", new List<CardInfo>(_Cards).Select(c => c.ToString()).ToArray()):"null"));

		// A null array always leaves the board unchanged. An empty array does too, except in a
		// tournament, where it closes every slot because each index is past its length.
		if (_Cards == null || (_Cards.Length == 0 && !m_Table.Session.Tournament) )
		{
			return;
		}

		if (_Cards != null)
		{
            int shownCount = 0;

			for (var i = 0; i < m_Cards.Count; i++)
			{
				// Slots beyond the supplied cards are closed, which trims the board when fewer
				// cards arrive.
				if (i >= _Cards.Length)
				{
                    m_Cards[i].CloseCard(ExtensionUINode.IsNULL(m_Table) ? null : m_Table.SoundStore, CARD_ANIM_TIME);
				}
				else if (m_Cards[i].Card != _Cards[i] || m_Cards[i].State == UIPokerCard.CardState.Empty || m_Cards[i].State == UIPokerCard.CardState.Hiding)
				{
                    // A slot is redrawn when its card differs or it is empty or hiding; its delay
                    // is CARD_ANIM_DELAY times the count of earlier slots not yet shown, so fresh
                    // cards open one after another.
                    m_Cards[i].ChangeCard(_Cards[i], ExtensionUINode.IsNULL(m_Table) ? null : m_Table.SoundStore, 0.15f, CARD_ANIM_DELAY * shownCount);
				}

                // Counts each slot still not in the Shown state after the change call; every
                // counted slot adds 0.3 seconds to the delay of later changed slots.
                if (m_Cards[i].State != UIPokerCard.CardState.Shown)
                {
                    shownCount++;
                }
			}
		}
	}

	public void HighlightCards(CardCombination _Combination, List<CardInfo> _Cards, bool _DoDim = true)
	{
        m_Table.Log("HighlightCards " + string.Join("-", new List<CardInfo>(_Cards).Select(c => c.ToString()).ToArray()) + " Combo: " + _Combination + " DoDim: " + _DoDim);

		// check "Show hints" setting
		if (!Account.instance.EnableCardHints)
		{
			// With hints off, no card is highlighted; cards outside _Cards are only dimmed, and
			// only when _DoDim is set.
			if (_DoDim)
			{
				foreach (var card in m_Cards)
				{
					if (!_Cards.Contains(card.Card))
					{
						card.EnableDim();
					}
				}
			}
			return;
		}

		var cardsNum = ExtensionCardCombination.GetCardsNum(_Combination);
		// Only the first cardsNum entries of _Cards form the combination, so the list must hold at
		// least that many; GetRange throws otherwise.
		var chosenCards = _Cards.GetRange(0, cardsNum);

        foreach (var card in m_Cards)
        {
            // Empty slots are always cleared, so a dimmed or highlighted look never stays on a
            // card-less slot.
            if (card.State == UIPokerCard.CardState.Empty)
            {
                card.DisableDim();
                card.DisableHighlight();
            }
			else if (!chosenCards.Contains(card.Card) && _DoDim)
			{
				card.EnableDim();
			}
			else if (chosenCards.Contains(card.Card))
			{
				card.EnableHighlight();
			}
			else
			{
				card.DisableDim();
				card.DisableHighlight();
			}
		}
	}

	public void ResetCardsHighlight()
	{
		m_Table.Log("ResetCardsHighlight");

		foreach (var card in m_Cards)
		{
			card.DisableDim();
			card.DisableHighlight();
		}
	}

	/// <summary>
	/// Used only for board card delete.
	/// </summary>
	public void DeleteCardsImmediate(List<CardInfo> _Cards)
	{
		m_Table.Log("DeleteCardsImmediate");

		for (var i = m_Cards.Count - 1; i >= 0; i--)
		{
			if (_Cards.Contains(m_Cards[i].Card))
			{
				m_Cards[i].CloseCardImmediate();
			}
		}
	}

	public void DeleteAllCards(bool _Animated = true)
	{
		m_Table.Log("DeleteAllCards");

		for (var i = m_Cards.Count - 1; i >= 0; i--)
		{
			if (_Animated)
			{
                // The delay grows with the index, 0.15 seconds per slot, so slot 0 closes at once
                // and slot 4 after 0.6 seconds.
                float delay = CARD_ANIM_TIME * i / 2;
                m_Cards[i].CloseCard(ExtensionUINode.IsNULL(m_Table) ? null : m_Table.SoundStore, 0.1f, delay);
			}
			else
			{
				m_Cards[i].CloseCardImmediate();
			}
		}
	}

	public void CreateCard(int _Index, CardInfo _Card, float _ShowDelay = 0)
	{
        m_Table.Log("CreateCard " + _Index + " : " + _Card + " show delay: " + _ShowDelay);

		// _Index must be 0 to 4, since the list always holds five slots.
		var card = Cards[_Index] as UIPokerCard;
        card.SetCard(_Card);
        card.OpenCard(ExtensionUINode.IsNULL(m_Table) ? null : m_Table.SoundStore, CARD_ANIM_TIME, _ShowDelay);
    }
}
