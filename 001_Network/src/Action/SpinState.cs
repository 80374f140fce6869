/*
 * Runs the spin phase of a round. Start offsets the ball and wheel animations so the drawn Result
 * cell ends under the track's winning zone. Update samples both every frame with the shared time.
 * Stop freezes them at StopTime, clears players' bet confirmations and passes Result to
 * Roulette.ComputeResult.
 */
using UnityEngine;

namespace ActionNs {
    class SpinState : IState {
        public SpinState(Roulette _Roulette, float _StartTime, float _StopTime, CellType _Result) {
            Roulette = _Roulette;
            StartTime = _StartTime;
            StopTime = _StopTime;
            Result = _Result;
        }

        public bool IsInited { get; set; }

        public float StartTime { get; private set; }

        public float StopTime { get; private set; }

        public Roulette Roulette { get; private set; }

        private CellType Result { get; set; }

        public void Start() {
            DialogManager.instance.Hide();
            EventManager.instance.StartDelayEvents(EventManager.GameEventTypes);
            Roulette.GUICamera.SwitchToView(GUICameraRoulette.ViewModeRoulette.Spin);
            // The offset is a whole number of zones times ZoneAngle, so one recorded track can
            // land on any cell.
            float delta = Roulette.ZoneAngle * ComputeDeltaZones(Roulette.CurrentTrackDesc.Track, Result);
            Roulette.Ball.Play(StartTime, Roulette.CurrentTrackDesc, delta);
            Roulette.Wheel.Play(StartTime, Roulette.CurrentTrackDesc, delta);        
        }

        public void Stop() {
            // Confirmations are cleared before the result is computed, so the next betting round
            // starts unconfirmed for players still seated.
            ResetConfirmStatus();
            Roulette.Wheel.Stop(StopTime);
            Roulette.Ball.Stop(StopTime);
            Roulette.ComputeResult(Result);
        }

        public void Update(float _Time) {
            Roulette.Wheel.Sample(_Time);
            Roulette.Ball.Sample(_Time);
        }

        /// <summary>
        /// Finds the index of _Result in the table's cell order and subtracts the track's WinZone.
        /// If several cells match, the last one wins; with no match, z stays 0. For example, 37
        /// cells, result at index 5 and WinZone 10 gives -5, which wraps to 32.
        /// </summary>
        private int ComputeDeltaZones(Track _Track, CellType _Result) {
            CellType[] cells = Wheel.GetCells((Roulette.Session.Table as RouletteTableInfo).Type);
            int z = 0;
            for (int i = 0; i < cells.Length; ++i) {
                if (cells[i] == _Result) {
                    if (Roulette.TrackReverse) {
                        // Reversed tracks count the cell from the other end: with 37 cells, index
                        // 5 and WinZone 10 this gives 37-5-1-10 = 21.
                        z = cells.Length - i - 1 - (_Track != null ? _Track.WinZone : 0);
                    } else {
                        z = i - (_Track != null ? _Track.WinZone : 0);
                    }
                }
            }
            // Wraps negative offsets up by whole turns of cells.Length.
            while (z < 0) { z += cells.Length; }
            return z;
        }

        /// <summary>
        /// Skips null slots and players flagged Leave.
        /// </summary>
        private void ResetConfirmStatus() {
            foreach (PlayerRoulette p in Roulette.Players) {
                if (p != null && !p.Leave) {
                    p.BetsConfirmed = false;
                }
            }
        }
    }
}
