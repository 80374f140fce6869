/*
 * Shows a table's chat as a clipped, draggable message list above a message text field, drawn over
 * either a dark image or a black screen. Create subscribes AddChatEntity to the table's
 * ChatHistoryUpdated, so each new entry is appended at the bottom of the list. RebuildAllMessages
 * moves every shown node back onto m_History. DisplayChatEntity then lays those nodes out again,
 * newest first, stacking each one above the last; it runs right away and again on every drag
 * update. m_NumLines caps both paths. Keyboard changes shrink the text field's allowed area and
 * then the message area, and DoDestroy detaches the handlers that Create attached.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIChat : UINode
{
    /// <summary>
    /// Both AddChatEntity and DisplayChatEntity test the count before incrementing it. The cap
    /// therefore trips when the 42nd entity is placed, because its old count of 41 is greater than
    /// 40.
    /// </summary>
    const int MAXIMUM_VISIBLE_LINES = 40;

    Table m_Table;
    UIDraggable m_Messages;
    UIMessageTextField m_TextField;
    UIChatNode m_ChatEntity;
    UINode m_BlackScreen;

    float m_Margin;

    Action<bool> m_CloseAction;
    Action<Rect> m_KbRectChanged;
    Func<bool> m_KeyboardReactionResolver;

    /// <summary>
    /// Nodes waiting for DisplayChatEntity to lay them out. The newest is on top, because
    /// RebuildAllMessages pushes them oldest first.
    /// </summary>
    Stack<UIChatNode> m_History = new Stack<UIChatNode>();
    /// <summary>
    /// Laid-out nodes in top-to-bottom order: AddChatEntity appends to the end and
    /// DisplayChatEntity prepends to the front.
    /// </summary>
    LinkedList<UIChatNode> m_Entities = new LinkedList<UIChatNode>();

    int m_NumLines;

    public static UIChat Create(UINode _Group,
                                String _ID,
                                Rect _Rect,
                                Table _Table,
                                float _Margin,
                                Action<Rect> _KbRectChanged,
                                Func<bool> _KeyboardReactionResolver,
                                Action<bool> _CloseAction,
                                bool _DarkStyle,
                                bool _SmallButton)
    {
        UIChat res = UITools.CreateObject<UIChat>(_Group, _ID);
        res.Create(_Rect, _Table, _Margin, _KbRectChanged, _KeyboardReactionResolver, _CloseAction, _DarkStyle, _SmallButton);
        return res;
    }

    /// <summary>
    /// Gives an empty string, never null, when the text field is missing.
    /// </summary>
    public String Text { get { return m_TextField.IsNotNULL() ? m_TextField.Text : string.Empty; } }

    public UIMessageTextField TextField { get { return m_TextField; } }

    public void Create(Rect _Rect,
                       Table _Table,
                       float _Margin,
                       Action<Rect> _KbRectChanged,
                       Func<bool> _KeyboardReactionResolver,
                       Action<bool> _CloseAction,
                       bool _DarkStyle,
                       bool _SmallButton)
    {
        this.Create(_Rect);

        m_Table = _Table;
        m_Margin = _Margin;
        m_KbRectChanged = _KbRectChanged;
        m_CloseAction = _CloseAction;
        m_KeyboardReactionResolver = _KeyboardReactionResolver;
        // Stays subscribed until DoDestroy removes it.
        m_Table.ChatHistoryUpdated += this.AddChatEntity;

        m_BlackScreen = _DarkStyle
                      ? UIImage.Create(this, "background", RectInLCS, UIRender.GetStyle("game_char_background_hd"), false) as UINode
                      : UIBlackScreen.Create(this, "screen", RectInLCS);

        // The close button covers the whole chat rect and has no style; clicking it passes false
        // to the close action.
        if (m_CloseAction != null)
        {
            UIButton.Create(this, "button_close", RectInLCS, String.Empty, UIStyle.none, () => { m_CloseAction(false); });
        }

        m_TextField = UIMessageTextField.Create(this, "text_field", RectInLCS, string.Empty, _SmallButton ? 100 : 118, "messages_send_button", this.SendChatMessage, _DarkStyle);
        m_TextField.OnChangeSize += UpdateInputFieldView;
        m_TextField.KeyboardRectChanged += this.UpdateChatArea;
        m_TextField.ChangesReverted += this.OnRevertChanges;
        // Without a session table there is no table ID for SendChatMessage to use, so the field
        // ignores input events.
        m_TextField.IgnoreEvents = m_Table.Session.Table == null;


        // The list spans the full width and fills the height left after the text field and a
        // margin above and below.
        m_Messages = UIDraggable.Create(this,
            "messages",
            new Rect(RectInLCS.x, RectInLCS.y + m_Margin, RectInLCS.width, (RectInLCS.height - m_TextField.RectInLCS.height - m_Margin * 2)),
            new Vector2(0f, 1f), false);
        m_Messages.OnUpdate += DisplayChatEntity;
        m_Messages.EnableAttribute(UIAttributeClipping.ID, true);
        // Content starts with zero height at the view's bottom edge. DisplayChatEntity grows it
        // upward and AddChatEntity grows it downward.
        m_Messages.Movable.Rect = new Rect(0, m_Messages.RectInLCS.yMax, RectInLCS.width, 0);
        DisplayChatEntity(true);

        // When the content top lies below the view top, the offset is lowered by the gap. For
        // example, a content yMin of 300 and a view yMin of 50 subtract 250 from offset.y.
        if (m_Messages.Movable.Rect.yMin > m_Messages.RectInLCS.yMin)
        {
            var moverOffset = m_Messages.Movable.Offset;
            moverOffset.y -= (m_Messages.Movable.Rect.yMin - m_Messages.RectInLCS.yMin);
            m_Messages.Movable.Offset = moverOffset;
        }

        BecomeFocusController();
    }

    public void BeginChating()
    {
        if (m_TextField.IsNotNULL())
        {
            m_TextField.BeginEditing();
        }
    }

    public void SetText(string _Text)
    {
        if (_Text == null)
        {
            return;
        }

        if (m_TextField.IsNotNULL())
        {
            m_TextField.Text = _Text;
        }
    }

    /// <summary>
    /// Pushing m_Entities front to back leaves the newest node on top of the stack, so
    /// DisplayChatEntity re-adds the nodes from the bottom upward. Each node is hidden until it is
    /// placed again.
    /// </summary>
    public void RebuildAllMessages()
    {
        if (m_Messages.IsNULL())
            return;

        foreach (UIChatNode entity in m_Entities)
        {
            m_History.Push(entity);
            entity.gameObject.SetActive(false);
        }

        m_Entities.Clear();
        m_NumLines = 0;
        m_ChatEntity = null;

        // The update handler is detached while moves and the content rect are reset. This way any
        // update raised during the reset cannot call DisplayChatEntity before the content is back
        // to zero height.
        m_Messages.OnUpdate -= DisplayChatEntity;
        m_Messages.ResetMoves();
        m_Messages.Movable.Rect = new Rect(0, m_Messages.RectInLCS.yMax, RectInLCS.width, 0);
        m_Messages.OnUpdate += DisplayChatEntity;
        DisplayChatEntity(true);

        if (m_Messages.Movable.Rect.yMin > m_Messages.RectInLCS.yMin)
        {
            var moverOffset = m_Messages.Movable.Offset;
            moverOffset.y -= (m_Messages.Movable.Rect.yMin - m_Messages.RectInLCS.yMin);
            m_Messages.Movable.Offset = moverOffset;
        }
    }

    public void ChangeCheckFocus(bool _Check)
    {
        m_TextField.ChangeCheckFocus(_Check);
    }

    protected override void UpdateSizes(Rect _Prev, Rect _New)
    {
        base.UpdateSizes(_Prev, _New);

        if (m_TextField.IsNotNULL())
        {
            // Returns MaxArea to the full chat rect; UpdateChatArea trims it again when the
            // keyboard appears.
            m_TextField.MaxArea = RectInLCS;
        }

        if (m_BlackScreen.IsNotNULL())
        {
            m_BlackScreen.Rect = RectInLCS;
        }
    }

    protected override void DoEnable()
    {
        base.DoEnable();

        if (m_Messages.IsNotNULL() == true)
        {
            // Jumps straight to the newest message whenever the chat is enabled.
            m_Messages.MoveToEnd(true);
        }
    }

    protected override void DoDestroy()
    {
        if (m_Table.IsNotNULL())
        {
            m_Table.ChatHistoryUpdated -= this.AddChatEntity;
        }
        if (m_TextField.IsNotNULL())
        {
            m_TextField.OnChangeSize -= UpdateInputFieldView;
            m_TextField.KeyboardRectChanged -= this.UpdateChatArea;
            m_TextField.ChangesReverted -= this.OnRevertChanges;
        }

        base.DoDestroy();
    }

    /// <summary>
    /// Fills the view upward from the bottom. While no node is placed yet, or the topmost placed
    /// node is still visible, it pops the next history node, activates it, rebuilds it for the
    /// content width, puts it just above the content top and extends the content by its height.
    /// Null entries are skipped. Because drags call it through OnUpdate, scrolling up pulls in
    /// older nodes as needed.
    /// </summary>
    void DisplayChatEntity(bool _Instant)
    {
        while ((m_ChatEntity.IsNULL() || m_Messages.IsVisible(m_ChatEntity)) && m_History.Count > 0)
        {
            UIChatNode entity = m_History.Pop();

            if (entity.IsNULL())
                continue;

            m_ChatEntity = entity;
            m_ChatEntity.gameObject.SetActive(true);
            m_Entities.AddFirst(m_ChatEntity);

            Rect rect = m_Messages.Movable.RectInLCS;
            Rect entityRect = m_ChatEntity.Rebuild(rect.width);

            // Example: with a content yMin of 200 and an entity 50 high, the node goes at y 150
            // and the content becomes 150..yMax.
            m_ChatEntity.Rect = new Rect(0, rect.yMin - entityRect.height, entityRect.width, entityRect.height);
            m_Messages.Movable.RectInLCS = Rect.MinMaxRect(rect.xMin, rect.yMin - entityRect.height, rect.xMax, rect.yMax);

            if (m_NumLines++ > MAXIMUM_VISIBLE_LINES)
            {
                // Past the cap, the remaining older nodes are dropped from history and are not
                // shown.
                m_History.Clear();
            }
        }
    }

    void OnRevertChanges(string _Text)
    {
        if (m_CloseAction != null)
        {
            m_CloseAction(false);
        }
    }

    /// <summary>
    /// Does nothing when the resolver returns false. Otherwise the outer callback hears of the
    /// keyboard rect before the chat adjusts.
    /// </summary>
    void UpdateChatArea(Rect _KeyboardRect)
    {
        if (m_KeyboardReactionResolver != null && m_KeyboardReactionResolver() == false)
        {
            return;
        }

        if (m_KbRectChanged != null)
        {
            m_KbRectChanged(_KeyboardRect);
        }

        if (m_TextField.IsNotNULL())
        {
            // The keyboard's overlap with the chat's bottom, in world coordinates. For example, a
            // chat yMax of 800 and a keyboard yMin of 500 give 300, so the field's area loses 300
            // units of height. A keyboard below the chat gives a negative value, which is clamped
            // to 0.
            float kbYMax = RectInWCS.yMax - _KeyboardRect.yMin;
            m_TextField.MaxArea = new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width, RectInLCS.height - Mathf.Max(0, kbYMax));
            UpdateInputFieldView();
        }
    }

    void UpdateInputFieldView()
    {
        if (m_Messages.IsNotNULL())
        {
            // The list ends two margins above the text field's top, or above the chat's bottom
            // when there is no field.
            m_Messages.RectInLCS = new Rect(0, 0, RectInLCS.width, (m_TextField.IsNotNULL() ? m_TextField.Rect.yMin : RectInLCS.height) - m_Margin * 2);
        }
    }

    /// <summary>
    /// Appends a node for a new chat entry below the current content. Entry types the factory does
    /// not know give a null node and are dropped.
    /// </summary>
    void AddChatEntity(ChatEntity _Entity)
    {
        if (m_Messages.IsNULL())
            return;

        Rect rect = m_Messages.Movable.RectInLCS;
        UIChatNode newEntity = UIChatNode.Create(m_Messages.Movable, "message", new Rect(0, rect.yMax, RectInLCS.width, 0), m_Table, _Entity);

        if (newEntity.IsNotNULL() == true)
        {
            m_Entities.AddLast(newEntity);
            // The created node's rect decides how far the content's bottom grows.
            rect = Rect.MinMaxRect(rect.xMin, rect.yMin, rect.xMax, newEntity.Rect.yMax);
            // Over the cap, the oldest node is removed and the content top moves to that node's
            // bottom, so the list keeps a bounded number of entries. History is also cleared so
            // DisplayChatEntity cannot bring back older nodes.
            if (m_NumLines++ > MAXIMUM_VISIBLE_LINES)
            {
                m_History.Clear();
                var first = m_Entities.First;
                if (first != null)
                {
                    m_Entities.RemoveFirst();
                    m_NumLines--;
                    var r = first.Value.Rect;
                    first.Value.Remove();
                    rect = Rect.MinMaxRect(rect.xMin, r.yMax, rect.xMax, rect.yMax);
                }
            }

            this.m_Messages.Movable.RectInLCS = rect;
            // Scrolls so that the entry just added at the bottom is shown.
            this.m_Messages.MoveToEnd(false);
        }
    }

    void SendChatMessage(string _Text)
    {
        // Null, empty and whitespace-only text is not sent. The trimmed text goes into a ChatAdd
        // packet with the session table's ID, and Print.LogError is passed as its last argument.
        // The field is then cleared and the close action receives true.
        if (!string.IsNullOrEmpty(_Text) && !String.IsNullOrEmpty(_Text.Trim()))
        {
            GameClient.instance.Send(new Network.Packets.ChatAdd(m_Table.Session.Table.ID, _Text.Trim(), null, Print.LogError));
            m_TextField.Text = String.Empty;

            if (m_CloseAction != null)
            {
                m_CloseAction(true);
            }
        }
    }
}
