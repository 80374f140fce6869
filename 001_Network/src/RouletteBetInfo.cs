using System;

/// <summary>
/// One roulette bet as the server reports it (BETS/BET) or as the client confirms it: the cells it
/// covers, the amount staked and, after a spin, what it paid.
/// </summary>
public class RouletteBetInfo : PlayerBetInfo
{
	#region Fields
	/// <summary>The numbers the bet covers; one cell for a straight bet, several for splits, lines, dozens...</summary>
	public CellType[] Cells = new CellType[0];
	/// <summary>The amount staked.</summary>
	public double Amount;
	/// <summary>What the bet paid after the spin, the stake included; 0 for a losing or an unsettled bet.</summary>
	public double Payout;
	#endregion

	#region Methods
	/// <summary>The 64-bit mask the protocol uses for the covered numbers (Cell.GetHashForCellTypes).</summary>
	public ulong Hash { get { return Cell.GetHashForCellTypes(Cells); } }

	public override string ToString()
	{
		return string.Format("RouletteBetInfo(player {0}, hash {1}, amount {2}, payout {3})", PlayerID, Hash, Amount, Payout);
	}
	#endregion
}
