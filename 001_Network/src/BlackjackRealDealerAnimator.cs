/*
 * Turns blackjack game requests into dealer-avatar action objects and queues them on one pool,
 * created in Init, that serves as both the card pool and the chip pool; bet stacking and the
 * second split bet go on a hand's own pool instead. Init must run first, since it also caches
 * three player-hand avatars by place and the card-place transforms by name. Several requests defer
 * their hand and chip lookups into a callback or a wait action, so state is read when that runs,
 * not when the request is made. Payouts compare the target amount with the chips already on the
 * hand to pick a win path or a lose path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BlackjackRealDealerAnimator : BlackjackBaseDealerAnimator
{
    /// <summary>
    /// Card-place transforms keyed by the names Init builds from CARD_PLACE_MASK, plus optional
    /// "Closed" variants for hand 4 only; GetCardPlace reads keys back from here.
    /// </summary>
    private readonly Dictionary<string, Transform> m_CardPlaces = new Dictionary<string, Transform>();
    /// <summary>
    /// Filled by Init from the first three children of PlayerHands and indexed by a player's
    /// PlaceIndex, so a place index outside 0 to 2 would throw.
    /// </summary>
    private readonly List<PlayerHandsAvatar> m_PlayerHands = new List<PlayerHandsAvatar>();
    private BlackjackActionsPool m_DealerPool;

    public float LastBetAnimationStartTime { get; set; }

    /// <summary>
    /// PayoutWin compares the total chip count of the returned stacks with this limit to decide
    /// whether the win chips travel with them or separately.
    /// </summary>
    public override int ChipStackLimit { get { return 12; } }

    protected override BlackjackActionsPool DealerCardsActionPool { get { return m_DealerPool; } }
    protected override BlackjackActionsPool DealerChipsActionPool { get { return m_DealerPool; } }

    private Dealer Dealer { get { return m_BJ.Dealer; } }

    public Card PrefetchCard(CardValue _Value, CardSuite _Suite) { return m_CardStore.FetchCard(new CardInfo(_Suite, _Value)); }
    public void UtilizeCard(Card _Card) { m_CardStore.UtilizeCard(_Card); }
    public Vector3 TopOrigin() { return new Vector3(0, 0, -2.86f); }

    public override void HardReset() { base.HardReset(); m_BJ.Dealer.Reset(); }

    public override void Init(Blackjack _BJ)
    {
        base.Init(_BJ);

        // Child order fixes the place mapping, with child 0 serving place 0 and so on; fewer than
        // three children makes GetChild throw.
        Transform playerHands = transform.FindChild("PlayerHands");
        m_PlayerHands.Add(playerHands.GetChild(0).GetComponent<PlayerHandsAvatar>());
        m_PlayerHands.Add(playerHands.GetChild(1).GetComponent<PlayerHandsAvatar>());
        m_PlayerHands.Add(playerHands.GetChild(2).GetComponent<PlayerHandsAvatar>());

        m_DealerPool = gameObject.AddComponent<BlackjackActionsPool>();

        Transform cardPlacesRoot = this.transform.FindChild("CardPlaces");
        // Hands 1 to 3 get card indices 1 to 3 and hand 4 only card index 1, each over places 1 to
        // 12, so 120 names in all. For hand 2, card 3, place 7 the mask is filled with 2, 3 and
        // "07".
        for (int handId = 1; handId <= 4; handId++)
            for (int cardIndex = 1; cardIndex <= 3; cardIndex++)
            {
                if (handId == 4 && cardIndex > 1)
                    break;

                for (int suite = 1; suite <= 12; suite++)
                {
                    // Zero-pads to two digits: 7 becomes "07", while 12 stays "12".
                    string placeNumber = suite < 10 ? "0" + suite : suite.ToString();
                    string cardPlaceName = string.Format(CARD_PLACE_MASK, handId, cardIndex, placeNumber);
                    Transform cardPlace = cardPlacesRoot.FindChild(cardPlaceName);
                    // A missing place is logged and skipped, leaving its key absent so that
                    // GetCardPlace later logs and returns null.
                    if (cardPlace == null)
                    {
                        Print.LogError("Couldn't find card place: " + cardPlaceName);
                        continue;
                    }
                    else
                        m_CardPlaces[cardPlaceName] = cardPlace;

                    if (handId == 4)
                    {
                        string closedCardPlaceName = cardPlaceName + "Closed";
                        cardPlace = cardPlacesRoot.FindChild(closedCardPlaceName);
                        if (cardPlace != null)
                            m_CardPlaces[closedCardPlaceName] = cardPlace;
                    }
                }
            }
    }

    public Transform GetCardPlace(HandDescriptor _Desc, int _CardIndex)
    {
        // The index passes through FixCardIndex before the suffix is built, so the suffix reflects
        // the adjusted value.
        _CardIndex = FixCardIndex(_Desc, _CardIndex);
        // The suffix is the 1-based index padded to two digits: index 0 gives "01", 8 gives "09"
        // and 9 gives "10"; HandMaskRoot supplies the rest of the name.
        string key = string.Format(_Desc.HandMaskRoot(), _CardIndex < 9 ? "0" + (_CardIndex + 1) : (_CardIndex + 1).ToString());
        if (!m_CardPlaces.ContainsKey(key) || (m_CardPlaces[key] == null))
        {
            Print.LogError("GetCardPlace is null: " + key);
            return null;
        }
        return m_CardPlaces[key];
    }

    #region Actions

    public override void PointHand(HandDescriptor _Hand, bool _Splited, bool _Instant)
    {
        BlackjackDealerSeed dealerSeed = new BlackjackDealerSeed(m_BJ, (_Exit, _InstantExit) =>
            Dealer.PointHand(_Hand, _Splited, _InstantExit, () => _Exit()),
            _Instant);
        DealerCardsActionPool.Add(dealerSeed);
    }

    public override void WaitForDecision()
    {
        BlackjackDealerSeed action = new BlackjackDealerSeed(m_BJ, (_Exit, _Instant) => Dealer.WaitForDecision(_Exit), false);
        DealerCardsActionPool.Add(action);
    }

    public override void IdleHand(HandDescriptor _Hand)
    {
        BlackjackDealerSeed dealerSeed = new BlackjackDealerSeed(m_BJ, (_Exit, _Instant) =>
            Dealer.IdleHand(_Hand, _Exit),
            false);
        DealerCardsActionPool.Add(dealerSeed);
    }

    public override void Reset(Action _OnFinish = null)
    {
        // Added first, ahead of the wait, the half-second delay and the card collector.
        WaitForDecision();

        BlackjackDealerWait dealerWait = new BlackjackDealerWait(m_BJ, null, null, false);
        BlackjackCardDelay cardDelay = new BlackjackCardDelay(0.5f, false);

        // GetAllCards supplies the cards to gather. The lambda clears every hand of every place
        // and hides the scores, and only then sets each hand's status to NONE; _OnFinish goes to
        // the collector as well.
        BlackjackHumanDealerCollectCardsAction cardCollector = new BlackjackHumanDealerCollectCardsAction(m_BJ, GetAllCards,
        () =>
        {
            foreach (var place in m_Places)
                foreach (var hand in place.Value.Hands.Values)
                    hand.Reset();
            EnableScoresVisibilityForHands(null, false);
            foreach (var place in m_Places)
                foreach (var hand in place.Value.Hands.Values)
                    hand.HandStatus.SetState(BlackjackHandState.NONE, hand);
        },
        _OnFinish);

        DealerCardsActionPool.Add(dealerWait);
        DealerCardsActionPool.Add(cardDelay);
        DealerCardsActionPool.Add(cardCollector);
    }

    public override void ClearBank(bool _Instant)
    {
    }

    public override void ViewDealerCard(Action _OnFinish, bool _Instant, bool _Insurance = false)
    {
        if (!_Insurance)
        {
            BlackjackDealerSeed dealerSeed = new BlackjackDealerSeed(m_BJ, (_Exit, _InstantAction) =>
                Dealer.Insurance(_InstantAction, _Exit),
                _Instant);
            DealerCardsActionPool.Add(dealerSeed);
        }
        else
        {
            // The card lookup runs inside the callback, so it sees the dealer hand as it is when
            // the callback fires; with no card, _OnFinish runs at once.
            BlackjackDealerCallback dealerCallback = new BlackjackDealerCallback(() =>
            {
                Card closedCard = _Insurance ? GetClosedDealerCard() : m_Places[3].Hands[0].Cards[0];
                if (closedCard == null)
                {
                    if (_OnFinish != null)
                        _OnFinish();
                    return;
                }

                BlackjackHumanDealerViewCardAction viewAction = new BlackjackHumanDealerViewCardAction(Dealer, _Instant,
                () =>
                {
                    if (_OnFinish != null)
                        _OnFinish();
                });
                DealerCardsActionPool.Add(viewAction);
            });
            DealerCardsActionPool.Add(dealerCallback);
        }
    }

    public override void OpenDealerCard(Action _OnFinish, bool _Instant)
    {
        BlackjackDealerCallback dealerCallback = new BlackjackDealerCallback(() =>
        {
            // Both dealer cards are looked up when the callback runs; the open action needs both
            // of them, so if either is missing it finishes at once.
            Card closedCard = GetClosedDealerCard();
            Card openedCard = GetOpenedDealerCard();
            if (closedCard == null || openedCard == null)
            {
                if (_OnFinish != null)
                    _OnFinish();
                return;
            }

            BlackjackHumanDealerOpenCardAction openAction = new BlackjackHumanDealerOpenCardAction(closedCard, openedCard, Dealer, _Instant, _OnFinish);
            DealerCardsActionPool.Add(openAction);
        });
        DealerCardsActionPool.Add(dealerCallback);
    }

    public override void Deal(int _PlaceIndex, int _Hand, int[] _Hands, CardInfo _CardInfo, Action _OnFinish, bool _Instant)
    {
        // The target hand is resolved now for the deal action; the completion lambda resolves it
        // again to refresh its scores once the card is dealt.
        BlackjackHumanDealerDealAction action = new BlackjackHumanDealerDealAction(m_BJ, _CardInfo, null, () =>
        {
            Hand hand = GetHand(_PlaceIndex, _Hand, _Hands);
            hand.HandStatus.UpdateScores(_Instant, true);
            if (_OnFinish != null)
                _OnFinish();
        },
        _Instant, GetHand(_PlaceIndex, _Hand, _Hands), false);
        DealerCardsActionPool.Add(action);
    }

    public override void SplitCards(PlayerBlackjack _Player, int _HandSeed, int _Hand1, int _Hand2, CardInfo[] _Cards, Action _OnFinishHand1, Action _OnFinishHand2)
    {
        // Hands are resolved when the split is requested, but the two-card check waits for the
        // dealer-wait callback.
        Hand seedHand = GetHand(_Player, _HandSeed);
        Hand cardHand0 = GetHand(_Player, _Hand1);
        Hand cardHand1 = GetHand(_Player, _Hand2);

        BlackjackDealerWait dealerWait = new BlackjackDealerWait(m_BJ, null, () =>
        {
            // A seed hand that is missing or does not hold exactly two cards cannot be split, so
            // both finish callbacks run without any animation.
            if (seedHand == null || seedHand.Cards == null || seedHand.Cards.Count != 2)
            {
                if (_OnFinishHand1 != null)
                    _OnFinishHand1();
                if (_OnFinishHand2 != null)
                    _OnFinishHand2();
            }
            else
            {
                BlackjackHumanDealerSplitCardsAction splitCardsAction = new BlackjackHumanDealerSplitCardsAction(seedHand, cardHand0, cardHand1, Dealer);
                // _Cards must hold at least two entries: index 0 goes to the first new hand and
                // index 1 to the second.
                BlackjackHumanDealerDealAction dealAction0 = new BlackjackHumanDealerDealAction(m_BJ, _Cards[0], null, _OnFinishHand1, false, cardHand0, true);
                BlackjackHumanDealerDealAction dealAction1 = new BlackjackHumanDealerDealAction(m_BJ, _Cards[1], null, _OnFinishHand2, false, cardHand1, false);

                DealerCardsActionPool.Add(splitCardsAction);
                DealerCardsActionPool.Add(dealAction0);
                DealerCardsActionPool.Add(dealAction1);
            }
        }, false);

        DealerCardsActionPool.Add(dealerWait);
    }

    public override void PrepareToDeal()
    {
        BlackjackDealerSeed action = new BlackjackDealerSeed(m_BJ, (_Exit, _Instant) => Dealer.PrepareToDeal(_Exit), false);
        DealerCardsActionPool.Add(action);
    }

    public override void GrabBustedCard(int _PlaceIndex, int _Hand, int[] _Hands, bool _Instant, Action _OnFinish = null)
    {
        BlackjackDealerWait dealerWait = new BlackjackDealerWait(m_BJ, null, null, false);
        Hand hand = GetHand(_PlaceIndex, _Hand, _Hands);
        // The collector receives a reversed copy of the hand's cards, made when it asks for them,
        // so the hand's own list keeps its order.
        BlackjackHumanDealerCollectCardsAction cardCollector = new BlackjackHumanDealerCollectCardsAction(m_BJ, () =>
        {
            Hand h = GetHand(_PlaceIndex, _Hand, _Hands);
            List<Card> cards = new List<Card>(h.Cards);
            cards.Reverse();
            return cards;
        },
        null,
        () =>
        {
            // In the final callback the hand is reset if it still resolves, and then _OnFinish
            // runs.
            Hand h = GetHand(_PlaceIndex, _Hand, _Hands);
            if (h != null)
                h.Reset();
            if (_OnFinish != null)
                _OnFinish();
        });

        DealerCardsActionPool.Add(dealerWait);
        DealerCardsActionPool.Add(cardCollector);
    }

    public override BlackjackAction CreateBetChipAnimation(PlayerBlackjack _Player, IChipInfoProvider _ChipInfo, ChipStoreBlackjack _ChipStore, double _Amount, IChipTray _ChipTray, IChipFrom _ChipSource, Vector3 _To, List<Chip> _Chips, bool _Instant, List<ChipType> _SpecificTypes, Action _OnStart, Action _OnStageChips, Action _OnFinish)
    {
        // The action is built and returned, not queued; the caller picks the pool, as SplitChips
        // does with a hand's own pool. The avatar is chosen by the player's PlaceIndex.
        PlayerHandsAvatar phAvatar = m_PlayerHands[_Player.PlaceIndex];
        BlackjackHumanPlayerMakeBet action = new BlackjackHumanPlayerMakeBet(_Player, phAvatar, m_BJ, _ChipInfo, m_ChipStore, _Chips, _Amount, _To, _ChipTray, _ChipSource, _SpecificTypes, _OnStart, _OnStageChips, _OnFinish);
        return action;
    }

    public override void Stack(PlayerBlackjack _Player, double _Bet, Action _OnStart, Action _OnFinish, bool _Instant, int _Hand)
    {
        // Only the hand's first chip stack is updated, aimed at the hand's first stack place, with
        // the tray place serving as both tray and chip source; the action goes on the hand's own
        // pool.
        List<Chip> chips = GetHand(_Player, _Hand).Chips[0];
        BlackjackHumanPlayerUpdateBetAction betAction = new BlackjackHumanPlayerUpdateBetAction(
            m_BJ, this, _Hand, _Player, m_ChipStore, chips,
            m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].GetHand(_Hand, _Player.BjInfo.Hands).StackPlaces[0].position, _Bet, m_BJ,
            m_PlayerHands[_Player.PlaceIndex], m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace, m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace,
            _OnStart, _OnFinish, _Instant);

        GetHand(_Player, _Hand).ActionPool.Add(betAction);
    }

    public override void PayoutInsurance(PlayerBlackjack _Player, double _Amount, Action _OnStart, Action _OnFinish, Action _OnCollectWin, bool _Instant, int _Hand)
    {
        BlackjackDealerCallback dealerCallback = new BlackjackDealerCallback(() =>
        {
            // In instant mode no chips move: start, collect-win, insurance reset and finish run in
            // that order inside the callback.
            if (_Instant)
            {
                if (_OnStart != null)
                    _OnStart();
                if (_OnCollectWin != null)
                    _OnCollectWin();
                ResetInsurance(GetPlace(_Player));
                if (_OnFinish != null)
                    _OnFinish();
                return;
            }

            Place place = GetPlace(_Player);
            Hand hand = GetHand(_Player, _Hand);
            double bet = GetHand(_Player, _Hand).TargetInsurance;
            // There is nothing to settle when both the target insurance and _Amount are zero, or
            // when the hand holds no insurance chips; start and finish still run.
            if ((bet == 0.0 && _Amount == 0.0) || (hand.Insurance[0] == null || hand.Insurance[0].Count == 0))
            {
                if (_OnStart != null)
                    _OnStart();
                if (_OnFinish != null)
                    _OnFinish();
                return;
            }
            // Cleared before any animation, so the target no longer carries this insurance bet.
            hand.TargetInsurance = 0.0;
            // A zero difference counts as a win. For a bet of 10, _Amount 30 gives diff 20 and
            // pays 20 more; _Amount 10 gives 0, so PayoutWin only returns the insurance chips;
            // _Amount 0 gives -10, so the chips are lost.
            double diff = _Amount - bet;
            bool win = diff >= 0;

            WaitForDecision();
            if (win)
            {
                Transform winPlace = m_BJ.TableSetup.PlayerPlaces[place.PlaceIndex].InsurancePay;
                PayoutWin(_Player, hand, winPlace, new List<List<Chip>> { hand.Insurance[0] }, diff, _OnStart, _OnFinish, _OnCollectWin, true);
            }
            else
            {
                PayoutLose(_Player, _Hand, hand.Insurance[0], null, 0, true, _OnStart, _OnFinish, false, false);
            }
        });
        m_DealerPool.Add(dealerCallback);
    }

    public override void Payout(PlayerBlackjack _Player, double _WinAmount, int _Hand, Action _OnStart, Action _OnFinish, Action _OnCollectWin, bool _Instant)
    {
        WaitForChipAnimationsAreDone();
        BlackjackDealerCallback dealerCallback = new BlackjackDealerCallback(() =>
        {
            if (_Instant)
            {
                if (_OnStart != null)
                    _OnStart();
                if (_OnCollectWin != null)
                    _OnCollectWin();
                ResetHand(GetHand(_Player, _Hand));
                if (_OnFinish != null)
                    _OnFinish();
                return;
            }

            // Sums the value of every chip stack on the hand at the moment the callback runs.
            double currentAmount = 0.0;
            foreach (List<Chip> stack in GetHand(_Player, _Hand).Chips)
                currentAmount += ChipMath.GetChipsAmount((IChipInfoProvider)m_BJ, stack);

            double winAmount = _WinAmount;

            GetHand(_Player, _Hand).TargetChips = new List<ChipType>();

            bool win = winAmount > 0.0;
            if (win)
            {
                // Only the amount above the chips already on the hand is added: 20 on the hand and
                // a win of 50 gives 30, while a win of 20 or less clamps to 0, so PayoutWin just
                // returns the existing chips.
                double diff = winAmount - currentAmount;
                if (diff < 0.0)
                    diff = 0.0;

                Transform winPlace = m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].GetHand(_Hand, _Player.BjInfo.Hands).StackPlaces[WinPlaceStackIndex()];
                PayoutWin(_Player, GetHand(_Player, _Hand), winPlace, GetHand(_Player, _Hand).Chips, diff, _OnStart, _OnFinish, _OnCollectWin, false);
            }
            else
            {
                Hand hand = GetHand(_Player, _Hand);
                // A zero or negative win loses the first stack, and the second one if the hand has
                // it, with a one-second start delay.
                PayoutLose(_Player, _Hand, hand.Chips[0], hand.Chips.Count > 1 ? hand.Chips[1] : null, 0, false, _OnStart, _OnFinish, true, false);
            }
        });
        m_DealerPool.Add(dealerCallback);
    }

    public override void SplitChips(PlayerBlackjack _Player, double _Bet, int _HandSeed, int _Hand1, int _Hand2, Action _OnStart, Action _OnFinish)
    {
        BlackjackDealerCallback dealerCallback = new BlackjackDealerCallback(() =>
        {
            // Each flag is set by one of the two moves; whichever finishes last sees both flags
            // set and calls _OnFinish.
            bool isDone1 = false;
            bool isDone2 = false;

            // TransferChips runs from the seed hand to the first new hand. The second hand then
            // copies its target chip types, as a new list so the two hands do not share it, and
            // its target insurance.
            TransferChips(_Player, _HandSeed, _Hand1);
            GetHand(_Player, _Hand2).TargetChips = new List<ChipType>(GetHand(_Player, _Hand1).TargetChips);
            GetHand(_Player, _Hand2).TargetInsurance = GetHand(_Player, _Hand1).TargetInsurance;

            Action onMove = () =>
            {
                isDone1 = true;
                if (isDone1 && isDone2 && _OnFinish != null)
                    _OnFinish();
            };

            PointHand(new HandDescriptor(_Player.PlaceIndex, _HandSeed, new int[] { _HandSeed }), true, false);

            BlackjackHumanDealerSplitChipsAction mover0 = new BlackjackHumanDealerSplitChipsAction(Dealer, _Hand1, _Player,
                GetHand(_Player, _Hand1).Chips[0], m_BJ, m_ChipStore, m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].GetHand(_Hand1, _Player.BjInfo.Hands).StackPlaces[0],
                .5f, _Bet, null, onMove);

            DealerCardsActionPool.Add(mover0);

            Action onMove2 = () =>
            {
                isDone2 = true;
                if (isDone1 && isDone2 && _OnFinish != null)
                    _OnFinish();
            };
            // The second hand gets a fresh bet of _Bet built from the same chip types as the first
            // hand's stack, and it is queued on the second hand's own pool rather than on the
            // dealer pool.
            BlackjackAction betChipAnimation = CreateBetChipAnimation(_Player,
                m_BJ,
                m_ChipStore,
                _Bet,
                (IChipTray)m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace,
                (IChipFrom)m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace,
                m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].GetHand(_Hand2, _Player.BjInfo.Hands).StackPlaces[0].position,
                GetHand(_Player, _Hand2).Chips[0],
                false,
                ChipMath.ChipListToTypeList(GetHand(_Player, _Hand1).Chips[0]),
                _OnStart, null, onMove2);

            GetHand(_Player, _Hand2).ActionPool.Add(betChipAnimation);
        });
        DealerCardsActionPool.Add(dealerCallback);
    }

    #endregion

    protected override void UpdateBetStack(Hand _HandOne, List<Chip> _Chips, List<ChipType> _TargetChips, PlayerBlackjack _Player, double _Bet, Action _OnStart, Action _OnFinish, bool _Instant, Vector3 _TargetPos, IChipFrom _ChipBetSource)
    {
        // Only the player, bet, callbacks, instant flag and hand id are forwarded; Stack rebuilds
        // the chip list, target position and chip source from the hand and the table setup.
        Stack(_Player, _Bet, _OnStart, _OnFinish, _Instant, _HandOne.HandDesc.HandId);
    }

    /// <summary>
    /// When _Diff is zero or less, the won stacks are returned to the player's tray, and
    /// collect-win then start fire from the decay callback. Otherwise an empty win stack is
    /// attached to the hand, the dealer fills it with _Diff worth of chips, a mover carries it to
    /// _FinalPos, and the mover's finish callback returns the chips to the player.
    /// </summary>
    private void PayoutWin(PlayerBlackjack _Player, Hand _Hand, Transform _FinalPos, List<List<Chip>> _WonStacks, double _Diff, Action _OnStart, Action _OnFinish, Action _OnCollectWin, bool _Insurance)
    {
        if (_Diff <= 0.0)
        {
            Action onDecayChips = () =>
            {
                if (_OnCollectWin != null)
                    _OnCollectWin();

                if (_OnStart != null)
                    _OnStart();
            };
            BlackjackHumanPlayerTakeBetAction betAction = new BlackjackHumanPlayerTakeBetAction(_Player, m_PlayerHands[_Player.PlaceIndex], _WonStacks, m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace, this, m_BJ, true, false, onDecayChips, null, _OnFinish, 1.0f, 0.0f);
            m_DealerPool.Add(betAction);
        }
        else
        {
            // winChips stays attached to the hand's Chips or Insurance while it fills; FinishTake
            // removes it from Chips when it is there.
            List<Chip> winChips = new List<Chip>();
            if (!_Insurance)
                _Hand.Chips.Add(winChips);
            else
                _Hand.Insurance.Add(winChips);

            BlackjackHumanDealerTakeChipsAction takeChipsAction = new BlackjackHumanDealerTakeChipsAction(_Hand.Id, m_BJ, _Player, m_BJ, m_ChipStore, _Diff, _WonStacks, _Insurance, winChips, m_BJ, _OnStart);
            Action onFinish = () =>
            {
                Action FinishTake = () =>
                {
                    if (_Hand.Chips.Contains(winChips))
                        _Hand.Chips.Remove(winChips);

                    if (_OnFinish != null)
                        _OnFinish();
                };

                // winChips is skipped by reference because for normal payouts _WonStacks is the
                // hand's Chips list, which now contains it; counting only the other stacks avoids
                // counting it twice.
                List<List<Chip>> newStack = new List<List<Chip>>();
                int totalChips = winChips.Count;
                foreach (List<Chip> stack in _WonStacks)
                {
                    if (stack != winChips)
                    {
                        totalChips += stack.Count;
                        newStack.Add(stack);
                    }
                }
                // Won stacks of 5 and 4 chips plus 4 win chips make 13, which is over 12, so the
                // win chips get their own action; with 3 win chips the total is 12, and they go
                // back with the rest.
                bool stop = totalChips > ChipStackLimit;
                if (!stop)
                    newStack.Add(winChips);

                // FinishTake goes to exactly one action: to this one when there is no stop, and to
                // the reward action below when there is one.
                BlackjackHumanPlayerTakeBetAction betAction = new BlackjackHumanPlayerTakeBetAction(_Player, m_PlayerHands[_Player.PlaceIndex], newStack, m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace, this, m_BJ, true, stop, null, null, stop ? null : FinishTake, 0.0f, 0.0f);
                m_DealerPool.Add(betAction);

                if (stop)
                {
                    BlackjackHumanPlayerTakeBetAction rewardAction = new BlackjackHumanPlayerTakeBetAction(_Player, m_PlayerHands[_Player.PlaceIndex], new List<List<Chip>> { winChips }, m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace, this, m_BJ, false, false, null, null, FinishTake, 0.0f, 0.0f);
                    m_DealerPool.Add(rewardAction);
                }
            };
            BlackjackHumanDealerMoveWinChipsAction mover = new BlackjackHumanDealerMoveWinChipsAction(Dealer, _Player, _Hand.Id, winChips, WinPlaceStackIndex(), _FinalPos, m_BJ, _Insurance, _OnCollectWin, null, onFinish);
            m_DealerPool.Add(takeChipsAction);
            m_DealerPool.Add(mover);
        }
    }

    private void PayoutLose(PlayerBase _Player, int _HandId, List<Chip> _LoseChips, List<Chip> _LoseChips2, int _StackIndex, bool _Insurance, Action _OnStart, Action _OnFinish, bool _StartDelay, bool _StopDelay)
    {
        // A 1-second delay applies before the move when _StartDelay is set, and 0.5 seconds after
        // it when _StopDelay is set; otherwise both are zero.
        float startDelay = _StartDelay ? 1.0f : 0.0f;
        float stopDelay = _StopDelay ? 0.5f : 0.0f;

        BlackjackHumanDealerMoveLoseChipsAction action = new BlackjackHumanDealerMoveLoseChipsAction(Dealer, m_BJ, _Player, GetHand(_Player as PlayerBlackjack, _HandId).HandDesc, _LoseChips, _LoseChips2, _StackIndex, m_BJ, _Insurance, _OnStart, _OnFinish, startDelay, stopDelay);
        DealerCardsActionPool.Add(action);
    }

    /// <summary>
    /// A fixed slot shared by the win stack place in Payout and the mover in PayoutWin; each hand's
    /// setup therefore needs at least three stack places.
    /// </summary>
    private int WinPlaceStackIndex()
    {
        return 2;
    }
}
