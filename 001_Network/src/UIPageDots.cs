/*
 * Draws one dot per page of a UIDraggable's movable content and highlights the dot whose page is
 * closest. Update polls the page count every frame and rebuilds the dots when it changes. The
 * draggable's OnUpdate event refreshes the highlight, and DoDestroy removes that subscription.
 */
using UnityEngine;

public class UIPageDots : UINode
{
    UIDraggable m_Draggable;

    /// <summary>
    /// Last seen page count. It lets the dots be rebuilt only when the count actually changes.
    /// </summary>
    int m_PagesQty = 0;
    /// <summary>
    /// Cached closest page. It lets the highlight update skip work when nothing moved.
    /// </summary>
    UINode m_Closest;

    public static UIPageDots Create(UINode _Group, string _ID, Rect _Rect, UIDraggable _Draggable)
    {
        UIPageDots result = UITools.CreateObject<UIPageDots>(_Group, _ID);
        result.Create(_Rect, _Draggable);
        return result;
    }

    private void Update()
    {
        UpdatePagesQuantity();
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();

        if(m_Draggable.IsNotNULL())
            m_Draggable.OnUpdate -= OnDraggableOffsetUpdated;
    }

    void OnDraggableOffsetUpdated(bool _Instant)
    {
        UpdatePageSelected();
    }

    public void Create(Rect _Rect, UIDraggable _Draggable)
    {
        Create(_Rect);

        m_Draggable = _Draggable;

        UpdatePagesQuantity();
        UpdatePageSelected();

        if (m_Draggable.IsNotNULL())
            m_Draggable.OnUpdate += OnDraggableOffsetUpdated;
    }

    void UpdatePagesQuantity()
    {
        if (m_Draggable.Movable.transform.childCount == m_PagesQty) return;

        m_PagesQty = m_Draggable.Movable.transform.childCount;

        // Reset so the UpdatePageSelected call below does not return early on a stale match.
        m_Closest = null;

        RemoveAllNodes();

        // A single page, or none, shows no dots.
        if (m_PagesQty > 1)
        {
            // Dots are 8 wide on a 16 pitch and centred. For 3 pages in a 100-wide rect at x 0,
            // the first dot is at (100 - 48) / 2 + 4 = 30, then 46 and 62.
            Rect pos = new Rect(RectInLCS.x + (RectInLCS.width - (m_PagesQty * 16)) / 2 + 4, RectInLCS.y + (RectInLCS.height - 8) / 2, 8, 8);

            for (int i = 0; i < m_PagesQty; i++)
            {
                UIImage.Create(this, "bonus_dot_" + i, pos, UIRender.GetStyle("page_dot"));
                pos.x += 16;
            }
        }

        UpdatePageSelected();
    }

    void UpdatePageSelected()
    {
        UINode closest = m_Draggable.GetClosestChild();

        if (closest.IsEqual(m_Closest)) return;

        m_Closest = closest;

        var children = m_Draggable.Movable.GetChilds();

        // -1 means no dot is active, for example when there is no closest child.
        int num = -1;

        if (m_Closest.IsNotNULL())
        {
            for (var i = 0; i < children.Count; ++i)
            {
                if (children[i].IsEqual(closest))
                {
                    num = i;
                    break;
                }
            }
        }

        // The dots are the only children this node creates, so each dot's index is compared
        // directly with the page index.
        var list = GetChilds();

        for (var i = 0; i < list.Count; ++i)
        {
            if (list[i] is UIImage)
            {
                var img = list[i] as UIImage;
                img.State = (i == num) ? UIStyleStateType.Active : UIStyleStateType.Normal;
            }
        }
    }
}
