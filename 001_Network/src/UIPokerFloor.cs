using System;
using UnityEngine;

/// <summary>
/// The floor under the poker table: the floor picture stretched over the whole view (or drawn as
/// a frame when asked), behind everything else.
/// </summary>
public class UIPokerFloor : UINode
{
	#region Fields

	private UIImage m_Image;

	#endregion

	#region Properties

	/// <summary>The style the floor is drawn with.</summary>
	public UIStyle Style { get; private set; }

	#endregion

	#region Creation

	public static UIPokerFloor Create(UINode _Group, string _ID, Rect _Rect, UIStyleStateType _State, bool _IsFrame, UIStyle _Style)
	{
		UIPokerFloor floor = UITools.CreateObject<UIPokerFloor>(_Group, _ID);
		floor.Create(_Rect, _State, _IsFrame, _Style);
		return floor;
	}

	private void Create(Rect _Rect, UIStyleStateType _State, bool _IsFrame, UIStyle _Style)
	{
		base.Create(_Rect);
		Style = _Style;
		IgnoreEvents = true;
		m_Image = UIImage.Create(this, "floor", new Rect(0f, 0f, _Rect.width, _Rect.height), _State, _IsFrame, _Style ?? UIStyle.none);
	}

	#endregion

	#region Methods

	protected override void UpdateSizes(Rect _Prev, Rect _New)
	{
		base.UpdateSizes(_Prev, _New);
		if (m_Image.IsNotNULL())
			m_Image.Rect = new Rect(0f, 0f, _New.width, _New.height);
	}

	#endregion
}
