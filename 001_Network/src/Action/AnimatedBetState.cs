/*
 * Animates one bet chip flying from its source to the top of a roulette cell's stack, then pays
 * back any change. Start picks the chip type, creates a temporary chip and, for a visible
 * opponent, takes that chip out of their tray. Update moves the chip each frame on an ease-out
 * curve and fades opponents' chips while those are hidden. Finish runs once: from Update when the
 * chip lands or the owner leaves, or from Stop. It removes the temporary chip and hands the change
 * to ChipAnimator.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace ActionNs
{
    class AnimatedBetState : IState
    {
        /// <summary>
        /// Temporary chip that exists only for the flight; Finish removes it.
        /// </summary>
        private Chip m_FakeChip;
        /// <summary>
        /// Set by Finish so that cleanup and the change payment run at most once.
        /// </summary>
        private bool m_Done;
        /// <summary>
        /// True when an opponent's chip was already hidden at Start, which keeps its alpha at zero
        /// for the whole flight instead of letting it fade from opaque.
        /// </summary>
        private bool m_Invisible;

        public AnimatedBetState(Roulette _Roulette, float _StartTime, float _StopTime, ChipAnimator.AnimateBetDesc _Bet)
        {
            StartTime = _StartTime;
            StopTime = _StopTime;
            Roulette = _Roulette;
            Bet = _Bet;
        }

        public bool IsInited { get; set; }
        public float StartTime { get; private set; }
        public float StopTime { get; private set; }
        public Roulette Roulette { get; private set; }
        public ChipAnimator.AnimateBetDesc Bet { get; private set; }

        public void Start()
        {
            long[] chipCosts = (Roulette.Session.Table as RouletteTableInfo).Category.Chips;
            ChipType type = ChipType.Unknown;
            // Scans the table's chip costs from last to first for an exact match with the bet
            // amount. An explicit BetChip overrides that match, and Red is used when neither gives
            // a type.
            for (int i = chipCosts.Length - 1; i >= 0; i--)
            {
                if (Bet.BetAmount == chipCosts[i])
                {
                    type = Roulette.GetChipTypeByCost(chipCosts[i]);
                    break;
                }
            }
            if (Bet.BetChip != ChipType.Unknown)
            {
                type = Bet.BetChip;
            }
            if (type == ChipType.Unknown)
            {
                type = ChipType.Red;
            }
            m_FakeChip = Roulette.ChipStore.CreateChip(Bet.Owner, type, false);
            if (Bet.Owner != null && Bet.Owner.Info.ID != Account.instance.ID && !Roulette.ShowOpponentsChips)
            {
                m_Invisible = true;
            }

            // An opponent's chip now leaves their tray, so one chip of this type is removed from
            // it. The local player's tray is not touched here.
            if (Bet.Owner != null && !Bet.Owner.Leave && Bet.Owner.Info.ID != Account.instance.ID && Roulette.ShowOpponentsChips)
            {
                GUIChipTray chipTray = null;
                if (Roulette.GUIPlayersAnim.GetChipTray(Bet.Owner, ref chipTray) && chipTray != null)
                {
                    chipTray.RemoveChip(Bet.Owner, type);
                }
            }
        }

        public void Stop()
        {
            Finish();
        }

        public void Update(float _Time)
        {
            if (m_Done)
            {
                return;
            }

            if (m_FakeChip == null)
            {
                return;
            }
            
            if (Bet.Owner == null || Bet.Owner.Leave)
            {
                Finish();
                return;
            }

            // Linear progress through the flight. A zero-length flight counts as finished, which
            // also avoids dividing by zero.
            float phase = StopTime != StartTime ? (_Time - StartTime) / (StopTime - StartTime) : 1f;
            // Opponents whose avatar is not on screen jump straight to the end, so no chip flies
            // from an unseen place.
            if (Bet.Owner.Leave || !Roulette.GUIPlayersAnim.PlayerAvatarIsVisible(Bet.Owner) && Bet.Owner.Info.ID != Account.instance.ID)
            {
                phase = 1.0f;
            }
            // Equals sqrt(phase), an ease-out curve: phase 0.25 gives 0.5 and phase 1 gives 1.
            float height = Mathf.Sqrt(4 * phase) / 2;
            // Aims half a chip above the current stack, at 0.04 per chip, so a cell holding 2
            // chips gives an offset of 0.1 upward.
            Vector3 targetPos = Bet.TargetCell.transform.position + (Bet.TargetCell.Chips.Count + 0.5f) * Vector3.up * 0.04f;
            Vector3 source = Bet.Source;
            if (Bet.PayFromPlayerPlace && Bet.Owner != null && !Bet.Owner.Leave)
            {
                if (Bet.Owner.Info.ID != Account.instance.ID)
                {
                    source = Roulette.ChipAnimator.GetOpponentsSpawnChipPlace(Bet.Owner);
                }
                else
                {
                    GUIChipTray chipTray = null;
                    if (Roulette.GUIPlayersAnim.GetChipTray(Bet.Owner, ref chipTray) && chipTray != null)
                    {
                        source = chipTray.GetInputPos(Bet.Owner);
                    }
                }
            }
            m_FakeChip.transform.position = Vector3.Lerp(source, targetPos, height);
            m_FakeChip.transform.parent = Roulette.transform;
            if (Bet.Owner != null && Bet.Owner.Info.ID != Account.instance.ID)
            {
                Color c = m_FakeChip.GetComponent<Renderer>().material.color;
                if (!Roulette.ShowOpponentsChips)
                {
                    // While opponents' chips are hidden, the chip fades out as it flies, or it
                    // stays fully transparent if it was hidden from the start.
                    float resultAlpha = m_Invisible ? 0f : (1f - phase);
                    m_FakeChip.GetComponent<Renderer>().material.color = new Color(c.r, c.g, c.b, resultAlpha);    
                }
                else
                {
                    if (m_FakeChip.GetComponent<Renderer>().material.color.a != 1f)
                    {
                        m_FakeChip.GetComponent<Renderer>().material.color = new Color(c.r, c.g, c.b, phase);
                    }
                }
                if (m_FakeChip.GetComponent<Renderer>().material.color.a == 0 && !Roulette.ShowOpponentsChips)
                {
                    m_FakeChip.Enable(false);
                }
                m_FakeChip.LabelDisabled = !Roulette.ShowOpponentsChips;
            }

            // height reaches 1 exactly when phase reaches 1, so this ends the flight at StopTime,
            // or at once for skipped opponents.
            if (height >= 1f)
            {
                Finish();
            }
        }

        private void Finish()
        {
            if (m_Done)
            {
                return;
            }

            m_Done = true;

            if (m_FakeChip != null)
            {
                m_FakeChip.Remove();
            }
            // Takes the owner's chips on the target cell in reverse of the returned order and adds
            // them until their total reaches the change. The chip that crosses the total is
            // included: with change 15 and costs 10, 10, 5, two chips are taken.
            if (Bet.Change > 0)
            {
                List<ChipType> showedTypes = null;


                if (Bet.Owner != null && Bet.TargetCell != null)
                {
                    showedTypes = new List<ChipType>();
                    double totalPayed = 0;
                    List<Chip> result = Bet.TargetCell.GetChipsByOwner(Bet.Owner);
                    result.Reverse();
                    foreach (Chip chip in result)
                    {
                        if (chip == null)
                        {
                            continue;
                        }
                        if (totalPayed >= Bet.Change)
                        {
                            break;
                        }
                        totalPayed += chip.Cost;
                        showedTypes.Add(chip.Type);
                    }
                }
                Roulette.ChipAnimator.PlayChangeAnimation(Bet.Owner, Bet.Change, Bet.TargetCell, true, Vector3.zero, showedTypes);
            }
        }
    }
}
