// The game server's plain stand-in: the user events family (GETUSEREVENTS, DELETEUSEREVENT), answered from the events it keeps per player in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
	/// <summary>
	/// A player's user events (a purchase, a gift, a tournament result...) are kept until the client
	/// deletes them. Other handlers add them with Add, which also pushes the event to the player's
	/// open connections. The EVENT nodes are in the format Network.NetUtils reads: ID, TYPE, DATE
	/// (Unix seconds) and the attributes of the type.
	/// </summary>
	public static class EventHandlers
	{
		private static readonly Dictionary<long, List<XElement>> m_Events = new Dictionary<long, List<XElement>>();
		private static long m_NextEventID = 1;

		public static void Register(Server _Server)
		{
			_Server.Handle("GETUSEREVENTS", GetUserEvents);
			_Server.Handle("DELETEUSEREVENT", DeleteUserEvent);
		}

		#region Keeping
		/// <summary>
		/// Keeps a user event of the player (_Event: an EVENT element with TYPE and the type's
		/// attributes; ID and DATE are set here) and pushes it to him if he is online.
		/// </summary>
		public static XElement Add(Server _Server, long _AccountID, XElement _Event)
		{
			XElement stored = new XElement(_Event);
			lock (_Server.Accounts.Sync)
			{
				stored.SetAttributeValue("ID", m_NextEventID++);
				if (stored.Attribute("DATE") == null)
					stored.SetAttributeValue("DATE", DateTimeOffset.UtcNow.ToUnixTimeSeconds());
				List<XElement> events;
				if (!m_Events.TryGetValue(_AccountID, out events))
				{
					events = new List<XElement>();
					m_Events[_AccountID] = events;
				}
				events.Add(stored);
			}
			_Server.Push(_AccountID, new XElement("R", new XElement("P", new XElement(stored))).ToString(SaveOptions.DisableFormatting));
			return stored;
		}

		public static int Count(Server _Server, long _AccountID)
		{
			lock (_Server.Accounts.Sync)
			{
				List<XElement> events;
				return m_Events.TryGetValue(_AccountID, out events) ? events.Count : 0;
			}
		}
		#endregion

		#region Handlers
		/// <summary>
		/// "GETUSEREVENTS": the player's kept events, /R/P/EVENTS/EVENT, oldest first.
		/// </summary>
		private static void GetUserEvents(Connection _Connection, Command _Command)
		{
			UserAccount account = _Connection.Account;
			if (account == null)
			{
				_Connection.Fail(_Command, "NOT_LOGGED_IN");
				return;
			}
			XElement list = new XElement("EVENTS");
			lock (_Connection.Server.Accounts.Sync)
			{
				List<XElement> events;
				if (m_Events.TryGetValue(account.ID, out events))
					list.Add(events.Select(_Event => new XElement(_Event)));
			}
			_Connection.Reply(_Command, list);
		}

		/// <summary>
		/// "DELETEUSEREVENT -n{id}": the player has seen the event; an unknown ID is an error.
		/// </summary>
		private static void DeleteUserEvent(Connection _Connection, Command _Command)
		{
			UserAccount account = _Connection.Account;
			if (account == null)
			{
				_Connection.Fail(_Command, "NOT_LOGGED_IN");
				return;
			}
			string id = _Command.Get('n', string.Empty);
			bool removed = false;
			lock (_Connection.Server.Accounts.Sync)
			{
				List<XElement> events;
				if (m_Events.TryGetValue(account.ID, out events))
					removed = events.RemoveAll(_Event => (string)_Event.Attribute("ID") == id) > 0;
			}
			if (removed)
				_Connection.Reply(_Command);
			else
				_Connection.Fail(_Command, "EVENT_NOT_FOUND");
		}
		#endregion
	}
}
