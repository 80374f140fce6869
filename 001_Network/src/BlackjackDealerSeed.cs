/*
 * Passes control to an outside exit handler and pops only when the handler calls back the callback
 * it was given. m_Inited makes repeated Start calls hand off just once. Abort resets the dealer.
 */
using System;
public class BlackjackDealerSeed : BlackjackAction
{
	public delegate void ReadyToExitDelegate(Action _OnFinish, bool _Instant);
    private Blackjack m_BJ;

    private bool m_Instant;

    private bool m_Inited;

    private ReadyToExitDelegate m_ExitHandler;

    public BlackjackDealerSeed(Blackjack _BJ, ReadyToExitDelegate _ExitHandler, bool _Instant)
    {
        m_Instant = _Instant;
        m_BJ = _BJ;
        m_ExitHandler = _ExitHandler;
    }


    public override void Start()
    {
        Init();
    }


    public override void Stop()
    {}


    public override void Update()
    {  }

    public override void Abort()
    {
        m_BJ.Dealer.Reset();
    }

    private void Init()
    {
        if (m_Inited)
        {
            return;
        }

        m_Inited = true;

        if (m_ExitHandler != null)
        {
            m_ExitHandler(delegate()
            {
                Pop();
            }, m_Instant);            
        }
    }
}
