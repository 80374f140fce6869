/// <summary>
/// Extension methods of RouletteType.
/// </summary>
public static class ExtensionRouletteType
{
	/// <summary>
	/// The name of the roulette kind in the player's language (ROULETTE_TYPE_EUROPEAN, ..._FRENCH,
	/// ..._AMERICAN), the enum name when the sheet has no entry.
	/// </summary>
	public static string ToLocalizedName(this RouletteType _Type)
	{
		return Language.Get("ROULETTE_TYPE_" + _Type.ToString().ToUpperInvariant(), false, _Type.ToString());
	}
}
