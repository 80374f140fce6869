/*
 * Shows one animated dealer message, created by GUIDealerMessageQueue. The text is looked up from
 * the given key through the roulette, and a matching voice clip plays. Placement and slide
 * direction differ between HD and other layouts.
 */
using UnityEngine;

public class GUIDealerMessage : UIBaseAnimatedMessage
{
    public static GUIDealerMessage Instantiate(GUIDealerMessageQueue _Queue, string _Message, Roulette _Roulette, UINode _Holder)
    {
        GUIDealerMessage message = UITools.CreateObject<GUIDealerMessage>(_Holder, "Message");
        message.Create(_Message, _Roulette, _Queue);
        return message;
    }

    protected override Vector2 PositionOffset
    {
        get { return AppConfig.IS_HD ? new Vector2(-170f, -HEIGHT) : new Vector2(0f, -140f); }
    }

    protected override Vector2 AnimationDistance
    {
        get { return AppConfig.IS_HD ? new Vector2(0f, 250f) : new Vector2(205f, 0f); }
    }

    protected override UIStyle MessageStyle
    {
        get { return UIRender.GetStyle("dealer_message"); }
    }

    public void Create(string _Message, Roulette _Roulette, GUIDealerMessageQueue _Queue)
    {
        // The target rect must be known before base creation, because AlignPosition later resets
        // the rect's y from it.
        m_TargetRect = GetTargetRect();
        base.Create(m_TargetRect);
        m_Queue = _Queue;
        m_StartTime = Time.time;
        // The raw key selects the voice clip, while the looked-up text is what the label shows.
        m_Message = _Roulette.GetMessage(_Message);
        ((RouletteSoundStore)_Roulette.SoundStore).PlayVoice(_Message);
        m_TextStyle = MessageStyle;
        m_Label = UILabel.Create(this, "message", RectInLCS, m_Message, m_TextStyle, false, null);
        UpdateSize();
        UpdatePosition();
    }

    protected override Rect GetTargetRect()
    {
        // The message is placed 7 units in from the right and bottom edges, then moved by
        // PositionOffset.
        return new Rect(UICamera.width - 7f - MAX_WIDTH + PositionOffset.x, UICamera.height - 7f + PositionOffset.y, MAX_WIDTH, HEIGHT);
    }

    protected override string GetFullMessage()
    {
        return m_Message;
    }

    /// <summary>
    /// Keeps the message anchored at its right and bottom edges when its size differs from
    /// MAX_WIDTH × HEIGHT. A label 40 narrower than MAX_WIDTH gives widthDelta = -40, which moves
    /// both positions 40 units right.
    /// </summary>
    protected override void AlignPosition()
    {
        float widthDelta = RectInLCS.width - MAX_WIDTH;
        m_EndPosition.x -= widthDelta;
        m_StartPosition.x -= widthDelta;
        m_EndPosition.y -= RectInLCS.height - HEIGHT;
        m_StartPosition.y -= RectInLCS.height - HEIGHT;

        float heightDelta = Rect.height - HEIGHT;
        Rect rect = Rect;
        rect.y = m_TargetRect.y;
        rect.y -= heightDelta;
        Rect = rect;
    }
}
