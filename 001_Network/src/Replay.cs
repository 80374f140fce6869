using System;
using System.Collections.Generic;

/// <summary>
/// One recorded poker hand: the table's state when the hand began, the blinds, and every table
/// event of the hand with the time it came (seconds after the start). The flop, turn, river, the
/// player's own cards and the end of the hand are kept apart for the replay list.
/// </summary>
public class Replay
{
	#region Nested types

	/// <summary>An event of the hand and when it came.</summary>
	public class RecordedEvent
	{
		public float Time;
		public GameEventArgs Args;

		public RecordedEvent(float _Time, GameEventArgs _Args)
		{
			Time = _Time;
			Args = _Args;
		}
	}

	#endregion

	#region Fields

	private readonly List<RecordedEvent> m_Events = new List<RecordedEvent>();
	private readonly HashSet<ulong> m_EventIds = new HashSet<ulong>();

	#endregion

	#region Properties

	/// <summary>When the hand began.</summary>
	public DateTime Start { get; private set; }

	/// <summary>The table's state when the hand began.</summary>
	public PokerTableState State { get; private set; }

	/// <summary>The blinds of the table, as shown in the replay's panel.</summary>
	public string TableBlindString { get; private set; }

	/// <summary>The events of the hand in the order they came.</summary>
	public List<RecordedEvent> Events { get { return m_Events; } }

	/// <summary>The end of the hand (winners and pot); null while it goes on.</summary>
	public GameEndedEventArgs GameEndEvent { get; private set; }

	/// <summary>The flop; null before it.</summary>
	public PokerStageEventArgs FlopEvent { get; private set; }

	/// <summary>The turn; null before it.</summary>
	public PokerStageEventArgs TurnEvent { get; private set; }

	/// <summary>The river; null before it.</summary>
	public PokerStageEventArgs RiverEvent { get; private set; }

	/// <summary>The player's own cards; null when the player was not dealt in.</summary>
	public CardsReadyEventArgsPrivate CardsReadyPrivateEvent { get; private set; }

	/// <summary>The record is complete (the hand was shown to its end).</summary>
	public bool Finished { get; set; }

	/// <summary>The length of the hand in seconds.</summary>
	public float Duration { get { return m_Events.Count > 0 ? m_Events[m_Events.Count - 1].Time : 0f; } }

	#endregion

	#region Constructors

	public Replay(PokerTableState _State, string _TableBlindString)
	{
		Start = DateTime.Now;
		State = _State;
		TableBlindString = _TableBlindString ?? string.Empty;
	}

	#endregion

	#region Methods

	/// <summary>Adds an event (a copy marked as replayed, with the ID the replay finds it by).</summary>
	public void AddEvent(float _Time, GameEventArgs _Args)
	{
		if (_Args == null)
			return;

		m_Events.Add(new RecordedEvent(_Time, _Args));
		m_EventIds.Add(_Args.Id);

		if (_Args is GameEndedEventArgs)
			GameEndEvent = (GameEndedEventArgs)_Args;
		else if (_Args is CardsReadyEventArgsPrivate)
			CardsReadyPrivateEvent = (CardsReadyEventArgsPrivate)_Args;
		else if (_Args is PokerStageEventArgs)
		{
			PokerStageEventArgs stage = (PokerStageEventArgs)_Args;
			int cards = stage.Cards != null ? stage.Cards.Length : 0;
			if (cards >= 5)
				RiverEvent = stage;
			else if (cards == 4)
				TurnEvent = stage;
			else
				FlopEvent = stage;
		}
	}

	/// <summary>The hand holds the event with that ID.</summary>
	public bool ContainsEvent(ulong _Id)
	{
		return m_EventIds.Contains(_Id);
	}

	public override string ToString()
	{
		return string.Format("Replay(desk {0}, {1}, {2} events)", State != null ? State.DeskID : 0, Start, m_Events.Count);
	}

	#endregion
}
