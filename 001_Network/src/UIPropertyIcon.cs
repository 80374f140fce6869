/*
 * Draws one property's shop picture with a frame. When asked to, and when the property is owned,
 * it also stacks flags showing how many were bought and how many were gifted. The item is looked
 * up by TypeID; if it is missing, an error is logged and the node is left empty, without a frame.
 */
using UnityEngine;

public class UIPropertyIcon : UINode
{
	public static UIPropertyIcon Create(UINode _Group, string _ID, Rect _Rect, Property _Property, bool _ShowCounts, bool _GoldFrame)
	{
		UIPropertyIcon		icon	= UITools.CreateObject<UIPropertyIcon>(_Group, _ID);

		icon.Create(_Rect, _Property, _ShowCounts, _GoldFrame);

		return icon;
	}

	private void Create(Rect _Rect, Property _Property, bool _ShowCounts, bool _GoldFrame)
	{
		base.Create(_Rect);

		ShopItem	item	= ShopManager.instance.GetItemByTypeID(_Property.TypeID);

		if (item == null)
		{
			Print.LogError(string.Format("Property item {0} not found.", _Property.TypeID));
			// Returning here leaves only the base node, with no image or frame.
			return;
		}

		UIWebImage.Create(this, "property_image", RectInLCS, AtlasManager.instance.PrefetchStoreItemIcon(item.Icon), true, false, UIScaleMode.ScaleToFit, UIReflectType.None);
		
		// Counts are drawn only when something is owned and the caller asked for them.
		if (_Property.Count > 0 && _ShowCounts)
		{
			int			buyes				= _Property.BoughtCount;
			int			gifts				= _Property.GivenCount;

			UIStyle		buyes_flag_style	= UIRender.GetStyle("property_flag_buy");
			UIStyle		buyes_label_style	= UIRender.GetStyle("property_buy_count_label");
			
			UIStyle		gifts_flag_style	= UIRender.GetStyle("property_flag_gift");
			UIStyle		gifts_label_style	= UIRender.GetStyle("property_gift_count_label");

			// The first flag row sits 8 units from the top and is as tall as the buy flag sprite.
			Rect		buyes_rect			= new Rect(0, 8, RectInLCS.width, buyes_flag_style.SpriteSize.height);

			if (buyes > 0)
			{
				UIImage		buy_flag		= UIImage.Create(this, "buy_count_flag_image", buyes_rect, buyes_flag_style, false);
				UILabel		buy_text		= UILabel.Create(this, "buy_count_flag_text", buyes_rect, buyes.ToString(), buyes_label_style);

				// The flag is shrunk to its label: width is the text's right edge plus 8.
				buy_flag.RectInLCS	= new Rect(buy_text.RectInLCS.x, buy_text.RectInLCS.y, buy_text.Bounding.xMax + 8, buy_text.RectInLCS.height);

				// After a buy flag the rect moves down by its height plus 6, so the gift flag
				// stacks beneath it; with no buys the gift flag takes the first row.
				buyes_rect			= new Rect(buyes_rect.x, buyes_rect.y + buyes_rect.height + 6, buyes_rect.width, buyes_rect.height);
			}

			if (gifts > 0)
			{
				UIImage		gift_flag	= UIImage.Create(this, "gift_count_flag_image", buyes_rect, gifts_flag_style, false);
				UILabel		gift_text	= UILabel.Create(this, "gift_count_flag_text", buyes_rect, gifts.ToString(), gifts_label_style);

				gift_flag.RectInLCS	= new Rect(gift_text.RectInLCS.x, gift_text.RectInLCS.y, gift_text.Bounding.xMax + 8, gift_text.RectInLCS.height);
			}
		}

		// The caller decides whether the frame is gold.
		UIStyle		frame_style	= (_GoldFrame) ? UIRender.GetStyle("property_image_frame_platinum") : UIRender.GetStyle("property_image_frame");
		
		UIFrame.Create(this, "frame", frame_style.AddPaddingToRect(RectInLCS, UIStyleStateType.Normal), frame_style);
	}
}
