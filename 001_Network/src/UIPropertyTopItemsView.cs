/*
 * Builds a selectable list row with one property's icon and a fixed localized title. If the shop
 * item is not found, an error is logged and the row keeps only its background. The icon gets the
 * gold frame only for an owned platinum item.
 */
using UnityEngine;

public class UIPropertyTopItemsView : UIObjectsListItemSelective
{
	public static UIPropertyTopItemsView Create(UINode _Group, string _ID, Rect _Rect, Property _Property, string _Background)
	{
		UIPropertyTopItemsView		view	= UITools.CreateObject<UIPropertyTopItemsView>(_Group, _ID);

		view.Create(_Rect, _Property, _Background);

		return view;
	}

	private void Create(Rect _Rect, Property _Property, string _Background)
	{
		base.Create(_Rect, _Background);

		ShopItem	item		= ShopManager.instance.GetItemByTypeID(_Property.TypeID);

		if (item == null)
		{
			Print.LogError(string.Format("Property item {0} not found.", _Property.TypeID));
			return;
		}

		UIPropertyIcon.Create(this, "icon", new Rect(8, 5, 78, 78), _Property, false, (item.IsPlatinum && _Property.Count > 0));
		// The title starts 24 units past the 78-wide icon, offset from the row's own x and y, and
		// fills the remaining width.
		UIText.Create(this, "title", new Rect(RectInLCS.x + 78 + 24, RectInLCS.y, RectInLCS.width - 78 - 24, RectInLCS.height), Language.Get("PROPERTY_TOP_ITEM_TITLE"), UIRender.GetStyle("property_category_title"));
	}
}
