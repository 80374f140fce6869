/*
 * Builds one store card for a chip package from a PaymentManager.StoreTier. The card can hold a
 * full-size background image, an icon with a "buy now" title, amount and total texts in the
 * middle, and a right column with a bonus label and a buy button. The static Create makes the node
 * through UITools and runs the private Create, which builds each group from widths derived from
 * the card rect. It then repositions the groups vertically or horizontally depending on which of
 * them exist. The CanShow checks read m_Item and m_Action, so they only give results after Create
 * has stored those fields.
 */
using UnityEngine;

/// <summary>
/// Карточка с банком фишек для покупки в магазине
/// </summary>
public class UIStoreTierView : UINode
{
    /// <summary>
    /// Tier being shown; it stays null when Create receives a null tier, and every CanShow check
    /// reads it.
    /// </summary>
    PaymentManager.StoreTier m_Item;
    /// <summary>
    /// Purchase callback; a null value hides the buy button through CanShowBuyButton.
    /// </summary>
    System.Action m_Action = null;

    // ------------------------------------------ CREATE -------------------------------------------------------------

    /// <summary>
    /// Создаёт карточку
    /// </summary>
    public static UIStoreTierView Create(UINode _Parent, string _ID, Rect _Rect, UIStyle _ButtonStyle, PaymentManager.StoreTier _Item, Vector2 _PlusImageOffset, System.Action _ButtonAction, bool _IsGift)
    {
        UIStoreTierView result = UITools.CreateObject<UIStoreTierView>(_Parent, _ID);
        result.Create(_Rect, _ButtonStyle, _Item, _PlusImageOffset, _ButtonAction, _IsGift);
        return result;
    }

    /// <summary>
    /// Отступ
    /// </summary>
    float Margin
    {
        get
        {
            // Vertical gap between stacked labels and above the default button, scaled to card
            // height: a 220-high card gives 10.
            return RectInLCS.height / 22f;
        }
    }

    /// <summary>
    /// Размер нода справа
    /// </summary>
    Rect RightGroupRect
    {
        get
        {
            // The right column starts two thirds across the card, pulled 69 units left and widened
            // by 76; for a 900-wide card that is x 531, width 376. Its height is 0 here and comes
            // later from its children.
            return new Rect(2f * RectInLCS.width / 3f - 13f - 6f - 50f/*offset*/, 0f, RectInLCS.width / 3f + 20f + 6f + 50f/*offset*/, 0f);
        }
    }

    /// <summary>
    /// Размер левого нода
    /// </summary>
    Rect ImageGroupRect
    {
        get
        {
            // Left icon column, full card height: a 740-wide card gives 740 / 3.7 + 14 = 214.
            return new Rect(0f, 0f, RectInLCS.width / 3.7f + 14f, RectInLCS.height);
        }
    }

    /// <summary>
    /// Размер центрального нода
    /// </summary>
    Rect DescrGroupRect
    {
        get
        {
            // The middle column takes the width the icon and right columns leave: on a 740-wide
            // card, 740 - 214 - 322.7 ≈ 203.3. Its height starts at 0 and is fitted to its labels
            // later.
            return new Rect(ImageGroupRect.xMax, 0f, RectInLCS.width - ImageGroupRect.xMax - RightGroupRect.width, 0f);
        }
    }

    /// <summary>
    /// Создаёт карточку
    /// </summary>
    void Create(Rect _Rect, UIStyle _ButtonStyle, PaymentManager.StoreTier _Item, Vector2 _PlusImageOffset, System.Action _Action, bool _IsGift)
    {
        // The base node is created even for a null tier, so the caller always gets an (empty) card
        // back.
        base.Create(_Rect);

        if (_Item == null)
        {
            return;
        }

        m_Item = _Item;
        m_Action = _Action;

        // The background covers the whole card, gets the clipping attribute and is tinted with the
        // tier's background color.
        if (CanShowBackground())
        {
            UIWebImage background = UIWebImage.Create(this, "base_image",
                RectInLCS,
                AtlasManager.instance.PrefetchGenericImage(_Item.Image, int.MaxValue),
                _Loader: true, _ScaleMode: UIScaleMode.ScaleToFill
                );
            background.EnableAttribute(UIAttributeClipping.ID);
            background.ChangeBackgroundColor(_Item.BackgroundColor);
        }

        // Each stays null when its section is skipped; the positioning at the end branches on
        // which of them exist.
        UINode textNode = null;
        UINode rightGroup = null;
        UINode descrNode = null;
        UINode buyButtonNode = null;
        string priceFormat = _Item.GetStorePriceFormat();

        // With a bonus the right group is built here; otherwise it may be created later only to
        // hold the button.
        if (CanShowBonus())
        {
            #region Bonus

            rightGroup = UINode.Create(this, "right_group", RightGroupRect);

            // Bonus label: STORE_FREE text holding the bonus size in compact form, 82 units high.
            UILabel.Create(rightGroup, "bonus", new Rect(0f, 0f,
                rightGroup.Rect.width, 82f), Utility.StringFormat(Language.Get("STORE_FREE"), Utility.StringFormat(priceFormat, Utility.CashToCompactString(_Item.BonusSize))),
                style: UIRender.GetStyle("store_text_bonus"));
            // Called before the button step, which reads rightGroup.Rect.yMax to place the button
            // below the bonus.
            rightGroup.ApplyBoundChildRectToSelf();

            #endregion
        }

        if (_Item.HaveDesc)
        {
            #region Desctiption

            textNode = UIWebImage.Create(this, "single_image",
                ImageGroupRect,
                AtlasManager.instance.PrefetchGenericImage(_Item.Icon, int.MaxValue),
                _Loader: false, _ScaleMode: UIScaleMode.ScaleToFit
                );

            descrNode = UINode.Create(this, "descr_group", DescrGroupRect);

            // The narrower styles are chosen when a bonus shares the card and the _big ones
            // otherwise; the description style follows the same rule.
            UIStyle styleText = UIRender.GetStyle(CanShowBonus() ? "store_text_buynow" : "store_text_buynow_big");
            string buyNowText = Language.Get("STORE_BUY_NOW");
            float buyNowHeight = styleText.CalcHeight(buyNowText, descrNode.Rect.width, true);
            UIText buyNowLabel = UIText.Create(descrNode, "buynow", new Rect(0f, 0f,
                descrNode.Rect.width, buyNowHeight), buyNowText,
                style: styleText);

            UIStyle styleDescr = UIRender.GetStyle(CanShowBonus() ? "store_text_narrow" : "store_text_narrow_big");
            // A custom description takes precedence; otherwise the amount is formatted with the
            // tier's price format.
            string chipsCountText = !string.IsNullOrEmpty(_Item.CustomItemDesc) ? _Item.CustomItemDesc : string.Format(priceFormat, _Item.Amount);
            float chipsCountHeigth = styleDescr.CalcHeight(chipsCountText, descrNode.Rect.width, true);
            // Stacked under the title with one Margin of gap; each height comes from CalcHeight at
            // the column width so wrapped text fits.
            UILabel labelDescr = UILabel.Create(descrNode, "description", new Rect(0f, buyNowLabel.Rect.height + Margin,
                descrNode.Rect.width, chipsCountHeigth), chipsCountText,
                style: styleDescr);

            if (CanShowBonus())
            {
                // Total line shows amount plus bonus, e.g. 1000 + 200 prints 1200 in the tier's
                // format.
                string totalText = Utility.StringFormat(Language.Get("STORE_TOTAL"), Utility.StringFormat(priceFormat, _Item.Amount + _Item.BonusSize));
                UIStyle styleTotal = UIRender.GetStyle("store_text_total");
                float totalHeight = styleTotal.CalcHeight(totalText, descrNode.Rect.width, true);
                UIText.Create(descrNode, "total", new Rect(0f, labelDescr.Rect.y + chipsCountHeigth + Margin, descrNode.Rect.width, totalHeight),
                    totalText,
                    style: styleTotal);
            }

            #endregion
        }

        // Fit the middle column to its labels, then center it vertically: in a 220-high card a
        // 120-high column moves down by 50.
        if (descrNode.IsNotNULL())
        {
            descrNode.ApplyBoundChildRectToSelf();
            descrNode.Rect = new Rect(descrNode.Rect.x, descrNode.Rect.y + (RectInLCS.height - descrNode.Rect.height) * 0.5f,
                        descrNode.Rect.width, descrNode.Rect.height);
        }

        if (CanShowBuyButton())
        {
            float buttonWidth = 254f;
            float buttonHeight = 54f;

            Rect rect = new Rect();

            // A tier-defined rect places the button on the card itself; a zero or negative width
            // or height falls back to 254 or 54.
            if (m_Item.BuyButtonRect.HasValue)
            {
                rect = new Rect(m_Item.BuyButtonRect.Value.x, m_Item.BuyButtonRect.Value.y,
                                m_Item.BuyButtonRect.Value.width > 0 ? m_Item.BuyButtonRect.Value.width : buttonWidth,
                                m_Item.BuyButtonRect.Value.height > 0 ? m_Item.BuyButtonRect.Value.height : buttonHeight);
            }
            else
            {
                // Without a bonus the right group does not exist yet, so an empty one is made to
                // host the button.
                if (rightGroup.IsNULL())
                    rightGroup = UINode.Create(this, "right_group", RightGroupRect);

                // Centered in the right column with a 10-unit left shift, one Margin below the
                // group's content; in a freshly created group the button starts at y = Margin.
                rect = new Rect((rightGroup.Rect.width - buttonWidth) * 0.5f - 10f, rightGroup.Rect.yMax + Margin,
                                buttonWidth, buttonHeight);
            }

            // The parent follows the rect choice: the card for a tier-defined rect, the right
            // group otherwise. Gift mode always uses the gift title with the price; otherwise a
            // custom title wins over the standard buy title.
            buyButtonNode = UIButton.Create(m_Item.BuyButtonRect.HasValue ? this : rightGroup, "buy_button",
                rect, true, true, true,
                _IsGift ? Utility.StringFormat(Language.Get("STORE_BUTTON_BUY_GIFT"), _Item.Price)
                : (!string.IsNullOrEmpty(_Item.BuyButtonTitle) ? _Item.BuyButtonTitle : Utility.StringFormat(Language.Get("STORE_BUTTON_BUY"), _Item.Price)),
                _ButtonStyle, _Action, UIButtonHoverModificator.AppearingEffect);

            if (rightGroup.IsNotNULL())
                rightGroup.ApplyBoundChildRectToSelf();
        }

        if (rightGroup.IsNotNULL())
        {
            // If the button lives in the right group and a description exists, the group's bottom
            // is lined up with the description's bottom; otherwise the group is centered
            // vertically in the card.
            if (buyButtonNode.IsNotNULL() && buyButtonNode.Parent.IsEqual(rightGroup) && descrNode.IsNotNULL())
            {
                rightGroup.Rect = new Rect(rightGroup.Rect.x, descrNode.Rect.yMax - rightGroup.Rect.height,
                            rightGroup.Rect.width, rightGroup.Rect.height);
            }
            else
            {
                rightGroup.Rect = new Rect(rightGroup.Rect.x, rightGroup.Rect.y + (RectInLCS.height - rightGroup.Rect.height) * 0.5f,
                            rightGroup.Rect.width, rightGroup.Rect.height);
            }
        }
        else if (!CanShowBackground())
        {
            // With no right group and no background, the content is centered horizontally: with
            // both columns the icon ends and the description starts at the card's center x.
            if (textNode.IsNotNULL() && descrNode.IsNotNULL())
            {
                textNode.Rect = new Rect(RectInLCS.center.x - textNode.Rect.width,
                        textNode.Rect.y, textNode.Rect.width, textNode.Rect.height);

                descrNode.Rect = new Rect(RectInLCS.center.x,
                    descrNode.Rect.y, descrNode.Rect.width, descrNode.Rect.height);
            }
            else if (textNode.IsNotNULL())
            {
                // A lone icon or lone description is centered on the card's midline.
                textNode.Rect = new Rect(RectInLCS.center.x - textNode.Rect.width * 0.5f,
                        textNode.Rect.y, textNode.Rect.width, textNode.Rect.height);
            }
            else if (descrNode.IsNotNULL())
            {
                descrNode.Rect = new Rect(RectInLCS.center.x - descrNode.Rect.width * 0.5f,
                        descrNode.Rect.y, descrNode.Rect.width, descrNode.Rect.height);
            }
        }
    }

    bool CanShowBackground()
    {
        return !string.IsNullOrEmpty(m_Item.Image);
    }

    bool CanShowBuyButton()
    {
        return m_Item.HaveBuyButton && m_Action != null;
    }

    /// <summary>
    /// Bonus display is decided by BonusCur, while the texts show BonusSize.
    /// </summary>
    bool CanShowBonus()
    {
        return m_Item.BonusCur > 0;
    }
}
