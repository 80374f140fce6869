/*
 * Holds the state of one table visit: the table info, spectate mode, a return callback, play-now
 * and auto-rebuy flags, and whether a game is running or has run. Setting Spectate raises
 * SpectateChanged with the new value.
 */
using System;

public class Session
{
	private bool m_Spectate;
	private bool m_GameInProcess;
	private bool m_GameWasInProcess;
	private bool m_IsPlayNow;
	private bool m_AutoRebuyEnabled;
	private TableInfo m_Table;
	private Action m_Return;
	
	public event Action<bool> SpectateChanged;
	
	public Session(TableInfo _Table, bool _Spectate, Action _Return, bool _IsPlayNow = false, bool _AutoRebuyEnabled = false)
	{
		m_Table = _Table;
		m_Spectate = _Spectate;
		m_Return = _Return;
		m_IsPlayNow = _IsPlayNow;
		m_AutoRebuyEnabled = _AutoRebuyEnabled;
	}

	public static Session CreateSingle()
	{
		// Creates a session with no table, in spectate mode and with no return callback.
		return new Session(null, true, null);
	}
	
	public bool AutoRebuyEnabled
	{
		get
		{
			return m_AutoRebuyEnabled;
		}
		set
		{
			m_AutoRebuyEnabled = value;
		}
	}
	
	public TableInfo Table
	{
		get
		{
			return m_Table;
		}
		set
		{
			m_Table = value;
		}
	}
	
	public Action Return
	{
		get
		{
			return m_Return;
		}
	}
	
	public bool IsPlayNow
	{
		get { return m_IsPlayNow; }
	}
	
	public bool GameInProcess
	{
		get
		{
			return m_GameInProcess;
		}
		set
		{
			m_GameInProcess = value;
			
			// GameWasInProcess latches true the first time GameInProcess is set true, and this
			// class never clears it.
			if (value)
				m_GameWasInProcess = true;
		}
	}
	
	public bool GameWasInProcess
	{
		get
		{
			return m_GameWasInProcess;
		}
	}

	public bool IsSingle
	{
		// True only when the table has exactly one place.
		get { return this.Table.Places == 1; }
	}
	
	public bool Spectate
	{
		get
		{
			return m_Spectate;
		}
		set
		{
			m_Spectate = value;
			
			// Listeners are notified on every assignment, even when the value does not change.
			OnSpectateChanged();
		}
	}
	
	public bool Tournament
	{
		get
		{
			// Only a PokerTableInfo marked as a tournament counts; any other table type gives
			// false.
			return this.Table is PokerTableInfo && ((PokerTableInfo)this.Table).IsTournament;
		}
	}
	
	private void OnSpectateChanged()
	{
		if (SpectateChanged != null)
			SpectateChanged(Spectate);
	}
}
