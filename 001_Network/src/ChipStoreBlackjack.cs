using UnityEngine;

/// <summary>
/// The chip store of the blackjack table: makes and reuses the chip objects (the base does the
/// work) with the table's chip denominations.
/// </summary>
public class ChipStoreBlackjack : ChipStoreBase
{
	#region Fields

	private Blackjack m_BJ;

	#endregion

	#region Public

	/// <summary>The table the chips belong to.</summary>
	public Blackjack Blackjack { get { return m_BJ; } }

	/// <summary>Joins the store to its table (its chip denominations).</summary>
	public void Init(Blackjack _BJ)
	{
		m_BJ = _BJ;
		base.Init(_BJ);
	}

	#endregion
}
