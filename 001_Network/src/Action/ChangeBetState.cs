/*
 * Plays the return of change chips for one ChipAnimator.Group. Start pays the change and records
 * each distinct chip type in it. Update advances the group from StartTime to StopTime minus
 * SCALE_TIME; from phase 0.9 it puts the chips into the owner's tray and finishes the group. The
 * local player's control-bar icons pulse during the last SCALE_TIME. Stop runs the control-bar
 * step one final time, then finishes and clears the group.
 */
using System.Collections.Generic;

using UnityEngine;

namespace ActionNs
{
    class ChangeBetState : IState
    {
        /// <summary>
        /// Length of the control-bar pulse; the group's own animation ends this long before
        /// StopTime.
        /// </summary>
        const float SCALE_TIME = 0.3f;

        /// <summary>
        /// Distinct chip types in the change, filled by Start. Only these icons pulse.
        /// </summary>
        private List<ChipType> m_ChangeTypes = new List<ChipType>();
        
        /// <summary>
        /// Limits the chip sound to one play per state.
        /// </summary>
        private bool m_SoundDone;

        public ChangeBetState(Roulette _Roulette, float _StartTime, float _StopTime, ChipAnimator.Group _Group)
        {
            StartTime = _StartTime;
            StopTime = _StopTime;
            Roulette = _Roulette;
            Group = _Group;
        }

        public bool IsInited { get; set; }
        public float StartTime { get; private set; }
        public float StopTime { get; private set; }
        public Roulette Roulette { get; private set; }
        public ChipAnimator.Group Group { get; private set; }

        public void Start()
        {
            Group.PayChange();
            foreach (ChipAnimator.Stack stack in Group.Stacks.Values)
            {
                foreach (Chip chip in stack.Chips)
                {
                    if (!m_ChangeTypes.Contains(chip.Type))
                    {
                        m_ChangeTypes.Add(chip.Type);
                    }
                }
            }
        }

        public void Stop()
        {
            AnimateControlBar(this.StopTime);
            Group.Finish();
            Group.Clear();
        }

        public void Update(float _Time)
        {
            float start = StartTime;
            float stop = StopTime - SCALE_TIME;
            // In a 0.7-second state the group animates over the first 0.4 seconds, so 0.2 seconds
            // in gives phase 0.5.
            float phase = stop != start ? (_Time - start) / (stop - start) : 1f;
            if (phase >= 1f)
            {
                AnimateControlBar(_Time);
            }
            
            if (Group.Complete)
            {
                return;
            }
            

            Group.Update(phase);
            // From phase 0.9 the chips are added to the tray and the group is finished. Once
            // Group.Complete holds, the early return above skips this work.
            if (phase >= 0.9f)
            {
                GUIChipTray chipTray = null;
                if (Group.Owner != null && !Group.Owner.Leave && Roulette.GUIPlayersAnim.GetChipTray(Group.Owner, ref chipTray) && chipTray != null)
                {       
                    foreach (ChipAnimator.Stack stack in Group.Stacks.Values)
                    {
                        foreach (Chip chip in stack.Chips)
                        {
                            if (chip != null)
                            {
                                chipTray.AddChipInTheEnd(Group.Owner, chip.Type, true, false);
                            }
                        }
                    }
                }
                SetScales(Mathf.Clamp01(1f));
                Group.Finish();
                Group.Clear();
            }
        }

        private void AnimateControlBar(float _Time)
        {
            // Only the local player's own change pulses the control bar.
            if (Group.Owner == null || Group.Owner.Leave || Group.Owner.Info.ID != Account.instance.ID)
            {
                return;
            }
            if (!m_SoundDone && Group.Stacks.Count > 0)
            {
                m_SoundDone = true;
                if (Group.Owner.Info.ID == Account.instance.ID || Roulette.ShowOpponentsChips)
                {
                    Roulette.PlayPlaceNextChipSfx();
                }
            }
            
            float start = StopTime - SCALE_TIME;
            float stop = StopTime;
            float mid = start + 0.5f * (stop - start);
            if (mid == 0)
            {
                SetScales(Mathf.Clamp01(1f));
                return;
            }
            // Before the pulse window starts, or when the window has no length, the icons stay at
            // full scale.
            if (_Time < start || stop == start)
            {
                SetScales(Mathf.Clamp01(1f));
                return;
            }
            
            // The scale forms a V across the last SCALE_TIME: 1 at its start, 0 at its middle and
            // 1 at StopTime. With StopTime 10, time 9.775 gives (9.85 - 9.775) / 0.15 = 0.5.
            float scale = (mid - _Time) / (0.5f * (stop - start));
            if (_Time > mid)
            {
                scale = (_Time - mid) / (0.5f * (stop - start));
            }
            SetScales(Mathf.Clamp01(scale));
        }

        private void SetScales(float _Phase)
        {
            foreach (ChipType type in m_ChangeTypes)
            {
                Roulette.GUIControlBar.AnimateChip(type, _Phase);
            }
        }
    }
}
