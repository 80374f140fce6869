/*
 * Builds a store page with a scrolling strip of item tiles above a content area. Create shows a
 * loader and asks PaymentManager for store tiers. On success, Chips and Coins pages with offer
 * support first fetch free offers and put them in front of the tiers. The tiles are then built,
 * and one item is picked by the caller's Select delegate or the default and selected. Selecting an
 * item rebuilds the content area as a purchase view or as free-offer banners, and switches which
 * view each tile shows. Static flags, kept in PlayerPrefs, record whether the Chips or Coins free
 * content has been seen; they drive GetUnreadCount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

class UIStoreBase : UINode
{
    /// <summary>
    /// Styles supplied by the caller: Frame and FrameBack draw an unselected tile, FrameLeft and
    /// FrameRight frame the selected tile, BuyButton goes to the tier view, and FreeFlag styles a
    /// free item's label.
    /// </summary>
    public class StoreSkin
    {
        public UIStyle Frame;
        public UIStyle FrameLeft;
        public UIStyle FrameRight;
        public UIStyle FrameBack;
        public UIStyle BuyButton;
        public UIStyle ItemTitle;
        public UIStyle ItemPrice;
        public UIStyle FreeFlag;
    }

    /// <summary>
    /// Per-tile record pairing an item with the skin; CreateItem fills ActiveView and NormalView so
    /// that SelectItem can toggle them later.
    /// </summary>
    protected class StoreItemDesc
    {
        public StoreItemDesc(StoreSkin _Skin, StoreItem _Item)
        {
            Skin = _Skin;
            Item = _Item;
        }

        /// <summary>
        /// Fixed tile size reported to the group view for layout, with a square icon of IconSize.
        /// </summary>
        public float Width { get { return 146; } }
        public float Height { get { return 180; } }

        public int IconSize { get { return 136; } }
        public bool Active { get; set; }
        public UINode ActiveView { get; set; }
        public UINode NormalView { get; set; }
        public StoreSkin Skin { get; set; }
        public StoreItem Item { get; set; }

    }

    /// <summary>
    /// The page type's enum name is appended to this prefix, giving one PlayerPrefs key per page,
    /// e.g. prefix + "Chips".
    /// </summary>
    private const string STORE_HAS_BEEN_OPENED_KEY = "STORE_BASE_HAS_OPENED_";

    private StoreSkin m_Skin;
    /// <summary>
    /// Null until the first selection; tiles are matched against it by reference.
    /// </summary>
    private StoreItemDesc m_ActiveItemView;
    /// <summary>
    /// Optional chooser given the items sorted by Amount; when null, StoreItem.SelectDefaultItem is
    /// used.
    /// </summary>
    private StoreItem.Select m_Select;
    private List<StoreItemDesc> m_ItemsViewList;
    private string m_ProductID;
    private PaymentManager.ItemRequestDesc m_Request;
    private UINode m_Content;

    private UIStoreItemList m_GroupView;
    private Vector2 m_PlusImageOffset;
    private PlayerInfo m_Giftee = null;

    /// <summary>
    /// Set in DoDisable so IsNeedToBeNULL reports the node as gone.
    /// </summary>
    private bool m_IsDestroyed = false;
    private UIStore.PageType m_Type;

    /// <summary>
    /// Cached once per process in the static constructor and shared by all instances; WasOpened
    /// keeps them in step with PlayerPrefs.
    /// </summary>
    static bool m_ChipsStoreHasBeenOpened = false;
    static bool m_CoinsStoreHasBeenOpened = false;

    static readonly string CHIPS_STORE_HAS_BEEN_OPENED_KEY = STORE_HAS_BEEN_OPENED_KEY + UIStore.PageType.Chips.ToString();
    static readonly string COINS_STORE_HAS_BEEN_OPENED_KEY = STORE_HAS_BEEN_OPENED_KEY + UIStore.PageType.Coins.ToString();

    /// <summary>
    /// Only the presence of each key is checked, not its stored value.
    /// </summary>
    static UIStoreBase()
    {
        m_ChipsStoreHasBeenOpened = PlayerPrefsController.HasKey(CHIPS_STORE_HAS_BEEN_OPENED_KEY);
        m_CoinsStoreHasBeenOpened = PlayerPrefsController.HasKey(COINS_STORE_HAS_BEEN_OPENED_KEY);
    }

    /// <summary>
    /// Same as the overload below with a zero plus-image offset.
    /// </summary>
    public static UIStoreBase Create(UINode _Parent, string _ID, Rect _Rect, UIStore.PageType _Type, StoreSkin _Skin, PaymentManager.ItemRequestDesc _Request,
            StoreItem.Select _Select = null, PlayerInfo _Giftee = null)
    {
        return Create(_Parent, _ID, _Rect, _Type, _Skin, _Request, Vector2.zero, _Select, _Giftee);
    }

    public static UIStoreBase Create(UINode _Parent, string _ID, Rect _Rect, UIStore.PageType _Type, StoreSkin _Skin, PaymentManager.ItemRequestDesc _Request,
            Vector2 _PlusImageOffset, StoreItem.Select _Select = null, PlayerInfo _Giftee = null)
    {
        UIStoreBase tInstance = UITools.CreateObject<UIStoreBase>(_Parent, _ID);
        tInstance.Create(_Rect, _Type, _Skin, _Request, _PlusImageOffset, _Select, _Giftee);
        return tInstance;
    }

    /// <summary>
    /// Removes the node and marks it destroyed; the async load callbacks check IsNULL so they do
    /// nothing after this.
    /// </summary>
    protected override void DoDisable()
    {
        base.DoDisable();

        Remove();

        m_IsDestroyed = true;
    }

    public override bool IsNeedToBeNULL()
    {
        return (base.IsNeedToBeNULL()) || (m_IsDestroyed);
    }

    /// <summary>
    /// Fields are stored before any child is built. CreateLoader and the tier request below both
    /// use m_Content, which is assigned inside the CreateInnerFrame callback, so the callback has
    /// to run first.
    /// </summary>
    public void Create(Rect _Rect, UIStore.PageType _Type, StoreSkin _Skin, PaymentManager.ItemRequestDesc _Request, Vector2 _PlusImageOffset, 
                       StoreItem.Select _Select, PlayerInfo _Giftee, string _FreeItemType = "", Action _OfferWallAction = null)
    {
        // An empty list lets lookups run before the tiers arrive.
        m_ItemsViewList = new List<StoreItemDesc>();
        
        m_Type = _Type;
        m_Skin = _Skin;
        m_Select = _Select;
        m_PlusImageOffset = _PlusImageOffset;
        m_Giftee = _Giftee;
        m_Request = _Request;

        Create(_Rect);

        // The tile strip is full width and 180 tall at y -17, with clipping enabled on it.
        m_GroupView = UIStoreItemList.Create(this, "group_view", new Rect(-1, -17, RectInLCS.width, 180));
        m_GroupView.EnableAttribute(UIAttributeClipping.ID, true);

        // The content area starts 160 down and takes the rest of the height; e.g. a 500-tall page
        // gives a 340-tall content area.
        UIUtils.CreateInnerFrame(this, new Rect(0, 160, RectInLCS.width, RectInLCS.height - 160), delegate(Rect _Area)
        {
            m_Content = UINode.Create(this, "content", _Area, false);
        }, false);

        CreateLoader();

        // Results arrive in LoadingStoreTiersSuccess, or in OnLoadingError with a message.
        PaymentManager.instance.RequestStoreTiers(m_Request, m_Content.RectInLCS, LoadingStoreTiersSuccess, OnLoadingError);
    }

    /// <summary>
    /// Returns 1 only when the page's free content has not been seen and offers of that item type
    /// exist; any other page type gives 0.
    /// </summary>
    public static int GetUnreadCount(UIStore.PageType _Type)
    {
        switch(_Type)
        {
            case UIStore.PageType.Chips:
                return !HasOpened(_Type) && OffersManager.HasOffers(StoreItem.ItemType.Chips) ? 1 : 0;
            case UIStore.PageType.Coins:
                return !HasOpened(_Type) && OffersManager.HasOffers(StoreItem.ItemType.Coins) ? 1 : 0;
            default:
                return 0;
        }
    }

    public static bool HasOpened(UIStore.PageType _Type)
    {
        // Accounts with fewer than 2 logins count as having opened the store, so no unread mark
        // shows; e.g. LoginCounter 1 returns true.
        if (Account.instance.LoginCounter < 2)
            return true;

        switch (_Type)
        {
            case UIStore.PageType.Chips:
                return m_ChipsStoreHasBeenOpened;
            case UIStore.PageType.Coins:
                return m_CoinsStoreHasBeenOpened;
            default:
                return true;
        }
    }

    /// <summary>
    /// Writes the PlayerPrefs key only the first time, then sets the cached flag; other page types
    /// are ignored.
    /// </summary>
    static void WasOpened(UIStore.PageType _Type)
    {
        switch (_Type)
        {
            case UIStore.PageType.Chips:
                if (!m_ChipsStoreHasBeenOpened)
                    PlayerPrefsController.SetInt(CHIPS_STORE_HAS_BEEN_OPENED_KEY, 1);
                m_ChipsStoreHasBeenOpened = true;
                break;
            case UIStore.PageType.Coins:
                if (!m_CoinsStoreHasBeenOpened)
                    PlayerPrefsController.SetInt(COINS_STORE_HAS_BEEN_OPENED_KEY, 1);
                m_CoinsStoreHasBeenOpened = true;
                break;
        }
    }

    /// <summary>
    /// Linear search by reference; returns -1 when nothing is selected or the active record is not
    /// in the list.
    /// </summary>
    int GetCurrentIndex()
    {
        int tResult = -1;

        if(m_ActiveItemView != null)
        {
            for(int i=0; i < m_ItemsViewList.Count; ++i)
            {
                if(m_ItemsViewList[i] == m_ActiveItemView)
                {
                    tResult = i;
                    break;
                }
            }
        }

        return tResult;
    }

    /// <summary>
    /// Replaces whatever is in the content area with a loader; the retry button also uses it.
    /// </summary>
    void CreateLoader()
    {
        m_Content.RemoveAllNodes();

        UILoader.Create(m_Content, "loader", m_Content.RectInLCS, Language.Get("STORE_CONNECTING_TO_STORE"));
    }

    /// <summary>
    /// Shows a retry button if payments are reported as supported; otherwise shows the error
    /// message. A null IsSupported counts as unsupported.
    /// </summary>
    void OnLoadingError(string _Message)
    {
        // The node may have been destroyed while the request was pending.
        if (this.IsNULL())
            return;

        m_Content.RemoveAllNodes();

        if(PaymentManager.instance.IsSupported.HasValue && PaymentManager.instance.IsSupported.Value)
        {
            // A 134x124 button, centered horizontally and 80 below the content top.
            UIButton tButton = UIButton.Create(m_Content, "retry", new Rect(m_Content.RectInLCS.center.x - 67f, m_Content.RectInLCS.y + 80f, 134f, 124f),
                Language.Get("DIALOG_RETRY_BUTTON"), UIRender.GetStyle("store_retry"), () =>
                {
                    // Support is checked again at click time before the request is repeated.
                    if(PaymentManager.instance.IsSupported.Value)
                    {
                        CreateLoader();
                        PaymentManager.instance.RequestStoreTiers(m_Request, m_Content.RectInLCS, LoadingStoreTiersSuccess, OnLoadingError);
                    }
                }
            );
        }
        else
        {
            UIText.Create(m_Content, "error", new Rect(0, 0, m_Content.RectInLCS.width, m_Content.RectInLCS.height), _Message, UIRender.GetStyle("menu_message_label"));
        }
    }

    /// <summary>
    /// Picks the content by the active item's runtime type; an item of any other type leaves the
    /// content area empty.
    /// </summary>
    void CreateContent()
    {
        if (this.IsNULL())
            return;

        m_Content.RemoveAllNodes();

        if(m_ActiveItemView.Item is PaymentManager.StoreTier)
        {
            CreateStoreTierContent();
        }
        else if(m_ActiveItemView.Item is FreeItem)
        {
            CreateFreeItemContent();
        }
    }

    /// <summary>
    /// One record per item in the same order, so an index into this list matches the group view's
    /// index.
    /// </summary>
    List<StoreItemDesc> CreateItemsViewList(List<StoreItem> _Items)
    {
        List<StoreItemDesc> tResult = new List<StoreItemDesc>();

        foreach (StoreItem i in _Items)
        {
            tResult.Add(new StoreItemDesc(m_Skin, i));
        }

        return tResult;
    }

    /// <summary>
    /// Does nothing if the item is already active. Otherwise it sets the active record, rebuilds
    /// the content, toggles each tile's views, then scrolls the strip; _Instant is passed to the
    /// group view unchanged.
    /// </summary>
    void SelectItem(int _Index, bool _Instant)
    {
        if (m_ActiveItemView == m_ItemsViewList[_Index])
            return;

        m_ActiveItemView = m_ItemsViewList[_Index];

        CreateContent();

        for(int i=0; i< m_ItemsViewList.Count; ++i)
        {
            // A tile's views are null until the group view has built that tile, so unbuilt tiles
            // are skipped here; CreateItem sets their state when it builds them.
            if (m_ItemsViewList[i].ActiveView.IsNotNULL())
            {
                m_ItemsViewList[i].ActiveView.gameObject.SetActive(i == _Index);
            }

            if (m_ItemsViewList[i].NormalView.IsNotNULL())
            {
                m_ItemsViewList[i].NormalView.gameObject.SetActive(i != _Index);
            }
        }

        m_GroupView.SelectItem(_Index, _Instant);

    }

    /// <summary>
    /// Logs the tiers, then for Chips and Coins pages with offerwall or video support requests free
    /// offers before building tiles; other cases go straight to LoadingStoreItemsSuccess.
    /// </summary>
    void LoadingStoreTiersSuccess(List<PaymentManager.StoreTier> _ItemsList)
    {
        if (this.IsNULL())
            return;

        StatisticManager.LogTiersLoaded(_ItemsList);

        List<StoreItem> tItemsList = new List<StoreItem>(_ItemsList.Cast<StoreItem>());

        if (m_Type == UIStore.PageType.Chips || m_Type == UIStore.PageType.Coins)
        {
            bool tSupportedOffers = (OffersManager.IsSupportOfferwall || OffersManager.IsSupportVideoOffers);

            if (tSupportedOffers)
            {
                var tItemType = m_Type == UIStore.PageType.Chips ? StoreItem.ItemType.Chips : StoreItem.ItemType.Coins;

                OffersManager.instance.RequestFreeOffers((items) =>
                {
                    if (this.IsNotNULL()) 
                    {
                        if (items != null)
                        {
                            foreach (var itm in items)
                            {
                                // Each offer is inserted at index 0, so offers end up in reverse
                                // order ahead of the tiers; e.g. offers [A, B] give [B, A,
                                // tiers...].
                                tItemsList.Insert(0, itm);
                            }
                        }

                        LoadingStoreItemsSuccess(tItemsList);
                    }
                },
                (_Message) =>
                {
                    // If free offers fail to load, the error is logged and the tiers are still
                    // shown.
                    if (this.IsNotNULL())
                    {
                        Print.LogError(string.Format("Failed to load free offers: {0}", _Message));
                        LoadingStoreItemsSuccess(tItemsList);
                    }
                },
                tItemType);
            }
            else
            {
                LoadingStoreItemsSuccess(tItemsList);
            }
        }
        else
        {
            LoadingStoreItemsSuccess(tItemsList);
        }
    }

    /// <summary>
    /// Builds the tiles, then selects one item. The chooser gets a copy sorted by Amount in
    /// ascending order, while the tiles keep the list's order.
    /// </summary>
    void LoadingStoreItemsSuccess(List<StoreItem> _ItemsList)
    {
        UpdateView(_ItemsList);

        if (m_ItemsViewList.Count > 0)
        {
            var tList = new List<StoreItem>(_ItemsList);
            tList.Sort((StoreItem x, StoreItem y) => x.Amount.CompareTo(y.Amount));

            StoreItem tItem;

            if(m_Select != null)
            {
                tItem = m_Select(tList);
            }
            else
            {
                tItem = StoreItem.SelectDefaultItem()(tList);
            }

            // Matching is by reference; if the chooser returns null or an item not in the list,
            // nothing is selected.
            for(int i=0;i<m_ItemsViewList.Count; ++i)
            {
                if(m_ItemsViewList[i].Item == tItem)
                {
                    SelectItem(i, true);
                }
            }
        }
    }

    /// <summary>
    /// Called by the group view to build the tile at _Index inside a resizable node.
    /// </summary>
    void CreateItem(UINode _Group, int _Index)
    {
        StoreItemDesc tItemView = m_ItemsViewList[_Index];

        UIResizableNode.Create(_Group, "ResizableNode", _Group.RectInLCS, delegate(UINode _Node)
        {
            // RectOffset.Add grows the rect by 5 on the left and right, 10 at the bottom and -3 at
            // the top; e.g. a 146x180 rect at 0,0 becomes x -5, y 3, 156 wide, 187 tall.
            Rect tRect = new RectOffset(5, 5, -3, 10).Add(_Node.RectInLCS);

            tItemView.NormalView = UINode.Create(_Node, "normal", _Node.RectInLCS, false);
            tItemView.ActiveView = UINode.Create(_Node, "active", _Node.RectInLCS, false);

            UIStyle tLeftFrame = tItemView.Skin.FrameLeft;
            UIStyle tRightFrame = tItemView.Skin.FrameRight;
            // The two halves overlap by half of the right frame's left border, and their widths
            // add up to the full width; e.g. width 156 and border 20 give a left half 68 wide and
            // a right half starting at +68 that is 88 wide.
            Rect tLeftFrameRect = new Rect(tRect.x, tRect.y, tRect.width * 0.5f - tRightFrame.Border.left * 0.5f, tRect.height);
            Rect tRightFrameRect = new Rect(tRect.x + tRect.width * 0.5f - tRightFrame.Border.left * 0.5f, tRect.y, (tRect.width + tRightFrame.Border.left) * 0.5f,
                tRect.height);
            Rect tLeftFrameRectWithoutPadding = tLeftFrame.RemovePaddingFromRect(tLeftFrameRect, UIStyleStateType.Normal);
            Rect tRightFrameRectWithoutPadding = tRightFrame.RemovePaddingFromRect(tRightFrameRect, UIStyleStateType.Normal);
            // The combined inner rect uses the left half's position and height with both unpadded
            // widths added together.
            Rect tFrameRectWithoutPadding = new Rect(tLeftFrameRectWithoutPadding.x, tLeftFrameRectWithoutPadding.y,
                tLeftFrameRectWithoutPadding.width + tRightFrameRectWithoutPadding.width, tLeftFrameRectWithoutPadding.height);

            // The sale background covers the top 60% of the inner rect and is shown only for Sale
            // items.
            UIImage tSaleBack = UIImage.Create(_Node, "sale_item_bg", new Rect(tFrameRectWithoutPadding.x, tFrameRectWithoutPadding.y,
                tFrameRectWithoutPadding.width, tFrameRectWithoutPadding.height * 0.6f), UIRender.GetStyle("store_sale_bg"));
            tSaleBack.gameObject.SetActive(tItemView.Item.BadgeTypeID == StoreItem.BadgeType.Sale);

            // Unselected look: the back image, a 20% black pattern over it, and a frame padded out
            // around the inner rect.
            UIImage.Create(tItemView.NormalView, "back", tFrameRectWithoutPadding, tItemView.Skin.FrameBack);
            UIImage.Create(tItemView.NormalView, "back", tFrameRectWithoutPadding, UIRender.GetStyle("white_pattern")).Color = new Color(0f, 0f, 0f, 0.2f);
            UIFrame.Create(tItemView.NormalView, "frame", tItemView.Skin.Frame.AddPaddingToRect(tFrameRectWithoutPadding, UIStyleStateType.Normal), tItemView.Skin.Frame);

            UINode tPivot;
            // The selected back sits on a zero-size pivot at the tile center and is rotated 180°,
            // which shows the same FrameBack image flipped.
            UIImage.Create(tPivot = UINode.Create(tItemView.ActiveView, "back_pivot", new Rect(tFrameRectWithoutPadding.center.x,
                tFrameRectWithoutPadding.center.y, 0f, 0f), false), "back", new Rect(-tFrameRectWithoutPadding.width * 0.5f, -tFrameRectWithoutPadding.height * 0.5f,
                tFrameRectWithoutPadding.width, tFrameRectWithoutPadding.height), tItemView.Skin.FrameBack);
            tPivot.transform.Rotate(0, 0, 180);
            UIFrame.Create(tItemView.ActiveView, "frame_l", tLeftFrameRect, tLeftFrame);
            UIFrame.Create(tItemView.ActiveView, "frame_r", tRightFrameRect, tRightFrame);
            // The icon square is centered horizontally, and vertically within the area above the
            // bottom 45 units, which hold the title and price.
            UIWebImage.Create(_Node, "image_" + _Index, new Rect(tFrameRectWithoutPadding.x + (tFrameRectWithoutPadding.width - tItemView.IconSize) / 2f,
                tFrameRectWithoutPadding.y + (tFrameRectWithoutPadding.height - 45 - tItemView.IconSize) / 2f, tItemView.IconSize, tItemView.IconSize),
                AtlasManager.instance.PrefetchGenericImage(tItemView.Item.Icon, int.MaxValue), false, true);

            // Tiers show a title at yMax-45 and a price at yMax-25; a free item shows a single
            // flag label built from its Price text instead.
            if (tItemView.Item is PaymentManager.StoreTier)
            {
                UIText.Create(_Node, "title", new Rect(tFrameRectWithoutPadding.x, tFrameRectWithoutPadding.yMax - 45, tFrameRectWithoutPadding.width, 20),
                    tItemView.Item.Title, tItemView.Skin.ItemTitle);
                UIText.Create(_Node, "price", new Rect(tFrameRectWithoutPadding.x, tFrameRectWithoutPadding.yMax - 25, tFrameRectWithoutPadding.width, 20),
                    tItemView.Item.Price, tItemView.Skin.ItemPrice);
            }
            else if (tItemView.Item is FreeItem)
            {
                UILabel.Create(_Node, "flag", new Rect(tFrameRectWithoutPadding.x, tFrameRectWithoutPadding.yMax - 45, tFrameRectWithoutPadding.width - 10, 36),
                    tItemView.Item.Price, tItemView.Skin.FreeFlag);
            }

            // A bonus counts only for tiers whose BonusCur is above 0.
            bool tHasBonus = tItemView.Item is PaymentManager.StoreTier && (tItemView.Item as PaymentManager.StoreTier).BonusCur > 0;

            // Sale tiers get the sale ribbon. Non-tier Sale items get no badge, and any other
            // badge type or a bonus gets the corner badge.
            if (tItemView.Item.BadgeTypeID == StoreItem.BadgeType.Sale)
            {
                if (tItemView.Item is PaymentManager.StoreTier)
                {
                    UIStoreSaleBadge.Create(_Node, "store_item_sale_badge", _Node.RectInLCS, tItemView.Item as PaymentManager.StoreTier);
                }
            }
            else if (tItemView.Item.BadgeTypeID != StoreItem.BadgeType.None || tHasBonus)
            {
                UIStoreItemBadge.Create(_Node, "store_item_badge", tFrameRectWithoutPadding, tItemView.Item);
            }

            // An invisible button over the whole tile selects it with animation.
            UIButton.Create(_Node, "tap_area", _Node.RectInLCS, string.Empty, UIStyle.none, () =>
            {
                SelectItem(_Index, false);
            });

            // Sets the starting visibility, because a tile can be built after the selection was
            // made.
            if (tItemView.ActiveView.IsNotNULL())
                tItemView.ActiveView.gameObject.SetActive(tItemView == m_ActiveItemView);
            if (tItemView.NormalView.IsNotNULL())
                tItemView.NormalView.gameObject.SetActive(tItemView != m_ActiveItemView);
        });
    }

    /// <summary>
    /// Replaces all records and repopulates the strip with the item count and per-index size
    /// callbacks.
    /// </summary>
    void UpdateView(List<StoreItem> _ItemsList)
    {
        m_ItemsViewList = CreateItemsViewList(_ItemsList);

        m_GroupView.Populate(_ItemsList.Count, (i) => m_ItemsViewList[i].Width, (i) => m_ItemsViewList[i].Height, CreateItem);
    }

    /// <summary>
    /// Only tiers can be bought; the click is logged before the purchase starts, and the giftee is
    /// passed through.
    /// </summary>
    void BuyItem()
    {
        PaymentManager.StoreTier tStoreTier = m_ActiveItemView.Item as PaymentManager.StoreTier;
        if (tStoreTier != null)
        {
            StatisticManager.LogBuyButtonClicked(tStoreTier.ItemID);
            PaymentManager.instance.Purchase(tStoreTier, m_Giftee);
        }
    }

    void CreateStoreTierContent()
    {
        PaymentManager.StoreTier tItem = m_ActiveItemView.Item as PaymentManager.StoreTier;

        if (m_ActiveItemView == null)
            return;

        // The bonus row appears only when there is more than one level and some level is reached.
        bool tHasBonus = tItem.BonusMax > 1 && tItem.BonusCur > 0;
        Rect tContentArea = m_Content.RectInLCS;
        // BuyItem is the buy callback, and the last argument tells the view whether this is a
        // gift.
        UIStoreTierView.Create(m_Content, "store_item", tContentArea, m_Skin.BuyButton, tItem, m_PlusImageOffset, BuyItem, m_Giftee != null);

        if (tHasBonus)
        {
            string tText = Language.Get("STORE_EARN_BONUS");
            UIStyle tStyle = UIRender.GetStyle("store_level_title");

            Vector2 tSize = tStyle.CalcScreenSize(tText);

            // The title starts at the content's left edge, 7 units past its yMax.
            Rect tRect = new Rect(tContentArea.xMin, tContentArea.yMax + 7f, tSize.x, tSize.y);

            UIText.Create(m_Content, "level_title", tRect, tText, tStyle);

            // One 90-wide label per level, reading level×100, and only the level equal to BonusCur
            // is active; e.g. BonusMax 3 and BonusCur 2 give labels 100, 200 and 300 with the
            // second one active.
            for (int i = 0; i < tItem.BonusMax; ++i)
            {
                bool tActive = i + 1 == tItem.BonusCur;
                UIStyle tItemStyle = UIRender.GetStyle(tActive ? "store_level_active" : "store_level_inactive");

                // Text colors for both states depend on HasVipSuffix.
                if (tActive)
                    tItemStyle.FontColor = this.HasVipSuffix() ? new Color32(108, 58, 0, 255) : new Color32(255, 255, 255, 255);
                else
                    tItemStyle.FontColor = this.HasVipSuffix() ? new Color32(255, 255, 255, 80) : new Color32(39, 25, 54, 255);

                UILabel.Create(m_Content, "text", new Rect(tRect.xMax + 5f + 90 * i, tContentArea.yMax - 2f, 90f, 60f),
                    Utility.StringFormat(Language.Get("STORE_BONUS"), (i + 1) * 100), tItemStyle);
            }
        }
    }

    /// <summary>
    /// Logs the view and marks this page's free content as seen, which clears its unread count.
    /// Margins and vertical spacing are 1% of the width, and the gap between the two banners is 5%.
    /// </summary>
    void CreateFreeItemContent()
    {
        StatisticManager.LogStoreFreeChipsContentShown();
        WasOpened(m_Type);

        var tItem = m_ActiveItemView.Item as FreeItem;
        var tContentArea = m_Content.RectInLCS;

        float tMargin = tContentArea.width * 0.01f;
        float tVertSpace = tContentArea.width * 0.01f;
        float tCenterSpace = tContentArea.width * 0.05f;

        bool tVideoSupported = tItem.VideoEnabled && OffersManager.IsSupportVideoOffers;
        bool tOffersSupported = tItem.OfferWallEnabled && OffersManager.IsSupportOfferwall;

        // The video banner's action reopens the store on this page with the item's TierID
        // preselected, unless this node is gone.
        var tVideoAction = new Action(() =>
        {
            if (this.IsNULL())
                return;

            MenuStore.Instantiate(m_Type, StoreItem.SelectItemByID(tItem.TierID));
        });

        // With both kinds, two half-width banners sit on either side of an "or" label; e.g. width
        // 1000 gives 465-wide banners at x 10 and 525, and a 45-wide label at 477.5.
        if (tVideoSupported && tOffersSupported)
        {
            UIOfferBanner.Create(m_Content, "video_offers", new Rect(tMargin, tVertSpace, (tContentArea.width - tCenterSpace - 2 * tMargin) / 2,
                tContentArea.height - 2 * tVertSpace), tItem, true, tVideoAction);

            UILabel.Create(m_Content, "or", new Rect((tContentArea.width - tCenterSpace * 0.9f) /2, 0, tCenterSpace * 0.9f, tContentArea.height),
                Language.Get("OFFER_OR"), UIRender.GetStyle("offer_banner_total_text"));

            UIOfferBanner.Create(m_Content, "offers", new Rect((tContentArea.width + tCenterSpace) / 2, tVertSpace, (tContentArea.width - tCenterSpace - tMargin * 2) / 2,
                tContentArea.height - 2 * tVertSpace), tItem, false);
        }
        else if (tVideoSupported)
        {
            // With only one kind, a single banner fills the area inside the margins; only the
            // video banner gets the action.
            UIOfferBanner.Create(m_Content, "video_offers", new Rect(tMargin, tVertSpace,
                tContentArea.width - 2 * tMargin, tContentArea.height - 2 * tVertSpace), tItem, true, tVideoAction);
        }
        else if(tOffersSupported)
        {
            UIOfferBanner.Create(m_Content, "offers", new Rect(tMargin, tVertSpace,
                tContentArea.width - 2 * tMargin, tContentArea.height - 2 * tVertSpace), tItem, false);
        }
    }
}
