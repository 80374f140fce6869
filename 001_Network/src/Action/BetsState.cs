/*
 * Runs the betting phase of a spin from StartTime to StopTime. Start prepares the UI, the timer
 * and the players, subscribes to player joins and arms one-shot dealer announcements. Update
 * samples the timer and sends each announcement once as the remaining time crosses its threshold.
 * It also starts the ball and wheel near the end and turns ChipAnimator's queued change and bet
 * requests into sub-states, each in its own StatesPool. Stop flushes pending sub-states, shows
 * opponents' chips again, unsubscribes and prepares the next spin.
 */
using System;
using System.Collections.Generic;

using System.Linq;

using UnityEngine;

namespace ActionNs
{
    class BetsState : IState
    {
        public const float PAY_CHANGE_TIME = 0.7f;
        public const float ANONCE_BET_ANIMATION_DURATION = 0.4f;
        public const float REPEAT_BET_ANIMATION_DURATION = 0.2f;
        public const float OPPONENTS_BET_DURATION = 0.4f;
        public const float CREATE_BETS_DURATION = 0f;
        public const float OPPONENTS_BET_DELAY = 0.1f;
        /// <summary>
        /// Holds one pool per sub-state. AddSubState adds them, and they are updated every frame
        /// until Stop clears the list.
        /// </summary>
        private List<StatesPool> m_SubStates = new List<StatesPool>();
        /// <summary>
        /// Maps each player ID to the time that player's latest animated bet is due to land, so a
        /// player's bets are queued one after another.
        /// </summary>
        private Dictionary<ulong, float> m_LastAnimatedBetTime = new Dictionary<ulong, float>();
        private bool m_AnonceLastBets;
        private bool m_StartBall;
        private bool m_AnonceBets;
        private bool m_AnonceFinishBets;
        /// <summary>
        /// On a first spin the ball and wheel are backdated, and bet flights collapse during the
        /// first half second.
        /// </summary>
        private bool m_FirstSpin;
        private BallType m_Ball;
        private int m_BallDirection;
        private int m_Magic;
        private float m_Min;
        private float m_Max;
        private PlayerInfo[] m_Players;
        /// <summary>
        /// LastBets is announced when less than this many seconds remain; it is also the lower
        /// bound of the BeginBets window.
        /// </summary>
        private float m_LastBetsTimeout = 8;
        /// <summary>
        /// FinishBets is sent when less than this remains, and the ball starts when less than this
        /// plus 3 seconds remains.
        /// </summary>
        private float m_AnonceFinishBetsTimeout = 0.5f;
        private bool m_PrevOpponentsChipsVisibility = true;
        private ChipAppearenceState m_CurrChipAppearenceState;

        public BetsState(Roulette _Roulette, PlayerInfo[] _Players, float _StartTime, float _StopTime, bool _FirstSpin, BallType _Ball, int _BallDirection, int _Magic, float _Min, float _Max)
        {
            Roulette = _Roulette;
            StartTime = _StartTime;
            StopTime = _StopTime;
            m_FirstSpin = _FirstSpin;
            m_Ball = _Ball;
            m_BallDirection = _BallDirection;
            m_Magic = _Magic;
            m_Min = _Min;
            m_Max = _Max;
            m_Players = _Players;
        }

        public bool IsInited { get; set; }
        public float StartTime { get; private set; }
        public float StopTime { get; private set; }
        public Roulette Roulette { get; private set; }
        /// <summary>
        /// Length of the chip visibility animation: 0.3 seconds in HD, otherwise PAY_CHANGE_TIME.
        /// </summary>
        private float SHowChipsLength { get {
            return AppConfig.IS_HD ? 0.3f : BetsState.PAY_CHANGE_TIME;
        } }

        public void Start()
        {
            Roulette.GUIControlBar.EnableScreenshots(false);
            DialogManager.instance.Show();
            EventManager.instance.StopDelayEvents(EventManager.GameEventTypes);
            Roulette.ProcessAllBetEvents(true);
            Roulette.GUIInfoBar.DisableWinPanel();
            Roulette.Timer.Init(Roulette.Session.IsSingle ? 0 : StopTime - StartTime);
            Roulette.GUICamera.SwitchToView(GUICameraRoulette.ViewModeRoulette.Perspective);

            if (m_Players != null)
            {
                Roulette.UpdateAllPlayers(m_Players);
            }

            foreach (PlayerRoulette player in Roulette.Players)
            {
                if (player != null && !player.Leave)
                {
                    player.BeginPlay();
                    Roulette.GUIPlayersAnim.SetDisplayMoneyMode(player.Info.ID, GUIPlayerView.CurrentDisplayMoneyMode.InGame);
                }
            }

            // Lets players who join during betting start playing. Stop removes the handler by
            // passing a new delegate, which works because delegates to the same method and target
            // compare equal.
            EventSink.PlayerJoin += new PlayerJoinEventHanlder(EventSink_PlayerJoin);

            // Each flag lets its announcement or action happen once; Update clears the flag after
            // it fires.
            m_AnonceLastBets = true;
            m_AnonceBets = true;
            m_AnonceFinishBets = true;
            m_StartBall = true;

            if (!Roulette.Session.IsSingle)
            {
                Roulette.Ball.Stop(StartTime);
            }

            m_LastAnimatedBetTime.Clear();

            Roulette.ChipAnimator.ClearRepeatChips();
            
            if (!m_FirstSpin)
            {
                Roulette.History.ShowBetsStatistics();
            }

            if (m_FirstSpin)
            {
                FirstSpinBallSpinAnimation();
            }
            Roulette.ChipAnimator.NeedToFadeChips();
        }

        /// <summary>
        /// Takes _Amount out of the cell's running total and returns true when the bet no longer
        /// fits. That happens when the total is zero or has the opposite sign, or when the amount
        /// exceeds what is left. With a total of 30, a bet of 10 leaves 20 and is kept; a following
        /// bet of 25 is removed.
        /// </summary>
        private bool ShouldRemoveState(Dictionary<Cell, double> Result, Cell _TargetCell, double _Amount)
        {
            if (Result[_TargetCell] == 0 || Math.Sign(_Amount) != Math.Sign(Result[_TargetCell]))
            {
                return true;
            }
            double diff = Result[_TargetCell] - _Amount;
            int sign = Math.Sign(Result[_TargetCell]);
            if (sign * diff >= 0)
            {
                Result[_TargetCell] -= sign * _Amount;
            }
            else
            {
                return true;
            }
            return false;
        }

        public void StopSubStates()
        {
            // Removals are collected and applied only after both loops, because CreateStates is a
            // lazy query over m_SubStates and removing items while enumerating it would throw.
            List<StatesPool> removeStates = new List<StatesPool>();
            // Pending pools are those holding exactly one state that is not yet marked IsInited.
            m_SubStates.RemoveAll(r => r.Length == 0);
            IEnumerable<StatesPool> CreateStates = m_SubStates.Where(r => r.First != null && r.Length == 1 && !r.First.IsInited);
            // Totals the amounts of the pending CreateBetStates per cell. Animated bets are
            // checked against Result and create bets against the copy pr, so each kind is measured
            // against the full total.
            Dictionary<Cell, double> Result = new Dictionary<Cell, double>();
            foreach (StatesPool pool in CreateStates)
            {
                if (!(pool.First is CreateBetState))
                {
                    continue;
                }
                CreateBetState state = pool.First as CreateBetState;
                if (!Result.ContainsKey(state.TargetCell))
                {
                    Result[state.TargetCell] = 0;
                }
                Result[state.TargetCell] += state.Amount;
            }
            Dictionary<Cell, double> pr = new Dictionary<Cell, double>(Result); 
            foreach (StatesPool pool in CreateStates)
            {
                if (pool.First is AnimatedBetState)
                {
                    ChipAnimator.AnimateBetDesc desc = (pool.First as AnimatedBetState).Bet;
                    if (ShouldRemoveState(Result, desc.TargetCell, desc.BetAmount))
                    {
                        removeStates.Add(pool);
                    }
                }
                else if (pool.First is CreateBetState)
                {
                    CreateBetState state = (pool.First as CreateBetState);
                    if (ShouldRemoveState(pr, state.TargetCell, state.Amount))
                    {
                        removeStates.Add(pool);
                    }
                }
            }
            foreach (StatesPool pool in removeStates)
            {
                m_SubStates.Remove(pool);
            }
            // Each surviving pool is stopped, which finishes its state, and then the list is
            // emptied. Removed pools are dropped without Stop.
            foreach (StatesPool pool in m_SubStates)
            {
                pool.Stop();
            }
            m_SubStates.Clear();
        }

        public void Stop()
        {
            StopSubStates();
            
            // Betting is over, so all chips are shown again, reordered by owner, and every cell
            // stack is made fully opaque.
            Roulette.ShowOpponentsChips = true;
            Roulette.ChipAnimator.ReorderActiveCellChipsByOwner(true, true);
            foreach (Cell cell in Roulette.CellObjectsList)
            {
                cell.FadeGeneralStack(1f);
            }
            Roulette.ChipAnimator.SetStacksVisibility(Roulette.ShowOpponentsChips);

            EventSink.PlayerJoin -= new PlayerJoinEventHanlder(EventSink_PlayerJoin);
            Roulette.Timer.Sample(StopTime - StartTime);

            foreach (PlayerRoulette player in Roulette.Players)
            {
                player.EndPlay();
            }
            
            // Single sessions never send FinishBets from Update, so it is sent here if it has not
            // gone out yet.
            if (Roulette.Session.IsSingle && m_AnonceFinishBets)
            {
                Roulette.SendDealerMessage("FinishBets");
                m_AnonceFinishBets = false;
            }
            Roulette.PrepareForStartOtherSpin(m_Ball, m_BallDirection, m_Min, m_Max, m_Magic);
            Roulette.GUIControlBar.EnableGift(false);
            Roulette.GUIControlBar.EnableHelp(false);
        }

        public void Update(float _Time)
        {
            Roulette.Timer.Sample(_Time - StartTime);
            
            float remainTime = StopTime - _Time;
            float serverDuration = StopTime - StartTime;

            // With a 30-second phase, LongTime is max(10.5, 8) = 10.5. BeginBets then goes out
            // while more than 13.5 seconds remain and once 0.1 seconds have passed; single
            // sessions skip the remaining-time check.
            float LongTime = Mathf.Max(0.35f * serverDuration, m_LastBetsTimeout); 
            if (remainTime > LongTime + 3.0f || Roulette.Session.IsSingle)
            {
                if (m_AnonceBets && _Time - StartTime > OPPONENTS_BET_DELAY)
                {
                    Roulette.SendDealerMessage("BeginBets");
                    m_AnonceBets = false;
                }
            }

            // LastBets is sent once, between 8 and 3.5 seconds before StopTime.
            if (remainTime > m_AnonceFinishBetsTimeout + 3.0f && remainTime < m_LastBetsTimeout && m_AnonceLastBets)
            {
                Roulette.SendDealerMessage("LastBets");
                m_AnonceLastBets = false;
            }
            
            // With 3.5 seconds left the ball and wheel start, so they are already moving when
            // betting closes.
            if (remainTime < m_AnonceFinishBetsTimeout + 3.0f && m_StartBall)
            {
                m_StartBall = false;
                Roulette.PrepareForStartOtherSpin(m_Ball, m_BallDirection, m_Min, m_Max, m_Magic);
                Roulette.Ball.Play(_Time, null, 0, 4f);
                Roulette.Wheel.Play(_Time, null, 0.0f);
            }

            if (!Roulette.Session.IsSingle && remainTime < m_AnonceFinishBetsTimeout && m_AnonceFinishBets)
            {
                Roulette.SendDealerMessage("FinishBets");
                m_AnonceFinishBets = false;
            }

            foreach (PlayerRoulette player in Roulette.Players)
            {
                player.Process(_Time - StartTime);
            }

            ChipAnimator.Group group = null;
            // Drains every change request. An opponent's change while their chips are hidden gets
            // a zero-length state; otherwise the state lasts PAY_CHANGE_TIME.
            while ((group = Roulette.ChipAnimator.NextChangeRequest()) != null)
            {
                bool noAnimation = false;
                if (group.Owner != null && group.Owner.Info.ID != Account.instance.ID && !Roulette.ShowOpponentsChips) {
                    noAnimation = true;
                }
                float changeStartTime = !noAnimation ? _Time + PAY_CHANGE_TIME : _Time;
                ChangeBetState state = new ChangeBetState(this.Roulette, _Time, changeStartTime, group);
                AddSubState(state, _Time);
            }

            // A visibility animation starts only when the setting has changed and none is running;
            // chip reordering is turned off while it runs.
            bool changeIsFalse = m_CurrChipAppearenceState == null;
            if (m_PrevOpponentsChipsVisibility != Roulette.ShowOpponentsChips && changeIsFalse)
            {
                Roulette.ChipAnimator.CanReorderChips = false;
                m_PrevOpponentsChipsVisibility = Roulette.ShowOpponentsChips;
                // We need this state only for visibility animation.
                ChipAppearenceState state = new ChipAppearenceState(Roulette, _Time, _Time + SHowChipsLength, Roulette.ShowOpponentsChips);
                AddSubState(state, _Time);
                m_CurrChipAppearenceState = state;
            }

            UpdateBetRequests(_Time);
            foreach (StatesPool pool in m_SubStates)
            {
                pool.Update(_Time);
            }

            Roulette.Wheel.Sample(_Time);
            Roulette.Ball.Sample(_Time);
            // Once the animation's StopTime has passed, a later visibility change can start a new
            // one.
            if (m_CurrChipAppearenceState != null && _Time > m_CurrChipAppearenceState.StopTime)
            {
                m_CurrChipAppearenceState = null;
            }
        }

        private void UpdateBetRequests(float _Time)
        {
            ChipAnimator.AnimateBetDesc desc = null;

            // Drains every queued bet and discards requests whose owner is missing or has left.
            while ((desc = Roulette.ChipAnimator.NextAnimatedBet()) != null)
            {
                if (desc.Owner == null || desc.Owner.Leave)
                {
                    continue;
                }

                float animDur = desc.Duration;
                float distanceFactor = 4;
                // Flight time scales with distance divided by 4 units: a 0.4-second request that
                // travels 6 units takes 0.6 seconds.
                animDur *= (desc.TargetCell.transform.position - desc.Source).magnitude / distanceFactor;
                
                float offset = 0;
                ulong id = desc.Owner.Info.ID;
                if (!m_LastAnimatedBetTime.ContainsKey(id))
                {
                    m_LastAnimatedBetTime[id] = 0;
                }

                float delay = 0;
                float delta = _Time - m_LastAnimatedBetTime[id];
                float startTime = 0;
                // The bet is due desc.Delay after the owner's previous bet landed. With Delay 0.4
                // and 0.1 seconds elapsed since then, it is due 0.3 seconds from now. The flight
                // time is then subtracted so the chip lands by that moment, and the start is never
                // moved into the past.
                if (delta > desc.Delay)
                {
                    startTime = _Time + desc.Delay;
                }
                else
                {
                    startTime = _Time + (desc.Delay - delta);
                }
                delay = startTime - _Time;

                delay = Mathf.Max(0, delay - animDur);

                // During the first half second of a first spin the flight has zero length, so
                // those bets appear at once.
                float firstSpinOffset = (_Time - StartTime < 0.5f && m_FirstSpin) ? -animDur : 0;
                float animStart = _Time + delay;
                float animStop = animStart + animDur + firstSpinOffset;

                AnimatedBetState animBet = new AnimatedBetState(Roulette, animStart, animStop, desc);
                AddSubState(animBet, _Time);

                // A zero-length CreateBetState puts the bet on the cell at the moment the chip
                // lands. That moment becomes the owner's reference for timing their next bet.
                float bml = animStop;
                float createTime = bml;

                CreateBetState state = new CreateBetState(this.Roulette, createTime, createTime, desc.TargetCell, desc.Owner, desc.BetAmount, desc.PlaySound);
                AddSubState(state, _Time);

                m_LastAnimatedBetTime[id] = createTime;
            }
        }

        private void AddSubState(IState _State, float _Time)
        {
            // Each state gets its own pool and is started immediately with the current time.
            StatesPool pool = new StatesPool();
            m_SubStates.Add(pool);
            pool.Add(_State);
            pool.Start(_Time);
        }

        private void EventSink_PlayerJoin(PlayerJoinEventArgs _Args)
        {
            PlayerRoulette player = Roulette.GetPlayerByID(_Args.Player.ID) as PlayerRoulette;
            if (player != null)
            {
                player.BeginPlay();
            }
        }
        
        private void FirstSpinBallSpinAnimation()
        {
            // Starts the ball and wheel on the current track, backdated from StartTime by the
            // track's animation duration.
            Roulette.PrepareForStartOtherSpin(m_Ball, 0, 1000, 40000, 0);
            Roulette.Ball.Play(StartTime - Roulette.CurrentTrackDesc.Track.AnimationDuration, Roulette.CurrentTrackDesc, 0);
            Roulette.Wheel.Play(StartTime - Roulette.CurrentTrackDesc.Track.AnimationDuration, Roulette.CurrentTrackDesc, 0);
        }
    }
}
