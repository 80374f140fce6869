using System;
using UnityEngine;

/// <summary>
/// The seat of another player at a blackjack table: it only shows what the server says that
/// player did (PlayerBlackjack's event handlers deal its cards, move its chips and show its
/// payouts); it sends nothing.
/// </summary>
public class PlayerHostBlackjack : PlayerBlackjack
{
	#region PlayerBlackjack

	/// <summary>Another player's seat.</summary>
	public override PlayerType Type
	{
		get { return PlayerType.Host; }
	}

	/// <summary>Other seats show their decision timer too.</summary>
	protected override bool ShouldShowProgress()
	{
		return true;
	}

	#endregion
}
