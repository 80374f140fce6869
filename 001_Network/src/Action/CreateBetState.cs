/*
 * Applies one player's bet change to a cell when the state stops. Stop calls Finish once, which
 * rebuilds that owner's chip stack on the target cell, may reorder and fade stacks, and can play a
 * placement or removal sound. Start and Update do nothing, so the start and stop times only decide
 * when Stop runs. For the local account the new amount is laid over the existing chips and trimmed
 * to fit the stack limit. For any other owner the whole stack is replaced by fresh chips worth the
 * combined total, made by PushBet through ChipMath.ChangeChips.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ActionNs
{
	internal class CreateBetState : IState
	{
		public CreateBetState(Roulette _Roulette, float _StartTime, float _StopTime, Cell _TargetCell, PlayerRoulette _Owner, double _Amount, bool _PlaySound)
		{
			StartTime = _StartTime;
			StopTime = _StopTime;
			Roulette = _Roulette;
			TargetCell = _TargetCell;
			Amount = _Amount;
			Owner = _Owner;
			PlaySound = _PlaySound;
		}

		#region Interface

		/// <summary>
		/// Total chips a cell stack may hold; the local owner's room is this limit minus the chips
		/// of all other owners on the cell.
		/// </summary>
		private const int MAXIMUM_CHIP_STACK_HEIGHT = 20;
		
		public bool IsInited { get; set; }
		public float StartTime { get; private set; }
		public float StopTime { get; private set; }
		
		public Roulette Roulette { get; private set; }
		public Cell TargetCell { get; private set; }
		public double Amount { get; private set; }
		public PlayerRoulette Owner { get; private set; }
		public bool PlaySound { get; private set; }

		public void Start() {}
		public void Stop()
		{
			Finish();
		}
		public void Update(float _Time) {}
		#endregion
		
		private void Finish()
		{
			// m_Done turns repeated Stop calls into a no-op, so the bet is applied only once.
			if (m_Done || Owner == null || Owner.Leave)
				return;
			
			bool needFadeAnimation = false;
			
			// The fade pass is only wanted for an opponent's bet, while reordering is allowed and
			// the last fade value was false.
			if (Roulette.ChipAnimator.CanReorderChips && !Roulette.ChipAnimator.LastNeedToFadeValue && Owner != null && !Owner.Leave && Owner.Info != null && Owner.Info.ID != Account.instance.ID)
			{
				needFadeAnimation = true;
				Roulette.ChipAnimator.NeedToFadeChips();
			}
			
			m_Done = true;

			// Массив ставок на нашу ячейку после завершения текущего шага
			List<Chip> animChips = new List<Chip>();
			
			// Массив ставок на нашу ячейку до выполнения текущего шага
			List<Chip> prevChips = TargetCell.GetChipsByOwner(Owner);

			// Массив ставок на нашу ячейку, которые были в нем до текущего вызова, чтобы не трогать ставки оппонентов и всех, кроме Owner
			List<Chip> chipsByPlayer = TargetCell.GetChipsByOwner(Owner);
			List<Chip> createdChips = new List<Chip>();
			long prevCost = 0;
			// The Unity object check skips destroyed chips, so they add nothing to prevCost.
			foreach (var chip in chipsByPlayer)
				if (chip)
					prevCost += chip.Cost;
				
			if (Owner != null && !Owner.Leave && Owner.Info.ID == Account.instance.ID) /// Если это мы, то забираем фишку из трея
			{
				GUIChipTray tray = null;
				// Only a positive amount takes a chip of matching cost out of the local player's
				// tray.
				if (Roulette.GUIPlayersAnim.GetChipTray(Owner, ref tray) && tray != null && Amount > 0)
					tray.RemoveChip(Owner, Roulette.GetChipTypeByCost((long)Amount));
			}
				
			bool mine = Owner != null && Owner.Info.ID == Account.instance.ID;

			// Свои ставки раскладываем поверх имеющихся, чужие пересобираем целиком
			if (mine)
			{
				PushBet(Owner, TargetCell, Amount);
				chipsByPlayer = TargetCell.GetChipsByOwner(Owner);
				
				// Room left for the owner's stack: with 25 chips on the cell, 8 of them the
				// owner's, this gives 20 - 17 = 3.
				int maxPossibleStackSize = MAXIMUM_CHIP_STACK_HEIGHT - (TargetCell.Chips.Count - chipsByPlayer.Count);
				
				List<ChipType> chipsStack = new List<ChipType>();
				foreach (var chip in chipsByPlayer)
					chipsStack.Add(chip.Type);
				
				if (Amount > 0)
				{
					if (Owner != null && Owner.Info.ID == Account.instance.ID)
					{
						List<ChipType> clampedStack = Roulette.ChipAnimator.ClampChipsStack(chipsStack, 1, maxPossibleStackSize);
						
						// When clamping changed the count, PushBet is called with the negated
						// total prevCost + Amount, all of the owner's chips are removed, and one
						// chip is created for each type in the clamped stack.
						if (chipsByPlayer.Count != clampedStack.Count)
						{
							PushBet(Owner, TargetCell, -(prevCost + Amount));	// Отрезать все фишки вместо икса, а создать пачку фишек, очищенную до влезаемого в стек количества
							foreach (var chip in chipsByPlayer)
								if (chip)
									chip.Remove();
							
							foreach (var type in clampedStack)
								PushBet(Owner, TargetCell, Roulette.GetChipCostByType(type));
						}
					}
				}
				else
				{
					double removed = 0;
					
					// Removal walks from the end of the list and stops once the removed cost
					// covers -Amount; an Amount of zero removes nothing.
					chipsByPlayer.Reverse();
					foreach (var chip in chipsByPlayer)
					{
						if (chip)
						{
							if (removed >= -Amount)
								break;
							
							removed += chip.Cost;
							chip.Remove();
						}
					}
					
					// Overshoot is put back: with Amount -30 and chips of 25 and 10 removed, 5 is
					// re-added without animation.
					double remaining = removed + Amount;

					if (remaining > 0)
						Roulette.ChipAnimator.AddChipsWithoutAnimation(Owner, TargetCell, remaining, false, 0d);
				}
				
				animChips = TargetCell.GetChipsByOwner(Owner);

				for (int i = 0; i < Mathf.Max(prevChips.Count, animChips.Count); ++i)
				{
					if (animChips.Count > i && prevChips.Count > i && prevChips[i] != null && animChips[i] != null && animChips[i].Type == prevChips[i].Type)
						continue;

					if (i < animChips.Count && animChips[i] != null)
						createdChips.Add(animChips[i]);
				}
			}
			else
			{
				// Another owner's stack is rebuilt from scratch: 50 already on the cell plus an
				// Amount of 25 becomes fresh chips worth 75.
				foreach (var chip in chipsByPlayer)
					if (chip)
						chip.Remove();

				PushBet(Owner, TargetCell, prevCost + Amount);
			}

			// Сортировка чужих стеков
			if (Roulette.ChipAnimator.CanReorderChips && Owner.Info.ID != Account.instance.ID)
			{
				// Плавный проход оппонентов
				if (needFadeAnimation)
				{
					// Приравнять затенения стеков, если необходимо
					foreach (var cell in Roulette.Cells.Values)
					{
						// Fade values are set to their end points for the current visibility, so
						// each cell fully shows one stack before the reorder.
						if (!Roulette.ShowOpponentsChips)
						{
							cell.FadeGeneralStack(0);
							cell.FadeOwnStack(1);
						}
						else
						{
							cell.FadeGeneralStack(1);
							cell.FadeOwnStack(0);
						}
					}
				}

				Roulette.ChipAnimator.ReorderActiveCellChipsByOwner(Roulette.ShowOpponentsChips, needFadeAnimation ? true : false);
			}
		
			bool playerMustBeSeen = Owner != null && (Roulette.ShowOpponentsChips || Owner.Info.ID == Account.instance.ID);
			
			// Sound plays only when requested and the owner's chips are visible, which for
			// opponents means only while their chips are shown.
			if (!PlaySound || !playerMustBeSeen)
				return;
			
			if (Amount > 0)
				if (TargetCell.Chips.Count == 0)
					Roulette.PlayPlaceFirstChipSfx();
				else
					Roulette.PlayPlaceNextChipSfx();
			else
			{
				// For other owners animChips stays the empty list it started as, so the delta is 0
				// and the remove-all sound plays.
				int createdChipsCountDelta = mine ? (prevChips.Count - animChips.Count) : animChips.Count;

				if (createdChipsCountDelta == 1)
					Roulette.PlayRemoveOneChipSfx();
				else
					Roulette.PlayRemoveAllChipSfx();
			}
		}
		
		private void PushBet(PlayerRoulette _Player, Cell _Cell, double _Money)
		{
			// Money is truncated to long before it is split into chip types.
			var chipTypes = ChipMath.ChangeChips(Roulette, (long)_Money, true); // Игровые фишки

			long remaining = (long)_Money;

			foreach (var type in chipTypes)
			{
				if (type == ChipType.Unknown)
				{
					Print.LogWarning("Can't create chip for " + _Money.ToString() + " money");
					// An Unknown type stops chip creation, so any money not yet placed is left
					// out.
					break;
				}

				Chip chip = Roulette.ChipStore.CreateChip(_Player, type, false);
				remaining -= chip.Cost;
				
				// The chip whose type is first found at the last list position takes what the
				// created chips did not cover: types costing 100 and 10 for 120 leave 10, so that
				// chip costs 20.
				if (chipTypes.IndexOf(type) == chipTypes.Count - 1 && remaining != 0)
					chip.Cost += remaining;
				
				_Cell.AddChip(chip); // Добавление этой фишки в список _Cell
				chip.LabelDisabled = true;
			}
		}
		
		private bool m_Done;
	}
}
