using System;

/// <summary>
/// A table scene played with chips (roulette, blackjack): its chip denominations, 1, 5, 25, 100
/// and 500 times the table's smallest bet, as the chips' IChipInfoProvider; its rounds, one at a
/// time; the leave sent when its view closes.
/// </summary>
public abstract class ChipSceneTable : SceneTable, IChipInfoProvider
{
	private static readonly long[] DEFAULT_CHIPS = new long[] { 1, 5, 25, 100, 500 };

	protected long[] m_ChipCategories = DEFAULT_CHIPS;

	/// <summary>The round running now.</summary>
	protected Round m_CurrRound;

	/// <summary>Closing the table view sends the table's leave when one was asked for, as Poker does.</summary>
	public override void OnDetachView()
	{
		if (LeaveRequest)
			TableManager.instance.Leave(Session.Table, null);
		base.OnDetachView();
	}

	#region Rounds
	/// <summary>Stops the running round, then starts _Round.</summary>
	protected void StartRound(Round _Round)
	{
		StopRound();
		m_CurrRound = _Round;
		_Round.MarkStarted();
		_Round.Start();
	}

	/// <summary>Stops the running round (it is no longer the current one while it stops).</summary>
	protected void StopRound()
	{
		if (m_CurrRound != null)
		{
			Round round = m_CurrRound;
			m_CurrRound = null;
			round.Stop();
		}
	}
	#endregion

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
