/*
 * Draws a cup icon centered at the bottom of its rect, standing on an optional pedestal that shows
 * the upper-cased cup title and, when the quantity is above one, a count badge. CupDescription
 * supplies the pedestal, shadow and badge measurements. Create looks up the pedestal by the cup's
 * PedestalID, builds the pedestal first if one is found, and then sizes and places the cup above
 * it.
 */
using UnityEngine;

public class UICup : UINode {
	
	public class CupDescription
	{		
		public float	CupBottomOffset;
		public float 	PedestalHeight;
		public float	PedestalShadowHeight;
		public float	MinPedestalWidth;
		public float	BadgeHeight;
		public int		PedestalFontSize;
		public Vector2 	BadgeOffset;
	}
	
	public static UICup Create(UINode _Group, string _ID, Rect _Rect, CupInfo _Cup, int _Qty, float _CupSize, CupDescription _Description)
	{
		UICup node = UITools.CreateObject<UICup>(_Group, _ID);
		node.Create(_Rect, _Cup, _Qty, _CupSize, _Description);
		return node;
	}
	
	private void Create(Rect _Rect, CupInfo _Cup, int _Qty, float _CupSize, CupDescription _Description)
	{
		Create(_Rect);
		CupPedestal Pedestal = CupManager.instance.GetPedestal(_Cup.PedestalID);
		if(Pedestal != null)
		{
			CreatePedestal (_Cup, _Qty, Pedestal, _Description);
		}

		// The cup overlaps the pedestal by CupBottomOffset. Example: with PedestalHeight 40,
		// CupBottomOffset 10, a rect height of 200 and a _CupSize of 180, the offset is 30, the
		// size is min(180, 170) = 170 and the cup's y is 200 - 170 - 30 = 0. Without a pedestal
		// the cup sits on the rect's bottom.
		float PedestalOffset = Pedestal != null ? (_Description.PedestalHeight - _Description.CupBottomOffset) : 0f;
		float CupWithPedestalSize = Mathf.Min(_CupSize, _Rect.height - PedestalOffset);

		UIWebImage.Create(this, "cup", new Rect((_Rect.width-CupWithPedestalSize)/2, _Rect.height - CupWithPedestalSize - PedestalOffset, CupWithPedestalSize, CupWithPedestalSize),
            AtlasManager.instance.PrefetchCupIcon(_Cup),
            false, true);
	}

	private void CreatePedestal(CupInfo _Cup, int _Qty, CupPedestal _Pedestal, CupDescription _Description)
	{
		string PedestalTitle = _Cup.Title.ToUpperInvariant();

		UIStyle pedestalIcon = AtlasManager.instance.PrefetchPedestalIcon(_Pedestal);
		pedestalIcon.Border = _Pedestal.Border;

		UIStyle pedestalTitleStyle = new UIStyle(UIRender.GetStyle("pedestal_title"));
		pedestalTitleStyle.FontColor = _Pedestal.FontColor;
		pedestalTitleStyle.ShadowColor = _Pedestal.ShadowColor;
		pedestalTitleStyle.TextEffect = _Pedestal.TextEffect;
		pedestalTitleStyle.ShadowOffset = _Pedestal.ShadowOffset;

        if (_Description.PedestalFontSize > 0)
            pedestalTitleStyle.FontSize = _Description.PedestalFontSize;

		UIStyle qtyBadgeStyle = new UIStyle(UIRender.GetStyle("pedestal_flag"));
		qtyBadgeStyle.FontColor = _Pedestal.BadgeFontColor;
		float qtyBadgeWidth = qtyBadgeStyle.CalcWidth(_Qty.ToString()) + qtyBadgeStyle.Padding.horizontal;
		float pedestalWidth = pedestalTitleStyle.CalcWidth(PedestalTitle) + pedestalTitleStyle.Padding.horizontal;

		// The pedestal follows the title width but leaves room for the badge when one is shown.
		// The minimum width is applied last, so it wins over that limit. Example: a title of 300,
		// a rect of 250 and a badge of 30 give min(300, 220) = 220, then max(220, 100) = 220.
		pedestalWidth = Mathf.Min(pedestalWidth, RectInLCS.width - (_Qty>1?qtyBadgeWidth:0.0f));
		pedestalWidth = Mathf.Max(pedestalWidth, _Description.MinPedestalWidth);;
		
		// The pedestal is centered horizontally and flush with the node's bottom.
		Rect bound = new Rect((RectInLCS.width - pedestalWidth) / 2, RectInLCS.height - _Description.PedestalHeight, pedestalWidth, _Description.PedestalHeight);

		// pedestal shadow
		UIImage.Create(this, "pedestal_shadow", new Rect(bound.xMin - 20f, bound.yMax + 5 - _Description.PedestalShadowHeight, bound.width + 40f, _Description.PedestalShadowHeight), 
			UIRender.GetStyle("profile_cup_shadow"));
	
		// pedestal image
		UIWebImage.Create(this, "pedestal", bound, pedestalIcon, false, true, UIScaleMode.StretchToFill);

		// pedestal title
		UIText.Create(this, "title", bound, PedestalTitle, pedestalTitleStyle);

		// quantity badge
		if (_Qty > 1)
		{
			// The badge's x is the pedestal's right edge pulled left by BadgeOffset.x, and its y
			// is the pedestal top pushed down by BadgeOffset.y.
			float QtyBadgeX = ((RectInLCS.width + pedestalWidth) / 2) - _Description.BadgeOffset.x;
			float QtyBadgeY = RectInLCS.height - _Description.PedestalHeight + _Description.BadgeOffset.y;
			UIImage.Create(this, "qty_badge",	new Rect(
																		QtyBadgeX, QtyBadgeY,
																		qtyBadgeWidth, _Description.BadgeHeight),
													qtyBadgeStyle).Color = _Pedestal.BadgeColor;
			UIText.Create(	this, "fd",	new Rect(	
												QtyBadgeX, QtyBadgeY,
												qtyBadgeWidth, _Description.BadgeHeight),													
												_Qty.ToString(), qtyBadgeStyle);
		}
	}
}
