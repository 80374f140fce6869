/*
 * Runs a roulette round with no timed end: Start hides dialogs, starts delayed game events and
 * puts one loop state for the roulette into a state pool. Update then advances that pool by real
 * elapsed wall-clock time, and stopping runs one last update before stopping the pool.
 */
using UnityEngine;
using System;

namespace ActionNs
{
    public class RouletteRoundFree : Round
    {
        public RouletteRoundFree(Roulette _Roulette) : base(0L)
        {
            m_Roulette = _Roulette;
        }

        public override void Start()
        {
            DialogManager.instance.Hide();
            EventManager.instance.StartDelayEvents(EventManager.GameEventTypes);

            m_CurrTick = DateTime.Now.Ticks;
            m_CurrTime = 0;

            m_States.Add(new LoopState(m_Roulette, 0, float.PositiveInfinity, true, false));

            // The pool is updated once at time 0 right after starting, instead of waiting for the
            // first Update call.
            m_States.Start(m_CurrTime);
            m_States.Update(m_CurrTime);
        }

        public override void Update()
        {
            // Elapsed time comes from DateTime ticks of 100 ns each, so 5,000,000 ticks add 0.5
            // seconds to m_CurrTime.
            TimeSpan _DeltaTicks = new TimeSpan(DateTime.Now.Ticks - m_CurrTick);
            m_CurrTick = DateTime.Now.Ticks;

            m_CurrTime += (float)_DeltaTicks.TotalSeconds;

            m_States.Update(m_CurrTime);
        }

        protected override void StopInternal()
        {
            m_States.Update(m_CurrTime);
            m_States.Stop();
        }

        Roulette m_Roulette;

        float m_CurrTime;
        long m_CurrTick;

        StatesPool m_States = new StatesPool();
    }
}
