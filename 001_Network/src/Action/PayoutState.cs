/*
 * Plays the payout phase of a roulette round as a timeline of timed sub-states. Start works out
 * each bet chip's winnings and has ChipAnimator sort the chips into groups, one per winning owner
 * plus ownerless bank groups. It then schedules sub-states in two StatesPools: one moves chips
 * (pause, losing chips out, each winner's payout, bank cascade, repeated bets) and one animates
 * the weight marker. Update passes the current time to both pools, which drive each sub-state by
 * its own StartTime and StopTime. Start must run first because it builds the sub-states and sets
 * StopTime, which it also reports through the callback.
 */
using ActionNs;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ActionNs
{
	internal class PayoutState : IState
	{
		/// <summary>
		/// Moves the weight marker over three phases that m_CurrTrack steps through as ANONCE,
		/// RESULT, DEFAULT. If the announce track is used, it first goes to the announce slot, then
		/// to the winning cell, and it returns to its default position in the last MOVE_TIME before
		/// StopTime. Once it reaches the result, SpellUpdate blinks the winning cell and its
		/// chances on every Update. DefaultUpdate takes a screenshot when the local player did not
		/// win.
		/// </summary>
		private class WeightAnimationState : IState
		{
			/// <summary>
			/// Pause at the announce slot before the result move starts; ResultUpdate adds it to
			/// MOVE_TIME to find that start.
			/// </summary>
			public const float STAY_ANONCE_TIME = 0.5f;

			public const float STAY_RESULT_TIME = 1.5f;

			public const float MOVE_TIME = 0.5f;

			private const float SPELL_CELLS_TIME = 3f;

			private const float SPELL_BLINK_RATE = 0.2f;

			private const int BLINK_NUM = 3;

			/// <summary>
			/// Set in Start; it decides whether the ANONCE phase runs and where the result move
			/// begins.
			/// </summary>
			private bool m_AnonceTrack;

			private Vector3 m_AnoncePos;

			/// <summary>
			/// Lift above the winning cell. PayoutState passes 0.04 per straight-up winning chip,
			/// so the weight sits on top of that stack.
			/// </summary>
			private float m_Height;

			private Vector3 m_ResultPos;

			private Weight m_Weight;

			private PayoutState.WeightAnimationState.TrackMap m_CurrTrack;

			private bool m_IWin;

			/// <summary>
			/// Zero means blinking has not begun. ResultUpdate sets it once, to the time the weight
			/// lands on the result.
			/// </summary>
			private float m_StartSpellCellsTime;

			/// <summary>
			/// Time the blinking fades out. PayoutState passes the lose-move start time, or
			/// StopTime - 0.5 when there are no chip groups.
			/// </summary>
			private float m_StopSpellTime;

			/// <summary>
			/// DefaultUpdate compares against this, but the DEFAULT phase is only entered after
			/// ResultUpdate has set it to a real time.
			/// </summary>
			private float m_ScreenshotTime = -1f;

			public bool IsInited
			{
				get;
				set;
			}

			public float StartTime
			{
				get;
				private set;
			}

			public float StopTime
			{
				get;
				private set;
			}

			public Roulette Roulette
			{
				get;
				private set;
			}

			private bool IsPlaying
			{
				get;
				set;
			}

			public WeightAnimationState(Roulette _Roulette, float _StartTime, float _StopTime, float _Height, Weight _Weight, bool _IWin, float _StopSpellTime)
			{
				this.StartTime = _StartTime;
				this.StopTime = _StopTime;
				this.Roulette = _Roulette;
				this.m_Height = _Height;
				this.m_Weight = _Weight;
				this.IsPlaying = false;
				this.m_IWin = _IWin;
				this.m_StopSpellTime = _StopSpellTime;
			}

			public void Start()
			{
				// The announce track is used only on non-American tables whose current animation
				// is not VOICE_LESS.
				this.m_AnonceTrack = (((this.Roulette.Session.Table as RouletteTableInfo).Type != RouletteType.American) && this.Roulette.CurrAnimation != TableAnimationManager.TableAnimationState.VOICE_LESS);
				if (this.m_AnonceTrack)
				{
					this.m_CurrTrack = PayoutState.WeightAnimationState.TrackMap.ANONCE;
					// AnonceTrackList is indexed by the result's enum value.
					this.m_AnoncePos = this.Roulette.AnonceTrackList[(int)this.Roulette.Result].gameObject.transform.position;
				}
				else
				{
					this.m_CurrTrack = PayoutState.WeightAnimationState.TrackMap.RESULT;
				}
				// The target is the winning cell's tap view, raised by m_Height.
				this.m_ResultPos = this.Roulette.FindCellByTypes(new CellType[]
				{
					this.Roulette.Result
				}).m_TapView.transform.position + new Vector3(0f, this.m_Height, 0f);
			}

			/// <summary>
			/// Snaps the weight home and clears highlights whatever phase was reached, so an early
			/// stop leaves nothing mid-flight.
			/// </summary>
			public void Stop()
			{
				this.m_Weight.transform.position = this.m_Weight.GetDefaultPos();
				this.Roulette.Tablo.ResetActiveCells();
			}

			public void Update(float _Time)
			{
				switch (this.m_CurrTrack)
				{
				case PayoutState.WeightAnimationState.TrackMap.ANONCE:
					this.AnonceUpdate(_Time);
					break;
				case PayoutState.WeightAnimationState.TrackMap.RESULT:
					this.ResultUpdate(_Time);
					break;
				case PayoutState.WeightAnimationState.TrackMap.DEFAULT:
					this.DefaultUpdate(_Time);
					break;
				}
				this.SpellUpdate(_Time);
			}

			private void SpellUpdate(float _Time)
			{
				// In the last SPELL_BLINK_RATE seconds before m_StopSpellTime, the level falls
				// linearly from 1 to 0. For example, 0.1 s before the stop gives (0.1 / 0.2) =
				// 0.5.
				if (!Mathf.Approximately(this.m_StartSpellCellsTime, 0f) && _Time >= this.m_StopSpellTime - SPELL_BLINK_RATE)
				{
					float fadeLevel = (this.m_StopSpellTime - _Time) / SPELL_BLINK_RATE;
					if (fadeLevel == 0f)
					{
						this.Roulette.Tablo.ResetActiveCells();
					}
					else
					{
						this.Roulette.Tablo.SpellChancesAndSingleCellWithType(this.Roulette.Result, fadeLevel);
					}
				}
				else if (!Mathf.Approximately(this.m_StartSpellCellsTime, 0f))
				{
					// The period of 0.4 s is two blink rates: the level rises over 0.2 s and falls
					// over the next 0.2 s. For example, 0.3 s into a period gives 1.5, which is
					// mirrored to 2 - 1.5 = 0.5. After 2.5 periods (1 s) the level is held at
					// full.
					float blinkPeriods = (_Time - this.m_StartSpellCellsTime) / 0.4f;
					float blinkTime = Mathf.Repeat(_Time - this.m_StartSpellCellsTime, 0.4f);
					float blinkLevel = blinkTime / SPELL_BLINK_RATE;
					blinkLevel = ((blinkLevel <= 1f) ? blinkLevel : (2f - blinkLevel));
					if (blinkPeriods >= 2.5f)
					{
						blinkLevel = 1f;
					}
					this.Roulette.Tablo.SpellChancesAndSingleCellWithType(this.Roulette.Result, blinkLevel);
				}
			}

			private void AnonceUpdate(float _Time)
			{
				float moveStartTime = this.StartTime;
				float moveStopTime = moveStartTime + MOVE_TIME;
				// Phase runs from 0 at StartTime to 1 after MOVE_TIME. For example, StartTime 1.5
				// at time 1.75 gives 0.5. The sound plays once, on the frame the phase reaches 1
				// and the track switches to RESULT.
				float phase = (moveStopTime != moveStartTime) ? ((_Time - moveStartTime) / (moveStopTime - moveStartTime)) : 1f;
				this.UpdateWeight(phase, this.m_Weight.GetDefaultPos(), this.m_AnoncePos);
				if (phase >= 1f)
				{
					if (this.m_CurrTrack == PayoutState.WeightAnimationState.TrackMap.ANONCE)
					{
						this.PLaySound();
					}
					this.m_CurrTrack = PayoutState.WeightAnimationState.TrackMap.RESULT;
				}
			}

			private void ResultUpdate(float _Time)
			{
				// With the announce track, the result move waits for the announce move plus the
				// stay, so it starts at StartTime + 1.0; without it, it starts at StartTime.
				float moveStartTime = (!this.m_AnonceTrack) ? this.StartTime : (this.StartTime + MOVE_TIME + STAY_ANONCE_TIME);
				float moveStopTime = moveStartTime + MOVE_TIME;
				float phase = (moveStopTime != moveStartTime) ? ((_Time - moveStartTime) / (moveStopTime - moveStartTime)) : 1f;
				Vector3 from = (!this.m_AnonceTrack) ? this.m_Weight.GetDefaultPos() : this.m_AnoncePos;
				this.UpdateWeight(phase, from, this.m_ResultPos);
				if (phase >= 1f)
				{
					// Arrival work runs once: sound, screenshot time, the switch to DEFAULT and
					// the start of blinking. The screenshot is delayed 1 s on tables that skip the
					// announce track.
					if (this.m_CurrTrack == PayoutState.WeightAnimationState.TrackMap.RESULT)
					{
						this.PLaySound();
						this.m_ScreenshotTime = _Time + ((!this.ShouldTakeScreenshotWithDelay()) ? 0f : 1f);
					}
					this.m_CurrTrack = PayoutState.WeightAnimationState.TrackMap.DEFAULT;
					this.Roulette.Tablo.ResetActiveCells();
					if (Mathf.Approximately(0f, this.m_StartSpellCellsTime))
					{
						this.m_StartSpellCellsTime = _Time;
					}
				}
			}

			private bool ShouldTakeScreenshotWithDelay()
			{
				RouletteTableInfo rouletteTableInfo = this.Roulette.Session.Table as RouletteTableInfo;
				// Works out as American || VOICE_LESS, which is the opposite of the announce-track
				// test in Start, evaluated again now.
				return rouletteTableInfo.Type == RouletteType.American || (rouletteTableInfo.Type != RouletteType.American && this.Roulette.CurrAnimation == TableAnimationManager.TableAnimationState.VOICE_LESS);
			}

			private void DefaultUpdate(float _Time)
			{
				// The return move takes the last MOVE_TIME before StopTime. Earlier the phase is
				// negative, and Vector3.Lerp clamps t to 0, so the weight stays on the result.
				float moveStartTime = this.StopTime - MOVE_TIME;
				float moveStopTime = this.StopTime;
				float phase = (moveStopTime != moveStartTime) ? ((_Time - moveStartTime) / (moveStopTime - moveStartTime)) : 1f;
				// The screenshot fires only when the local player did not win; for a winning
				// account, PushChipsCascadeState.Start takes it. Pushing the time past StopTime
				// stops it repeating.
				if (_Time >= this.m_ScreenshotTime)
				{
					this.TakeScreenshotIfRequired(!this.m_IWin, 0f);
					this.m_ScreenshotTime = this.StopTime + 1f;
				}
				this.UpdateWeight(phase, this.m_ResultPos, this.m_Weight.GetDefaultPos());
				// IsPlaying makes the return sound play only once.
				if (phase >= 1f && !this.IsPlaying)
				{
					this.PLaySound();
					this.IsPlaying = true;
				}
			}

			/// <summary>
			/// When the control bar asks for a screenshot, it captures around the screenshot
			/// button, opens the screenshot dialog and disables screenshots. Otherwise it captures
			/// and stores the image on the control bar and enables screenshots. Each callback
			/// checks the objects it touches before using them.
			/// </summary>
			private void TakeScreenshotIfRequired(bool _Condition, float _Time = 0f)
			{
				if (_Condition)
				{
					if (this.Roulette.GUIControlBar.ShouldMakeScreenshot)
					{
						ScreenshotManager.instance.TakeScreenshot(delegate(Texture2D _Screenshot)
						{
							if (this.Roulette.IsNotNULL() && (bool)_Screenshot)
							{
								UIDialogScreenshot.Instantiate(_Screenshot);
							}
						}, this.Roulette.GUIControlBar.ScreenshotButtonRect.center, true, _Time, true);
						this.Roulette.GUIControlBar.EnableScreenshots(false);
					}
					else
					{
						ScreenshotManager.instance.TakeScreenshot(delegate(Texture2D _Screenshot)
						{
							if (this.Roulette.IsNotNULL() && this.Roulette.GUIControlBar.IsNotNULL() && (bool)_Screenshot)
							{
								this.Roulette.GUIControlBar.Screenshot = _Screenshot;
							}
						}, Vector2.zero, true, _Time, true);
						this.Roulette.GUIControlBar.EnableScreenshots(true);
					}
				}
			}

			/// <summary>
			/// Only the upper bound is clamped here; Vector3.Lerp itself clamps t below 0.
			/// </summary>
			private void UpdateWeight(float _Phase, Vector3 _From, Vector3 _To)
			{
				if (_Phase > 1f)
				{
					_Phase = 1f;
				}
				this.m_Weight.transform.position = Vector3.Lerp(_From, _To, _Phase);
			}

			private void PLaySound()
			{
				// "Weight" plays only when the result cell holds chips and the track is still
				// RESULT, that is, on arrival at the winning cell. The announce arrival and the
				// return home always play "WeightEmpty".
				Cell cell = this.Roulette.FindCellByTypes(new CellType[]
				{
					this.Roulette.Result
				});
				if (cell.Chips.Count > 0 && this.m_CurrTrack == PayoutState.WeightAnimationState.TrackMap.RESULT)
				{
					this.Roulette.SoundStore.PlaySfx2D("Weight", -1f, false);
				}
				else
				{
					this.Roulette.SoundStore.PlaySfx2D("WeightEmpty", -1f, false);
				}
			}

			private enum TrackMap
			{
				ANONCE,
				RESULT,
				DEFAULT
			}
		}

		/// <summary>
		/// Holds winning chips so they can be placed again for the next round. Start picks the
		/// chips that have an owner and non-zero wins and resets each player's TotalBet. Stop
		/// re-places those chips for owners who are still seated and removes the rest. Update does
		/// nothing; all the work happens at the two boundaries.
		/// </summary>
		private class RepeatWinBetState : IState
		{
			private List<Chip> m_RepeatChips = new List<Chip>();

			/// <summary>
			/// PayoutState passes its own bet-chip list here.
			/// </summary>
			private List<Chip> m_FakeChips = new List<Chip>();

			public bool IsInited
			{
				get;
				set;
			}

			public float StartTime
			{
				get;
				private set;
			}

			public float StopTime
			{
				get;
				private set;
			}

			public Roulette Roulette
			{
				get;
				private set;
			}

			public RepeatWinBetState(Roulette _Roulette, float _StartTime, float _StopTime, List<Chip> _FakeChips)
			{
				this.StartTime = _StartTime;
				this.StopTime = _StopTime;
				this.Roulette = _Roulette;
				this.m_FakeChips = _FakeChips;
			}

			public void Start()
			{
				DialogManager.instance.Hide();
				// Game events are delayed from this point while the payout finishes.
				EventManager.instance.StartDelayEvents(EventManager.GameEventTypes);
				foreach (Chip fakeChip in this.m_FakeChips)
				{
					if (!(fakeChip.Owner == null || fakeChip.Wins == 0L))
					{
						this.m_RepeatChips.Add(fakeChip);
					}
				}
				foreach (PlayerRoulette player in this.Roulette.Players)
				{
					if (player != null)
					{
						player.TotalBet = 0.0;
					}
				}
			}

			public void Stop()
			{
				foreach (Chip repeatChip in this.m_RepeatChips)
				{
					// ChipAnimator.RepeatChip re-places the chip on its cell at its cost, for an
					// owner who has not left.
					if (repeatChip != null && repeatChip.Owner != null && !repeatChip.Owner.Leave)
					{
						this.Roulette.ChipAnimator.RepeatChip(repeatChip, repeatChip.Owner as PlayerRoulette, repeatChip.Cell, repeatChip.Cost);
					}
					else if (repeatChip != null)
					{
						repeatChip.Remove();
					}
				}
			}

			public void Update(float _Time)
			{
			}
		}

		/// <summary>
		/// Pays out one winning player's group. The constructor collects the group's stake chips by
		/// cell, builds the list of chip types that stand for the winnings, and reports its own
		/// duration through the out parameter. Start creates those win chips in the group and
		/// schedules a move from the bank followed by a cascade into the player's tray. Update also
		/// marks the winner and sets LastWin at fixed points in the cascade.
		/// </summary>
		private class PayoutWinChips : IState
		{
			/// <summary>
			/// Per-cell record, keyed in m_WinCells by the cell's hash, of the stake chips on that
			/// cell and their summed profit.
			/// </summary>
			private class WinCell
			{
				public float Profit;

				public float ChipStackSpeed;

				public float DeltaTime;

				public float PrevTime;

				public Queue<Chip> m_WinChips = new Queue<Chip>();

				public List<Chip> m_StayChips = new List<Chip>();

				public Cell TargetCell
				{
					get;
					set;
				}
			}

			private const int MAX_STACKSNUM_FOR_WIN_CHIPS = 10;

			public const float FINISH_PAYOUT_DELAY = 1f;

			private const float TIME_TO_MOVE_TO_TRAY = 1.5f;

			private StatesPool m_SubState = new StatesPool();

			/// <summary>
			/// Maps a cell hash to its WinCell, so that chips on the same cell share one entry.
			/// </summary>
			private Hashtable m_WinCells = new Hashtable();

			/// <summary>
			/// -1 means done or not scheduled; Start sets the time and Update resets it after
			/// firing once.
			/// </summary>
			private float m_SpellWinnerTime = -1f;

			private float m_UpdateWinMoneyTime = -1f;

			private List<ChipType> m_WinChipsTypeList;

			public bool IsInited
			{
				get;
				set;
			}

			public float StartTime
			{
				get;
				private set;
			}

			public float StopTime
			{
				get;
				private set;
			}

			public Roulette Roulette
			{
				get;
				private set;
			}

			private ChipAnimator.Group Group
			{
				get;
				set;
			}

			private bool IsPlaying
			{
				get;
				set;
			}

			public PayoutWinChips(Roulette _Roulette, float _StartTime, ChipAnimator.Group _Group, out float _StopTimeRef)
			{
				this.StartTime = _StartTime;
				this.Group = _Group;
				this.Roulette = _Roulette;
				this.IsPlaying = false;
				this.InitChipsCollections();
				this.StopTime = this.StartTime + this.CalcPayoutDuration();
				_StopTimeRef = this.StopTime;
			}

			/// <summary>
			/// Adds 1.5 s for the bank move, 0.5 s per animated stack and the 1 s finish delay. The
			/// local account animates every stack; other owners count as one stack. For example, an
			/// own win in 3 stacks gives 1.5 + 1.5 + 1 = 4.0 s, and another player's win gives 3.0
			/// s.
			/// </summary>
			private float CalcPayoutDuration()
			{
				float duration = 1.5f;
				List<List<ChipType>> chipTypeStacks = this.Roulette.ChipAnimator.SeparateByStacks(this.m_WinChipsTypeList);
				int animatedStackCount = (this.Group.Owner != null && this.Group.Owner.Info.ID == Account.instance.ID) ? chipTypeStacks.Count : 1;
				duration += PayoutState.PushChipsCascadeState.ONE_STACK_ANIMATION_TIME_FULL * (float)animatedStackCount;
				duration += FINISH_PAYOUT_DELAY;
				return duration;
			}

			private void InitChipsCollections()
			{
				foreach (ChipAnimator.Stack stack in this.Group.Stacks.Values)
				{
					if (stack != null)
					{
						foreach (Chip chip in stack.Chips)
						{
							if (!(chip == null) && !(chip.Cell == null))
							{
								if (!this.m_WinCells.ContainsKey(chip.Cell.Hash))
								{
									PayoutState.PayoutWinChips.WinCell newWinCell = new PayoutState.PayoutWinChips.WinCell
									{
										TargetCell = chip.Cell
									};
									this.m_WinCells[chip.Cell.Hash] = newWinCell;
								}
								(this.m_WinCells[chip.Cell.Hash] as PayoutState.PayoutWinChips.WinCell).Profit += (float)(chip.Wins - chip.Cost);
								(this.m_WinCells[chip.Cell.Hash] as PayoutState.PayoutWinChips.WinCell).m_StayChips.Add(chip);
							}
						}
					}
				}
				List<ChipType> winChipTypes = new List<ChipType>();
				foreach (PayoutState.PayoutWinChips.WinCell winCell in this.m_WinCells.Values)
				{
					foreach (Chip stayChip in winCell.m_StayChips)
					{
						// Each stake chip adds one chip of its own type per multiple of its cost
						// won. For example, cost 10 with wins 360 gives (350) / 10 = 35 chips.
						long winChipCount = (stayChip.Wins - stayChip.Cost) / stayChip.Cost;
						for (int i = 0; i < (int)winChipCount; i++)
						{
							winChipTypes.Add(stayChip.Type);
						}
					}
				}
				if (this.Group.Owner != null && this.Group.Owner.Info.ID == Account.instance.ID)
				{
					// For the local account, the chips are first limited to 10 stacks. If they
					// still spill by 1 to 9 stacks, they are clamped again to 10 minus the
					// overflow; for example, 12 stacks gives an overflow of 2 and a second clamp
					// to 8.
					winChipTypes = this.Roulette.ChipAnimator.ClampChipsStackFast(winChipTypes, MAX_STACKSNUM_FOR_WIN_CHIPS, true);
					int stackOverflow = this.Roulette.ChipAnimator.GetStackNumByTypes(winChipTypes) - MAX_STACKSNUM_FOR_WIN_CHIPS;
					if (stackOverflow > 0 && stackOverflow < MAX_STACKSNUM_FOR_WIN_CHIPS)
					{
						winChipTypes = this.Roulette.ChipAnimator.ClampChipsStackFast(winChipTypes, MAX_STACKSNUM_FOR_WIN_CHIPS - stackOverflow, true);
					}
				}
				else
				{
					// For other players, ChipMath.ChangeDownChips converts the types, and the list
					// is cut to the first 20 chips.
					winChipTypes = ChipMath.ChangeDownChips(this.Roulette, winChipTypes, true, int.MaxValue);
					if (winChipTypes.Count > 20)
					{
						winChipTypes.RemoveRange(20, winChipTypes.Count - 20);
					}
				}
				this.m_WinChipsTypeList = winChipTypes;
			}

			public void Start()
			{
				foreach (PayoutState.PayoutWinChips.WinCell winCell in this.m_WinCells.Values)
				{
					winCell.ChipStackSpeed = ((winCell.m_WinChips.Count == 0) ? 0f : (Mathf.Floor(this.StopTime - this.StartTime) / (float)winCell.m_WinChips.Count));
					winCell.ChipStackSpeed *= 0.5f;
					winCell.PrevTime = this.StartTime;
					// Takes this cell's stake chips out of the group's stack lists and clears any
					// stack left empty, so the group holds only the win chips linked below.
					foreach (ChipAnimator.Stack stack in this.Group.Stacks.Values)
					{
						List<Chip> chipsToRemove = new List<Chip>();
						foreach (Chip stackChip in stack.Chips)
						{
							if (!(stackChip == null) && !(stackChip.Cell == null) && winCell.m_StayChips.Contains(stackChip))
							{
								chipsToRemove.Add(stackChip);
							}
						}
						foreach (Chip removedChip in chipsToRemove)
						{
							if (removedChip != null)
							{
								stack.Chips.Remove(removedChip);
							}
						}
						if (stack.Chips.Count == 0)
						{
							stack.Clear();
						}
					}
				}
				foreach (ChipType chipType in this.m_WinChipsTypeList)
				{
					Chip chip = this.Roulette.ChipStore.CreateChip(this.Group.Owner, chipType, false);
					this.Group.Link(this.Roulette, this.Roulette.ChipAnimator, chip.Cost, chip, true);
				}
				// Example: StartTime 5.5, StopTime 9.5. The bank move runs 5.5–7.0, the cascade
				// 7.0–8.5, the winner is marked at 7.0, and LastWin is set at 7.0 + 1.5 × 0.2 =
				// 7.3.
				float bankMoveStopTime = this.StartTime + 1.5f;
				float cascadeStartTime = bankMoveStopTime;
				float cascadeStopTime = this.StopTime - FINISH_PAYOUT_DELAY;
				this.m_SubState.Add(new PayoutState.PayoutSubState(this.Roulette, this.StartTime, bankMoveStopTime, this.Group, false, delegate(ChipAnimator.Group _Group)
				{
					_Group.GetChipsFromBank();
				}));
				this.m_SubState.Add(new PayoutState.PushChipsCascadeState(this.Roulette, cascadeStartTime, cascadeStopTime, this.Group));
				this.m_SpellWinnerTime = cascadeStartTime;
				float winMoneyUpdatePhase = 0.2f;
				this.m_UpdateWinMoneyTime = cascadeStartTime + (cascadeStopTime - cascadeStartTime) * winMoneyUpdatePhase;
				this.m_SubState.Start(this.StartTime);
			}

			public void Stop()
			{
				// Running Update at StopTime first makes the winner mark and LastWin fire even
				// when the state is stopped early.
				this.Update(this.StopTime);
				this.m_SubState.Stop();
			}

			public void Update(float _Time)
			{
				this.m_SubState.Update(_Time);
				if (this.m_SpellWinnerTime != -1f && _Time >= this.m_SpellWinnerTime)
				{
					this.Roulette.GUIPlayersAnim.SetWinner(this.Group.Owner);
					this.m_SpellWinnerTime = -1f;
				}
				if (this.m_UpdateWinMoneyTime != -1f && _Time > this.m_UpdateWinMoneyTime)
				{
					this.Group.Owner.LastWin = this.Group.Wins;
					this.m_UpdateWinMoneyTime = -1f;
				}
			}
		}

		/// <summary>
		/// Flies every chip of a group to its target: the owner's chip tray, or lose-bank positions
		/// when the group has no owner. Start records each chip's start position, splits the chips
		/// into stacks (one stack unless the owner is the local account) and sorts each stack top
		/// first. Update times each chip's flight within its stack's slot; an arriving chip is
		/// added to the tray and removed. Finish sets LastWin and clears the group, once.
		/// </summary>
		private class PushChipsCascadeState : IState
		{
			public const float ONE_STACK_ANIMATION_TIME_FULL = 0.5f;

			private bool m_Done;

			private List<Chip> m_AnimChips = new List<Chip>();

			private List<List<Chip>> m_Stacks = new List<List<Chip>>();

			/// <summary>
			/// Frame in which Start asked for a screenshot; Update moves nothing during that frame.
			/// </summary>
			private int m_ScreenshotFrame = -1;

			public bool IsInited
			{
				get;
				set;
			}

			public float StartTime
			{
				get;
				private set;
			}

			public float StopTime
			{
				get;
				private set;
			}

			private Roulette Roulette
			{
				get;
				set;
			}

			private ChipAnimator.Group Group
			{
				get;
				set;
			}

			public PushChipsCascadeState(Roulette _Roulette, float _StartTime, float _StopTime, ChipAnimator.Group _Group)
			{
				this.Roulette = _Roulette;
				this.StartTime = _StartTime;
				this.StopTime = _StopTime;
				this.Group = _Group;
			}

			public void Start()
			{
				foreach (ChipAnimator.Stack stack in this.Group.Stacks.Values)
				{
					foreach (Chip chip in stack.Chips)
					{
						if (!(chip == null))
						{
							this.m_AnimChips.Add(chip);
							chip.Source = chip.transform.position;
						}
					}
				}
				if (this.Group.Owner != null && this.Group.Owner.Info.ID == Account.instance.ID)
				{
					this.m_Stacks = this.Roulette.ChipAnimator.SeparateByStacks(this.m_AnimChips);
				}
				else
				{
					this.m_Stacks = new List<List<Chip>>();
					this.m_Stacks.Add(this.m_AnimChips);
				}
				using (List<List<Chip>>.Enumerator stackEnumerator = this.m_Stacks.GetEnumerator())
				{
					while (stackEnumerator.MoveNext())
					{
						stackEnumerator.Current.Sort(new Comparison<Chip>(this.CompareChips));
					}
				}
				// The owner's panel switches to showing last win, counting up from 0.
				if (this.Group.Owner != null && !this.Group.Owner.Leave)
				{
					this.Roulette.GUIPlayersAnim.SetDisplayMoneyMode(this.Group.Owner.Info.ID, GUIPlayerView.CurrentDisplayMoneyMode.LastWin);
					this.Roulette.GUIPlayersAnim.SetDisplayMoneyStartPoint(this.Group.Owner.Info.ID, 0.0);
				}
				// A screenshot is taken only for the account's own group when it has wins and the
				// owner has not left.
				if (this.Group.Owner != null && !this.Group.Owner.Leave && this.Group.Owner.Info.IsAccount && this.Group.Wins > 0L)
				{
					if (this.Roulette.GUIControlBar.ShouldMakeScreenshot)
					{
						ScreenshotManager.instance.TakeScreenshot(delegate(Texture2D _Screenshot)
						{
							if (this.Roulette.IsNotNULL() && (bool)_Screenshot)
							{
								UIDialogScreenshot.Instantiate(_Screenshot);
							}
						}, this.Roulette.GUIControlBar.ScreenshotButtonRect.center, true, 0f, true);
						this.Roulette.GUIControlBar.EnableScreenshots(false);
					}
					else
					{
						ScreenshotManager.instance.TakeScreenshot(delegate(Texture2D _Screenshot)
						{
							if (this.Roulette.IsNotNULL() && this.Roulette.GUIControlBar.IsNotNULL() && (bool)_Screenshot)
							{
								this.Roulette.GUIControlBar.Screenshot = _Screenshot;
							}
						}, true, true);
						this.Roulette.GUIControlBar.EnableScreenshots(true);
					}
					this.m_ScreenshotFrame = Time.frameCount;
				}
			}

			private int CompareChips(Chip _X, Chip _Y)
			{
				if (_X == null || _Y == null)
				{
					return 0;
				}
				// Higher chips sort first, so each stack empties from the top down.
				return (_X.transform.position.y >= _Y.transform.position.y) ? -1 : 1;
			}

			public void Stop()
			{
				this.Update(this.StopTime);
				this.Finish();
			}

			/// <summary>
			/// The progress value only decides when Finish runs; each chip has its own flight
			/// window.
			/// </summary>
			public void Update(float _Time)
			{
				if (Time.frameCount == this.m_ScreenshotFrame)
				{
					return;
				}
				if (this.m_Done)
				{
					return;
				}
				if (this.Group.Owner != null && this.Group.Owner.Leave)
				{
					this.Finish();
					return;
				}
				float progress = (!Mathf.Approximately(0f, this.StopTime - this.StartTime)) ? ((_Time - this.StartTime) / (this.StopTime - this.StartTime)) : 1f;
				int stackIndex = -1;
				float slotOffset = 0f;
				foreach (List<Chip> stackChips in this.m_Stacks)
				{
					stackIndex++;
					// A slot gets 0.025 s per chip in the stack, or a fixed 0.5 s (20 chips'
					// worth) when there is a single stack. Slots follow one another from
					// StartTime.
					float slotDuration = 0.025f * (float)((this.m_Stacks.Count != 1) ? stackChips.Count : 20);
					float slotStartTime = this.StartTime + slotOffset;
					slotOffset += slotDuration;
					float distanceScale = 5f;
					// The slowdown rises from 0 for the first stack to 0.2 for the last, so later
					// stacks take a larger share of their slot. For example, with 10 chips in the
					// first of two stacks (slot 0.25 s), a chip 2.5 away gets fraction 0.225,
					// which is a flight of 0.056 s, with starts spaced (0.25 - 0.056) / 10 ≈ 0.019
					// s apart.
					float slowdown = (this.m_Stacks.Count > 1) ? ((float)stackIndex / (float)(this.m_Stacks.Count - 1)) : 0f;
					slowdown *= 0.2f;
					float maxFlightFraction = 0.35f + slowdown;
					float minFlightFraction = 0.1f + slowdown;
					for (int i = 0; i < stackChips.Count; i++)
					{
						Chip chip = stackChips[i];
						if (!(chip == null))
						{
							Vector3 chipTarget = this.GetTarget(chip);
							float distance = (chip.Source - chipTarget).magnitude;
							// Each chip's flight takes a fraction of the slot between minFlightFraction and
							// maxFlightFraction, scaled by distance over 5. Starts are staggered across what is
							// left of the slot.
							float flightFraction = minFlightFraction + distance / distanceScale * (maxFlightFraction - minFlightFraction);
							float flightDuration = flightFraction * slotDuration;
							float startStagger = (slotDuration - flightDuration) / (float)stackChips.Count;
							float flightStartTime = slotStartTime + (float)i * startStagger;
							float flightStopTime = flightStartTime + flightDuration;
							float flightPhase = Mathf.Approximately(0f, flightStopTime - flightStartTime) ? 1f : ((_Time - flightStartTime) / (flightStopTime - flightStartTime));
							// A hidden chip appears when its flight begins, and the group drops it
							// from its active stacks.
							if (flightPhase > 0f && chip.Invisible)
							{
								chip.Enable(true);
								chip.LabelDisabled = false;
								chip.Invisible = false;
								this.Group.RemoveChipFromActiveChipStacks();
							}
							flightPhase = Mathf.Clamp01(flightPhase);
							if (flightPhase > 0f)
							{
								this.UpdateChip(chip, flightPhase, chipTarget);
							}
						}
					}
				}
				if (progress >= 1f)
				{
					this.Finish();
				}
			}

			private void Finish()
			{
				if (!this.m_Done)
				{
					if (this.Group.Owner != null && !this.Group.Owner.Leave)
					{
						this.Group.Owner.LastWin = this.Group.Wins;
					}
					this.Group.Clear();
					this.m_Done = true;
				}
			}

			private void UpdateChip(Chip _Chip, float _Phase, Vector3 _Target)
			{
				if (_Chip == null)
				{
					return;
				}
				_Chip.transform.position = Vector3.Lerp(_Chip.Source, _Target, _Phase);
				// On arrival, the sound plays, a chip of the same type is added at the end of the
				// owner's tray, and the flying chip is removed.
				if (_Phase >= 1f)
				{
					this.Roulette.PlayPlaceNextChipSfx();
					GUIChipTray chipTray = null;
					if (this.Roulette.GUIPlayersAnim.GetChipTray(this.Group.Owner, ref chipTray) && chipTray != null)
					{
						chipTray.AddChipInTheEnd(_Chip.Owner, _Chip.Type, true, false);
					}
					_Chip.Remove();
				}
			}

			private Vector3 GetTarget(Chip _Chip)
			{
				// Returns Vector3.zero when the owner has no tray. Bank chips aim at their
				// lose-bank slot, raised along up by the value of MOVE_CHIPS_IN_BANK_TIME.
				if (!this.BankChips())
				{
					GUIChipTray chipTray = null;
					if (!this.Roulette.GUIPlayersAnim.GetChipTray(this.Group.Owner, ref chipTray))
					{
						return Vector3.zero;
					}
					if (chipTray == null)
					{
						return Vector3.zero;
					}
					return chipTray.GetInputPos(this.Group.Owner, ChipType.Unknown);
				}
				else
				{
					return this.Roulette.ChipAnimator.GetChipPosInLoseBank(_Chip) + Vector3.up * PayoutState.MOVE_CHIPS_IN_BANK_TIME;
				}
			}

			private bool BankChips()
			{
				return this.Group.Owner == null;
			}
		}

		/// <summary>
		/// Moves one chip group over a time window. Start runs the supplied delegate to set up the
		/// move, takes the chips off their cells and places them at their Source positions. Update
		/// advances the group by progress, fades chips if the player left and plays a removal sound
		/// once. Stop finishes the group and optionally fades all chips out.
		/// </summary>
		private class PayoutSubState : IState
		{
			private Action<ChipAnimator.Group> m_GroupMoveMapDelegate;

			public bool IsInited
			{
				get;
				set;
			}

			public float StartTime
			{
				get;
				private set;
			}

			public float StopTime
			{
				get;
				private set;
			}

			public Roulette Roulette
			{
				get;
				private set;
			}

			private ChipAnimator.Group Group
			{
				get;
				set;
			}

			private bool IsPlaying
			{
				get;
				set;
			}

			private bool FadeOut
			{
				get;
				set;
			}

			public PayoutSubState(Roulette _Roulette, float _StartTime, float _StopTime, ChipAnimator.Group _Group, bool _FadeOut, Action<ChipAnimator.Group> _Delegate)
			{
				this.StartTime = _StartTime;
				this.StopTime = _StopTime;
				this.Group = _Group;
				this.Roulette = _Roulette;
				this.IsPlaying = false;
				this.FadeOut = _FadeOut;
				this.m_GroupMoveMapDelegate = _Delegate;
			}

			public void Start()
			{
				if (this.m_GroupMoveMapDelegate != null)
				{
					this.m_GroupMoveMapDelegate(this.Group);
				}
				foreach (ChipAnimator.Stack stack in this.Group.Stacks.Values)
				{
					foreach (Chip chip in stack.Chips)
					{
						// Chips are detached from their cells before moving, so the cells no
						// longer hold them.
						if (chip.Cell != null)
						{
							chip.Cell.RemoveChip(chip);
						}
					}
				}
				foreach (ChipAnimator.Stack stack in this.Group.Stacks.Values)
				{
					foreach (Chip chip in stack.Chips)
					{
						if (!(chip == null))
						{
							chip.transform.position = chip.Source;
						}
					}
				}
			}

			public void Stop()
			{
				this.Group.Finish();
				if (this.Group.Owner != null && this.Group.Owner.Leave)
				{
					this.Group.Clear();
				}
				if (this.FadeOut)
				{
					this.Roulette.ChipAnimator.FadeOut(1f);
					this.Roulette.ChipAnimator.Clear();
				}
			}

			public void Update(float _Time)
			{
				if (this.Group.Complete)
				{
					return;
				}
				// The duration is clamped to [0.01, 0.7], so longer windows finish early. For
				// example, the 1 s lose move and the 1.5 s bank move both reach progress 1 after
				// 0.7 s.
				float progress = (this.StopTime != this.StartTime) ? ((_Time - this.StartTime) / Mathf.Clamp(this.StopTime - this.StartTime, 0.01f, PayoutState.MOVE_CHIPS_IN_BANK_TIME)) : 1f;
				if (this.Group.PlayerLeave)
				{
					foreach (ChipAnimator.Stack stack in this.Group.Stacks.Values)
					{
						foreach (Chip chip in stack.Chips)
						{
							// Reads the shared colour but writes to .material, which gives the
							// chip its own material, so the alpha fade touches only that chip.
							Color color = chip.GetComponent<Renderer>().sharedMaterial.color;
							chip.GetComponent<Renderer>().material.color = new Color(color.r, color.g, color.b, 1f - progress);
						}
					}
					if (progress >= 1f)
					{
						this.Group.Finish();
					}
				}
				if (!this.IsPlaying)
				{
					// The sound plays on the first Update: the single-chip sound for one chip, the
					// all-chips sound for more, and none for an empty group.
					if (this.Group.ChipsQty == 1)
					{
						this.Roulette.PlayRemoveOneChipSfx();
					}
					else if (this.Group.ChipsQty > 1)
					{
						this.Roulette.PlayRemoveAllChipSfx();
					}
					this.IsPlaying = true;
				}
				this.Group.Update(progress);
				if (this.FadeOut)
				{
					this.Roulette.ChipAnimator.FadeOut(Mathf.Sqrt(progress));
				}
				if (progress >= 1f)
				{
					this.Group.Finish();
				}
			}
		}

		private const float REPEAT_BETS_TIME = 0.5f;

		private const float NON_WIN_PAYOUT_TIME = 1f;

		/// <summary>
		/// Chip sub-states, run alongside m_WeightState, which holds only the weight animation.
		/// </summary>
		private StatesPool m_SubState = new StatesPool();

		private StatesPool m_WeightState = new StatesPool();

		private const float MOVE_CHIPS_IN_BANK_TIME = 0.7f;

		private const float MOVE_CHIPS_FROM_BANK_TIME = 1f;

		/// <summary>
		/// Chips on the table when payout starts; a null argument becomes an empty list.
		/// </summary>
		private List<Chip> m_BetChips = new List<Chip>();

		private float m_WeightHeight;

		/// <summary>
		/// Called at the end of Start with the computed StopTime.
		/// </summary>
		private Action<float> m_SetPayoutTime;

		private const float MIN_DURATION = 4f;

		public bool IsInited
		{
			get;
			set;
		}

		public float StartTime
		{
			get;
			private set;
		}

		public float StopTime
		{
			get;
			private set;
		}

		public Roulette Roulette
		{
			get;
			private set;
		}

		public RouletteBetInfo[] Bets
		{
			get;
			private set;
		}

		public PlayerInfo[] Players
		{
			get;
			private set;
		}

		public PayoutState(Roulette _Roulette, float _StartTime, PlayerInfo[] _Players, RouletteBetInfo[] _Bets, Action<float> _SetPayoutTime, List<Chip> _BetChips)
		{
			this.Roulette = _Roulette;
			this.StartTime = _StartTime;
			this.Bets = _Bets;
			this.Players = _Players;
			this.m_SetPayoutTime = _SetPayoutTime;
			this.m_BetChips = ((_BetChips == null) ? new List<Chip>() : _BetChips);
		}

		public void Start()
		{
			this.Roulette.GUICamera.SwitchToView(GUICameraRoulette.ViewModeRoulette.Perspective);
			this.Roulette.ChipAnimator.Clear();
			// Null entries are removed so the loop below can use every chip without checks.
			this.m_BetChips.RemoveAll((Chip _Chip) => _Chip == null);
			int straightUpWinCount = 0;
			foreach (Chip betChip in this.m_BetChips)
			{
				// A chip with a positive Payout wins CountWin plus its cost back; for example,
				// cost 10 and CountWin 350 gives 360. Any other chip gets 0.
				betChip.Wins = ((betChip.Payout <= 0L) ? 0L : (long)(betChip.Cell.CountWin(betChip.Cost, this.Roulette.Result) + betChip.Cost));
				// A chip is linked to its owner's group only if it won and the owner is still
				// seated. Otherwise it goes to an ownerless bank group.
				PlayerRoulette playerRoulette = (betChip.Wins != 0L && betChip.Owner != null && !betChip.Owner.Leave) ? (betChip.Owner as PlayerRoulette) : null;
				this.Roulette.ChipAnimator.Link(playerRoulette, betChip, playerRoulette == null);
				// Counts winning single-number chips on the result. Each one lifts the weight
				// 0.04, so 3 such chips give 0.12.
				if (betChip.Wins > 0L && betChip.Cell.Types.Length == 1 && this.Roulette.Result == betChip.Cell.Types[0])
				{
					straightUpWinCount++;
				}
			}
			this.m_WeightHeight = (float)straightUpWinCount * 0.04f;
			this.Roulette.ChipAnimator.Sort();
			this.m_SubState.Add(new PauseState(this.StartTime, this.StartTime + 2f));
			// The lead-in is 3 s on non-American tables and 2 s on American ones, plus the 1.5 s
			// weight delay, giving 4.5 or 3.5.
			float leadInTime = ((this.Roulette.Session.Table as RouletteTableInfo).Type != RouletteType.American) ? 3f : 2f;
			float weightStartDelay = 1.5f;
			leadInTime += weightStartDelay;
			float winPayoutDuration = 0f;
			float loseMoveStartTime = this.StartTime + leadInTime;
			for (int groupIndex = 0; groupIndex < this.Roulette.ChipAnimator.Groups.Count; groupIndex++)
			{
				if (this.Roulette.ChipAnimator.Groups[groupIndex].Owner == null)
				{
					// An ownerless group is a losing group. It is limited to 2 rows and moved out
					// over 1 s once the lead-in ends.
					this.Roulette.ChipAnimator.Groups[groupIndex].m_MaxRowCount = 2;
					float loseMoveStopTime = loseMoveStartTime + 1f;
					this.m_SubState.Add(new PayoutState.PayoutSubState(this.Roulette, loseMoveStartTime, loseMoveStopTime, this.Roulette.ChipAnimator.Groups[groupIndex], false, delegate(ChipAnimator.Group _Group)
					{
						_Group.MoveLoseChipsOut();
					}));
				}
				else
				{
					// Winning groups play one after another, starting 1 s after the losers leave.
					// winPayoutDuration adds up each group's duration, so each group starts when the one before
					// it ends.
					float winStartTime = this.StartTime + leadInTime + 1f + winPayoutDuration;
					float winStopTime;
					this.m_SubState.Add(new PayoutState.PayoutWinChips(this.Roulette, winStartTime, this.Roulette.ChipAnimator.Groups[groupIndex], out winStopTime));
					winPayoutDuration += winStopTime - winStartTime;
				}
			}
			// Total length is the announce and result lead-in, then the win cascades, then 0.5 s,
			// 1 s and 0.7 s of padding, with a 4 s minimum. For example, a European table with no
			// winners gives leadInTime = 4.5 and payoutDuration = max(4, 0.5 + 0 + 1 + 4.5 + 0.7) = 6.7. The
			// extra second added after the bank cascades makes the round 7.7 s long.
			float payoutDuration = Mathf.Max(MIN_DURATION, 0.5f + winPayoutDuration + 1f + leadInTime + 0.7f);
			// Each ownerless group cascades into the lose bank over the second after the padded
			// payout time.
			for (int groupIndex = 0; groupIndex < this.Roulette.ChipAnimator.Groups.Count; groupIndex++)
			{
				if (this.Roulette.ChipAnimator.Groups[groupIndex].Owner == null)
				{
					float bankCascadeStartTime = this.StartTime + payoutDuration;
					float bankCascadeStopTime = bankCascadeStartTime + 1f;
					this.m_SubState.Add(new PayoutState.PushChipsCascadeState(this.Roulette, bankCascadeStartTime, bankCascadeStopTime, this.Roulette.ChipAnimator.Groups[groupIndex]));
				}
			}
			payoutDuration += 1f;
			this.StopTime = this.StartTime + payoutDuration;
			// Payouts are summed per player from the server bet data, separately from the chip
			// animation. A spectator's view counts every bet as its own for the win and no-win
			// checks.
			Dictionary<ulong, double> payoutByPlayer = new Dictionary<ulong, double>();
			bool hasOwnWin = false;
			bool hasOwnBet = false;
			RouletteBetInfo[] bets = this.Bets;
			for (int betIndex = 0; betIndex < bets.Length; betIndex++)
			{
				RouletteBetInfo bet = bets[betIndex];
				if (!payoutByPlayer.ContainsKey(bet.PlayerID))
				{
					payoutByPlayer.Add(bet.PlayerID, 0.0);
				}
				payoutByPlayer[bet.PlayerID] += bet.Payout;
				if (this.Roulette.Session.Spectate || bet.PlayerID == Account.instance.ID)
				{
					hasOwnBet = true;
					if (bet.Payout > 0.0)
					{
						hasOwnWin = true;
					}
				}
			}
			// Starts after the win payouts and stops at StopTime, which is when the winning chips
			// are re-placed.
			this.m_SubState.Add(new PayoutState.RepeatWinBetState(this.Roulette, this.StartTime + 1f + winPayoutDuration, this.StopTime, this.m_BetChips));
			// The weight starts after the 1.5 s delay. Its blinking stops when the losing chips
			// start moving, or 0.5 s before the end when there are no chip groups.
			this.m_WeightState.Add(new PayoutState.WeightAnimationState(this.Roulette, this.StartTime + weightStartDelay, this.StopTime, this.m_WeightHeight, this.Roulette.Weight, payoutByPlayer.ContainsKey(Account.instance.ID) && payoutByPlayer[Account.instance.ID] > 0.0, (this.Roulette.ChipAnimator.Groups.Count != 0) ? loseMoveStartTime : (this.StopTime - 0.5f)));
			this.m_SubState.Start(this.StartTime);
			this.m_WeightState.Start(this.StartTime);
			if (this.Bets != null)
			{
				if (payoutByPlayer.ContainsKey(Account.instance.ID) && payoutByPlayer[Account.instance.ID] > 0.0)
				{
					this.Roulette.GUIInfoBar.EnableWinPanel(payoutByPlayer[Account.instance.ID]);
				}
				// Adds one dealer chat line for each seated player with a positive total payout,
				// with the amount in currency format.
				foreach (KeyValuePair<ulong, double> playerPayout in payoutByPlayer)
				{
					PlayerRoulette playerRoulette = this.Roulette.GetPlayerByID(playerPayout.Key) as PlayerRoulette;
					if (playerRoulette != null && playerPayout.Value > 0.0)
					{
						ChatText chatText = new ChatText();
						chatText.Text = Utility.StringFormat(Language.Get("HISTORY_PLAYERS_WIN", false, null), new object[]
						{
							playerRoulette.Info.Nick,
							playerPayout.Value.ToString("C", Utility.CurrencyFormatInfo)
						});
						chatText.Nick = Language.Get("DEALER", false, null);
						this.Roulette.AddChatText(chatText, false);
					}
				}
				// The dealer says NoWin only when the local side bet and nothing it bet paid out.
				if (hasOwnBet && !hasOwnWin)
				{
					this.Roulette.SendDealerMessage("NoWin");
				}
			}
			if (this.m_SetPayoutTime != null)
			{
				this.m_SetPayoutTime(this.StopTime);
			}
		}

		public void Stop()
		{
			// Stopping the pools stops each sub-state, which completes any unfinished motion. The
			// weight is then reset and benefits are checked against the final bets.
			this.m_SubState.Stop();
			this.m_WeightState.Stop();
			this.Roulette.Weight.transform.position = this.Roulette.Weight.GetDefaultPos();
			this.Roulette.CheckBenefits(this.Players, this.Bets);
		}

		/// <summary>
		/// Both pools get the same clock, so the weight and the chips stay in step.
		/// </summary>
		public void Update(float _Time)
		{
			this.m_SubState.Update(_Time);
			this.m_WeightState.Update(_Time);
		}
	}
}
