/*
 * Keeps at most one chat dialog per table in a static map keyed by the table session's ID.
 * Instantiate reuses a live entry, drops a destroyed one, or creates a new dialog that removes
 * itself from the map when its node is removed. Enable registers the dialog with DialogManager and
 * shows the chat. Disable unregisters it, deactivates it and raises ChatClosed. Disable runs after
 * a message is sent, or when the multiview changes to a slot other than this table's.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Network;
using Network.Packets;


[AddComponentMenu("UI/Dialogs/Chat")]
public class UIDialogChat : UIDialog
{
  private static Dictionary<ulong, UIDialogChat> m_Instances = new Dictionary<ulong, UIDialogChat>();

  public event Action ChatClosed;
  public event Action ChatOpened;

  private Table m_Table;
  private UIChat m_Chat;

  public static UIDialogChat Instantiate(Table _Table, Rect _ChatRect, string _TextDefault = null, bool _IsOnlyInitializing = false, bool _IsDark = false, bool _SmallButton = false)
  {
    ulong TableID = _Table.Session.Table.ID;
    UIDialogChat Chat;
    if (m_Instances.TryGetValue(TableID, out Chat))
    {
      // A stored entry can be a destroyed object; it is dropped so that a fresh dialog is built
      // below.
      if (Chat.IsNULL())
      {
        m_Instances.Remove(TableID);
      }
      else
      {
        // With _IsOnlyInitializing, an existing chat is returned as it is, without being shown.
        if (!_IsOnlyInitializing)
        {
          Chat.Enable(_TextDefault);
        }

        return Chat;
      }
    }

    UIDialogChat Dialog = UINodeObserver.Create<UIDialogChat>(_Table, "Chat");
    Dialog.OnRemove += (UINode _Node) =>
    {
      m_Instances.Remove(TableID);
    };
    Dialog.Create(_ChatRect, _Table, _IsDark, _SmallButton);

    if (_IsOnlyInitializing)
    {
      Dialog.Disable();
    }
    else
    {
      Dialog.Enable(_TextDefault);
    }

    m_Instances.Add(TableID, Dialog);

    return Dialog;
  }

  public UIChat Chat
  {
    get { return m_Chat; }
  }

  public void Create(UnityEngine.Rect _Rect, Table _Table, bool _IsDark, bool _SmallButton)
  {
    base.Create(_Rect);

    m_Table = _Table;

    // After a message is sent the chat disables itself, but only while it is active.
    m_Chat = UIChat.Create(this, "chat_content", RectInLCS, _Table, 0.0f, null, null, (_MessageSend) => { if (IsActiveSelf) Disable(); }, _IsDark, _SmallButton);
  }

  public void SetText(string _Text)
  {
    if (m_Chat.IsNotNULL())
    {
      m_Chat.SetText(_Text);
    }
  }

  public override UIEventType SupportEvents
  {
    get { return base.SupportEvents | UIEventType.Input | UIEventType.TwoFingerTap | UIEventType.TwoFingerSwipe | UIEventType.Scroll; }
  }

  public override void OnProcessEvent(UIEvent _Event)
  {
    base.OnProcessEvent(_Event);

    // These are the same four event types added in SupportEvents; they are consumed here after
    // base handling.
    if (_Event.Type == UIEventType.Input ||
      _Event.Type == UIEventType.TwoFingerTap ||
      _Event.Type == UIEventType.TwoFingerSwipe ||
      _Event.Type == UIEventType.Scroll)
    {
      UseEvent(_Event);
    }
  }

  protected override void DoAwake()
  {
    base.DoAwake();

    UIRender.RegisterGroup(this, UICamera.viewPort, UIPriority.Chat);
    
    MultiviewManager.instance.OnMultiviewChanged += OnMultiviewChanged;
  }

  protected override void DoDestroy()
  {
    base.DoDestroy();

    UIRender.UnregisterGroup(this);

    // The manager instance can be null during destruction, so unsubscribing is skipped in that
    // case.
    if (MultiviewManager.instance.IsNotNULL())
      MultiviewManager.instance.OnMultiviewChanged -= OnMultiviewChanged;
  }

  public override string ID
  {
    get { return "Chat"; }
  }

  /// <summary>
  /// ChatClosed fires at once, while the object stays active for another 0.2 seconds until the
  /// coroutine deactivates it.
  /// </summary>
  public override void Hide()
  {
    StartCoroutine(Hide(0.2f));

    if (ChatClosed != null)
      ChatClosed();
  }

  public override void Show()
  {
    if (this.IsNotNULL())
    {
      gameObject.SetActive(true);
    }
    
    if (m_Chat.IsNotNULL())
      m_Chat.BeginChating();

    if (ChatOpened != null)
      ChatOpened();
  }

  private void Enable(string _TextDefault)
  {
    if (this.IsNULL())
    {
      Print.LogError("Can't enable, this is null");
      return;
    }

    DialogManager.instance.Add(this);

    SetText(_TextDefault);

    Show();
  }

  private void Disable()
  {
    if (this.IsNULL())
    {
      Print.LogError("Can't disable, this is null");
      return;
    }

    if (DialogManager.instance != null)
    {
      DialogManager.instance.Remove(this);
    }

    gameObject.SetActive(false);

    if (ChatClosed != null)
      ChatClosed();
  }

  private IEnumerator Hide(float _delay)
  {
    yield return new WaitForSeconds(_delay);

    // Checked because the dialog can be destroyed during the wait.
    if (this.IsNotNULL())
    {
      gameObject.SetActive(false);
    }
  }

  private void OnMultiviewChanged(MultiviewSlot _Slot)
  {
    // Disables the chat when the changed slot is not the one this table occupies; nothing happens
    // when there is no table.
    if (m_Table.IsNotNULL() && m_Table.Slot != _Slot)
      Disable();
  }
}
