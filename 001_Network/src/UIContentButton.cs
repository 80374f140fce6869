using System;
using UnityEngine;

/// <summary>
/// The description of a dialog button: its text, kind (style, see ExtensionButtonType), action and
/// hot key.
/// </summary>
public struct UIContentButton
{
	/// <summary>The kinds of dialog buttons.</summary>
	public enum ButtonType
	{
		Positive,
		PositiveRadial,
		Neutral,
		NeutralRadial,
		Attention,
		AttentionRadial,
		Disabled,
		DisabledRadial,
		Golden,
		GoldenRadial,
		GoldSolid,
		SilverSolid
	}

	/// <summary>The caption.</summary>
	public string Text { get; set; }

	/// <summary>Called when the button is pressed (the dialog closes too, unless DontCloseOnPress).</summary>
	public Action Delegate { get; set; }

	/// <summary>The kind of button.</summary>
	public ButtonType Type { get; set; }

	/// <summary>A key that presses the button.</summary>
	public KeyCode HotKey { get; set; }

	/// <summary>Pressing the button leaves the dialog open.</summary>
	public bool DontCloseOnPress { get; set; }
}
