/*
 * Lays out one list row that holds up to two friend invite cells side by side and forwards status
 * refreshes to them. Each cell spans from its edge to the row centre minus a 1-unit gap. For
 * example, a row starting at x 0 with width 600 gives cells 299 wide, with the second starting at
 * 301. A null friend leaves its half empty.
 */
using UnityEngine;
using System;

public class UIFriendsPairInviteItem : UIObjectsListItem
{
    UIFriendInviteItem m_Item1;
    UIFriendInviteItem m_Item2;

    static public UIFriendsPairInviteItem Create(UINode _Group, string _ID, Rect _Rect, SocialFriend _Friend1, SocialFriend _Friend2, int _Index, Action<SocialFriend> _OnFriendSelected, Action<SocialFriend> _OnFriendDeselected)
    {
        UIFriendsPairInviteItem node = UITools.CreateObject<UIFriendsPairInviteItem>(_Group, _ID);
        node.Create(_Rect, _Friend1, _Friend2, _Index, _OnFriendSelected, _OnFriendDeselected);
        return node;
    }

    public void Create(Rect _Rect, SocialFriend _Friend1, SocialFriend _Friend2, int _Index, Action<SocialFriend> _OnFriendSelected, Action<SocialFriend> _OnFriendDeselected)
    {
        base.Create(_Rect);

        float margin = 1.0f;
        float width1 = RectInLCS.center.x - margin;

        if (_Friend1 != null)
            m_Item1 = UIFriendInviteItem.Create(this, "friend1", new Rect(0, 0, width1, RectInLCS.height), _Friend1, _Index, _OnFriendSelected, _OnFriendDeselected);

        if (_Friend2 != null)
            m_Item2 = UIFriendInviteItem.Create(this, "friend2", new Rect(RectInLCS.center.x + margin, 0, width1, RectInLCS.height), _Friend2, _Index, _OnFriendSelected, _OnFriendDeselected);
    }

    /// <summary>
    /// Skips any cell that was never created because its friend was null.
    /// </summary>
    public void UpdateFriendsStatus()
    {
        if (this.IsNotNULL(m_Item1))
            m_Item1.UpdateFriendStatus();
        if (this.IsNotNULL(m_Item2))
            m_Item2.UpdateFriendStatus();
    }
}
