using System;

/// <summary>
/// A table scene played with chips (roulette, blackjack): its chip denominations, 1, 5, 25, 100
/// and 500 times the table's smallest bet, as the chips' IChipInfoProvider.
/// </summary>
public abstract class ChipSceneTable : SceneTable, IChipInfoProvider
{
	private static readonly long[] DEFAULT_CHIPS = new long[] { 1, 5, 25, 100, 500 };

	protected long[] m_ChipCategories = DEFAULT_CHIPS;

	/// <summary>The denominations for a table whose smallest bet is _MinBet (1 when below 1).</summary>
	protected static long[] ScaleChips(double _MinBet)
	{
		long unit = _MinBet >= 1 ? (long)_MinBet : 1;
		long[] result = new long[DEFAULT_CHIPS.Length];
		for (int i = 0; i < result.Length; ++i)
			result[i] = DEFAULT_CHIPS[i] * unit;
		return result;
	}

	#region IChipInfoProvider
	public long[] ChipCategories()
	{
		return (long[])m_ChipCategories.Clone();
	}

	/// <summary>The chip type of a denomination; Unknown when no chip has that cost.</summary>
	public ChipType GetChipTypeByCost(long _Cost)
	{
		for (int i = 0; i < m_ChipCategories.Length; ++i)
			if (m_ChipCategories[i] == _Cost)
				return (ChipType)(i + 1);
		return ChipType.Unknown;
	}

	/// <summary>The denomination of a chip type; 0 for Unknown.</summary>
	public long GetChipCostByType(ChipType _Type)
	{
		int index = (int)_Type - 1;
		return index >= 0 && index < m_ChipCategories.Length ? m_ChipCategories[index] : 0;
	}

	public float ChipWidth()
	{
		return 0.04f;
	}

	public int GetMaxChipNominalTextLength()
	{
		int max = 1;
		foreach (long cost in m_ChipCategories)
			max = Math.Max(max, Utility.CashToCompactString(cost).Length);
		return max;
	}
	#endregion
}
