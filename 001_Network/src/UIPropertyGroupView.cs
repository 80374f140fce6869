/*
 * Builds a selectable list row for a property group. A 78×78 icon of the group's top item sits on
 * the left and is shadowed when none are owned, while the group name and an owned-of-max count sit
 * on the right. The icon gets the gold frame only when the top item is platinum and at least one
 * is owned.
 */
using UnityEngine;

public class UIPropertyGroupView : UIObjectsListItemSelective
{
	public static UIPropertyGroupView Create(UINode _Group, string _ID, Rect _Rect, PropertyGroupInfo _GroupInfo, string _Background)
	{
		UIPropertyGroupView		view	= UITools.CreateObject<UIPropertyGroupView>(_Group, _ID);

		view.Create(_Rect, _GroupInfo, _Background);

		return view;
	}

	private Rect IconRect
	{
		get
		{
			return new Rect(8, 5, 78, 78);
		}
	}

	private void Create(Rect _Rect, PropertyGroupInfo _GroupInfo, string _Background)
	{
		base.Create(_Rect, _Background);

		UIPropertyIcon.Create(this, "icon", IconRect, new Property(_GroupInfo.TopItem.TypeID), false, (_GroupInfo.TopItem.IsPlatinum && _GroupInfo.Count > 0));
		if (_GroupInfo.Count == 0)
		{
			UIImage.Create(this, "shadow", IconRect, UIRender.GetStyle("white_pattern"), false).Color	= new Color32(16, 16, 16, 178);
		}

		// The text column starts at x 102, past the icon. The title takes the upper half and the
		// count the lower half, each 10 units shorter.
		UIText.Create(this, "title", new Rect(102, 10, RectInLCS.width - 102, RectInLCS.height / 2 - 10), _GroupInfo.Name, UIRender.GetStyle("property_category_title"));
		UIText.Create(this, "count", new Rect(102, RectInLCS.height / 2, RectInLCS.width - 102, RectInLCS.height / 2 - 10), Language.Format("DAILY_QUESTS_DIALOG_PROGRESS_SHORT", _GroupInfo.Count, _GroupInfo.Max), UIRender.GetStyle("property_category_title"));
	}
}
