/*
 * Lays out every item of a shop group as a grid of property icons. Unowned items get a shadow and
 * an add or send badge, and each cell has an invisible button that opens the property dialog.
 * After placing the cells, the grid resizes itself to fit them and adds vertical margins.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPropertyItemGrid : UINode
{
	public static UIPropertyItemGrid Create(UINode _Parent, string _ID, Rect _Rect, PlayerInfo _Player, ShopClass _Group, Property[] _Property, Vector2 _Size, Vector2 _Spacing, Action<ShopItem> _Success, Action<bool> _Failed)
	{
		UIPropertyItemGrid grid = UITools.CreateObject<UIPropertyItemGrid>(_Parent, _ID);
		grid.Create(_Rect, _Player, _Group, _Property, _Size, _Spacing, _Success, _Failed);

		return grid;
	}

	private void Create(Rect _Rect, PlayerInfo _Player, ShopClass _Group, Property[] _Property, Vector2 _Size, Vector2 _Spacing, Action<ShopItem> _Success, Action<bool> _Failed)
	{
		base.Create(_Rect);

		OptimizeStrategy	= UIOptimizeStrategy.Parallel;

		// Number of columns that fit with the given spacing; a width of 500, size 100 and spacing
		// 20 give 4.
		int				quant		= (int)(RectInLCS.width / (_Size.x + _Spacing.x));

		if (quant > 1)
		{
			// Stretches the spacing so the columns fill the width exactly: (500 - 400) / 3 ≈ 33.3.
			// With one column the spacing is left as given.
			_Spacing.x	= (RectInLCS.width - quant * _Size.x) / (quant - 1);
		}

		List<ShopItem>	items		= new List<ShopItem>(_Group.Items);

		for (int i = 0; i < items.Count; ++i)
		{
			ShopItem		shop_item	= items[i];
			Property		prop		= Property.GetPropertyByTypeID(_Property, shop_item.TypeID);

			// Row-major placement: item i goes to column i % quant and row i / quant, so i = 5
			// with 4 columns lands at column 1, row 1.
			CreateShopItem(new Rect((i % quant) * (_Size.x + _Spacing.x), (i / quant) * (_Size.y + _Spacing.y), _Size.x, _Size.y), _Player, shop_item, prop, _Success, _Failed);
		}

		// The rect is fitted to the children first, so the margins below are added to the grid's
		// real extent.
		ApplyBoundChildRectToSelf();

		// Adds 5 units above and 16 below the fitted rect.
		RectInLCS	= new RectOffset(0, 0, 5, 16).Add(RectInLCS);
	}

	private void CreateShopItem(Rect _Rect, PlayerInfo _Player, ShopItem _Item, Property _Property, Action<ShopItem> _Success, Action<bool> _Failed)
	{
		UINode			prop		= UINode.Create(this, "property", _Rect, false);

		UIPropertyIcon.Create(prop, "icon", prop.RectInLCS, _Property, true, _Item.IsPlatinum);

		// Unowned cells are darkened and badged according to whether the player is the account.
		if (_Property.Count == 0)
		{
			UIImage.Create(prop, "shadow", prop.RectInLCS, UIRender.GetStyle("white_pattern"), false).Color	= new Color32(16, 16, 16, 178);
			UIImage.Create(prop, "lock", prop.RectInLCS, (_Player.IsAccount) ? UIRender.GetStyle("property_add_button") : UIRender.GetStyle("property_send_button"), false);
		}

		UIButton.Create(prop, "buy_button", prop.RectInLCS, string.Empty, UIRender.GetStyle("invisible_rect_button"), delegate
			{
				// The success callback forwards the clicked item, and the failure handler is
				// passed through unchanged.
				UIDialogProperty.Instantiate(_Item, _Property, _Player, delegate
					{
						if (_Success != null)
						{
							_Success(_Item);
						}
					},
					_Failed
				);
			}, UIButtonHoverModificator.AppearingEffect);
	}
}
