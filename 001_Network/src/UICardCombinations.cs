using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The list of poker hands from the strongest (royal flush) to the weakest (high card), each with
/// an example of five cards and the cards that make the hand lifted. At a table the row of the
/// hand the player holds now is highlighted; the tutorial highlights rows itself.
/// </summary>
public class UICardCombinations : UINode
{
	#region Nested types

	/// <summary>One hand of the list: its type, name key, example cards and which of them make it.</summary>
	public class PokerCombination
	{
		public CardCombination Type;
		public string NameKey;
		public List<CardInfo> Cards;
		public List<int> ActiveIndecies;

		public PokerCombination(CardCombination _Type, CardInfo[] _Cards, params int[] _Active)
		{
			Type = _Type;
			NameKey = _Type.ToName();
			Cards = new List<CardInfo>(_Cards);
			ActiveIndecies = new List<int>(_Active);
		}
	}

	#endregion

	#region Constants

	private const float ROW_HEIGHT_HD = 64f;
	private const float ROW_HEIGHT_SD = 62f;
	private const float ROW_GAP = 2f;

	#endregion

	#region Fields

	private readonly Dictionary<CardCombination, UICardCombination> m_Rows = new Dictionary<CardCombination, UICardCombination>();
	private PokerBase m_Table;
	private CardCombination m_Highlighted = CardCombination.None;

	#endregion

	#region Properties

	/// <summary>The hands of the list, strongest first.</summary>
	public static List<PokerCombination> Combinations
	{
		get
		{
			return new List<PokerCombination>
			{
				new PokerCombination(CardCombination.RoyalFlush, Cards(C(CardValue.Ace, CardSuite.Spades), C(CardValue.King, CardSuite.Spades), C(CardValue.Queen, CardSuite.Spades), C(CardValue.Jack, CardSuite.Spades), C(CardValue.Ten, CardSuite.Spades)), 0, 1, 2, 3, 4),
				new PokerCombination(CardCombination.StraightFlush, Cards(C(CardValue.Nine, CardSuite.Hearts), C(CardValue.Eight, CardSuite.Hearts), C(CardValue.Seven, CardSuite.Hearts), C(CardValue.Six, CardSuite.Hearts), C(CardValue.Five, CardSuite.Hearts)), 0, 1, 2, 3, 4),
				new PokerCombination(CardCombination.FourOfKind, Cards(C(CardValue.Queen, CardSuite.Clubs), C(CardValue.Queen, CardSuite.Spades), C(CardValue.Queen, CardSuite.Hearts), C(CardValue.Queen, CardSuite.Diamonds), C(CardValue.Three, CardSuite.Clubs)), 0, 1, 2, 3),
				new PokerCombination(CardCombination.FullHouse, Cards(C(CardValue.Jack, CardSuite.Clubs), C(CardValue.Jack, CardSuite.Hearts), C(CardValue.Jack, CardSuite.Diamonds), C(CardValue.Four, CardSuite.Spades), C(CardValue.Four, CardSuite.Clubs)), 0, 1, 2, 3, 4),
				new PokerCombination(CardCombination.Flush, Cards(C(CardValue.King, CardSuite.Diamonds), C(CardValue.Ten, CardSuite.Diamonds), C(CardValue.Eight, CardSuite.Diamonds), C(CardValue.Six, CardSuite.Diamonds), C(CardValue.Two, CardSuite.Diamonds)), 0, 1, 2, 3, 4),
				new PokerCombination(CardCombination.Straight, Cards(C(CardValue.Ten, CardSuite.Clubs), C(CardValue.Nine, CardSuite.Diamonds), C(CardValue.Eight, CardSuite.Spades), C(CardValue.Seven, CardSuite.Hearts), C(CardValue.Six, CardSuite.Clubs)), 0, 1, 2, 3, 4),
				new PokerCombination(CardCombination.ThreeOfKind, Cards(C(CardValue.Seven, CardSuite.Clubs), C(CardValue.Seven, CardSuite.Hearts), C(CardValue.Seven, CardSuite.Spades), C(CardValue.King, CardSuite.Diamonds), C(CardValue.Two, CardSuite.Clubs)), 0, 1, 2),
				new PokerCombination(CardCombination.TwoPairs, Cards(C(CardValue.Ace, CardSuite.Hearts), C(CardValue.Ace, CardSuite.Clubs), C(CardValue.Eight, CardSuite.Spades), C(CardValue.Eight, CardSuite.Diamonds), C(CardValue.Five, CardSuite.Clubs)), 0, 1, 2, 3),
				new PokerCombination(CardCombination.Pair, Cards(C(CardValue.Nine, CardSuite.Spades), C(CardValue.Nine, CardSuite.Hearts), C(CardValue.King, CardSuite.Clubs), C(CardValue.Six, CardSuite.Diamonds), C(CardValue.Three, CardSuite.Spades)), 0, 1),
				new PokerCombination(CardCombination.HighCard, Cards(C(CardValue.Ace, CardSuite.Diamonds), C(CardValue.Jack, CardSuite.Clubs), C(CardValue.Eight, CardSuite.Hearts), C(CardValue.Five, CardSuite.Spades), C(CardValue.Two, CardSuite.Clubs)), 0),
			};
		}
	}

	/// <summary>The hand whose row is highlighted (None for none).</summary>
	public CardCombination Highlighted { get { return m_Highlighted; } }

	#endregion

	#region Creation

	/// <summary>Makes the list in the rect; at a table the row of the current hand follows the table.</summary>
	public static UICardCombinations Create(UINode _Group, Rect _Rect, PokerBase _Table = null)
	{
		UICardCombinations list = UITools.CreateObject<UICardCombinations>(_Group, "UICardCombinations");
		list.Create(_Rect, _Table);
		return list;
	}

	private void Create(Rect _Rect, PokerBase _Table)
	{
		List<PokerCombination> combinations = Combinations;
		// The rows share the height they are given (the panel of the table's layout), each at most its own height.
		float rowHeight = Mathf.Min(AppConfig.IS_HD ? ROW_HEIGHT_HD : ROW_HEIGHT_SD, _Rect.height / combinations.Count - ROW_GAP);
		base.Create(new Rect(_Rect.x, _Rect.y, _Rect.width, combinations.Count * (rowHeight + ROW_GAP)));

		for (int i = 0; i < combinations.Count; i++)
		{
			Rect rowRect = new Rect(0f, i * (rowHeight + ROW_GAP), _Rect.width, rowHeight);
			bool even = i % 2 == 0;
			UICardCombination row = AppConfig.IS_HD
				? (UICardCombination)UICardCombinationHD.Create(this, rowRect, combinations[i], even)
				: UICardCombinationSD.Create(this, rowRect, combinations[i], even);
			m_Rows[combinations[i].Type] = row;
		}

		m_Table = _Table;
		if (m_Table.IsNotNULL())
		{
			m_Table.CombinationUpdated += OnTableCombinationUpdated;
			OnTableCombinationUpdated();
		}
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		if (m_Table.IsNotNULL())
			m_Table.CombinationUpdated -= OnTableCombinationUpdated;
	}

	#endregion

	#region Methods

	/// <summary>Highlights the row of that hand and dims the others (None: all rows normal).</summary>
	public void HighlightCombination(CardCombination _Combination)
	{
		RevertToNormalState();
		m_Highlighted = _Combination;

		UICardCombination row;
		if (_Combination == CardCombination.None || !m_Rows.TryGetValue(_Combination, out row))
			return;

		foreach (KeyValuePair<CardCombination, UICardCombination> pair in m_Rows)
		{
			if (pair.Key != _Combination && pair.Value.IsNotNULL())
				pair.Value.Dim();
		}
		if (row.IsNotNULL())
			row.Highlight();
	}

	/// <summary>Puts every row back to normal.</summary>
	public void RevertToNormalState()
	{
		m_Highlighted = CardCombination.None;
		foreach (UICardCombination row in m_Rows.Values)
		{
			if (row.IsNotNULL())
				row.RevertToNormalState();
		}
	}

	private void OnTableCombinationUpdated()
	{
		if (m_Table.IsNULL())
			return;
		CardCombination current = m_Table.HighlightedCardCombination;
		if (current != m_Highlighted)
			HighlightCombination(current);
	}

	private static CardInfo C(CardValue _Value, CardSuite _Suite)
	{
		return new CardInfo(_Suite, _Value);
	}

	private static CardInfo[] Cards(params CardInfo[] _Cards)
	{
		return _Cards;
	}

	#endregion
}
