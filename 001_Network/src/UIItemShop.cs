/*
 * Builds a draggable shop panel: a title, a horizontal strip of group tiles for the current page
 * type, and a strip of item tiles for the selected group. CreateContent filters ShopManager
 * groups, reuses or creates their tiles, then SelectDefaultPage picks a group through SelectGroup,
 * which starts a coroutine that lays out that group's items. Group and item views are never
 * destroyed: they are hidden and later shown again, matched by group ID or item TypeID. Viewing
 * history is kept in player prefs per page type and account, and a click on an item opens a buy
 * dialog that reports through the callbacks passed to Create.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIItemShop : UINode
{
    /// <summary>
    /// Key formats where {0} is the page type and {1} the account ID, so each account keeps
    /// separate history for each page.
    /// </summary>
    private const string LAST_VIEWED_GROUP = "LAST_VIEWED_GROUP_{0}_{1}";
    private const string ALL_VIEWED_GROUPS = "ALL_VIEWED_GROUPS_{0}_{1}";

    /// <summary>
    /// Holds one group tile and its sub-views; descriptors stay in m_GroupDescr across rebuilds and
    /// are only hidden or shown.
    /// </summary>
    private class GroupDescr
    {
        public ShopClass ShopClass;
        public UINode GroupView;
        public UINode ActiveView;
        public UINode NormalView;
        public UIWebImage IconView;

        /// <summary>
        /// Tiles sit left to right at fixed width: index 2 gives x = 294, width 147, height 180.
        /// </summary>
        public static Rect GetPositionAtIndex(int _Index)
        {
            return new Rect(UIItemShop.SHOP_GROUP_VIEW_WIDTH * (float)_Index, 0f, UIItemShop.SHOP_GROUP_VIEW_WIDTH, UIItemShop.SHOP_GROUP_VIEW_HEIGHT);
        }

        /// <summary>
        /// False when the view is missing or inactive; SelectDefaultPage relies on this to skip
        /// groups the current rebuild left hidden.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return GroupView.IsNotNULL() && this.GroupView.IsActiveSelf;
            }
        }

        /// <summary>
        /// Repoints the descriptor at the current ShopClass, moves the tile to its slot and
        /// requests the icon again.
        /// </summary>
        public void Show(ShopClass _ShopClass, int _Index)
        {
            this.ShopClass = _ShopClass;
            if (this.GroupView.IsNotNULL())
            {
                this.GroupView.Rect = GetPositionAtIndex(_Index);
                this.GroupView.gameObject.SetActive(true);
            }

            if (this.IconView.IsNotNULL())
            {
                this.IconView.ImageRequest = AtlasManager.instance.PrefetchStoreGroupIcon(_ShopClass.Icon);
            }
        }
        public void Hide()
        {
            if (this.GroupView.IsNotNULL())
            {
                this.GroupView.gameObject.SetActive(false);
            }
        }
    }

    private class ItemDescr
    {
        public ShopItem ShopItem;
        public UINode ItemView;

        /// <summary>
        /// Index 3 gives x = 414 with a 138 by 250 tile.
        /// </summary>
        public static Rect GetPositionAtIndex(int _Index)
        {
            return new Rect(UIItemShop.SHOP_ITEM_VIEW_WIDTH * (float)_Index, 0f, UIItemShop.SHOP_ITEM_VIEW_WIDTH, UIItemShop.SHOP_ITEM_VIEW_HEIGHT);
        }

        /// <summary>
        /// Only repositions and activates; the label, price and buy callbacks keep the ShopItem the
        /// view was created with.
        /// </summary>
        public void Show(int _Index)
        {
            if (this.ItemView.IsNotNULL())
            {
                this.ItemView.Rect = GetPositionAtIndex(_Index);
                this.ItemView.gameObject.SetActive(true);
            }
        }
        public void Hide()
        {
            if (this.ItemView.IsNotNULL())
            {
                this.ItemView.gameObject.SetActive(false);
            }
        }
    }

    private const float SHOP_GROUP_VIEW_WIDTH = 147f;
    private const float SHOP_GROUP_VIEW_HEIGHT = 180f;
    private const float SHOP_ITEM_VIEW_WIDTH = 138f;
    private const float SHOP_ITEM_VIEW_HEIGHT = 250f;

    public static string ID { get { return "UIContentShop"; } }

    /// <summary>
    /// Grows only; every group tile ever built stays here, hidden when its group does not match.
    /// </summary>
    private List<GroupDescr> m_GroupDescr = new List<GroupDescr>();
    private List<ItemDescr> m_ItemsDescr = new List<ItemDescr>();
    /// <summary>
    /// Currently selected group, or null until SelectGroup finds a matching ID.
    /// </summary>
    private GroupDescr m_ActiveItem = null;
    /// <summary>
    /// Number of the active group's items already laid out; CreateItemsCoroutine resumes from this
    /// index.
    /// </summary>
    private int m_LoadedCounter = 0;

    private PlayerInfo[] m_Targets;
    private Action<Property> m_Success;
    private Action<bool> m_Failed;

    private ShopClassType m_StartPage;

    private UIDraggable m_GroupsView;
    private UIDraggable m_ItemsView;
    private UIText m_Title;

    /// <summary>
    /// Creates the component under _Group through UITools, then runs the instance Create to build
    /// its children.
    /// </summary>
    public static UIItemShop Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo[] _Targets, ShopClassType _StartPage, Action<Property> _Success, Action<bool> _Failed)
    {
        UIItemShop item = UITools.CreateObject<UIItemShop>(_Group, _ID);
        item.Create(_Rect, _Targets, _StartPage, _Success, _Failed);
        return item;
    }

    /// <summary>
    /// These setters only store the value; nothing is rebuilt until DoEnable calls CreateContent.
    /// </summary>
    public ShopClassType StartPage { set { m_StartPage = value; } }
    public PlayerInfo[] Targets { set { m_Targets = value; } }


    private string LastViewedGroupID { get { return PlayerPrefsController.GetString(string.Format(LAST_VIEWED_GROUP, m_StartPage, Account.instance.ID), string.Empty); } set { PlayerPrefsController.SetString(string.Format(LAST_VIEWED_GROUP, m_StartPage, Account.instance.ID), value); } }
    /// <summary>
    /// Stored as one comma-joined string; RemoveEmptyEntries turns an empty stored value into an
    /// empty list.
    /// </summary>
    private List<string> AllViewedGroups { get { return new List<string>(PlayerPrefsController.GetString(string.Format(ALL_VIEWED_GROUPS, m_StartPage, Account.instance.ID), string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)); } set { PlayerPrefsController.SetString(string.Format(ALL_VIEWED_GROUPS, m_StartPage, Account.instance.ID), string.Join(",", value.ToArray())); } }

    /// <summary>
    /// True only when the first target is an account; CreateContent shows sticky groups only in
    /// that case.
    /// </summary>
    private bool IsTargetAccount { get { return m_Targets != null && m_Targets.Length > 0 && this.m_Targets[0].IsAccount; } }

    /// <summary>
    /// The order matters: UpdateTitle creates m_Title, whose height sets where the group strip (180
    /// high) starts, and the 260-high items frame goes below both.
    /// </summary>
    public void Create(Rect _Rect, PlayerInfo[] _Targets, ShopClassType _StartPage, Action<Property> _Success, Action<bool> _Failed)
    {
        base.Create(_Rect);

        m_Targets = _Targets;
        m_Success = _Success;
        m_Failed = _Failed;
        m_StartPage = _StartPage;

        UpdateTitle(_StartPage);

        m_GroupsView = UIDraggable.Create(this, "group_view", new Rect(0, m_Title.RectInLCS.height, RectInLCS.width, UIItemShop.SHOP_GROUP_VIEW_HEIGHT), new Vector2(1f, 0f), false);
        m_GroupsView.EnableAttribute(UIAttributeClipping.ID, true);

        // m_ItemsView is assigned only inside this callback, and SelectGroup uses it when
        // CreateContent selects a group.
        UIUtils.CreateInnerFrame(this, new Rect(0, m_Title.RectInLCS.height + UIItemShop.SHOP_GROUP_VIEW_HEIGHT, RectInLCS.width, 260), delegate(Rect _Area)
        {
            m_ItemsView = UIDraggable.Create(this, "group_item", _Area, new Vector2(1f, 0f), false);
            m_ItemsView.EnableAttribute(UIAttributeClipping.ID, true);
        });

        CreateContent();
    }

    protected override void DoEnable()
    {
        base.DoEnable();

        // The null checks skip the rebuild until Create has made both strips.
        if (this.m_GroupsView.IsNotNULL() && this.m_ItemsView.IsNotNULL())
        {
            CreateContent();
        }

        // CreateContent has already started the coroutine, which built the first nine items before
        // its first yield; restarting from m_LoadedCounter continues after them instead of
        // rebuilding them.
        if (m_ActiveItem != null)
        {
            base.StopAllCoroutines();
            base.StartCoroutine(CreateItemsCoroutine(m_ActiveItem));
        }

        if (m_Title.IsNotNULL())
        {
            UpdateTitle(m_StartPage);
        }
    }

    /// <summary>
    /// Matching groups get compact slots from localIndex, so skipped groups leave no gaps: if only
    /// groups 0 and 2 match, they take slots 0 and 1.
    /// </summary>
    private void CreateContent()
    {
        Print.Log("Build shop view for: " + m_StartPage.ToString());

        foreach (GroupDescr group in m_GroupDescr)
        {
            group.Hide();
        }

        m_GroupsView.ResetMoves();

        // A group is shown when it is not hidden, belongs to this page, and is either not sticky
        // or the target is an account.
        for (int index = 0, localIndex = 0; index < ShopManager.instance.Groups.Count; ++index)
        {
            ShopClass group = ShopManager.instance.Groups[index];

            if (!group.IsHidden && m_StartPage == group.ClassType && (IsTargetAccount || !group.IsSticky))
            {
                BuildGroupView(group, localIndex++);
            }
        }

        m_GroupsView.Movable.ApplyBoundChildRectToSelf();

        SelectDefaultPage();
    }

    /// <summary>
    /// Chooses in three passes: the first visible group not yet in the viewed history, then the
    /// last viewed group if it is visible, then the first visible group. Example: history "a",
    /// visible a, b, c selects b and saves a, b, c; on the next open nothing is new, so b is chosen
    /// again as last viewed.
    /// </summary>
    private void SelectDefaultPage()
    {
        // Cleared so that SelectGroup never returns early here and always lays out the items
        // again.
        m_ActiveItem = null;

        if (m_GroupDescr.Count > 0)
        {
            List<string> allViewedGroups = this.AllViewedGroups;
            foreach (var group in m_GroupDescr)
            {
                if (!group.IsVisible)
                    continue;

                // Every new visible group is recorded, not just the one selected, so the list is
                // written back once after the loop.
                if (!allViewedGroups.Contains(group.ShopClass.ID))
                {
                    allViewedGroups.Add(group.ShopClass.ID);

                    if (m_ActiveItem == null)
                    {
                        this.SelectGroup(group.ShopClass.ID);
                    }
                }
            }
            this.AllViewedGroups = allViewedGroups;

            if (m_ActiveItem == null)
            {
                String lastViewedGroupID = this.LastViewedGroupID;
                foreach (var group in m_GroupDescr)
                {
                    if (!group.IsVisible)
                        continue;

                    if (group.ShopClass.ID == lastViewedGroupID)
                    {
                        this.SelectGroup(group.ShopClass.ID);
                        break;
                    }
                }
            }

            //  select first group by default
            if (m_ActiveItem == null)
            {
                foreach (var group in m_GroupDescr)
                {
                    if (!group.IsVisible)
                        continue;

                    if (m_ActiveItem == null)
                    {
                        this.SelectGroup(group.ShopClass.ID);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Saves the ID as last viewed even when it is already selected; then an unchanged selection
    /// returns without touching the items.
    /// </summary>
    private void SelectGroup(String _ID)
    {
        this.LastViewedGroupID = _ID;

        if (m_ActiveItem != null && m_ActiveItem.ShopClass.ID == _ID)
        {
            return;
        }

        // Highlights every descriptor, hidden ones too: only the matching group shows its active
        // view, the rest show their normal view.
        foreach (GroupDescr group in m_GroupDescr)
        {
            if (group.ShopClass.ID == _ID)
            {
                m_ActiveItem = group;
            }

            if (group.ActiveView.IsNotNULL())
            {
                group.ActiveView.gameObject.SetActive(group.ShopClass.ID == _ID);
            }

            if (group.NormalView.IsNotNULL())
            {
                group.NormalView.gameObject.SetActive(group.ShopClass.ID != _ID);
            }
        }

        // Hides all item views first; BuildItemView shows again those the new group needs, matched
        // by TypeID.
        foreach (ItemDescr item in m_ItemsDescr)
        {
            item.Hide();
        }

        m_ItemsView.ResetMoves();

        if (m_ActiveItem != null)
        {
            // Resetting the counter starts the layout at item 0, and StopAllCoroutines stops a
            // previous group's layout so two layouts never interleave.
            m_LoadedCounter = 0;
            StopAllCoroutines();
            StartCoroutine(CreateItemsCoroutine(m_ActiveItem));
        }
    }

    /// <summary>
    /// Items 0 to 8 are built at once; after each item from index 8 on, the drag bounds are
    /// refreshed and the loop waits 0.25 s. With 12 items, 9, 10 and 11 appear at 0.25 s steps. The
    /// counter rises before each wait, so a restart resumes after the last built item.
    /// </summary>
    private IEnumerator CreateItemsCoroutine(GroupDescr _GroupDescr)
    {
        for (int index = m_LoadedCounter; index < _GroupDescr.ShopClass.Items.Length; index++)
        {
            BuildItemView(_GroupDescr.ShopClass.Items[index], index);
            m_LoadedCounter++;

            if (index > 7)
            {
                m_ItemsView.Movable.ApplyBoundChildRectToSelf();

                yield return new WaitForSeconds(.25f);
                // Ends the coroutine if the component was destroyed during the wait.
                if (this.IsNULL())
                    yield break;
            }
        }

        m_ItemsView.Movable.ApplyBoundChildRectToSelf();
    }

    /// <summary>
    /// Reuses the first item view with the same TypeID, whichever group created it; otherwise
    /// builds a new one.
    /// </summary>
    private void BuildItemView(ShopItem _Item, Int32 _Index)
    {
        foreach (var item in m_ItemsDescr)
        {
            if (item.ItemView.IsNotNULL() && item.ShopItem.TypeID == _Item.TypeID)
            {
                item.Show(_Index);
                return;
            }
        }

        CreateItemView(_Item, _Index);
    }

    /// <summary>
    /// Adds the descriptor before building its views, and places the tile at the slot for _Index.
    /// </summary>
    private void CreateItemView(ShopItem _Item, Int32 _Index)
    {
        ItemDescr descr = new ItemDescr();
        descr.ShopItem = _Item;
        m_ItemsDescr.Add(descr);

        descr.ItemView = UINode.Create(m_ItemsView.Movable, string.Format("item_{0}", _Item.TypeID), ItemDescr.GetPositionAtIndex(_Index));
        UIWebImage.Create(descr.ItemView, "image", new Rect(23, 21, 92, 92), AtlasManager.instance.PrefetchStoreItemIcon(_Item.Icon), false, true);
        UIText.Create(descr.ItemView, "label", new Rect(0, 120, UIItemShop.SHOP_ITEM_VIEW_WIDTH, 50f), _Item.Name, UIRender.GetStyle("shop_item_name"));

        Rect buttonRect = new Rect(21, 173, 96, 61);

        // Height is 180 - 7 = 173, so the tap area ends where the buy button, placed at y 173,
        // begins.
        Rect tapAreaRc = new Rect(descr.ItemView.RectInLCS.x, descr.ItemView.RectInLCS.y, descr.ItemView.RectInLCS.width, UIItemShop.SHOP_GROUP_VIEW_HEIGHT - 7f);

        // Cost for a quantity of 1; the newline puts the price on a second button line, and an
        // empty cost leaves only the label.
        String buyButtonText = _Item.GetCost(1);
        if (!String.IsNullOrEmpty(buyButtonText))
        {
            buyButtonText = "\n" + buyButtonText;
        }

        // VIP items use the gold button style and all others the chips style; both buttons buy the
        // same item.
        UIButton.Create(descr.ItemView, "button_buy", buttonRect, true, true, false,
            Language.Get("SHOP_BUY_BUTTON") + buyButtonText,
            null,
            _Item.IsVIP ? UIRender.GetStyle("shop_item_buy_button_by_golds") : UIRender.GetStyle("shop_item_buy_button_by_chips"),
            delegate { this.BuyButtonClicked(_Item); });
        UIButton.Create(descr.ItemView, "tap_area", tapAreaRc, string.Empty, UIStyle.none, delegate { this.BuyButtonClicked(_Item); });
    }

    /// <summary>
    /// Items in a sticky group are always bought for the current account, whatever targets were
    /// given. The gift's TypeID is wrapped in a Property for the success callback, which is passed
    /// on as null when none was given. The group checked is the one selected now, not the group the
    /// view was created for.
    /// </summary>
    private void BuyButtonClicked(ShopItem _Item)
    {
        UIDialogBuy.Instantiate(null, _Item, this.m_ActiveItem.ShopClass.IsSticky ? new PlayerInfo[] { Account.instance.Info } : m_Targets, m_Success != null ? (Action<Gift>)(_Gift => m_Success(new Property(_Gift.TypeID))) : null, m_Failed);
    }

    /// <summary>
    /// Tile content is built in the UIResizableNode callback, which stores the sub-views back into
    /// groupDescr.
    /// </summary>
    private void CreateGroupView(ShopClass _Group, Int32 _Index)
    {
        GroupDescr groupDescr = new GroupDescr();
        groupDescr.ShopClass = _Group;
        m_GroupDescr.Add(groupDescr);

        groupDescr.GroupView = UIResizableNode.Create(m_GroupsView.Movable,
                                                        "ResizableNode",
                                                        GroupDescr.GetPositionAtIndex(_Index),
                                                        delegate(UINode _Node)
                                                        {
                                                            // Grows the node rect by 5 on left and right, 8 on
                                                            // top and 10 on bottom, so a 147 by 180 rect becomes
                                                            // 157 by 198.
                                                            RectOffset padding = new RectOffset(5, 5, 8, 10);
                                                            Rect groupRect = padding.Add(_Node.RectInLCS);

                                                            groupDescr.NormalView = UINode.Create(_Node, "normal", _Node.RectInLCS);
                                                            groupDescr.ActiveView = UINode.Create(_Node, "active", _Node.RectInLCS);

                                                            UIStyle leftStyle = UIRender.GetStyle("store_chips_item_frame_l");
                                                            UIStyle rightStyle = UIRender.GetStyle("store_chips_item_frame_r");

                                                            // Splits the frame into halves that meet at the
                                                            // middle minus half the right style's left border b.
                                                            // With width 157 and b = 20, the left half is 68.5
                                                            // wide and the right half starts at 68.5 and is 88.5
                                                            // wide, 157 in total.
                                                            Rect leftRect = new Rect(groupRect.x, groupRect.y, groupRect.width * 0.5f - rightStyle.Border.left * 0.5f, groupRect.height);
                                                            Rect rightRect = new Rect(groupRect.x + groupRect.width * 0.5f - rightStyle.Border.left * 0.5f, groupRect.y, (groupRect.width + rightStyle.Border.left) * 0.5f, groupRect.height);

                                                            Rect normalLeftRect = leftStyle.RemovePaddingFromRect(leftRect, UIStyleStateType.Normal);
                                                            Rect normalRightRect = rightStyle.RemovePaddingFromRect(rightRect, UIStyleStateType.Normal);
                                                            // Joins the two halves after their padding is
                                                            // removed, using the left half's height.
                                                            Rect normalRect = new Rect(normalLeftRect.x, normalLeftRect.y, normalLeftRect.width + normalRightRect.width, normalLeftRect.height);

                                                            UIImage.Create(groupDescr.NormalView, "back", normalRect, UIRender.GetStyle("store_chips_item_frame_back"));
                                                            UIStyle style = UIRender.GetStyle("store_chips_item_frame");
                                                            UIFrame.Create(groupDescr.NormalView, "frame", style.AddPaddingToRect(normalRect, UIStyleStateType.Normal), style);

                                                            UINode backPivot;
                                                            // The pivot node sits at normalRect's centre and the
                                                            // image is offset by half its size, so the turn
                                                            // below rotates it in place.
                                                            UIImage.Create(backPivot = UINode.Create(groupDescr.ActiveView, "back_pivot", new Rect(normalRect.center.x, normalRect.center.y, 0f, 0f)),
                                                                "back",
                                                                new Rect(-normalRect.width * 0.5f, -normalRect.height * 0.5f, normalRect.width, normalRect.height),
                                                                UIRender.GetStyle("store_chips_item_frame_back"));
                                                            // Rotates by the value of SHOP_GROUP_VIEW_HEIGHT,
                                                            // which is 180 degrees.
                                                            backPivot.transform.Rotate(0f, 0f, UIItemShop.SHOP_GROUP_VIEW_HEIGHT);
                                                            UIFrame.Create(groupDescr.ActiveView, "frame_l", leftRect, leftStyle);
                                                            UIFrame.Create(groupDescr.ActiveView, "frame_r", rightRect, rightStyle);

                                                            // Icon is 92 by 92, centred across the tile, with
                                                            // its top 76 - 46 = 30 below groupRect's top.
                                                            groupDescr.IconView = UIWebImage.Create(_Node, "image", new Rect(groupRect.x + (groupRect.width - 92f) / 2f, groupRect.y + 76f - 46f, 92f, 92f), AtlasManager.instance.PrefetchStoreGroupIcon(_Group.Icon), false, true, UIScaleMode.ScaleToFill, UIReflectType.None);
                                                            UIText.Create(_Node, "name", new Rect(normalRect.x, normalRect.y + 121, normalRect.width, 35f), _Group.Name, UIRender.GetStyle("shop_group_name"));

                                                            // An invisible button over the whole tile selects
                                                            // this group.
                                                            UIButton.Create(_Node, "btn", _Node.RectInLCS, string.Empty, UIStyle.none, delegate { this.SelectGroup(_Group.ID); });
                                                        });
    }

    /// <summary>
    /// Reuses the existing tile with the same group ID and moves it to the new slot; otherwise
    /// builds a new one.
    /// </summary>
    private void BuildGroupView(ShopClass _Group, Int32 _Index)
    {
        foreach (var group in m_GroupDescr)
        {
            if (group.GroupView.IsNotNULL() && group.ShopClass.ID == _Group.ID)
            {
                group.Show(_Group, _Index);
                return;
            }
        }

        CreateGroupView(_Group, _Index);
    }

    /// <summary>
    /// Sorts non-VIP items before VIP ones; a null item counts as equal to anything.
    /// </summary>
    private int CompareByVIP(ShopItem _first, ShopItem _second)
    {
        if (_first == null || _second == null)
        {
            return 0;
        }

        if (_first.IsVIP && !_second.IsVIP)
        {
            return 1;
        }
        else if (!_first.IsVIP && _second.IsVIP)
        {
            return -1;
        }

        return 0;
    }

    private void UpdateTitle(ShopClassType _StartPage)
    {
        // The Property page gets the property title; every other page type gets the gift title.
        String title = _StartPage == ShopClassType.Property ? Language.Get("SHOP_PROPERTY_PAGE") : Language.Get("SHOP_GIFT_PAGE");

        if (m_Title.IsNotNULL())
        {
            m_Title.Text = title;
        }
        else
        {
            UIStyle titleStyle = UIRender.GetStyle("dialog_title");
            // Height is the style's text height for the width inside the horizontal padding, plus
            // vertical padding; later calls only change the text, so this height stays from the
            // first title.
            var height = titleStyle.CalcHeight(title, RectInLCS.width - titleStyle.Padding.horizontal) + titleStyle.Padding.vertical;
            Rect titleRc = new Rect(0f, 0f, RectInLCS.width, height);

            m_Title = UIText.Create(this, "title", titleRc, title, titleStyle);
        }
    }
}
