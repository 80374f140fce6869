using System;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Base of the user events: things that happened to the account (a purchase, a gift, a tournament
/// result, a message), which the server keeps until the client deletes them. They arrive pushed
/// while online, or are pulled with GETUSEREVENTS (Offline true for those that happened while the
/// client was away); NetUtils.ProcessEvent turns each EVENT node into one. The properties have
/// public setters and the subclasses parameterless constructors so that XmlSerializer can keep
/// them.
/// </summary>
public abstract class ServerEventArgs : EventArgs
{
	protected ServerEventArgs()
	{
		this.Date = DateTime.Now;
	}

	/// <summary>
	/// An event made on the client: it has no server ID and is dated now.
	/// </summary>
	protected ServerEventArgs(bool _Offline) : this()
	{
		this.Offline = _Offline;
	}

	protected ServerEventArgs(bool _Offline, DateTime _Date, ulong _EventID)
	{
		this.Offline = _Offline;
		this.Date = _Date;
		this.EventID = _EventID;
	}

	/// <summary>
	/// True when the event happened while the client was offline.
	/// </summary>
	public bool Offline { get; set; }

	/// <summary>
	/// When the event happened, in local time.
	/// </summary>
	public DateTime Date { get; set; }

	/// <summary>
	/// The server's ID of the event, which DELETEUSEREVENT takes; 0 for events made on the client.
	/// </summary>
	public ulong EventID { get; set; }

	/// <summary>
	/// True once DeleteEvent has been called.
	/// </summary>
	[XmlIgnore]
	public bool Deleted { get; private set; }

	[XmlIgnore]
	public virtual ServerEventType Type
	{
		get { return ServerEventType.Other; }
	}

	/// <summary>
	/// Builds the event's view in the events log (Log) or as a dialog (Modal); null when it has
	/// none in that style.
	/// </summary>
	public virtual UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style)
	{
		return null;
	}

	/// <summary>
	/// Whether CreateView gives a view in that style. By default every event that may be logged
	/// has one.
	/// </summary>
	public virtual bool HasValidView(UIContentStyle _Style)
	{
		return this.Type != ServerEventType.NotLoggable && this.Type != ServerEventType.None;
	}

	/// <summary>
	/// Tells the server the event was seen (DELETEUSEREVENT -n{EventID}), once. _Callback runs when
	/// the server confirms, or at once when there is nothing to send (an event made on the client,
	/// no connection, or already deleted).
	/// </summary>
	public void DeleteEvent(Action _Callback = null)
	{
		if (this.Deleted || this.EventID == 0UL || GameClient.instance == null)
		{
			this.Deleted = true;
			if (_Callback != null)
			{
				_Callback();
			}
			return;
		}
		this.Deleted = true;
		GameClient.instance.Send(new Network.Packets.DeleteUserEvent(this.EventID, _Callback, null));
	}
}
