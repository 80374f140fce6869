/*
 * Builds the VIP tab of the store. DoAwake picks an aspect class from the camera and loads the
 * StoreVip skin. Create reads both of these, lays out three button slots, asks PaymentManager for
 * the VIP tiers, and builds the logo, the description, a draggable screenshot gallery, a loader in
 * the middle slot and a VIP status line. When the tier list arrives, ProductListReceived sorts it
 * by ItemID and replaces the loader with up to three buy buttons, each calling
 * PaymentManager.Purchase with its tier. DoDisable removes the node and sets m_IsDestroyed, which
 * IsNeedToBeNULL reports, and both tier callbacks return early when IsNULL is true.
 */
using System.Collections.Generic;
using UnityEngine;
//------------------------------------------------------------------------
public partial class UIStoreVip : UINode
{
    // Private fields
    private const int MAX_ITEMS_COUNT = 3;
    private const float GAP = 4f;    
    private UISkin m_Skin;
    private UIDraggable m_ScreensView;
    private AspectType m_Aspect;
    /// <summary>
    /// Placeholder in the middle button slot until the tiers arrive; it is removed when the first
    /// buy button is built.
    /// </summary>
    private UINode m_Loader;
    private bool m_IsDestroyed;

    // Fields where items are placed depending on the device aspect type 
    private readonly List<Rect> m_ButtonsRects = new List<Rect>();
    /// <summary>
    /// Used for both the iPhone4 and iPad aspects. Gallery pages are laid out left to right in
    /// array order, so this set runs from suffix 3 down to 1 while the iPhone5 set runs upward.
    /// </summary>
    private readonly string[] m_IPhone4Screens = new[]
	{
		"store_vip_screen_iphone4_3",
		"store_vip_screen_iphone4_2",
		"store_vip_screen_iphone4_1"
	};
    private readonly string[] m_IPhone5Screens = new[]
	{
		"store_vip_screen_iphone5_1",
		"store_vip_screen_iphone5_2",
		"store_vip_screen_iphone5_3"
	};
    //--------------------------------------------------------------------
	public static UIStoreVip Create(UINode _Parent, string _ID, Rect _Rect)
    {
        // Creates the node under _Parent, then lays it out with Create(_Rect), which relies on the
        // m_Skin and m_Aspect values set in DoAwake.
        var store = UITools.CreateObject<UIStoreVip>(_Parent, _ID);
        store.Create(_Rect);
        return store;
    }
    //--------------------------------------------------------------------
    private enum AspectType
    { iPhone4, iPhone5, iPad };
    //--------------------------------------------------------------------
    protected override void DoDisable()
    {
        base.DoDisable();
        Remove(0);
        m_IsDestroyed = true;
    }
    //--------------------------------------------------------------------
    protected override void DoAwake()
    {
        base.DoAwake();
        m_Aspect = CalculateAspectType();       
        // Resources.Load returns null when nothing is at the path, and the as cast yields null for
        // an asset that is not a UISkin; either way the error is logged and the skin is left
        // unset.
        m_Skin = Resources.Load("Skins/StoreVip", typeof(UISkin)) as UISkin;
        if (m_Skin == null)
        {
            Print.LogError(string.Format("Can't load skin from path '{0}' for store VIP tab", "Skins/StoreVip"));
            return;
        }
        UIRender.ValidateSkin(m_Skin);
    }
    //--------------------------------------------------------------------
    protected override void DoDestroy()
    {
        base.DoDestroy();
        m_Skin = null;
        Resources.UnloadUnusedAssets();
    }
    //--------------------------------------------------------------------
    public override bool IsNeedToBeNULL()
    {
        return base.IsNeedToBeNULL() || m_IsDestroyed;
    }
    //--------------------------------------------------------------------
    public override void Create(Rect _Rect)
    {
        base.Create(_Rect);       

        // Each slot is 260 wide, ends 10 short of the right edge and is 90 tall; the tops sit 71,
        // 188 and 306 below the top edge, that is 90, 207 and 325 each shifted up by 19.
        m_ButtonsRects.Add(new Rect(RectInLCS.xMax - 270, RectInLCS.y + 90 - 19, 260, 90));
        m_ButtonsRects.Add(new Rect(RectInLCS.xMax - 270, RectInLCS.y + 207 - 19, 260, 90));
        m_ButtonsRects.Add(new Rect(RectInLCS.xMax - 270, RectInLCS.y + 325 - 19, 260, 90));

        // Asynchronous: the callbacks may run after the tab is disabled, which is why both begin
        // with an IsNULL check.
        PaymentManager.instance.RequestStoreTiers(PaymentManager.instance.VIPItemsRequest, RectInLCS, ProductListReceived, ProductListFailed);

        var logoStyle = m_Skin.GetStyle("store_vip_logo");
        UIImage.Create(this, "Logo", new Rect(RectInLCS.x, RectInLCS.y - 10, logoStyle.SpriteSize.width, logoStyle.SpriteSize.height), logoStyle);

        // Starts 135 to the right of the left edge and is 180 narrower than the tab.
        UIText.Create(this, "Description", new Rect(RectInLCS.x + 135, RectInLCS.y - 10, RectInLCS.width - 180, 72), Utility.StringFormat(Language.Get("STORE_VIP_DESCRIPTION"), AppConfig.CLUB_NAME), m_Skin.GetStyle("store_vip_description"));

        // The frame spans from 10 to width - 290 from the left edge, leaving a gap of 20 before
        // the button column at xMax - 270.
        UIUtils.CreateInnerFrame(this, new Rect(RectInLCS.x + 10, RectInLCS.y + 66, RectInLCS.width - 300, 340),
            (Rect area) => CreateScreensGallery(this, area));

        // Occupies the second button slot, so it is drawn where the middle buy button will appear.
        m_Loader = UILoader.Create(this, "Loader", m_ButtonsRects[1], string.Empty, null, null, 0.0f);

        if (Account.instance.EnableVip)
        {
            // VipExpires is treated as seconds and floored to whole days: 200000 / 86400 = 2.31,
            // which is shown as 2.
            var daysLeft = (int)System.Math.Floor(Account.instance.Info.VipExpires / 86400.0);
            UIText.Create(this, "VipStatus", new Rect(RectInLCS.x + 15, RectInLCS.yMax + 19, 600f, 38), Utility.StringFormat(Language.Get("STORE_VIP_STATUS_VIP"), daysLeft), m_Skin.GetStyle("store_vip_status"));
        }
        else
        {
            UIText.Create(this, "VipStatus", new Rect(RectInLCS.x + 15, RectInLCS.yMax + 19, 600f, 38), Language.Get("STORE_VIP_STATUS_NOT_VIP"), m_Skin.GetStyle("store_vip_status"));
        }
    }
    //--------------------------------------------------------------------
    private void CreateScreensGallery(UINode _Node, Rect _Rect)
    {
        m_ScreensView = UIDraggable.Create(_Node, "ScreensView", _Rect, new Vector2(1, 0), true);
        UIScrollView.Create(_Node, "scroll_view", _Rect, m_ScreensView, new Vector2(0, 10), UIScrollView.Oreintation.Horizontal);
        var xOffset = 2f; // space from left
        string[] screenStyles = null;        
        switch (m_Aspect)
        {
            case AspectType.iPhone4:
                screenStyles = m_IPhone4Screens;
                break;
            case AspectType.iPhone5:
                screenStyles = m_IPhone5Screens;
                break;
            // iPad has no screenshot set of its own and reuses the iPhone4 set.
            case AspectType.iPad:
                screenStyles = m_IPhone4Screens;
                break;
        }

        // Null only when m_Aspect holds none of the three members.
        if (screenStyles == null)
        {
            Print.LogError("screenStyles is NULL");    
            return;
        }

        for (int i = 0; i < screenStyles.Length; ++i)
        {
            UIStyle screenStyle;
            Rect screenRect;
            GetRectAndStyle(screenStyles, i, xOffset, out screenStyle, out screenRect);  
            UIImage.Create(m_ScreensView.Movable, string.Format("page_{0}", i), screenRect, screenStyle);
            // Pages sit side by side: with sprites 300 wide they start at x = 2, 306 and 610.
            xOffset += screenStyle.SpriteSize.width + GAP;
        }

        // Apply bounding rectangle to parent view (clipped area)
        m_ScreensView.Movable.ApplyBoundChildRectToSelf();
        // Enable clipping
        m_ScreensView.EnableAttribute(UIAttributeClipping.ID, true);
    }
    //--------------------------------------------------------------------
    /// <summary>
    /// The style of the _Index-th screenshot (a style of the store's skin) and its rect in the
    /// gallery: its sprite's size, starting at _XOffset and centred on the gallery's height.
    /// </summary>
    private void GetRectAndStyle(string[] _Styles, int _Index, float _XOffset, out UIStyle _Style, out Rect _Rect)
    {
        _Style = m_Skin.GetStyle(_Styles[_Index]);
        Rect view = m_ScreensView.RectInLCS;
        _Rect = new Rect(_XOffset, view.y + (view.height - _Style.SpriteSize.height) * 0.5f, _Style.SpriteSize.width, _Style.SpriteSize.height);
    }
    //--------------------------------------------------------------------
    private void CreateBuyButtons(List<PaymentManager.StoreTier> _Products)
    {
        if (_Products == null)
        {
            Print.LogError("_Products array can't be null");
            return;
        }
           
        // Labels are matched to products by position after the sort, so the lowest ItemID gets the
        // 30-day label.
        var labelList = new List<string> 
        {
            Utility.StringFormat(Language.Get("STORE_VIP_X_DAYS"), 30),
            Utility.StringFormat(Language.Get("STORE_VIP_X_DAYS"), 90),
            Utility.StringFormat(Language.Get("STORE_VIP_X_DAYS"), 180),
        };        

        _Products.Sort((prod1, prod2) => prod1.ItemID.CompareTo(prod2.ItemID));
        // At most three buttons: with five tiers only the three lowest ItemIDs get one, and with
        // none the loader stays.
        for (int pi = 0; pi < Mathf.Min(_Products.Count, MAX_ITEMS_COUNT); ++pi)
        {
            // Checked on each pass because the loader is already removed on the first pass.
            if (m_Loader.IsNotNULL())
            {
                m_Loader.Remove(-1f);
            }
            CreateBuyButton(pi, m_ButtonsRects[pi], labelList[pi], _Products[pi]);
        }
    }
    //--------------------------------------------------------------------
    private void CreateBuyButton(int _Index, Rect _Rect, string _Text, PaymentManager.StoreTier _StoreItem)
    {
        var buttonStyle = m_Skin.GetStyle("store_vip_buy_button");
        UIButton.Create(this, string.Format("BuyButton{0}", _Index), _Rect, true, true, false, _Text, (UINode _Node) =>
            {
                // Buy Button                
                var innerFrameStyle = m_Skin.GetStyle("store_vip_buy_button_inner_frame");
                // The price block is inset 30 on each side and sits 45 below the top of the
                // button, 35 tall.
                var buyButtonPrice = UIImage.Create(_Node, "BuyButtonPrice", new Rect(_Node.RectInLCS.x + 30, _Node.RectInLCS.y + 45, _Node.RectInLCS.width - 60, 35f),
                    m_Skin.GetStyle("store_vip_buy_button_inner_block"));
                UIResizableNode.Create(buyButtonPrice, "ResizableNode", buyButtonPrice.RectInLCS, (UINode _ResNode) =>
                {
                    UIImage.Create(_ResNode, "BuyButtonInnerFrame", innerFrameStyle.AddPaddingToRect(_ResNode.RectInLCS, UIStyleStateType.Normal), innerFrameStyle);
                });
                UIText.Create(buyButtonPrice, "BuyButtonPrice", buyButtonPrice.RectInLCS, _StoreItem.Price, m_Skin.GetStyle("store_vip_buy_button_price"));
            },
            buttonStyle, () =>
            {
                // Buys the tier captured for this button when the button is clicked.
                PaymentManager.instance.Purchase(_StoreItem);
            }, UIButtonHoverModificator.AppearingEffect, null);
    }
    //--------------------------------------------------------------------
    private AspectType CalculateAspectType()
    {
        // 0.05 is added before comparing: 4:3 gives 1.333 + 0.05 = 1.383, so iPad; 3:2 gives 1.55,
        // so iPhone4; 16:9 gives 1.778 + 0.05 = 1.828, so iPhone5; any raw aspect above 1.725
        // counts as iPhone5.
        const float proportionEpsilon = 0.05f;              // Constant using for resolving confusions in aspect calculations for iPhones
        var aspect = UICamera.aspect + proportionEpsilon;
        if (aspect > 1.775f)
        {
            return AspectType.iPhone5;
        }
        if (aspect > 1.5f)
        {
            return AspectType.iPhone4;
        }

        return AspectType.iPad;
       
    }    
    //--------------------------------------------------------------------
    private void ProductListReceived(List<PaymentManager.StoreTier> _Products)
    {       
        if (this.IsNULL())
        {
            return;
        }
        Print.Log("ProductListReceived " + _Products.Count);
        if (_Products != null)
        {
            CreateBuyButtons(_Products);
        }
    }
    //--------------------------------------------------------------------
    private void ProductListFailed(string _Error)
    {        
        if (this.IsNULL())
        {
            return;
        }
        Print.LogError("ProductListFailed " + _Error);
    }
}
