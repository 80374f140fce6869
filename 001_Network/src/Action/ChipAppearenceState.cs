namespace ActionNs
{
	internal class ChipAppearenceState : IState
	{
		public ChipAppearenceState(Roulette _Roulette, float _StartTime, float _StopTime, bool _ShowOpponentsChips)
		{
			Roulette = _Roulette;
			StartTime = _StartTime;
			StopTime = _StopTime;
			ShowOpponentsChips = _ShowOpponentsChips;
		}

		#region Interface

		public bool IsInited { get; set; }
		public float StartTime { get; private set; }
		public float StopTime { get; private set; }
		
		public void Start()
		{
			// Пересортировать ставки при показе ставок оппонентов
			if (ShowOpponentsChips)
				Roulette.ChipAnimator.ReorderActiveCellChipsByOwner(ShowOpponentsChips, true);
			
			// Показать свои стеки при скрытии ставок оппонентов, если нужно затенение
			if (!ShowOpponentsChips && Roulette.ChipAnimator.NeedToFadeChips())
				foreach (var cell in Roulette.CellObjectsList)
					cell.ShowOwnChips();
		}
		
		public void Update(float _Time)
		{
			if (!Roulette.ChipAnimator.NeedToFadeChips())
				return;
			
			// Progress runs from 0 to 1 across the state window. A zero-length window jumps
			// straight to the final fade.
			float fadeDelta = (StopTime != StartTime) ? ((_Time - StartTime) / (StopTime - StartTime)) : 1;
			
			foreach (var cell in Roulette.Cells.Values)
			{
				if (ShowOpponentsChips)
				{
					cell.FadeGeneralStack(fadeDelta);
					cell.FadeOwnStack(1 - fadeDelta);
				}
				else
				{
					cell.FadeGeneralStack(1 - fadeDelta);
					cell.FadeOwnStack(fadeDelta);
				}
			}
		}

		public void Stop()
		{
			// Stop forces the fully faded end state before the stacks are reordered.
			Update(StopTime);
			
			// Финальная пересортировка стеков
			Roulette.ChipAnimator.ReorderActiveCellChipsByOwner(ShowOpponentsChips, true);
			
			// На этом этапе все анимации уже закончились, пересортировку можно разрешить
			Roulette.ChipAnimator.CanReorderChips = true;
			
			// Показать оставшийся в не активном состоянии стек поверх первого (актуально в случае, когда первый осветлен затенением)
			Roulette.ChipAnimator.SetStacksVisibility(ShowOpponentsChips);

			// The table's flag changes only once the transition has finished.
			Roulette.ShowOpponentsChips = ShowOpponentsChips;
		}

		public Roulette Roulette { get; private set; }
#endregion

		private bool ShowOpponentsChips { get; set; }
	}
}
