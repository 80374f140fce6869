/*
 * Drives the table-side view of one blackjack seat. It turns server events and snapshots into
 * queued dealer animations, seat money updates and the player's action prompts. Initialize copies
 * the player record, registers the seat with the GUI and the dealer animator, subscribes to the
 * hit, stand, double, split, insure and decision events, and rebuilds the seat for whatever round
 * is under way. Most work is queued through DealerAnimator.DealerWait, and each queued callback
 * first checks InGame, so a player who leaves mid-animation is skipped. Unitialize undoes the
 * registration and subscriptions. CheckPayout and CheckInsurance animate results and credit Money,
 * tracking in-flight payouts through PayoutInProgress and PayoutRequested.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public abstract class PlayerBlackjack : PlayerBase
{
  /// <summary>
  /// Debounce delay in seconds that UpdateStackValue waits before ShowStackValueInvoke draws the
  /// stack.
  /// </summary>
  private const float SHOW_STACK_VALUE_BREAK_TIME = 2f;
  
  protected Blackjack m_Table        = null;
  protected BlackjackPlayerInfo m_Info  = null;
  /// <summary>
  /// Seat balance shown locally. Initialize and Reset load it from the record's DAmount, and the
  /// payout, double, split and insure paths then adjust it.
  /// </summary>
  double m_Money        = 0;
  
  /// <summary>
  /// Number of the hand that currently holds the actions, as set by SetActions. The insure handler
  /// and Unitialize also use it to address a hand.
  /// </summary>
  public int m_HandID           = 0;
  
  protected BlackjackPlayerAction m_Actions = BlackjackPlayerAction.None;
  /// <summary>
  /// Deal id saved by the last SetActions call that carried actions. The handlers pass it back when
  /// they clear actions.
  /// </summary>
  protected long m_DealID         = 0;
  
  public override PlayerInfo Info
  {
    get { return m_Info; }
  }

  public BlackjackPlayerInfo BjInfo
  {
    get { return m_Info; }
  }
  public override double Money
  {
    get{return m_Money;}
    set
    {
      m_Money = value;
    }
  }
  
  public override double LastWin { get; set; }

  public override int PlaceIndex 
  { 
    get { return m_Info.Place; } 
    set { m_Info.Place = value; }
  }
  
  public override bool Leave { get; set; }
  
  public override Gift Gift { get; set; }
  
  public Table Table { get { return m_Table; } }
  public int HandId { get { return m_HandID; } }
  
  /// <summary>
  /// Seconds of the active decision timer. EnableHandAction sets it and DisableHandAction sets it
  /// back to 0.
  /// </summary>
  public float Countdown { get; private set; }

  public GUIChatView ChatView { get; private set; }


  public BlackjackPlayerAction Actions { get { return m_Actions; } }

  public bool PayoutInProgress { get; set; }
  int m_PayoutRequest = 0;
  /// <summary>
  /// Count of payouts started by CheckPayout and not yet cleaned up. Each started payout adds one,
  /// its cleanup subtracts one, and HardReset and Reset set it back to 0.
  /// </summary>
  public int PayoutRequested { get { return m_PayoutRequest; } private set { m_PayoutRequest = value; } }

  [Obsolete("User m_Info.Hands instead.")]
  public BlackjackHandInfo[] Hands { get { return m_Info.Hands; } }
  
  /// <summary>
  /// When a subclass returns true, a profitable payout brings up the seat with ShowPlace(true) and
  /// later hides it again.
  /// </summary>
  public virtual bool ZoomOnPayout { get { return false; } }

  public virtual bool MuteAchiviementsOnDeal { get { return false; } }

  /// <summary>
  /// Clears the payout bookkeeping and fades out any winner effect, without waiting for queued
  /// payout callbacks to finish.
  /// </summary>
  public void HardReset()
  {
    GUIPlayerViewPortraitBlackjack gamePlayerView = 
      m_Table.GUIPlayersAnim.GetPlayerView(PlaceIndex);

    if(gamePlayerView.IsNotNULL())
      gamePlayerView.EndWinnerEffectWithFade();

    PayoutInProgress = false;
    PayoutRequested = 0;
  }

	//! Returns False if the hand has no payout and True if a payout has been started.
  public bool CheckPayout(BlackjackHandInfo _Hand, bool _Instant, System.Action _OnFinish = null)
  {
    // A negative Payout means the hand has no result yet, so nothing is queued and false is
    // returned. A Payout of 0 still runs the lose or bust animation.
    if(_Hand.Payout < 0d) return false;
    PayoutRequested++;

    int handNum = _Hand.Number;

    var state = BlackjackHandState.NONE;
    var won = _Hand.Payout > 0d;
    // Profit means more came back than was staked. With Amount 10, a Payout of 20 is won and a
    // profit, a Payout of 10 is won but not a profit (a push), and a Payout of 0 is neither.
    var gotProfit = _Hand.Payout > _Hand.Amount;

    // Handed to DealerAnimator.Payout to credit the seat. The money-changed popup appears only
    // when there is a profit.
    Action updateMoney = () => {
      if(this.InGame() == false) return;

      Money += _Hand.Payout;

      if(gotProfit)
      {
        GUIPlayerViewPortraitBlackjack playerView = 
          m_Table.GUIPlayersAnim.GetPlayerView(PlaceIndex);

        if(playerView.IsNotNULL())
          playerView.ShowMoneyChanged(_Hand.Payout);
      }
    };

    // Two nested DealerWait calls order the work: first position the camera and dealer, then run
    // the payout animation after anything already queued.
    m_Table.DealerAnimator.DealerWait(() => {
      if(this.InGame() == false) return;

      if(gotProfit && ZoomOnPayout)
        m_Table.ShowPlace(true);
      else
        m_Table.ShowPlace(false);

      var handIds = BlackjackHandInfo.GetIds(BjInfo.Hands);
        var placeIdx = BjInfo.Place;
        // A busted hand that is not shown instantly gets the dealer's idle-on-hand pose. Otherwise
        // the dealer returns to waiting for a decision.
        bool handIdle = _Hand.HandState == BlackjackHandState.BUST && !_Instant;

        if (handIdle)
          m_Table.DealerAnimator.IdleHand(new BlackjackBaseDealerAnimator.HandDescriptor(PlaceIndex, _Hand.Number, BlackjackHandInfo.GetIds(BjInfo.Hands)));
        else
          m_Table.DealerAnimator.WaitForDecision();

      m_Table.DealerAnimator.DealerWait(() => {
        if(this.InGame() == false)
        {
          if(ZoomOnPayout) m_Table.ShowPlace(false);
          // The player left before the payout ran. The idle pose is undone, the zoom is closed and
          // _OnFinish still fires so the caller's chain keeps moving.
          if (handIdle) m_Table.DealerAnimator.WaitForDecision();
          if(_OnFinish != null) _OnFinish();
          return;
        }

        // The first callback marks the payout as started and sets the result label. The second one
        // cleans up. updateMoney and _Instant are forwarded to the animator.
        m_Table.DealerAnimator.Payout(this, _Hand.Payout, _Hand.Number, () => {
          if(this.InGame() == false) return;

          // Start payout.
          PayoutInProgress = true;

          if(won)
          {
            if(gotProfit)
            {
              // Sound.
              PlayWinSound();

              // Effects.
              GUIPlayerViewPortraitBlackjack playerView = 
                m_Table.GUIPlayersAnim.GetPlayerView(PlaceIndex);
  
              if(playerView.IsNotNULL())
                playerView.EnableWinnerEffect(null, float.MaxValue);
            }

            // Stack value.
            if(_Hand.HandState == BlackjackHandState.BJ ||
              _Hand.HandState == BlackjackHandState.BJ_ROYAL ||
              _Hand.HandState == BlackjackHandState.SEVENS)
            {
              // A natural hand that pays back exactly its stake shows 0 as the payout value. For
              // example, Amount 10 and Payout 10 show 0, while Payout 25 shows 25.
              var ppayout = Mathf.Approximately(0f, (float)(_Hand.Amount - _Hand.Payout)) ? 0d : _Hand.Payout;

              state = _Hand.HandState;

              m_Table.DealerAnimator.SetPoints(this, _Hand.Number, _Hand.HandState, true, ppayout);
            }
            else
            {
              // A winning hand whose payout equals its stake is labelled DRAW, and any other
              // winning hand is labelled WIN. For example, Amount 10 with Payout 10 is DRAW, and
              // with Payout 20 it is WIN.
              state = 
                Mathf.Approximately(0f, (float)(_Hand.Amount - _Hand.Payout)) ? 
                  BlackjackHandState.DRAW : BlackjackHandState.WIN;                         
              m_Table.DealerAnimator.SetPoints(this, _Hand.Number, state, true, _Hand.Payout);
            }
          }
          else if(_Hand.HandState == BlackjackHandState.BUST)
          {
            state = BlackjackHandState.BUST;
            m_Table.DealerAnimator.SetPoints(this, _Hand.Number, BlackjackHandState.BUST, true, 0d);
          }
          else
          {
            state = BlackjackHandState.LOSE;
            m_Table.DealerAnimator.SetPoints(this, _Hand.Number, BlackjackHandState.LOSE, true, 0d);
          }
        },
        () => {
          // Shared cleanup: it idles the hand instantly after 0.5, clears the in-progress flag,
          // lowers the request count, closes the zoom and calls _OnFinish.
          Action clean = () => {
            bool instant = true;

            m_Table.DealerAnimator.Idle(_Hand.Number, 0.5f, instant, () => {
              if(this.InGame())
              {
                // Reset payout indicator.
                PayoutInProgress = false;
                PayoutRequested--;
              }

              if(ZoomOnPayout) m_Table.ShowPlace(false);
              if(_OnFinish != null) _OnFinish();
            });
          };

          // For a bust, cleanup waits until the dealer has taken the busted cards, so clean is
          // passed to GrabBustedCard. For other results clean runs at once below.
          if(state == BlackjackHandState.BUST)
          {
            m_Table.DealerAnimator.GrabBustedCard(placeIdx, _Hand.Number, handIds, _Instant, clean);
          }

          if(this.InGame())
          {
            // A busted hand's label is cleared to NONE, while other hands keep their final state
            // label.
            if(state == BlackjackHandState.BUST)
              m_Table.DealerAnimator.SetPoints(this, handNum, BlackjackHandState.NONE, true);
            else
            {
              clean();
              m_Table.DealerAnimator.SetPoints(this, handNum, state, true);
            }

            if(gotProfit)
            {
              GUIPlayerViewPortraitBlackjack playerView = 
                m_Table.GUIPlayersAnim.GetPlayerView(PlaceIndex);
              
              // The winner effect turned on at payout start fades out here once the payout ends.
              if(_Hand.Payout > 0d && playerView.IsNotNULL())
                playerView.EndWinnerEffectWithFade();
            }
          }
          else
          {
            if(ZoomOnPayout) m_Table.ShowPlace(false);
            if(_OnFinish != null) _OnFinish();
          }
        }, 
        updateMoney, _Instant);
      });
    });

    // Payout has been started. 
    return true;
  }

  public void CheckInsurance(BlackjackHandInfo _Hand, 
                Action _OnFinish = null)
  {
    // A negative insurance stake or insurance payout means there is nothing to settle, so the
    // method returns without calling _OnFinish.
    if(_Hand.InsurancePayout < 0d || _Hand.Insurance < 0d) return;

    bool gotProfit = _Hand.InsurancePayout > 0d;
    // The payout is captured once, so updateMoney and the popup use the same value even if the
    // hand record changes later.
    double payoutValue = _Hand.InsurancePayout;
    
    Action updateMoney = () => {
      if(this.InGame())
      {
        Money += payoutValue;

        if(gotProfit)
        {
          GUIPlayerViewPortraitBlackjack playerView = 
            m_Table.GUIPlayersAnim.GetPlayerView(PlaceIndex);

          if(playerView.IsNotNULL())
            playerView.ShowMoneyChanged(payoutValue);
        }
      }
    };

    // The winner effect is enabled with -1 here, unlike the float.MaxValue used by CheckPayout.
    // The end callback always hides the seat zoom and always calls _OnFinish, even if the player
    // has left.
    m_Table.DealerAnimator.PayoutInsurance(this, payoutValue, () => {
        if(this.InGame())
        {
          if(gotProfit)
          {
            if(ZoomOnPayout) m_Table.ShowPlace(true);

            GUIPlayerViewPortraitBlackjack playerView = 
              m_Table.GUIPlayersAnim.GetPlayerView(PlaceIndex);

            if(playerView.IsNotNULL())
              playerView.EnableWinnerEffect(null, -1f);
          }

          // Start payout.
          PayoutInProgress = true;
        }
    }, () => {
      m_Table.ShowPlace(false);

      if(this.InGame())
      {
        if(gotProfit)
        {
          // Effects.
          GUIPlayerViewPortraitBlackjack playerView = 
            m_Table.GUIPlayersAnim.GetPlayerView(PlaceIndex);

          if(playerView.IsNotNULL())
            playerView.EndWinnerEffectWithFade();
        }

        PayoutInProgress = false;
      }
      if(_OnFinish != null) _OnFinish();
    }, 
      updateMoney, false, _Hand.Number
    );
  }
  
  /// <summary>
  /// Linear search by hand Number rather than by array index. It returns null when no hand has that
  /// number.
  /// </summary>
  public BlackjackHandInfo GetHand(int _Number) 
  {
    for (int i = 0; i < m_Info.Hands.Length; i++)
    {
      if (m_Info.Hands[i].Number == _Number)
        return m_Info.Hands[i];
    }
    return null;
  }
  
  /// <summary>
  /// Sums the stakes of all hands. With no hands it returns 0, which ShowStackValueInvoke treats as
  /// having no bet.
  /// </summary>
  public double GetTotalBetForAllHands()
  {
    double totalBet = 0;
    foreach (var hand in m_Info.Hands) {
      totalBet += hand.Amount;
    }
    return totalBet;
  }
  
  public override void Initialize(Table _Table, PlayerInfo _Info, bool _Created)
  {
    base.Initialize(_Table, _Info, _Created);
    
    Print.Log("Create player: " + this.GetType().ToString());

    // _Info and _Table must really be BlackjackPlayerInfo and Blackjack. The as casts would give
    // null, and the lines below would then throw.
    m_Info = _Info as BlackjackPlayerInfo;
    m_Table = _Table as Blackjack;

    Gift = m_Info.Gift;
    m_Money = m_Info.DAmount;

    Leave = false;

		// The seat is registered with the GUI and the dealer animator before any event can arrive,
		// because every handler looks up the player view and queues dealer animation.
		m_Table.GUIPlayersAnim.RegisterPlayer(this);

    // Register with dealer animator.
    m_Table.DealerAnimator.RegisterPlayer(this);
    
    // Events.
    EventSink.BlackjackPlayerInsure += new BlackjackPlayerInsureEventHandler(EventSink_PlayerInsure);
    // These subscriptions are matched by StopListening. Removing a newly built delegate with the
    // same target and method detaches the handler added here.
    EventSink.BlackjackPlayerHit += new BlackjackPlayerHitEventHandler(EventSink_PlayerHit);
    EventSink.BlackjackPlayerStand += new BlackjackPlayerStandEventHandler(EventSink_PlayerStand);
    EventSink.BlackjackPlayerDouble += new BlackjackPlayerDoubleEventHandler(EventSink_PlayerDouble);
    EventSink.BlackjackPlayerSplit += new BlackjackPlayerSplitEventHandler(EventSink_PlayerSplit);
    EventSink.BlackjackPlayerDecision += new BlackjackPlayerDecisionEventHandler(EventSink_PlayerDecision);

    // Reset all controls.
    if ((m_Table.Session.Table as BlackjackTableInfo).Round == BlackjackTableInfo.RoundType.Bets)
      SetConfirm(m_Info.Confirmed);
    else
      SetConfirm(false);
    
    ChatView = GUIPlayerChatView.Instantiate(m_Table.UIRootForPlayerChat, m_Table, this);
    
    // Check hands, if player registered in the game when cards already showed.
    var table = m_Table.Session.Table as BlackjackTableInfo;

    foreach (BlackjackHandInfo hand in m_Info.Hands) 
    {
      // While the table is already paying out in the Result round, the hand's saved actions are
      // not restored, so no prompt or timer starts mid-payout.
      bool payoutInProgress = (m_Table.Session.Table as BlackjackTableInfo).Round == BlackjackTableInfo.RoundType.Result && m_Table.PayoutInProgrerss;
      if (!payoutInProgress)
        SetActions(table.DealID, hand.Number, hand.Actions, table.Timeout, table.Countdown);
      
      // Each branch redraws the hand instantly for the current round. Betting shows only the
      // chips, and later rounds add the cards, points and, where a result exists, an instant
      // payout.
      if ((m_Table.Session.Table as BlackjackTableInfo).Round == BlackjackTableInfo.RoundType.Bets) {
        m_Table.DealerAnimator.Stack(this, hand.Amount, null, null, true, hand.Number);
        m_Table.Miscellaneous.ShowStackValue(this, false);
      }
      
      if ((m_Table.Session.Table as BlackjackTableInfo).Round == BlackjackTableInfo.RoundType.Insurance) {
        m_Table.DealerAnimator.Stack(this, hand.Amount, null, null, true, hand.Number);
        m_Table.DealerAnimator.DealDiff(this, hand.Number, hand.Cards, null, true);
        m_Table.DealerAnimator.SetPoints(this, hand.Number, hand.HandState, false);
        
        if (hand.Insurance > 0)
          m_Table.DealerAnimator.Insurance(this, hand.Insurance, null, null, true, m_HandID);
        
        CheckPayout(hand, true);
      }
      
      if ((m_Table.Session.Table as BlackjackTableInfo).Round == BlackjackTableInfo.RoundType.CheckInsurance) {
        m_Table.DealerAnimator.Stack(this, hand.Amount, null, null, true, hand.Number);
        m_Table.DealerAnimator.DealDiff(this, hand.Number, hand.Cards, null, true);
        m_Table.DealerAnimator.SetPoints(this, hand.Number, hand.HandState, false);
        
        CheckPayout(hand, true);
      }
      
      if ((m_Table.Session.Table as BlackjackTableInfo).Round == BlackjackTableInfo.RoundType.Deal || (m_Table.Session.Table as BlackjackTableInfo).Round == BlackjackTableInfo.RoundType.Decisions)
      {
        m_Table.DealerAnimator.Stack(this, hand.Amount, null, null, true, hand.Number);
        
        // A busted hand's cards are not redealt during Deal or Decisions, but its points are still
        // set.
        if(hand.HandState != BlackjackHandState.BUST)
          m_Table.DealerAnimator.DealDiff(this, hand.Number, hand.Cards, null, true);
        
        m_Table.DealerAnimator.SetPoints(this, hand.Number, hand.HandState, false);
        
        CheckPayout(hand, true);
      }
    
    }
  }

  /// <summary>
  /// Detaches every event handler added in Initialize. Unitialize calls it, and subclasses may
  /// override it.
  /// </summary>
  public virtual void StopListening()
  {
    EventSink.BlackjackPlayerInsure -= new BlackjackPlayerInsureEventHandler(EventSink_PlayerInsure);
    EventSink.BlackjackPlayerHit -= new BlackjackPlayerHitEventHandler(EventSink_PlayerHit);
    EventSink.BlackjackPlayerStand -= new BlackjackPlayerStandEventHandler(EventSink_PlayerStand);
    EventSink.BlackjackPlayerDouble -= new BlackjackPlayerDoubleEventHandler(EventSink_PlayerDouble);
    EventSink.BlackjackPlayerSplit -= new BlackjackPlayerSplitEventHandler(EventSink_PlayerSplit);
    EventSink.BlackjackPlayerDecision -= new BlackjackPlayerDecisionEventHandler(EventSink_PlayerDecision); 
  }
  
  /// <summary>
  /// Marks the seat as leaving, clears the action prompt and timer, undoes the registrations made
  /// in Initialize, removes the stack value and points, and cancels any pending debounced stack
  /// display.
  /// </summary>
  public override void Unitialize()
  {
    Leave = true;

    // Remove events.
    StopListening();
    
    SetActions(m_DealID, m_HandID, BlackjackPlayerAction.None);
    
    // Unregister player.
    m_Table.GUIPlayersAnim.UnregisterPlayer(this);

    // Unregister from dealer animator.
    m_Table.DealerAnimator.UnregisterPlayer(this);
    
    // Stack value.
    m_Table.Miscellaneous.RemoveStackValue(this, false);
    
    m_Table.DealerAnimator.SetPoints(this, m_HandID, BlackjackHandState.NONE, true);

    CancelInvoke("ShowStackValueInvoke");
  }
  
  /// <summary>
  /// An empty action set only disables the prompt when it targets the current hand. For example,
  /// clearing hand 2 while m_HandID is 1 does nothing. A non-empty set makes that hand current and
  /// enables its prompt.
  /// </summary>
  public virtual void SetActions(long _DealID, int _HandID, BlackjackPlayerAction _Actions, float _Timeout = 0, float _Countdown = 0)
  {
    if (_Actions == 0) {
      if (m_HandID == _HandID)
        DisableHandAction();
    } else {
      m_DealID = _DealID;
      m_HandID = _HandID;
      m_Actions = _Actions;

      EnableHandAction(_Actions, _Timeout, _Countdown);
    }
  }
  
  /// <summary>
  /// Resyncs the seat from a new record. The money is reloaded and the payout counters are cleared
  /// while the existing m_Info object is kept.
  /// </summary>
  public void Reset(BlackjackPlayerInfo _Info)
  {
    m_Info.CopyFrom(_Info);

    m_Money = _Info.DAmount;

    PayoutInProgress = false;
    PayoutRequested = 0;
    
    m_Table.DealerAnimator.ResetPlace(this);
    m_Table.Miscellaneous.RemoveStackValue(this, false);
    m_Table.DealerAnimator.ResetHandStatus(PlaceIndex);
    
    SetConfirm(false);
  }
  
  public void SetConfirm(bool _Confirm)
  {
    GUIPlayerViewPortraitBlackjack playerView = 
      m_Table.GUIPlayersAnim.GetPlayerView(PlaceIndex);

    if(playerView.IsNotNULL()) playerView.SetConfirm(_Confirm);
  }
  
  public void SetPlayerState(BlackjackPlayerAction _Action)
  {
    GUIPlayerViewPortraitBlackjack playerView = 
      m_Table.GUIPlayersAnim.GetPlayerView(PlaceIndex);
    
    if(playerView.IsNotNULL()) playerView.SetState(_Action);
  }
  
  public void CheckProgressAvailability()
  {
    GUIPlayerViewPortraitBlackjack playerView = 
      m_Table.GUIPlayersAnim.GetPlayerView(PlaceIndex);
    
    // Subclasses decide through ShouldShowProgress whether the view's progress display is muted.
    if(playerView.IsNotNULL()) playerView.MuteProgress = !ShouldShowProgress();
  }

  protected abstract bool ShouldShowProgress();
  
  protected virtual void PlayWinSound()
  {
    // Do nothing.
  }
  
  protected virtual void OnCardActionBegin()
  {
    // Do nothing.
  }
  
  protected virtual void OnCardActionEnd()
  {
    // Do nothing.
  }
  
  /// <summary>
  /// Scores are kept visible for the dealer's hand and this player's current hand. TryShowHand
  /// passes this list to the animator.
  /// </summary>
  protected virtual List<BlackjackBaseDealerAnimator.HandDescriptor> GetVisibleStatusHandList()
  {
      return new List<BlackjackBaseDealerAnimator.HandDescriptor>() {
        m_Table.DealerAnimator.DealerHandDesc(),
        new BlackjackBaseDealerAnimator.HandDescriptor(this.PlaceIndex, this.m_HandID, BlackjackHandInfo.GetIds(this.BjInfo.Hands))
      };
  }
  
  /// <summary>
  /// The hand is pointed at only when a hit, split, double or stand is offered. The seat zoom is
  /// closed at once, and the pointing is queued behind the dealer's pending work.
  /// </summary>
  public virtual void TryShowHand(bool _NewHand, bool _Instant)
  {
    if (HasAction(BlackjackPlayerAction.Hit) || HasAction(BlackjackPlayerAction.Split) || HasAction(BlackjackPlayerAction.Double) || HasAction(BlackjackPlayerAction.Stand))
    {
      m_Table.ShowPlace(false);

      m_Table.DealerAnimator.DealerWait(()=> {
        if(this.InGame() == false) return;

        // The split flag tells the animator that this hand can still be split.
        m_Table.DealerAnimator.PointHand(new BlackjackBaseDealerAnimator.HandDescriptor(this.PlaceIndex, this.m_HandID, GetHandInts(this.BjInfo.Hands)), (m_Actions&BlackjackPlayerAction.Split) != 0, _Instant);
        m_Table.DealerAnimator.EnableScoresVisibilityForHands(GetVisibleStatusHandList(), false);
      });
    }
  }

  /// <summary>
  /// Also cancels the pending InvokeResetAction, so a stale timer cannot clear a later prompt.
  /// </summary>
  protected virtual void DisableHandAction()
  {
    m_Actions = BlackjackPlayerAction.None;
    Countdown = 0f;
    CancelInvoke("InvokeResetAction");

    GUIPlayerViewPortraitBlackjack playerView = 
      m_Table.GUIPlayersAnim.GetPlayerView(PlaceIndex);

    if(playerView.IsNotNULL())
      playerView.StopTimeout();
  }
  
  protected virtual void EnableHandAction(BlackjackPlayerAction _Action, float _Timeout, float _Countdown)
  {    
    // Reset confirm state.
    SetConfirm(false);

    // When a bet is offered, the seat's chips are cleared. Otherwise only the floating stack value
    // is removed.
    if ((_Action & BlackjackPlayerAction.Bet) != 0)
      m_Table.DealerAnimator.ResetPlace(this);
    else
      m_Table.Miscellaneous.RemoveStackValue(this, false);
    
    // Hmm, something already waiting for this player ...
    if (_Countdown > 0 && _Timeout > 0) {
      CancelInvoke("InvokeResetAction");

      GUIPlayerViewPortraitBlackjack playerView = 
        m_Table.GUIPlayersAnim.GetPlayerView(PlaceIndex);

      if(playerView.IsNotNULL())
        playerView.StartTimeout(_Countdown, _Timeout);
      
      Countdown = _Countdown;
      
      Invoke("InvokeResetAction", _Countdown);
    }

    CheckProgressAvailability();
  }
  
  /// <summary>
  /// Invoked by name from EnableHandAction when the decision countdown runs out.
  /// </summary>
  protected virtual void InvokeResetAction()
  {
    // Remove action ...
    if(this.InGame())
      SetActions(m_DealID, m_HandID, BlackjackPlayerAction.None);
  }
  
  protected BlackjackHandInfo GetCurrHand()
  {
    return GetHand(m_HandID);
  }
  
  protected void UpdateStackValue()
  {
    // Unity treats a destroyed component as equal to null, so this stops the method from
    // scheduling on a destroyed seat.
    if (this == null) {
      return;
    }
    
    if (GetCurrHand() != null)
    {
      CancelInvoke("ShowStackValueInvoke");
      // Each call restarts the 2-second delay. Three bets placed within one second show the stack
      // only once, 2 seconds after the last bet.
      Invoke("ShowStackValueInvoke", SHOW_STACK_VALUE_BREAK_TIME);
    }
  }
  
  protected void ShowStackValueInvoke() {
    if (this == null) {
      return;
    }
    
    // The stack value is drawn only during betting, and only when some bet has been placed on any
    // hand.
    if ((m_Table.Session.Table as BlackjackTableInfo).Round != BlackjackTableInfo.RoundType.Bets)
      return;
    
    if (Mathf.Approximately(0f, (float)GetTotalBetForAllHands()))
      return;

    // Show all stacks, when all bets will be done.
    if (GetCurrHand() != null)
      m_Table.DealerAnimator.Stack(this, GetCurrHand().Amount, null, null, false, GetCurrHand().Number);
  }
  
  protected bool HasAction(BlackjackPlayerAction _Action)
  {
    return (m_Actions & _Action) != 0;
  }
  
  void EventSink_PlayerInsure(BlackjackPlayerInsureEventArgs _Args)
  {
    // Every handler ignores events for other tables or other seats.
    if (_Args.TableID != Table.Session.Table.ID || _Args.PlaceID != m_Info.Place)
      return;

    m_Table.DealerAnimator.DealerWait(()=>{
        if(this.InGame() == false) return;

        // The server's balance replaces the local one. The insurance stake goes to the current
        // hand, and the prompt is cleared.
        m_Info.DAmount = _Args.DAmount;

        BlackjackHandInfo hand = GetCurrHand();
        if (hand != null)
          hand.Insurance = _Args.Amount;

        m_Table.DealerAnimator.Insurance(this, _Args.Amount, null, null, false, m_HandID);
        Money = _Args.DAmount;

        SetActions(m_DealID, m_HandID, BlackjackPlayerAction.None);
    });
  }
  
  void EventSink_PlayerDouble(BlackjackPlayerDoubleEventArgs _Args)
  {
    if (_Args.TableID != Table.Session.Table.ID || _Args.PlaceID != m_Info.Place)
      return;
    
    // The begin and end hooks run right away around the queueing step, not when the queued
    // animations finish.
    OnCardActionBegin();
    m_Table.DealerAnimator.DealerWait(()=>{
      if(this.InGame() == false) return;

      SetPlayerState(BlackjackPlayerAction.Double);
      SetActions(m_DealID, m_HandID, BlackjackPlayerAction.None);

      m_Info.DAmount = _Args.DAmount;
      foreach (var hand in m_Info.Hands) {
        if (hand.Number == _Args.Hand.Number)
          hand.Amount = _Args.Hand.Amount;
      }
      
      m_Table.DealerAnimator.Doubledown(this, _Args.Hand.Amount, ()=> {
        if(this.InGame() == false) return;
        // The doubled hand's Amount already includes the extra stake, so half of it is deducted.
        // For example, Amount 20 after doubling a 10 bet deducts 10.
        Money -= _Args.Hand.Amount / 2;
      }, null, false, _Args.Hand.Number);
      m_Table.DealerAnimator.Delay(1f);
      m_Table.DealerAnimator.Deal(this, _Args.Hand.Number, _Args.Card, ()=> {
        if(this.InGame() == false) return;

        m_Table.DealerAnimator.SetPoints(this, _Args.Hand.Number, _Args.Hand.HandState, true, -1d, true);
        CheckPayout(_Args.Hand, false);
        SetPlayerState(BlackjackPlayerAction.None);
        }, false);
      // When the hand has no result yet, a one-second pause is added after the deal.
      if (_Args.Hand.Payout < 0d)
        m_Table.DealerAnimator.Delay(1f);             
    });
    OnCardActionEnd();
  }
  
  void EventSink_PlayerSplit(BlackjackPlayerSplitEventArgs _Args)
  {
    if (_Args.TableID != Table.Session.Table.ID || _Args.PlaceID != m_Info.Place)
      return;
    
    OnCardActionBegin();
    m_Table.DealerAnimator.DealerWait(()=>
    {
      if(this.InGame() == false) return;

      SetPlayerState(BlackjackPlayerAction.Split);
      
        m_Info.DAmount = _Args.DAmount;
        // The split hands replace the player's hand list. Each new hand's second card, at index 1,
        // is animated separately by SplitCards.
        m_Info.Hands = _Args.Hands;
        
        m_Table.DealerAnimator.SetPoints(this, _Args.HandID, BlackjackHandState.NONE, false);
        
        CardInfo[] second = new CardInfo[] { _Args.Hands[0].Cards[1], _Args.Hands[1].Cards[1] };
        
        m_Table.DealerAnimator.SplitChips(this, _Args.Hands[0].Amount, _Args.HandID, _Args.Hands[0].Number, _Args.Hands[1].Number, ()=> {
          if(this.InGame() == false) return;
          // The second hand's stake is deducted when the chips are split, because the first hand
          // keeps the original bet.
          Money -= _Args.Hands[1].Amount;
        }, null);
        // Each of the two callbacks settles and labels one split hand. The second callback also
        // clears the split state shown on the seat.
        m_Table.DealerAnimator.SplitCards(this, _Args.HandID, _Args.Hands[0].Number, _Args.Hands[1].Number, second, ()=> {
          if(this.InGame() == false) return;
          CheckPayout(_Args.Hands[0], false);
          m_Table.DealerAnimator.SetPoints(this, _Args.Hands[0].Number, _Args.Hands[0].HandState, false, -1d, true, false, true);
        }, ()=> {
          if(this.InGame() == false) return;
          CheckPayout(_Args.Hands[1], false);
          SetPlayerState(BlackjackPlayerAction.None);
          m_Table.DealerAnimator.SetPoints(this, _Args.Hands[1].Number, _Args.Hands[1].HandState, false, -1d, true, false, true);
        });
        
        
        m_Table.DealerAnimator.IdleHand(new BlackjackBaseDealerAnimator.HandDescriptor(this.PlaceIndex, _Args.Hands[1].Number, BlackjackHandInfo.GetIds(_Args.Hands)));
        m_Table.DealerAnimator.Delay(1f);
    });
    OnCardActionEnd();
  }
  
  void EventSink_PlayerHit(BlackjackPlayerHitEventArgs _Args)
  {
    if (_Args.TableID != Table.Session.Table.ID || _Args.PlaceID != m_Info.Place)
      return;
    
    OnCardActionBegin();
    m_Table.DealerAnimator.DealerWait(()=>
    {
      if(this.InGame() == false) return;

      SetPlayerState(BlackjackPlayerAction.Hit);
      m_Table.DealerAnimator.Deal(this, _Args.Hand.Number, _Args.Card, ()=> {
        if(this.InGame() == false) return;
          m_Table.DealerAnimator.SetPoints(this, _Args.Hand.Number, _Args.Hand.HandState, false, -1d, true);
          CheckPayout(_Args.Hand, false);
          SetPlayerState(BlackjackPlayerAction.None);
        }, false);
      // The pause comes only when the hand has no result and no further actions.
      if (_Args.Hand.Payout < 0d && _Args.Hand.Actions == 0)
        m_Table.DealerAnimator.Delay(1f);

      // The prompt stays open as Hit only while the server still offers actions for the hand.
      // Otherwise it is cleared.
      SetActions(m_DealID, m_HandID,  _Args.Hand.Actions == 0 ? BlackjackPlayerAction.None : BlackjackPlayerAction.Hit);
    });
    OnCardActionEnd();
  }
  
  void EventSink_PlayerStand(BlackjackPlayerStandEventArgs _Args)
  {
    if (_Args.TableID != Table.Session.Table.ID || _Args.PlaceID != m_Info.Place)
      return;
    
    m_Table.DealerAnimator.DealerWait(()=>
    {
      if(this.InGame() == false) return;

      SetPlayerState(BlackjackPlayerAction.Stand);
      SetActions(m_DealID, m_HandID, BlackjackPlayerAction.None);
      m_Table.DealerAnimator.SetPoints(this, _Args.Hand.Number, _Args.Hand.HandState, true);
    });
  }
  
  void EventSink_PlayerDecision(BlackjackPlayerDecisionEventArgs _Args)
  {
    if (_Args.TableID != Table.Session.Table.ID || _Args.PlaceID != m_Info.Place)
      return;

    m_Table.DealerAnimator.DealerWait(()=>
    {
      if(this.InGame() == false) return;

      m_Info.DAmount = _Args.DAmount;

      // When the seat is already Waiting, no timer values are passed, so the running countdown is
      // not restarted. Otherwise the event's countdown is used as both the timeout and the
      // countdown.
      bool hasAction = m_Actions == BlackjackPlayerAction.Waiting; // Player already wait.
      
      if (hasAction)
        SetActions(_Args.DealID, _Args.Hand.Number, _Args.Hand.Actions);
      else
        SetActions(_Args.DealID, _Args.Hand.Number, _Args.Hand.Actions, _Args.Countdown, _Args.Countdown);
      
      TryShowHand(!hasAction, false);   // Need to show cards, but if he already wait need no animate. 
    });
  }
  
  /// <summary>
  /// Returns the hand Numbers in array order, or null for a null array. TryShowHand uses them to
  /// describe the pointed hand.
  /// </summary>
  private int[] GetHandInts(BlackjackHandInfo[] _Hands)
  {
    if (_Hands == null)
      return null;
    
    List<int> ints = new List<int>();
    foreach (BlackjackHandInfo hand in _Hands)
      ints.Add(hand.Number);
    return ints.ToArray();
  }
}
