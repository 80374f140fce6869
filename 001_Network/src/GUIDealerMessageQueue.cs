/// <summary>
/// Supplies dealer messages to the base queue: each CreateMessage call builds a GUIDealerMessage
/// under the holder using the stored roulette.
/// </summary>
public class GUIDealerMessageQueue : UIBaseMessageQueue
{
    private Roulette m_Roulette;

    public GUIDealerMessageQueue(UINode _Holder, Roulette _Roulette) : base(_Holder)
    {
        m_Roulette = _Roulette;
    }

    protected override UIBaseAnimatedMessage CreateMessage(string _Text, UINode _Holder)
    {
        return GUIDealerMessage.Instantiate(this, _Text, m_Roulette, _Holder);
    }
}
