using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Records the hands played at a live poker table so they can be watched again (the replay list
/// of the table's menu). A new record starts with each hand (NewReplay); every table event of the
/// hand is kept as a copy marked as replayed; the record ends when the winners have been shown
/// (FinishCurrentRecord). The last MAX_REPLAYS finished hands are kept. The private blind and
/// turn prompts are not kept: a replay must never make the player act.
/// </summary>
public class ReplayRecorder : MonoBehaviour
{
	#region Constants

	/// <summary>Finished hands kept.</summary>
	public const int MAX_REPLAYS = 10;

	/// <summary>Recorded copies with no server ID get IDs from here (above any server ID).</summary>
	private const ulong LOCAL_ID_BASE = 1UL << 62;

	#endregion

	#region Fields

	private static ulong s_NextLocalId = LOCAL_ID_BASE;

	private Poker m_Poker;
	private readonly List<Replay> m_Replays = new List<Replay>();
	private Replay m_Current;
	private float m_CurrentStart;
	private readonly List<Action> m_Unsubscribe = new List<Action>();
	private string m_TableLabel = string.Empty;

	#endregion

	#region Events

	/// <summary>Raised when a hand was added to (or dropped from) the list.</summary>
	public event Action OnListChanged;

	/// <summary>Raised when the live table closes (its replays close with it).</summary>
	public event Action OnReplayTableClosed;

	#endregion

	#region Properties

	/// <summary>The finished hands, oldest first.</summary>
	public List<Replay> ReplayList { get { return m_Replays; } }

	/// <summary>The hand being recorded; null between hands.</summary>
	public Replay Current { get { return m_Current; } }

	/// <summary>The live table's info.</summary>
	public PokerTableInfo Table
	{
		get { return m_Poker.IsNotNULL() && m_Poker.Session != null ? m_Poker.Session.Table as PokerTableInfo : null; }
	}

	/// <summary>The label written on the live table (shown on its replays too).</summary>
	public string TableLabel
	{
		get
		{
			if (m_Poker.IsNotNULL())
				m_TableLabel = m_Poker.GetLabel();
			return m_TableLabel ?? string.Empty;
		}
	}

	private ulong DeskID
	{
		get { return m_Poker.IsNotNULL() && m_Poker.Session != null && m_Poker.Session.Table != null ? m_Poker.Session.Table.ID : 0; }
	}

	#endregion

	#region Creation

	/// <summary>Makes the recorder of a live table; the first record starts from the state the table opened with.</summary>
	public static ReplayRecorder Create(Poker _Table, string _ID, PokerTableState _State)
	{
		GameObject recorderObject = new GameObject(_ID);
		recorderObject.transform.parent = _Table.transform;
		ReplayRecorder recorder = recorderObject.AddComponent<ReplayRecorder>();
		recorder.m_Poker = _Table;
		recorder.Subscribe();
		if (_State != null && _State.GameInProgress)
			recorder.NewReplay(_State, ((PokerTableInfo)_Table.Session.Table).BlindsToString());
		return recorder;
	}

	private void OnDestroy()
	{
		foreach (Action unsubscribe in m_Unsubscribe)
			unsubscribe();
		m_Unsubscribe.Clear();
	}

	#endregion

	#region Recording

	/// <summary>Starts the record of a new hand from that state (the unfinished one is dropped).</summary>
	public void NewReplay(PokerTableState _State, string _TableBlindString)
	{
		if (_State == null)
			return;
		m_Current = new Replay(_State.Clone(), _TableBlindString);
		m_CurrentStart = Time.time;
	}

	/// <summary>Ends the record of the hand; a hand that reached its end goes into the list.</summary>
	public void FinishCurrentRecord()
	{
		Replay finished = m_Current;
		m_Current = null;
		if (finished == null || finished.GameEndEvent == null)
			return;

		finished.Finished = true;
		m_Replays.Add(finished);
		while (m_Replays.Count > MAX_REPLAYS)
			m_Replays.RemoveAt(0);

		if (OnListChanged != null)
			OnListChanged();
	}

	/// <summary>The live table closes: its replays close too.</summary>
	public void ReplayTableClosed()
	{
		m_Current = null;
		if (OnReplayTableClosed != null)
			OnReplayTableClosed();
	}

	/// <summary>The hand after that one in the list, or null.</summary>
	public Replay NextOf(Replay _Replay)
	{
		int index = m_Replays.IndexOf(_Replay);
		return index >= 0 && index + 1 < m_Replays.Count ? m_Replays[index + 1] : null;
	}

	/// <summary>The hand before that one in the list, or null.</summary>
	public Replay PreviousOf(Replay _Replay)
	{
		int index = m_Replays.IndexOf(_Replay);
		return index > 0 ? m_Replays[index - 1] : null;
	}

	/// <summary>Keeps a copy of a live event of this table in the current hand.</summary>
	private void Record(GameEventArgs _Args)
	{
		if (m_Current == null || _Args == null || _Args.Replay || _Args.TableID != DeskID)
			return;

		GameEventArgs copy = _Args.Clone();
		copy.Replay = true;
		if (copy.Id == 0 || m_Current.ContainsEvent(copy.Id))
			copy.Id = ++s_NextLocalId;
		m_Current.AddEvent(Time.time - m_CurrentStart, copy);
	}

	private void Subscribe()
	{
		GameStartedEventHandler gameStarted = a => Record(a); EventSink.GameStarted += gameStarted; m_Unsubscribe.Add(() => EventSink.GameStarted -= gameStarted);
		SmallBlindEventHandler smallBlind = a => Record(a); EventSink.SmallBlind += smallBlind; m_Unsubscribe.Add(() => EventSink.SmallBlind -= smallBlind);
		BigBlindEventHandler bigBlind = a => Record(a); EventSink.BigBlind += bigBlind; m_Unsubscribe.Add(() => EventSink.BigBlind -= bigBlind);
		AnteEventHandler ante = a => Record(a); EventSink.Ante += ante; m_Unsubscribe.Add(() => EventSink.Ante -= ante);
		AmountChangedEventHandler amount = a => Record(a); EventSink.AmountChanged += amount; m_Unsubscribe.Add(() => EventSink.AmountChanged -= amount);
		CardsReadyEventHandler cards = a => Record(a); EventSink.CardsReady += cards; m_Unsubscribe.Add(() => EventSink.CardsReady -= cards);
		CardsReadyPrivateEventHandler ownCards = a => Record(a); EventSink.CardsReadyPrivate += ownCards; m_Unsubscribe.Add(() => EventSink.CardsReadyPrivate -= ownCards);
		PokerStageEventHandler flop = a => Record(a); EventSink.Flop += flop; m_Unsubscribe.Add(() => EventSink.Flop -= flop);
		PokerStageEventHandler turn = a => Record(a); EventSink.Turn += turn; m_Unsubscribe.Add(() => EventSink.Turn -= turn);
		PokerStageEventHandler river = a => Record(a); EventSink.River += river; m_Unsubscribe.Add(() => EventSink.River -= river);
		PlayerEnterGameEventHandler enter = a => Record(a); EventSink.PlayerEnterGame += enter; m_Unsubscribe.Add(() => EventSink.PlayerEnterGame -= enter);
		PlayerLeaveGameEventHandler leave = a => Record(a); EventSink.PlayerLeaveGame += leave; m_Unsubscribe.Add(() => EventSink.PlayerLeaveGame -= leave);
		PlayerSitOutHandler sitOut = a => Record(a); EventSink.PlayerSitOut += sitOut; m_Unsubscribe.Add(() => EventSink.PlayerSitOut -= sitOut);
		PlayerReturnedEventHandler returned = a => Record(a); EventSink.PlayerReturned += returned; m_Unsubscribe.Add(() => EventSink.PlayerReturned -= returned);
		PlayerStakeEventHandler stake = a => Record(a); EventSink.PlayerStake += stake; m_Unsubscribe.Add(() => EventSink.PlayerStake -= stake);
		CallEventHandler call = a => Record(a); EventSink.Call += call; m_Unsubscribe.Add(() => EventSink.Call -= call);
		RaiseEventHandler raise = a => Record(a); EventSink.Raise += raise; m_Unsubscribe.Add(() => EventSink.Raise -= raise);
		BetEventHandler bet = a => Record(a); EventSink.Bet += bet; m_Unsubscribe.Add(() => EventSink.Bet -= bet);
		CheckEventHandler check = a => Record(a); EventSink.Check += check; m_Unsubscribe.Add(() => EventSink.Check -= check);
		FoldEventHandler fold = a => Record(a); EventSink.Fold += fold; m_Unsubscribe.Add(() => EventSink.Fold -= fold);
		CollectPotEventHandler collect = a => Record(a); EventSink.CollectPot += collect; m_Unsubscribe.Add(() => EventSink.CollectPot -= collect);
		GameEndedEventHandler ended = a => Record(a); EventSink.GameEnded += ended; m_Unsubscribe.Add(() => EventSink.GameEnded -= ended);
		PlayerCardsEventHandler combination = a => Record(a); EventSink.PlayerCards += combination; m_Unsubscribe.Add(() => EventSink.PlayerCards -= combination);
		TimeOutEventHandler timeOut = a => Record(a); EventSink.TimeOut += timeOut; m_Unsubscribe.Add(() => EventSink.TimeOut -= timeOut);
	}

	#endregion
}
