using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The movable content of a draggable strip whose items go round: the items are laid out from
/// left to right, and while the strip is dragged each item that leaves the visible window on one
/// side comes back in on the other (its offset moves by the length of the whole row), so the row
/// never ends.
/// </summary>
public class UICircleList : UINode
{
	#region Fields

	private Rect m_Window;

	#endregion

	#region Create

	/// <summary>Creates the list in the draggable _Group; _Window is the visible area (in _Group's coordinates).</summary>
	public static UICircleList Create(UINode _Group, string _ID, Rect _Window)
	{
		UICircleList list = UITools.CreateObject<UICircleList>(_Group, _ID);
		list.m_Window = _Window;
		list.Create(_Window);
		return list;
	}

	#endregion

	#region Properties

	/// <summary>The visible area in the parent's coordinates.</summary>
	public Rect Window { get { return m_Window; } set { m_Window = value; } }

	/// <summary>The length of one round: the row's width (RectInLCS, as the owner sets it to hold all items).</summary>
	public float Period { get { return RectInLCS.width; } }

	#endregion

	#region Wrapping

	protected override void DoUpdate()
	{
		base.DoUpdate();
		Wrap();
	}

	/// <summary>Moves each item by whole rounds so that it stands as close as possible to the window's centre.</summary>
	public void Wrap()
	{
		float period = Period;
		if (period <= 0f || period <= m_Window.width)
			return;
		float centre = m_Window.center.x - transform.localPosition.x;
		List<UINode> items = GetChilds();
		foreach (UINode item in items)
		{
			if (item.IsNULL())
				continue;
			Vector2 offset = item.Offset;
			float itemCentre = item.Rect.center.x;
			float shift = Mathf.RoundToInt((centre - itemCentre) / period) * period;
			if (!Mathf.Approximately(shift, 0f))
				item.Offset = new Vector2(offset.x + shift, offset.y);
		}
	}

	#endregion
}
