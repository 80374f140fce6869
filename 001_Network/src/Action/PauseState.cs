/*
 * Fills a span of time between StartTime and StopTime and does nothing on start, update or stop.
 */
using System;

namespace ActionNs
{
    class PauseState : IState
    {
        public PauseState(float _StartTime, float _StopTime)
        {
            StartTime = _StartTime;
            StopTime = _StopTime;
        }

        public bool IsInited { get; set; }
        public float StartTime { get; private set; }
        public float StopTime { get; private set; }

        public void Start()
        {
        }

        public void Stop()
        {
        }

        public void Update(float _Time)
        {
        }
    }
}
