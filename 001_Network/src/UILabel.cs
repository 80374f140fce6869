using UnityEngine;

/// <summary>
/// A text node with a style and a style state (used for button captions and values).
/// </summary>
[AddComponentMenu("UI/Label")]
public class UILabel : UIText
{
	public static UILabel Create(UINode _Group, string _ID, Rect _Rect, string _Text, UIStyle style, bool _PixelPerfect = true, int? _MaxLines = null)
	{
		UILabel label = UITools.CreateObject<UILabel>(_Group, _ID);
		label.Create(_Rect, _Text, UIStyleStateType.Normal, style, _PixelPerfect, _MaxLines);
		return label;
	}

	/// <summary>The style of the label.</summary>
	public UIStyle Style
	{
		get { return TextStyle; }
		set { TextStyle = value; }
	}

	/// <summary>The style state the label is drawn in.</summary>
	public UIStyleStateType State
	{
		get { return m_State; }
		set { m_State = value; }
	}
}
