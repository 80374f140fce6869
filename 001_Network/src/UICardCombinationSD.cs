/*
 * Gives combination cards a fixed size of 45 by 60, so the card row is 5 * 45 + 3 = 228 wide. The
 * create helper passes its last flag on as the background switch.
 */
using UnityEngine;

public class UICardCombinationSD : UICardCombination
{
    public const float CARD_HEIGHT = 60;
    public const float CARD_WIDTH = 45;


    protected override float CardHeight
    {
        get { return CARD_HEIGHT; }
    }

    protected override float CardWidth
    {
        get { return CARD_WIDTH; }
    }

    protected override float CardsWidth
    {
        get { return 5f * CardWidth + 3f; }
    }

    public static UICardCombinationSD Create(UINode _Group, Rect _Rect, UICardCombinations.PokerCombination _Combination, bool _EvenInList)
    {
        var node = UITools.CreateObject<UICardCombinationSD>(_Group, "UICardCombination");

        node.Create(_Rect, _Combination, _EvenInList);

        return node;
    }
}
