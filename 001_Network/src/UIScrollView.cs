using UnityEngine;

/// <summary>
/// A scroll bar that shows where a draggable list's content is: its thumb's size is the visible
/// share of the content and its place the content's offset.
/// </summary>
[AddComponentMenu("UI/Scroll View")]
public class UIScrollView : UINode
{
	/// <summary>The axis of the bar.</summary>
	public enum Oreintation
	{
		Horizontal,
		Vertical
	}

	private const float BAR_WIDTH = 6f;

	private UIDraggable m_Draggable = null;
	private Oreintation m_Orientation = Oreintation.Vertical;
	private Vector2 m_BarOffset = Vector2.zero;
	private UIFrame m_Thumb = null;

	public static UIScrollView Create(UINode _Group, string _ID, Rect _Rect, UIDraggable _Draggable, Oreintation _Orientation)
	{
		return Create(_Group, _ID, _Rect, _Draggable, Vector2.zero, _Orientation);
	}

	public static UIScrollView Create(UINode _Group, string _ID, Rect _Rect, UIDraggable _Draggable, Vector2 _BarOffset, Oreintation _Orientation)
	{
		UIScrollView view = UITools.CreateObject<UIScrollView>(_Group, _ID);
		view.Create(_Rect, _Draggable, _BarOffset, _Orientation);
		return view;
	}

	/// <summary>Sets the bar up along the rect's right (vertical) or bottom (horizontal) edge.</summary>
	public void Create(Rect _Rect, UIDraggable _Draggable, Vector2 _BarOffset, Oreintation _Orientation)
	{
		base.Create(_Rect);
		m_Draggable = _Draggable;
		m_Orientation = _Orientation;
		m_BarOffset = _BarOffset;
		IgnoreEvents = true;
		m_Thumb = UIFrame.Create(this, "thumb", ThumbRect(), UIRender.GetStyle("scroll_thumb"));
	}

	/// <summary>The thumb's rect for the draggable's content and offset now.</summary>
	private Rect ThumbRect()
	{
		Rect r = RectInLCS;
		bool vertical = m_Orientation == Oreintation.Vertical;
		float length = vertical ? r.height : r.width;
		float share = 1f;
		float position = 0f;
		if (m_Draggable.IsNotNULL() && m_Draggable.Movable.IsNotNULL())
		{
			Rect content = m_Draggable.Movable.RectInLCS;
			Vector2 offset = m_Draggable.Movable.Offset;
			float contentLength = vertical ? content.height : content.width;
			float view = vertical ? m_Draggable.RectInLCS.height : m_Draggable.RectInLCS.width;
			if (contentLength > view && contentLength > 0f)
			{
				share = view / contentLength;
				float scrolled = -(vertical ? offset.y : offset.x);
				position = Mathf.Clamp01(scrolled / (contentLength - view));
			}
		}
		float thumb = length * share;
		float start = (length - thumb) * position;
		return vertical
			? new Rect(r.xMax - BAR_WIDTH + m_BarOffset.x, r.y + start + m_BarOffset.y, BAR_WIDTH, thumb)
			: new Rect(r.x + start + m_BarOffset.x, r.yMax - BAR_WIDTH + m_BarOffset.y, thumb, BAR_WIDTH);
	}

	protected override void DoUpdate()
	{
		base.DoUpdate();
		if (m_Thumb.IsNotNULL()) m_Thumb.Rect = ThumbRect();
	}
}
