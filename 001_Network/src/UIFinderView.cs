/*
 * Abstract node that keeps the objects list passed to Create for subclasses.
 */
using UnityEngine;

public abstract class UIFinderView : UINode
{
  protected UIObjectsList m_List;

  protected virtual void Create(Rect _Rect, UIObjectsList _List)
  {
    Create(_Rect);

    m_List = _List;
  }
}
