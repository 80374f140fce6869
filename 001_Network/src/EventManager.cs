using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Holds the user events of the logged-in player: the server keeps them until DELETEUSEREVENT, and
/// they reach the client pushed (EventServer) or pulled with GETUSEREVENTS; both end in
/// EventSink.ServerEvent, which this manager takes in.
/// <list type="bullet">
/// <item>History: the events log per type (UIEventsList), with the count not yet read, kept per
/// player in a file so that the log survives a restart.</item>
/// <item>The display queue: events waiting to be shown one at a time (EnqueueEvent). While a game
/// round runs, the table delays the types of GameEventTypes (StartDelayEvents / StopDelayEvents),
/// so that no dialog covers the round. Update shows them, one at a time, as the modal view of
/// ServerEventArgs.CreateView (which deletes the event on the server).</item>
/// </list>
/// </summary>
public class EventManager : MonoBehaviour
{
	#region Types
	/// <summary>
	/// The events of one type in the log, newest last, and how many of them are unread.
	/// </summary>
	public class EventGroup
	{
		public List<ServerEventArgs> List = new List<ServerEventArgs>();
		public int Unread;
	}
	#endregion

	#region Constants
	/// <summary>
	/// The types a game round holds back until the round allows dialogs again.
	/// </summary>
	public static readonly ServerEventType[] GameEventTypes = new ServerEventType[]
	{
		ServerEventType.Achievements,
		ServerEventType.Chips,
		ServerEventType.Gifts,
		ServerEventType.Other,
		ServerEventType.Tournaments,
	};

	/// <summary>
	/// The log keeps this many events of each type; older ones are dropped.
	/// </summary>
	private const int MAX_HISTORY_PER_TYPE = 100;

	private const string HISTORY_FILE_FORMAT = "events_{0}.xml";
	#endregion

	#region Properties
	public static EventManager instance { get; private set; }

	/// <summary>
	/// Raised when the log or its unread counts change, with the type of the events that changed
	/// (once for each type when the whole log is reloaded).
	/// </summary>
	public static event Action<ServerEventType> OnUpdateEvents;

	public Dictionary<ServerEventType, EventGroup> History
	{
		get { return m_History; }
	}
	#endregion

	#region Fields
	private Dictionary<ServerEventType, EventGroup> m_History = new Dictionary<ServerEventType, EventGroup>();
	private List<ServerEventArgs> m_Queue = new List<ServerEventArgs>();
	private Dictionary<ServerEventType, int> m_Delays = new Dictionary<ServerEventType, int>();
	private ulong m_PlayerID;
	private UINode m_Shown;
	private static Dictionary<Type, XmlSerializer> m_Serializers = new Dictionary<Type, XmlSerializer>();
	#endregion

	static EventManager()
	{
		PluginUtility.CreateSinglton<EventManager>();
	}

	#region Unity
	private void Awake()
	{
		instance = this;
	}

	private void OnEnable()
	{
		EventSink.ServerEvent += EventSink_ServerEvent;
	}

	private void OnDisable()
	{
		EventSink.ServerEvent -= EventSink_ServerEvent;
	}

	/// <summary>
	/// Shows the next event that is not held back once the view of the last one is gone.
	/// </summary>
	private void Update()
	{
		if (m_Shown.IsNotNULL() || m_PlayerID == 0UL)
			return;
		ServerEventArgs args = NextShowableEvent();
		if (args != null && args.HasValidView(UIContentStyle.Modal))
			m_Shown = args.CreateView(null, UICamera.viewPort, UIContentStyle.Modal);
	}
	#endregion

	#region Public methods
	/// <summary>
	/// Called at each login: loads the log of the logged player, forgets the queue of the previous
	/// session and asks the server for the events it keeps. _Offline marks them as having happened
	/// while the client was away.
	/// </summary>
	public void Initialize(bool _Offline)
	{
		ulong playerID = Account.instance != null ? Account.instance.ID : 0UL;
		if (playerID != m_PlayerID || m_History.Count == 0)
		{
			m_PlayerID = playerID;
			LoadHistory();
		}
		m_Queue.Clear();
		m_Delays.Clear();
		RequestUserEvents(_Offline);
		foreach (ServerEventType type in Enum.GetValues(typeof(ServerEventType)))
			RaiseUpdate(type);
	}

	/// <summary>
	/// After a reconnect: fetches the events that came while the connection was down.
	/// </summary>
	public void GetUserEvents()
	{
		RequestUserEvents(true);
	}

	/// <summary>
	/// At logout: drops the events waiting to be shown and the delays of the tables.
	/// </summary>
	public void ClearEventQueue()
	{
		m_Queue.Clear();
		m_Delays.Clear();
	}

	/// <summary>
	/// Queues an event made on the client (e.g. a tournament win the poker table held back until
	/// the winners were shown), as if the server had sent it.
	/// </summary>
	public void EnqueueEvent(ServerEventArgs _Args)
	{
		if (_Args == null)
			return;
		AddToHistory(_Args);
		m_Queue.Add(_Args);
		RaiseUpdate(_Args.Type);
	}

	/// <summary>
	/// Holds back the events of these types until StopDelayEvents. A hold, not a count: the
	/// roulette's round states hold again while held (loop, spin, result, payout) and betting
	/// releases once.
	/// </summary>
	public void StartDelayEvents(ServerEventType[] _Types)
	{
		if (_Types == null)
			return;
		foreach (ServerEventType type in _Types)
			m_Delays[type] = 1;
	}

	/// <summary>
	/// Releases the types held by StartDelayEvents; a Stop without a Start does nothing.
	/// </summary>
	public void StopDelayEvents(ServerEventType[] _Types)
	{
		if (_Types == null)
			return;
		foreach (ServerEventType type in _Types)
			m_Delays.Remove(type);
	}

	/// <summary>
	/// Whether events of this type are held back now.
	/// </summary>
	private bool IsDelayed(ServerEventType _Type)
	{
		return m_Delays.ContainsKey(_Type);
	}

	/// <summary>
	/// Takes the events of type T in _Type's log and in the queue for which _Predicate is true out
	/// of both, as read. With _DeleteOnServer the server is told to forget them (DELETEUSEREVENT).
	/// T is any class, since some callers name event args that are not user events (they match
	/// nothing here).
	/// </summary>
	public void ReadAndRemoveEvents<T>(ServerEventType _Type, bool _DeleteOnServer, Func<T, bool> _Predicate) where T : class
	{
		List<T> removed = new List<T>();
		EventGroup group;
		if (m_History.TryGetValue(_Type, out group))
		{
			for (int i = group.List.Count - 1; i >= 0; --i)
			{
				T args = group.List[i] as T;
				if (args != null && (_Predicate == null || _Predicate(args)))
				{
					group.List.RemoveAt(i);
					removed.Add(args);
				}
			}
			group.Unread = 0;
		}
		for (int i = m_Queue.Count - 1; i >= 0; --i)
		{
			T args = m_Queue[i] as T;
			if (args != null && m_Queue[i].Type == _Type && (_Predicate == null || _Predicate(args)))
			{
				m_Queue.RemoveAt(i);
				if (!removed.Contains(args))
					removed.Add(args);
			}
		}
		if (_DeleteOnServer)
		{
			foreach (T args in removed)
				((ServerEventArgs)(object)args).DeleteEvent();
		}
		SaveHistory();
		RaiseUpdate(_Type);
	}

	#endregion

	#region Private methods
	/// <summary>
	/// The next queued event whose type is not held back, taken out of the queue; null when none.
	/// </summary>
	private ServerEventArgs NextShowableEvent()
	{
		for (int i = 0; i < m_Queue.Count; ++i)
		{
			if (!IsDelayed(m_Queue[i].Type))
			{
				ServerEventArgs args = m_Queue[i];
				m_Queue.RemoveAt(i);
				return args;
			}
		}
		return null;
	}

	private void RequestUserEvents(bool _Offline)
	{
		if (GameClient.instance == null)
			return;
		GameClient.instance.Send(new Network.Packets.GetUserEvents(_Offline));
	}

	private void EventSink_ServerEvent(ServerEventArgs _Args)
	{
		if (this == null || _Args == null)
			return;
		// The server keeps an event until it is deleted, so a fetch after a reconnect can bring one
		// that was pushed before.
		if (_Args.EventID != 0UL && Contains(_Args.EventID))
			return;
		AddToHistory(_Args);
		if (_Args.Type != ServerEventType.NotLoggable && _Args.Type != ServerEventType.None)
			m_Queue.Add(_Args);
		SaveHistory();
		RaiseUpdate(_Args.Type);
	}

	private bool Contains(ulong _EventID)
	{
		foreach (EventGroup group in m_History.Values)
		{
			if (group.List.Exists(_Match => _Match.EventID == _EventID))
				return true;
		}
		return m_Queue.Exists(_Match => _Match.EventID == _EventID);
	}

	private void AddToHistory(ServerEventArgs _Args)
	{
		if (_Args.Type == ServerEventType.None || _Args.Type == ServerEventType.NotLoggable)
			return;
		EventGroup group;
		if (!m_History.TryGetValue(_Args.Type, out group))
		{
			group = new EventGroup();
			m_History[_Args.Type] = group;
		}
		group.List.Add(_Args);
		group.Unread++;
		if (group.List.Count > MAX_HISTORY_PER_TYPE)
			group.List.RemoveRange(0, group.List.Count - MAX_HISTORY_PER_TYPE);
		group.Unread = Math.Min(group.Unread, group.List.Count);
	}

	private static void RaiseUpdate(ServerEventType _Type)
	{
		if (OnUpdateEvents != null)
			OnUpdateEvents(_Type);
	}
	#endregion

	#region History file
	private string HistoryPath
	{
		get { return Path.Combine(Application.persistentDataPath, string.Format(HISTORY_FILE_FORMAT, m_PlayerID)); }
	}

	private static XmlSerializer GetSerializer(Type _Type)
	{
		XmlSerializer serializer;
		if (!m_Serializers.TryGetValue(_Type, out serializer))
		{
			serializer = new XmlSerializer(_Type);
			m_Serializers[_Type] = serializer;
		}
		return serializer;
	}

	/// <summary>
	/// The file is &lt;EVENTS&gt;&lt;GROUP TYPE=".." UNREAD=".."&gt;&lt;EVENT CLASS=".."&gt;(the event as
	/// XmlSerializer writes it)&lt;/EVENT&gt;...; an event that can't be written or read is skipped.
	/// </summary>
	private void SaveHistory()
	{
		if (m_PlayerID == 0UL)
			return;
		try
		{
			XElement root = new XElement("EVENTS");
			foreach (KeyValuePair<ServerEventType, EventGroup> pair in m_History)
			{
				XElement group = new XElement("GROUP", new XAttribute("TYPE", pair.Key.ToString()), new XAttribute("UNREAD", pair.Value.Unread));
				foreach (ServerEventArgs args in pair.Value.List)
				{
					try
					{
						XDocument doc = new XDocument();
						using (XmlWriter writer = doc.CreateWriter())
							GetSerializer(args.GetType()).Serialize(writer, args);
						group.Add(new XElement("EVENT", new XAttribute("CLASS", args.GetType().FullName), doc.Root));
					}
					catch (Exception e)
					{
						Print.LogWarning("[EventManager] Can't keep event " + args.GetType().Name + ": " + e.Message);
					}
				}
				root.Add(group);
			}
			root.Save(HistoryPath);
		}
		catch (Exception e)
		{
			Print.LogException(e);
		}
	}

	private void LoadHistory()
	{
		m_History.Clear();
		if (m_PlayerID == 0UL || !File.Exists(HistoryPath))
			return;
		try
		{
			XElement root = XElement.Load(HistoryPath);
			foreach (XElement group in root.Elements("GROUP"))
			{
				ServerEventType type;
				try
				{
					type = (ServerEventType)Enum.Parse(typeof(ServerEventType), (string)group.Attribute("TYPE"));
				}
				catch (Exception)
				{
					continue;
				}
				EventGroup events = new EventGroup();
				foreach (XElement node in group.Elements("EVENT"))
				{
					try
					{
						Type eventType = typeof(ServerEventArgs).Assembly.GetType((string)node.Attribute("CLASS"));
						XElement body = node.Elements().FirstOrDefault();
						if (eventType == null || body == null || !typeof(ServerEventArgs).IsAssignableFrom(eventType))
							continue;
						using (XmlReader reader = body.CreateReader())
						{
							ServerEventArgs args = GetSerializer(eventType).Deserialize(reader) as ServerEventArgs;
							if (args != null)
								events.List.Add(args);
						}
					}
					catch (Exception e)
					{
						Print.LogWarning("[EventManager] Can't read kept event: " + e.Message);
					}
				}
				int unread = 0;
				int.TryParse((string)group.Attribute("UNREAD"), out unread);
				events.Unread = Math.Min(unread, events.List.Count);
				m_History[type] = events;
			}
		}
		catch (Exception e)
		{
			Print.LogException(e);
		}
	}
	#endregion
}
