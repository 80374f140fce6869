using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

/// <summary>
/// A conversation of the inbox with one other player, as GETMESSAGETHREADS / GETMESSAGETHREAD
/// send it (read by NetUtils.ParseMessageThread):
/// <code>&lt;MSGTHREAD ID="5" PLAYER_ID="42" UNREAD="1" DATE="unix seconds"&gt;&lt;PLAYER .../&gt;&lt;MSG .../&gt;...&lt;/MSGTHREAD&gt;</code>
/// The list of threads may carry only the last message of each; GETMESSAGETHREAD gives them all.
/// </summary>
public class MessageThread
{
	#region Events

	/// <summary>Raised when messages were added or the thread was read.</summary>
	public event Action Updated;

	#endregion

	#region Fields

	private readonly List<Message> m_Messages = new List<Message>();

	#endregion

	#region Properties

	public ulong ID { get; private set; }

	/// <summary>The other player of the conversation.</summary>
	public ulong PlayerID { get; private set; }

	/// <summary>The other player's profile, when the server sent it.</summary>
	public PlayerInfo Player { get; private set; }

	public int UnreadCount { get; private set; }

	public DateTime Date { get; private set; }

	/// <summary>Messages from the oldest to the newest.</summary>
	public List<Message> Messages { get { return m_Messages; } }

	public Message LastMessage { get { return m_Messages.Count > 0 ? m_Messages[m_Messages.Count - 1] : null; } }

	#endregion

	#region Constructors

	public MessageThread(ulong _ID, ulong _PlayerID, PlayerInfo _Player)
	{
		ID = _ID;
		PlayerID = _PlayerID;
		Player = _Player;
		Date = DateTime.UtcNow;
	}

	public MessageThread(XElement _Node)
	{
		ID = _Node.GetULongAttr("ID", 0UL);
		XElement player = _Node.Element("PLAYER");
		Player = player != null ? new PlayerInfo(player) : null;
		PlayerID = _Node.GetULongAttr("PLAYER_ID", Player != null ? Player.ID : 0UL);
		UnreadCount = _Node.GetIntAttr("UNREAD", 0);
		foreach (XElement msg in _Node.Elements("MSG"))
		{
			m_Messages.Add(new Message(msg));
		}
		m_Messages.Sort((_A, _B) => _A.ID.CompareTo(_B.ID));
		long date = _Node.GetLongAttr("DATE", 0L);
		Date = date > 0 ? new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(date) : (LastMessage != null ? LastMessage.Date : DateTime.UtcNow);
	}

	#endregion

	#region Methods

	/// <summary>Adds or updates a message (matched by ID) and keeps the order.</summary>
	public void AddMessage(Message _Message)
	{
		if (_Message == null)
			return;
		Message known = m_Messages.FirstOrDefault(_M => _M.ID == _Message.ID);
		if (known != null)
		{
			known.Update(_Message);
		}
		else
		{
			m_Messages.Add(_Message);
			m_Messages.Sort((_A, _B) => _A.ID.CompareTo(_B.ID));
			Date = _Message.Date;
			if (PlayerID != 0 && _Message.PlayerID == PlayerID)
				++UnreadCount;
		}
		RaiseUpdated();
	}

	/// <summary>Takes the messages of a newer copy of the same thread.</summary>
	public void Merge(MessageThread _Newer)
	{
		if (_Newer == null || _Newer.ID != ID)
			return;
		if (_Newer.Player != null)
			Player = _Newer.Player;
		foreach (Message message in _Newer.Messages)
		{
			Message known = m_Messages.FirstOrDefault(_M => _M.ID == message.ID);
			if (known != null)
				known.Update(message);
			else
				m_Messages.Add(message);
		}
		m_Messages.Sort((_A, _B) => _A.ID.CompareTo(_B.ID));
		UnreadCount = _Newer.UnreadCount;
		Date = _Newer.Date;
		RaiseUpdated();
	}

	public void MarkRead()
	{
		UnreadCount = 0;
		RaiseUpdated();
	}

	private void RaiseUpdated()
	{
		if (Updated != null)
			Updated();
	}

	#endregion

	public override string ToString()
	{
		return string.Format("thread #{0} with {1}: {2} messages, {3} unread", ID, PlayerID, m_Messages.Count, UnreadCount);
	}
}
