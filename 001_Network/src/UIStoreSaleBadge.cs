/*
 * Draws a sale ribbon across a tile that shows the tier's BonusCur×100 in the localized sale-bonus
 * text.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("GUI/Scripts/StoreSaleBadge")]
public class UIStoreSaleBadge : UINode
{
    public static UIStoreSaleBadge Create(UINode _Group, string _ID, Rect _Rect, PaymentManager.StoreTier _StoreItem)
    {
        UIStoreSaleBadge tInstance = UITools.CreateObject<UIStoreSaleBadge>(_Group, _ID);
        tInstance.Create(_Rect, _StoreItem);
        return tInstance;
    }

    void Create(Rect _Rect, PaymentManager.StoreTier _StoreItem)
    {
        Create(_Rect);
        
        UIStyle LBadgeSaleStyle = UIRender.GetStyle("store_sale_badge_item_bg");
        // The frame reaches past each side by the style's left border minus 4; e.g. border 20
        // widens it by 16 on each side and adds 32 in total, and it is 54 tall at y 4.
        float LBorderWith = LBadgeSaleStyle.Border.left - 4;
        Rect LBoderRect = new Rect(-LBorderWith, 4, RectInLCS.width + LBorderWith * 2, 54);

        string LFullBonusText = Utility.StringFormat(Language.Get("STORE_SALES_BONUS"), _StoreItem.BonusCur * 100);

        UIImage.Create(this, "badge_frame", LBoderRect, UIRender.GetStyle("store_sale_badge_item_bg"));
        // The text fills the frame rect minus the background style's padding.
        UIText.Create(this, "store_sale_badge_item_text",  LBadgeSaleStyle.Padding.Remove(LBoderRect), LFullBonusText, UIRender.GetStyle("store_sale_badge_item_text"));
    }
}
