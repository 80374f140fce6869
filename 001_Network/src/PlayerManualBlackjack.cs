using System;
using System.Collections.Generic;
using Network.Packets;
using UnityEngine;

/// <summary>
/// The account's own seat at a blackjack table. The control bar's buttons call it: in the bets
/// round it keeps the bet being built (min, max, repeat, double, undo, remove all) and sends it
/// (BLACKJACK_CREATEBET while building, BLACKJACK_CONFIRMBET on deal); in the decisions and
/// insurance rounds it sends the decision for the hand the server offered (BLACKJACK_HIT, STAND,
/// SPLIT, DOUBLEDOWN, SURRENDER, INSURE). Places are 1-based on the wire. Deferred actions (auto
/// split, auto insurance, auto repeat) are answered here when the server asks.
/// </summary>
public class PlayerManualBlackjack : PlayerBlackjack
{
	#region Fields

	/// <summary>
	/// The bet being built in this bets round (the whole amount, not a step).
	/// </summary>
	private double m_Bet;

	/// <summary>
	/// The bet amounts before each change, for undo.
	/// </summary>
	private readonly Stack<double> m_BetHistory = new Stack<double>();

	/// <summary>
	/// The confirmed bet of the last round, for repeat.
	/// </summary>
	private double m_LastBet;

	/// <summary>
	/// The bet was confirmed this round; no more changes until the next bets round.
	/// </summary>
	private bool m_Confirmed;

	/// <summary>
	/// The decision sent for the current hand and deal, so a double tap sends it once.
	/// </summary>
	private long m_SentDealID = -1;
	private int m_SentHandID = -1;
	private BlackjackPlayerAction m_SentAction = BlackjackPlayerAction.None;

	private BlackjackDeferedAction m_DeferredAction = BlackjackDeferedAction.None;

	#endregion

	#region Properties

	/// <summary>
	/// The automatic answers chosen on the control bar.
	/// </summary>
	public BlackjackDeferedAction DeferredAction
	{
		get { return m_DeferredAction; }
	}

	/// <summary>
	/// The bet being built now.
	/// </summary>
	public double CurrentBet
	{
		get { return m_Bet; }
	}

	/// <summary>
	/// The last confirmed bet (what repeat places).
	/// </summary>
	public double LastBet
	{
		get { return m_LastBet; }
	}

	private BlackjackTableInfo TableInfo
	{
		get { return (m_Table != null && m_Table.Session != null) ? m_Table.Session.Table as BlackjackTableInfo : null; }
	}

	private ulong DeskID
	{
		get { return TableInfo != null ? TableInfo.ID : 0; }
	}

	/// <summary>
	/// The seat as the server numbers it (from 1).
	/// </summary>
	private long WirePlace
	{
		get { return PlaceIndex + 1; }
	}

	private long CurrentDealID
	{
		get { return (TableInfo != null && TableInfo.DealID != 0) ? TableInfo.DealID : m_DealID; }
	}

	private bool IsBetsRound
	{
		get { return TableInfo != null && TableInfo.Round == BlackjackTableInfo.RoundType.Bets; }
	}

	private bool CanChangeBet
	{
		get { return !Leave && !m_Confirmed && IsBetsRound && (m_Actions & BlackjackPlayerAction.Bet) != 0; }
	}

	/// <summary>
	/// The chips the bet can use: the seat's money (the bet is not taken from it until confirmed).
	/// </summary>
	private double Available
	{
		get { return Math.Max(0d, Money); }
	}

	#endregion

	#region PlayerBlackjack

	/// <summary>
	/// The account's own seat, played by hand.
	/// </summary>
	public override PlayerType Type
	{
		get { return PlayerType.Manual; }
	}

	protected override bool ShouldShowProgress()
	{
		return true;
	}

	/// <summary>
	/// A new bets offer starts a fresh bet; deferred answers are sent for insurance and split.
	/// </summary>
	public override void SetActions(long _DealID, int _HandID, BlackjackPlayerAction _Actions, float _Timeout = 0, float _Countdown = 0)
	{
		bool newDeal = _DealID != m_DealID;
		base.SetActions(_DealID, _HandID, _Actions, _Timeout, _Countdown);
		if ((_Actions & BlackjackPlayerAction.Bet) != 0 && (newDeal || m_Confirmed))
		{
			BeginBets();
		}
		ApplyDeferredActions(_DealID, _HandID, _Actions);
	}

	#endregion

	#region Bets

	/// <summary>
	/// Starts a new bets round: no bet, nothing to undo; auto repeat places the last bet.
	/// </summary>
	public void BeginBets()
	{
		m_Bet = 0;
		m_Confirmed = false;
		m_BetHistory.Clear();
		m_SentAction = BlackjackPlayerAction.None;
		if ((m_DeferredAction & BlackjackDeferedAction.Repeat) != 0 && m_LastBet > 0 && CanChangeBet && BetAvaible(m_LastBet))
		{
			SetBet(m_LastBet);
		}
	}

	public double MinBetValue()
	{
		BlackjackTableInfo table = TableInfo;
		return table != null ? table.Category.MinBet : 0d;
	}

	/// <summary>
	/// The table maximum, or all the seat's money when that is less.
	/// </summary>
	public double MaxBetValue()
	{
		BlackjackTableInfo table = TableInfo;
		if (table == null)
		{
			return 0d;
		}
		double max = table.Category.MaxBet > 0 ? table.Category.MaxBet : Available;
		return Math.Min(max, Available);
	}

	/// <summary>
	/// Whether _Amount can be the bet now: a bets round, not confirmed, within the table limits
	/// and the seat's money.
	/// </summary>
	public bool BetAvaible(double _Amount)
	{
		if (!CanChangeBet || _Amount <= 0)
		{
			return false;
		}
		double min = MinBetValue();
		BlackjackTableInfo table = TableInfo;
		double tableMax = (table != null && table.Category.MaxBet > 0) ? table.Category.MaxBet : double.MaxValue;
		return _Amount >= min && _Amount <= tableMax && _Amount <= Available;
	}

	public void MakeMinBet()
	{
		double min = MinBetValue();
		if (BetAvaible(min))
		{
			SetBet(min);
		}
	}

	public void MakeMaxBet()
	{
		double max = MaxBetValue();
		if (BetAvaible(max))
		{
			SetBet(max);
		}
	}

	public bool RepeatBetAvaible()
	{
		return m_LastBet > 0 && m_Bet != m_LastBet && BetAvaible(m_LastBet);
	}

	public void RepeatBet()
	{
		if (RepeatBetAvaible())
		{
			SetBet(m_LastBet);
		}
	}

	public string RepeatValue()
	{
		return m_LastBet > 0 ? Utility.ToDisplayCurrencyString(m_LastBet) : string.Empty;
	}

	public bool DoubleBetAvaible()
	{
		return m_Bet > 0 && BetAvaible(m_Bet * 2);
	}

	public void DoubleBet()
	{
		if (DoubleBetAvaible())
		{
			SetBet(m_Bet * 2);
		}
	}

	public string DoubleBetValue()
	{
		return m_Bet > 0 ? Utility.ToDisplayCurrencyString(m_Bet * 2) : string.Empty;
	}

	public bool CancelBetAvaible()
	{
		return CanChangeBet && m_BetHistory.Count > 0;
	}

	/// <summary>
	/// Undoes the last change of the bet.
	/// </summary>
	public void CancelBet()
	{
		if (CancelBetAvaible())
		{
			m_Bet = m_BetHistory.Pop();
			SendBet(false);
		}
	}

	public bool RemoveAllAvaible()
	{
		return CanChangeBet && m_Bet > 0;
	}

	public void RemoveAll()
	{
		if (RemoveAllAvaible())
		{
			m_BetHistory.Push(m_Bet);
			m_Bet = 0;
			SendBet(false);
		}
	}

	public bool DealAvaible()
	{
		return CanChangeBet && BetAvaible(m_Bet);
	}

	/// <summary>
	/// Confirms the bet built so far.
	/// </summary>
	public void Deal()
	{
		if (DealAvaible())
		{
			ConfirmBet(m_Bet);
		}
	}

	/// <summary>
	/// Confirms _Amount as the bet (the raise slider and Deal): BLACKJACK_CONFIRMBET.
	/// </summary>
	public void ConfirmBet(double _Amount)
	{
		if (!BetAvaible(_Amount))
		{
			return;
		}
		if (_Amount != m_Bet)
		{
			m_BetHistory.Push(m_Bet);
			m_Bet = _Amount;
		}
		m_Confirmed = true;
		m_LastBet = _Amount;
		SendBet(true);
	}

	private void SetBet(double _Amount)
	{
		m_BetHistory.Push(m_Bet);
		m_Bet = _Amount;
		SendBet(false);
	}

	private void SendBet(bool _Confirm)
	{
		ulong amount = (ulong)Math.Max(0d, Math.Round(m_Bet));
		if (_Confirm)
		{
			GameClient.instance.Send(new BlackjackConfirmBet(DeskID, amount, WirePlace, CurrentDealID));
		}
		else
		{
			GameClient.instance.Send(new BlackjackCreateBet(DeskID, amount, WirePlace, CurrentDealID));
		}
	}

	#endregion

	#region Decisions

	public void Hit()
	{
		if (TakeDecision(BlackjackPlayerAction.Hit))
		{
			GameClient.instance.Send(new BlackjackHit(DeskID, m_HandID, WirePlace, m_DealID));
		}
	}

	public void Stand()
	{
		if (TakeDecision(BlackjackPlayerAction.Stand))
		{
			GameClient.instance.Send(new BlackjackStand(DeskID, m_HandID, WirePlace, m_DealID));
		}
	}

	public void Split()
	{
		if (TakeDecision(BlackjackPlayerAction.Split))
		{
			GameClient.instance.Send(new BlackjackSplit(DeskID, m_HandID, WirePlace, m_DealID));
		}
	}

	/// <summary>
	/// Doubles down (the control bar's spelling).
	/// </summary>
	public void DobleDown()
	{
		if (TakeDecision(BlackjackPlayerAction.Double))
		{
			GameClient.instance.Send(new BlackjackDoubleDown(DeskID, m_HandID, WirePlace, m_DealID));
		}
	}

	public void DoubleDown()
	{
		DobleDown();
	}

	public void Surrender()
	{
		if (TakeDecision(BlackjackPlayerAction.Surrender))
		{
			GameClient.instance.Send(new BlackjackSurrender(DeskID, (ulong)Math.Max(0, m_HandID), WirePlace, m_DealID));
		}
	}

	/// <summary>
	/// Answers the insurance offer: yes costs half the hand's bet.
	/// </summary>
	public void Insure(bool _Insurance)
	{
		if (TakeDecision(BlackjackPlayerAction.Insurance))
		{
			GameClient.instance.Send(new BlackjackInsure(DeskID, WirePlace, m_DealID, _Insurance));
		}
	}

	/// <summary>
	/// The amount a double down adds: the hand's bet.
	/// </summary>
	public string DoubleDownValue()
	{
		double bet = HandBet();
		return bet > 0 ? Utility.ToDisplayCurrencyString(bet) : string.Empty;
	}

	/// <summary>
	/// The amount a split adds: the hand's bet.
	/// </summary>
	public string SplitValue()
	{
		double bet = HandBet();
		return bet > 0 ? Utility.ToDisplayCurrencyString(bet) : string.Empty;
	}

	/// <summary>
	/// The insurance price: half the hand's bet.
	/// </summary>
	public string InsuranceValue()
	{
		double bet = HandBet();
		return bet > 0 ? Utility.ToDisplayCurrencyString(bet / 2d) : string.Empty;
	}

	private double HandBet()
	{
		if (BjInfo == null || BjInfo.Hands == null)
		{
			return 0d;
		}
		BlackjackHandInfo hand = GetHand(m_HandID);
		if (hand == null && BjInfo.Hands.Length > 0)
		{
			hand = BjInfo.Hands[0];
		}
		return hand != null ? hand.Amount : 0d;
	}

	/// <summary>
	/// True when _Action is offered for the current hand and was not sent for it yet.
	/// </summary>
	private bool TakeDecision(BlackjackPlayerAction _Action)
	{
		if (Leave || (m_Actions & _Action) == 0)
		{
			return false;
		}
		if (m_SentDealID == m_DealID && m_SentHandID == m_HandID && m_SentAction == _Action)
		{
			return false;
		}
		m_SentDealID = m_DealID;
		m_SentHandID = m_HandID;
		m_SentAction = _Action;
		return true;
	}

	#endregion

	#region Deferred actions

	/// <summary>
	/// Sets the automatic answers; they apply from the next offer on.
	/// </summary>
	public void SetDeferredAction(BlackjackDeferedAction _Action)
	{
		m_DeferredAction = _Action;
	}

	private void ApplyDeferredActions(long _DealID, int _HandID, BlackjackPlayerAction _Actions)
	{
		if ((_Actions & BlackjackPlayerAction.Insurance) != 0 && (m_DeferredAction & BlackjackDeferedAction.Insurance) != 0)
		{
			Insure(true);
		}
		else if ((_Actions & BlackjackPlayerAction.Split) != 0 && (m_DeferredAction & BlackjackDeferedAction.Split) != 0)
		{
			Split();
		}
	}

	#endregion
}
