/*
 * Builds a clickable tile for one shop group. It narrows the player's properties to the group and
 * shows the owned item with the highest shop index, or the group's TopItem when nothing is owned.
 * Over that picture it lays either a dark shadow with an add or send badge, or an owned-count flag
 * that turns gold and gains a crown when the group's platinum item is owned. A frame, an
 * upper-case title and an invisible button come last. The static Create makes the node and then
 * calls the private Create, and clicking passes the group to the supplied callback if there is
 * one.
 */
using System;
using UnityEngine;

public class UIPropertyGroupIcon : UINode
{
	private PlayerInfo	m_Player;
	/// <summary>
	/// Icon width and height. IconRect reads this, so it has to be set before any child is laid
	/// out.
	/// </summary>
	private Vector2		m_IconSize;

	public static UIPropertyGroupIcon Create(UINode _Parent, string _ID, Rect _Rect, ShopClass _Group, Property[] _Property, PlayerInfo _Player, Vector2 _IconSize, Action<ShopClass> _Action)
	{
		UIPropertyGroupIcon icon = UITools.CreateObject<UIPropertyGroupIcon>(_Parent, _ID);
		icon.Create(_Rect, _Group, _Property, _Player, _IconSize, _Action);

		return icon;
	}

	private Rect IconRect
	{
		get
		{
			// Centres the icon horizontally, 34 units from the top; a width of 150 and an icon
			// width of 100 give x = 25.
			return new Rect((RectInLCS.width - m_IconSize.x) / 2, 34, m_IconSize.x, m_IconSize.y);
		}
	}

	private void Create(Rect _Rect, ShopClass _Group, Property[] _Properties, PlayerInfo _Player, Vector2 _IconSize, Action<ShopClass> _Action)
	{
		base.Create(_Rect);

		m_Player	= _Player;
		// Stored here, before IconRect is first used below.
		m_IconSize	= _IconSize;

		Property[]	group_properties	= Property.GetPropertyByGroup(_Properties, _Group);
		int			properties_count	= group_properties.Length;

		// With no owned properties FindTopProperty is skipped and the group's own TopItem supplies
		// the picture.
		ShopItem	top_item	= (properties_count > 0) ? ShopManager.instance.GetItemByTypeID(FindTopProperty(group_properties).TypeID) : _Group.TopItem;

		UIStyle		icon_style	= UIStyle.none;

		// top_item stays null when the lookup finds nothing, and the image then gets UIStyle.none.
		if (top_item != null)
		{
			icon_style	= AtlasManager.instance.PrefetchStoreItemIcon(top_item.Icon);
		}

		UIWebImage.Create(this, "platinum_property_image", IconRect, icon_style, true, false, UIScaleMode.ScaleToFit, UIReflectType.None);

		// True only when the group defines a platinum item and the full property list has an entry
		// for its TypeID; this picks the gold or platinum styles below.
		bool	platinum_property	= (_Group.PlatinumItem != null) ? (Property.GetPropertyByTypeID(_Properties, _Group.PlatinumItem.TypeID).Count > 0) : false;

		if (properties_count < 1)
		{
			// A near-black overlay at alpha 178 of 255 darkens the unowned icon, and the badge
			// depends on whether m_Player is the account.
			UIImage.Create(this, "shadow", IconRect, UIRender.GetStyle("white_pattern"), false).Color	= new Color32(16, 16, 16, 178);
			UIImage.Create(this, "locked", IconRect, (m_Player.IsAccount) ? UIRender.GetStyle("property_add_button") : UIRender.GetStyle("property_send_button"), false);
		}
		else
		{
			UIStyle		flag_style	= (platinum_property) ? UIRender.GetStyle("property_top_flag_gold") : UIRender.GetStyle("property_top_flag_green");
			UIStyle		text_style	= (platinum_property) ? UIRender.GetStyle("property_top_flag_label_platinum") : UIRender.GetStyle("property_top_flag_label");
			// The flag starts 10 units below the icon's top, is 102 wide and is as tall as its
			// sprite.
			Rect		flag_rect	= new Rect(IconRect.x, IconRect.y + 10, 102, flag_style.SpriteSize.height);

			UIImage		flag		= UIImage.Create(this, "buy_count_flag_image", flag_rect, flag_style, false);
			// Shows the owned count against the group's ItemsCount, for example 3 of 5.
			UILabel		text		= UILabel.Create(this, "buy_count_flag_text", flag_rect, Language.Format("DAILY_QUESTS_DIALOG_PROGRESS_SHORT", properties_count, _Group.ItemsCount), text_style);

			// Resizes the flag to fit the label: its width becomes the text's right edge plus 12
			// instead of the initial 102.
			flag.RectInLCS	= new Rect(text.RectInLCS.x, text.RectInLCS.y, text.Bounding.xMax + 12, text.RectInLCS.height);

			if (platinum_property)
			{
				UIStyle		crown_style	= UIRender.GetStyle("property_crown");

				// The crown spans the tile's full width and sits right above the icon.
				UIImage.Create(this, "crown", new Rect(0, IconRect.y - crown_style.SpriteSize.height, RectInLCS.width, crown_style.SpriteSize.height), crown_style, false);
			}
		}

		UIStyle		frame_style	= (platinum_property) ? UIRender.GetStyle("property_image_frame_platinum") : UIRender.GetStyle("property_image_frame");
		Rect		title_rect	= new Rect(0, IconRect.yMax, RectInLCS.width, 31);
		UIStyle		title_style	= (platinum_property) ? UIRender.GetStyle("property_group_top_title_gold") : UIRender.GetStyle("property_group_top_title");

		// The frame is the icon rect grown by the style's Normal-state padding.
		UIFrame.Create(this, "frame", frame_style.AddPaddingToRect(IconRect, UIStyleStateType.Normal), frame_style);
		UIText.Create(this, "title", title_rect, _Group.Name.ToUpperInvariant(), title_style);

		// An invisible button over the icon takes clicks; _Action may be null, and then a click
		// does nothing.
		UIButton.Create(this, "button", IconRect, string.Empty, UIRender.GetStyle("invisible_rect_button"), delegate
			{
				if (_Action != null)
				{
					_Action(_Group);
				}
			}, UIButtonHoverModificator.AppearingEffect);
	}

	/// <summary>
	/// Returns the property whose shop item has the largest Index and skips properties with no shop
	/// item. Because the test is a strict greater-than, ties keep the earlier property, and the
	/// result is null when nothing resolves; indices 4, 9 and 7 pick the property with 9.
	/// </summary>
	private Property FindTopProperty(Property[] _Properties)
	{
		Property	find_prop	= null;
		ShopItem	find_item	= null;
		
		for (int i = 0; i < _Properties.Length; ++i)
		{
			ShopItem	cur_item	= ShopManager.instance.GetItemByTypeID(_Properties[i].TypeID);

			if (cur_item == null)
				continue;

			if (find_item == null || (cur_item.Index > find_item.Index))
			{
				find_item	= cur_item;
				find_prop	= _Properties[i];
			}
		}
		
		return find_prop;
	}
}
