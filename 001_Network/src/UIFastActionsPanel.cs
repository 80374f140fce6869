/*
 * Pops up the quick emoji and chips panel at a touch point and closes it on the next touch
 * release. Create builds a pivot node that carries a color attribute and a UIFastButtonsPanel
 * under it, then starts hidden. Show activates the node, takes the hot control and moves the pivot
 * to the touch point, then fades and scales it in.
 */
using System.Collections;

using UnityEngine;



public class UIFastActionsPanel : UINode
{
  private UINode m_AnimatePivot = null;

  public static UIFastActionsPanel Create(UINode _Group, string _ID, Rect _Rect, Table _Table, Vector2 _Offset)
  {
    UIFastActionsPanel ret = UITools.CreateObject<UIFastActionsPanel>(_Group, _ID);
    ret.Create(_Rect, _Table, _Offset);
    return ret;
  }

  public override UIEventType SupportEvents
  {
    get
    {
      // TouchUp is added so OnProcessEvent can close the panel when any touch is released.
      return base.SupportEvents | UIEventType.TouchUp | UIEventType.TouchMove;
    }
  }
  
  private Table Table
  {
    get;
    set;
  }

  public override void OnProcessEvent(UIEvent _Event)
  {
    base.OnProcessEvent(_Event);
    switch (_Event.Type)
    {
      case UIEventType.TouchUp:
        {
          // The hot control is cleared only if this panel still holds it, so another control's
          // claim is left alone.
          if (UIRender.HotControl == UniqueID)
          {
            UIRender.HotControl = 0;
          }
          Hide();
        }
        break;
    }
  }
  
  public void Show(Vector2 _Position)
  {
    gameObject.SetActive(true);
    InvalidateSupportEvents();
    UIRender.HotControl = UniqueID;

    // The screen position is turned into local space so the pivot, and the buttons hung from it,
    // appear where the user touched.
    m_AnimatePivot.Offset = gameObject.transform.InverseTransformPoint(_Position);

    ShowAnimate();
  }
  
  public void Hide()
  {
    gameObject.SetActive(false);
    InvalidateSupportEvents();
  }
  
  private void Create(Rect _Rect, Table _Table, Vector2 _Offset)
  {
    Create(_Rect);
    
    Table = _Table;

    m_AnimatePivot = UINode.Create(this, "pivot", RectInLCS);
    m_AnimatePivot.EnableAttribute(UIAttributeColor.ID);

    System.Action onChipsBuyIn = delegate
    {
      Table.ShowDialogChipsBuyInGame(null, null);
    };

    var buttons = UIFastButtonsPanel.Create(m_AnimatePivot, "buttons", _Offset, delegate(string _Text)
    {
      // The table ID is read when the message is sent, not when the panel is built.
      var message = new Network.Packets.ChatAdd(Table.Session.Table.ID, _Text, null, Print.LogError);
      GameClient.instance.Send(message);
    }, 
    Table.IsNotNULL() && !Table.Session.Tournament ? onChipsBuyIn : null);

    if (AppConfig.IS_HD)
    {
      buttons.transform.localScale = new Vector3(0.43f, 0.43f, 1.0f);
    }

    Hide();
  }

  private void ShowAnimate()
  {
    StartCoroutine(AnimateShow(m_AnimatePivot));
  }

  private IEnumerator AnimateShow(UINode _Node)
  {
    var color = m_AnimatePivot.GetAttribute(UIAttributeColor.ID) as UIAttributeColor;
    // Fades alpha from 0 to 1 over 0.3 s. This runs alongside the scale steps rather than being
    // awaited.
    _Node.StartCoroutine(Coroutines.AttributeColorLerp(color, new Color(1.0f, 1.0f, 1.0f, 0.0f), new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.3f));
    yield return _Node.StartCoroutine(Coroutines.ScaleLerp(_Node.transform, new Vector2(0.1f, 0.1f), new Vector2(1.05f, 1.05f), 0.10666666f));
    // Stops if the node was destroyed during the quick 0.1 to 1.05 overshoot.
    if (_Node.IsNULL())
    {
      yield break;
    }
    yield return _Node.StartCoroutine(Coroutines.ScaleEaseOutElastic(_Node.transform, new Vector2(1.05f, 1.05f), new Vector2(1.0f, 1.0f), 0.3f));
  }
}
