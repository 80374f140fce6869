using System;
using System.Collections.Generic;

/// <summary>
/// Chip arithmetic shared by the roulette and blackjack tables: changing an amount into chips of the
/// table's denominations (IChipInfoProvider.ChipCategories) and adding chips back up.
/// </summary>
public static class ChipMath
{
	#region Methods
	/// <summary>
	/// Changes _Amount into chips, largest denominations first (greedy, which gives the fewest chips
	/// for the usual 1-5-25-100-500 style series). A remainder smaller than the smallest chip is left
	/// out, so the chips may add up to less than _Amount. _LargestFirst orders the result from the
	/// largest chip down (false: from the smallest up). At most _MaxCount chips are returned, the
	/// largest kept.
	/// </summary>
	public static List<ChipType> ChangeChips(IChipInfoProvider _Provider, long _Amount, bool _LargestFirst, int _MaxCount = int.MaxValue)
	{
		List<ChipType> result = new List<ChipType>();
		if (_Provider == null || _Amount <= 0 || _MaxCount <= 0)
			return result;

		List<long> costs = SortedCosts(_Provider);
		long rest = _Amount;
		foreach (long cost in costs)
		{
			if (cost <= 0)
				continue;
			ChipType type = _Provider.GetChipTypeByCost(cost);
			while (rest >= cost && result.Count < _MaxCount)
			{
				result.Add(type);
				rest -= cost;
			}
		}
		if (!_LargestFirst)
			result.Reverse();
		return result;
	}

	/// <summary>
	/// Changes a pile of chips into fewer, larger ones of the same total. When the total cannot be
	/// laid out in at most _MaxCount chips, the pile is returned as it was (copied).
	/// </summary>
	public static List<ChipType> ChangeDownChips(IChipInfoProvider _Provider, List<ChipType> _Chips, bool _LargestFirst, int _MaxCount)
	{
		if (_Chips == null)
			return new List<ChipType>();
		long amount = GetChipsAmount(_Provider, _Chips);
		List<ChipType> changed = ChangeChips(_Provider, amount, _LargestFirst);
		if (changed.Count > _MaxCount || GetChipsAmount(_Provider, changed) != amount)
			return new List<ChipType>(_Chips);
		return changed;
	}

	/// <summary>The value of a pile of chip types.</summary>
	public static long GetChipsAmount(IChipInfoProvider _Provider, IEnumerable<ChipType> _Chips)
	{
		long sum = 0;
		if (_Provider == null || _Chips == null)
			return 0;
		foreach (ChipType type in _Chips)
			sum += _Provider.GetChipCostByType(type);
		return sum;
	}

	/// <summary>The value of a pile of chips, by each chip's own cost.</summary>
	public static long GetChipsAmount(IChipInfoProvider _Provider, IEnumerable<Chip> _Chips)
	{
		long sum = 0;
		if (_Chips == null)
			return 0;
		foreach (Chip chip in _Chips)
			if (chip != null)
				sum += chip.Cost;
		return sum;
	}

	/// <summary>The types of a pile of chips, in the same order.</summary>
	public static List<ChipType> ChipListToTypeList(IEnumerable<Chip> _Chips)
	{
		List<ChipType> result = new List<ChipType>();
		if (_Chips == null)
			return result;
		foreach (Chip chip in _Chips)
			if (chip != null)
				result.Add(chip.Type);
		return result;
	}

	private static List<long> SortedCosts(IChipInfoProvider _Provider)
	{
		List<long> costs = new List<long>();
		long[] categories = _Provider.ChipCategories();
		if (categories != null)
			foreach (long cost in categories)
				if (cost > 0 && !costs.Contains(cost))
					costs.Add(cost);
		costs.Sort();
		costs.Reverse();
		return costs;
	}
	#endregion
}
