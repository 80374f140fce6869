/*
 * Lays out one poker combination as a row of card views followed by a text label, using card sizes
 * from subclasses. Create stores the active card indices. Highlight starts a coroutine that dims
 * all cards, highlights the active ones and then animates them. RevertToNormalState stops that
 * coroutine by name, clears both states and resets each card's scale.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class UICardCombination : UINode
{
    private List<UIPokerCard> m_Cards = new List<UIPokerCard>();
    /// <summary>
    /// Positions within the card list that form the combination; they are checked against the card
    /// count in Create.
    /// </summary>
    private List<int> m_ActiveIndecies;
    private CardCombination m_Type;

    protected abstract float CardHeight { get; }
    protected abstract float CardWidth { get; }
    protected abstract float CardsWidth { get; }

    protected UICardCombination() {}

    public void Highlight()
	{
		// Starts the coroutine by name so RevertToNormalState can stop it by name.
		StartCoroutine("DoHighlight");
	}

	public void Dim()
	{
		foreach (var card in m_Cards)
        {
			card.EnableDim();
		}
	}

	public void RevertToNormalState()
	{
		StopCoroutine("DoHighlight");

		foreach (var card in m_Cards)
		{
			card.DisableHighlight();
			card.DisableDim();
            iTween.Stop(card.gameObject);
            card.transform.localScale = new Vector3(1f, 1f, 1f);
		}
	}

	public void Create(Rect _Rect, UICardCombinations.PokerCombination _Combination, bool _DrawBackground)
    {
        Create(_Rect);
        OptimizeStrategy = UIOptimizeStrategy.Parallel;

		m_ActiveIndecies = _Combination.ActiveIndecies;
		m_Type = _Combination.Type;

        for (var i = 0; i < _Combination.Cards.Count; i++)
        {
            var card = _Combination.Cards[i];

            // Card i is offset by half a card, since the rect positions are card centres; with
            // 45-wide cards, card 1 is at 45 + 22.5 = 67.5.
            var cardRect = new Rect(
                 i * CardWidth + CardWidth * 0.5f, CardHeight * 0.5f,
                CardWidth, CardHeight);

            var pokerCard = UIPokerCard.Create(this, cardRect);
            pokerCard.SetCard(card);

            m_Cards.Add(pokerCard);
            iTween.Init(pokerCard.gameObject);
        }

		foreach (var activeIndex in m_ActiveIndecies)
		{
			// Out-of-range indices are logged, not removed; ActiveCards simply never matches them.
			if (activeIndex >= m_Cards.Count)
			{
				Print.LogError(string.Format("Wrong active index={0} in UI Poker Combination \"{1}\"", activeIndex, m_Type));
			}
		}

        // The label area starts where the card row ends and extends 16 units past the node's right
        // edge.
        var textNode = UINode.Create(this, "textNode", new Rect(CardsWidth, 0, RectInLCS.width - CardsWidth + 16, RectInLCS.height - 1));

        if (_DrawBackground)
        {
            var bg = UIImage.Create(textNode, "textBg", textNode.RectInLCS, UIRender.GetStyle("blank_image"));
			bg.Color = new Color(1f, 1f, 1f, 0.3f);
        }

        UIText.Create(textNode, "label", textNode.RectInLCS, Language.Get(_Combination.NameKey), AppConfig.IS_HD ? UIRender.GetStyle("card_combination_label_hd") : UIRender.GetStyle("card_combination_label"));

	}
	
	private IEnumerable<UIPokerCard> ActiveCards()
	{
		// Keeps the cards whose list position appears among the active indices.
		return
			m_Cards.Where(
				(card, index) =>
				m_ActiveIndecies.Any(
					activeIndex => index == activeIndex));
	}

	private IEnumerator DoHighlight()
	{
		foreach (var pokerCard in m_Cards)
		{
			pokerCard.EnableDim();
		}

		foreach (var activeCard in
			ActiveCards())
		{
			activeCard.EnableHighlight();
			activeCard.DisableDim();
            iTween.Stop(activeCard.gameObject);
        }

		// A short wait before the highlight animation starts, after the dim and highlight states
		// are set.
		yield return new WaitForSeconds(0.01f);

        foreach (var activeCard in
			ActiveCards())
		{
			activeCard.animateHighlight();
		}
	}

}
