/*
 * Shows a ChatAction chat entry as a button sized to its localized Label text; clicking it runs
 * the entry's Action.
 */
using UnityEngine;

public class UIChatButton : UIChatNode
{
    public static UIChatButton Create(UINode _Group, string _ID, Rect _Rect, Table _Table, ChatEntity _Entity)
    {
        UIChatButton button = UITools.CreateObject<UIChatButton>(_Group, _ID);
        button.Create(_Rect, _Table, _Entity);
        return button;
    }

    /// <summary>
    /// HD builds use the HD button style.
    /// </summary>
    UIStyle ButtonStyle { get { return AppConfig.IS_HD ? UIRender.GetStyle("game_chat_button_hd") : UIRender.GetStyle("game_chat_button"); } }
    float Margin { get { return 10f; } }

    /// <summary>
    /// The size is fixed at creation, so the width passed in is ignored and the current rect is
    /// returned.
    /// </summary>
    public override Rect Rebuild(float _Width, bool _Force = false)
    {
        return Rect;
    }

    void Create(Rect _Rect, Table _Table, ChatEntity _Entity)
    {
        Create(_Rect, _Entity);

        // UIChatNode.Create sends only ChatAction entries here.
        ChatAction entity = _Entity as ChatAction;
        string text = Language.Get(entity.Label);
        Vector2 size = ButtonStyle.CalcScreenSize(text, 0f);
        // The node takes the measured text size, and the button is placed 10 units to the right of
        // the node's origin.
        this.RectInLCS = new Rect(RectInLCS.x, RectInLCS.y, size.x, size.y);
        UIButton.Create(this, "button", new Rect(RectInLCS.x + Margin, RectInLCS.y, size.x, size.y), text, ButtonStyle, entity.Action);
    }
}
