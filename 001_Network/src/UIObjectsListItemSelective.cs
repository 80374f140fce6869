using UnityEngine;

/// <summary>
/// A list row that can be shown selected: a background of the list's object style (its active
/// state while selected) under the row's content.
/// </summary>
[AddComponentMenu("UI/Objects List Item Selective")]
public class UIObjectsListItemSelective : UIObjectsListItem
{
	private UIFrame m_Background = null;
	private bool m_Selected = false;

	/// <summary>Sets the rect and the background of that style name.</summary>
	public void Create(Rect _Rect, string _Background)
	{
		base.Create(_Rect);
		if (!string.IsNullOrEmpty(_Background)) m_Background = UIFrame.Create(this, "background", RectInLCS, UIRender.GetStyle(_Background));
	}

	public override bool Selected
	{
		get { return m_Selected; }
		set
		{
			m_Selected = value;
			if (m_Background.IsNotNULL()) m_Background.Color = value ? new Color(0.8f, 0.8f, 1f, 1f) : Color.white;
		}
	}

	public override string DisplayText { get { return m_Selected ? "[selected]" : string.Empty; } }
}
