/*
 * A zero-size node owning a dealer message queue. Instantiate creates it under the roulette, and
 * Message forwards text to the queue, doing nothing until Create has run.
 */
using UnityEngine;

public class GUIDealer : UINode
{
    private GUIDealerMessageQueue m_MessagesQueue;

    public static GUIDealer Instantiate(Roulette _Roulette)
    {
        GUIDealer dealer = UITools.CreateObject<GUIDealer>(_Roulette, "Dealer");
        dealer.Create(_Roulette);
        return dealer;
    }

    public void Message(string _Message)
    {
        if (m_MessagesQueue != null)
            m_MessagesQueue.Message(_Message);
    }

    private void Create(Roulette _Roulette)
    {
        base.Create(new Rect(0f, 0f, 0f, 0f));
        m_MessagesQueue = new GUIDealerMessageQueue(this, _Roulette);
    }
}
