using UnityEngine;

/// <summary>
/// A password field: a text field that shows its text as stars.
/// </summary>
[AddComponentMenu("UI/Pass Field")]
public class UIPassField : UITextField
{
	public static new UIPassField Create(UINode _Group, string _ID, Rect _Rect, string _Text, string _Placeholder, UIStyle _Style, int _MaxLength = 255, bool _ClearButton = true, UIKeyboardType _KeyboardType = UIKeyboardType.Password, bool _HideInput = true, bool _Multiline = false)
	{
		UIPassField field = UITools.CreateObject<UIPassField>(_Group, _ID);
		field.Create(_Rect, _Text, _Placeholder, _Style, _MaxLength, _ClearButton, _KeyboardType);
		return field;
	}

	protected override string ShownText { get { return new string('*', Text.Length); } }
}
