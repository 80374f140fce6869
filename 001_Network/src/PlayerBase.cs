using System;
using UnityEngine;

/// <summary>
/// Base of every seat at a table (poker, roulette, blackjack): who sits there, at which place,
/// with how much money, and whether the account muted the seat's chat. A seat is a component on
/// its own object under the table, and holds the dialogs opened for it (a buy-in offer closes
/// when the seat goes), hence an observer.
/// </summary>
public abstract class PlayerBase : UINodeObserver
{
	#region Fields

	private Table m_Table;

	#endregion

	#region Properties

	/// <summary>What drives the seat: the account, a remote player, an AI or the tutorial.</summary>
	public abstract PlayerType Type { get; }

	/// <summary>The player sitting there.</summary>
	public abstract PlayerInfo Info { get; }

	/// <summary>The money the seat has on the table.</summary>
	public abstract double Money { get; set; }

	/// <summary>What the seat won in the last round.</summary>
	public abstract double LastWin { get; set; }

	/// <summary>The seat left the table (its view is going).</summary>
	public abstract bool Leave { get; set; }

	/// <summary>The place at the table, -1 while the seat has none.</summary>
	public abstract int PlaceIndex { get; set; }

	/// <summary>The gift shown by the seat.</summary>
	public abstract Gift Gift { get; set; }

	/// <summary>The account muted this seat's chat.</summary>
	public bool Muted { get; set; }

	/// <summary>The table the seat was initialized for.</summary>
	public Table Table { get { return m_Table; } }

	#endregion

	#region Methods

	/// <summary>Binds the seat to its table and player; subclasses call the base first.</summary>
	public virtual void Initialize(Table _Table, PlayerInfo _Info, bool _Created)
	{
		m_Table = _Table;
		Muted = false;
	}

	/// <summary>Unbinds the seat when it leaves the table.</summary>
	public virtual void Unitialize()
	{
	}

	/// <summary>The seat takes part in the game: it has a place and has not left.</summary>
	public virtual bool InGame()
	{
		return !Leave && PlaceIndex >= 0;
	}

	#endregion
}
