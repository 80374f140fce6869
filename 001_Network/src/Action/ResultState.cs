/*
 * Runs the result phase of a round. Start hides dialogs, resumes delayed game events, shows the
 * result panel and switches to the spin camera view. Update fires the result playback once near
 * the end, and Stop hides the panel and re-enables gifts.
 */
using UnityEngine;

namespace ActionNs {
    class ResultState : IState {
        /// <summary>
        /// Makes sure Roulette.PlayResult runs at most once for each state instance; nothing sets
        /// it back to true.
        /// </summary>
        private bool PlayResult = true;
        public ResultState(Roulette _Roulette, float _StartTime, float _StopTime) {
            StartTime = _StartTime;
            StopTime = _StopTime;
            Roulette = _Roulette;
        }

        public bool IsInited { get; set; }

        public float StartTime { get; private set; }

        public float StopTime { get; private set; }

        public Roulette Roulette { get; private set; }

        public void Start() {
            DialogManager.instance.Hide();
            EventManager.instance.StartDelayEvents(EventManager.GameEventTypes);
            Roulette.GUIResult.Show();
            Roulette.GUICamera.SwitchToView(GUICameraRoulette.ViewModeRoulette.Spin);
        }

        public void Stop() {
            Roulette.GUIResult.Hide();
            Roulette.GUIControlBar.EnableGift(true);
        }

        public void Update(float _Time) {
            float delta = StopTime - _Time;
            // Plays only while between 3 and 0.5 seconds remain before StopTime. For example,
            // StopTime 20 with _Time 18 gives delta 2 and triggers playback, while _Time 19.6
            // gives delta 0.4 and does not.
            if(PlayResult && delta < 3.0f && delta > 0.5f) {
                Roulette.PlayResult();
                PlayResult = false;
            }
        }
    }
}
