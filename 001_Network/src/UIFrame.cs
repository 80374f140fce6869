using UnityEngine;

/// <summary>
/// A frame: an image node drawn on the border band of its rect (the middle is hollow).
/// </summary>
[AddComponentMenu("UI/Frame")]
public class UIFrame : UINode
{
	private UIStyle m_Style = UIStyle.none;

	public static UIFrame Create(UINode parent, string id, Rect box, UIStyle style)
	{
		UIFrame frame = UITools.CreateObject<UIFrame>(parent, id);
		frame.Create(box, style);
		return frame;
	}

	/// <summary>Sets the rect and the style.</summary>
	public void Create(Rect _Rect, UIStyle _Style)
	{
		base.Create(_Rect);
		m_Style = _Style ?? UIStyle.none;
	}

	/// <summary>The style of the frame.</summary>
	public UIStyle Style
	{
		get { return m_Style; }
		set { m_Style = value ?? UIStyle.none; }
	}

	/// <summary>The rect inside the border.</summary>
	public Rect InnerRect { get { return m_Style.Border.Remove(RectInLCS); } }
}
