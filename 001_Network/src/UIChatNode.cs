/*
 * Abstract base for chat entry nodes that keeps the entry. Its static Create picks the subclass
 * from the entry's runtime type.
 */
using UnityEngine;

public abstract class UIChatNode : UINode
{
    public static UIChatNode Create(UINode _Group, string _ID, Rect _Rect, Table _Table, ChatEntity _Entity)
    {
        if (_Entity is ChatText)
        {
            return UIChatText.Create(_Group, _ID, _Rect, _Table, _Entity);
        }

        if (_Entity is ChatAction)
        {
            return UIChatButton.Create(_Group, _ID, _Rect, _Table, _Entity);
        }

        // Any other entry type logs a warning and returns null, which UIChat.AddChatEntity skips.
        Print.LogWarning("Unknown ChatEntity: " + _Entity);

        return null;
    }

    protected UIChatNode()
    {
    }

    /// <summary>
    /// Lays the node out for the given width and returns its rect. UIChat uses the returned height
    /// to stack nodes.
    /// </summary>
    public abstract Rect Rebuild(float _Width, bool _Force = false);

    public ChatEntity Entity { get { return m_Entity; } }

    protected void Create(Rect _Rect, ChatEntity _Entity)
    {
        Create(_Rect);
        m_Entity = _Entity;
    }

    ChatEntity m_Entity;
}
