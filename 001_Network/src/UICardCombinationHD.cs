/*
 * Sizes combination cards from the node's height, with width 0.75 times the height; for a height
 * of 80, cards are 60 wide and the card row is 5 * 60 + 3 = 303. The create helper passes its last
 * flag on as the background switch.
 */
using UnityEngine;


public class UICardCombinationHD : UICardCombination
{

    protected override float CardHeight
    {
        get { return RectInLCS.height; }
    }

    protected override float CardWidth
    {
        get { return RectInLCS.height * 0.75f; }
    }

    protected override float CardsWidth
    {
        get { return 5f * CardWidth + 3f; }
    }

    public static UICardCombinationHD Create(UINode _Group, Rect _Rect, UICardCombinations.PokerCombination _Combination, bool _EvenInList)
    {
        var node = UITools.CreateObject<UICardCombinationHD>(_Group, "UICardCombination");

        node.Create(_Rect, _Combination, _EvenInList);

        return node;
    }
}
