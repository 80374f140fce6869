/*
 * Animates roulette chips in per-owner groups. Each Group keeps its chips in Stack lists, one per
 * denomination, and a set of pooled ChipStack visuals. The Group move methods (bank fetch, lose
 * moves, payout, change) give every chip a Source and Target, lay the targets out in 20-chip
 * stacks on a 0.4-unit grid, and rebuild the visuals. Update(phase) then interpolates chips and
 * visuals between those points, and Finish snaps them and applies final stack heights. Bet and
 * change requests wait in queues until NextAnimatedBet or NextChangeRequest takes them, and cell
 * chip reordering can be deferred to LateUpdate. The last part of the class is chip-list
 * arithmetic that splits lists into stacks and trades chips between denominations to fit a stack
 * limit.
 */
using System.Text;
using System.Collections.Generic;
using ActionNs;
using Hashtable = System.Collections.Hashtable;
using Mathf = UnityEngine.Mathf;

/// <summary>
/// Scene component that owns the animation groups, the request queues and the lookups for bank,
/// lose and payout places. Awake needs a child named PayoutBankPlaces. Most methods read
/// m_Roulette, which is found in Start, so they need Start to have run.
/// </summary>
[UnityEngine.AddComponentMenu("Scripts/Common/ChipAnimator")]
public class ChipAnimator : ChipAnimatorBase
{
	/// <summary>
	/// Request record for one queued animation. PlayBetAnimation fills the bet fields.
	/// PlayChangeAnimation fills TopOfStack, ChangeSource and CustomChips instead, and
	/// NextChangeRequest reads those together with Owner, BetAmount and TargetCell.
	/// </summary>
	public class AnimateBetDesc
	{
		public PlayerRoulette Owner
		{
			get;
			set;
		}

		public double BetAmount
		{
			get;
			set;
		}

		public ChipType BetChip
		{
			get;
			set;
		}

		public Cell TargetCell
		{
			get;
			set;
		}

		public UnityEngine.Vector3 Source
		{
			get;
			set;
		}

		/// <summary>
		/// When this is set and TargetCell is present, NextChangeRequest starts the change chips
		/// above the chips already on that cell, 0.04 per existing chip.
		/// </summary>
		public bool TopOfStack
		{
			get;
			set;
		}

		public float Delay
		{
			get;
			set;
		}

		public bool PayFromPlayerPlace
		{
			get;
			set;
		}

		public float Duration
		{
			get;
			set;
		}

		public bool PlaySound
		{
			get;
			set;
		}

		public double Change
		{
			get;
			set;
		}

		public UnityEngine.Vector3 ChangeSource
		{
			get;
			set;
		}

		/// <summary>
		/// Explicit chip list for a change; when it is null, NextChangeRequest computes the chips
		/// from BetAmount.
		/// </summary>
		public List<ChipType> CustomChips
		{
			get;
			set;
		}
	}

	/// <summary>
	/// Inspector-assigned pairing of a chip type with a label transform; InitStaticChipsLabels
	/// writes that type's cost into the label's TextMesh.
	/// </summary>
	[System.Serializable]
	public class StaticChipsLabelDesc
	{
		public ChipType ChipType;
		public UnityEngine.Transform Label;
	}

	/// <summary>
	/// Table anchor for one chip type. Own-colour entries are matched by Type, while opponent
	/// entries use ChipType.Unknown and are addressed by array index.
	/// </summary>
	[System.Serializable]
	public class BankPlaceDesc
	{
		public ChipType Type;
		public UnityEngine.Transform Place;

        public BankPlaceDesc(ChipType _Type, UnityEngine.Transform _Node)
        {
            Type = _Type;
            Place = _Node;
        }
	}

	/// <summary>
	/// Chips of one denomination inside a Group (Group.Link keys them by chip cost). Update moves
	/// each chip between its own Source and Target.
	/// </summary>
	public class Stack
	{
		public List<Chip> Chips = new List<Chip>();

	    /// <summary>
	    /// Makes Finish play the stacking sound at most once per Stack, even when Finish runs more
	    /// than once.
	    /// </summary>
	    private bool SoundPlayed;

        /// <summary>
        /// Used by Finish to reach the sound store; Group.Link sets it only when the group has a
        /// Roulette.
        /// </summary>
        public Roulette m_Roulette;

        public int Count
        {
            get
            {
                return Chips.Count;
            }
        }

        /// <summary>
        /// Chips are appended, so a chip's index in Chips equals the stack.Count that Group.Link
        /// passed to GetStackPos when the chip was linked.
        /// </summary>
        public void Add(Roulette _Roulette, Chip _Chip)
        {
            Chips.Add(_Chip);
        }

        public void Remove(Chip _Chip)
        {
            Chips.Remove(_Chip);
        }

        /// <summary>
        /// Returns every live chip to its pool through Utilize; Group.Clear then drops the whole
        /// dictionary of Stacks.
        /// </summary>
        public void Clear()
        {
            foreach (Chip chip in Chips)
            {
                if (chip != null)
                    chip.Utilize();
            }
        }

		/// <summary>
		/// Snaps each chip to its Target, then picks a sound by chip count: at most 1, 3, 5, 7, or
		/// MAX_CHIPS_IN_STACK_NUM_IN_BANK (10) chips, otherwise the 15 variant. For example, 6
		/// chips play ChipsStacked_7.
		/// </summary>
		public void Finish()
		{
            foreach (Chip chip in Chips)
            {
                if (chip == null)
                {
                    continue;
                }
                chip.transform.position = chip.Target;
            }
			if (!SoundPlayed)
			{
                int chipCount = Chips.Count;
                string soundName = string.Empty;
                if (chipCount <= 1)
                    soundName = "ChipsStacked_1";
                else if (chipCount <= 3)
                    soundName = "ChipsStacked_3";
                else if (chipCount <= 5)
                    soundName = "ChipsStacked_5";
                else if (chipCount <= 7)
                    soundName = "ChipsStacked_7";
                else if (chipCount <= MAX_CHIPS_IN_STACK_NUM_IN_BANK)
                    soundName = "ChipsStacked_10";
                else
                    soundName = "ChipsStacked_15";
				m_Roulette.SoundStore.PlaySfx2D(soundName, -1f, false);
				SoundPlayed = true;
			}
		}

        /// <summary>
        /// Linear interpolation: _Phase 0 leaves chips at Source and 1 puts them at Target. Entries
        /// that compare equal to null are pruned first.
        /// </summary>
        public void Update(float _Phase)
        {
            Chips.RemoveAll(_Chip => _Chip == null);
            foreach (Chip chip in Chips)
            {
                if (chip == null)
                {
                    continue;
                }
                chip.transform.position = UnityEngine.Vector3.Lerp(chip.Source, chip.Target, _Phase);
            }
        }
	}

	/// <summary>
	/// All chips that move together for one owner, or for a null owner (the ownerless group). Chips
	/// live in Stacks keyed by cost. The move methods set each chip's Source and Target and then
	/// rebuild ChipStacks: pooled visual stacks, each with its own Src, Dst, FinalHeight and
	/// shadow, which Update, Finish and FadeStacks drive.
	/// </summary>
	public class Group
	{
		/// <summary>
		/// One pooled stack visual with its motion endpoints. Finish applies FinalHeight in the
		/// single ChipColor; a FinalHeight of 0 leaves the stack empty at the end, which is how
		/// merged stacks disappear.
		/// </summary>
		private class ChipStackAnimationDesc
		{
			public ChipCreatorManager.ChipStack ChipStack
			{
				get;
				set;
			}

			public PlayerRoulette Owner
			{
				get;
				set;
			}

			public UnityEngine.Vector3 Src
			{
				get;
				set;
			}

			public UnityEngine.Vector3 Dst
			{
				get;
				set;
			}

			public int FinalHeight
			{
				get;
				set;
			}

			public int ChipColor
			{
				get;
				set;
			}

			public UnityEngine.GameObject Shadow
			{
				get;
				set;
			}
		}

		public PlayerRoulette Owner;
		public bool LoseChips;
        /// <summary>
        /// Keyed by chip cost from Link, but SortStacksByChipType replaces it with keys 1 to 5 in
        /// red-to-purple order, so after a typed reorder the keys are no longer costs.
        /// </summary>
        public Dictionary<long, Stack> Stacks;
        /// <summary>
        /// Sum of the linked chips' Wins for an owned group. An ownerless group is set to
        /// int.MaxValue, which puts it first in GetBestNonCompleteGroup.
        /// </summary>
        public long Wins;
        /// <summary>
        /// Cleared by each move method and set by Finish; GetBestNonCompleteGroup skips groups
        /// whose flag is set.
        /// </summary>
        public bool Complete;
		public int ChipsQty;
        public Roulette m_Roulette;
		/// <summary>
		/// Set by the chip overload of Link. The move methods use it for place lookups, so a chip
		/// must be linked before they run.
		/// </summary>
		public ChipAnimator m_ChipAnimator;
        /// <summary>
        /// Stacks per row in GetStackPos: 15 by default and 10 after GetChipsFromBank.
        /// PayoutChipsToPlayers restores 15 only for owned groups.
        /// </summary>
        public int m_MaxRowCount = STACK_ROWS_MAX;

		/// <summary>
		/// Chip capacity of each of the first MAX_STACK_NUM stacks, read by the index helpers;
		/// every stack beyond these holds MAX_CHIPS_IN_STACK_NUM.
		/// </summary>
		private int[] m_StackChipsNumMap = new int[MAX_STACK_NUM];

		private List<ChipStackAnimationDesc> ChipStacks = new List<ChipStackAnimationDesc>();

        /// <summary>
        /// True for an owned group whose owner has left, or for an ownerless group whose Wins lies
        /// strictly between 0 and int.MaxValue. An ownerless group that has linked a non-win chip
        /// holds int.MaxValue and so reads false.
        /// </summary>
        public bool PlayerLeave
        {
            get
            {
                return Wins > 0 && Wins < int.MaxValue && Owner == null || Owner != null && Owner.Leave;
            }
        }

		/// <summary>
		/// Fills m_StackChipsNumMap. Random.Range gets equal bounds (both 20), so every stack
		/// capacity comes out as 20.
		/// </summary>
		public Group()
		{
			UpdateChipsNumInStacks(true);
		}

		/// <summary>
		/// Adopts an existing ChipStack visual. Src and Dst are both its current offset, so Update
		/// leaves it where it is.
		/// </summary>
		public void Link(ChipCreatorManager.ChipStack _ChipStack)
		{
            if (_ChipStack == null)
            {
                return;
            }
			ChipStacks.Add(new ChipStackAnimationDesc
			{
				ChipStack = _ChipStack,
				Src = _ChipStack.PositionOffset,
				Dst = _ChipStack.PositionOffset,
				Owner = Owner
			});
		}

		/// <summary>
		/// Adds the chip to the Stack for _Cost, creating that Stack on first use. The chip is
		/// targeted at the owner's place for its type, at an index equal to its position within the
		/// denomination; for example, the third chip of a cost gets index 2. Chips linked with
		/// _WinChip do not change Wins.
		/// </summary>
		public void Link(Roulette _Roulette, ChipAnimator _ChipAnimator, long _Cost, Chip _chip, bool _WinChip = false)
		{
			Stack stack = null;
			if (!Stacks.TryGetValue(_Cost, out stack))
			{
				Stacks.Add(_Cost, stack = ((!(m_Roulette != null)) ? new Stack() : new Stack
				{
					m_Roulette = m_Roulette
				}));
			}
			// Source records where the chip is now, so Update(0) leaves it unmoved.
			_chip.Source = _chip.transform.position;
			_chip.Target = GetStackPos(_chip, _ChipAnimator.GetPlaceForChip(Owner, _chip.Type), stack.Count);
			_chip.Enable(true);
			// The chip stays enabled but flagged invisible and without a label; PayChange clears
			// these flags again.
			_chip.Invisible = true;
			_chip.LabelDisabled = true;
			if (!_WinChip)
			{
				if (Owner != null)
				{
					Wins += _chip.Wins;
				}
				else
				{
					Wins = int.MaxValue;
				}
			}
			stack.Add(_Roulette, _chip);
			ChipsQty++;
			m_ChipAnimator = _ChipAnimator;
		}

		/// <summary>
		/// Starts the chips at the own payout-bank place for their type and lays them out at the
		/// owner's place in rows of 10 stacks. chipIndex restarts at 0 for each denomination, but
		/// the reorder calls below recompute every target and use only the first one as the anchor.
		/// </summary>
		public void GetChipsFromBank()
		{
			Complete = false;
			RemoveChipStacks();
			m_MaxRowCount = MAX_CHIPS_IN_STACK_NUM_IN_BANK;
			foreach (Stack stack in Stacks.Values)
			{
				int chipIndex = 0;
				foreach (Chip chip in stack.Chips)
				{
					if (chip == null)
					{
						continue;
					}
					chip.Source = m_ChipAnimator.GetChipPosInPayoutBank(chip.Type);
					chip.Target = GetStackPos(chip, m_ChipAnimator.GetPlaceForChip(Owner, chip.Type), chipIndex);
					chipIndex++;
				}
			}
			// The local player's chips are packed per denomination into separate stacks; any other
			// owner's chips are packed as one continuous run.
			if (Owner != null && Owner.Info.ID == Account.instance.ID)
			{
				ReorderTargetByStackTyped();
			}
			else
			{
				ReorderTargetByStack();
			}
			MakeChipStacksFromChipsTarget();
		}

		/// <summary>
		/// Sends every chip to the lose place for its type, stacking chips of the same type 0.04
		/// apart. Visual stacks are built from where the chips are now, chips with duplicate
		/// targets are discarded, and the surviving stacks get final heights of at most 10.
		/// </summary>
		public void MoveLoseChipsOut()
		{
			Complete = false;
			RemoveChipStacks();
            Hashtable chipCountByType = new Hashtable();
			chipCountByType[ChipType.Red] = 0;
			chipCountByType[ChipType.Green] = 0;
			chipCountByType[ChipType.Blue] = 0;
			chipCountByType[ChipType.Yellow] = 0;
			chipCountByType[ChipType.Purple] = 0;
			chipCountByType[ChipType.Unknown] = 0;
			foreach (Stack stack in Stacks.Values)
			{
				foreach (Chip chip in stack.Chips)
				{
                    if (chip == null)
                    {
                        continue;
                    }
                    // opponentChip is false here, so counts and lose places are keyed by the
                    // chip's own type.
                    bool opponentChip = false;
					int slot = (int)chipCountByType[(!opponentChip) ? chip.Type : ChipType.Unknown];
					chip.Source = chip.transform.position;
					// Slots 0 to 10 each rise by 0.04; slot 11 and beyond reuse slot 9's height.
					// For example, the 12th red chip (slot 11) lands at 9 × 0.04 = 0.36, exactly
					// where the 10th sits, so RemoveChipsWithSameTarget later pools it.
					chip.Target = m_ChipAnimator.GetLoseChipPlace(chip.Type, opponentChip) + ((slot <= MAX_CHIPS_IN_STACK_NUM_IN_BANK) ? slot : 9) * UnityEngine.Vector3.up * 0.04f;
					chipCountByType[(!opponentChip) ? chip.Type : ChipType.Unknown] = slot + 1;
				}
			}
			// Visuals are built from Source columns and then merged by Dst, so several starting
			// stacks heading for one lose place collapse into the first of them.
			MakeChipStacksFromChipsSource();
            RemoveChipsWithSameTarget();
			// Counted after duplicates are removed, so the height budget below covers only chips
			// that still exist.
			int actualChipsNumInStacs = GetChipsNum();
            // Each visual is capped at 10 chips. Then each stack with a nonzero FinalHeight takes
            // 10 from the remaining total, and the last one takes what is left. For example, 23
            // chips over three such stacks give 10, 10, then 23 − 30 = −7 leaves 3 and the loop
            // stops; stacks after that keep their earlier FinalHeight.
            foreach (ChipStackAnimationDesc csda in ChipStacks)
			{
                if (csda.ChipStack.Height > MAX_CHIPS_IN_STACK_NUM_IN_BANK)
                {
                    // Keeps the bottom 10 colours so the visible stack matches the cap.
                    csda.ChipStack.SetHeight(MAX_CHIPS_IN_STACK_NUM_IN_BANK, new List<int>(csda.ChipStack.Colors).GetRange(0, MAX_CHIPS_IN_STACK_NUM_IN_BANK).ToArray());
                }
				if (csda.FinalHeight != 0)
				{
                    int stackHeight = MAX_CHIPS_IN_STACK_NUM_IN_BANK;
                    actualChipsNumInStacs -= stackHeight;
					if (actualChipsNumInStacs < 0)
					{
                           stackHeight += actualChipsNumInStacs;
					}
					csda.FinalHeight = stackHeight;
					if (actualChipsNumInStacs <= 0)
					{
						break;
					}
				}
			}
		}

        /// <summary>
        /// Repeats passes until one finds no collision. Each pass takes the first chip that has
        /// other chips within 0.01 of its Target, keeps that chip, moves the others to the removal
        /// list, and restarts on the reduced set. Removed chips are taken out of every Stack and
        /// returned to the pool.
        /// </summary>
        private void RemoveChipsWithSameTarget()
        {
            List<Chip> allChips = GetAllChips();
            List<Chip> removeChipsList = new List<Chip>();
            allChips.RemoveAll(_Chip => _Chip == null);
            bool allSetsProcessed = false;
            while (!allSetsProcessed)
            {
                List<Chip> tmpSet = new List<Chip>(allChips);
                bool setStartedButNotFinished = false;
                foreach (var chip in tmpSet)
                {
                    List<Chip> currentList = tmpSet.FindAll(_Chip => _Chip != chip && (chip.Target - _Chip.Target).magnitude < 0.01f);
                    if (currentList.Count == 0)
                    {
                        continue;
                    }
                    setStartedButNotFinished = true;
                    foreach (var duplicate in currentList)
                    {
                        allChips.Remove(duplicate);
                        removeChipsList.Add(duplicate);
                    }

                    // Restarts because allChips has changed while tmpSet still holds the removed
                    // chips.
                    break;
                }
                allSetsProcessed = !setStartedButNotFinished;
            }
            foreach (var chip in removeChipsList)
            {
                foreach (Stack stack in Stacks.Values)
                {
                    stack.Remove(chip);
                }
                chip.Utilize();
            }
        }

		/// <summary>
		/// Works like MoveLoseChipsOut but targets GetChipPosInLoseBank, which depends on the
		/// chip's opponent colour. It builds visuals from targets and keeps chips that share a
		/// target.
		/// </summary>
		public void MoveLoseChipsInBank()
		{
			Complete = false;
			RemoveChipStacks();
			Hashtable chipCountByType = new Hashtable();
			chipCountByType[ChipType.Red] = 0;
			chipCountByType[ChipType.Green] = 0;
			chipCountByType[ChipType.Blue] = 0;
			chipCountByType[ChipType.Yellow] = 0;
			chipCountByType[ChipType.Purple] = 0;
			chipCountByType[ChipType.Unknown] = 0;
			foreach (Stack stack in Stacks.Values)
			{
				foreach (Chip chip in stack.Chips)
				{
                    if (chip == null)
                    {
                        continue;
                    }
					int slot = (int)chipCountByType[chip.Type];
					chip.Source = chip.transform.position;
					// Same slot clamp as MoveLoseChipsOut: slots above 10 fall back to slot 9's
					// height.
					chip.Target = m_ChipAnimator.GetChipPosInLoseBank(chip) + ((slot <= MAX_CHIPS_IN_STACK_NUM_IN_BANK) ? slot : 9) * UnityEngine.Vector3.up * 0.04f;
					chipCountByType[chip.Type] = slot + 1;
				}
			}
			MakeChipStacksFromChipsTarget();
			int actualChipsNumInStacs = GetChipsNum();
			// Same height budget as MoveLoseChipsOut. Visuals built from targets all start with
			// FinalHeight equal to their chip count, so every one of them enters the budget.
			foreach (ChipStackAnimationDesc chipStack in ChipStacks)
			{
                if (chipStack.ChipStack.Height > MAX_CHIPS_IN_STACK_NUM_IN_BANK)
                {
                    chipStack.ChipStack.SetHeight(MAX_CHIPS_IN_STACK_NUM_IN_BANK, new List<int>(chipStack.ChipStack.Colors).GetRange(0, MAX_CHIPS_IN_STACK_NUM_IN_BANK).ToArray());
                }
				if (chipStack.FinalHeight != 0)
				{
					int stackHeight = MAX_CHIPS_IN_STACK_NUM_IN_BANK;
					actualChipsNumInStacs -= stackHeight;
					if (actualChipsNumInStacs < 0)
					{
						stackHeight += actualChipsNumInStacs;
					}
					chipStack.FinalHeight = stackHeight;
					if (actualChipsNumInStacs <= 0)
					{
						break;
					}
				}
			}
		}

        /// <summary>
        /// Retargets every chip from where it is to the owner's place (OwnWinPlace, an opponent pay
        /// place, or a lose place for a null owner), then lays the chips out again. _RowUp makes
        /// rows extend toward negative z.
        /// </summary>
        public void PayoutChipsToPlayers(bool _RowUp)
        {
            // Ownerless groups keep their current row width, for example 10 after
            // GetChipsFromBank.
            if (Owner != null)
            {
                m_MaxRowCount = STACK_ROWS_MAX;
            }
            foreach (Stack stack in Stacks.Values)
            {
                int chipIndex = 0;
                foreach (Chip chip in stack.Chips)
                {
                    if (chip == null)
                    {
                        continue;
                    }
                    chip.Source = chip.transform.position;
                    chip.Target = GetStackPos(chip, m_ChipAnimator.GetPlaceForChip(Owner, chip.Type), chipIndex);

                    chipIndex++;
                }
            }
            // The local player and the ownerless group get per-denomination stacks. Other players
            // get one continuous run, with rows and columns swapped when NeedInversePlayerWinStack
            // returns true.
            if (Owner != null && Owner.Info.ID == Account.instance.ID)
            {
                ReorderTargetByStackTyped(false, _RowUp);
            }
            else if (Owner == null)
            {
                ReorderTargetByStackTyped(false, _RowUp);
            }
            else
            {
                ReorderTargetByStack(m_Roulette.ChipAnimator.NeedInversePlayerWinStack(Owner.Info), _RowUp);
            }
            MakeChipStacksFromChipsTarget();
        }

		/// <summary>
		/// Takes one chip off the first visual stack, then drops any empty stacks from the front of
		/// the list, destroying their label and shadow. Calling it once per chip drains the stacks
		/// in list order.
		/// </summary>
		public void RemoveChipFromActiveChipStacks()
		{
			if (ChipStacks.Count > 0)
			{
				ChipStacks[0].FinalHeight--;
				ChipStacks[0].ChipStack.RemoveChips(1);
			}
			while (ChipStacks.Count > 0)
			{
				if (ChipStacks[0].ChipStack.Height == 0)
				{
					ChipStacks[0].ChipStack.Utilize();
					if (ChipStacks[0].ChipStack.Label != null)
					{
						UnityEngine.Object.DestroyImmediate(ChipStacks[0].ChipStack.Label);
					}
					if (ChipStacks[0].Shadow != null)
					{
						UnityEngine.Object.DestroyImmediate(ChipStacks[0].Shadow);
					}
					ChipStacks.Remove(ChipStacks[0]);
				}
				else
				{
					break;
				}
			}
		}

		/// <summary>
		/// Sends the group's chips back to the owner: to the local player's chip-tray input, or to
		/// an opponent's spawn place. It does nothing for an ownerless group or a departed owner.
		/// If the tray lookup fails, Target keeps its previous value while Source becomes the
		/// current position.
		/// </summary>
		public void PayChange()
		{
			if (Owner == null || Owner.Leave)
			{
				return;
			}
			foreach (Stack stack in Stacks.Values)
			{
				foreach (Chip chip in stack.Chips)
				{
					if (!(chip == null))
					{
						chip.Enable(true);
						chip.Invisible = false;
						chip.LabelDisabled = false;
						chip.Source = chip.transform.position;
						if (Owner.Info.ID == Account.instance.ID)
						{
							GUIChipTray chipTray = null;
							if (m_Roulette.GUIPlayersAnim.GetChipTray(Owner, ref chipTray) && chipTray != null)
							{
								chip.Target = chipTray.GetInputPos(Owner, ChipType.Unknown);
							}
						}
						else
						{
							chip.Target = m_ChipAnimator.GetOpponentsSpawnChipPlace(Owner);
						}
					}
				}
			}
		}

		/// <summary>
		/// Pools every chip and every visual and empties the collections; the chip overload of Link
		/// can fill the group again afterwards.
		/// </summary>
		public void Clear()
		{
			foreach (Stack stack in Stacks.Values)
			{
				stack.Clear();
			}
			Stacks.Clear();
			RemoveChipStacks();
			ChipsQty = 0;
		}

		/// <summary>
		/// Marks the group done, snaps the chips and plays each Stack's sound, then rebuilds every
		/// visual at Dst with FinalHeight chips of one colour (ChipColor, taken from its first chip
		/// when the visual was built).
		/// </summary>
		public void Finish()
		{
			Complete = true;
			foreach (Stack stack in Stacks.Values)
			{
				stack.Finish();
			}
			foreach (ChipStackAnimationDesc chipStack in ChipStacks)
			{
				int[] colors = new int[chipStack.FinalHeight];
				for (int i = 0; i < chipStack.FinalHeight; i++)
				{
					colors[i] = chipStack.ChipColor;
				}
				chipStack.ChipStack.SetHeight(chipStack.FinalHeight, colors);
				chipStack.ChipStack.SetPos(chipStack.Dst);
			}
			UpdateShadows();
		}

        /// <summary>
        /// Moves chips and visuals with the same phase, then moves the shadows to follow the visual
        /// stacks.
        /// </summary>
        public void Update(float _Phase)
        {
            foreach (Stack stack in Stacks.Values)
            {
                stack.Update(_Phase);
            }
            foreach (ChipStackAnimationDesc chipStack in ChipStacks)
            {
                chipStack.ChipStack.SetPos(UnityEngine.Vector3.Lerp(chipStack.Src, chipStack.Dst, _Phase));
            }
            UpdateShadows();
        }

		/// <summary>
		/// Moves chips only horizontally to _Place and keeps their heights, so stacks keep their
		/// layering.
		/// </summary>
		public void MoveToPlace(UnityEngine.Vector3 _Place)
		{
			foreach (Stack stack in Stacks.Values)
			{
				foreach (Chip chip in stack.Chips)
				{
					if (chip != null)
					{
						chip.transform.position = new UnityEngine.Vector3(_Place.x, chip.transform.position.y, _Place.z);
					}
				}
			}
			UpdateShadows();
		}

		/// <summary>
		/// Same horizontal move, to the payout place for Owner.PlaceIndex, so it needs a non-null
		/// Owner. An index outside the pay places falls back to the opponent lose place.
		/// </summary>
		public void MoveToPlayersBank()
		{
			UnityEngine.Vector3 opponentsPayoutPlace = m_ChipAnimator.GetOpponentsPayoutPlace(Owner.PlaceIndex);
			foreach (Stack stack in Stacks.Values)
			{
				foreach (Chip chip in stack.Chips)
				{
					if (chip != null)
					{
						chip.transform.position = new UnityEngine.Vector3(opponentsPayoutPlace.x, chip.transform.position.y, opponentsPayoutPlace.z);
					}
				}
			}
			UpdateShadows();
		}

		/// <summary>
		/// _Phase goes straight to each ChipStack.Fade; FadeOut passes 1 − phase.
		/// </summary>
		public void FadeStacks(float _Phase)
		{
			foreach (ChipStackAnimationDesc chipStack in ChipStacks)
			{
				chipStack.ChipStack.Fade(_Phase);
			}
		}

		/// <summary>
		/// The list includes null entries; RemoveChipsWithSameTarget filters them out.
		/// </summary>
		private List<Chip> GetAllChips()
		{
			List<Chip> chips = new List<Chip>();
			foreach (Stack stack in Stacks.Values)
			{
				foreach (Chip chip in stack.Chips)
				{
					chips.Add(chip);
				}
			}
			return chips;
		}

		/// <summary>
		/// Creates one shadow per visual on first need, parented under the ChipStore. It then shows
		/// the shadow 0.03 above the stack position, or hides it when the stack is empty. Setting
		/// renderQueue on sharedMaterial changes the material that every shadow instance shares.
		/// </summary>
		private void UpdateShadows()
		{
			foreach (ChipStackAnimationDesc chipStack in ChipStacks)
			{
				if (chipStack.Shadow == null)
				{
					UnityEngine.GameObject shadow = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(m_Roulette.ChipStore.ChipShadow, UnityEngine.Vector3.zero, m_Roulette.ChipStore.ChipShadow.transform.rotation);
					shadow.GetComponent<UnityEngine.Renderer>().sharedMaterial.renderQueue = 3001;
					shadow.transform.parent = m_Roulette.ChipStore.transform;
					shadow.transform.localPosition = new UnityEngine.Vector3(0f, -0.01f, 0f);
                    chipStack.Shadow = shadow;
				}
				if (chipStack.ChipStack.Height != 0)
				{
					chipStack.Shadow.GetComponent<UnityEngine.Renderer>().enabled = true;
					chipStack.Shadow.transform.position = chipStack.ChipStack.Position + new UnityEngine.Vector3(0f, 0.03f, 0f);
					m_Roulette.ChipAnimator.debug = chipStack.Shadow;
				}
				else
				{
					chipStack.Shadow.GetComponent<UnityEngine.Renderer>().enabled = false;
				}
			}
		}

        /// <summary>
        /// Destroys labels and shadows and returns each ChipStack to the store through
        /// UtilizePayoutStack. Every rebuild calls this first, so visuals from the previous layout
        /// are gone before new ones are created.
        /// </summary>
        private void RemoveChipStacks()
        {
            foreach (ChipStackAnimationDesc csda in ChipStacks)
            {
                if (csda.ChipStack.Label != null)
                {
                    UnityEngine.Object.DestroyImmediate(csda.ChipStack.Label);
                }
                if (csda.Shadow != null)
                {
                    UnityEngine.Object.DestroyImmediate(csda.Shadow);
                }
                m_Roulette.ChipStore.UtilizePayoutStack(csda.ChipStack);
            }
            ChipStacks.Clear();
        }

		/// <summary>
		/// With false, every stack gets the full MAX_CHIPS_IN_STACK_NUM. With true, Random.Range
		/// gets MIN and MAX as bounds, which are both 20, so the result is also 20.
		/// </summary>
		private void UpdateChipsNumInStacks(bool _RandomStacks)
		{
			for (int i = 0; i < MAX_STACK_NUM; i++)
			{
				m_StackChipsNumMap[i] = ((!_RandomStacks) ? MAX_CHIPS_IN_STACK_NUM : UnityEngine.Random.Range(MIN_CHIPS_IN_STACK_NUM, MAX_CHIPS_IN_STACK_NUM));
			}
		}

		/// <summary>
		/// Lays out each Stack from its first chip's Target. The slot counter per type is shared
		/// across Stacks, so two Stacks of the same type continue numbering instead of restarting.
		/// </summary>
		private void ReorderTargetByType(bool _InverseStacks = false, bool _RowsUp = false)
		{
            Hashtable slotByType = new Hashtable();
			float baseY = GetBaseY();
			foreach (Stack stack in Stacks.Values)
			{
				Chip firstChip = null;
				foreach (Chip chip in stack.Chips)
				{
					if (firstChip == null)
					{
						firstChip = chip;
					}
					if (!slotByType.Contains(chip.Type))
					{
						slotByType[chip.Type] = 0;
					}
					int slot = (int)slotByType[chip.Type];
					chip.Target = GetStackPos(chip, new UnityEngine.Vector3(firstChip.Target.x, baseY, firstChip.Target.z), slot, _InverseStacks, _RowsUp);
					slotByType[chip.Type] = slot + 1;
				}
			}
		}

		/// <summary>
		/// Linear search by reference; a null argument returns null.
		/// </summary>
		private ChipStackAnimationDesc GetChipStack(ChipCreatorManager.ChipStack _ChipStack)
		{
            if (_ChipStack == null)
            {
                return null;
            }
            foreach (ChipStackAnimationDesc chipStack in ChipStacks)
            {
                if (chipStack.ChipStack == _ChipStack)
				{
                    return chipStack;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first Stack, in dictionary order, that holds a live chip of the type.
        /// </summary>
        private Stack GetStackOfType(ChipType _TargetType)
        {
            foreach (Stack stack in Stacks.Values)
            {
                foreach (Chip chip in stack.Chips)
                {
                    if (chip != null && chip.Type == _TargetType)
                    {
                        return stack;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Rebuilds Stacks with keys 1 to 5 for red, green, blue, yellow and purple, so the typed
        /// layout visits denominations in that order. Only the first Stack found for each type goes
        /// into the new dictionary.
        /// </summary>
        private void SortStacksByChipType()
        {
            Dictionary<long, Stack> newStacks = new Dictionary<long, Stack>();
            Stack redStack = GetStackOfType(ChipType.Red);
            Stack greenStack = GetStackOfType(ChipType.Green);
            Stack blueStack = GetStackOfType(ChipType.Blue);
            Stack yellowStack = GetStackOfType(ChipType.Yellow);
            Stack purpleStack = GetStackOfType(ChipType.Purple);
            if (redStack != null)
            {
                newStacks.Add(1, redStack);
            }
            if (greenStack != null)
            {
                newStacks.Add(2, greenStack);
            }
            if (blueStack != null)
            {
                newStacks.Add(3, blueStack);
            }
            if (yellowStack != null)
            {
                newStacks.Add(4, yellowStack);
            }
            if (purpleStack != null)
            {
                newStacks.Add(5, purpleStack);
            }
            Stacks = newStacks;
        }

        /// <summary>
        /// Packs chips one denomination at a time, using the first live chip's Target as the
        /// anchor. i counts chips and index adds padding so that each new Stack starts a fresh
        /// physical stack. After 25 red chips, i + index is 25, which is stack 1 holding 5 of 20,
        /// so 15 is added and green starts at 40, the start of stack 2.
        /// </summary>
        private void ReorderTargetByStackTyped(bool _InverseStacks = false, bool _RowsUp = false)
        {
            float baseY = GetBaseY();
            int i = 0;
            int index = 0;
            UnityEngine.Vector3 stackPosition = UnityEngine.Vector3.zero;
            // The sort runs before the anchor is chosen, so the anchor is the first live chip of
            // the lowest type present.
            SortStacksByChipType();
            foreach (Stack stack in Stacks.Values)
            {
                Chip defaultChip = null;
                foreach (Chip chip in stack.Chips)
                {
                    if (chip != null)
                    {
                        stackPosition = chip.Target;
                        defaultChip = chip;
                        break;
                    }
                }
                if (defaultChip != null)
                {
                    break;
                }
            }
            foreach (Stack stack in Stacks.Values)
            {
                foreach (Chip chip in stack.Chips)
                {
                    // Index 0 gives a zero offset, so the anchor chip keeps its horizontal place.
                    chip.Target = GetStackPos(chip, new UnityEngine.Vector3(stackPosition.x, baseY, stackPosition.z), i + index, _InverseStacks, _RowsUp);
                    i++;
                }
                index += GetStackCapacityForIndex(i + index) - GetChipsNumInStackForIndex(i + index);
            }
        }

        private List<ChipType> GetChipsOfType(ChipType _TargetType, List<ChipType> _Chips)
        {
            List<ChipType> chipsOfType = new List<ChipType>();
            foreach (ChipType chip in _Chips)
            {
                if (chip == _TargetType)
                {
                    chipsOfType.Add(chip);
                }
            }
            return chipsOfType;
        }

		/// <summary>
		/// Lays out all chips as one run anchored at the first chip's Target. Index 0 maps to a
		/// zero offset, so the anchor's x and z do not change while later chips read them.
		/// _InverseStacks swaps rows and columns.
		/// </summary>
		private void ReorderTargetByStack(bool _InverseStacks = false, bool _RowsUp = false)
		{
			float baseY = GetBaseY();
            Chip defaultChip = null;
			int index = 0;
			foreach (Stack stack in Stacks.Values)
			{
				foreach (Chip chip in stack.Chips)
				{
					if (defaultChip == null)
					{
						defaultChip = chip;
					}
					chip.Target = GetStackPos(chip, new UnityEngine.Vector3(defaultChip.Target.x, baseY, defaultChip.Target.z), index, _InverseStacks, _RowsUp);
					index++;
				}
			}
		}

        /// <summary>
        /// Maps a running chip index to a position: the stack number from GetStackIndex, row and
        /// column from m_MaxRowCount, and height from the index within the stack. With 15 stacks
        /// per row, index 45 is stack 2, row 0, column 2, level 5, giving _Pos + (0.8, 0.2, 0).
        /// With 10 per row, index 245 is stack 12, row 1, column 2, giving a z offset of 0.4, or
        /// −0.4 with _RowsUp.
        /// </summary>
        private UnityEngine.Vector3 GetStackPos(Chip _Chip, UnityEngine.Vector3 _Pos, int _Index, bool _Inverse = false, bool _RowsUp = false)
        {
            int stackIndex = GetStackIndex(_Index);
            int row = Mathf.FloorToInt((float)stackIndex / m_MaxRowCount);
            int column = stackIndex % m_MaxRowCount;
            if (_Inverse)
            {
                int oldColumn = column;
                column = row;
                row = oldColumn;
            }
            float stackSize = 0.4f;
            return _Pos + ((_Index - GetChipsNumInPrevStacks(stackIndex)) % MAX_CHIPS_IN_STACK_NUM) * UnityEngine.Vector3.up * 0.04f + new UnityEngine.Vector3(column * stackSize, 0f, (!_RowsUp) ? (row * stackSize) : (-(float)row * stackSize));
        }

		/// <summary>
		/// Position of an index within its stack; for example, 45 gives 5.
		/// </summary>
		private int GetChipsNumInStackForIndex(int _Index)
		{
			return _Index - GetChipsNumInPrevStacks(GetStackIndex(_Index));
		}

		/// <summary>
		/// Stack indices past 19 are beyond m_StackChipsNumMap and get the fixed capacity.
		/// </summary>
		private int GetStackCapacityForIndex(int _Index)
		{
			int stackIndex = GetStackIndex(_Index);
			if (stackIndex > 19)
			{
				return MAX_CHIPS_IN_STACK_NUM;
			}
			return m_StackChipsNumMap[stackIndex];
		}

		/// <summary>
		/// Walks the cumulative capacities to the first stack that ends beyond the index; past the
		/// 20 mapped stacks it adds one stack per 20 chips. With 20-chip stacks this equals index /
		/// 20: 399 gives 19 and 425 gives 20 + 1 = 21.
		/// </summary>
		private int GetStackIndex(int _ChipIndex)
		{
			int stackIndex = 0;
            for (int i = 0; i < MAX_STACK_NUM; i++)
            {
                if (_ChipIndex < GetChipsNumInPrevStacks(i) + m_StackChipsNumMap[i])
                {
                    break;
                }
                stackIndex++;
            }
			if (stackIndex >= MAX_STACK_NUM)
			{
				stackIndex += Mathf.FloorToInt((_ChipIndex - GetChipsNumInPrevStacks(MAX_STACK_NUM)) / 20f);
			}
			return stackIndex;
		}

        /// <summary>
        /// Number of chips before a stack: the sum of the mapped capacities before it, plus 20 per
        /// stack beyond the map. Stack 3 gives 60, and stack 22 gives 400 + 40 = 440.
        /// </summary>
        private int GetChipsNumInPrevStacks(int _StackIndex)
        {
            if (_StackIndex < MAX_STACK_NUM)
            {
                int chipsNum = 0;
                for (int i = 0; i < _StackIndex; i++)
                {
                    chipsNum += m_StackChipsNumMap[i];
                }
                return chipsNum;
            }
            int mappedChipsNum = 0;
            for (int i = 0; i < MAX_STACK_NUM; i++)
            {
                mappedChipsNum += m_StackChipsNumMap[i];
            }
            return mappedChipsNum + (_StackIndex - MAX_STACK_NUM) * MAX_CHIPS_IN_STACK_NUM;
        }

		/// <summary>
		/// Counts list entries, nulls included.
		/// </summary>
		private int GetChipsNum()
		{
			int chipsNum = 0;
			foreach (Stack stack in Stacks.Values)
			{
				chipsNum += stack.Chips.Count;
			}
			return chipsNum;
		}

		/// <summary>
		/// Builds one visual per column of chips, found by their current positions. The visual sits
		/// at base height under the column and heads for the first chip's Target. LoseChips chooses
		/// an own-style stack over a payout stack, and the label comes from the column's last chip.
		/// </summary>
		private void MakeChipStacksFromChipsSource()
		{
			RemoveChipStacks();
			foreach (List<Chip> stackChips in GetChipsByStacksByItsSource())
			{
				if (stackChips.Count == 0)
				{
					continue;
				}
                Chip chip = stackChips[0];
				if (chip == null)
				{
					continue;
				}
                ChipCreatorManager.ChipStack chipStack = null;
                if (!LoseChips)
                {
                    chipStack = m_Roulette.ChipStore.CreatePayoutStack(new UnityEngine.Vector3(chip.Source.x, GetBaseY(), chip.Source.z));
                }
                else
                {
                    chipStack = m_Roulette.ChipStore.CreateOwnStack(new UnityEngine.Vector3(chip.Source.x, GetBaseY(), chip.Source.z));
                }
                chipStack.SetHeight(stackChips.Count, chipStack.ChipsToColors(stackChips.ToArray()));
				ChipStacks.Add(new ChipStackAnimationDesc
				{
					ChipColor = chipStack.ChipToColor(stackChips[0]),
					ChipStack = chipStack,
					Src = new UnityEngine.Vector3(chip.Source.x, GetBaseY(), chip.Source.z),
					Dst = new UnityEngine.Vector3(chip.Target.x, GetBaseY(), chip.Target.z),
					FinalHeight = stackChips.Count,
					Owner = Owner
				});
				chipStack.Label = m_Roulette.ChipStore.GetLabel(new List<Chip>
				{
					stackChips[stackChips.Count - 1]
				});
			}
			// Groups visuals whose Dst fall in one column (within 0.05 horizontally). Every visual
			// after the first in a group gets FinalHeight 0, so Finish empties it and only the
			// first remains at the destination.
			List<List<ChipStackAnimationDesc>> stackSets = new List<List<ChipStackAnimationDesc>>();
			foreach (ChipStackAnimationDesc chipStack in ChipStacks)
			{
				List<ChipStackAnimationDesc> stackSet = null;
				foreach (List<ChipStackAnimationDesc> existingSet in stackSets)
				{
					foreach (ChipStackAnimationDesc member in existingSet)
					{
						if (ChipsInOneStack(chipStack.Dst, member.Dst))
						{
							stackSet = existingSet;
							break;
						}
					}
					if (stackSet != null)
					{
						break;
					}
				}
				if (stackSet == null)
				{
					stackSet = new List<ChipStackAnimationDesc>();
					stackSets.Add(stackSet);
				}
				stackSet.Add(chipStack);
				if (stackSet.Count > 1)
				{
					chipStack.FinalHeight = 0;
				}
			}
			UpdateShadows();
		}

		/// <summary>
		/// Like the Source variant, but groups chips by their Target columns and does no Dst
		/// merging; each visual still starts at its first chip's Source.
		/// </summary>
		private void MakeChipStacksFromChipsTarget()
		{
			RemoveChipStacks();
			foreach (List<Chip> stackChips in GetChipsByStacksByItsTarget())
			{
                if (stackChips == null)
                {
                    continue;
                }
				if (stackChips.Count == 0)
				{
					continue;
				}
				Chip chip = stackChips[0];
				if (chip == null)
				{
					continue;
				}
                ChipCreatorManager.ChipStack chipStack = null;
                if (!LoseChips)
                {
                    chipStack = m_Roulette.ChipStore.CreatePayoutStack(new UnityEngine.Vector3(chip.Source.x, GetBaseY(), chip.Source.z));
                }
                else
                {
                    chipStack = m_Roulette.ChipStore.CreateOwnStack(new UnityEngine.Vector3(chip.Source.x, GetBaseY(), chip.Source.z));
                }
                chipStack.SetHeight(stackChips.Count, chipStack.ChipsToColors(stackChips.ToArray()));
                ChipStacks.Add(new ChipStackAnimationDesc
                {
                    ChipColor = chipStack.ChipToColor(stackChips[0]),
                    ChipStack = chipStack,
                    Src = new UnityEngine.Vector3(chip.Source.x, GetBaseY(), chip.Source.z),
                    Dst = new UnityEngine.Vector3(chip.Target.x, GetBaseY(), chip.Target.z),
                    FinalHeight = stackChips.Count,
                    Owner = Owner
                });
                chipStack.Label = m_Roulette.ChipStore.GetLabel(new List<Chip>
				{
					stackChips[stackChips.Count - 1]
				});
			}
			UpdateShadows();
		}

		/// <summary>
		/// Seeds one group for each chip resting at base height, then adds each raised chip to
		/// every group whose seed is within 0.05 horizontally. A raised chip with no seed under it
		/// joins no group.
		/// </summary>
		private List<List<Chip>> GetChipsByStacksByItsSource()
		{
			RemoveChipStacks();
			List<Chip> allChips = GetChips();
			List<List<Chip>> result = new List<List<Chip>>();
			List<Chip> tmpList = new List<Chip>(allChips);
			foreach (Chip chip in tmpList)
			{
                if (chip == null)
                {
                    continue;
                }
				if (UnityEngine.Mathf.Approximately(chip.transform.position.y, GetBaseY()))
				{
					result.Add(new List<Chip>
					{
						chip
					});
					allChips.Remove(chip);
				}
			}
			foreach (Chip currentChip in allChips)
			{
				foreach (List<Chip> chipsList in result)
				{
					if (chipsList.Count > 0 && ChipsInOneStack(chipsList[0].transform.position, currentChip.transform.position))
					{
						chipsList.Add(currentChip);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Same grouping, using planned Target positions instead of current ones.
		/// </summary>
		private List<List<Chip>> GetChipsByStacksByItsTarget()
		{
			List<Chip> allChips = GetChips();
			List<List<Chip>> result = new List<List<Chip>>();
            List<Chip> tmpList = new List<Chip>(allChips);
			foreach (Chip chip in tmpList)
			{
                if (UnityEngine.Mathf.Approximately(chip.Target.y, GetBaseY()))
				{
					result.Add(new List<Chip>
					{
						chip
					});
					allChips.Remove(chip);
				}
			}
			foreach (Chip currentChip in allChips)
			{
				foreach (List<Chip> chipsList in result)
				{
                    if (chipsList.Count > 0 && ChipsInOneStack(chipsList[0].Target, currentChip.Target))
					{
						chipsList.Add(currentChip);
					}
				}
			}
			return result;
		}

        /// <summary>
        /// Flattens all Stacks in dictionary order, nulls included.
        /// </summary>
        private List<Chip> GetChips()
        {
            List<Chip> result = new List<Chip>();
            foreach (Stack stack in Stacks.Values)
            {
                result.AddRange(stack.Chips);
            }
            return result;
        }
	}

	public UnityEngine.Transform debugShadow;
	public UnityEngine.GameObject debug;
	/// <summary>
	/// Chips per stack, used in the layouts and in the chip-list arithmetic.
	/// </summary>
	public const int MAX_CHIPS_IN_STACK_NUM = 20;
	private const int MIN_CHIPS_IN_STACK_NUM = 20;
	/// <summary>
	/// Height cap for bank and lose stacks; GetChipsFromBank also uses it as the row width.
	/// </summary>
	public const int MAX_CHIPS_IN_STACK_NUM_IN_BANK = 10;
	/// <summary>
	/// Default number of stacks per row in GetStackPos.
	/// </summary>
	private const int STACK_ROWS_MAX = 15;
	/// <summary>
	/// Number of stacks whose capacity m_StackChipsNumMap holds.
	/// </summary>
	private const int MAX_STACK_NUM = 20;
    private Roulette m_Roulette;
	/// <summary>
	/// Filled in Awake: own places in red-to-purple order, and opponent places whose index is the
	/// chip's opponent colour.
	/// </summary>
	private BankPlaceDesc[] m_BankPayoutPlacesOwn;
	private BankPlaceDesc[] m_BankPayoutPlacesOpps;
	[UnityEngine.SerializeField]
	private StaticChipsLabelDesc[] m_StaticChipsLabels;
	[UnityEngine.SerializeField]
    private UnityEngine.AnimationClip[] m_ChipTiltAnimations;

	/// <summary>
	/// Groups handed out by GetGroupByPlayer, one per owner reference, null included.
	/// </summary>
	private List<Group> m_Groups = new List<Group>();
	/// <summary>
	/// Filled by PlayChangeAnimation; NextChangeRequest turns each entry into a new Group.
	/// </summary>
	private Queue<AnimateBetDesc> m_ChangeRequests = new Queue<AnimateBetDesc>();
	/// <summary>
	/// Filled by PlayBetAnimation and drained by NextAnimatedBet.
	/// </summary>
	private Queue<AnimateBetDesc> m_AnimatedBetRequests = new Queue<AnimateBetDesc>();
	private List<Group> m_Change = new List<Group>();
	/// <summary>
	/// Chips recorded by RepeatChip and resolved by ClearRepeatChips.
	/// </summary>
	private List<Chip> m_RepeatChips = new List<Chip>();
    /// <summary>
    /// Argument kept for the deferred reorder in LateUpdate; the last request in a frame wins.
    /// </summary>
    private bool m_ShowOpponentsChipsRequest = true;
    private bool m_ChipAppearenceIsBusy;
	/// <summary>
	/// Set by a deferred ReorderActiveCellChipsByOwner, so several requests in one frame run once
	/// in LateUpdate.
	/// </summary>
	private bool m_ReorderRequest;

	public UnityEngine.AnimationClip[] TiltAnimations
	{
		get
		{
			return m_ChipTiltAnimations;
		}
	}

	/// <summary>
	/// Read from the active table config each time; SwitchChipsPlaces swaps entries inside that
	/// same array.
	/// </summary>
	private UnityEngine.Transform[] OpponentsPayPlaces
	{
		get
		{
			return m_Roulette.TableConfig.ActiveConfig.PayPlaces;
		}
	}

	public List<Group> Groups
	{
		get
		{
			return m_Groups;
		}
	}

    /// <summary>
    /// Inverted view of m_ChipAppearenceIsBusy: setting false marks the appearance as busy.
    /// </summary>
    public bool CanReorderChips
    {
        get
        {
            return !m_ChipAppearenceIsBusy;
        }
        set
        {
            m_ChipAppearenceIsBusy = !value;
        }
    }

    /// <summary>
    /// Result of the most recent NeedToFadeChips call.
    /// </summary>
    public bool LastNeedToFadeValue
    {
        get;
        private set;
    }

    /// <summary>
    /// Drops the references to own bank places and label descriptors.
    /// </summary>
    private void OnDestroy()
    {
        for (int i = 0; i < m_BankPayoutPlacesOwn.Length; i++)
        {
            m_BankPayoutPlacesOwn[i].Place = null;
            m_BankPayoutPlacesOwn[i] = null;
        }
        m_BankPayoutPlacesOwn = null;
        for (int i = 0; i < m_StaticChipsLabels.Length; i++)
        {
            m_StaticChipsLabels[i].Label = null;
            m_StaticChipsLabels[i] = null;
        }
        m_StaticChipsLabels = null;
    }

		/// <summary>
		/// Finds the PayoutBankPlaces child and builds one own place per colour plus five opponent
		/// places. GetChipPosInLoseBank indexes the opponent array by a chip's opponent colour, so
		/// the opp_N order matters.
		/// </summary>
		private void Awake()
		{
			UnityEngine.Transform payoutBankPlaces = base.transform.FindChild("PayoutBankPlaces");
            List<BankPlaceDesc> ownPlaces = new List<BankPlaceDesc>();
			ownPlaces.Add(new BankPlaceDesc(ChipType.Red, payoutBankPlaces.FindChild("own_red")));
			ownPlaces.Add(new BankPlaceDesc(ChipType.Green, payoutBankPlaces.FindChild("own_green")));
			ownPlaces.Add(new BankPlaceDesc(ChipType.Blue, payoutBankPlaces.FindChild("own_blue")));
			ownPlaces.Add(new BankPlaceDesc(ChipType.Yellow, payoutBankPlaces.FindChild("own_yellow")));
			ownPlaces.Add(new BankPlaceDesc(ChipType.Purple, payoutBankPlaces.FindChild("own_purple")));
			List<BankPlaceDesc> opponentPlaces = new List<BankPlaceDesc>();
			opponentPlaces.Add(new BankPlaceDesc(ChipType.Unknown, payoutBankPlaces.FindChild("opp_0")));
			opponentPlaces.Add(new BankPlaceDesc(ChipType.Unknown, payoutBankPlaces.FindChild("opp_1")));
			opponentPlaces.Add(new BankPlaceDesc(ChipType.Unknown, payoutBankPlaces.FindChild("opp_2")));
			opponentPlaces.Add(new BankPlaceDesc(ChipType.Unknown, payoutBankPlaces.FindChild("opp_3")));
			opponentPlaces.Add(new BankPlaceDesc(ChipType.Unknown, payoutBankPlaces.FindChild("opp_4")));
			m_BankPayoutPlacesOwn = ownPlaces.ToArray();
			m_BankPayoutPlacesOpps = opponentPlaces.ToArray();
		}

        /// <summary>
        /// m_Roulette is found here, after Awake. Label setup then waits for a session inside a
        /// coroutine.
        /// </summary>
        private void Start()
        {
			m_Roulette = FindObjectOfType<Roulette>();

			StartCoroutine(InitStaticChipsLabels());
        }

		/// <summary>
		/// Writes the list, comma-separated, to the error log.
		/// </summary>
		private void DebugList(List<ChipType> _Chips)
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			foreach (ChipType chipType in _Chips)
			{
				stringBuilder.Append(chipType + ", ");
			}
			Print.LogError(stringBuilder.ToString());
		}

		/// <summary>
		/// Runs a pending deferred reorder once, after the frame's Update calls.
		/// </summary>
		private void LateUpdate()
		{
			if (m_ReorderRequest)
			{
				ReorderActiveCellChipsByOwnerInner(m_ShowOpponentsChipsRequest);
                m_ReorderRequest = false;
			}
		}

		/// <summary>
		/// Switches which chip set each cell shows only when some cell holds other players' chips.
		/// Showing opponents selects the general set; otherwise the own set is shown.
		/// </summary>
		public void SetStacksVisibility(bool _ShowOpponentsChips)
		{
			if (m_Roulette.ChipAnimator.NeedToFadeChips())
			{
				foreach (Cell cellObjects in m_Roulette.CellObjectsList)
				{
					if (_ShowOpponentsChips)
					{
						cellObjects.HideOwnChips();
						cellObjects.ShowGeneralChips();
					}
					else
					{
						cellObjects.ShowOwnChips();
						cellObjects.HideGeneralChips();
					}
				}
			}
		}

		/// <summary>
		/// Becomes true as soon as any cell holds chips other than the local player's; the result
		/// is cached in LastNeedToFadeValue.
		/// </summary>
		public bool NeedToFadeChips()
		{
			bool result = false;
			foreach (Cell cellObjects in m_Roulette.CellObjectsList)
			{
				result |= !cellObjects.ThereAreOnlyOwnChips();
                if (result)
                {
                    break;
                }
			}
            LastNeedToFadeValue = result; 
			return result;
		}

		public void Link(PlayerRoulette _Owner, ChipCreatorManager.ChipStack _ChipStack)
		{
			GetGroupByPlayer(_Owner).Link(_ChipStack);
		}

		/// <summary>
		/// Every call overwrites the group's LoseChips flag, so the last linked chip decides
		/// whether its visuals are own-style or payout stacks. Chips are keyed by their cost.
		/// </summary>
		public void Link(PlayerRoulette _Owner, Chip _chip, bool _LoseChipsGroup = false)
		{
			Group groupByPlayer = GetGroupByPlayer(_Owner);
            groupByPlayer.LoseChips = _LoseChipsGroup;
            groupByPlayer.Link(m_Roulette, this, _chip.Cost, _chip);
		}

		/// <summary>
		/// Pools all group and change chips, then empties every queue and list.
		/// </summary>
		public void Clear()
		{
			foreach (Group group in m_Groups)
			{
				group.Clear();
			}
			m_Groups.Clear();
			foreach (Group changeGroup in m_Change)
			{
				changeGroup.Clear();
			}
			m_Change.Clear();
            m_ChangeRequests.Clear();
            m_AnimatedBetRequests.Clear();
            m_RepeatChips.Clear();
        }

		/// <summary>
		/// If several groups match the ID, the last one is cleared and removed; ownerless groups
		/// never match.
		/// </summary>
		public void ClearGroup(PlayerInfo _Owner)
		{
			Group group = null;
			foreach (Group candidate in Groups)
			{
                if (candidate.Owner != null && candidate.Owner.Info.ID == _Owner.ID)
                {
					group = candidate;
				}
			}
			if (group != null)
			{
				group.Clear();
                Groups.Remove(group);
			}
		}

		/// <summary>
		/// Fades every group's visuals to 1 − phase and turns chip labels off. At phase 1 or more,
		/// each group is cleared first, and the emptied groups remain in m_Groups.
		/// </summary>
		public void FadeOut(float phase)
		{
            if (m_Groups == null)
            {
                return;
            }
			foreach (Group group in m_Groups)
			{
				if (phase >= 1f)
				{
					group.Clear();
				}
                if (group.Stacks == null)
                {
                    continue;
                }
                foreach (Stack stack in group.Stacks.Values)
                {
                    if (stack.Chips == null)
                    {
                        continue;
                    }
                    foreach (Chip chip in stack.Chips)
                    {
                        if (chip == null)
                        {
                            continue;
                        }
                        chip.LabelDisabled = true;
                    }
                }
                group.FadeStacks(1f - phase);
			}
		}

		/// <summary>
		/// Orders groups with ownerless ones first, then by descending Wins, with the local
		/// player's group last.
		/// </summary>
		public void Sort()
		{
			m_Groups.Sort(CompareGroupsByWins);
		}

		/// <summary>
		/// Matches by reference, so null finds or creates the single ownerless group; new groups
		/// share m_Roulette.
		/// </summary>
		public Group GetGroupByPlayer(PlayerRoulette _Player)
		{
			foreach (Group group in m_Groups)
			{
				if (group.Owner == _Player)
				{
					return group;
				}
			}
			Group newGroup = new Group
			{
				Owner = _Player,
				Stacks = new Dictionary<long, Stack>(),
				m_Roulette = m_Roulette
			};
			m_Groups.Add(newGroup);
			return newGroup;
		}

		/// <summary>
		/// Returns the group with the highest Wins among those not yet finished; on a tie the
		/// earlier group wins. An ownerless group holding int.MaxValue comes first.
		/// </summary>
		public Group GetBestNonCompleteGroup()
		{
			Group bestGroup = null;
			foreach (Group group in m_Groups)
			{
				if (!group.Complete && (bestGroup == null || group.Wins > bestGroup.Wins))
				{
					bestGroup = group;
				}
			}
			return bestGroup;
		}

		/// <summary>
		/// Prefers the player's chip-tray input and falls back to the pay place for the player's
		/// seat index when no tray is found.
		/// </summary>
		public UnityEngine.Vector3 GetOpponentsSpawnChipPlace(PlayerRoulette _Player)
		{
			GUIChipTray chipTray = null;
			m_Roulette.GUIPlayersAnim.GetChipTray(_Player, ref chipTray);
			if (chipTray == null)
			{
				return GetOpponentsPayoutPlace(_Player);
			}

            return chipTray.GetInputPos(_Player, ChipType.Unknown);
		}

		public UnityEngine.Vector3 GetOpponentsPayoutPlace(PlayerRoulette _Player)
		{
			return GetOpponentsPayoutPlace(m_Roulette.GUIPlayersAnim.GetPlayerIndex(_Player));
		}

		/// <summary>
		/// An index outside the pay places falls back to the opponent lose place.
		/// </summary>
		public UnityEngine.Vector3 GetOpponentsPayoutPlace(int _PlayerIndex)
		{
			if (_PlayerIndex < 0 || _PlayerIndex >= OpponentsPayPlaces.Length)
			{
				return GetLoseChipPlace(ChipType.Unknown, true);
			}
			return OpponentsPayPlaces[_PlayerIndex].position;
		}

        /// <summary>
        /// Out-of-range indices are ignored. The swap writes into the config's array, so later
        /// lookups see it.
        /// </summary>
        public void SwitchChipsPlaces(int _Index1, int _Index2)
        {
            if (_Index1 < 0 || _Index1 > OpponentsPayPlaces.Length - 1)
            {
                return;
            }
            if (_Index2 < 0 || _Index2 > OpponentsPayPlaces.Length - 1)
            {
                return;
            }
            UnityEngine.Transform tmpTransform = OpponentsPayPlaces[_Index1];
            OpponentsPayPlaces[_Index1] = OpponentsPayPlaces[_Index2];
            OpponentsPayPlaces[_Index2] = tmpTransform;
        }

		/// <summary>
		/// Removes the player's chips from every cell, but only while the current round is a spin
		/// in its betting state.
		/// </summary>
		public void RemoveChipsForPlayer(PlayerRoulette _Player)
		{
			if (m_Roulette.CurrRound != null && m_Roulette.CurrRound is ActionNs.RouletteRoundSpin && (m_Roulette.CurrRound as ActionNs.RouletteRoundSpin).IsBetsState)
			{
				foreach (var pair in m_Roulette.Cells)
				{
					List<Chip> chipsByOwner = pair.Value.GetChipsByOwner(_Player);
					foreach (Chip chip in chipsByOwner)
					{
						if (chip == null)
						{
							continue;
						}
						chip.Remove();
					}
				}
			}
		}

		/// <summary>
		/// With _Immidiate false, the work is deferred to LateUpdate.
		/// </summary>
		public void ReorderActiveCellChipsByOwner(bool _ShowOpponentsChips, bool _Immidiate)
		{
            if (!_Immidiate)
            {
				m_ReorderRequest = true;
                m_ShowOpponentsChipsRequest = _ShowOpponentsChips;
			}
            else
            {
                ReorderActiveCellChipsByOwnerInner(_ShowOpponentsChips);
            }
		}

		/// <summary>
		/// Records the chip for ClearRepeatChips and queues a bet at the cell with no flight: the
		/// source is the cell itself, delay and duration are zero, and no sound plays.
		/// </summary>
		public void RepeatChip(Chip _RepeatChip, PlayerRoulette _Player, Cell _Cell, double _Money)
		{
			m_RepeatChips.Add(_RepeatChip);
			AddChipsWithoutAnimation(_Player, _Cell, _Money, false, 0d);
		}

		/// <summary>
		/// For each recorded chip whose owner is still present, reports the bet back through
		/// OnRepeatChip before removing the chip; chips of departed owners are simply removed.
		/// </summary>
		public void ClearRepeatChips()
		{
			foreach (Chip chip in m_RepeatChips)
			{
				if (chip == null)
				{
					continue;
				}
				if (chip.Owner != null && !chip.Owner.Leave)
				{
					(chip.Owner as PlayerRoulette).OnRepeatChip(new BetInfo[]
					{
						new BetInfo(chip.Cost, chip.Cell)
					});
				}
				chip.Remove();
			}
		}

		/// <summary>
		/// Queues one request per bet, all with the same settings.
		/// </summary>
		public void PlayBetAnimation(PlayerRoulette _Player, UnityEngine.Vector3 _Source, ChipType _ChipType, float _Delay, bool _PayFromPlayerPlace, float _Duration, bool _PlaySound, double _Change, params BetInfo[] _Bets)
		{
			foreach (BetInfo bet in _Bets)
			{
				PlayBetAnimation(_Player, bet.Amount, bet.Cell, _Source, _ChipType, _Delay, _PayFromPlayerPlace, _Duration, _PlaySound, _Change);
			}
		}

		public void AddChipsWithoutAnimation(PlayerRoulette _Player, Cell _Cell, double _Money, bool _PlaySound, double _Change)
		{
			PlayBetAnimation(_Player, _Money, _Cell, _Cell.transform.position, ChipType.Unknown, 0f, false, 0f, _PlaySound, _Change);
		}

		/// <summary>
		/// Only queues the request; NextAnimatedBet hands it out later.
		/// </summary>
		public void PlayBetAnimation(PlayerRoulette _Owner, double _Amount, Cell _Cell, UnityEngine.Vector3 _Source, ChipType _BetChip, float _Delay, bool _PayFromPlayerPlace, float _Duration, bool _PlaySound, double _Change)
		{
			m_AnimatedBetRequests.Enqueue(new AnimateBetDesc
			{
				BetAmount = _Amount,
				TargetCell = _Cell,
				Owner = _Owner,
				Source = _Source,
				BetChip = _BetChip,
				Delay = _Delay,
				PayFromPlayerPlace = _PayFromPlayerPlace,
				Duration = _Duration,
				PlaySound = _PlaySound,
				Change = _Change
			});
		}

		/// <summary>
		/// Queued with zero delay and sound on.
		/// </summary>
		public void PlayChangeAnimation(PlayerRoulette _Owner, double _Amount, Cell _Cell, bool _FromTheStackTop, UnityEngine.Vector3 _ChangeSource, List<ChipType> _CustomCHips = null)
		{
			m_ChangeRequests.Enqueue(new AnimateBetDesc
			{
				BetAmount = _Amount,
				TargetCell = _Cell,
				Owner = _Owner,
				TopOfStack = _FromTheStackTop,
				Delay = 0f,
				PlaySound = true,
				ChangeSource = _ChangeSource,
				CustomChips = _CustomCHips
			});
		}

		/// <summary>
		/// Enables each chip of a present owner only when opponents are shown or the chip belongs
		/// to the local player, and switches the cell's chip sets when fading is needed. Then, in
		/// every mixed cell, it restacks the active chips: other players' chips from height 0, the
		/// local player's above them. With 3 others and 2 own, the others go to heights 0, 1, 2 and
		/// the own chips to 3, 4, each level 0.04 above base.
		/// </summary>
		private void ReorderActiveCellChipsByOwnerInner(bool _ShowOpponentsChips)
		{
			bool needToFade = NeedToFadeChips();
			foreach (Cell cellObjects in m_Roulette.CellObjectsList)
			{
				foreach (Chip chip in cellObjects.Chips)
				{
					if (chip == null || chip.Owner == null || chip.Owner.Leave)
					{
						continue;
					}
					chip.Enable(_ShowOpponentsChips || chip.Owner.Info.ID == Account.instance.ID);
				}
				if (needToFade)
				{
					if (_ShowOpponentsChips)
					{
						cellObjects.ShowGeneralChips();
						cellObjects.HideOwnChips();
					}
					else
					{
						cellObjects.HideGeneralChips();
						cellObjects.ShowOwnChips();
					}
				}
			}
			foreach (Cell cellObjects in m_Roulette.CellObjectsList)
			{
				List<Chip> chipsByOwner = cellObjects.GetChipsByOwner(Account.instance.ID);
				// Cells that hold only the local player's chips keep their order.
				if (chipsByOwner.Count == cellObjects.Chips.Count)
				{
					continue;
				}
				List<Chip> activeChips = cellObjects.GetActiveChips();
				int othersCount = activeChips.Count - chipsByOwner.Count;
				int nextOtherHeight = 0;
				int nextOwnHeight = othersCount;
				foreach (Chip chip in activeChips)
				{
					if (chip == null)
					{
						continue;
					}
					int height;
					if (chipsByOwner.Contains(chip))
					{
						height = nextOwnHeight;
						nextOwnHeight = height + 1;
					}
					else
					{
						height = nextOtherHeight;
						nextOtherHeight = height + 1;
					}
					chip.SetPos(new UnityEngine.Vector3(chip.transform.position.x, GetBaseY() + 0.04f * height, chip.transform.position.z));
				}
			}
		}

		/// <summary>
		/// Returns the first LoseStacks entry that fits: Unknown for opponent chips, otherwise the
		/// matching type. Falls back to the first entry.
		/// </summary>
		private UnityEngine.Vector3 GetLoseChipPlace(ChipType _Type, bool _OpponentChip)
		{
			foreach (BankPlaceDesc stackDesc in m_Roulette.TableConfig.ActiveConfig.LoseStacks)
			{
				if (_OpponentChip && stackDesc.Type == ChipType.Unknown)
				{
					return stackDesc.Place.position;
				}
				if (_Type == stackDesc.Type && !_OpponentChip)
				{
					return stackDesc.Place.position;
				}
			}
			return m_Roulette.TableConfig.ActiveConfig.LoseStacks[0].Place.position;
		}

		/// <summary>
		/// Returns Vector3.zero when no own bank place has the type.
		/// </summary>
		private UnityEngine.Vector3 GetChipPosInPayoutBank(ChipType _Type)
		{
			foreach (BankPlaceDesc bankPlaceDesc in m_BankPayoutPlacesOwn)
			{
				if (bankPlaceDesc.Type == _Type)
				{
					return bankPlaceDesc.Place.position;
				}
			}
			return UnityEngine.Vector3.zero;
		}

		/// <summary>
		/// Returns the same collect place for every type.
		/// </summary>
		private UnityEngine.Vector3 GetChipPosInPlayerPayoutPlaces(ChipType _Type)
		{
			return m_Roulette.TableConfig.ActiveConfig.PlayerWinChipsCollectPlace.position;
		}

		/// <summary>
		/// A null player goes to the lose place for the chip type (the opponent flag evaluates to
		/// false then). The local player goes to OwnWinPlace, and anyone else to the pay place for
		/// their seat index.
		/// </summary>
		private UnityEngine.Vector3 GetPlaceForChip(PlayerRoulette _Player, ChipType _Type)
		{
            if (_Player == null)
            {
                return GetLoseChipPlace(_Type, _Player != null && _Player.Info.ID != Account.instance.ID);
            }
            else
            {
                int increment = 0;
                foreach (PlayerRoulette player in m_Roulette.Players)
                {
                    if (player == _Player)
                    {
                        break;
                    }
                    if (player.Type == _Player.Type)
                    {
                        increment++;
                    }
                }
                if (_Player.Info.ID == Account.instance.ID)
				{
                    return m_Roulette.TableConfig.ActiveConfig.OwnWinPlace.transform.position;
				}
				return GetOpponentsPayoutPlace(m_Roulette.GUIPlayersAnim.GetPlayerIndex(_Player));
            }
		}

		/// <summary>
		/// Counts the players other than the local one who are listed before _Player; returns true
		/// when that count is 3, or 4 while spectating. If _Player is not in the list, every other
		/// player is counted.
		/// </summary>
		public bool NeedInversePlayerWinStack(PlayerInfo _Player)
		{
			int inverseOpponentIndex = (!m_Roulette.Session.Spectate) ? 3 : 4;
			int opponentsBefore = 0;
			foreach (PlayerRoulette player in m_Roulette.Players)
			{
				if (player.Info.ID == _Player.ID)
				{
					break;
				}
				if (player.Info.ID != Account.instance.ID)
				{
					opponentsBefore++;
				}
			}
			return opponentsBefore == inverseOpponentIndex;
		}

		/// <summary>
		/// The local player's group sorts after everything and ownerless groups before owned ones.
		/// Otherwise the larger Wins comes first, and equal Wins compare equal.
		/// </summary>
		private int CompareGroupsByWins(Group _group1, Group _group2)
		{
            if (_group1.Owner != null && _group1.Owner.Info.ID == Account.instance.ID)
            {
                return 1;
            }
			if (_group2.Owner != null && _group2.Owner.Info.ID == Account.instance.ID)
			{
				return -1;
			}
            if (_group1.Owner == null)
            {
                if (_group2.Owner == null)
                {
                    return 0;
                }
                return -1;
            }
            if (_group2.Owner == null)
            {
                return 1;
            }
			if (_group2.Wins == _group1.Wins)
			{
				return 0;
			}
			return (_group1.Wins <= _group2.Wins) ? 1 : -1;
		}

        /// <summary>
        /// Waits one frame at a time for a session, then writes the cost labels. Entries 0 to 4 and
        /// 10 to 14 show their own type's cost in OWN_CHIPS_LABEL_COLOR. Entries 5 to 9 show the
        /// purple cost in OPP_CHIPS_LABEL_COLOR, unless the session is single. m_StaticChipsLabels
        /// needs at least 15 entries.
        /// </summary>
        private System.Collections.IEnumerator InitStaticChipsLabels()
        {
            while (m_Roulette.Session == null)
            {
                yield return null;
            }
            for (int i = 0; i < 5; i++)
            {
                StaticChipsLabelDesc staticChipsLabelDesc = m_StaticChipsLabels[i];
                UnityEngine.TextMesh textMesh = staticChipsLabelDesc.Label.GetComponent<UnityEngine.TextMesh>();
                textMesh.text = string.Format("<color={0}>{1}</color>", OWN_CHIPS_LABEL_COLOR, Utility.CashToCompactString(m_Roulette.GetChipCostByType(staticChipsLabelDesc.ChipType)));
                textMesh.GetComponent<UnityEngine.Renderer>().sharedMaterial.renderQueue = 100;
            }
            for (int i = MAX_CHIPS_IN_STACK_NUM_IN_BANK; i < STACK_ROWS_MAX; i++)
            {
                StaticChipsLabelDesc staticChipsLabelDesc = m_StaticChipsLabels[i];
                UnityEngine.TextMesh textMesh = staticChipsLabelDesc.Label.GetComponent<UnityEngine.TextMesh>();
                textMesh.text = string.Format("<color={0}>{1}</color>", OWN_CHIPS_LABEL_COLOR, Utility.CashToCompactString(m_Roulette.GetChipCostByType(staticChipsLabelDesc.ChipType)));
                textMesh.GetComponent<UnityEngine.Renderer>().sharedMaterial.renderQueue = 100;
            }
            for (int i = 5; i < MAX_CHIPS_IN_STACK_NUM_IN_BANK; i++)
            {
                StaticChipsLabelDesc staticChipsLabelDesc = m_StaticChipsLabels[i];
                UnityEngine.TextMesh textMesh = staticChipsLabelDesc.Label.GetComponent<UnityEngine.TextMesh>();
                if (!m_Roulette.Session.IsSingle)
                {
                    textMesh.text = string.Format("<color={0}>{1}</color>", OPP_CHIPS_LABEL_COLOR, Utility.CashToCompactString(m_Roulette.GetChipCostByType(ChipType.Purple)));
                }
                else
                {
                    textMesh.text = string.Format("<color={0}>{1}</color>", OWN_CHIPS_LABEL_COLOR, Utility.CashToCompactString(m_Roulette.GetChipCostByType(staticChipsLabelDesc.ChipType)));
                }
                textMesh.GetComponent<UnityEngine.Renderer>().sharedMaterial.renderQueue = 100;
            }
        }

		/// <summary>
		/// OpponentsColor 5 maps to the own bank place for the chip's type. Values from 0 up to the
		/// length of the opponent array map to the opponent place with that index. Anything else,
		/// or a null chip, gives Vector3.zero. Results are placed at base height.
		/// </summary>
		public UnityEngine.Vector3 GetChipPosInLoseBank(Chip _Chip)
		{
			if (_Chip == null)
			{
				return UnityEngine.Vector3.zero;
			}
			if (_Chip.OpponentsColor == 5)
			{
				foreach (BankPlaceDesc bankPlaceDesc in m_BankPayoutPlacesOwn)
				{
					if (bankPlaceDesc.Type == _Chip.Type)
					{
						return new UnityEngine.Vector3(bankPlaceDesc.Place.position.x, GetBaseY(), bankPlaceDesc.Place.position.z);
					}
				}
			}
			else if (_Chip.OpponentsColor >= 0 && _Chip.OpponentsColor < m_BankPayoutPlacesOpps.Length)
			{
				BankPlaceDesc opponentPlace = m_BankPayoutPlacesOpps[_Chip.OpponentsColor];
				return new UnityEngine.Vector3(opponentPlace.Place.position.x, GetBaseY(), opponentPlace.Place.position.z);
			}
			return UnityEngine.Vector3.zero;
		}

		/// <summary>
		/// Returns null when the queue is empty.
		/// </summary>
		public AnimateBetDesc NextAnimatedBet()
		{
			if (m_AnimatedBetRequests.Count == 0)
			{
				return null;
			}
			return m_AnimatedBetRequests.Dequeue();
		}

		/// <summary>
		/// Turns the oldest change request into a fresh Group that is not added to m_Groups. The
		/// chips come from CustomChips or ChipMath.ChangeChips and are linked as win chips, so Wins
		/// stays 0. Source equals Target, so nothing moves until a move method retargets the chips.
		/// </summary>
		public Group NextChangeRequest()
		{
			if (m_ChangeRequests.Count == 0)
			{
				return null;
			}

			AnimateBetDesc animateBetInfo = m_ChangeRequests.Dequeue();
			Group group = new Group
			{
				Owner = animateBetInfo.Owner,
				Stacks = new Dictionary<long, Stack>(),
				m_Roulette = m_Roulette
			};
            List<ChipType> changeChips = new List<ChipType>();
            if (animateBetInfo.CustomChips == null)
            {
                changeChips = ChipMath.ChangeChips(m_Roulette, (long)animateBetInfo.BetAmount, true, 64);
            }
            else
            {
                changeChips = animateBetInfo.CustomChips;
            }
			// With a cell and TopOfStack, chips start above the cell's existing chips: with 4
			// chips already there, change chip 2 starts 0.16 + 0.08 = 0.24 above the cell. Without
			// a cell, every chip starts at ChangeSource.
			float stackTopOffset = (animateBetInfo.TargetCell == null || !animateBetInfo.TopOfStack) ? 0f : animateBetInfo.TargetCell.Chips.Count * 0.04f;
			int chipIndex = 0;
			foreach (ChipType chipType in changeChips)
			{
				Chip chip = m_Roulette.ChipStore.CreateChip(group.Owner, chipType, false);
				group.Link(m_Roulette, this, chip.Cost, chip, true);
				chip.transform.position = ((!(animateBetInfo.TargetCell == null)) ? (animateBetInfo.TargetCell.transform.position + UnityEngine.Vector3.up * 0.04f * chipIndex + new UnityEngine.Vector3(0f, stackTopOffset, 0f)) : animateBetInfo.ChangeSource);
				chip.Source = chip.transform.position;
				chip.Target = chip.transform.position;
				chip.transform.parent = m_Roulette.ChipAnimator.transform;
				chipIndex++;
			}
			return group;
		}

		/// <summary>
		/// A chip needs a label only if no other chip in its column sits higher.
		/// </summary>
		public static bool ChipNeedsLabel(Chip _Chip, List<Chip> _Chips)
		{
			if (_Chip == null)
			{
				return false;
			}
			foreach (Chip otherChip in _Chips)
			{
				if (!(otherChip == null) && otherChip != _Chip && ChipsInOneStack(_Chip.transform.position, otherChip.transform.position) && Chip1IsTopOfChip2(otherChip.transform, _Chip.transform))
				{
					return false;
				}
			}
			return true;
		}

		public static bool Chip1IsTopOfChip2(UnityEngine.Transform _Chip1, UnityEngine.Transform _Chip2)
		{
			return _Chip1.position.y > _Chip2.position.y;
		}

		/// <summary>
		/// Compares only the horizontal distance: chips less than 0.05 apart in x and z count as
		/// one column, whatever their heights.
		/// </summary>
		public static bool ChipsInOneStack(UnityEngine.Vector3 _Chip1, UnityEngine.Vector3 _Chip2)
		{
			UnityEngine.Vector2 horizontalPos1 = new UnityEngine.Vector2(_Chip1.x, _Chip1.z);
			UnityEngine.Vector2 horizontalPos2 = new UnityEngine.Vector2(_Chip2.x, _Chip2.z);
			return (horizontalPos1 - horizontalPos2).magnitude < 0.05f;
		}

		/// <summary>
		/// Splits a chip run into stacks, closing a stack when its running count reaches 20 or the
		/// type changes. 22 reds give stacks of 20 and 2; R, R, G gives [R, R] then [G], because
		/// the chip that changes the type opens the next stack. The first chip, or any chip after
		/// an Unknown, never counts as a type change.
		/// </summary>
		public List<List<ChipType>> SeparateByStacks(List<ChipType> _Chips)
		{
			List<List<ChipType>> stacks = new List<List<ChipType>>();
            List<ChipType> currentStack = new List<ChipType>();
            ChipType lastType = ChipType.Unknown;
			int stackChipCount = 0;
			foreach (ChipType chip in _Chips)
			{
				stackChipCount++;
                bool typeChanged = chip != lastType && lastType != ChipType.Unknown;
				bool closeStack = stackChipCount % MAX_CHIPS_IN_STACK_NUM == 0 || typeChanged;
				lastType = chip;
				if (!typeChanged)
				{
					currentStack.Add(chip);
				}
				if (closeStack)
				{
					stackChipCount = 0;
					stacks.Add(currentStack);
                    currentStack = new List<ChipType>();
					if (typeChanged)
					{
						currentStack.Add(chip);
					}
				}
			}
			if (currentStack.Count > 0)
			{
				stacks.Add(currentStack);
			}
            // Drops empty lists, for example when a type change comes right after a 20-chip close.
            stacks.RemoveAll(_Stack => _Stack.Count == 0);
			return stacks;
		}

        /// <summary>
        /// Same split for chip objects, skipping nulls.
        /// </summary>
        public List<List<Chip>> SeparateByStacks(List<Chip> _Chips)
        {
            List<List<Chip>> stacks = new List<List<Chip>>();
            List<Chip> currentStack = new List<Chip>();
            ChipType lastType = ChipType.Unknown;
            int stackChipCount = 0;
            foreach (Chip chip in _Chips)
            {
                if (chip == null)
                {
                    continue;
                }
                stackChipCount++;
                bool typeChanged = chip.Type != lastType && lastType != ChipType.Unknown;
                bool closeStack = stackChipCount % MAX_CHIPS_IN_STACK_NUM == 0 || typeChanged;
                lastType = chip.Type;
                if (!typeChanged)
                {
                    currentStack.Add(chip);
                }
                if (closeStack)
                {
                    stackChipCount = 0;
                    stacks.Add(currentStack);
                    currentStack = new List<Chip>();
                    if (typeChanged)
                    {
                        currentStack.Add(chip);
                    }
                }
            }
            if (currentStack.Count > 0)
            {
                stacks.Add(currentStack);
            }
            stacks.RemoveAll(_Stack => _Stack.Count == 0);
            return stacks;
        }

        /// <summary>
        /// Breaks chips into smaller ones until the list holds _MaxStackNum full stacks. Each round
        /// removes one chip of the highest category entry present (never the first entry), adds one
        /// chip of the entry before it, and adds change for the cost difference. It stops when only
        /// first-entry chips remain; a list already over the limit is returned as given.
        /// </summary>
        public List<ChipType> ChangeUpChips(List<ChipType> _Chips, int _MaxStackNum)
        {
            List<ChipType> result = new List<ChipType>(_Chips);
            if (_Chips.Count > _MaxStackNum * MAX_CHIPS_IN_STACK_NUM)
            {
                return _Chips;
            }
            RouletteCategory category = (m_Roulette.Session.Table as RouletteTableInfo).Category;

            while (result.Count < _MaxStackNum * MAX_CHIPS_IN_STACK_NUM)
            {
                ChipType typeUp = ChipType.Unknown;
                ChipType typeDown = ChipType.Unknown;
                int indexUp = -1;
                for (int i = category.Chips.Length - 1; i > 0; i--)
                {
                    if ((indexUp = result.IndexOf(m_Roulette.GetChipTypeByCost(category.Chips[i]))) >= 0)
                    {
                        typeUp = m_Roulette.GetChipTypeByCost(category.Chips[i]);
                        typeDown = m_Roulette.GetChipTypeByCost(category.Chips[i-1]);
                        break;
                    }
                }
                if (typeUp == ChipType.Unknown)
                {
                    break;
                }
                result.RemoveAt(indexUp);
                result.Add(typeDown);
                result.AddRange(ChipMath.ChangeChips(m_Roulette, 
                    m_Roulette.GetChipCostByType(typeUp) - m_Roulette.GetChipCostByType(typeDown), true, 64));
                
            }
            return result;
        }

        /// <summary>
        /// True when the counts in _Values, weighted by _NominalList, sum exactly to _Amount;
        /// _Values needs keys 0 to Count − 1.
        /// </summary>
        private bool CheckResult(double _Amount, List<int> _NominalList, Dictionary<int, int> _Values)
        {
            double result = 0;
            for (int i = 0; i < _NominalList.Count; i++)
            {
                result += _NominalList[i] * _Values[i];
            }
            return _Amount == result;
        }

        /// <summary>
        /// One list of candidate counts per denomination index, in descending order when
        /// _FromHightToSmall is set.
        /// </summary>
        private Dictionary<int, List<int>> GetAvaibleValuesForMap(double _Amount, List<long> _NominalList, bool _FromHightToSmall, int _MaxChipsNum = -1)
        {
            Dictionary<int, List<int>> result = new Dictionary<int, List<int>>();
                for (int i = 0; i < _NominalList.Count; i++)
                {
                    result[i] = GetAvaibleValuesForTheVar(_Amount, i, _NominalList, _MaxChipsNum);
                    if (_FromHightToSmall)
                    {
                        result[i].Reverse();
                    }
                }
            return result;
        }

        /// <summary>
        /// Counts from 0 up to how many of this nominal fit in _Amount, capped by a positive
        /// _MaxChipsNum. An amount of 100 with nominal 25 gives 0 to 4, or 0 to 2 with a cap of 2.
        /// </summary>
        private List<int> GetAvaibleValuesForTheVar(double _Amount, int _VarIndex, List<long> _Vars, int _MaxChipsNum = -1)
        {
            List<int> result = new List<int>();
            int iterationsNum = Mathf.FloorToInt((float)(_Amount / _Vars[_VarIndex]));
            if (_MaxChipsNum > 0)
            {
                iterationsNum = Mathf.Min(iterationsNum, _MaxChipsNum);
            }
            for (int i = 0; i <= iterationsNum; i++)
            {
                result.Add(i);
            }
            return result;
        }

        /// <summary>
        /// Sets a zero count for each denomination index.
        /// </summary>
        private Dictionary<int, int> InitMap(List<long> _NominalList)
        {
            Dictionary<int, int> result = new Dictionary<int, int>();
            for (int i = 0; i < _NominalList.Count; i++)
            {
                result[i] = 0;
            }
            return result;
        }

        /// <summary>
        /// Converts an index-keyed map to a list; the keys must be 0 to Count − 1.
        /// </summary>
        private List<int> InitNominalList(Dictionary<int, int> _Map)
        {
            List<int> result = new List<int>(new int[_Map.Count]);
            foreach (KeyValuePair<int, int> pair in _Map)
            {
                result[pair.Key] = pair.Value;
            }
            return result;
        }

        /// <summary>
        /// Fixed order red, green, blue, yellow, purple, which the change code walks as low to
        /// high.
        /// </summary>
        private List<ChipType> GetChipTypesFromLow()
        {
            return new List<ChipType>(new ChipType[] { ChipType.Red, ChipType.Green, ChipType.Blue, ChipType.Yellow, ChipType.Purple });
        }

        private List<ChipType> GetChipTypesFromHigh()
        {
            List<ChipType> result = GetChipTypesFromLow();
            result.Reverse();
            return result;
        }

        /// <summary>
        /// For each ordered pair of types, gives the exchange ratio of their costs: larger over
        /// smaller, kept whole when exact. A fractional ratio is kept only when 1 over its
        /// fractional part is whole, and becomes 0 otherwise. The ratio is negative when the second
        /// type is cheaper. Costs 10 and 25 give 2.5 (since 1 / 0.5 = 2) and −2.5 the other way; a
        /// type paired with itself gives 1.
        /// </summary>
        private Dictionary<ChipType, Dictionary<ChipType, float>> GetActualChangeMap()
        {
            Dictionary<ChipType, Dictionary<ChipType, float>> result = new Dictionary<ChipType, Dictionary<ChipType, float>>();
            
            List<long> chipCosts = new List<long>();
            long[] chipList = (m_Roulette.Session.Table as RouletteTableInfo).Category.Chips;
            foreach(long chip in chipList)
            {
                chipCosts.Add(chip);
            }
            chipCosts.Reverse();
            List<ChipType> currChips = GetChipTypesFromLow();
            foreach (ChipType currChip in currChips)
            {
                result[currChip] = new Dictionary<ChipType, float>(); 
                foreach (ChipType chip in currChips)
                {
                    long chipCost1 = m_Roulette.GetChipCostByType(currChip);
                    long chipCost2 = m_Roulette.GetChipCostByType(chip);
                    long chipVal = chipCost2 < chipCost1 ? chipCost2 : chipCost1;
                    long chipValNext = chipCost2 > chipCost1 ? chipCost2 : chipCost1;
                    bool isAvaible = Mathf.Approximately(0f, ((float)chipValNext / chipVal - Mathf.FloorToInt((float)chipValNext / chipVal)));
                    float exchangeRate = Mathf.FloorToInt((float)chipValNext / chipVal);
                    // дробное отношение
                    if (!isAvaible)
                    {
                        exchangeRate = (float)chipValNext / chipVal;
                        float fractionalPart = ((float)chipValNext / chipVal - Mathf.FloorToInt((float)chipValNext / chipVal));
                        // может ли быть разменено дробное в целое
                        float inverseFraction = 1f / fractionalPart;
                        bool canChange = Mathf.Approximately(0f, inverseFraction - Mathf.FloorToInt(inverseFraction));
                        if (!canChange)
                        {
                            exchangeRate = 0;
                        }
                    }
                    if (chipCost2 < chipCost1)
                    {
                        exchangeRate *= -1;
                    }
                    result[currChip][chip] = exchangeRate;
                }
            }
            return result;
        }

        /// <summary>
        /// Counts chips per type.
        /// </summary>
        private Dictionary<ChipType, int> GetChipMap(List<ChipType> _Chips)
        {
            Dictionary<ChipType, int> result = new Dictionary<ChipType, int>();
            foreach (ChipType chip in _Chips)
			{
                if (!result.ContainsKey(chip))
                {
                    result[chip] = 0;
                }
                result[chip]++;
            }
            return result;
        }

        /// <summary>
        /// Expands the counts back into a list grouped by type in dictionary order, so the input
        /// order is not kept.
        /// </summary>
        private List<ChipType> GetChipList(Dictionary<ChipType, int> _Map)
        {
            List<ChipType> result = new List<ChipType>();
            foreach (KeyValuePair<ChipType, int> chipGroup in _Map)
            {
                for (int i = 0; i < chipGroup.Value; i++)
                {
                    result.Add(chipGroup.Key);
                }
            }
            return result;
        }

        /// <summary>
        /// Adds _Num, which may be negative, creating the entry if needed.
        /// </summary>
        private void AddChipsInMap(Dictionary<ChipType, int> _Map, ChipType _Type, int _Num)
        {
            if (!_Map.ContainsKey(_Type))
            {
                _Map[_Type] = 0;
            }
            _Map[_Type] += _Num;
        }

        /// <summary>
        /// Merges cheaper chips into dearer ones. For each type from the low end, it tries target
        /// types from the high end, skipping ratios of 0 or 1, negative ratios, and counts below
        /// the ratio. An exact ratio trades lots of that size: with costs 10 and 50, 23 chips
        /// become 4 dearer chips plus 3. A fractional ratio trades lots worth whole dearer chips:
        /// with costs 10 and 25 (2.5), lots of 5 yield 2 each, so 23 chips become 8 dearer chips
        /// plus 3.
        /// </summary>
        private Dictionary<ChipType, int> ChangeDownChipsFast(Dictionary<ChipType, int> _Chips, Dictionary<ChipType, Dictionary<ChipType, float>> _ChangeMap)
        {
            Dictionary<ChipType, int> result = new Dictionary<ChipType, int>(_Chips);
            List<ChipType> downChips = GetChipTypesFromHigh();
            List<ChipType> upChips = GetChipTypesFromLow();
            foreach (ChipType typeDown in upChips)
            {
                if (!result.ContainsKey(typeDown))
                {
                    continue;
                }
                int numDown = result[typeDown];
                foreach (ChipType typeUp in downChips)
                {
                    float coef = _ChangeMap[typeDown][typeUp];
                    if (Mathf.Approximately(coef, 0) ||
                        Mathf.Approximately(coef, 1) ||
                        coef < 0 ||
                        numDown < coef)
                    {
                        continue;
                    }
                    float tmpCoef = coef - Mathf.Floor(coef);
                    bool nonFloatCoef = Mathf.Approximately(0f, tmpCoef);
                    int iterationsCount = (tmpCoef == 0 || Mathf.Approximately(tmpCoef, 0)) ? 1 : Mathf.RoundToInt(1f / tmpCoef);
                    int maxChipNum = nonFloatCoef || tmpCoef == 0 ? Mathf.RoundToInt(coef) : Mathf.RoundToInt(1f / tmpCoef * m_Roulette.GetChipCostByType(typeUp) / m_Roulette.GetChipCostByType(typeDown));

                    // Removing numDown and then adding newNumDown leaves the count at the
                    // leftover.
                    AddChipsInMap(result, typeDown, -numDown);

                    int resNum = iterationsCount * Mathf.FloorToInt((float)numDown / maxChipNum);
                    int newNumDown = numDown - Mathf.RoundToInt(resNum * coef);

                    AddChipsInMap(result, typeDown, newNumDown);
                    AddChipsInMap(result, typeUp, resNum);

                    numDown = newNumDown;
                }
            }
            return result;
        }

        /// <summary>
        /// Shrinks a list that needs more than _MaxStackNum stacks, counted per type when
        /// _TypedStacks is set. The budget covers the excess plus one stack: 130 chips with a limit
        /// of 5 give 130 − 100 + 20 = 50, taken from the cheapest types first. Each batch goes
        /// through ChangeDownChipsFast, and its results return to the map and are added back to the
        /// budget, so dearer types can be merged again later in the same loop.
        /// </summary>
        public List<ChipType> ClampChipsStackFast(List<ChipType> _Chips, int _MaxStackNum, bool _TypedStacks)
        {
            int stackNum = !_TypedStacks ?
                GetStackNum(_Chips) : GetStackNumByTypes(_Chips);
            if (stackNum <= _MaxStackNum || _MaxStackNum < 1)
            {
                return _Chips;
            }
            Dictionary<ChipType, Dictionary<ChipType, float>> changeMap = GetActualChangeMap();
            Dictionary<ChipType, int> oldChipsMap = GetChipMap(_Chips);
            int removedChipsCount = Mathf.Min(_Chips.Count, _Chips.Count - _MaxStackNum * MAX_CHIPS_IN_STACK_NUM + MAX_CHIPS_IN_STACK_NUM);
            foreach (ChipType lowType in GetChipTypesFromLow())
            {
                if (!oldChipsMap.ContainsKey(lowType))
                {
                    continue;
                }
                int numToChange = Mathf.Min(oldChipsMap[lowType], removedChipsCount);
                oldChipsMap[lowType] -= numToChange;
                removedChipsCount -= numToChange;
                Dictionary<ChipType, int> toChange = new Dictionary<ChipType, int>();
                toChange[lowType] = numToChange;
                Dictionary<ChipType, int> changed = ChangeDownChipsFast(toChange, changeMap);
                foreach (ChipType type in GetChipTypesFromLow())
                {
                    if (!changed.ContainsKey(type))
                    {
                        continue;
                    }
                    AddChipsInMap(oldChipsMap, type, changed[type]);
                    removedChipsCount += changed[type];
                }
            }
            return GetChipList(oldChipsMap);
        }

		/// <summary>
		/// Recursive clamp that moves chips from the end of _Chips into a tail, one at a time,
		/// until ChipMath.ChangeDownChips can express the tail's value with fewer chips, then
		/// recurses on the prefix plus the new tail. _Chips is shortened in place. If no tail can
		/// be reduced, the tail, which by then holds every chip in reverse order, is returned.
		/// </summary>
		public List<ChipType> ClampChipsStack(List<ChipType> _Chips, int _MaxStackNum, int _ManualLimit = -1)
		{
            if (GetStackNum(_Chips, _ManualLimit) <= _MaxStackNum || _MaxStackNum < 1)
            {
                return _Chips;
            }
            ChipType lastChip = _Chips[_Chips.Count - 1];
            List<ChipType> chipsToClamp = new List<ChipType>();
            chipsToClamp.Add(lastChip);
            _Chips.RemoveAt(_Chips.Count - 1);
            List<ChipType> reverseChips = new List<ChipType>(_Chips);
            reverseChips.Reverse();
            foreach (ChipType chip in reverseChips)
            {
                chipsToClamp.Add(chip);
                _Chips.RemoveAt(_Chips.Count - 1);
                List<ChipType> changedChips = ChipMath.ChangeDownChips(m_Roulette, chipsToClamp, true, chipsToClamp.Count - 1);
                // Accepted only when the value is preserved and the tail actually became shorter.
                if (ChipMath.GetChipsAmount(m_Roulette, changedChips) == ChipMath.GetChipsAmount(m_Roulette, chipsToClamp) &&
                    changedChips.Count < chipsToClamp.Count)
                {
                    List<ChipType> newChips = new List<ChipType>(_Chips);
                    newChips.AddRange(changedChips);
                    return ClampChipsStack(newChips, _MaxStackNum, _ManualLimit);

                }
            }
            return chipsToClamp;
		}

        /// <summary>
        /// Stacks needed at 20 per stack, or at _ManualLimit, rounded up: 41 chips give 3.
        /// </summary>
        public int GetStackNum(List<ChipType> _Chips, int _ManualLimit = -1)
        {
            return Mathf.CeilToInt((float)_Chips.Count / (_ManualLimit == -1 ? MAX_CHIPS_IN_STACK_NUM : _ManualLimit));
        }

        /// <summary>
        /// Each type gets its own stacks: 21 red and 5 green need 2 + 1 = 3.
        /// </summary>
        public int GetStackNumByTypes(List<ChipType> _Chips)
        {
            int stackCount = 0;
            foreach (int typeCount in GetChipMap(_Chips).Values)
            {
                stackCount += Mathf.CeilToInt(typeCount / (float)MAX_CHIPS_IN_STACK_NUM);
            }
            return stackCount;
        }
}
