/*
 * Draws a corner ribbon on a store tile. BestPrice gets a green ribbon, MostPopular a red one, and
 * a tier with no badge type but a positive BonusCur gets a yellow one; anything else gets no
 * ribbon. The ribbon image sits at the top-right corner, and its text is rotated 45° around a
 * pivot. The text is one line, or two lines fitted separately and then given a shared font size.
 */
using System;
using System.Linq;
using UnityEngine;

[AddComponentMenu("GUI/Scripts/StoreItemBadge")]
public class UIStoreItemBadge : UINode
{
    public static UIStoreItemBadge Create(UINode _Group, string _ID, Rect _Rect, StoreItem _StoreItem)
    {
        UIStoreItemBadge tInstance = UITools.CreateObject<UIStoreItemBadge>(_Group, _ID);
        tInstance.Create(_Rect, _StoreItem);
        return tInstance;
    }

    void Create(Rect _Rect, StoreItem _StoreItem)
    {
        Create(_Rect);

        var tBadgeStyle = GetBadgeStyle(_StoreItem);
        // With no style, only the empty node is created.
        if (tBadgeStyle == null)
            return;

        var tView = RectInLCS;
        // Right-aligned to this node's rect, with the top 2 pixels above its edge in pixel units.
        var tBadgeRect = new Rect(tView.xMax - tBadgeStyle.SpriteSize.width, -2 / UICamera.pixelSize,
            tBadgeStyle.SpriteSize.width, tBadgeStyle.SpriteSize.height);

        UIImage.Create(this, "badge", tBadgeRect, tBadgeStyle);

        // The text pivot sits 102 right and 27 down from the badge origin; the text rects below
        // are centered on it.
        var tPivot = UINode.Create(this, "pivot",
            new Rect(tBadgeRect.x + 102, tBadgeRect.y + 27, 0, 0), false);
        tPivot.transform.eulerAngles = new Vector3(0, 0, 45);

        // The text is split on newlines with empty entries dropped; one or two lines are
        // supported, and any other count, including empty text, only logs a warning.
        var tTexts = GetText(_StoreItem).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        var tTextStyle = GetTextStyle(_StoreItem);

        if (tTexts.Length == 1)
        {
            UIText.Create(tPivot, "text", new Rect(-29, -10, 58, 24), tTexts[0], tTextStyle)
                .DisablePixelPerfect();

        }
        else if (tTexts.Length == 2)
        {
            // Each line is fitted to its own box size minus the style's padding.
            var tFirstLineStyle = tTextStyle.GetFitStyle(tTexts[0], 43 - tTextStyle.Padding.horizontal, 14 - tTextStyle.Padding.vertical);
            tFirstLineStyle.Alignment = TextAnchor.LowerCenter;
            var tSecondLineStyle = tTextStyle.GetFitStyle(tTexts[1], 72 - tTextStyle.Padding.horizontal, 14 - tTextStyle.Padding.vertical);
            tSecondLineStyle.Alignment = TextAnchor.UpperCenter;
            // Both lines use the smaller fitted size plus 2; e.g. fitted sizes 12 and 10 both
            // become 12.
            tFirstLineStyle.FontSize = tSecondLineStyle.FontSize = Math.Min(tFirstLineStyle.FontSize, tSecondLineStyle.FontSize) + 2;

            UIText.Create(tPivot, "text0", new Rect(-21, -12, 43, 14), tTexts[0], tFirstLineStyle)
                .DisablePixelPerfect();
            UIText.Create(tPivot, "text1", new Rect(-36, 2, 72, 14), tTexts[1], tSecondLineStyle)
                .DisablePixelPerfect();
        }
        else
        {
            Print.LogWarning("Incorrect text for store badge: " + GetText(_StoreItem));
        }
    }

    UIStyle GetBadgeStyle(StoreItem _Item)
    {
        switch (_Item.BadgeTypeID)
        {
            case StoreItem.BadgeType.BestPrice:
                return UIRender.GetStyle("store_badge_green");
            case StoreItem.BadgeType.MostPopular:
                return UIRender.GetStyle("store_badge_red");
            default:
                if (BonusValue(_Item) > 0)
                {
                    return UIRender.GetStyle("store_badge_yellow");
                }
                else
                {
                    return null;
                }
        }
    }

    string GetText(StoreItem _Item)
    {
        switch (_Item.BadgeTypeID)
        {
            case StoreItem.BadgeType.BestPrice:
                return Language.Get("BADGE_TITLE_BESTPRICE");
            case StoreItem.BadgeType.MostPopular:
                return Language.Get("BADGE_TITLE_MOSTPOPULAR");
            default:
                int tBonusValue = BonusValue(_Item);
                if (tBonusValue > 0)
                {
                    return Utility.StringFormat(Language.Get("STORE_BONUS"), tBonusValue * 100);
                }
                else
                {
                    return string.Empty;
                }
        }
    }

    UIStyle GetTextStyle(StoreItem _Item)
    {
        switch (_Item.BadgeTypeID)
        {
            case StoreItem.BadgeType.BestPrice:
            case StoreItem.BadgeType.MostPopular:
                return UIRender.GetStyle("store_badge_title");
            default:
                if (BonusValue(_Item) > 0)
                {
                    return UIRender.GetStyle("store_badge_yellow");
                }
                else
                {
                    return null;
                }
        }
    }

    /// <summary>
    /// A bonus applies only to a tier whose badge type is None; anything else returns 0.
    /// </summary>
    int BonusValue(StoreItem _Item)
    {
        var tTier = _Item as PaymentManager.StoreTier;
        if (tTier != null && tTier.BadgeTypeID == StoreItem.BadgeType.None)
        {
            return tTier.BonusCur;
        }

        return 0;
    }

}
