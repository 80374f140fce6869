using System;
using UnityEngine;

/// <summary>
/// Where the parts of a seated poker player stand, relative to the player's view: the dealer chip,
/// the card backs, the stake label and the stake's chips.
/// </summary>
public class PlayerPositionConfig
{
	/// <summary>The dealer chip.</summary>
	public Rect ChipRect;

	/// <summary>The card backs of the player's hand.</summary>
	public Rect CardsRect;

	/// <summary>The label of the chips bet in this round.</summary>
	public Rect StakeRect;

	/// <summary>The chips bet in this round.</summary>
	public Rect StakeChipsRect;

	/// <summary>A copy (seats change their own without touching the defaults).</summary>
	public PlayerPositionConfig Clone()
	{
		return (PlayerPositionConfig)MemberwiseClone();
	}
}
