/*
 * Maps each listed dialog button type to a UI style looked up by a fixed style name.
 */
using UnityEngine;

public static class ExtensionButtonType
{
	/// <summary>
	/// Each plain type and its Radial variant resolve to separate styles, whose names differ only
	/// by the "_radial" suffix.
	/// </summary>
	public static UIStyle ToStyle(this UIContentButton.ButtonType _buttonType)
	{
		switch (_buttonType)
		{
		case UIContentButton.ButtonType.Neutral:
			return UIRender.GetStyle("dialog_button_neutral");
		case UIContentButton.ButtonType.NeutralRadial:
			return UIRender.GetStyle("dialog_button_neutral_radial");
		case UIContentButton.ButtonType.Positive:
			return UIRender.GetStyle("dialog_button_positive");
		case UIContentButton.ButtonType.PositiveRadial:
			return UIRender.GetStyle("dialog_button_positive_radial");
		case UIContentButton.ButtonType.Attention:
			return UIRender.GetStyle("dialog_button_attention");
		case UIContentButton.ButtonType.AttentionRadial:
			return UIRender.GetStyle("dialog_button_attention_radial");
		case UIContentButton.ButtonType.Disabled:
			return UIRender.GetStyle("dialog_button_disabled");
		case UIContentButton.ButtonType.DisabledRadial:
			return UIRender.GetStyle("dialog_button_disabled_radial");
		case UIContentButton.ButtonType.Golden:
			return UIRender.GetStyle("dialog_button_golden");
		case UIContentButton.ButtonType.GoldenRadial:
			return UIRender.GetStyle("dialog_button_golden_radial");
		}
		// Reached for any value outside the ten listed cases, so callers can receive a null style.
		return null;
	}
}
