using UnityEngine;

/// <summary>
/// The last row of a found-objects list: a plain row on the list's background style that shows
/// how many objects were found.
/// </summary>
public class UICounterListItem : UIObjectsListItemSelective
{
	#region Fields

	private int m_Count;
	private UILabel m_Label;

	#endregion

	#region Create

	public static UICounterListItem Create(UINode _Group, string _ID, Rect _Rect, int _Count, string _Background)
	{
		UICounterListItem item = UITools.CreateObject<UICounterListItem>(_Group, _ID);
		item.Create(_Rect, _Count, _Background);
		return item;
	}

	private void Create(Rect _Rect, int _Count, string _Background)
	{
		base.Create(_Rect, _Background);
		m_Count = _Count;
		Item = _Count;
		m_Label = UILabel.Create(this, "count", new RectOffset(20, 20, 0, 0).Remove(RectInLCS), CountText, UIRender.GetStyle("objects_list_counter"), false);
	}

	#endregion

	#region Properties

	/// <summary>The number shown; setting it updates the row.</summary>
	public int Count
	{
		get { return m_Count; }
		set
		{
			m_Count = value;
			Item = value;
			if (m_Label.IsNotNULL())
				m_Label.Text = CountText;
		}
	}

	private string CountText
	{
		get { return Utility.StringFormat(Language.Get("OBJECTS_LIST_FOUND_COUNT", false, "{0}"), m_Count); }
	}

	#endregion
}
