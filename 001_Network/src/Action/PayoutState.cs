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
		private class WeightAnimationState : IState
		{
			public const float STAY_ANONCE_TIME = 0.5f;

			public const float STAY_RESULT_TIME = 1.5f;

			public const float MOVE_TIME = 0.5f;

			private const float SPELL_CELLS_TIME = 3f;

			private const float SPELL_BLINK_RATE = 0.2f;

			private const int BLINK_NUM = 3;

			private bool m_AnonceTrack;

			private Vector3 m_AnoncePos;

			private float m_Height;

			private Vector3 m_ResultPos;

			private Weight m_Weight;

			private PayoutState.WeightAnimationState.TrackMap m_CurrTrack;

			private bool m_IWin;

			private float m_StartSpellCellsTime;

			private float m_StopSpellTime;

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
				// The announce track is skipped on American tables and in voiceless animation
				// mode. In those cases the marker goes straight to the result.
				this.m_AnonceTrack = (((this.Roulette.Session.Table as RouletteTableInfo).Type != RouletteType.American) && this.Roulette.CurrAnimation != TableAnimationManager.TableAnimationState.VOICE_LESS);
				if (this.m_AnonceTrack)
				{
					this.m_CurrTrack = PayoutState.WeightAnimationState.TrackMap.ANONCE;
					this.m_AnoncePos = this.Roulette.AnonceTrackList[(int)this.Roulette.Result].gameObject.transform.position;
				}
				else
				{
					this.m_CurrTrack = PayoutState.WeightAnimationState.TrackMap.RESULT;
				}
				this.m_ResultPos = this.Roulette.FindCellByTypes(new CellType[]
				{
					this.Roulette.Result
				}).m_TapView.transform.position + new Vector3(0f, this.m_Height, 0f);
			}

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
				// During the last 0.2 s before m_StopSpellTime the highlight fades linearly from 1
				// to 0. It resets only when _Time lands exactly on the stop time.
				if (!Mathf.Approximately(this.m_StartSpellCellsTime, 0f) && _Time >= this.m_StopSpellTime - 0.2f)
				{
					float num = (this.m_StopSpellTime - _Time) / 0.2f;
					if (num == 0f)
					{
						this.Roulette.Tablo.ResetActiveCells();
					}
					else
					{
						this.Roulette.Tablo.SpellChancesAndSingleCellWithType(this.Roulette.Result, num);
					}
				}
				else if (!Mathf.Approximately(this.m_StartSpellCellsTime, 0f))
				{
					// Before that, the highlight is a triangle wave with a 0.4 s period: up over
					// 0.2 s, down over 0.2 s. After 2.5 periods (1 s) it holds at full.
					float num2 = (_Time - this.m_StartSpellCellsTime) / 0.4f;
					float num3 = Mathf.Repeat(_Time - this.m_StartSpellCellsTime, 0.4f);
					float num4 = num3 / 0.2f;
					num4 = ((num4 <= 1f) ? num4 : (2f - num4));
					if (num2 >= 2.5f)
					{
						num4 = 1f;
					}
					this.Roulette.Tablo.SpellChancesAndSingleCellWithType(this.Roulette.Result, num4);
				}
			}

			private void AnonceUpdate(float _Time)
			{
				float num = this.StartTime;
				float num2 = num + 0.5f;
				float num3 = (num2 != num) ? ((_Time - num) / (num2 - num)) : 1f;
				this.UpdateWeight(num3, this.m_Weight.GetDefaultPos(), this.m_AnoncePos);
				if (num3 >= 1f)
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
				// With the announce track, the move to the result starts after the 0.5 s move to
				// the announce spot plus a 0.5 s stay.
				float num = (!this.m_AnonceTrack) ? this.StartTime : (this.StartTime + 0.5f + 0.5f);
				float num2 = num + 0.5f;
				float num3 = (num2 != num) ? ((_Time - num) / (num2 - num)) : 1f;
				Vector3 from = (!this.m_AnonceTrack) ? this.m_Weight.GetDefaultPos() : this.m_AnoncePos;
				this.UpdateWeight(num3, from, this.m_ResultPos);
				if (num3 >= 1f)
				{
					if (this.m_CurrTrack == PayoutState.WeightAnimationState.TrackMap.RESULT)
					{
						this.PLaySound();
						// The capture is taken 1 s later when there was no announce step, so the
						// marker has settled on the cell.
						this.m_ScreenshotTime = _Time + ((!this.ShouldTakeScreenshotWithDelay()) ? 0f : 1f);
					}
					this.m_CurrTrack = PayoutState.WeightAnimationState.TrackMap.DEFAULT;
					this.Roulette.Tablo.ResetActiveCells();
					// The blink clock starts only once. A zero value means it has not started,
					// which is why the spell checks compare it with zero.
					if (Mathf.Approximately(0f, this.m_StartSpellCellsTime))
					{
						this.m_StartSpellCellsTime = _Time;
					}
				}
			}

			private bool ShouldTakeScreenshotWithDelay()
			{
				RouletteTableInfo rouletteTableInfo = this.Roulette.Session.Table as RouletteTableInfo;
				return rouletteTableInfo.Type == RouletteType.American || (rouletteTableInfo.Type != RouletteType.American && this.Roulette.CurrAnimation == TableAnimationManager.TableAnimationState.VOICE_LESS);
			}

			private void DefaultUpdate(float _Time)
			{
				float num = this.StopTime - 0.5f;
				float num2 = this.StopTime;
				float num3 = (num2 != num) ? ((_Time - num) / (num2 - num)) : 1f;
				// This fires once, then is pushed past StopTime. The screenshot is taken only when
				// the local player did not win; wins are captured by the chip cascade instead.
				if (_Time >= this.m_ScreenshotTime)
				{
					this.TakeScreenshotIfRequired(!this.m_IWin, 0f);
					this.m_ScreenshotTime = this.StopTime + 1f;
				}
				this.UpdateWeight(num3, this.m_ResultPos, this.m_Weight.GetDefaultPos());
				if (num3 >= 1f && !this.IsPlaying)
				{
					this.PLaySound();
					this.IsPlaying = true;
				}
			}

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
				Cell cell = this.Roulette.FindCellByTypes(new CellType[]
				{
					this.Roulette.Result
				});
				// "Weight" plays only on arrival at the result cell and only if chips sit there.
				// Every other arrival plays the empty sound.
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

		private class RepeatWinBetState : IState
		{
			private List<Chip> m_RepeatChips = new List<Chip>();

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
				EventManager.instance.StartDelayEvents(EventManager.GameEventTypes);
				foreach (Chip current in this.m_FakeChips)
				{
					// Only chips that have an owner and won are repeated. Every other fake chip is
					// ignored.
					bool flag = current.Owner == null || current.Wins == 0L;
					if (!flag)
					{
						this.m_RepeatChips.Add(current);
					}
				}
				foreach (PlayerRoulette current2 in this.Roulette.Players)
				{
					if (current2 != null)
					{
						// Bet totals are reset before the repeated chips are placed again.
						current2.TotalBet = 0.0;
					}
				}
			}

			public void Stop()
			{
				foreach (Chip current in this.m_RepeatChips)
				{
					// Winning chips are re-placed for owners still at the table. Chips of players
					// who left are removed.
					if (current != null && current.Owner != null && !current.Owner.Leave)
					{
						this.Roulette.ChipAnimator.RepeatChip(current, current.Owner as PlayerRoulette, current.Cell, current.Cost);
					}
					else if (current != null)
					{
						current.Remove();
					}
				}
			}

			public void Update(float _Time)
			{
			}
		}

		private class PayoutWinChips : IState
		{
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

			private Hashtable m_WinCells = new Hashtable();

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

			private float CalcPayoutDuration()
			{
				float num = 1.5f;
				List<List<ChipType>> list = this.Roulette.ChipAnimator.SeparateByStacks(this.m_WinChipsTypeList);
				// Only the local player's own group animates stack by stack, adding 0.5 s per
				// stack. Other players count as a single stack. For example, 3 own stacks give 1.5
				// + 1.5 + 1 = 4 s.
				int num2 = (this.Group.Owner != null && this.Group.Owner.Info.ID == Account.instance.ID) ? list.Count : 1;
				num += 0.5f * (float)num2;
				num += 1f;
				return num;
			}

			private void InitChipsCollections()
			{
				foreach (ChipAnimator.Stack current in this.Group.Stacks.Values)
				{
					if (current != null)
					{
						foreach (Chip current2 in current.Chips)
						{
							if (!(current2 == null) && !(current2.Cell == null))
							{
								if (!this.m_WinCells.ContainsKey(current2.Cell.Hash))
								{
									PayoutState.PayoutWinChips.WinCell value = new PayoutState.PayoutWinChips.WinCell
									{
										TargetCell = current2.Cell
									};
									this.m_WinCells[current2.Cell.Hash] = value;
								}
								(this.m_WinCells[current2.Cell.Hash] as PayoutState.PayoutWinChips.WinCell).Profit += (float)(current2.Wins - current2.Cost);
								(this.m_WinCells[current2.Cell.Hash] as PayoutState.PayoutWinChips.WinCell).m_StayChips.Add(current2);
							}
						}
					}
				}
				List<ChipType> list = new List<ChipType>();
				foreach (PayoutState.PayoutWinChips.WinCell winCell in this.m_WinCells.Values)
				{
					foreach (Chip current3 in winCell.m_StayChips)
					{
						// This is integer division, so each chip yields a whole number of winning
						// chips. For example, Cost 10 and Wins 360 give 35 chips of its type.
						long num = (current3.Wins - current3.Cost) / current3.Cost;
						for (int i = 0; i < (int)num; i++)
						{
							list.Add(current3.Type);
						}
					}
				}
				if (this.Group.Owner != null && this.Group.Owner.Info.ID == Account.instance.ID)
				{
					// The local player's payout is limited to 10 stacks. If the stack count still
					// goes over by 1 to 9, the limit is tightened by that overflow.
					list = this.Roulette.ChipAnimator.ClampChipsStackFast(list, 10, true);
					int num2 = this.Roulette.ChipAnimator.GetStackNumByTypes(list);
					int num3 = num2 - 10;
					if (num3 > 0 && num3 < 10)
					{
						list = this.Roulette.ChipAnimator.ClampChipsStackFast(list, 10 - num3, true);
					}
				}
				else
				{
					// Other players' winnings are converted to larger chips and capped at 20
					// chips.
					list = ChipMath.ChangeDownChips(this.Roulette, list, true, 2147483647);
					if (list.Count > 20)
					{
						list.RemoveRange(20, list.Count - 20);
					}
				}
				this.m_WinChipsTypeList = list;
			}

			public void Start()
			{
				foreach (PayoutState.PayoutWinChips.WinCell winCell in this.m_WinCells.Values)
				{
					// A WinCell with an empty queue gets zero speed, which avoids dividing by
					// zero.
					winCell.ChipStackSpeed = ((winCell.m_WinChips.Count == 0) ? 0f : (Mathf.Floor(this.StopTime - this.StartTime) / (float)winCell.m_WinChips.Count));
					winCell.ChipStackSpeed *= 0.5f;
					winCell.PrevTime = this.StartTime;
					foreach (ChipAnimator.Stack current in this.Group.Stacks.Values)
					{
						List<Chip> list = new List<Chip>();
						foreach (Chip current2 in current.Chips)
						{
							// The winning bet chips stay on their cell, so they are taken out of
							// the animated stacks. Stacks left empty are cleared.
							if (!(current2 == null) && !(current2.Cell == null) && winCell.m_StayChips.Contains(current2))
							{
								list.Add(current2);
							}
						}
						foreach (Chip current3 in list)
						{
							if (current3 != null)
							{
								current.Chips.Remove(current3);
							}
						}
						if (current.Chips.Count == 0)
						{
							current.Clear();
						}
					}
				}
				foreach (ChipType current4 in this.m_WinChipsTypeList)
				{
					Chip chip = this.Roulette.ChipStore.CreateChip(this.Group.Owner, current4, false);
					this.Group.Link(this.Roulette, this.Roulette.ChipAnimator, chip.Cost, chip, true);
				}
				// Chips come from the bank during the first 1.5 s. The cascade to the tray runs
				// from then until 1 s before StopTime.
				float num2 = this.StartTime + 1.5f;
				float num3 = num2;
				float num4 = this.StopTime - 1f;
				this.m_SubState.Add(new PayoutState.PayoutSubState(this.Roulette, this.StartTime, num2, this.Group, false, delegate(ChipAnimator.Group _Group)
				{
					_Group.GetChipsFromBank();
				}));
				this.m_SubState.Add(new PayoutState.PushChipsCascadeState(this.Roulette, num3, num4, this.Group));
				this.m_SpellWinnerTime = num3;
				float num5 = 0.2f;
				// The displayed win updates 20% of the way into the cascade. For example, a start
				// of 10 and stop of 14 give a cascade from 11.5 to 13 and the update at 11.8.
				this.m_UpdateWinMoneyTime = num3 + (num4 - num3) * num5;
				this.m_SubState.Start(this.StartTime);
			}

			public void Stop()
			{
				// Running one last update at StopTime makes sure the winner highlight and win
				// total still fire if the frames skipped past them.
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

		private class PushChipsCascadeState : IState
		{
			public const float ONE_STACK_ANIMATION_TIME_FULL = 0.5f;

			private bool m_Done;

			private List<Chip> m_AnimChips = new List<Chip>();

			private List<List<Chip>> m_Stacks = new List<List<Chip>>();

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
				foreach (ChipAnimator.Stack current in this.Group.Stacks.Values)
				{
					foreach (Chip current2 in current.Chips)
					{
						if (!(current2 == null))
						{
							this.m_AnimChips.Add(current2);
							current2.Source = current2.transform.position;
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
				using (List<List<Chip>>.Enumerator enumerator2 = this.m_Stacks.GetEnumerator())
				{
					while (enumerator2.MoveNext())
					{
						List<Chip> current3 = enumerator2.Current;
						current3.Sort(new Comparison<Chip>(this.CompareChips));
					}
				}
				if (this.Group.Owner != null && !this.Group.Owner.Leave)
				{
					this.Roulette.GUIPlayersAnim.SetDisplayMoneyMode(this.Group.Owner.Info.ID, GUIPlayerView.CurrentDisplayMoneyMode.LastWin);
					this.Roulette.GUIPlayersAnim.SetDisplayMoneyStartPoint(this.Group.Owner.Info.ID, 0.0);
				}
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
				// The higher chip sorts first, so stacks empty from the top down.
				return (_X.transform.position.y >= _Y.transform.position.y) ? -1 : 1;
			}

			public void Stop()
			{
				this.Update(this.StopTime);
				this.Finish();
			}

			public void Update(float _Time)
			{
				// Nothing moves during the frame the screenshot is requested in, so the capture
				// shows the chips before they leave.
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
				float num = (!Mathf.Approximately(0f, this.StopTime - this.StartTime)) ? ((_Time - this.StartTime) / (this.StopTime - this.StartTime)) : 1f;
				int num2 = -1;
				float num3 = 0f;
				foreach (List<Chip> current in this.m_Stacks)
				{
					num2++;
					// Each stack gets 0.025 s per chip in sequence. A single combined stack is
					// always given a 20-chip slot, which is 0.5 s.
					float target = 0.025f * (float)((this.m_Stacks.Count != 1) ? current.Count : 20);
					float startTime = this.StartTime + num3;
					num3 += target;
					float num4 = 5f;
					// Later stacks get up to 0.2 more of their slot, so the cascade slows toward
					// the end.
					float num5 = (this.m_Stacks.Count > 1) ? ((float)num2 / (float)(this.m_Stacks.Count - 1)) : 0f;
					num5 *= 0.2f;
					float num6 = 0.35f + num5;
					float num7 = 0.1f + num5;
					for (int i = 0; i < current.Count; i++)
					{
						Chip chip = current[i];
						if (!(chip == null))
						{
							Vector3 target2 = this.GetTarget(chip);
							float magnitude = (chip.Source - target2).magnitude;
							// Each chip's flight takes a fraction of the slot between num7 and
							// num6, scaled by distance over 5. Starts are staggered across what is
							// left of the slot.
							float num8 = num7 + magnitude / num4 * (num6 - num7);
							float num9 = num8 * target;
							float num10 = (target - num9) / (float)current.Count;
							float num11 = startTime + (float)i * num10;
							float num12 = num11 + num9;
							float num13 = Mathf.Approximately(0f, num12 - num11) ? 1f : ((_Time - num11) / (num12 - num11));
							// Chips stay hidden until their flight begins, then are shown and
							// taken off the active stacks.
							if (num13 > 0f && chip.Invisible)
							{
								chip.Enable(true);
								chip.LabelDisabled = false;
								chip.Invisible = false;
								this.Group.RemoveChipFromActiveChipStacks();
							}
							num13 = Mathf.Clamp01(num13);
							if (num13 > 0f)
							{
								this.UpdateChip(chip, num13, target2);
							}
						}
					}
				}
				if (num >= 1f)
				{
					this.Finish();
				}
			}

			private void Finish()
			{
				if (!this.m_Done)
				{
					// The win total is set here as well, so it is correct even when the cascade
					// ends early or is stopped.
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
				if (_Phase >= 1f)
				{
					this.Roulette.PlayPlaceNextChipSfx();
					GUIChipTray gUIChipTray = null;
					if (this.Roulette.GUIPlayersAnim.GetChipTray(this.Group.Owner, ref gUIChipTray) && gUIChipTray != null)
					{
						gUIChipTray.AddChipInTheEnd(_Chip.Owner, _Chip.Type, true, false);
					}
					_Chip.Remove();
				}
			}

			private Vector3 GetTarget(Chip _Chip)
			{
				// Groups with no owner fly to the lose bank. Owned groups fly to the owner's tray
				// input, or to the origin if there is no tray.
				if (!this.BankChips())
				{
					GUIChipTray gUIChipTray = null;
					if (!this.Roulette.GUIPlayersAnim.GetChipTray(this.Group.Owner, ref gUIChipTray))
					{
						return Vector3.zero;
					}
					if (gUIChipTray == null)
					{
						return Vector3.zero;
					}
					Vector3 inputPos = gUIChipTray.GetInputPos(this.Group.Owner, ChipType.Unknown);
					return inputPos;
				}
				else
				{
					Vector3 chipPosInLoseBank = this.Roulette.ChipAnimator.GetChipPosInLoseBank(_Chip);
					Vector3 vector = chipPosInLoseBank + Vector3.up * PayoutState.MOVE_CHIPS_IN_BANK_TIME;
					return vector;
				}
			}

			private bool BankChips()
			{
				return this.Group.Owner == null;
			}
		}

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
				foreach (ChipAnimator.Stack current in this.Group.Stacks.Values)
				{
					foreach (Chip current2 in current.Chips)
					{
						if (current2.Cell != null)
						{
							current2.Cell.RemoveChip(current2);
						}
					}
				}
				foreach (ChipAnimator.Stack current3 in this.Group.Stacks.Values)
				{
					foreach (Chip current4 in current3.Chips)
					{
						if (!(current4 == null))
						{
							current4.transform.position = current4.Source;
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
				// The duration is clamped to between 0.01 and 0.7 s, so long slots still finish
				// the move within 0.7 s.
				float num = (this.StopTime != this.StartTime) ? ((_Time - this.StartTime) / Mathf.Clamp(this.StopTime - this.StartTime, 0.01f, PayoutState.MOVE_CHIPS_IN_BANK_TIME)) : 1f;
				// A leaving player's chips fade their alpha from 1 to 0 over the move.
				if (this.Group.PlayerLeave)
				{
					foreach (ChipAnimator.Stack current in this.Group.Stacks.Values)
					{
						foreach (Chip current2 in current.Chips)
						{
							Color color = current2.GetComponent<Renderer>().sharedMaterial.color;
							current2.GetComponent<Renderer>().material.color = new Color(color.r, color.g, color.b, 1f - num);
						}
					}
					if (num >= 1f)
					{
						this.Group.Finish();
					}
				}
				if (!this.IsPlaying)
				{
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
				this.Group.Update(num);
				if (this.FadeOut)
				{
					this.Roulette.ChipAnimator.FadeOut(Mathf.Sqrt(num));
				}
				if (num >= 1f)
				{
					this.Group.Finish();
				}
			}
		}

		private const float REPEAT_BETS_TIME = 0.5f;

		private const float NON_WIN_PAYOUT_TIME = 1f;

		private StatesPool m_SubState = new StatesPool();

		private StatesPool m_WeightState = new StatesPool();

		private const float MOVE_CHIPS_IN_BANK_TIME = 0.7f;

		private const float MOVE_CHIPS_FROM_BANK_TIME = 1f;

		private List<Chip> m_BetChips = new List<Chip>();

		private float m_WeightHeight;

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
			// Destroyed chips are dropped first so the loop below can read their fields.
			this.m_BetChips.RemoveAll((Chip _Chip) => _Chip == null);
			int num = 0;
			foreach (Chip current in this.m_BetChips)
			{
				// Wins includes the returned stake. A chip with no payout gets 0, so Link below
				// sends it to the bank group, the one with a null owner.
				current.Wins = ((current.Payout <= 0L) ? 0L : (long)(current.Cell.CountWin(current.Cost, this.Roulette.Result) + current.Cost));
				PlayerRoulette playerRoulette = (current.Wins != 0L && current.Owner != null && !current.Owner.Leave) ? (current.Owner as PlayerRoulette) : null;
				this.Roulette.ChipAnimator.Link(playerRoulette, current, playerRoulette == null);
				if (current.Wins > 0L && current.Cell.Types.Length == 1 && this.Roulette.Result == current.Cell.Types[0])
				{
					num++;
				}
			}
			// The marker is raised 0.04 per winning straight-up chip so it rests above that stack.
			// For example, three such chips give a height of 0.12.
			this.m_WeightHeight = (float)num * 0.04f;
			this.Roulette.ChipAnimator.Sort();
			this.m_SubState.Add(new PauseState(this.StartTime, this.StartTime + 2f));
			// Non-American tables get an extra second for the announce-track step. The 1.5 s added
			// next is the marker's start offset, so losing chips only move once the marker has
			// reached the result.
			float num3 = ((this.Roulette.Session.Table as RouletteTableInfo).Type != RouletteType.American) ? 3f : 2f;
			float num4 = 1.5f;
			num3 += num4;
			float num5 = 0f;
			float num6 = this.StartTime + num3;
			for (int j = 0; j < this.Roulette.ChipAnimator.Groups.Count; j++)
			{
				if (this.Roulette.ChipAnimator.Groups[j].Owner == null)
				{
					this.Roulette.ChipAnimator.Groups[j].m_MaxRowCount = 2;
					float num7 = num6 + 1f;
					this.m_SubState.Add(new PayoutState.PayoutSubState(this.Roulette, num6, num7, this.Roulette.ChipAnimator.Groups[j], false, delegate(ChipAnimator.Group _Group)
					{
						_Group.MoveLoseChipsOut();
					}));
				}
				else
				{
					// Winning groups play one after another, starting 1 s after the losers leave.
					// num5 adds up each group's duration, so each group starts when the one before
					// it ends.
					float num8 = this.StartTime + num3 + 1f + num5;
					float num9;
					this.m_SubState.Add(new PayoutState.PayoutWinChips(this.Roulette, num8, this.Roulette.ChipAnimator.Groups[j], out num9));
					num5 += num9 - num8;
				}
			}
			// Total length is the announce and result lead-in, then the win cascades, then 0.5 s,
			// 1 s and 0.7 s of padding, with a 4 s minimum. For example, a European table with no
			// winners gives num3 = 4.5 and num10 = max(4, 0.5 + 0 + 1 + 4.5 + 0.7) = 6.7. The
			// extra second added after the bank cascades makes the round 7.7 s long.
			float num10 = Mathf.Max(4f, 0.5f + num5 + 1f + num3 + 0.7f);
			for (int k = 0; k < this.Roulette.ChipAnimator.Groups.Count; k++)
			{
				bool flag = this.Roulette.ChipAnimator.Groups[k].Owner == null;
				if (flag)
				{
					float num11 = this.StartTime + num10;
					float num12 = num11 + 1f;
					this.m_SubState.Add(new PayoutState.PushChipsCascadeState(this.Roulette, num11, num12, this.Roulette.ChipAnimator.Groups[k]));
				}
			}
			num10 += 1f;
			this.StopTime = this.StartTime + num10;
			Dictionary<ulong, double> dictionary = new Dictionary<ulong, double>();
			bool flag2 = false;
			bool flag3 = false;
			RouletteBetInfo[] bets = this.Bets;
			for (int l = 0; l < bets.Length; l++)
			{
				RouletteBetInfo rouletteBetInfo = bets[l];
				if (!dictionary.ContainsKey(rouletteBetInfo.PlayerID))
				{
					dictionary.Add(rouletteBetInfo.PlayerID, 0.0);
				}
				dictionary[rouletteBetInfo.PlayerID] += rouletteBetInfo.Payout;
				bool flag4 = this.Roulette.Session.Spectate || rouletteBetInfo.PlayerID == Account.instance.ID;
				if (flag4)
				{
					flag3 = true;
					if (rouletteBetInfo.Payout > 0.0)
					{
						flag2 = true;
					}
				}
			}
			// Repeat chips are re-placed when this state stops, at the end of the round.
			this.m_SubState.Add(new PayoutState.RepeatWinBetState(this.Roulette, this.StartTime + 1f + num5, this.StopTime, this.m_BetChips));
			// The last argument is when the result-cell blink fades out: the moment losing chips
			// leave, or 0.5 s before the end if no chip groups exist.
			this.m_WeightState.Add(new PayoutState.WeightAnimationState(this.Roulette, this.StartTime + num4, this.StopTime, this.m_WeightHeight, this.Roulette.Weight, dictionary.ContainsKey(Account.instance.ID) && dictionary[Account.instance.ID] > 0.0, (this.Roulette.ChipAnimator.Groups.Count != 0) ? num6 : (this.StopTime - 0.5f)));
			this.m_SubState.Start(this.StartTime);
			this.m_WeightState.Start(this.StartTime);
			if (this.Bets != null)
			{
				if (dictionary.ContainsKey(Account.instance.ID) && dictionary[Account.instance.ID] > 0.0)
				{
					this.Roulette.GUIInfoBar.EnableWinPanel(dictionary[Account.instance.ID]);
				}
				foreach (KeyValuePair<ulong, double> current in dictionary)
				{
					PlayerRoulette playerRoulette = this.Roulette.GetPlayerByID(current.Key) as PlayerRoulette;
					if (playerRoulette != null && current.Value > 0.0)
					{
						ChatText chatText = new ChatText();
						string format = Language.Get("HISTORY_PLAYERS_WIN", false, null);
						chatText.Text = Utility.StringFormat(format, new object[]
						{
							playerRoulette.Info.Nick,
							current.Value.ToString("C", Utility.CurrencyFormatInfo)
						});
						chatText.Nick = Language.Get("DEALER", false, null);
						this.Roulette.AddChatText(chatText, false);
					}
				}
				// "NoWin" is sent only when the local player (or any bettor, while spectating) had
				// a bet and none of those bets paid.
				if (flag3 && !flag2)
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
			// Sub-states stop before the marker so chip cleanup runs first. The marker is then
			// forced home whatever phase it reached.
			this.m_SubState.Stop();
			this.m_WeightState.Stop();
			this.Roulette.Weight.transform.position = this.Roulette.Weight.GetDefaultPos();
			this.Roulette.CheckBenefits(this.Players, this.Bets);
		}

		public void Update(float _Time)
		{
			this.m_SubState.Update(_Time);
			this.m_WeightState.Update(_Time);
		}
	}
}
