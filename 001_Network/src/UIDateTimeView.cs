/*
 * Shows a date and time string on one text line, forces the node height to 30 and keeps the string
 * in Date.
 */
using UnityEngine;
using System;

public class UIDateTimeView : UINode
{
	public UIDateTimeView() { }
	
	public string Date { get; private set; }

	public static UIDateTimeView Create(UINode _Group, string _ID, Rect _Rect, string _DateTime)
	{
		UIDateTimeView node = UITools.CreateObject<UIDateTimeView>(_Group, _ID);
		node.Create(_Rect, _DateTime);		
		return node;		
	}

	public static UIDateTimeView Create(UINode _Group, string _ID, Rect _Rect, DateTime _DateTime)
	{
		return Create(_Group, _ID, _Rect, ConvertToString(_DateTime));
	}
	
	public void Create(Rect _Rect, string _DateTime)
	{
		Create(_Rect);

		//calculate rect
		RectInLCS = new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width, 30);
		
		Date = _DateTime;
		
		UIText.Create(this, "datetime", RectInLCS, _DateTime, UIRender.GetStyle("messages_datetime"));
	}

	public static string ConvertToString(DateTime _DateTime)
	{
		// Formats with the culture's short date and short time patterns, joined by a comma and a
		// space with the date first.
		return _DateTime.ToString(string.Format("{0}, {1}", CultureManager.ShortDatePattern, CultureManager.ShortTimePattern));
	}
}
