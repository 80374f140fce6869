/// <summary>
/// Short forms of card values.
/// </summary>
public static class ExtensionCardValue
{
	/// <summary>
	/// The value as printed in a card's corner: "2" to "10", "J", "Q", "K", "A" (One, the low ace,
	/// is "A" too).
	/// </summary>
	public static string GetShortName(this CardValue _Value)
	{
		switch (_Value)
		{
			case CardValue.Jack:
				return "J";
			case CardValue.Queen:
				return "Q";
			case CardValue.King:
				return "K";
			case CardValue.One:
			case CardValue.Ace:
				return "A";
		}
		return ((int)_Value).ToString();
	}
}
