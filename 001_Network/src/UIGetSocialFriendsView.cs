/*
 * Stacks a vertical list with an empty spacer above a 240-high social friends node that receives
 * _Action. The spacer is 110 high on HD builds and 90 otherwise.
 */
using UnityEngine;
using System;

public class UIGetSocialFriendsView :
UILinkedList
{
    public static UIGetSocialFriendsView Create(UINode _Group, string _ID, Rect _Rect, Action _Action)
    {
        UIGetSocialFriendsView node = UITools.CreateObject<UIGetSocialFriendsView>(_Group, _ID);
        node.Create(_Rect, _Action);
        return node;
    }

    public void Create(Rect _Rect, Action _Action)
    {
        Create(_Rect, Direction.Vertical);

        UINode.Create(this, "null", new Rect(0, 0, 0, AppConfig.IS_HD ? 110 : 90));
        UIGetSocialFriendsNode.Create(this, "content", new Rect(0, 0, RectInLCS.width, 240), _Action);
    }
}
