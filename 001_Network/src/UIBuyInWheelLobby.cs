using UnityEngine;

/// <summary>
/// Base of the SD lobby's stakes wheel (MenuLobby.BetsWheel): the lobby controller it filters
/// tables for. The poker and roulette wheels (UIPokerBuyInWheel, UIRouletteBuyInWheel) derive
/// from it and turn the controller's desk category or roulette category.
/// </summary>
public abstract class UIBuyInWheelLobby : UINode
{
	/// <summary>The lobby controller whose tables the wheel filters.</summary>
	public UILobbyController Controller { get; protected set; }

	/// <summary>True for the HD look.</summary>
	public bool IsHD { get; protected set; }
}
