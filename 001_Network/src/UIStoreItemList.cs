/*
 * Provides a horizontal draggable strip of pages. Populate rebuilds all items under Movable in one
 * row, with a shared gap chosen so the item at the right edge shows only partly. SelectItem
 * scrolls to a page by index, using m_Pages, which keeps the created nodes in index order.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIStoreItemList : UIDraggable
{
    private const int ITEM_DEFAULT_OFFSET = 5;

    private List<UINode> m_Pages = new List<UINode>();


    public static UIStoreItemList Create(UINode _Group, string _ID, Rect _Rect)
    {
        UIStoreItemList result = UITools.CreateObject<UIStoreItemList>(_Group, _ID);
        result.Create(_Rect);
        return result;
    }
    
    public void Populate(int _Size, Func<int, float> _GetWidth, Func<int, float> _GetHeight, Action<UINode, int> _CreateItem)
    {
        Movable.RemoveAllNodes();
        m_Pages.Clear();


        var offset = ITEM_DEFAULT_OFFSET;
        var width = 0.0f;
        
        for (var i = 0; i < _Size; i++)
        {
            var itemWidth = _GetWidth(i);
            width += itemWidth;
            
            // dif is how far the items so far overrun the view, counting at least 1 per gap. If
            // everything fits, the gap shrinks only when the leftover per gap is under the default
            // 5. At the first item that overruns, the gap is set so an edge item is cut. An
            // overrun up to a quarter of the item leaves it 75% visible, up to three quarters
            // leaves it 25% visible, and more leaves the previous item 75% visible. Example: view
            // 500 and items 120 give dif 104 > 90 at item 4, so the gap is floor(50 / 3) = 16 and
            // item 3 ends at 528.
            var dif = width + 1.0f * i - RectInLCS.width;
            if (dif < 0)
            {
                // Last item
                if (i == _Size - 1)
                {
                    var loffset = Mathf.FloorToInt((RectInLCS.width - width) / i);
                    if (loffset < ITEM_DEFAULT_OFFSET)
                    {
                        offset = loffset;
                    }
                }
            }
            else
            {
                if (dif > itemWidth * 0.75f) 
                {
                    // With fewer than two items before the cut there is no gap to share out, so the default gap stays.
                    if (i < 2) break;
                    offset = Mathf.FloorToInt((RectInLCS.width + itemWidth + 0.25f * _GetWidth(i - 1) - width) / (i - 1));
                    break;
                }
                
                if (dif > itemWidth * 0.25f) 
                {
                    offset = Mathf.FloorToInt((RectInLCS.width + 0.75f * itemWidth - width) / (i));
                    break; 
                }
                
                offset = Mathf.FloorToInt((RectInLCS.width + 0.25f * itemWidth - width) / (i));
                break;
            }
        }


        var startOffset = 0.0f;
        for (var i = 0; i < _Size; i++)
        {
            m_Pages.Add(CreateItem(_CreateItem, i, offset, startOffset, _GetWidth(i), _GetHeight(i)));
            startOffset += _GetWidth(i) + offset;
        }
        
        Movable.ApplyBoundChildRectToSelf();
    }
    
    public void SelectItem(int _Index, bool _Instant)
    {
        // Indices outside the created pages are ignored.
        if (_Index >= 0 && _Index < m_Pages.Count) MoveTo(m_Pages[_Index], _Instant);
    }
    

    private void Create(Rect _Rect)
    {
        // Dragging is limited to the x axis.
        base.Create(_Rect, new Vector2(1, 0), false);
    }

    private UINode CreateItem(Action<UINode, int> _CreateItem, int _Index, int _Offset, float _StartOffset, float _Width, float _Height)
    {
        var res = UINode.Create(Movable, "page_" + _Index, new Rect(_StartOffset, 0, _Width, _Height), false);
        _CreateItem(res, _Index);
        return res;
    }
}
