/*
 * Builds a tabbed store window whose tab list depends on whether a gift recipient is given and on
 * remote and app configuration flags, then builds each tab's content on demand through CreatePage.
 * The static Create makes the node and hands off to the instance Create, which stores the
 * selection, close callback and giftee in fields before creating the UITabbedWindow. Open later
 * reuses the existing window, replaces the selection and giftee, and switches tabs. CreatePage
 * reads those fields when it builds a page and clears the pending selection, so a selection
 * applies only once. Static helpers report unread counts and map a page to its item request.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// A UINode that owns one UITabbedWindow child named "tabbed_window", and all page content is built
/// under that window.
/// </summary>
public class UIStore : UINode
{
    //=--------------------------------------------------------------------------=
    //-        CONSTS
    //=--------------------------------------------------------------------------=
    public enum PageType
    {
        /// <summary>
        /// None is never added as a tab, and CreatePage returns null for it, as it does for any
        /// value it does not match.
        /// </summary>
        None	= 0,
        Chips	= 1,
        Coins	= 2,
        Vip		= 3,
        Other	= 4,
        Terms	= 5,
    }
    
    //=--------------------------------------------------------------------------=
    //-        FIELDS
    //=--------------------------------------------------------------------------=
    private UITabbedWindow			m_Window		= null;
    /// <summary>
    /// Pending item selection for the next page that CreatePage builds, which clears it there after
    /// its first use.
    /// </summary>
    private StoreItem.Select		m_SelectItem	= null;
    /// <summary>
    /// The window's close delegate reads this field when it runs, not when it is created, so it
    /// uses the value held at close time.
    /// </summary>
    private System.Action			m_CloseAction	= null;
    /// <summary>
    /// A non-null value means gift mode, where the Other and Vip tabs are left out and the giftee
    /// is passed to each store page built afterwards.
    /// </summary>
    private PlayerInfo				m_Giftee		= null;
    
    //=--------------------------------------------------------------------------=
    //-        PROPERTY
    //=--------------------------------------------------------------------------=
    public static string ID { get { return "UIStore"; } }
    

    //=--------------------------------------------------------------------------=
    //-        PUBLIC: BODY
    //=--------------------------------------------------------------------------=
    public static UIStore Create(UINode _Parent, string _ID, Rect _Rect, PageType _PageType, StoreItem.Select _Select, System.Action _CloseAction, PlayerInfo _Giftee, bool _Preload)
    {
        
        // The instance Create must run right after the node exists, since the window and the
        // fields are only set up there.
        UIStore instance = UITools.CreateObject<UIStore>(_Parent, _ID);
        instance.Create(_Rect, _PageType, _Select, _CloseAction, _Giftee, _Preload);

        return instance;
    }

    //=--------------------------------------------------------------------------=
  public static int GetUnreadCount()
    {
        
        // Only the Chips and Coins pages count toward this total, and no other page type
        // contributes an unread count here.
        return UIStoreBase.GetUnreadCount(PageType.Chips) + UIStoreBase.GetUnreadCount(PageType.Coins);
    }
    
    public static PaymentManager.ItemRequestDesc GetRequestByPage(PageType _Page)
    {
        // Vip, Terms and None have no item request and fall through to null, so callers must
        // handle a null result.
        switch (_Page)
        {
            case PageType.Chips		: return PaymentManager.instance.ChipsItemsRequest;
            case PageType.Coins		: return PaymentManager.instance.CoinsItemsRequest;
            // The Other page is backed by the lottery item request, the same request CreatePage
            // passes when it builds that page.
            case PageType.Other		: return PaymentManager.instance.LotteryItemsRequest;
        }

        return null;
    }

    //=--------------------------------------------------------------------------=
    public void Create(Rect _Rect, PageType _PageType, StoreItem.Select _SelectItem, System.Action _CloseAction, PlayerInfo _Giftee, bool _Preload)
    {
        base.Create(_Rect);

        m_SelectItem	= _SelectItem;
        m_CloseAction	= _CloseAction;
        m_Giftee		= _Giftee;

        // Tabs appear in insertion order: Chips, Coins, then Other and Vip when allowed, and Terms
        // last. With a giftee the list is exactly Chips, Coins, Terms.
        List<UITabbedWindow.DialogPage> pages = new List<UITabbedWindow.DialogPage>();
        pages.Add(new UITabbedWindow.DialogPage()
                      {
                          Type		= PageType.Chips,
                          Title		= Language.Get("STORE_CHIPS_PAGE"),
                          GetCount	= ()=> { return UIStoreBase.GetUnreadCount(PageType.Chips); }
                      });
        pages.Add(new UITabbedWindow.DialogPage()
                      {
                          Type		= PageType.Coins,
                          Title		= Language.Get("STORE_COINS_PAGE"),
                          GetCount	= ()=> { return UIStoreBase.GetUnreadCount(PageType.Coins); }
                      });
        
        // Gifting limits the store to chips and coins, so the Other and Vip tabs are only
        // considered when no giftee was given.
        if(m_Giftee == null)
        {
            // The Other tab needs both flags: lottery must not be marked unavailable, and
            // store-other support must be on.
            if (RemoteConfig.LotteryUnavailable == false)
            {
                if (RemoteConfig.SupportStoreOther == true)
                {
                    pages.Add(new UITabbedWindow.DialogPage()
                    {
                        Type		= PageType.Other,
                        Title		= Language.Get("STORE_OTHER_PAGE"),
                    });
                }
            }

            if (AppConfig.SUPPORT_VIP == true)
            {
                pages.Add(new UITabbedWindow.DialogPage()
                              {
                                  Type		= PageType.Vip,
                                  Title		= Language.Get("STORE_VIP_PAGE"),
                              });
            }
        }

        pages.Add(new UITabbedWindow.DialogPage()
                      {
                          Type		= PageType.Terms,
                          Title		= Language.Get("STORE_TERMS_PAGE"),
                      });

        // CreatePage is handed over as the page factory and _PageType as the starting page, and
        // the close delegate calls m_CloseAction only when one is set.
        m_Window = UITabbedWindow.Create(this, "tabbed_window", RectInLCS, _PageType, pages.ToArray(), CreatePage, UITabbedWindow.ViewMode.Window, _Preload, delegate()
        {
            if(m_CloseAction != null)
                m_CloseAction();
        });

        // This is logged on each Create call, but Open does not log it.
        StatisticManager.LogChipsStore();
    }

    //=--------------------------------------------------------------------------=
    public void Open(PageType _Page, StoreItem.Select _SelectItem, PlayerInfo _Giftee)
    {
        // Before Create has built the window the call does nothing, and the new selection and
        // giftee are not stored either.
        if (m_Window.IsNotNULL() == true)
        {
            m_SelectItem	= _SelectItem;
            m_Giftee		= _Giftee;

            // The selection and giftee are stored before the switch so that CreatePage can pick
            // them up if the switch builds a page.
            m_Window.SwitchToPage(_Page, true);
        }
    }
   
    //=--------------------------------------------------------------------------=
    //-        PRIVATE:
    //=--------------------------------------------------------------------------=
    private UINode CreatePage(UINode _Node, Rect _Rect, System.Enum _Page)
    {
        // Unity's RectOffset.Add adds the bottom offset to the height, so -53 shrinks it: a
        // 600-high area gives a 547-high page with the same x, y and width.
        Rect pageRect	= new RectOffset(0, 0, 0, -53).Add(_Rect);
        StoreItem.Select selectItem = m_SelectItem;
        // Clearing the field makes a selection one-shot: the first page built after Create or Open
        // gets it, and any later page receives null.
        m_SelectItem	= null;

        if (_Page.Equals(PageType.Chips) == true)
            return UIStoreBase.Create(_Node, "page_chips", pageRect, PageType.Chips, new UIStoreBase.StoreSkin()
                                                                                          {
                                                                                              Frame		= UIRender.GetStyle("store_chips_item_frame"),
                                                                                              FrameLeft	= UIRender.GetStyle("store_chips_item_frame_l"),
                                                                                              FrameRight	= UIRender.GetStyle("store_chips_item_frame_r"),
                                                                                              FrameBack	= UIRender.GetStyle("store_chips_item_frame_back"),
                                                                                              ItemTitle	= UIRender.GetStyle("store_chips_item_title"),
                                                                                              ItemPrice	= UIRender.GetStyle("store_chips_item_price"),
                                                                                              BuyButton	= UIRender.GetStyle("store_chips_buy_button"),
                                                                                              FreeFlag	= UIRender.GetStyle("store_chips_free_flag"),
                                                                                          }, PaymentManager.instance.ChipsItemsRequest, selectItem, m_Giftee);

        if(_Page.Equals(PageType.Coins) == true)
            return UIStoreBase.Create(_Node, "page_coins", pageRect, PageType.Coins, new UIStoreBase.StoreSkin()
                                                                                          {
                                                                                              Frame		= UIRender.GetStyle("store_gold_coins_item_frame"),
                                                                                              FrameLeft	= UIRender.GetStyle("store_gold_coins_item_frame_l"),
                                                                                              FrameRight	= UIRender.GetStyle("store_gold_coins_item_frame_r"),
                                                                                              FrameBack	= UIRender.GetStyle("store_gold_coins_item_frame_back"),
                                                                                              ItemTitle	= UIRender.GetStyle("store_gold_coins_item_title"),
                                                                                              ItemPrice	= UIRender.GetStyle("store_gold_coins_item_price"),
                                                                                              BuyButton	= UIRender.GetStyle("store_gold_coins_buy_button"),
                                                                                              FreeFlag	= UIRender.GetStyle("store_gold_free_flag"),
                                                                                          }, PaymentManager.instance.CoinsItemsRequest, new Vector2(-3.0f, 7.0f), selectItem, m_Giftee);

        // The Other page reuses the chips styles but takes its items from the lottery request and
        // passes its own Vector2 argument.
        if(_Page.Equals(PageType.Other) == true)
            return UIStoreBase.Create(_Node, "page_other", pageRect, PageType.Other, new UIStoreBase.StoreSkin()
                                                                                          {
                                                                                              Frame		= UIRender.GetStyle("store_chips_item_frame"),
                                                                                              FrameLeft	= UIRender.GetStyle("store_chips_item_frame_l"),
                                                                                              FrameRight	= UIRender.GetStyle("store_chips_item_frame_r"),
                                                                                              FrameBack	= UIRender.GetStyle("store_chips_item_frame_back"),
                                                                                              ItemTitle	= UIRender.GetStyle("store_chips_item_title"),
                                                                                              ItemPrice	= UIRender.GetStyle("store_chips_item_price"),
                                                                                              BuyButton	= UIRender.GetStyle("store_chips_buy_button"),
                                                                                              FreeFlag	= UIRender.GetStyle("store_chips_free_flag"),
                                                                                          }, PaymentManager.instance.LotteryItemsRequest, new Vector2(10.0f, 8.0f), selectItem, m_Giftee);

        // Vip and Terms pages receive neither the selection nor the giftee, so a pending selection
        // is dropped if one of them is built first.
        if (_Page.Equals(PageType.Vip) == true)
            return UIStoreVip.Create(_Node, "page_vip", pageRect);

        // Terms trims 17 units instead of 53 and loads a page whose address is built from the
        // configured help domain, with the current language as the lang query value.
        if (_Page.Equals(PageType.Terms) == true)
            return UIStoreTerms.Create(_Node, "page_terms", new RectOffset(0, 0, 0, -17).Add(_Rect), string.Format("{0}/common/terms-of-use/?lang={1}", RemoteConfig.HelpFaqTermsDomain, Language.Current));
        
    // Reached for None or any other value not matched above.
    return null;
    }   
}
