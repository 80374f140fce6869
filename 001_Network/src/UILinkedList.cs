/*
 * Stacks its active children one after another along one axis and fits its own bounds to them.
 * LinkChild subscribes each child's size changes to CommitChanges. CommitChanges reruns
 * SortByOrder, then calls ApplyBoundChildRectToSelf.
 */
using System.Collections.Generic;
using UnityEngine;

public class UILinkedList : UINode
{
    #region Enums
    public enum Direction
    {
        Horizontal,
        Vertical
    }
    #endregion Enums

    #region variables
    private Direction m_Direction;
    #endregion variables
  

    #region metods
    public static UILinkedList Create(UINode _Group, string _ID, Rect _Rect, Direction _Direction)
    {
        UILinkedList temp = UITools.CreateObject<UILinkedList>(_Group, _ID);
        temp.Create(_Rect, _Direction);
        return temp;
    }

    public void Create(Rect _Rect, Direction _Direction)
    {
        Create(_Rect);
        m_Direction = _Direction;
        OptimizeStrategy = UIOptimizeStrategy.Parallel;
    }

    /// <summary>
    /// Only the axis position changes, and the other coordinate is kept. Inactive children are
    /// skipped, as are zero-height ones in vertical mode, while horizontal mode accepts zero width.
    /// Example (horizontal, widths 50, 30 inactive, 70): positions 0 and 50, with the offset ending
    /// at 120.
    /// </summary>
    public void SortByOrder()
    {
        float offset = 0;
        List<UINode> childs = GetChilds();
        foreach (var attr in childs)
        {
            if (!attr.IsActiveSelf)
            {
                continue;
            }
            Rect offsetAttributeRect = attr.Rect;
            switch (m_Direction)
            {
                case Direction.Horizontal:
                    if(offsetAttributeRect.width >= 0)
                    {
                        offsetAttributeRect.x = offset;
                        attr.Rect = offsetAttributeRect;
                        offset += offsetAttributeRect.width;
                    }
                    break;
                case Direction.Vertical:
                    if(offsetAttributeRect.height > 0)
                    {
                        offsetAttributeRect.y = offset;
                        attr.Rect = offsetAttributeRect;
                        offset += offsetAttributeRect.height;
                    }
                    break;
            }
        }
    }
    #endregion metods

   

    public override void LinkChild(UINode _Child)
    {
        base.LinkChild(_Child);
        // The list then reflows whenever this child changes size; each call adds the handler
        // again.
        _Child.OnChangeSize += CommitChanges;
    }

    public void CommitChanges()
    {
        SortByOrder();
        switch (m_Direction)
        {
            // For horizontal, the x seeds are float.MaxValue and float.MinValue and the y seeds
            // are the list's own yMin and yMax; vertical swaps the axes.
            case Direction.Horizontal:
                ApplyBoundChildRectToSelf(new Vector2(float.MaxValue, RectInLCS.yMin), new Vector2(float.MinValue, RectInLCS.yMax));
                break;
            case Direction.Vertical:
                ApplyBoundChildRectToSelf(new Vector2(RectInLCS.xMin, float.MaxValue), new Vector2(RectInLCS.xMax, float.MinValue));
                break;
        }
    }
}
