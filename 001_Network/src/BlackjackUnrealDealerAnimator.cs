using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Matrix = UnityEngine.Matrix4x4;

/// <summary>
/// Hispanica animator.
/// </summary>
public class BlackjackUnrealDealerAnimator : BlackjackBaseDealerAnimator
{
	//===========================================
	//  Private
	//===========================================

	private Transform m_AnimRoot;
	/// <summary>
	/// Counts lose clips built since the last ClearBank; NextLoseIndex increments it and ClearBank
	/// resets it to zero, so each losing stack gets the next lose place until the bank is gathered.
	/// </summary>
	private int m_LoseCounter;

	/// <summary>
	/// Chip stacks that finished their lose animation and wait for ClearBank; each is a copy,
	/// because PayoutLose clears the hand's own list.
	/// </summary>
	private List<List<Chip>> m_LoseStacks = new List<List<Chip>>();

	private BlackjackActionsPool m_DealerPoolCards; // action pool use for dealer cards actions
	private BlackjackActionsPool m_DealerPoolChips; // action pool use for dealer chips actions

	//===========================================
	//  Public
	//===========================================

	/// <summary>
	/// Animation config.
	/// </summary>
	public BlackjackCardAnimationConfig AnimConfig
	{
		get;
		set;
	}

	/// <summary>
	/// Chip stack limit for Hispanico game.
	/// </summary>
	public override int ChipStackLimit
	{
		get
		{
			return 32;
		}
	}

	/// <summary>
	/// Action pool for dealer cards.
	/// </summary>
	protected override BlackjackActionsPool DealerCardsActionPool
	{
		get
		{
			return m_DealerPoolCards;
		}
	}

	/// <summary>
	/// Action pool for dealer chips.
	/// </summary>
	protected override BlackjackActionsPool DealerChipsActionPool
	{
		get
		{
			return m_DealerPoolChips;
		}
	}

	/// <summary>
	/// Blackjack animator initializer.
	/// </summary>
	/// <param name="_BJ">The blackjack controller.</param>
	public override void Init(Blackjack _BJ)
	{
		// init things that should be initialized :)
		base.Init(_BJ);
		// Two separate pools let card actions and chip actions run side by side; a long chip
		// payout then never holds back a card being dealt.
		m_DealerPoolCards = gameObject.AddComponent<BlackjackActionsPool>();
		m_DealerPoolChips = gameObject.AddComponent<BlackjackActionsPool>();
		// Null if no BlackjackCardAnimationConfig sits on the same GameObject; nothing in this
		// class reads it.
		AnimConfig = GetComponent<BlackjackCardAnimationConfig>();

		// get pay anim object
		m_AnimRoot = transform.FindChild("AnimRoot");
	}

	/// <summary>
	/// Stack chips.
	/// </summary>
	/// <param name="_Player">The player.</param>
	/// <param name="_Bet">The bet.</param>
	/// <param name="_OnStart">The on start.</param>
	/// <param name="_OnFinish">The on finish.</param>
	/// <param name="_Instant">if set to <c>true</c> [instant].</param>
	/// <param name="_Hand">The hand.</param>
	public override void Stack(PlayerBlackjack _Player, double _Bet, Action _OnStart, Action _OnFinish, bool _Instant, int _Hand)
	{
		// Precondition: the hand already holds at least one chip stack, or this index throws.
		List<Chip> firstStack = GetHand(_Player, _Hand).Chips[0];

		BlackjackChipStackAnimation stack = new BlackjackChipStackAnimation(m_BJ, this, _Hand, _Player, m_ChipStore, firstStack, m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].GetHand(_Hand, _Player.BjInfo.Hands).StackPlaces[0].position, _Bet, m_BJ, _OnStart, _OnFinish, _Instant);
		GetHand(_Player, _Hand).ActionPool.Add(stack);
	}

	/// <summary>
	/// Hands the score.
	/// </summary>
	/// <param name="_Hand">The hand.</param>
	/// <param name="_Splited">if set to <c>true</c> [splited].</param>
	/// <param name="_Instant">if set to <c>true</c> [instant].</param>
	public override void PointHand(HandDescriptor _Hand, bool _Splited, bool _Instant)
	{
		// Hispanico has no animations.
	}

	/// <summary>
	/// Waits for decision.
	/// </summary>
	public override void WaitForDecision()
	{
		// still no animation
	}

	/// <summary>
	/// Hands the idle.
	/// </summary>
	/// <param name="_Hand">The hand.</param>
	public override void IdleHand(HandDescriptor _Hand)
	{
		// you know... no animations...
	}


	/// <summary>
	/// Collects the chips that lost in all hands.
	/// </summary>
	public override void ClearBank(bool _Instant)
	{
		// Bank delegate
		GetChipsDelegate bank = () =>
		{
			List<Chip> collected = new List<Chip>();

			// Runs when the tray action asks for its chips, not when ClearBank is called, so
			// stacks lost by actions queued before it are included.
			foreach (List<Chip> stack in m_LoseStacks)
			{
				collected.AddRange(stack);
			}

			// Resetting here sends the next round's losing stacks back to the first lose place.
			m_LoseCounter = 0;
			m_LoseStacks.Clear();

			return collected;
		};

		// Collected chips go back to the dealer trays; with no lose stacks the delegate returns an
		// empty list.
		BlackjackChipDealerTrayCollectAnimation tray = new BlackjackChipDealerTrayCollectAnimation(null, m_BJ, bank, m_BJ.TableSetup.DealerTrays, m_BJ, null, null, _Instant);

		DealerChipsActionPool.Add(tray);
	}

	/// <summary>
	/// Prepares to deal.
	/// </summary>
	public override void PrepareToDeal()
	{
		// Since there is no animation
		// we don't need to do anything here.
	}

	/// <summary>
	/// Begins the move of cards. This Method Doesnt update CardInfo in any way.
	/// </summary>
	/// <param name="_Cards">The cards.</param>
	/// <param name="_AnimationLenght">The animation lenght.</param>
	/// <param name="_OnFinish">The on finish.</param>
	/// <param name="_Instant">if set to <c>true</c> [instant].</param>
	/// <param name="_Hand">The hand.</param>
	/// <param name="_DsctCardCount">The DSCT card count.</param>
	public static void BeginMoveCards(List<Card> _Cards, float _AnimationLenght, Action _OnFinish, bool _Instant, Hand _Hand, int _DsctCardCount)
	{
		// Each card queues its own deferred move on its own pool, so the target matrix is read
		// only when that card's turn comes, after earlier actions have changed the hand.
		for (int i = 0; i < _Cards.Count; i++)
		{
			// Copy of the loop index so each closure keeps its own value instead of sharing the
			// loop variable.
			int move_index = i;
			BlackjackDealerCallback move = new BlackjackDealerCallback(() =>
			{
				// get target matrix
				Matrix target = _Hand.RoundInterpolateMethod(move_index, _DsctCardCount);
				// Local rather than world matrix, matching the target from RoundInterpolateMethod
				// that the card is moved to.
				Matrix source_local = _Cards[move_index].transform.GetMatrixLocal();
				// get quat from euler with custom rot on z
				// so card should stay aligned to the local position of source
				Quaternion end_rotation = Quaternion.Euler(new Vector3(target.GetRotation().eulerAngles.x, target.GetRotation().eulerAngles.y, source_local.GetRotation().eulerAngles.z));
				// set scale and position
				target.SetTRS(target.GetPosition(), end_rotation, target.GetScale());
				// run move animation for the card
				BlackjackCardMoveAnimationAction mv = new BlackjackCardMoveAnimationAction(_AnimationLenght, BlackjackCardMoveAnimationAction.DefaultInterpolateMethod(source_local, target, _Cards[move_index].transform, true), null, move_index == _Cards.Count - 1 ? _OnFinish : null, _Instant);
				// Only the last card gets _OnFinish, so the caller is called once per batch; with
				// an empty list nothing is queued and _OnFinish never runs.
				_Cards[move_index].ActionsPool.Add(mv);
			});
			_Cards[i].ActionsPool.Add(move);
		}
	}

	/// <summary>
	/// Deals a card to a hand.
	/// </summary>
	/// <param name="_PlaceIndex">Index of the player place.</param>
	/// <param name="_Hand">The hand.</param>
	/// <param name="_CardInfo">The card info.</param>
	/// <param name="_OnFinish">The on finish.</param>
	/// <param name="_Instant">if set to <c>true</c> [instant].</param>
	public override void Deal(int _PlaceIndex, int _Hand, int[] _Hands, CardInfo _CardInfo, Action _OnFinish, bool _Instant)
	{
		// Dealing animation
		BlackjackDealerDealAction da = new BlackjackDealerDealAction(m_BJ, _CardInfo, null, () =>
		{
			// Scores are updated only after the card lands, so the shown total never runs ahead of
			// the cards on the table.
			GetHand(_PlaceIndex, _Hand, _Hands).HandStatus.UpdateScores(_Instant, true);

			if (_OnFinish != null)
			{
				_OnFinish();
			}
		}, _Instant, GetHand(_PlaceIndex, _Hand, _Hands));

		DealerCardsActionPool.Add(da);
	}

	/// <summary>
	/// Splits the cards of a hand into two hands.
	/// </summary>
	/// <param name="_HandSeed">The hand seed.</param>
	/// <param name="_Hand1">The 1.</param>
	/// <param name="_Hand2">The 2.</param>
	/// <param name="_Cards">The cards: From zero to first hand and from first to second</param>
	/// <param name="_OnFinishHand1">Action on first hand finish</param>
	/// <param name="_OnFinishHand2">Acrion on second hand finish</param>
	public override void SplitCards(PlayerBlackjack _Player, int _HandSeed, int _Hand1, int _Hand2, CardInfo[] _Cards, Action _OnFinishHand1, Action _OnFinishHand2)
	{
		// Hands are looked up now, when the split is queued, but their cards are checked only when
		// the wait finishes.
		Hand seedHand = GetHand(_Player, _HandSeed);
		Hand cardHand0 = GetHand(_Player, _Hand1);
		Hand cardHand1 = GetHand(_Player, _Hand2);

		BlackjackDealerWait split0 = new BlackjackDealerWait(m_BJ, null, () =>
		{
			// If for some reason we don't have 2 cards in the firstHand => quit
			if (seedHand == null || seedHand.Cards == null || seedHand.Cards.Count != 2)
			{
				if (_OnFinishHand1 != null)
				{
					_OnFinishHand1();
				}
				if (_OnFinishHand2 != null)
				{
					_OnFinishHand2();
				}
				// Both finish callbacks still run on the bail-out path so callers waiting on
				// either hand are not left hanging.
				return;
			}

			// remove card from first hand and add them to second hand.
			BlackjackDealerSplitAnimation moveCards = new BlackjackDealerSplitAnimation(seedHand, cardHand0, cardHand1);

			// update the sum for second lane
			// run the sum animation after split finish.
			BlackjackDealerDealAction pointChange1 = new BlackjackDealerDealAction(m_BJ, _Cards[0], null, _OnFinishHand1, false, cardHand0);
			// _Cards must hold at least two entries: index 0 goes to the first new hand and index
			// 1 to the second.
			BlackjackDealerDealAction pointChange2 = new BlackjackDealerDealAction(m_BJ, _Cards[1], null, _OnFinishHand2, false, cardHand1);

			// Order matters: the split move runs before either new card is dealt onto the split
			// hands.
			DealerCardsActionPool.Add(moveCards);
			DealerCardsActionPool.Add(pointChange1);
			DealerCardsActionPool.Add(pointChange2);
		}, false);

		DealerCardsActionPool.Add(split0);
	}

	/// <summary>
	/// Grabs the busted card.
	/// </summary>
	/// <param name="_PlaceIndex">Index of the player place.</param>
	/// <param name="_Hand">The hand.</param>
	/// <param name="_OnFinish">The on finish.</param>
	public override void GrabBustedCard(int _PlaceIndex, int _Hand, int[] _Hands, bool _Instant, Action _OnFinish = null)
	{
		// dellay
		BlackjackDealerWait timeout = new BlackjackDealerWait(m_BJ, null, null, _Instant);

		// update status
		Action updateStatus = () =>
		{
			// Sync scores
			Hand hand = GetHand(_PlaceIndex, _Hand, _Hands);
			// The null check covers only the status step; the card-list delegate below calls
			// hand.Cards without one.
			if (hand != null)
			{
				hand.Reset();
			}
		};

		// Grab the Card
		BlackjackDealerReset reset = new BlackjackDealerReset(m_BJ, () =>
		{
				// get all cards attached to the current place.
				Hand hand = GetHand(_PlaceIndex, _Hand, _Hands);
				// A copy, so the reset action keeps its list even if the hand's own card list
				// changes during the animation.
				return new List<Card>(hand.Cards);
			}
			, updateStatus, _OnFinish, _Instant);

		// The wait is queued first so there is a pause before the cards are grabbed.
		DealerCardsActionPool.Add(timeout);
		DealerCardsActionPool.Add(reset);
	}

	/// <summary>
	/// Reset this instance.
	/// </summary>
	/// <param name="_OnFinish">The on finish.</param>
	public override void Reset(Action _OnFinish = null)
	{
		// dellay
		BlackjackDealerWait timeout = new BlackjackDealerWait(m_BJ, null, null, false);

		// update status
		Action updateStatus = () =>
		{
			// Reset all hands for every place
			foreach (var place in m_Places)
			{
				// Every hand at every place is reset, the dealer's place included, before the
				// scores are hidden.
				foreach (var hand in place.Value.Hands.Values)
				{
					hand.Reset();
				}
			}

			// Hide scores
			EnableScoresVisibilityForHands(null, false);

			// Update hands state
			foreach (var place in m_Places)
			{
				foreach (var hand in place.Value.Hands.Values)
				{
					// Sets each hand back to NONE with -1 for the numeric arguments after the
					// hands were reset above.
					hand.HandStatus.SetState(BlackjackHandState.NONE, hand, false, false, -1d, -1, false);
				}
			}
		};

		// Grab the Card
		BlackjackDealerReset reset = new BlackjackDealerReset(m_BJ, GetAllCards, updateStatus, _OnFinish, false);

		// Same wait-then-grab order as GrabBustedCard, but always animated because it passes
		// false, not an instant flag.
		DealerCardsActionPool.Add(timeout);
		DealerCardsActionPool.Add(reset);
	}

	/// <summary>
	/// Opens the dealer card.
	/// </summary>
	public override void OpenDealerCard(Action _OnFinish, bool _Instant)
	{
		// The closed card is looked up when this action runs, not when it is queued, so cards
		// dealt by earlier queued actions are found.
		BlackjackDealerCallback freeze = new BlackjackDealerCallback(() =>
		{
			Card closed_card = GetClosedDealerCard();

			if (closed_card == null)
			{
				if (_OnFinish != null)
				{
					_OnFinish();
				}
				return;
			}

			BlackjackCardFbxAnimationAction action_open_card = new BlackjackCardFbxAnimationAction(closed_card, null, "Crd_Dlr_Open", _Instant, () =>
			{
				if (_OnFinish != null)
				{
					_OnFinish();
				}
			}, () =>
			{
				// Turns the card 180 degrees on z, so after the open animation it is left face up.
				closed_card.AnimationCard.transform.Rotate(new Vector3(0.0f, 0.0f, 180.0f));
			});

			DealerCardsActionPool.Add(action_open_card);
		});

		DealerCardsActionPool.Add(freeze);
	}


	/// <summary>
	/// Views the dealer card.
	/// </summary>
	/// <param name="_OnFinish">The on finish.</param>
	/// <param name="_Instant">if set to <c>true</c> [instant].</param>
	/// <param name="_Insurance">if set to <c>true</c> [insurance].</param>
	public override void ViewDealerCard(Action _OnFinish, bool _Instant, bool _Insurance = false)
	{

		BlackjackDealerCallback freeze = new BlackjackDealerCallback(() =>
		{
			// Place 3 is the dealer place, as in GetPlaceIndex; without insurance the dealer's
			// first card is peeked at, and that index throws if no card has been dealt yet.
			Card closed_card = _Insurance ? GetClosedDealerCard() : m_Places[3].Hands[0].Cards[0];

			if (closed_card == null)
			{
				if (_OnFinish != null)
				{
					_OnFinish();
				}
				return;
			}

			BlackjackCardFbxAnimationAction action_view_card = new BlackjackCardFbxAnimationAction(closed_card, null, _Insurance ? "Crd_Dlr_Look_Second" : "Crd_Dlr_Look_First", _Instant, _OnFinish, () =>
			{
				if (_Insurance)
				{
					// Only the insurance peek flips the card; the first-card peek leaves its
					// orientation as it was.
					closed_card.AnimationCard.transform.Rotate(new Vector3(0.0f, 0.0f, 180.0f));
				}
			});

			DealerCardsActionPool.Add(action_view_card);
		});

		DealerCardsActionPool.Add(freeze);
	}

	/// <summary>
	/// Updates the bet stack.
	/// </summary>
	/// <param name="_HandOne">The hand.</param>
	/// <param name="_Chips">The chips.</param>
	/// <param name="_TargetChips">The target chips.</param>
	/// <param name="_Player">The player.</param>
	/// <param name="_Bet">The bet.</param>
	/// <param name="_OnStart">The on start.</param>
	/// <param name="_OnFinish">The on finish.</param>
	/// <param name="_Instant">if set to <c>true</c> [instant].</param>
	/// <param name="_TargetPos">The target position.</param>
	/// <param name="_ChipBetSource">The chip bet source.</param>
	protected override void UpdateBetStack(Hand _HandOne, List<Chip> _Chips,
		List<ChipType> _TargetChips, PlayerBlackjack _Player, double _Bet, Action _OnStart, Action _OnFinish, bool _Instant, Vector3 _TargetPos, IChipFrom _ChipBetSource)
	{
		// diff between bet and created stack
		long diff = ChipMath.GetChipsAmount(m_BJ, _TargetChips);
		// stack - current
		long action_bet_amount = (long) _Bet;
		// get diff
		long remaining_or_added = action_bet_amount - diff;

		// 0 => no spec config specified.
		if(remaining_or_added == 0)
		{
			// With no change in amount, both callbacks still run so the caller's sequence goes on.
			if(_OnStart != null)
			{
				_OnStart();
			}
			if(_OnFinish != null)
			{
				_OnFinish();
			}
			return;
		}

		// if second hand created => remove remaining chips and add our bet on its places
		if(remaining_or_added > 0)
		{
			// 1. add diff to the bet
			// collect overflow from both trays => get sizes
			BlackjackChipLinearCollectAnimation collect_origin = new BlackjackChipLinearCollectAnimation(_Player, _Chips, m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace, m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace, m_BJ, null, null, _Instant, 0.0f, 0.5f);
			// The current stack always goes back to the player's tray first; then a new stack is
			// built for the full bet, not just the difference.
			_HandOne.ActionPool.Add(collect_origin);

			// The new chip breakdown is for the whole bet, capped at MaxChipsNumForBet chips.
			List<ChipType> original = ChipMath.ChangeChips(m_BJ, action_bet_amount, true, MaxChipsNumForBet);
			// Update the bet sizes.
			_TargetChips.Clear();
			// _TargetChips is changed in place, so the caller's list reflects the new breakdown.
			_TargetChips.AddRange(original);

			// 3. create the nes bet
			BlackjackAction seq = CreateBetChipAnimation
			(
				_Player,
				m_BJ,
				m_ChipStore,
				_Bet,
				m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace,
				_ChipBetSource,
				_TargetPos,
				_Chips,
				_Instant,
				original,
				_OnStart,
				null, _OnFinish
			);
			_HandOne.ActionPool.Add(seq);
		}
		// Remove chips diff => Clear all chips.
		else if (remaining_or_added < 0)
		{
			// The absolute value is not read again; both branches rebuild the stack from
			// action_bet_amount.
			remaining_or_added = Math.Abs(remaining_or_added);
			// Collect all of first stacks chips
			BlackjackChipLinearCollectAnimation collect_chips = new BlackjackChipLinearCollectAnimation(_Player, _Chips, m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace, m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace, m_BJ, null, null, _Instant, 0.0f, 0.5f);
			_HandOne.ActionPool.Add(collect_chips);
			// 2. new diff to the bet
			List<ChipType> original = ChipMath.ChangeChips(m_BJ, action_bet_amount, true, MaxChipsNumForBet);
			// Update the bet sizes.
			_TargetChips.Clear();
			_TargetChips.AddRange(original);

			// 3. create the nes bet
			BlackjackAction seq = CreateBetChipAnimation
			(
				_Player,
				m_BJ,
				m_ChipStore,
				_Bet,
				m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace,
				_ChipBetSource,
				_TargetPos,
				_Chips,
				_Instant,
				original,
				_OnStart,
				null, _OnFinish
			);
			_HandOne.ActionPool.Add(seq);
		}
	}

	/// <summary>
	/// Splits the chips.
	/// </summary>
	/// <param name="_Player">The player.</param>
	/// <param name="_Bet">The bet.</param>
	/// <param name="_HandSeed">The hand seed.</param>
	/// <param name="_Hand1">The 1.</param>
	/// <param name="_Hand2">The 2.</param>
	/// <param name="_OnStart">The on start.</param>
	/// <param name="_OnFinish">The on finish.</param>
	public override void SplitChips(PlayerBlackjack _Player, double _Bet, int _HandSeed, int _Hand1, int _Hand2, Action _OnStart, Action _OnFinish)
	{
		// Deferred so the transfer reads the chip lists only after earlier actions on the seed
		// hand have finished.
		BlackjackDealerCallback move_to_original = new BlackjackDealerCallback(() =>
		{
			// bool to wait and call the _OnFinish once.
			bool wait_action_1 = false;
			// Two flags join the two chip animations, which run on different hands' pools, so
			// _OnFinish runs once, when both are done; _OnFinish is passed to neither animation on
			// its own.
			bool wait_action_2 = false;

			TransferChips(_Player, _HandSeed, _Hand1);
			// The second hand gets a copy of the first hand's breakdown, so later edits to one do
			// not change the other.
			GetHand(_Player, _Hand2).TargetChips = new List<ChipType>(GetHand(_Player, _Hand1).TargetChips);
			GetHand(_Player, _Hand2).TargetInsurance = GetHand(_Player, _Hand1).TargetInsurance;

			Action wait_1 = () =>
			{
				wait_action_1 = true;
				if (wait_action_1 && wait_action_2 && _OnFinish != null)
				{
					_OnFinish();
				}
			};

			// Cover both stacks with the second seed
			BlackjackChipMoveStackAnimation move = new BlackjackChipMoveStackAnimation(m_BJ, m_ChipStore, GetHand(_Player, _Hand1).Chips[0], m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].GetHand(_Hand1, _Player.BjInfo.Hands).StackPlaces[0], 0.3f, _Bet, null, wait_1, false);
			GetHand(_Player, _Hand2).ActionPool.Add(move);

			Action wait_2 = () =>
			{
				wait_action_2 = true;
				if (wait_action_1 && wait_action_2 && _OnFinish != null)
				{
					_OnFinish();
				}
			};

			// Withdraw the last hand seed chips that exceed seed bet
			BlackjackChipRainbowBetAnimation move_chips = new BlackjackChipRainbowBetAnimation(
				_Player,
				m_BJ,
				m_ChipStore,
				_Bet,
				m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace,
				m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace,
				m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].GetHand(_Hand2, _Player.BjInfo.Hands).StackPlaces[0].position,
				GetHand(_Player, _Hand2).Chips[0],
				ChipMath.ChipListToTypeList(GetHand(_Player, _Hand1).Chips[0]),
				m_BJ,
				this,
				_OnStart,
				wait_2,
				false
			);
			// The new chips for the second hand copy the chip types of the first hand's stack, so
			// both halves look the same.
			GetHand(_Player, _Hand1).ActionPool.Add(move_chips);
		});
		GetHand(_Player, _HandSeed).ActionPool.Add(move_to_original);
	}

	/// <summary>
	/// Payout the specified _WinAmount.
	/// </summary>
	/// <param name="_WinAmount">The win amount.</param>
	/// <param name="_Hand">The hand.</param>
	/// <param name="_OnStart">The on start.</param>
	/// <param name="_OnFinish">The on finish.</param>
	/// <param name="_OnCollectWin">The on collect win.</param>
	/// <param name="_Instant">if set to <c>true</c> [instant].</param>
	public override void Payout(PlayerBlackjack _Player, double _WinAmount, int _Hand, Action _OnStart, Action _OnFinish, Action _OnCollectWin, bool _Instant)
	{
		BlackjackDealerCallback function = new BlackjackDealerCallback(() =>
		{
			// get the actual win amount
			// Calculate the diff
			// Pay or Add chips to the dealer tray
			double originalBet = 0;
			// originalBet is the total of every chip stack the hand holds, so it includes chips
			// from doubles or extra stacks.
			foreach (List<Chip> stack in GetHand(_Player, _Hand).Chips)
			{
				originalBet += ChipMath.GetChipsAmount(m_BJ, stack);
			}

			double diff = _WinAmount;

			// Cleared before the animations start, whatever the outcome.
			GetHand(_Player, _Hand).TargetChips = new List<ChipType>();

			bool win = diff > 0.0;

			// Pays only if there is a payout
			if (win)
			{
				// Amount to come from the dealer tray
				double tray_amount = diff - originalBet;

				// Tray amount should not be below zero.
				if (tray_amount < 0)
				{
					tray_amount = 0;
				}
				// The last argument is the stack count, used as a stack index, so handPlaceConfig
				// must hold one more stack place than the hand has chip stacks.
				AnimationClip payout_clip = GetPayoutClip(_Player.PlaceIndex, win, _Hand, _Player.BjInfo.Hands, GetHand(_Player, _Hand).Chips.Count);
				PayoutWin(_Player, GetHand(_Player, _Hand), GetHand(_Player, _Hand).GeneralList(), payout_clip, tray_amount, _OnStart, () =>
				{
					if (_OnFinish != null)
					{
						_OnFinish();
					}
				}, _OnCollectWin, _Instant, false);
			}
			else
			{
				Hand hand = GetHand(_Player, _Hand);
				// Pay out the chips for every stack in the hand
				for (int i = 0; i < hand.Chips.Count; i++)
				{
					// Collected bet from player
					List<Chip> current_stack = hand.Chips[i];
					// check if this is the last stack
					bool finish = i == hand.Chips.Count - 1;
					// Get clip
					AnimationClip payout_clip = GetPayoutClip(_Player.PlaceIndex, win, _Hand, _Player.BjInfo.Hands, i);
					// collect chips from last stack
					Action start = i == 0 ? _OnStart : null;
					// Collect the chips
					PayoutLose(_Player, GetHand(_Player, _Hand), current_stack, payout_clip,
						start, () =>
						{
							if (finish && _OnFinish != null)
							{
								_OnFinish();
							}
						}, _Instant, i == 0, i == hand.Chips.Count - 1);
				}
			}
		});

		DealerChipsActionPool.Add(function);
	}

	/// <summary>
	/// Payouts the insurance.
	/// </summary>
	/// <param name="_Player">The player.</param>
	/// <param name="_Amount">The amount.</param>
	/// <param name="_OnStart">The on start.</param>
	/// <param name="_OnFinish">The on finish.</param>
	/// <param name="_OnCollectWin">The on collect win.</param>
	/// <param name="_Instant">if set to <c>true</c> [instant].</param>
	/// <param name="_Hand">The hand.</param>
	public override void PayoutInsurance(PlayerBlackjack _Player, double _Amount, Action _OnStart, Action _OnFinish, Action _OnCollectWin, bool _Instant, int _Hand)
	{
		BlackjackDealerCallback payout = new BlackjackDealerCallback(() =>
		{
			// The hand's current insurance amount; a win pays only the part above it from the
			// tray.
			double originalAmount = GetHand(_Player, _Hand).TargetInsurance;

			// Nothing to payout - stop
			if (originalAmount == 0.0 && _Amount == 0.0)
			{
				if (_OnStart != null)
				{
					_OnStart();
				}

				if (_OnFinish != null)
				{
					_OnFinish();
				}
				return;
			}

			// Remove insurance from current target amount
			GetHand(_Player, _Hand).TargetInsurance = 0.0;

			// Find amount for tray
			double diff = _Amount - originalAmount;
			// Equal amounts count as a win with diff zero, so PayoutWin just returns the stake
			// without a tray payout.
			bool win = diff >= 0.0;

			// Pay insurance animation
			if (win)
			{
				PayoutWin(_Player, GetHand(_Player, _Hand), GetHand(_Player, _Hand).Insurance[0], GetInsuranceClip(_Player.PlaceIndex, win, _Hand, _Player.BjInfo.Hands), diff, _OnStart, _OnFinish, _OnCollectWin, _Instant, true);
			}
			// Lose insurance animation
			else
			{
				PayoutLose(_Player, GetHand(_Player, _Hand), GetHand(_Player, _Hand).Insurance[0], GetInsuranceClip(_Player.PlaceIndex, win, _Hand, _Player.BjInfo.Hands), _OnStart, _OnFinish, _Instant, true, true);
			}
		});

		DealerChipsActionPool.Add(payout);
	}

	//=====================================
	//  Private
	//=====================================

	/// <summary>
	/// Gets the index of the place.
	/// </summary>
	/// <param name="_Player">The player.</param>
	/// <returns>Player place index.</returns>
	private int GetPlaceIndex(PlayerBlackjack _Player)
	{
		if (_Player == null)
		{
			// A null player means the dealer, which uses place 3.
			return 3;
		}

		return _Player.PlaceIndex;
	}

	/// <summary>
	/// Payout that user lost the match
	/// </summary>
	private void PayoutLose(PlayerBlackjack _Player, Hand _Hand, List<Chip> _LosedStack, AnimationClip _Player2DealerHand, Action _OnStart, Action _OnFinish, bool _Instant, bool _StartDelay, bool _StopDelay)
	{
		// Delays in seconds: 1 before the first stack moves and 0.5 after the last, so several
		// stacks move one after another as one motion.
		float start = _StartDelay ? 1.0f : 0.0f;
		float stop = _StopDelay ? 0.5f : 0.0f;

		// Start to track chips so after there movement on the clip it will stop there.
		BlackjackChipTrackAnimation track = new BlackjackChipTrackAnimation(_Player2DealerHand, _LosedStack, m_AnimRoot, m_BJ, _OnStart, () =>
		{
			// Add stack to collection
			List<Chip> stack_copy = new List<Chip>(_LosedStack);
			// The hand's list is cleared but the chips live on in the copy until ClearBank returns
			// them to the tray.
			_LosedStack.Clear();

			// Add stack copy to losed stacks
			m_LoseStacks.Add(stack_copy);

			if (_OnFinish != null)
			{
				_OnFinish();
			}
		}, _Instant, start, stop);

		DealerChipsActionPool.Add(track);
	}

	/// <summary>
	/// Payout that user win the match.
	/// </summary>
	/// <param name="_Player">The player.</param>
	/// <param name="_WonStack">The won stack.</param>
	/// <param name="_Dealer2HandClip">The clip animation to Dealer's hand.</param>
	/// <param name="_Diff">The diff between collect during win.</param>
	/// <param name="_OnStart">The on start.</param>
	/// <param name="_OnFinish">The on finish.</param>
	/// <param name="_OnCollectWin">The on collect win.</param>
	/// <param name="_Instant">if set to true there is no time to wait.</param>
	/// <param name="_Insurance">if set to <c>true</c> [insurance].</param>
	private void PayoutWin(PlayerBlackjack _Player, Hand _Hand, List<Chip> _WonStack, AnimationClip _Dealer2HandClip, double _Diff, Action _OnStart, Action _OnFinish, Action _OnCollectWin, bool _Instant, bool _Insurance)
	{
		// No amount to payout - just collect
		if (_Diff <= 0.0)
		{
			// Collect animation from dealers tray - Initiate Actions
			BlackjackChipLinearCollectAnimation collect = new BlackjackChipLinearCollectAnimation(_Player, _WonStack, m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace, m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace, m_BJ, () =>
			{
				if (_OnCollectWin != null)
				{
					_OnCollectWin();
				}
				if (_OnStart != null)
				{
					_OnStart();
				}
			}, _OnFinish, _Instant, 1.0f, 0.5f);

			DealerChipsActionPool.Add(collect);
		}
		else
		{
			// Collect all bet from stack
			BlackjackChipLinearCollectAnimation collectWon = new BlackjackChipLinearCollectAnimation(_Player, _WonStack, m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace, m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace, m_BJ, _OnCollectWin, null, _Instant, 0.0f, 0.0f);

			// This stack will retain the payout.
			List<Chip> winChips = new List<Chip>();

			if (!_Insurance)
			{
				// The payout stack is added to the hand so it stays tied to it during the
				// animation; it is removed again in collectWinAndDiff.
				_Hand.Chips.Add(winChips);
			}
			else
			{
				_Hand.Insurance.Add(winChips);
			}

			// Collect the diff from dealers tray to the winChips stack
			BlackjackChipDealerTrayPayAnimation payDiff = new BlackjackChipDealerTrayPayAnimation(_Player, m_BJ, m_ChipStore, _Diff, m_BJ.TableSetup.PyaoutWinPlace.position, winChips, m_BJ.TableSetup.DealerTrays, 1.0f, m_BJ, this, _OnStart, null, _Instant);

			// Move all of the win chips to the payout place
			BlackjackChipTrackAnimation track = new BlackjackChipTrackAnimation(_Dealer2HandClip, winChips, m_AnimRoot, m_BJ, null, null, _Instant, 0.0f, 0.0f);

			BlackjackChipLinearCollectAnimation collectWinAndDiff = new BlackjackChipLinearCollectAnimation(_Player, winChips, m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace, m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace, m_BJ, null, () =>
			{
				// Only the Chips list is cleaned up; for insurance the win stack added to
				// Insurance stays there.
				if (_Hand.Chips.Contains(winChips))
				{
					_Hand.Chips.Remove(winChips);
				}

				if (_OnFinish != null)
				{
					_OnFinish();
				}
			}, _Instant, 0.0f, 0.5f);

			// Order matters: the tray pays out, the chips fly to the hand, the stake is collected,
			// then stake and winnings go back to the tray.
			DealerChipsActionPool.Add(payDiff);
			DealerChipsActionPool.Add(track);
			DealerChipsActionPool.Add(collectWon); // Collect wonStack
			DealerChipsActionPool.Add(collectWinAndDiff);
		}
	}

	/// <summary>
	/// Gets the insurance clip.
	/// </summary>
	/// <param name="_Place">The place index.</param>
	/// <param name="_Win">If we should win insurance.</param>
	/// <param name="_Hand">The hand.</param>
	/// <param name="_Hands">The hands info.</param>
	/// <returns>Animation clip For insurance.</returns>
	private AnimationClip GetInsuranceClip(int _Place, bool _Win, int _Hand, BlackjackHandInfo[] _Hands)
	{
		// Clip length in seconds; insurance moves are always linear.
		const float moveSpeed = 0.65f;

		Vector3 start = _Win ? m_BJ.TableSetup.PyaoutWinPlace.position : m_BJ.TableSetup.PlayerPlaces[_Place].Insurance.position;
		// Builds a losing clip moves the lose counter on, even for insurance.
		Vector3 end = _Win ? m_BJ.TableSetup.PlayerPlaces[_Place].InsurancePay.position : m_BJ.TableSetup.LosePlaces[NextLoseIndex()].position;

		return GetMoveClip(start, end, moveSpeed, ClipSmooth.LINEAR, 3.0f);
	}

	/// <summary>
	/// Gets the clip for every chip stack.
	/// </summary>
	/// <param name="_Place">The place index.</param>
	/// <param name="_Win">If player has wen.</param>
	/// <param name="_Hand">The hand.</param>
	/// <param name="_Hands">The hands info.</param>
	/// <param name="_StackIndex">Index of the stack on specific hand.</param>
	/// <returns>Animation clip for every chip stack.</returns>
	private AnimationClip GetPayoutClip(int _Place, bool _Win, int _Hand, BlackjackHandInfo[] _Hands, int _StackIndex)
	{
		BlackjackTableSetup.HandPlaceConfig handPlaceConfig = m_BJ.TableSetup.PlayerPlaces[_Place].GetHand(_Hand, _Hands);
		const float moveSpeed = 0.65f;

		Vector3 pos = handPlaceConfig.StackPlaces[_StackIndex].position;
		Vector3 start = _Win ? m_BJ.TableSetup.PyaoutWinPlace.position : pos;
		// On a win the chips fly from the payout place to this stack place; on a loss from it to
		// the next lose place.
		Vector3 end = _Win ? handPlaceConfig.StackPlaces[_StackIndex].position : m_BJ.TableSetup.LosePlaces[NextLoseIndex()].position;

		return GetMoveClip(start, end, moveSpeed, _Win ? ClipSmooth.LEFT : ClipSmooth.RIGHT);
	}

	/// <summary>
	/// Gets the next index of the dealer lose.
	/// </summary>
	/// <returns>The lose index</returns>
	private int NextLoseIndex()
	{
		// Clamps at the last lose place, so after that all extra losing stacks land on the same
		// place; for example with 4 places the fifth and later use index 3.
		return Mathf.RoundToInt(Mathf.Min(m_BJ.TableSetup.LosePlaces.Count - 1, m_LoseCounter++));
	}

	/// <summary>
	/// Gets the move clip.
	/// </summary>
	/// <param name="_StartPoint">The start point.</param>
	/// <param name="_EndPoint">The end point.</param>
	/// <param name="_AnimationTime">The animation time.</param>
	/// <param name="_SmoothMode">The smoonth mode for X Axis.</param>
	/// <param name="_SmoothStrength">Smooth strength for X Axis.</param>
	/// <returns>Animation clip to specified position.</returns>
	private AnimationClip GetMoveClip(Vector3 _StartPoint, Vector3 _EndPoint, float _AnimationTime, ClipSmooth _SmoothMode, float _SmoothStrength = 3.0f)
	{
		float _outDirAffect = 1.0f;
		if (_SmoothMode != ClipSmooth.LINEAR && !Mathf.Approximately(_SmoothStrength, 0.0f))
		{
			// RIGHT makes the start slow and the end fast, LEFT the reverse; for example strength
			// 3 with RIGHT gives a start tangent of one third of the straight-line speed and an
			// end tangent of three times it.
			_outDirAffect = _SmoothMode == ClipSmooth.RIGHT ? _SmoothStrength : 1.0f / _SmoothStrength;
		}

		// _AnimationTime must not be zero, or the tangents become infinite or NaN.
		float _xTangent = (_EndPoint.x - _StartPoint.x) / _AnimationTime;
		Keyframe startKeyX = new Keyframe(0.0f, _StartPoint.x, 0.0f, _xTangent / _outDirAffect);
		Keyframe endKeyX = new Keyframe(_AnimationTime, _EndPoint.x, _xTangent * _outDirAffect, 0.0f);

		// The z axis always uses the plain straight-line tangent, so easing only changes x.
		float _zTangent = (_EndPoint.z - _StartPoint.z) / _AnimationTime;
		Keyframe startKeyZ = new Keyframe(0.0f, _StartPoint.z, 0.0f, _zTangent);
		Keyframe endKeyZ = new Keyframe(_AnimationTime, _EndPoint.z, _zTangent, 0.0f);

		AnimationCurve _curveX = new AnimationCurve(startKeyX, endKeyX);
		AnimationCurve _curveZ = new AnimationCurve(startKeyZ, endKeyZ);

		AnimationClip _clip = new AnimationClip();
		// Legacy is needed to drive the clip through SetCurve at runtime and play it with the
		// legacy Animation component.
		_clip.legacy = true;

		// Only local x and z are animated, so chip height on y is left to the other actions.
		_clip.SetCurve(string.Empty, typeof(Transform), "m_LocalPosition.x", _curveX);
		_clip.SetCurve(string.Empty, typeof(Transform), "m_LocalPosition.z", _curveZ);

		return _clip;
	}

	/// <summary>
	/// Checks if there are animations on the specified hand.
	/// </summary>
	/// <param name="_Hand">The hand.</param>
	/// <returns>If there are animations</returns>
	private bool HandHasAnimations(Hand _Hand)
	{
		return _Hand != null && !_Hand.ActionPool.IsEmpty;
	}

	/// <summary>
	/// Create the action for animating chip.
	/// </summary>
	/// <param name="_ChipInfo">The chip info.</param>
	/// <param name="_ChipStore">The chip store.</param>
	/// <param name="_Amount">The amount.</param>
	/// <param name="_ChipTray">The chip tray.</param>
	/// <param name="_ChipSource">The chip source.</param>
	/// <param name="_To">To.</param>
	/// <param name="_Chips">The chips.</param>
	/// <param name="_Instant">if set to <c>true</c> [instant].</param>
	/// <param name="_SpecificTypes">The specific types.</param>
	/// <param name="_OnStart">The on start.</param>
	/// <param name="_OnStageChips">The on stage chips.</param>
	/// <param name="_OnFinish">The on finish.</param>
	/// <returns>
	/// Action that is animating chip animation.
	/// </returns>
	public override BlackjackAction CreateBetChipAnimation(PlayerBlackjack _Player, IChipInfoProvider _ChipInfo, ChipStoreBlackjack _ChipStore, double _Amount, IChipTray _ChipTray, IChipFrom _ChipSource, Vector3 _To, List<Chip> _Chips, bool _Instant, List<ChipType> _SpecificTypes, Action _OnStart, Action _OnStageChips, Action _OnFinish)
	{
		return new BlackjackChipRainbowBetAnimation(_Player, _ChipInfo, _ChipStore, _Amount, _ChipTray, _ChipSource, _To, _Chips, _SpecificTypes, m_BJ, this, _OnStart, _OnFinish, _Instant);
	}
}
