/*
 * Runs one roulette round as a timeline of states in a StatesPool, measured in seconds from zero
 * at Start and advanced by wall-clock ticks in Update. Start either queues an intro loop, the
 * spin, the result pause and the payout, or, when the spin is skipped, goes straight to betting.
 * The payout state reports its end through SetPayoutTime, which then appends a pause, the betting
 * state and, outside single sessions, a trailing loop. ParseBets merges incoming bets per player
 * and cell, and they become positioned placeholder chips before payout. IControl input reaches the
 * players only while betting, except for EnlargeTable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ActionNs
{
	public class RouletteRoundSpin : Round, IControl
	{
		/// <summary>
		/// Основное вращение рулетки. Порядок состояний:
		/// Вступление + Крутим рулетку + Результат + Выплаты + Пауза + Ставки (+ loop, если не сингл)
		/// </summary>
		public RouletteRoundSpin(Roulette _Roulette, bool _SkipSpin, CellType _Cell, float _Timeout, int _Magic, float _Min, float _Max, BallType _Ball, int _BallDirection, PlayerInfo[] _Players, PlayerBetInfo[] _Bets, bool _FirstSpin) : base(0)
		{
			m_Cell = _Cell;
			m_Timeout = _Timeout;
			m_Players = _Players;
			m_Roulette = _Roulette;
			m_Magic = _Magic;
			m_Ball = _Ball;
			m_Min = _Min;
			m_Max = _Max;
			m_BallDirection = _BallDirection;
			m_FirstSpin = _FirstSpin;

			// ParseBets calls m_Roulette.FindCellByTypes, so m_Roulette must already be assigned
			// at this point.
			ParseBets(_Bets);
			
			m_SkipSpin = _SkipSpin;
		}

		public bool IsBetsState { get { return m_States.Current is BetsState; } }
		public bool IsLoopState { get { return m_States.Current is LoopState; } }

		/// <summary>
		/// Single sessions are valid whatever the time; otherwise the round stays valid until the
		/// elapsed time passes m_Timeout.
		/// </summary>
		public bool IsValid { get { return m_Roulette.Session.IsSingle || m_CurrTime <= m_Timeout; } }
		
		public override void Start()
		{
			m_CurrTick = DateTime.Now.Ticks;
			float WaitTime = m_Timeout;
			// WaitTime equals m_Timeout here, so the timeline starts at 0.
			m_CurrTime = WaitTime - m_Timeout;
			
			float CurrTime = m_CurrTime;
			
			// Every chip left from the previous round is removed; the loop walks a ToArray
			// snapshot rather than the live list.
			foreach (Cell Cell in m_Roulette.CellObjectsList)
				foreach (Chip Chip in Cell.Chips.ToArray())
					if (Chip)
						Chip.Remove();

			m_Roulette.ShowOpponentsChips = true;
			
			foreach (Cell Cell in m_Roulette.CellObjectsList)
				Cell.FadeGeneralStack(1);
			m_Roulette.ChipAnimator.ReorderActiveCellChipsByOwner(m_Roulette.ShowOpponentsChips, true);
			
			if (!m_SkipSpin)
			{
				TrackListStore.TrackDesc CurrentTrack = m_Roulette.CurrentTrackDesc;
				
				// Вступительная анимация: в соло фиксированной длины, иначе по настройке трека
				if (m_Roulette.Session.IsSingle)
				{
					// Example timeline for a single session with a 10-second spin animation: intro
					// 0–3, spin 3–13, result 13–16, payout from 16.
					m_States.Add(new LoopState(m_Roulette, CurrTime, CurrTime + 3, false, false));
					CurrTime += 3;
				}
				else
				if (!Mathf.Approximately(CurrentTrack.FreeSpinDuration, 0))
				{
					m_States.Add(new LoopState(m_Roulette, CurrTime, CurrTime + CurrentTrack.FreeSpinDuration, false, false));
					CurrTime += (CurrentTrack.FreeSpinDuration);
				}
				
				// Разгон шарика
				m_States.Add(new SpinState(m_Roulette, CurrTime, CurrTime + CurrentTrack.Track.AnimationDuration, m_Cell));
				CurrTime += (CurrentTrack.Track.AnimationDuration);
				
				// Пауза на гильотину
				m_States.Add(new ResultState(m_Roulette, CurrTime, CurrTime + 3));
				CurrTime += 3;
				
				// Выписываем все наши ставки в фэйк-фишки
				List<Chip> FakeChips = MakeFakeChipsFromBets();
				foreach (var fakeChip in FakeChips)
				{
					if (fakeChip.Owner == null || fakeChip.Owner.Leave)
						continue;
					
					// Only chips with a positive payout count; a nonzero sum of the CountWin
					// result and the stake passes the chip's cost and cell to
					// RememberRepeatedChips.
					long Payout = fakeChip.Payout > 0 ? (int)fakeChip.Cell.CountWin(fakeChip.Cost, m_Roulette.Result) + fakeChip.Cost : 0;
					if (Payout > 0)
						(fakeChip.Owner as PlayerRoulette).RememberRepeatedChips(new BetInfo[] { new BetInfo(fakeChip.Cost, fakeChip.Cell) });
				}
				
				// Выплаты по ставкам; время их окончания приходит в SetPayoutTime
				m_States.Add(new PayoutState(m_Roulette, CurrTime, m_Players, m_Bets, SetPayoutTime, FakeChips));
				
				// На экране результата крутим наружную камеру
				if (!m_Roulette.Session.IsSingle)
					m_Roulette.GUICamera.SwitchToView(GUICameraRoulette.ViewModeRoulette.Spin);
			}
			else
			{
				// Если не крутим, то сразу переходим к ставкам
				if (!m_Roulette.Session.IsSingle)
				{
					// Example: a 30-second timeout with a 5-second confirm window gives betting
					// from 0 to 25 and an endless loop from 25.
					float ConfirmTimeout = ((m_Roulette.Session.Table as RouletteTableInfo).ConfirmTimeout);
					m_States.Add(new BetsState(m_Roulette, m_Players, CurrTime, WaitTime - ConfirmTimeout, m_FirstSpin, m_Ball, m_BallDirection, m_Magic, m_Min, m_Max));
					m_States.Add(new LoopState(m_Roulette, WaitTime - ConfirmTimeout, float.PositiveInfinity, true));
				}
				else
					m_States.Add(new BetsState(m_Roulette, m_Players, CurrTime, float.PositiveInfinity, m_FirstSpin, m_Ball, m_BallDirection, m_Magic, m_Min, m_Max));
				
				// CheckBenefits is called only on this path, with the parsed bets.
				m_Roulette.CheckBenefits(m_Players, m_Bets);
			}
			// The pool is started and then updated at the same time, so the first state is applied
			// at once.
			m_States.Start(m_CurrTime);
			m_States.Update(m_CurrTime);
		}

		public override void Update()
		{
			// Real time elapsed since the last Start or Update, in seconds, advances the timeline.
			TimeSpan DeltaTicksSpan = new TimeSpan(DateTime.Now.Ticks - m_CurrTick);
			m_CurrTick = DateTime.Now.Ticks;
			
			m_CurrTime += (float)DeltaTicksSpan.TotalSeconds;
			m_States.Update(m_CurrTime);
		}

		protected override void StopInternal()
		{
			// Outside single sessions, time is pushed to at least the end of betting before Stop:
			// at time 12 with a timeout of 30 and a confirm window of 5, the pool is updated at
			// 25.
			m_States.Update(m_Roulette.Session.IsSingle ? m_CurrTime : Mathf.Max(m_CurrTime, m_Timeout - (m_Roulette.Session.Table as RouletteTableInfo).ConfirmTimeout));
			m_States.Stop();
		}

#region Execute
		private void SetPayoutTime(float _PayoutStopTime)
		{
			// Если не крутим, то состояния ставок уже добавлены в Start
			if (m_SkipSpin)
				return;

			m_PayoutStopTime = _PayoutStopTime;
			
			float WaitTime = m_Timeout;
			float CurrTime = m_PayoutStopTime;
			
			// Выплаты закончились, пауза, резервирование
			m_States.Add(new PauseState(CurrTime, CurrTime + 1));
			CurrTime += 1;
			
			if (!m_Roulette.Session.IsSingle)
			{
				// Выписываем на весь остаток времени (раунда??)
				float ConfirmTimeout = ((m_Roulette.Session.Table as RouletteTableInfo).ConfirmTimeout);
				// Betting ends at the fixed point m_Timeout - ConfirmTimeout, not relative to the
				// payout end, so a later payout leaves less time for betting.
				m_States.Add(new BetsState(m_Roulette, m_Players, CurrTime, WaitTime - ConfirmTimeout, m_FirstSpin, m_Ball, m_BallDirection, m_Magic, m_Min, m_Max));
				m_States.Add(new LoopState(m_Roulette, WaitTime - ConfirmTimeout, float.PositiveInfinity, true));
			}
			else
				m_States.Add(new BetsState(m_Roulette, m_Players, CurrTime, float.PositiveInfinity, m_FirstSpin, m_Ball, m_BallDirection, m_Magic, m_Min, m_Max));
		}
		
		private void ParseBets(PlayerBetInfo[] _Bets)
		{
			if (_Bets == null)
			{
				m_Bets = new RouletteBetInfo[0];
				return;
			}
			
			List<RouletteBetInfo> Bets = new List<RouletteBetInfo>();
			
			// First pass groups RouletteBetInfo entries by PlayerID; other PlayerBetInfo kinds are
			// dropped.
			Hashtable IndexedBets = new Hashtable();
			foreach (var bet in _Bets)
			{
				if (bet is RouletteBetInfo)
				{
					if (!IndexedBets.Contains(bet.PlayerID))
						IndexedBets[bet.PlayerID] = new List<RouletteBetInfo>();
					
					List<RouletteBetInfo> list = IndexedBets[bet.PlayerID] as List<RouletteBetInfo>;
					if (list != null)
						list.Add(bet as RouletteBetInfo);
				}
			}

			foreach (DictionaryEntry entry in IndexedBets)
			{
				if (entry.Value == null)
					continue;

				// Second pass merges each player's bets on the same cell into the first bet object
				// seen, summing Amount and Payout: bets of 10 and 15 on one cell become one entry
				// of 25. That first object is changed in place.
				Hashtable CummulativeBets = new Hashtable(); 
				foreach (var rouletteBet in entry.Value as List<RouletteBetInfo>)
				{
					if (!CummulativeBets.Contains(m_Roulette.FindCellByTypes(rouletteBet.Cells)))
						CummulativeBets[m_Roulette.FindCellByTypes(rouletteBet.Cells)] = rouletteBet;
					else
					{
						RouletteBetInfo rb = CummulativeBets[m_Roulette.FindCellByTypes(rouletteBet.Cells)] as RouletteBetInfo;
						if (rb != null)
						{
							rb.Amount += rouletteBet.Amount;
							rb.Payout += rouletteBet.Payout;
						}
					}
				}
				
				// Hashtable enumeration order is unspecified, so m_Bets follows no player or cell
				// order.
				foreach (DictionaryEntry entry2 in CummulativeBets)
					Bets.Add(entry2.Value as RouletteBetInfo);
			}
			
			m_Bets = Bets.ToArray();
		}

		private List<Chip> MakeFakeChipsFromBets()
		{
			if (m_Bets == null)
				return null;

			// Bets are split by whether they belong to the local account; only the local ones are
			// clamped.
			List<RouletteBetInfo> mineBets = new List<RouletteBetInfo>();
			List<RouletteBetInfo> opponentBets = new List<RouletteBetInfo>();

			foreach (var bet in m_Bets)
				if (bet.PlayerID == Account.instance.ID)
					mineBets.Add(bet);
				else
					opponentBets.Add(bet);

			List<Chip> Chips = new List<Chip>();
			// Own chips are created before opponents' chips.
			Chips.AddRange(MakeFakeChipsFromBets(mineBets, true));
			Chips.AddRange(MakeFakeChipsFromBets(opponentBets, false));
			return Chips;
		}

		private List<Chip> MakeFakeChipsFromBets(List<RouletteBetInfo> _Bets, bool _Clamp)
		{
			if (_Bets == null)
				return null;

			List<Chip> Chips = new List<Chip>();
			
			// Индекс для второй-третьей и т.д. фишек определенного типа, чтобы двигать вверх на определенное количество, только для текущего запроса
			Hashtable ChipIndexMap = new Hashtable();
			
			foreach (var bet in _Bets)
			{
				if (bet == null)
					continue;

				PlayerRoulette player = m_Roulette.GetPlayerByID(bet.PlayerID) as PlayerRoulette;
				if (player == null || player.Leave)
					continue;

				BetInfo[] lastBet;
				// TotalLastBet returns an amount for these cells and sets lastBet, whose entries
				// supply the cells and amounts used below.
				double amount = player.TotalLastBet(bet.Cells, out lastBet);

				if (lastBet != null)
				{
					// On a mismatch or a zero total, chips for the whole bet go on the first
					// recorded cell.
					if (amount != bet.Amount || amount == 0) // Новая ставка ведет себя обычным образом
					{
						MakeChips(lastBet[0].Cell, bet.Amount, bet.Payout, bet.PlayerID, ChipIndexMap, Chips);
					}
					else	// Продолжение ставки. Состоит из нескольких резервов. Находим, к какому резерву добавляем ставку, если остаток в текущем резерве не позволяет добавить ставку текущей монетой
					{		// или ставится ставка на несколько ячеек
						if (_Clamp)
						{
							Dictionary<int, List<BetInfo>> betsPerCell = new Dictionary<int, List<BetInfo>>();
							foreach (var bet2 in lastBet)
							{
								// Parts are grouped by the cell's hash code, so parts on one cell
								// share one stack.
								if (!betsPerCell.ContainsKey(bet2.Cell.GetHashCode()))
									betsPerCell[bet2.Cell.GetHashCode()] = new List<BetInfo>();
								betsPerCell[bet2.Cell.GetHashCode()].Add(bet2);
							}
							
							foreach (var pair in betsPerCell)
							{
								Cell cell = pair.Value.Count > 0 ? pair.Value[0].Cell : null;
								
								if (cell == null)
									continue;

								List<ChipType> cells = new List<ChipType>();
								
								double tail = 0;
								
								foreach(var bet2 in pair.Value)
								{
									// Each part that matches a single chip cost becomes that chip
									// type; the others are pooled in tail and placed as one
									// amount.
									ChipType chipType = m_Roulette.GetChipTypeByCost((long)bet2.Amount);
									if (chipType != ChipType.Unknown)
										cells.Add(chipType);
									else
										tail += bet2.Amount;
									
									// Clamping with a minimum of 1 runs again after each part is
									// added.
									cells = m_Roulette.ChipAnimator.ClampChipsStack(cells, 1); 
								}
								
								foreach(var type in cells)
								{
									// Payout is shared in proportion to chip cost: a bet of 100
									// paying 3500 gives a 25 chip 3500 / (100 / 25) = 875.
									double payout = bet.Payout / (bet.Amount / (double)m_Roulette.GetChipCostByType(type));
									MakeChips(cell, m_Roulette.GetChipCostByType(type), payout, bet.PlayerID, ChipIndexMap, Chips);
								}
								
								if (tail > 0)
								{
									double payout = bet.Payout * tail / bet.Amount;	// bet.Payout пересчитывается так, чтобы попадал в ставку без клампинга, автоматом
									MakeChips(cell, tail, payout, bet.PlayerID, ChipIndexMap, Chips);
								}
							}
						}
						else
						{
							foreach (var bet2 in lastBet)
							{
								// Each recorded part gets the same proportional share of the
								// payout, and opponents' stacks are not clamped.
								double payout = bet.Payout / (bet.Amount / bet2.Amount);
								MakeChips(bet2.Cell, bet2.Amount, payout, bet.PlayerID, ChipIndexMap, Chips);
							}
						}
					}
				}
			}
			
			// After all chips are added, stacks are reordered, and each cell is fully faded to the
			// general stack and redrawn.
			m_Roulette.ChipAnimator.ReorderActiveCellChipsByOwner(m_Roulette.ShowOpponentsChips, true);
			
			// Фишки в ячейках добавились раньше, чем заапдейтился IsActive, поэтому сейчас нужно принудительно перерисовать ячейки, чтобы к ним применился fade
			foreach (Cell cell in m_Roulette.CellObjectsList)
			{
				cell.FadeGeneralStack(1);
				cell.Invalidate();
			}
			
			return Chips;
		}
		
		private void MakeChips(Cell _Cell, double _Money, double _Payout, ulong _PlayerID, Hashtable _ChipIndexMap, List<Chip> _Chips)
		{
			// _ChipIndexMap counts the chips placed on each cell during one call and sets each
			// chip's height in its stack.
			if (!_ChipIndexMap.Contains(_Cell.GetHashCode()))
				_ChipIndexMap[_Cell.GetHashCode()] = 0;
			
			var chipTypes = ChipMath.ChangeChips(m_Roulette, (long)_Money, true); // Игровые фишки
			
			long remaining = (long)_Money;
			
			foreach (var type in chipTypes)
			{
				if (type == ChipType.Unknown)
				{
					// Unknown types are logged and skipped, and creation continues with the next
					// type.
					Print.LogError("Unknown chipType for change, _Money: " + _Money);
					continue;
				}
				
				Chip chip = m_Roulette.ChipStore.CreateChip(m_Roulette.GetPlayerByID(_PlayerID) as PlayerRoulette, type, false);
				chip.Cell = _Cell;
				remaining -= chip.Cost;
				// The chip whose type first appears at the last list position takes any cost the
				// other chips did not cover.
				if (chipTypes.IndexOf(type) == chipTypes.Count - 1 && remaining != 0)
					chip.Cost += remaining;
				
				// Payout is truncated to int on each chip.
				chip.Payout = (int)_Payout;

				chip.transform.parent = m_Roulette.transform;
				// Each chip sits 0.04 above the previous one on its cell, starting at 0.01, with
				// up to 0.005 random offset in x and z: the third chip on a cell sits at 0.01 + 2
				// * 0.04 = 0.09.
				chip.transform.position = chip.Cell.transform.position + new Vector3(UnityEngine.Random.Range(-0.005f, 0.005f), 0.01f + (int)_ChipIndexMap[_Cell.GetHashCode()] * 0.04f, UnityEngine.Random.Range(-0.005f, 0.005f));
				_Chips.Add(chip);
				chip.LabelDisabled = true;
				_Cell.AddChip(chip);
				
				_ChipIndexMap[_Cell.GetHashCode()] = (int)_ChipIndexMap[_Cell.GetHashCode()] + 1;
			}
		}
#endregion
		
#region IConltol implementation
		/// Делегаты IControl //////////////////////////////////////
		/// 1) Они идут всем игрокам, поддерживающим IControl
		/// 2) Если состояние, в котором клик, не игровое (IsBetsState), то клик просто не обрабатывается
		public void Select(UIEvent _Event) 			{ if (IsBetsState) 	foreach(var Player in m_Roulette.Players) if (Player is IControl) (Player as IControl).Select(_Event); }
		public void Swipe(Vector2 _StartPoint, Vector2 _EndPoint)	{ if (IsBetsState) 	foreach(var Player in m_Roulette.Players) if (Player is IControl) (Player as IControl).Swipe(_StartPoint, _EndPoint); }
		public void Drag(UIEvent _Event) 			{ if (IsBetsState) 	foreach(var Player in m_Roulette.Players) if (Player is IControl) (Player as IControl).Drag(_Event); }
		public void Process() 						{ if (IsBetsState) 	foreach(var Player in m_Roulette.Players) if (Player is IControl) (Player as IControl).Process(); }
		public void SelectChip(ChipType _Type, bool _RepeatSelection = true)			{ if (IsBetsState) 	foreach(var Player in m_Roulette.Players) if (Player is IControl) (Player as IControl).SelectChip(_Type, _RepeatSelection); }
		public void ClearAllBets() 					{ if (IsBetsState) 	foreach(var Player in m_Roulette.Players) if (Player is IControl) (Player as IControl).ClearAllBets(); }
		public void ClearLastBet() 					{ if (IsBetsState) 	foreach(var Player in m_Roulette.Players) if (Player is IControl) (Player as IControl).ClearLastBet(); }
		public void RepeatAllBets() 				{ if (IsBetsState) 	foreach(var Player in m_Roulette.Players) if (Player is IControl) (Player as IControl).RepeatAllBets(); }
		public void RepeatCells(List<CellType> _Cells)	{ if (IsBetsState) 	foreach(var Player in m_Roulette.Players) if (Player is IControl) (Player as IControl).RepeatCells(_Cells); }
		/// <summary>
		/// EnlargeTable is forwarded in every state, not only while betting.
		/// </summary>
		public void EnlargeTable() 					{ foreach(var Player in m_Roulette.Players) if (Player is IControl) (Player as IControl).EnlargeTable(); }
		public void DoSpin() 						{ if (IsBetsState) 	foreach(var Player in m_Roulette.Players) if (Player is IControl) (Player as IControl).DoSpin(); }
#endregion

		private CellType m_Cell;
		/// <summary>
		/// Round length in seconds; it bounds IsValid and, minus ConfirmTimeout, sets where betting
		/// ends.
		/// </summary>
		private float m_Timeout;
		/// <summary>
		/// Seconds since Start, the time passed to every state in the pool.
		/// </summary>
		private float m_CurrTime;
		private int m_Magic;
		private float m_Min;
		private float m_Max;
		private BallType m_Ball;
		private int m_BallDirection;
		private PlayerInfo[] m_Players;
		private StatesPool m_States = new StatesPool();
		private RouletteBetInfo[] m_Bets;

		private Roulette m_Roulette;
		/// <summary>
		/// DateTime ticks at the last Start or Update, the base for the next time step.
		/// </summary>
		private long m_CurrTick;
		private bool m_SkipSpin;
		private bool m_FirstSpin;
		
		private float m_PayoutStopTime;
	}
}
