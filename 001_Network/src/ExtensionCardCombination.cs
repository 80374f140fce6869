using System;

/// <summary>
/// Names of the poker hands and how many cards make each one.
/// </summary>
public static class ExtensionCardCombination
{
	/// <summary>The language key of the hand, e.g. POKER_COMBINATION_FULL_HOUSE.</summary>
	public static string ToName(this CardCombination _Combination)
	{
		switch (_Combination)
		{
			case CardCombination.RoyalFlush: return "POKER_COMBINATION_ROYAL_FLUSH";
			case CardCombination.StraightFlush: return "POKER_COMBINATION_STRAIGHT_FLUSH";
			case CardCombination.FourOfKind: return "POKER_COMBINATION_FOUR_OF_KIND";
			case CardCombination.FullHouse: return "POKER_COMBINATION_FULL_HOUSE";
			case CardCombination.Flush: return "POKER_COMBINATION_FLUSH";
			case CardCombination.Straight: return "POKER_COMBINATION_STRAIGHT";
			case CardCombination.ThreeOfKind: return "POKER_COMBINATION_THREE_OF_KIND";
			case CardCombination.TwoPairs: return "POKER_COMBINATION_TWO_PAIRS";
			case CardCombination.Pair: return "POKER_COMBINATION_PAIR";
			case CardCombination.HighCard: return "POKER_COMBINATION_HIGH_CARD";
			default: return string.Empty;
		}
	}

	/// <summary>The hand's name in the player's language (empty for none).</summary>
	public static string ToLocalizedName(this CardCombination _Combination)
	{
		string key = _Combination.ToName();
		return string.IsNullOrEmpty(key) ? string.Empty : Language.Get(key);
	}

	/// <summary>
	/// How many of the five best cards make the hand: 4 for four of a kind, 3 for three, 4 for two
	/// pairs, 2 for a pair, 1 for high card, all 5 for the others (0 for none).
	/// </summary>
	public static int GetCardsNum(this CardCombination _Combination)
	{
		switch (_Combination)
		{
			case CardCombination.FourOfKind: return 4;
			case CardCombination.ThreeOfKind: return 3;
			case CardCombination.TwoPairs: return 4;
			case CardCombination.Pair: return 2;
			case CardCombination.HighCard: return 1;
			case CardCombination.None: return 0;
			default: return 5;
		}
	}
}
