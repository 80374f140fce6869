using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The blackjack dealer's animator without art: it keeps, for the dealer and for every seat, the
/// hands with their cards, chip amounts, insurance and score state, and runs every step the rounds
/// ask for (deal, wait, delay, payout, reset ...) in order through action pools, calling the
/// callbacks when the step is done. BlackjackRealDealerAnimator and BlackjackUnrealDealerAnimator
/// override the virtual steps with their animated versions.
/// </summary>
public class BlackjackBaseDealerAnimator : MonoBehaviour
{
	#region Nested types

	/// <summary>
	/// Names a hand on the table: the seat (place index, -1 for the dealer), the hand number and
	/// the numbers of all the seat's hands (which tells whether the hand was split).
	/// </summary>
	public class HandDescriptor
	{
		public HandDescriptor(int _Place, int _HandId, int[] _Hands)
		{
			Place = _Place;
			HandId = _HandId;
			Hands = _Hands ?? new int[0];
		}

		/// <summary>The seat, -1 for the dealer.</summary>
		public int Place { get; private set; }

		/// <summary>The seat (same as Place).</summary>
		public int PlaceIndex { get { return Place; } }

		/// <summary>The hand number.</summary>
		public int HandId { get; private set; }

		/// <summary>The numbers of all the seat's hands.</summary>
		public int[] Hands { get; private set; }

		/// <summary>True for the dealer's hand (place -1, or the dealer's place DEALER_PLACE).</summary>
		public bool IsDealer { get { return Place < 0 || Place == DEALER_PLACE; } }

		/// <summary>The position of this hand among the seat's hands (0 unsplit or first).</summary>
		public int HandIndex
		{
			get
			{
				for (int i = 0; i < Hands.Length; i++)
					if (Hands[i] == HandId) return i;
				return 0;
			}
		}

		/// <summary>
		/// The card place name mask for this hand: CARD_PLACE_MASK filled with the hand slot (1-2
		/// for one or two seat hands, 3 for the second split hand, 4 for the dealer) and the card
		/// row, leaving {0} for the two-digit seat slot.
		/// </summary>
		public string HandMaskRoot()
		{
			int handSlot = IsDealer ? 4 : (Hands.Length > 1 ? 2 + HandIndex : 1);
			int row = IsDealer ? 1 : Place + 1;
			return string.Format(CARD_PLACE_MASK, handSlot, row, "{0}");
		}

		public bool Same(HandDescriptor _Other)
		{
			return _Other != null && _Other.Place == Place && (IsDealer || _Other.HandId == HandId);
		}

		public override string ToString()
		{
			return IsDealer ? "dealer" : ("place " + Place + " hand " + HandId);
		}
	}

	/// <summary>
	/// The shown score of one hand: its state, its points and the payout label.
	/// </summary>
	public class HandStatusView
	{
		private Hand m_Hand;

		public HandStatusView(Hand _Hand)
		{
			m_Hand = _Hand;
			Visible = true;
			Payout = -1d;
		}

		/// <summary>The state shown (NONE shows nothing).</summary>
		public BlackjackHandState State { get; private set; }

		/// <summary>The hard points of the shown cards.</summary>
		public int Points { get; private set; }

		/// <summary>The soft points (an ace counted as 11) when they do not bust, else Points.</summary>
		public int SoftPoints { get; private set; }

		/// <summary>The payout label, negative for none.</summary>
		public double Payout { get; private set; }

		public bool Visible { get; private set; }

		/// <summary>The text the status shows, e.g. "7/17", "21", "BUST".</summary>
		public string Text
		{
			get
			{
				if (!Visible || State == BlackjackHandState.NONE) return string.Empty;
				switch (State)
				{
					case BlackjackHandState.BUST: return "BUST";
					case BlackjackHandState.BJ: return "BLACKJACK";
					case BlackjackHandState.BJ_ROYAL: return "ROYAL BLACKJACK";
					case BlackjackHandState.SEVENS: return "777";
					case BlackjackHandState.WIN: return "WIN" + (Payout > 0 ? " " + Payout : string.Empty);
					case BlackjackHandState.LOSE: return "LOSE";
				}
				return SoftPoints != Points ? Points + "/" + SoftPoints : Points.ToString();
			}
		}

		public void SetState(BlackjackHandState _State, Hand _Hand, bool _Instant = false, bool _Blink = false, double _Payout = -1d, int _Points = -1, bool _Visible = false)
		{
			if (_Hand != null) m_Hand = _Hand;
			State = _State;
			Payout = _Payout;
			if (_Points >= 0)
			{
				Points = _Points;
				SoftPoints = _Points;
			}
			else
				UpdateScores(_Instant, false);
			if (_Visible) Visible = true;
		}

		public void UpdateScores(bool _Instant, bool _Visible)
		{
			int hard = 0;
			bool ace = false;
			if (m_Hand != null)
			{
				foreach (CardInfo card in m_Hand.CardInfos)
				{
					if (card == null) continue;
					int v = CardPoints(card.Value);
					if (v == 1) ace = true;
					hard += v;
				}
			}
			Points = hard;
			SoftPoints = (ace && hard + 10 <= 21) ? hard + 10 : hard;
			if (_Visible) Visible = true;
		}

		public void SetVisibility(bool _Visible, bool _Instant)
		{
			Visible = _Visible;
		}
	}

	/// <summary>
	/// One hand on the table: its cards, chip stacks, insurance stacks and the pool its chip
	/// steps run in.
	/// </summary>
	public class Hand
	{
		public Hand(HandDescriptor _Desc, BlackjackActionsPool _Pool, Transform _CardRoot)
		{
			HandDesc = _Desc;
			ActionPool = _Pool;
			CardRoot = _CardRoot;
			BottomPoint = _CardRoot;
			Cards = new List<Card>();
			CardInfos = new List<CardInfo>();
			Chips = new List<List<Chip>> { new List<Chip>() };
			Insurance = new List<List<Chip>> { new List<Chip>() };
			TargetChips = new List<ChipType>();
			HandStatus = new HandStatusView(this);
		}

		public HandDescriptor HandDesc { get; set; }

		/// <summary>The hand number.</summary>
		public int Id { get { return HandDesc.HandId; } }

		/// <summary>The card objects on the table, in dealing order.</summary>
		public List<Card> Cards { get; private set; }

		/// <summary>The cards dealt to this hand, in order (a closed dealer card is null).</summary>
		public List<CardInfo> CardInfos { get; private set; }

		/// <summary>The bet's chip stacks.</summary>
		public List<List<Chip>> Chips { get; private set; }

		/// <summary>The insurance chip stacks.</summary>
		public List<List<Chip>> Insurance { get; private set; }

		/// <summary>The chip breakdown the bet is being built to.</summary>
		public List<ChipType> TargetChips { get; set; }

		/// <summary>The stake on this hand.</summary>
		public double Amount { get; set; }

		/// <summary>The insurance on this hand.</summary>
		public double TargetInsurance { get; set; }

		public Transform CardRoot { get; set; }

		public Transform BottomPoint { get; set; }

		public BlackjackActionsPool ActionPool { get; private set; }

		public HandStatusView HandStatus { get; private set; }

		/// <summary>All bet chips in one list.</summary>
		public List<Chip> GeneralList()
		{
			List<Chip> all = new List<Chip>();
			foreach (List<Chip> stack in Chips)
				all.AddRange(stack);
			return all;
		}

		/// <summary>
		/// Where card _Index of _Count sits: a fan from the card root, each card a little to the
		/// right of and above the previous one.
		/// </summary>
		public Matrix4x4 RoundInterpolateMethod(int _Index, int _Count)
		{
			Vector3 origin = CardRoot != null ? CardRoot.position : Vector3.zero;
			Vector3 offset = new Vector3(0.12f * _Index - 0.06f * (_Count - 1), 0.002f * _Index, 0.04f * _Index);
			return Matrix4x4.TRS(origin + offset, Quaternion.identity, Vector3.one);
		}

		/// <summary>Forgets cards, chips and state.</summary>
		public void Reset()
		{
			if (ActionPool != null) ActionPool.Clear();
			Cards.Clear();
			CardInfos.Clear();
			foreach (List<Chip> stack in Chips) stack.Clear();
			foreach (List<Chip> stack in Insurance) stack.Clear();
			TargetChips.Clear();
			Amount = 0;
			TargetInsurance = 0;
			HandStatus.SetState(BlackjackHandState.NONE, this, true, false, -1d, 0, false);
		}
	}

	/// <summary>A seat (or the dealer's place): the player sitting there and its hands by number.</summary>
	public class Place
	{
		public Place(int _Index)
		{
			PlaceIndex = _Index;
			Hands = new Dictionary<int, Hand>();
		}

		/// <summary>The seat, DEALER_PLACE for the dealer.</summary>
		public int PlaceIndex { get; private set; }

		/// <summary>The seat (same as PlaceIndex).</summary>
		public int Index { get { return PlaceIndex; } }

		public PlayerBlackjack Player { get; set; }

		/// <summary>The hands by hand number.</summary>
		public Dictionary<int, Hand> Hands { get; private set; }
	}

	/// <summary>
	/// A step of the base animator: runs _Step when its turn comes and ends after _Duration
	/// seconds (at once when instant), then calls _OnFinish.
	/// </summary>
	private class StepAction : BlackjackAction
	{
		private Action m_Step;
		private Action m_OnFinish;
		private float m_Duration;
		private bool m_Instant;
		private float m_Start;

		public StepAction(Action _Step, Action _OnFinish, float _Duration, bool _Instant)
		{
			m_Step = _Step;
			m_OnFinish = _OnFinish;
			m_Duration = _Duration;
			m_Instant = _Instant;
		}

		public override void Start()
		{
			m_Start = Time.time;
			if (m_Step != null) m_Step();
			if (m_Instant || m_Duration <= 0f) Pop();
		}

		public override void Update()
		{
			if (Time.time >= m_Start + m_Duration) Pop();
		}

		public override void Stop()
		{
			if (m_OnFinish != null) m_OnFinish();
		}
	}

	#endregion

	#region Constants

	/// <summary>Card place names: hand slot, card row, two-digit seat slot.</summary>
	public const string CARD_PLACE_MASK = "CardPlace{0}_{1}_{2}";

	/// <summary>Seconds one card or chip step takes when not instant.</summary>
	public const float STEP_TIME = 0.25f;

	/// <summary>The number of seats.</summary>
	public const int PLACES = 3;

	/// <summary>The index of the dealer's place in m_Places (after the seats).</summary>
	public const int DEALER_PLACE = 3;

	#endregion

	#region Fields

	protected Blackjack m_BJ;
	protected BlackjackCardStore m_CardStore;
	protected ChipStoreBlackjack m_ChipStore;
	protected Dictionary<int, Place> m_Places = new Dictionary<int, Place>();

	private Hand m_DealerHand;
	private BlackjackActionsPool m_CardsPool;
	private BlackjackActionsPool m_ChipsPool;
	private List<Card> m_DeckCards = new List<Card>();
	private double m_Bank;

	#endregion

	#region Properties

	/// <summary>The most chips one stack shows.</summary>
	public virtual int ChipStackLimit { get { return 20; } }

	/// <summary>The most chips a bet is broken into.</summary>
	public int MaxChipsNumForBet { get { return ChipStackLimit * 3; } }

	/// <summary>The pool the dealer's card steps run in, one after the other.</summary>
	protected virtual BlackjackActionsPool DealerCardsActionPool { get { return m_CardsPool; } }

	/// <summary>The pool the dealer's chip steps run in.</summary>
	protected virtual BlackjackActionsPool DealerChipsActionPool { get { return m_ChipsPool; } }

	/// <summary>Cards taken back to the deck by the last reset.</summary>
	public List<Card> DeckCards { get { return m_DeckCards; } }

	/// <summary>The dealer's hand.</summary>
	public Hand DealerHand { get { return m_DealerHand; } }

	/// <summary>The chips lost to the bank this round.</summary>
	public double Bank { get { return m_Bank; } }

	#endregion

	#region Init

	/// <summary>
	/// Joins the animator to its table: finds the card and chip stores, makes the dealer's pools
	/// and the three seats.
	/// </summary>
	public virtual void Init(Blackjack _BJ)
	{
		m_BJ = _BJ;
		m_CardStore = GetComponentInChildren<BlackjackCardStore>();
		if (m_CardStore == null && _BJ != null) m_CardStore = _BJ.GetComponentInChildren<BlackjackCardStore>();
		if (m_CardStore == null) m_CardStore = gameObject.AddComponent<BlackjackCardStore>();
		m_ChipStore = GetComponentInChildren<ChipStoreBlackjack>();
		if (m_ChipStore == null && _BJ != null) m_ChipStore = _BJ.GetComponentInChildren<ChipStoreBlackjack>();
		if (m_ChipStore == null) m_ChipStore = gameObject.AddComponent<ChipStoreBlackjack>();

		m_CardsPool = gameObject.AddComponent<BlackjackActionsPool>();
		m_ChipsPool = gameObject.AddComponent<BlackjackActionsPool>();

		Transform dealerRoot = transform;
		if (_BJ != null && _BJ.TableSetup != null && _BJ.TableSetup.DealersHand != null)
			dealerRoot = _BJ.TableSetup.DealersHand;
		m_DealerHand = new Hand(DealerHandDesc(), m_CardsPool, dealerRoot);

		// Three seats, then the dealer's place holding the dealer's hand.
		m_Places.Clear();
		for (int i = 0; i < PLACES; i++)
			m_Places[i] = new Place(i);
		Place dealer = new Place(DEALER_PLACE);
		dealer.Hands[m_DealerHand.Id] = m_DealerHand;
		m_Places[DEALER_PLACE] = dealer;
	}

	/// <summary>Clears everything at once: pools, cards, chips, hands.</summary>
	public virtual void HardReset()
	{
		if (m_CardsPool != null) m_CardsPool.Clear();
		if (m_ChipsPool != null) m_ChipsPool.Clear();
		if (DealerCardsActionPool != null && DealerCardsActionPool != m_CardsPool) DealerCardsActionPool.Clear();
		if (DealerChipsActionPool != null && DealerChipsActionPool != m_ChipsPool) DealerChipsActionPool.Clear();
		foreach (Place place in m_Places.Values)
		{
			foreach (Hand hand in place.Hands.Values)
				ResetHand(hand);
		}
		if (m_DealerHand != null)
		{
			UtilizeCards(m_DealerHand.Cards);
			m_DealerHand.Reset();
		}
		m_Bank = 0;
	}

	#endregion

	#region Players

	public void RegisterPlayer(PlayerBlackjack _Player)
	{
		Place place = GetPlace(_Player.PlaceIndex);
		if (place != null) place.Player = _Player;
	}

	public void UnregisterPlayer(PlayerBlackjack _Player)
	{
		Place place = GetPlace(_Player);
		if (place != null && place.Player == _Player) place.Player = null;
	}

	/// <summary>Takes the seat's cards and chips off the table and forgets its hands.</summary>
	public void ResetPlace(PlayerBlackjack _Player)
	{
		Place place = GetPlace(_Player.PlaceIndex);
		if (place == null || place.PlaceIndex == DEALER_PLACE) return;
		foreach (Hand hand in place.Hands.Values)
		{
			ResetHand(hand);
			if (hand.ActionPool != null) Destroy(hand.ActionPool);
		}
		place.Hands.Clear();
	}

	/// <summary>Hides the scores of every hand of the seat.</summary>
	public void ResetHandStatus(int _PlaceIndex)
	{
		Place place = GetPlace(_PlaceIndex);
		if (place == null) return;
		foreach (Hand hand in place.Hands.Values)
			hand.HandStatus.SetState(BlackjackHandState.NONE, hand, true, false, -1d, -1, false);
	}

	#endregion

	#region Queue steps

	/// <summary>Runs _OnFinish after every step queued before it and after the cards stop moving.</summary>
	public void DealerWait(Action _OnFinish)
	{
		DealerCardsActionPool.Add(new BlackjackDealerWait(m_BJ, null, _OnFinish, false));
	}

	/// <summary>Waits _Time seconds in the dealer's queue, then calls _OnFinish.</summary>
	public void Delay(float _Time, bool _Instant = false, Action _OnFinish = null)
	{
		DealerCardsActionPool.Add(new BlackjackCardDelay(_Time, _Instant, _OnFinish));
	}

	/// <summary>Waits _Time seconds in the hand's own queue, then calls _OnFinish.</summary>
	public void Idle(int _Hand, float _Time, bool _Instant, Action _OnFinish)
	{
		DealerCardsActionPool.Add(new BlackjackCardDelay(_Time, _Instant, _OnFinish));
	}

	/// <summary>Holds the dealer's queue until every chip step has finished.</summary>
	public void WaitForChipAnimationsAreDone()
	{
		DealerCardsActionPool.Add(new BlackjackDealerWaitForChips(m_BJ));
	}

	/// <summary>True when no chip step is queued anywhere.</summary>
	public bool ChipAnimationsAreDone()
	{
		if (DealerChipsActionPool != null && !DealerChipsActionPool.IsEmpty) return false;
		foreach (Place place in m_Places.Values)
			foreach (Hand hand in place.Hands.Values)
				if (hand.ActionPool != null && hand.ActionPool != DealerCardsActionPool && !hand.ActionPool.IsEmpty)
					return false;
		return true;
	}

	/// <summary>True while a card still moves (a card's own queue is busy).</summary>
	public bool CardsIsAnimating()
	{
		foreach (Card card in GetAllCards())
			if (card != null && card.ActionsPool != null && !card.ActionsPool.IsEmpty)
				return true;
		return false;
	}

	/// <summary>Queues a step in the dealer's card queue.</summary>
	protected void QueueCardStep(Action _Step, Action _OnFinish, bool _Instant)
	{
		DealerCardsActionPool.Add(new StepAction(_Step, _OnFinish, STEP_TIME, _Instant));
	}

	/// <summary>Queues a step in the hand's chip queue.</summary>
	protected void QueueChipStep(Hand _Hand, Action _OnStart, Action _Step, Action _OnFinish, bool _Instant)
	{
		BlackjackActionsPool pool = _Hand != null && _Hand.ActionPool != null ? _Hand.ActionPool : DealerChipsActionPool;
		pool.Add(new StepAction(() => { if (_OnStart != null) _OnStart(); if (_Step != null) _Step(); }, _OnFinish, STEP_TIME, _Instant));
	}

	#endregion

	#region Cards

	/// <summary>The dealer's hand descriptor.</summary>
	public HandDescriptor DealerHandDesc()
	{
		return new HandDescriptor(-1, 0, new int[] { 0 });
	}

	/// <summary>Deals _Card to the player's hand (the dealer's when _Player is null); a null card is a closed dealer card or, after the deal, just a step.</summary>
	public void Deal(PlayerBlackjack _Player, int _Hand, CardInfo _Card, Action _OnFinish, bool _Instant)
	{
		if (_Player == null)
		{
			Deal(-1, 0, new int[] { 0 }, _Card, _OnFinish, _Instant);
			return;
		}
		Deal(_Player.PlaceIndex, _Hand, HandIds(_Player), _Card, _OnFinish, _Instant);
	}

	/// <summary>Deals one card to a hand, in the dealer's queue.</summary>
	public virtual void Deal(int _PlaceIndex, int _Hand, int[] _Hands, CardInfo _CardInfo, Action _OnFinish, bool _Instant)
	{
		Hand hand = GetHand(_PlaceIndex, _Hand, _Hands);
		// A dealer deal with no card is the closed (hole) card, put face down next to the open one.
		QueueCardStep(() =>
		{
			if (_CardInfo != null || (_PlaceIndex < 0 && hand.CardInfos.Count == 1))
				PutCard(hand, _CardInfo);
			hand.HandStatus.UpdateScores(_Instant, false);
		}, _OnFinish, _Instant);
	}

	/// <summary>Deals the cards of _Cards that the hand does not show yet.</summary>
	public void DealDiff(PlayerBlackjack _Player, int _Hand, CardInfo[] _Cards, Action _OnFinish, bool _Instant)
	{
		Hand hand = _Player == null ? m_DealerHand : GetHand(_Player, _Hand);
		if (_Cards == null) _Cards = new CardInfo[0];
		int place = _Player == null ? -1 : _Player.PlaceIndex;
		int[] hands = _Player == null ? new int[] { 0 } : HandIds(_Player);
		// Cards shown that differ from the new list are taken off first.
		int same = 0;
		while (same < hand.CardInfos.Count && same < _Cards.Length && (hand.CardInfos[same] == null ? _Cards[same] == null : hand.CardInfos[same].Equals(_Cards[same])))
			same++;
		if (same < hand.CardInfos.Count)
		{
			// A closed dealer card is opened in place rather than dealt again.
			if (same == hand.CardInfos.Count - 1 && hand.CardInfos[same] == null && same < _Cards.Length)
			{
				SetCardInfo(hand, same, _Cards[same]);
				same++;
			}
			else
			{
				List<Card> removed = hand.Cards.GetRange(same, hand.Cards.Count - same);
				hand.Cards.RemoveRange(same, hand.Cards.Count - same);
				hand.CardInfos.RemoveRange(same, hand.CardInfos.Count - same);
				UtilizeCards(removed);
			}
		}
		if (same >= _Cards.Length)
		{
			hand.HandStatus.UpdateScores(_Instant, false);
			if (_OnFinish != null) _OnFinish();
			return;
		}
		for (int i = same; i < _Cards.Length; i++)
			Deal(place, _Hand, hands, _Cards[i], i == _Cards.Length - 1 ? _OnFinish : null, _Instant);
	}

	/// <summary>True when the hand shows exactly _Cards.</summary>
	public bool CardsAreValid(HandDescriptor _Desc, List<CardInfo> _Cards)
	{
		Hand hand = GetHand(_Desc);
		if (hand == null || _Cards == null) return false;
		if (hand.CardInfos.Count != _Cards.Count) return false;
		for (int i = 0; i < _Cards.Count; i++)
		{
			CardInfo shown = hand.CardInfos[i];
			if (shown == null ? _Cards[i] != null : !shown.Equals(_Cards[i])) return false;
		}
		return true;
	}

	/// <summary>A card object for _Info from the card store.</summary>
	public Card FetchCard(CardInfo _Info)
	{
		Card card = m_CardStore != null ? m_CardStore.FetchCard(_Info) : null;
		if (card != null && card.ActionsPool == null)
			card.ActionsPool = card.gameObject.AddComponent<BlackjackActionsPool>();
		return card;
	}

	/// <summary>Sets the dealer's closed card (the second one) to _Info, in queue order.</summary>
	public void SetClosedDealerCard(CardInfo _Info)
	{
		DealerCardsActionPool.Add(new BlackjackDealerSetClosedCard(m_BJ, _Info));
		QueueCardStep(() =>
		{
			if (m_DealerHand.CardInfos.Count > 1) m_DealerHand.CardInfos[1] = _Info;
		}, null, true);
	}

	/// <summary>The dealer's closed card, or null.</summary>
	public Card GetClosedDealerCard()
	{
		return m_DealerHand != null && m_DealerHand.Cards.Count > 1 ? m_DealerHand.Cards[1] : null;
	}

	/// <summary>The dealer's open card, or null.</summary>
	public Card GetOpenedDealerCard()
	{
		return m_DealerHand != null && m_DealerHand.Cards.Count > 0 ? m_DealerHand.Cards[0] : null;
	}

	/// <summary>Every card on the table: the seats' hands and the dealer's.</summary>
	protected List<Card> GetAllCards()
	{
		List<Card> all = new List<Card>();
		foreach (Place place in m_Places.Values)
			foreach (Hand hand in place.Hands.Values)
				all.AddRange(hand.Cards);
		return all;
	}

	/// <summary>The card slot used for card _CardIndex: the dealer's closed card sits in the closed slot.</summary>
	protected int FixCardIndex(HandDescriptor _Desc, int _CardIndex)
	{
		if (_Desc != null && _Desc.IsDealer && _CardIndex > 0) return _CardIndex;
		return Mathf.Max(0, _CardIndex);
	}

	/// <summary>Shows the dealer's hole card (peeks on insurance), then calls _OnFinish.</summary>
	public virtual void ViewDealerCard(Action _OnFinish, bool _Instant, bool _Insurance = false)
	{
		QueueCardStep(null, _OnFinish, _Instant);
	}

	/// <summary>Turns the dealer's closed card, then calls _OnFinish.</summary>
	public virtual void OpenDealerCard(Action _OnFinish, bool _Instant)
	{
		QueueCardStep(() => m_DealerHand.HandStatus.UpdateScores(_Instant, true), _OnFinish, _Instant);
	}

	/// <summary>Takes a busted hand's cards off the table.</summary>
	public virtual void GrabBustedCard(int _PlaceIndex, int _Hand, int[] _Hands, bool _Instant, Action _OnFinish = null)
	{
		Hand hand = GetHand(_PlaceIndex, _Hand, _Hands);
		QueueCardStep(() =>
		{
			UtilizeCards(hand.Cards);
			hand.Cards.Clear();
		}, _OnFinish, _Instant);
	}

	/// <summary>Moves the second card of the split hand to the new hand and deals to both.</summary>
	public virtual void SplitCards(PlayerBlackjack _Player, int _HandSeed, int _Hand1, int _Hand2, CardInfo[] _Cards, Action _OnFinishHand1, Action _OnFinishHand2)
	{
		Hand seed = GetHand(_Player, _HandSeed);
		Hand hand1 = GetHand(_Player, _Hand1);
		Hand hand2 = GetHand(_Player, _Hand2);
		QueueCardStep(() =>
		{
			List<Card> cards = new List<Card>(seed.Cards);
			List<CardInfo> infos = new List<CardInfo>(seed.CardInfos);
			if (seed != hand1) { seed.Cards.Clear(); seed.CardInfos.Clear(); }
			hand1.Cards.Clear(); hand1.CardInfos.Clear();
			hand2.Cards.Clear(); hand2.CardInfos.Clear();
			for (int i = 0; i < infos.Count; i++)
			{
				Hand target = i == 0 ? hand1 : hand2;
				target.CardInfos.Add(infos[i]);
				if (i < cards.Count) target.Cards.Add(cards[i]);
			}
		}, null, false);
		int[] hands = HandIds(_Player);
		if (_Cards != null && _Cards.Length > 0)
			Deal(_Player.PlaceIndex, _Hand1, hands, _Cards[0], _OnFinishHand1, false);
		else if (_OnFinishHand1 != null) QueueCardStep(null, _OnFinishHand1, true);
		if (_Cards != null && _Cards.Length > 1)
			Deal(_Player.PlaceIndex, _Hand2, hands, _Cards[1], _OnFinishHand2, false);
		else if (_OnFinishHand2 != null) QueueCardStep(null, _OnFinishHand2, true);
	}

	/// <summary>Takes all cards back and clears the hands' scores, then calls _OnFinish.</summary>
	public virtual void Reset(Action _OnFinish = null)
	{
		QueueCardStep(() =>
		{
			List<Card> all = GetAllCards();
			m_DeckCards.AddRange(all);
			foreach (Place place in m_Places.Values)
				foreach (Hand hand in place.Hands.Values)
				{
					hand.Cards.Clear();
					hand.CardInfos.Clear();
					hand.HandStatus.SetState(BlackjackHandState.NONE, hand, true, false, -1d, 0, false);
				}
			m_DealerHand.Cards.Clear();
			m_DealerHand.CardInfos.Clear();
			m_DealerHand.HandStatus.SetState(BlackjackHandState.NONE, m_DealerHand, true, false, -1d, 0, false);
			UtilizeCards(all);
			m_DeckCards.Clear();
		}, _OnFinish, false);
	}

	#endregion

	#region Dealer poses (no art: the pose is only a step in the queue)

	public virtual void PointHand(HandDescriptor _Hand, bool _Splited, bool _Instant) { }

	public virtual void WaitForDecision() { }

	public virtual void IdleHand(HandDescriptor _Hand) { }

	public virtual void PrepareToDeal() { }

	#endregion

	#region Scores

	/// <summary>
	/// Shows each hand's status (points, result) as a text under the table UI's hand info root,
	/// one per hand: "dealer", "place 0 hand 1" ... (art is blank, so the text is the status).
	/// </summary>
	private void LateUpdate()
	{
		if (m_BJ == null || m_BJ.Miscellaneous.IsNULL() || m_BJ.Miscellaneous.HandInfoRoot.IsNULL())
			return;
		foreach (Place place in m_Places.Values)
			foreach (Hand hand in place.Hands.Values)
			{
				string id = hand.HandDesc.ToString();
				Transform found = m_BJ.Miscellaneous.HandInfoRoot.transform.FindChild(id);
				UIText label = found != null ? found.GetComponent<UIText>() : null;
				if (label == null)
				{
					Rect rect = new Rect(hand.HandDesc.IsDealer ? 590f : 240f + 350f * place.PlaceIndex + 100f * hand.HandDesc.HandIndex, hand.HandDesc.IsDealer ? 150f : 420f, 100f, 24f);
					label = UIText.Create(m_BJ.Miscellaneous.HandInfoRoot, id, rect, string.Empty, UIRender.GetStyle("blackjack_stackvalue_flag_hd"));
				}
				if (label.Text != hand.HandStatus.Text)
					label.Text = hand.HandStatus.Text;
			}
	}

	/// <summary>
	/// Sets the score state shown for a hand (the dealer's when _Player is null): _Payout the
	/// label amount (negative for none), _UpdateScores recounts the points from the cards,
	/// _Blink draws attention, _Visible shows the score.
	/// </summary>
	public void SetPoints(PlayerBlackjack _Player, int _Hand, BlackjackHandState _State, bool _Instant, double _Payout = -1d, bool _UpdateScores = false, bool _Blink = false, bool _Visible = false)
	{
		Hand hand = _Player == null ? m_DealerHand : GetHand(_Player, _Hand);
		if (hand == null) return;
		hand.HandStatus.SetState(_State, hand, _Instant, _Blink, _Payout, -1, _Visible);
		if (_UpdateScores) hand.HandStatus.UpdateScores(_Instant, _Visible);
	}

	/// <summary>_Enable true: also shows the scores of _Hands (all when null); false: shows only those of _Hands (all when null).</summary>
	public void EnableScoresVisibilityForHands(List<HandDescriptor> _Hands, bool _Enable)
	{
		foreach (Hand hand in AllHands())
		{
			bool listed = _Hands == null;
			if (_Hands != null)
				foreach (HandDescriptor desc in _Hands)
					if (desc != null && desc.Same(hand.HandDesc)) { listed = true; break; }
			if (_Enable)
				hand.HandStatus.SetVisibility(listed || hand.HandStatus.Visible, false);
			else
				hand.HandStatus.SetVisibility(listed, false);
		}
	}

	#endregion

	#region Chips

	/// <summary>Puts the bet _Bet on the hand (sets the stack to that amount).</summary>
	public virtual void Stack(PlayerBlackjack _Player, double _Bet, Action _OnStart, Action _OnFinish, bool _Instant, int _Hand)
	{
		Hand hand = GetHand(_Player, _Hand);
		QueueChipStep(hand, _OnStart, () =>
		{
			hand.Amount = _Bet;
			hand.TargetChips = BreakDown(_Bet);
			SetStack(hand.Chips[0], hand.TargetChips, _Player, StackPosition(_Player, hand, false));
		}, _OnFinish, _Instant);
	}

	/// <summary>Places the insurance _Amount beside the hand.</summary>
	public void Insurance(PlayerBlackjack _Player, double _Amount, Action _OnStart, Action _OnFinish, bool _Instant, int _Hand)
	{
		Hand hand = GetHand(_Player, _Hand);
		QueueChipStep(hand, _OnStart, () =>
		{
			hand.TargetInsurance = _Amount;
			SetStack(hand.Insurance[0], BreakDown(_Amount), _Player, StackPosition(_Player, hand, true));
		}, _OnFinish, _Instant);
	}

	/// <summary>Doubles the stake: the hand's stake becomes _Amount.</summary>
	public void Doubledown(PlayerBlackjack _Player, double _Amount, Action _OnStart, Action _OnFinish, bool _Instant, int _Hand)
	{
		Hand hand = GetHand(_Player, _Hand);
		QueueChipStep(hand, _OnStart, () =>
		{
			hand.Amount = _Amount;
			hand.TargetChips = BreakDown(_Amount);
			SetStack(hand.Chips[0], hand.TargetChips, _Player, StackPosition(_Player, hand, false));
		}, _OnFinish, _Instant);
	}

	/// <summary>Splits the stake: both hands carry _Bet.</summary>
	public virtual void SplitChips(PlayerBlackjack _Player, double _Bet, int _HandSeed, int _Hand1, int _Hand2, Action _OnStart, Action _OnFinish)
	{
		Hand seed = GetHand(_Player, _HandSeed);
		Hand hand1 = GetHand(_Player, _Hand1);
		Hand hand2 = GetHand(_Player, _Hand2);
		QueueChipStep(seed, _OnStart, () =>
		{
			TransferChips(_Player, _HandSeed, _Hand1);
			hand1.Amount = _Bet;
			hand2.Amount = _Bet;
			hand1.TargetChips = BreakDown(_Bet);
			hand2.TargetChips = BreakDown(_Bet);
			hand2.TargetInsurance = hand1.TargetInsurance;
			SetStack(hand1.Chips[0], hand1.TargetChips, _Player, StackPosition(_Player, hand1, false));
			SetStack(hand2.Chips[0], hand2.TargetChips, _Player, StackPosition(_Player, hand2, false));
		}, _OnFinish, false);
	}

	/// <summary>Pays the hand: _WinAmount 0 loses the stake to the bank, more pays it out.</summary>
	public virtual void Payout(PlayerBlackjack _Player, double _WinAmount, int _Hand, Action _OnStart, Action _OnFinish, Action _OnCollectWin, bool _Instant)
	{
		Hand hand = GetHand(_Player, _Hand);
		QueueChipStep(hand, _OnStart, () =>
		{
			if (_WinAmount <= 0) m_Bank += hand.Amount;
			else m_Bank -= _WinAmount - hand.Amount;
			hand.Amount = 0;
			hand.TargetChips.Clear();
			foreach (List<Chip> stack in hand.Chips) UtilizeChips(stack);
			if (_WinAmount > 0 && _OnCollectWin != null) _OnCollectWin();
		}, _OnFinish, _Instant);
	}

	/// <summary>Pays or takes the insurance of the hand: _Amount 0 loses it.</summary>
	public virtual void PayoutInsurance(PlayerBlackjack _Player, double _Amount, Action _OnStart, Action _OnFinish, Action _OnCollectWin, bool _Instant, int _Hand)
	{
		Hand hand = GetHand(_Player, _Hand);
		QueueChipStep(hand, _OnStart, () =>
		{
			if (_Amount <= 0) m_Bank += hand.TargetInsurance;
			else m_Bank -= _Amount - hand.TargetInsurance;
			hand.TargetInsurance = 0;
			foreach (List<Chip> stack in hand.Insurance) UtilizeChips(stack);
			if (_Amount > 0 && _OnCollectWin != null) _OnCollectWin();
		}, _OnFinish, _Instant);
	}

	/// <summary>Gathers the lost chips to the dealer's tray.</summary>
	public virtual void ClearBank(bool _Instant)
	{
		DealerChipsActionPool.Add(new StepAction(() => m_Bank = 0, null, STEP_TIME, _Instant));
	}

	/// <summary>The chip step that builds a bet of _Amount; the base has no chip art, so it only waits one step.</summary>
	public virtual BlackjackAction CreateBetChipAnimation(PlayerBlackjack _Player, IChipInfoProvider _ChipInfo, ChipStoreBlackjack _ChipStore, double _Amount, IChipTray _ChipTray, IChipFrom _ChipSource, Vector3 _To, List<Chip> _Chips, bool _Instant, List<ChipType> _SpecificTypes, Action _OnStart, Action _OnStageChips, Action _OnFinish)
	{
		return new StepAction(() =>
		{
			if (_OnStart != null) _OnStart();
			if (_OnStageChips != null) _OnStageChips();
		}, _OnFinish, STEP_TIME, _Instant);
	}

	/// <summary>Rebuilds a hand's bet stack to _Bet.</summary>
	protected virtual void UpdateBetStack(Hand _HandOne, List<Chip> _Chips, List<ChipType> _TargetChips, PlayerBlackjack _Player, double _Bet, Action _OnStart, Action _OnFinish, bool _Instant, Vector3 _TargetPos, IChipFrom _ChipBetSource)
	{
		QueueChipStep(_HandOne, _OnStart, () =>
		{
			_HandOne.Amount = _Bet;
			_HandOne.TargetChips = _TargetChips ?? BreakDown(_Bet);
			SetStack(_Chips ?? _HandOne.Chips[0], _HandOne.TargetChips, _Player, _TargetPos);
		}, _OnFinish, _Instant);
	}

	/// <summary>Moves the chips of hand _From to hand _To.</summary>
	protected void TransferChips(PlayerBlackjack _Player, int _From, int _To)
	{
		Hand from = GetHand(_Player, _From);
		Hand to = GetHand(_Player, _To);
		if (from == to) return;
		for (int i = 0; i < from.Chips.Count; i++)
		{
			while (to.Chips.Count <= i) to.Chips.Add(new List<Chip>());
			to.Chips[i].AddRange(from.Chips[i]);
			from.Chips[i].Clear();
		}
		to.Amount = from.Amount;
		to.TargetChips = new List<ChipType>(from.TargetChips);
		to.TargetInsurance = from.TargetInsurance;
		from.Amount = 0;
	}

	/// <summary>The top chip of the hand's bet, or null.</summary>
	public Chip GetTopChip(PlayerBlackjack _Player, int _Hand)
	{
		Hand hand = GetHand(_Player, _Hand);
		for (int i = hand.Chips.Count - 1; i >= 0; i--)
			if (hand.Chips[i].Count > 0) return hand.Chips[i][hand.Chips[i].Count - 1];
		return null;
	}

	/// <summary>The top chip of the hand's insurance, or null.</summary>
	public Chip GetTopChipInsurance(PlayerBlackjack _Player, int _Hand)
	{
		Hand hand = GetHand(_Player, _Hand);
		for (int i = hand.Insurance.Count - 1; i >= 0; i--)
			if (hand.Insurance[i].Count > 0) return hand.Insurance[i][hand.Insurance[i].Count - 1];
		return null;
	}

	/// <summary>Where the top of the seat's bet is (its bet place when no chip shows).</summary>
	public Vector3 GetChipTopPos(PlayerBlackjack _Player)
	{
		Chip top = GetTopChip(_Player, _Player.HandId);
		if (top != null) return top.transform.position;
		if (m_BJ != null && m_BJ.TableSetup != null && m_BJ.TableSetup.PlayerPlaces != null && _Player.PlaceIndex >= 0 && _Player.PlaceIndex < m_BJ.TableSetup.PlayerPlaces.Count)
		{
			Transform bet = m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].BetPlace;
			if (bet != null) return bet.position;
		}
		return transform.position;
	}

	/// <summary>Replaces the chips of _Stack with chips of _Types for _Owner, stacked up from _Base.</summary>
	protected void SetStack(List<Chip> _Stack, List<ChipType> _Types, PlayerBlackjack _Owner, Vector3 _Base)
	{
		if (_Stack == null)
			return;
		UtilizeChips(_Stack);
		if (m_ChipStore == null || _Types == null)
			return;
		for (int i = 0; i < _Types.Count; i++)
		{
			Chip chip = m_ChipStore.CreateChip(_Owner, _Types[i], false);
			if (chip == null)
				continue;
			chip.transform.position = _Base + new Vector3(0f, 0.004f * i, 0f);
			_Stack.Add(chip);
		}
	}

	/// <summary>Gives the chips of _Stack back to the store and empties it.</summary>
	protected void UtilizeChips(List<Chip> _Stack)
	{
		if (_Stack == null)
			return;
		foreach (Chip chip in new List<Chip>(_Stack))
			if (chip != null && m_ChipStore != null)
				m_ChipStore.UtilizeChip(chip);
		_Stack.Clear();
	}

	/// <summary>Where the hand's bet (or insurance) stack stands on the table.</summary>
	protected Vector3 StackPosition(PlayerBlackjack _Player, Hand _Hand, bool _Insurance)
	{
		if (m_BJ != null && m_BJ.TableSetup != null && m_BJ.TableSetup.PlayerPlaces != null && _Player != null
			&& _Player.PlaceIndex >= 0 && _Player.PlaceIndex < m_BJ.TableSetup.PlayerPlaces.Count)
		{
			BlackjackTableSetup.PlayerPlaceConfig place = m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex];
			if (_Insurance && place.Insurance != null)
				return place.Insurance.position;
			BlackjackTableSetup.HandPlaceConfig config = place.GetHand(_Hand.Id, _Hand.HandDesc.Hands);
			if (config != null && config.StackPlaces.Count > 0 && config.StackPlaces[0] != null)
				return config.StackPlaces[0].position;
		}
		return _Hand.CardRoot != null ? _Hand.CardRoot.position : transform.position;
	}

	/// <summary>The chips (largest first) that make _Amount.</summary>
	protected List<ChipType> BreakDown(double _Amount)
	{
		List<ChipType> chips = new List<ChipType>();
		if (m_BJ == null || _Amount <= 0) return chips;
		try
		{
			chips = ChipMath.ChangeChips(m_BJ, (long)Math.Round(_Amount), true, MaxChipsNumForBet);
		}
		catch (Exception)
		{
			chips = new List<ChipType>();
		}
		return chips ?? new List<ChipType>();
	}

	#endregion

	#region Hands

	/// <summary>The seat of _Player, or null.</summary>
	protected Place GetPlace(PlayerBlackjack _Player)
	{
		if (_Player == null) return null;
		return GetPlace(_Player.PlaceIndex);
	}

	private Place GetPlace(int _Index)
	{
		Place place;
		return m_Places.TryGetValue(_Index, out place) ? place : null;
	}

	/// <summary>The hand _Hand of _Player, made when new.</summary>
	protected Hand GetHand(PlayerBlackjack _Player, int _Hand)
	{
		if (_Player == null) return m_DealerHand;
		return GetHand(_Player.PlaceIndex, _Hand, HandIds(_Player));
	}

	/// <summary>The hand _Hand of seat _PlaceIndex (the dealer's for a negative place), made when new.</summary>
	protected Hand GetHand(int _PlaceIndex, int _Hand, int[] _Hands)
	{
		if (_PlaceIndex < 0 || _PlaceIndex == DEALER_PLACE) return m_DealerHand;
		Place place = GetPlace(_PlaceIndex);
		if (place == null)
		{
			Print.LogError("BlackjackBaseDealerAnimator: no place " + _PlaceIndex);
			return m_DealerHand;
		}
		Hand found;
		if (place.Hands.TryGetValue(_Hand, out found))
		{
			found.HandDesc = new HandDescriptor(_PlaceIndex, _Hand, _Hands);
			return found;
		}
		HandDescriptor desc = new HandDescriptor(_PlaceIndex, _Hand, _Hands);
		Transform root = transform;
		if (m_BJ != null && m_BJ.TableSetup != null && m_BJ.TableSetup.PlayerPlaces != null && _PlaceIndex < m_BJ.TableSetup.PlayerPlaces.Count)
		{
			BlackjackTableSetup.HandPlaceConfig config = m_BJ.TableSetup.PlayerPlaces[_PlaceIndex].GetHand(_Hand, _Hands ?? new int[] { _Hand });
			if (config != null && config.CardPlace != null) root = config.CardPlace;
		}
		Hand hand = new Hand(desc, gameObject.AddComponent<BlackjackActionsPool>(), root);
		place.Hands[_Hand] = hand;
		return hand;
	}

	/// <summary>The hand _Desc names, or null.</summary>
	protected Hand GetHand(HandDescriptor _Desc)
	{
		if (_Desc == null) return null;
		if (_Desc.IsDealer) return m_DealerHand;
		return GetHand(_Desc.Place, _Desc.HandId, _Desc.Hands);
	}

	/// <summary>Every hand: the seats' and the dealer's.</summary>
	protected List<Hand> AllHands()
	{
		List<Hand> all = new List<Hand>();
		foreach (Place place in m_Places.Values) all.AddRange(place.Hands.Values);
		return all;
	}

	/// <summary>Forgets a hand's cards and chips.</summary>
	protected void ResetHand(Hand _Hand)
	{
		if (_Hand == null) return;
		UtilizeCards(_Hand.Cards);
		foreach (List<Chip> stack in _Hand.Chips) UtilizeChips(stack);
		foreach (List<Chip> stack in _Hand.Insurance) UtilizeChips(stack);
		_Hand.Reset();
	}

	/// <summary>Forgets the seat's insurance.</summary>
	protected void ResetInsurance(Place _Place)
	{
		if (_Place == null) return;
		foreach (Hand hand in _Place.Hands.Values)
		{
			hand.TargetInsurance = 0;
			foreach (List<Chip> stack in hand.Insurance) UtilizeChips(stack);
		}
	}

	private int[] HandIds(PlayerBlackjack _Player)
	{
		if (_Player == null || _Player.BjInfo == null || _Player.BjInfo.Hands == null || _Player.BjInfo.Hands.Length == 0)
			return new int[] { _Player != null ? _Player.HandId : 0 };
		return BlackjackHandInfo.GetIds(_Player.BjInfo.Hands);
	}

	#endregion

	#region Helpers

	/// <summary>Blackjack points of a card value: ace 1, faces 10.</summary>
	public static int CardPoints(CardValue _Value)
	{
		switch (_Value)
		{
			case CardValue.Ace:
			case CardValue.One: return 1;
			case CardValue.Jack:
			case CardValue.Queen:
			case CardValue.King: return 10;
		}
		int v = (int)_Value;
		return v >= 2 && v <= 10 ? v : 10;
	}

	private void PutCard(Hand _Hand, CardInfo _Info)
	{
		_Hand.CardInfos.Add(_Info);
		Card card = FetchCard(_Info);
		if (card != null)
		{
			card.PlacedHand = _Hand.HandDesc;
			card.PlaceIndexInHand = _Hand.Cards.Count;
			card.ViewInHand = _Info != null;
			if (_Hand.CardRoot != null)
			{
				card.transform.parent = _Hand.CardRoot;
				Matrix4x4 m = _Hand.RoundInterpolateMethod(_Hand.Cards.Count, _Hand.Cards.Count + 1);
				card.transform.position = m.MultiplyPoint(Vector3.zero);
			}
			_Hand.Cards.Add(card);
		}
	}

	private void SetCardInfo(Hand _Hand, int _Index, CardInfo _Info)
	{
		_Hand.CardInfos[_Index] = _Info;
		if (_Index < _Hand.Cards.Count && _Hand.Cards[_Index] != null)
		{
			_Hand.Cards[_Index].Info = _Info;
			_Hand.Cards[_Index].ViewInHand = _Info != null;
		}
	}

	private void UtilizeCards(List<Card> _Cards)
	{
		if (m_CardStore == null) return;
		foreach (Card card in new List<Card>(_Cards))
			if (card != null) m_CardStore.UtilizeCard(card);
	}

	#endregion
}
