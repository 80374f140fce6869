using UnityEngine;

/// <summary>
/// A row of an objects list that only separates groups of items: a caption on an optional
/// background (no background when the style is null); it cannot be selected.
/// </summary>
public class UIObjectsListItemSeparator : UIObjectsListItem
{
	#region Fields

	private UILabel m_Label;

	#endregion

	#region Create

	public static UIObjectsListItemSeparator Create(UINode _Group, string _ID, Rect _Rect, string _Text, UIStyle _Style)
	{
		UIObjectsListItemSeparator item = UITools.CreateObject<UIObjectsListItemSeparator>(_Group, _ID);
		item.Create(_Rect, _Text, _Style);
		return item;
	}

	private void Create(Rect _Rect, string _Text, UIStyle _Style)
	{
		base.Create(_Rect);
		Item = _Text;
		if (_Style != null)
			UIFrame.Create(this, "background", RectInLCS, _Style);
		if (!string.IsNullOrEmpty(_Text))
			m_Label = UILabel.Create(this, "label", RectInLCS, _Text, _Style ?? UIStyle.none, false);
	}

	#endregion

	#region Properties

	/// <summary>The caption.</summary>
	public string Text { get { return m_Label.IsNotNULL() ? m_Label.Text : string.Empty; } }

	/// <summary>A separator is never selected.</summary>
	public override bool Selected { get { return false; } set { } }

	#endregion
}
