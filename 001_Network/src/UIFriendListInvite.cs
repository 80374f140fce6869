/*
 * Shows a searchable, name-sorted list of friends that the user can tick for an invitation, with a
 * button that sends either the ticked friends or everyone. Create builds the list, which searches
 * through FindFriends over a private sorted copy and builds its rows through CreateView. Typing in
 * the search field feeds a lowercased query back into the list. SelectItem toggles a friend in
 * m_SelectedFriends, recomputes CanSelect against the optional limit and relabels the button, and
 * a change of CanSelect reruns the last search so rows pick up the new state. When a search
 * finishes, OnStartRequest switches between the list and a not-found message.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UIFriendListInvite : UINode,
    UIObjectsList.ISelector
{
    const float TITLE_HEIGHT = 53f;
    const float TITLE_BOTTOM_MARGIN = 24f;
    const float BUTTON_HEIGHT = 56f;
    const float BUTTON_WIDTH = 266f;
    const float BUTTON_TOP_MARGIN = 18f;
    const float SEARCH_WIDTH = 370f;
    const float HELP_MARGIN = 15.0f;
    const int TEXT_LIMIT = 100;

    UIObjectsList m_FriendsList;
    UIDraggable m_List;

    List<SocialFriend> m_SelectedFriends = new List<SocialFriend>();

    UIButton m_InviteButton;

    bool m_CanSelect = true;
    UINode m_LastFriendView;
    UINode m_Content;
    UINode m_NotFound;
    List<SocialFriend> m_Friends;

    /// <summary>
    /// Right inset of the invite button: 34 on HD builds and 50 otherwise. The help text width
    /// subtracts the same value, so the two sit side by side.
    /// </summary>
    float ButtonRightMargin
    {
        get { return AppConfig.IS_HD ? 34 : 50; }
    }
    /// <summary>
    /// Maximum number of friends that may be selected or invited at once; null means no limit.
    /// </summary>
    int? m_InviteLimit;

    bool CanSelect
    {
        get
        {
            return m_CanSelect;
        }
        set
        {
            // Only a real change triggers the search rerun, so assigning the same value again does
            // not rebuild the rows.
            if (value != m_CanSelect)
            {
                m_CanSelect = value;

                if (this.IsNotNULL(m_FriendsList))
                    m_FriendsList.SearchAgainUsingLastQuery(false);
            }
        }
    }

    static public UIFriendListInvite Create(
        UINode _Group,
        string _ID,
        Rect _Rect,
        List<SocialFriend> _Friends,
        Action<List<SocialFriend>> _Select,
        int? _InviteLimit
    )
    {
        UIFriendListInvite node = UITools.CreateObject<UIFriendListInvite>(_Group, _ID);
        node.Create(_Rect, _Friends, _Select, _InviteLimit);
        return node;
    }

    bool InviteAllEnabled
    {
        get
        {
            // True when there is no limit or the whole list fits within it. For example, a limit
            // of 5 with 8 friends gives false, so the send-all button is hidden.
            return m_InviteLimit == null || (m_InviteLimit != null && m_Friends.Count <= m_InviteLimit);
        }
    }

    public void SelectItem(UIObjectsListItem _View, object _Item)
    {
        SocialFriend friend = _Item as SocialFriend;
        // Remove succeeds only for a friend who is already selected, so tapping a selected row
        // unselects it even at the limit. A new friend is added only while CanSelect holds.
        if (m_SelectedFriends.Remove(friend))
        {
            if (this.IsNotNULL(_View))
                _View.Enabled = false;
        }
        else if (CanSelect)
        {
            if (this.IsNotNULL(_View))
                _View.Enabled = true;
            m_SelectedFriends.Add(friend);
        }

        // With a limit of 3, the third selection sets CanSelect to false, and further new picks
        // are ignored until one is removed.
        CanSelect = (m_InviteLimit == null || (m_InviteLimit != null && m_SelectedFriends.Count < m_InviteLimit));
        UpdateInviteButton();
    }

    public void DisplayView(UIObjectsListItem _View, object _Item)
    {
    }

    public void UpdateItems(System.Collections.ArrayList _Items, bool _Reset)
    {
    }

    void Create(Rect _Rect, List<SocialFriend> _Friends, Action<List<SocialFriend>> _Select, int? _inviteLimit)
    {
        base.Create(_Rect);

        // The copy keeps sorting and filtering from reordering the caller's list; a null input
        // gives an empty list.
        this.m_Friends = _Friends != null ? new List<SocialFriend>(_Friends) : new List<SocialFriend>();
        m_InviteLimit = _inviteLimit;
        m_Friends.Sort((f1, f2) => { return f1.Name.CompareTo(f2.Name); });

        UIText.Create(this, "title", new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width - SEARCH_WIDTH, TITLE_HEIGHT), Language.Get("FRIENDS_LIST_DIALOG_INVITE_TITLE"), UIRender.GetStyle("friends_invite_dialog_title_left"));

        m_Content = UINode.Create(this, "friends_without_app", RectInLCS);
        // The list fills the space between the title and the button. For example, a height of 500
        // leaves 500 - (53 + 24 + 56 + 18) = 349 before the frame padding is removed.
        Rect rc = new Rect(RectInLCS.x, RectInLCS.y + TITLE_HEIGHT + TITLE_BOTTOM_MARGIN, RectInLCS.width, RectInLCS.height - (TITLE_HEIGHT + TITLE_BOTTOM_MARGIN + BUTTON_HEIGHT + BUTTON_TOP_MARGIN));
        UIStyle style = UIRender.GetStyle("menu_inner_frame");
        Rect list_rect = style.Padding.Remove(rc);

        UIUtils.CreateInnerFrame(m_Content, list_rect, (_viewRect) =>
        {
            m_FriendsList = UIObjectsList.Create(m_Content, "list", _viewRect, FindFriends, CreateView, this, "table_cell_toggle", "friendlist_table_cell_empty", true);
        });

        // These lines dereference m_FriendsList, so they rely on the frame callback above having
        // already run and assigned it.
        m_FriendsList.OnStartRequest += OnStartRequest;
        m_FriendsList.EnableAttribute(UIAttributeClipping.ID, true);
        // Runs the initial search so the list is filled before any typing; its completion reaches
        // OnStartRequest.
        m_FriendsList.SearchAgainUsingLastQuery(true);

        UITextField searchTextField = UITextField.Create(
            this,
            "searchfield",
            new Rect(RectInLCS.width - SEARCH_WIDTH, RectInLCS.y, SEARCH_WIDTH, TITLE_HEIGHT),
            string.Empty,
            Language.Get("GENERAL_SEARCH"),
            UIRender.GetStyle("menu_search"),
            TEXT_LIMIT
        );
        searchTextField.TextChanged += FilterFriends;

        m_InviteButton = UIButton.Create(this, "invite", new Rect(RectInLCS.width - BUTTON_WIDTH - ButtonRightMargin, RectInLCS.height - BUTTON_HEIGHT, BUTTON_WIDTH, BUTTON_HEIGHT), true, false, false, Language.Get("FRIENDS_LIST_DIALOG_INVITE_SEND_ALL"), UIContentButton.ButtonType.PositiveRadial.ToStyle(), () =>
        {
            // With nothing selected, sends the caller's list in its given order, cut to the first
            // m_InviteLimit entries when a limit is set. Otherwise sends only the selected
            // friends.
            _Select(m_SelectedFriends.Count == 0 ? (m_InviteLimit == null ? _Friends : _Friends.Take((int)m_InviteLimit).ToList()) : m_SelectedFriends);
        }, UIButtonHoverModificator.AppearingEffect);

        UIUtils.CreateHelp(this, new Rect(RectInLCS.x, RectInLCS.height - BUTTON_HEIGHT, RectInLCS.width - BUTTON_WIDTH - HELP_MARGIN - ButtonRightMargin, BUTTON_HEIGHT), Language.Get("FRIENDS_LIST_DIALOG_INVITE_HELP"));

        UpdateInviteButton();
    }

    void FindFriends(string _Query, int _QueryID, bool _Reset, UIObjectsList.ResponseDelegate _Response)
    {
        ArrayList items = new ArrayList();
        // A blank or whitespace-only query shows every friend.
        bool filter = !(string.IsNullOrEmpty(_Query) || string.IsNullOrEmpty(_Query.Trim()));

        foreach (SocialFriend friend in m_Friends)
        {
            // Names are lowercased here and FilterFriends lowercases the query, so the substring
            // match ignores case.
            if (!filter || friend.Name.ToLower().Contains(_Query))
                items.Add(friend);
        }

        if (_Response != null)
            _Response(items, _QueryID, _Reset);
    }

    UIObjectsListItem CreateView(UINode _Group, string _Background, object _Item, int _Index)
    {
        SocialFriend friend = _Item as SocialFriend;
        // Each row gets its current selection state and a delegate that reads CanSelect later, so
        // rows rebuilt after a limit change see the new value.
        return UIFriendListInviteView.Create(_Group, "friend", new Rect(0, 0, _Group.RectInLCS.width, UIFriendListInviteView.Height), _Index, friend, m_SelectedFriends.Contains(friend), GetCanSelect);
    }

    bool GetCanSelect()
    {
        return CanSelect;
    }

    void FilterFriends(string _Filter)
    {
        m_FriendsList.SearchManual(_Filter.ToLower(), true);
    }

    void UpdateInviteButton()
    {
        // Returns early when the button has not been built yet.
        if (this.IsNULL(m_InviteButton))
            return;

        if (m_SelectedFriends.Count == 0)
        {
            // With no selection the button means send all. It is hidden when the friend count
            // exceeds the limit.
            if (InviteAllEnabled)
                m_InviteButton.Text = Language.Get("FRIENDS_LIST_DIALOG_INVITE_SEND_ALL");
            else
                m_InviteButton.gameObject.SetActive(false);
        }
        else
        {
            m_InviteButton.Text = Utility.StringFormat(Language.Get("FRIENDS_LIST_DIALOG_INVITE_SEND_SELECTED"), m_SelectedFriends.Count);
            // Reactivated here because the empty-selection branch may have hidden it.
            m_InviteButton.gameObject.SetActive(true);
        }
    }

    void OnStartRequest(bool _Start)
    {
        // False marks the end of a search, and only then is the result count checked.
        if (_Start == false)
        {
            if (m_FriendsList.Items == null || m_FriendsList.Items.Count == 0)
                CreateNotFoundScreen();
            else
            {
                m_FriendsList.gameObject.SetActive(true);
                if (this.IsNotNULL(m_NotFound))
                    m_NotFound.gameObject.SetActive(false);
            }
        }
    }

    void CreateNotFoundScreen()
    {
        if (this.IsNotNULL(m_FriendsList))
            m_FriendsList.gameObject.SetActive(false);

        // The message is built once and afterwards only shown or hidden.
        if (this.IsNULL(m_NotFound))
            m_NotFound = UIText.Create(m_Content, "message", m_Content.RectInLCS, Language.Get("FRIENDS_DIALOG_SEARCH_NOBODY_FOUND"), UIRender.GetStyle("dialog_message_centered"));
        else
            m_NotFound.gameObject.SetActive(true);
    }
}
