/*
 * Builds a gift shop panel: a title, a horizontal strip of gift groups and, below it, the items of
 * the selected group, each with a buy button that opens a purchase dialog. CreateContent filters
 * ShopManager groups and lays them out, then SelectDefaultPage picks a group through SelectGroup,
 * which starts CreateItemsCoroutine to lay out that group's items in batches. Group and item views
 * are cached in m_GroupDescr and m_ItemsDescr and reused by group ID or item TypeID; on each
 * rebuild they are hidden and then re-shown. Which groups the player has seen, and which one they
 * last opened, is kept in PlayerPrefsController under keys built from the gift class type and the
 * account ID.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIGiftsShop : UINode
{
    /// <summary>
    /// Key templates are filled with ShopClassType.Gift and Account.instance.ID, so seen and
    /// last-opened groups are remembered separately for each account.
    /// </summary>
    const string LAST_VIEWED_GROUP = "LAST_VIEWED_GROUP_{0}_{1}";
    const string ALL_VIEWED_GROUPS = "ALL_VIEWED_GROUPS_{0}_{1}";
    /// <summary>
    /// Fixed cell sizes; cells are placed side by side at index times width, so changing a width
    /// moves every cell after the first.
    /// </summary>
    const float SHOP_GROUP_VIEW_WIDTH  = 147f;
    const float SHOP_GROUP_VIEW_HEIGHT = 180f;
    const float SHOP_ITEM_VIEW_WIDTH  = 138f;
    const float SHOP_ITEM_VIEW_HEIGHT = 250f;

    /// <summary>
    /// Cached view of one shop group: the cell, its selected and unselected variants, and its icon,
    /// kept for reuse across rebuilds.
    /// </summary>
    class GroupDescr
    {
        public ShopClass ShopClass;
        public UINode GroupView;
        public UINode ActiveView;
        public UINode NormalView;
        public UIWebImage IconView;

        /// <summary>
        /// Cells sit in one row: index 2 gives x = 2 * 147 = 294, with a 147 x 180 size.
        /// </summary>
        public static Rect GetPositionAtIndex(int _Index) { return new Rect(_Index * UIGiftsShop.SHOP_GROUP_VIEW_WIDTH, 0f, UIGiftsShop.SHOP_GROUP_VIEW_WIDTH, UIGiftsShop.SHOP_GROUP_VIEW_HEIGHT); }
        /// <summary>
        /// A group counts as shown only while its cell is active; SelectDefaultPage skips cells
        /// hidden by the last rebuild.
        /// </summary>
        public bool IsVisible {get { return UITools.IsNotNULL(GroupView) && GroupView.IsActiveSelf;}}

        /// <summary>
        /// Reuses an existing cell for a possibly changed group at a new slot, and requests the
        /// icon again so that a changed icon is picked up.
        /// </summary>
        public void Show(ShopClass _ShopClass, int _Index)
        {
            ShopClass = _ShopClass;
            if (UITools.IsNotNULL(GroupView))
            {
                GroupView.Rect = GetPositionAtIndex(_Index);
                GroupView.gameObject.SetActive(true);
            }
            if (UITools.IsNotNULL(IconView))
                IconView.ImageRequest = AtlasManager.instance.PrefetchStoreGroupIcon(_ShopClass.Icon);
        }

        public void Hide()
        {
            if (UITools.IsNotNULL(GroupView))
                GroupView.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Cached view of one shop item, matched for reuse by the item's TypeID.
    /// </summary>
    class ItemDescr
    {
        public ShopItem ShopItem;
        public UINode ItemView;

        /// <summary>
        /// Index 3 gives x = 3 * 138 = 414, with a 138 x 250 size.
        /// </summary>
        public static Rect GetPositionAtIndex(int _Index) { return new Rect(_Index * UIGiftsShop.SHOP_ITEM_VIEW_WIDTH, 0f, UIGiftsShop.SHOP_ITEM_VIEW_WIDTH, UIGiftsShop.SHOP_ITEM_VIEW_HEIGHT); }

        public void Show(int _Index)
        {
            if (UITools.IsNotNULL(ItemView))
            {
                ItemView.Rect = GetPositionAtIndex(_Index);
                ItemView.gameObject.SetActive(true);
            }
        }

        public void Hide()
        {
            if (UITools.IsNotNULL(ItemView))
                ItemView.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Currently selected group; it is null until SelectGroup finds a group with a matching ID.
    /// </summary>
    GroupDescr m_ActiveItem = null;
    /// <summary>
    /// Number of items of the active group already laid out, so a restarted coroutine continues
    /// from that point; SelectGroup resets it to 0.
    /// </summary>
    int m_LoadedCounter = 0;
    /// <summary>
    /// Recipients of a purchase; the first entry also decides whether sticky groups are offered.
    /// </summary>
    PlayerInfo[] m_Targets = null;
    Action<Gift> m_Success = null;
    Action<bool> m_Failed = null;
    List<GroupDescr> m_GroupDescr = new List<GroupDescr>();
    List<ItemDescr>  m_ItemsDescr = new List<ItemDescr>();
    UIDraggable m_GroupsView = null;
    UIDraggable m_ItemsView  = null;
    UIText m_Title = null;
    UINodeObserver m_Holder = null;

    /// <summary>
    /// Creates the node under _Group and runs the full setup; the callbacks are passed on to the
    /// purchase dialog.
    /// </summary>
    public static UIGiftsShop Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo[] _Targets, System.Action<Gift> _Success, System.Action<bool> _Failed, UINodeObserver _Holder = null)
    {
        UIGiftsShop obj_response = UITools.CreateObject<UIGiftsShop>(_Group, _ID);
        obj_response.Create(_Rect, _Targets, _Success, _Failed, _Holder);
        return obj_response;
    }

    public UINodeObserver Holder {get {return m_Holder;} set{m_Holder = value;}}
    public PlayerInfo[] Targets {set{m_Targets = value;}}

    private string LastViewedGroupID
    {
        get { return PlayerPrefsController.GetString(string.Format(LAST_VIEWED_GROUP, ShopClassType.Gift, Account.instance.ID), string.Empty); }
        set { PlayerPrefsController.SetString(string.Format(LAST_VIEWED_GROUP, ShopClassType.Gift, Account.instance.ID), value); }
    }

    /// <summary>
    /// Stored as one comma-joined string; empty entries are dropped on read, so an unset key gives
    /// an empty list.
    /// </summary>
    private List<string> AllViewedGroups
    {
        get
        {
            string[] ids = PlayerPrefsController.GetString(string.Format(ALL_VIEWED_GROUPS, ShopClassType.Gift, Account.instance.ID), string.Empty).Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
            return new List<string>(ids);
        }
        set { 
            PlayerPrefsController.SetString(string.Format(ALL_VIEWED_GROUPS, ShopClassType.Gift, Account.instance.ID), string.Join(",", value.ToArray()));
        }
    }
    

    /// <summary>
    /// Order matters here. UpdateTitle creates m_Title, and its height places the group strip. The
    /// 260 px item area sits below the strip's 180 px, and CreateContent needs both draggable views
    /// to exist.
    /// </summary>
    public void Create(Rect _Rect, PlayerInfo[] _Targets, System.Action<Gift> _Success, System.Action<bool> _Failed, UINodeObserver _Holder)
    {
        Create(_Rect);
        m_Targets = _Targets;
        m_Success = _Success;
        m_Failed  = _Failed;
        m_Holder  = _Holder;

        UpdateTitle();

        m_GroupsView = UIDraggable.Create(this, "group_view", new Rect(0, m_Title.RectInLCS.height, RectInLCS.width, SHOP_GROUP_VIEW_HEIGHT), new Vector2(1, 0), false);
        m_GroupsView.EnableAttribute(UIAttributeClipping.ID);
        UIUtils.CreateInnerFrame(this, new Rect(0, m_Title.RectInLCS.height + SHOP_GROUP_VIEW_HEIGHT, RectInLCS.width, 260f), 
                                (_Area)=>
                                {
                                    m_ItemsView = UIDraggable.Create(this, "group_item", _Area, new Vector2(1, 0), false);
                                    m_ItemsView.EnableAttribute(UIAttributeClipping.ID);
                                }, false);
        CreateContent();
    }

    /// <summary>
    /// True only when there is at least one target and the first one is the player's account.
    /// </summary>
    private bool IsTargetAccount {get {return m_Targets != null && m_Targets.Length > 0 && m_Targets[0].IsAccount;}}
    /// <summary>
    /// On re-enable the groups are rebuilt and the title text is refreshed; the null checks skip
    /// this until Create has built the views and title. The item coroutine is started again,
    /// because Unity stops coroutines on deactivation, and it continues from m_LoadedCounter.
    /// </summary>
    protected override void DoEnable()
    {
        base.DoEnable();
        if (UITools.IsNotNULL(m_GroupsView) && UITools.IsNotNULL(m_ItemsView))
            CreateContent();

        if (m_ActiveItem != null)
        {
            StopAllCoroutines();
            StartCoroutine(CreateItemsCoroutine(m_ActiveItem));
        }
        
        if (UITools.IsNotNULL(m_Title))
            UpdateTitle();
    }

    /// <summary>
    /// Every cached cell is hidden first, so groups that no longer pass the filter stay hidden;
    /// only the groups that pass are shown again.
    /// </summary>
    void CreateContent()
    {
        Print.Log("Build shop view for gift.");
        foreach (GroupDescr group in m_GroupDescr)
            group.Hide();

        m_GroupsView.ResetMoves();

        // j counts only the groups that pass the filter, so shown groups occupy consecutive slots
        // with no gaps. A group is shown when it is not hidden, is of the gift type, and is either
        // not sticky or the first target is the player's account.
        for ( int i = 0, j = 0; i < ShopManager.instance.Groups.Count; ++i )
        {
            ShopClass group = ShopManager.instance.Groups[i];
            if (!group.IsHidden && group.ClassType == ShopClassType.Gift && (IsTargetAccount || !group.IsSticky))
                BuildGroupView(group, j++);
        }
        // Resizes the draggable content so that it encloses the laid-out cells.
        m_GroupsView.Movable.ApplyBoundChildRectToSelf();
        SelectDefaultPage();
    }

    /// <summary>
    /// Picks the page in three passes. Example: with a stored viewed list a,b and visible groups
    /// a,b,c,d, c and d are added, c is selected and a,b,c,d is stored. If no visible group is new,
    /// the last opened group is chosen if it is still visible; otherwise the first visible group is
    /// chosen.
    /// </summary>
    private void SelectDefaultPage()
    {
        m_ActiveItem = null;
        if (m_GroupDescr.Count > 0)
        {
            List<string> all_viewed_groups = this.AllViewedGroups;
            foreach ( GroupDescr group in m_GroupDescr )
            {
                if (!group.IsVisible)
                    continue;
                if (all_viewed_groups.Contains(group.ShopClass.ID))
                    continue;

                // Every unseen visible group is recorded, not only the one selected, so each new
                // group is opened automatically at most once.
                all_viewed_groups.Add(group.ShopClass.ID);
                if (m_ActiveItem == null)
                    SelectGroup(group.ShopClass.ID);
            }
            // Written back even when nothing was added.
            this.AllViewedGroups = all_viewed_groups;

            if (m_ActiveItem == null)
            {
                string last_viewed_group = this.LastViewedGroupID;
                foreach ( GroupDescr group in m_GroupDescr )
                {
                    if (!group.IsVisible)
                        continue;
                    if (group.ShopClass.ID == last_viewed_group)
                    {
                        SelectGroup(group.ShopClass.ID);
                        break;
                    }
                }
            }

            if (m_ActiveItem == null)
            {
                foreach ( GroupDescr group in m_GroupDescr )
                {
                    if (!group.IsVisible)
                        continue;
                    if (m_ActiveItem == null)
                    {
                        SelectGroup(group.ShopClass.ID);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Records the ID as last opened before the early return, so reselecting the open group still
    /// updates it. Only the matching group gets ActiveView on and NormalView off. Item views are
    /// then hidden and the scroll reset before the active group's items are laid out from index 0.
    /// </summary>
    void SelectGroup(string _ID)
    {
        LastViewedGroupID = _ID;
        if (m_ActiveItem != null && m_ActiveItem.ShopClass.ID == _ID)
            return;

        foreach (GroupDescr group in m_GroupDescr)
        {
            if (group.ShopClass.ID == _ID)
                m_ActiveItem = group;

            if (UITools.IsNotNULL(group.ActiveView)) group.ActiveView.gameObject.SetActive(group.ShopClass.ID == _ID);
            if (UITools.IsNotNULL(group.NormalView)) group.NormalView.gameObject.SetActive(group.ShopClass.ID != _ID);
        }

        foreach (ItemDescr item in m_ItemsDescr)
            item.Hide();

        m_ItemsView.ResetMoves();

        if (m_ActiveItem != null)
        {
            m_LoadedCounter = 0;
            // Stops any coroutine still filling a previously selected group before starting over.
            StopAllCoroutines();
            StartCoroutine(CreateItemsCoroutine(m_ActiveItem));
        }
            
    }

    /// <summary>
    /// Items 0 to 7 are built in one go. From index 8 on, each item is followed by a content resize
    /// and a 0.25 s wait, so a group of 10 items ends with two delayed steps. m_LoadedCounter
    /// advances per item, so a restart resumes at the next unbuilt index.
    /// </summary>
    IEnumerator CreateItemsCoroutine(GroupDescr _GroupDescr)
    {
        for ( int i = m_LoadedCounter; i < _GroupDescr.ShopClass.Items.Length; ++i )
        {
            BuildItemView(_GroupDescr.ShopClass.Items[i], i);
            m_LoadedCounter++;
            if (i > 7)
            {
                m_ItemsView.Movable.ApplyBoundChildRectToSelf();
                yield return new WaitForSeconds(0.25f);
                // The node may be destroyed during the wait; in that case the coroutine ends.
                if (UITools.IsNULL(this))
                    yield break;
            }
        }
        // Final resize; it also covers groups that finish without reaching a delayed step.
        m_ItemsView.Movable.ApplyBoundChildRectToSelf();
    }

    /// <summary>
    /// Reuses the first cached view whose item has the same TypeID and moves it to the new slot;
    /// otherwise a new view is built.
    /// </summary>
    void BuildItemView(ShopItem _Item, int _Index)
    {
        foreach (ItemDescr item in m_ItemsDescr)
        {
            if (UITools.IsNotNULL(item.ItemView) && item.ShopItem.TypeID == _Item.TypeID)
            {
                item.Show(_Index);
                return;
            }
        }

        CreateItemView(_Item, _Index);
    }

    /// <summary>
    /// Layout inside the 138 x 250 cell: a 92 x 92 icon, the name label below it, and the buy
    /// button from y = 173. The transparent tap area spans the top 173 px of the cell, above the
    /// button, so tapping the icon or name also opens the purchase.
    /// </summary>
    void CreateItemView(ShopItem _Item, int _Index)
    {
        ItemDescr item_desc = new ItemDescr() {ShopItem = _Item};
        m_ItemsDescr.Add(item_desc);
                
        item_desc.ItemView = UINode.Create(m_ItemsView.Movable, string.Format("item_{0}", _Item.TypeID), ItemDescr.GetPositionAtIndex(_Index), false);
        UIWebImage.Create(item_desc.ItemView, "image", new Rect(23f, 21f, 92f, 92f), AtlasManager.instance.PrefetchStoreItemIcon(_Item.Icon), false, true, UIScaleMode.ScaleToFit);
        UIText.Create(item_desc.ItemView, "label", new Rect(0f, 120f, SHOP_ITEM_VIEW_WIDTH, 50f), _Item.Name, UIRender.GetStyle("shop_item_name"));
        Rect btn_rect  = new Rect(21f, 173f, 96f, 61f);
        Rect area_rect = new Rect(item_desc.ItemView.RectInLCS.x, item_desc.ItemView.RectInLCS.y, item_desc.ItemView.RectInLCS.width, 173f);
        string the_cost = _Item.GetCost(1);
        // A cost, when present, goes on its own line under the buy caption; VIP items get the
        // golden button style.
        if (!string.IsNullOrEmpty(the_cost)) the_cost = '\n' + the_cost;
        UIButton.Create(item_desc.ItemView, "button_buy", btn_rect, true, true, false, Language.Get("SHOP_BUY_BUTTON") + the_cost, null, _Item.IsVIP ? ExtensionButtonType.ToStyle(UIContentButton.ButtonType.GoldenRadial) :ExtensionButtonType.ToStyle(UIContentButton.ButtonType.PositiveRadial), () => BuyButtonClicked(_Item));
        UIButton.Create(item_desc.ItemView, "tap_area", area_rect, string.Empty, UIStyle.none, ()=> BuyButtonClicked(_Item));
    }

    /// <summary>
    /// Sticky groups always buy for the player's own account; other groups buy for the configured
    /// targets.
    /// </summary>
    void BuyButtonClicked(ShopItem _Item)
    {
        UIDialogBuy.Instantiate(m_Holder, _Item, m_ActiveItem.ShopClass.IsSticky ? new PlayerInfo[]{Account.instance.Info} : m_Targets, m_Success, m_Failed);
    }

    /// <summary>
    /// The cell's contents are built inside the UIResizableNode callback, which receives the node
    /// to fill.
    /// </summary>
    void CreateGroupView(ShopClass _Group, int _Index)
    {
        GroupDescr group_desc = new GroupDescr() {ShopClass = _Group};
        m_GroupDescr.Add(group_desc);

        group_desc.GroupView = UIResizableNode.Create(m_GroupsView.Movable, "ResizableNode", GroupDescr.GetPositionAtIndex(_Index), 
            (UINode _Node)=>
            {
                // Grows the node rect by 5 px on the left and right, 8 px at the top and 10 px at
                // the bottom to get the frame area.
                RectOffset rect_offset = new RectOffset(5, 5, 8, 10);
                Rect self = rect_offset.Add(_Node.RectInLCS);

                group_desc.NormalView = UINode.Create(_Node, "normal", _Node.RectInLCS, false);
                group_desc.ActiveView = UINode.Create(_Node, "active", _Node.RectInLCS, false);

                UIStyle style_fl = UIRender.GetStyle("store_chips_item_frame_l");
                UIStyle style_fr = UIRender.GetStyle("store_chips_item_frame_r");
                // Splits the frame area into two halves that meet at width/2 minus half of the
                // right style's left border, and the two widths add up to the full width. Example:
                // width 157 and border 10 give 73.5 and 83.5.
                Rect frame_rect_l = new Rect(self.x, self.y, (self.width * 0.5f) - (style_fr.Border.left * 0.5f), self.height);
                Rect frame_rect_r = new Rect(self.x + (self.width * 0.5f) - (style_fr.Border.left * 0.5f), self.y, (self.width + style_fr.Border.left) * 0.5f, self.height);
                Rect frame_rect_padded_l = style_fl.RemovePaddingFromRect(frame_rect_l, UIStyleStateType.Normal);
                Rect frame_rect_padded_r = style_fr.RemovePaddingFromRect(frame_rect_r, UIStyleStateType.Normal);
                // Background area: padded left width plus padded right width, starting at the
                // padded left edge.
                Rect base_rect           = new Rect(frame_rect_padded_l.x, frame_rect_padded_l.y, frame_rect_padded_l.width + frame_rect_padded_r.width, frame_rect_padded_l.height);
                UIImage.Create(group_desc.NormalView, "back", base_rect, UIRender.GetStyle("store_chips_item_frame_back"));
                UIStyle style = UIRender.GetStyle("store_chips_item_frame");
                UIFrame.Create(group_desc.NormalView, "frame", style.AddPaddingToRect(base_rect, UIStyleStateType.Normal), style); 

                UINode fl_node = null;
                // The selected background is the same image turned 180 degrees. It is drawn around
                // a zero-size pivot at the center of base_rect, so the turn happens in place.
                UIImage.Create(fl_node = UINode.Create(group_desc.ActiveView, "back_pivot", new Rect(base_rect.center.x, base_rect.center.y, 0f, 0f), false), "back", new Rect(-base_rect.width * 0.5f, -base_rect.height * 0.5f, base_rect.width, base_rect.height) , UIRender.GetStyle("store_chips_item_frame_back"));
                fl_node.transform.Rotate(0f, 0f, 180f);
                UIFrame.Create(group_desc.ActiveView, "frame_l", frame_rect_l, style_fl);
                UIFrame.Create(group_desc.ActiveView, "frame_r", frame_rect_r, style_fr);

                // The icon is centered horizontally with its center 76 px below the frame top; the
                // name sits 121 px below the background top.
                group_desc.IconView = UIWebImage.Create(_Node, "image", new Rect(self.x + (self.width - 92f) * 0.5f, self.y + 76f - 46f, 92f, 92f), AtlasManager.instance.PrefetchStoreGroupIcon(_Group.Icon), false, true, UIScaleMode.ScaleToFill);
                UIText.Create(_Node, "name", new Rect(base_rect.x, base_rect.y + 76f + 45f, base_rect.width, 35f), _Group.Name, UIRender.GetStyle("shop_group_name"));
                // An invisible button covering the whole cell selects this group.
                UIButton.Create(_Node, "btn", _Node.RectInLCS, string.Empty, UIStyle.none, ()=>SelectGroup(_Group.ID));
            });
    }

    /// <summary>
    /// Reuses the cached cell that has the same group ID, or else creates one.
    /// </summary>
    void BuildGroupView(ShopClass _Group, int _Index)
    {
        foreach (GroupDescr group in m_GroupDescr)
        {
            if (UITools.IsNotNULL(group.GroupView) && group.ShopClass.ID == _Group.ID)
            {
                group.Show(_Group, _Index);
                return;
            }
        }

        CreateGroupView(_Group, _Index);
    }

    /// <summary>
    /// Orders non-VIP items before VIP ones; a null on either side counts as equal.
    /// </summary>
    int CompareByVIP(ShopItem _first, ShopItem _second)
    {
        if (_first == null || _second == null) return 0;
        if (_first.IsVIP && !_second.IsVIP) return 1;
        if (!_first.IsVIP && _second.IsVIP) return -1;
        return 0;
    }

    /// <summary>
    /// The first call creates the title with a height fitted to the wrapped text plus the style's
    /// vertical padding. Later calls only replace the text, so the height set at creation stays.
    /// </summary>
    private void UpdateTitle()
    {
        string _title = Language.Get("SHOP_GIFT_PAGE");
        if (UITools.IsNotNULL(m_Title))
            m_Title.Text = _title;
        else
        {
            UIStyle _title_style = UIRender.GetStyle("dialog_title");
            float _title_height = _title_style.CalcHeight(_title, RectInLCS.width - _title_style.Padding.horizontal) + _title_style.Padding.vertical; 
            Rect _title_rect = new Rect(0, 0, RectInLCS.width, _title_height);
            m_Title = UIText.Create(this, "title", _title_rect, _title, _title_style);
        }

    }
}
