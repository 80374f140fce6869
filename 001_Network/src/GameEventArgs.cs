using System;

/// <summary>
/// Base of the table events. Each event belongs to one table (TableID); the parser hands it to
/// EventBuffer, which keeps it only while that table is listened to, and the table calls Invoke
/// when it is ready to play it.
/// </summary>
public abstract class GameEventArgs : EventArgs
{
	protected GameEventArgs(ulong _TableID)
	{
		this.TableID = _TableID;
	}

	/// <summary>
	/// Copy constructor used by Clone: the copy keeps the table, the event ID and the replay mark.
	/// </summary>
	protected GameEventArgs(GameEventArgs _Original)
	{
		this.TableID = _Original.TableID;
		this.Id = _Original.Id;
		this.Replay = _Original.Replay;
	}

	/// <summary>
	/// The table the event belongs to.
	/// </summary>
	public ulong TableID { get; protected set; }

	/// <summary>
	/// The server's ID of the event (its ID attribute), 0 when the server sent none. A replay
	/// finds its recorded events by it.
	/// </summary>
	public ulong Id { get; set; }

	/// <summary>
	/// True for an event played back by a replay rather than received live.
	/// </summary>
	public bool Replay { get; set; }

	/// <summary>
	/// A shallow copy; the poker events override it with their copy constructors.
	/// </summary>
	public virtual GameEventArgs Clone()
	{
		return (GameEventArgs)this.MemberwiseClone();
	}

	/// <summary>
	/// Raises the matching EventSink event.
	/// </summary>
	public abstract void Invoke();
}
