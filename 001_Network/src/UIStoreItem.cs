/*
 * Builds a store panel that stacks an optional title, a framed content area and up to two buttons.
 * It then asks PaymentManager for store tiers and shows a loader over the content until the answer
 * arrives. On success the _Select delegate picks one tier, which replaces the loader with a tier
 * view and turns the buy button on with its label. On failure the message is shown instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIStoreItem : UINode
{
    private StoreItem.Select m_Select = null;
    private UINode m_Loader = null;
    private UINode m_Content = null;
    private UIButton m_BuyButton = null;

    private PaymentManager.StoreTier m_CurrentItem;

    public static UIStoreItem Create(UINode _Group, string _ID, Rect _Rect, UIContentButton? _BuyButton, UIContentButton? _SecondButton, string _Title, Action _ClickAction, StoreItem.Select _Select, PaymentManager.ItemRequestDesc _Request)
    {
        var res = UITools.CreateObject<UIStoreItem>(_Group, _ID);
        res.Create(_Rect, _BuyButton, _SecondButton, _Title, _ClickAction, _Select, _Request);
        return res;
    }

    /// <summary>
    /// Each Create step advances offset by the height it used, so the parts stack downward.
    /// CreateContent must run before CreateLoader and the request, because both use m_Content. The
    /// panel height is then set to the stacked height plus 15.
    /// </summary>
    private void Create(Rect _Rect, UIContentButton? _BuyButton, UIContentButton? _SecondButton, string _Title, Action _ClickAction, StoreItem.Select _Select, PaymentManager.ItemRequestDesc _Request) 
    {
        base.Create(_Rect);

        m_Select = _Select;

        float offset = 0;
        CreateTitle(ref offset, _Title);
        CreateContent(ref offset);
        CreateLoader();
        CreateButtons(ref offset, _BuyButton, _SecondButton, _ClickAction);

        PaymentManager.instance.RequestStoreTiers(_Request, m_Content.RectInLCS, OnLoadingItemsSuccess, OnLoadingFailed);

        offset += 15.0f;
        RectInLCS = new Rect(0, 0, RectInLCS.width, offset);
    }

    private void OnLoadingItemsSuccess(List<PaymentManager.StoreTier> _Items)
    {
        // The reply can arrive after the panel is gone, so this check comes before any child nodes
        // are touched.
        if (this.IsNULL()) return;
        if (m_Select == null) return;

        // If _Select returns null or an item that is not a StoreTier, the method stops here. The
        // loader stays up and the buy button stays off.
        m_CurrentItem = m_Select(_Items.Cast<StoreItem>().ToList()) as PaymentManager.StoreTier;
        if (m_CurrentItem == null) return;

        UpdateCurrentItem();
    }
    
    
    private void UpdateCurrentItem()
    {
        RemoveLoader();
        m_Content.RemoveAllNodes();

        UIStoreTierView.Create(m_Content, "store_item", m_Content.RectInLCS, UIRender.GetStyle("store_chips_buy_button"), m_CurrentItem, Vector2.zero, null, false);
        
        if (m_BuyButton.IsNotNULL())
        {
            m_BuyButton.SetState(true);
            // A tier's own button title is used when it has one; otherwise the localized buy text
            // is formatted with the price.
            m_BuyButton.Text = !string.IsNullOrEmpty(m_CurrentItem.BuyButtonTitle) ? m_CurrentItem.BuyButtonTitle : Utility.StringFormat(Language.Get("STORE_BUTTON_BUY"), m_CurrentItem.Price);
        }
    }

    private void OnLoadingFailed(string _Msg)
    {
        if (this.IsNULL()) return;

        RemoveLoader();
        m_Content.RemoveAllNodes();

        UIText.Create(m_Content, "error", new Rect(0, 0, m_Content.RectInLCS.width, m_Content.RectInLCS.height), _Msg, UIRender.GetStyle("menu_message_label"));
    }

    private void RemoveLoader()
    {
        // Clearing the field makes any later call, from either the success or the failure path, do
        // nothing.
        if (m_Loader.IsNotNULL())
        {
            m_Loader.Remove();
            m_Loader = null;
        }
    }

    private void CreateLoader()
    {
        m_Loader = UILoader.Create(this, "loader", m_Content.Rect, Language.Get("STORE_CONNECTING_TO_STORE"), null, null);
    }
    
    private void CreateTitle(ref float _Offset, string _Title)
    {
        if (string.IsNullOrEmpty(_Title)) return;

        UIStyle titleStyle = UIRender.GetStyle("dialog_title");
        float titleHeight = titleStyle.CalcHeight(_Title, RectInLCS.width - titleStyle.Padding.horizontal, false) + titleStyle.Padding.vertical;
        var rect = new Rect(0, _Offset, RectInLCS.width, titleHeight);

        UIText.Create(this, "title", rect, _Title, titleStyle);

        _Offset += titleHeight;
    }
    
    private void CreateContent(ref float _Offset)
    {
        // The content area is inset 10 on each side and has a fixed height of 270. m_Content is
        // assigned inside the frame callback, at the area the frame hands it.
        var rect = new Rect(10, _Offset, RectInLCS.width - 20, 270);

        UIUtils.CreateInnerFrame(this, rect, _Area =>
        {
            m_Content = UINode.Create(this, "content", _Area, false);
        });

        _Offset += rect.height;
    }

    private void CreateButtons(ref float _Offset, UIContentButton? _BuyButton, UIContentButton? _SecondButton, Action _ClickAction)
    { 
        var numButtons = (_BuyButton.HasValue ? 1 : 0) + (_SecondButton.HasValue ? 1 : 0);
        if (numButtons == 0) return;

        var buttonWidth = 244f;
        var buttonHeight = 72f;
        _Offset += 20;

        // The buttons are centred as a row of 244-wide slots, with the second button first. Each
        // button is inset 15 at the sides and 8 from the top of its slot, making it 214 by 51.
        // Example: a 600-wide panel with two buttons gives offset 56, so the second button sits at
        // x 71 and the buy button at x 315.
        float offset = (RectInLCS.width - (buttonWidth * numButtons)) * 0.5f;
        
        if (_SecondButton.HasValue) 
        {
            var button = _SecondButton.Value;
            
            UIButton.Create(this, "button_second", new Rect(offset + 15f, _Offset + 8f, buttonWidth - 30f, buttonHeight - 21f), true, false, false, button.Text, button.Type.ToStyle(), () => 
            {
                if (button.Delegate != null) button.Delegate();
                if (_ClickAction != null) _ClickAction();
            }, UIButtonHoverModificator.AppearingEffect);
            
            offset += buttonWidth;
        }


        if (_BuyButton.HasValue)
        {
            var button = _BuyButton.Value;
            
            m_BuyButton = UIButton.Create(this, "button_buy", new Rect(offset + 15f, _Offset + 8f, buttonWidth - 30f, buttonHeight - 21f), true, false, false, button.Text, button.Type.ToStyle(), () =>
            {
                BuyItem();

                if (button.Delegate != null) button.Delegate();
                if (_ClickAction != null) _ClickAction();
            }, UIButtonHoverModificator.AppearingEffect);
            // The button stays off until UpdateCurrentItem has a tier to buy.
            m_BuyButton.SetState(false);
            
            offset += buttonWidth;
        }

        _Offset += buttonHeight;
    }
    
    private void BuyItem()
    {
        // m_CurrentItem is set only when a tier was selected, which is also when the buy button is
        // switched back on.
        PaymentManager.instance.Purchase(m_CurrentItem, null);
    }
}
