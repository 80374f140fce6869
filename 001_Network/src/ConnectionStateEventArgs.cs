using System;

/// <summary>
/// The connection to the game server is up again (State true, with the tables the login reply
/// listed) or lost (State false). Raised on the client by Connector.
/// </summary>
public class ConnectionStateEventArgs : EventArgs
{
	public ConnectionStateEventArgs(bool _State) : this(_State, null)
	{
	}

	public ConnectionStateEventArgs(bool _State, TableInfo[] _Tables)
	{
		this.State = _State;
		this.Tables = _Tables;
	}

	public bool State { get; private set; }

	/// <summary>
	/// The tables the player sits at after a reconnect; null when the connection was lost.
	/// </summary>
	public TableInfo[] Tables { get; private set; }
}
