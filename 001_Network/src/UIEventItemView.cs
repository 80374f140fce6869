using UnityEngine;

/// <summary>
/// A row of the events log (UIEventsList): the event's own view in the log style
/// (ServerEventArgs.CreateView with UIContentStyle.Log), filling the row.
/// </summary>
public class UIEventItemView : UIObjectsListItem
{
	#region Create
	public static UIEventItemView Create(UINode _Group, string _ID, Rect _Rect, ServerEventArgs _Event)
	{
		UIEventItemView result = UITools.CreateObject<UIEventItemView>(_Group, _ID);
		result.Create(_Rect, _Event);
		return result;
	}

	/// <summary>
	/// Builds the event's log view in the row; an event with no log view leaves the row empty.
	/// </summary>
	public void Create(Rect _Rect, ServerEventArgs _Event)
	{
		base.Create(_Rect);
		Item = _Event;
		if (_Event != null && _Event.HasValidView(UIContentStyle.Log))
			_Event.CreateView(this, RectInLCS, UIContentStyle.Log);
	}
	#endregion
}
