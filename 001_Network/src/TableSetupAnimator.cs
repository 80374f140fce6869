using System;
using UnityEngine;

/// <summary>
/// Moves the blackjack table's camera between its views: watching the whole table, one seat,
/// one seat's hand, one seat's bet. Without art the view is set at once.
/// </summary>
public class TableSetupAnimator : MonoBehaviour
{
	#region Nested types

	/// <summary>The table's views (Place/TablePlace/BetPlace for each of the three seats).</summary>
	public enum TableState
	{
		Spectate,
		Place0,
		Place1,
		Place2,
		TablePlace0,
		TablePlace1,
		TablePlace2,
		BetPlace0,
		BetPlace1,
		BetPlace2
	}

	#endregion

	#region Fields

	private Blackjack m_BJ;
	private TableState m_State = TableState.Spectate;

	#endregion

	#region Public

	/// <summary>Raised when the view changes.</summary>
	public event Action<TableState> StateChanged;

	/// <summary>The current view.</summary>
	public TableState CurrentState { get { return m_State; } }

	public void Init(Blackjack _BJ)
	{
		m_BJ = _BJ;
	}

	/// <summary>Goes to view _State.</summary>
	public void GotoState(TableState _State)
	{
		if (m_State == _State)
			return;
		m_State = _State;
		if (StateChanged != null)
			StateChanged(_State);
	}

	#endregion
}
