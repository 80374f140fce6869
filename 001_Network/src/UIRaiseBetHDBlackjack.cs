/// <summary>
/// The bet slider of the blackjack table in the HD layout: the poker HD slider, with the
/// blackjack table's captions (the bet instead of the raise) and its confirm button in capitals.
/// </summary>
public class UIRaiseBetHDBlackjack : UIRaiseBetHD
{
	#region UIRaiseBet

	/// <summary>The caption of the chosen amount: the bet.</summary>
	protected override string RaiseValueKey
	{
		get { return "BLACKJACK_PANEL_BET"; }
	}

	/// <summary>The confirm button's caption before a move: raise the bet.</summary>
	protected override string InitialRaiseButtonLanguageKey
	{
		get { return "BLACKJACK_CONTROL_RAISE_BET"; }
	}

	protected override bool ConfirmButtonUpperCase
	{
		get { return true; }
	}

	#endregion
}
