/*
 * Keeps the ball and wheel animating through the spin and watches for a stalled server. Start
 * starts both at StartTime and subscribes to connection-state events; Stop unsubscribes. Update
 * samples both animations. When CheckDuration is set and the connector is not blocked, Update
 * quits with an error once more than LEAVE_TIMEOUT seconds pass without a connected event.
 */
using System;

namespace ActionNs
{
    public class LoopState : IState
    {
        private const float FADE_OUT_TIME = 0.3f;
        private const float LEAVE_TIMEOUT = 10.0f;

        public LoopState(Roulette _Roulette, float _StartTime, float _StopTime, bool _CheckDuration, bool _SpeedUp = false)
        {
            Roulette = _Roulette;
            StartTime = _StartTime;
            CurrTime = _StartTime;
            StopTime = _StopTime;
            CheckDuration = _CheckDuration;
        }

        public bool IsInited { get; set; }
        public float StartTime { get; private set; }
        public float StopTime { get; private set; }
        public Roulette Roulette { get; private set; }
        private bool CheckDuration { get; set; }
        private float CurrTime { get; set; }
        private float? LastActivateTime { get; set; }

        public void Start()
        {
            DialogManager.instance.Hide();
            EventManager.instance.StartDelayEvents(EventManager.GameEventTypes);
            if (Roulette.Session.IsSingle)
            {
               Roulette.GUICamera.SwitchToView(GUICameraRoulette.ViewModeRoulette.Spin);
            }
            if (Roulette.Ball.IsPlaying)
            {
                Roulette.Ball.Play(StartTime, null, 0);
            }
            else
            {
                Roulette.Ball.Play(StartTime, null, 0, 2);
            }
            Roulette.Wheel.Play(StartTime, null, 0.0f);
            // The tutorial's spin step counts only for a state with a nonzero length.
            if (StopTime != StartTime)
            {
                Roulette.GUITutorial.CheckAction(GUITutorial.TutorialAction.SPIN);
            }
            EventSink.ConnectionState += new ConnectionStateEventHandler(EventSink_ConnectionState);
            Roulette.GUIControlBar.EnableScreenshots(true);
        }

        public void Stop()
        {
            EventSink.ConnectionState -= new ConnectionStateEventHandler(EventSink_ConnectionState);
        }

        public void Update(float _Time)
        {
            CurrTime = _Time;
            Roulette.Wheel.Sample(_Time);
            Roulette.Ball.Sample(_Time);
            if (CheckDuration && !Connector.instance.Blocked)
            {
                // The timeout clock starts at the first checked update, not at Start.
                if (!LastActivateTime.HasValue)
                {
                    LastActivateTime = CurrTime;
                }
                float? elapsedTime = CurrTime - LastActivateTime;
                // For example, a last connected event at 20 with no other event by 30.5 gives 10.5
                // seconds, which quits.
                if (elapsedTime.HasValue && elapsedTime.Value > LEAVE_TIMEOUT)
                {
                    Roulette.QuitWithError(Language.Get("ERROR_CANT_RETRIVE_SERVER_COMMAND"), true);
                }
            }
        }

        private void EventSink_ConnectionState(ConnectionStateEventArgs _Args)
        {
            // Only a connected state resets the timeout clock; disconnected events leave it
            // running.
            if (_Args.State == true) LastActivateTime = CurrTime;
        }
    }
}
