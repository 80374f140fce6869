/*
 * Records gameplay and UI analytics events as signed JSON strings, keeps them in a disk-backed
 * queue, and posts them in size-limited batches to the configured statistic hosts. Static Log
 * methods build a parameter dictionary and pass it to PushEvent on the single live instance, which
 * serializes the event, appends it to m_EventMessageList and rewrites the cache file. Update sends
 * the queue every SEND_RATE seconds, or sooner on a flush request, through UpdateEventQueue, which
 * copies the list and runs the Log coroutine. When that finishes, ClearCache removes the sent
 * strings and sets a flag so the next Update rewrites the cache and clears m_SendingLogs. Awake
 * must run first, since it sets instance and the default session ID and reloads the previous run's
 * unsent events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System;
using System.Linq;

[AddComponentMenu("Scripts/Managers/StatisticManager")]
public class StatisticManager : MonoBehaviour {	
	/// <summary>
	/// Set in Awake and cleared in OnDestroy; the static Log methods dereference it, so calling
	/// them while no component is alive throws.
	/// </summary>
	public static StatisticManager instance = null;

	#region EventID

	/// <summary>
	/// Each value is sent as event_type through the int cast in Event2JSON and is also part of the
	/// signature input. The values are neither contiguous nor declared in order, so a new member
	/// needs a number that is checked to be unused.
	/// </summary>
	private enum EventID : int {
		UNKNOWN										= 1500,
		BUTTON_PRESSED								= 1501,
		TAKE_SCREENSHOT								= 1502,
		ADVERTIZE_BANNER_CLICKED					= 1503,
		ROULETTE_TUTORIAL_FINISHED					= 1504,
		MAX_BET_ERROR								= 1505,
		MIN_BET_ERROR								= 1506,
		MAKE_BET_WITH_CHIP							= 1507,
		MAKE_BET_WITH_ANONCE						= 1508,
		GOTO_GIFT_SHOP								= 1509,
		GOTO_CHIPS_STORE							= 1510,
		DIFF_DATA									= 1511,
		COLLECTION_STATE							= 1512,

		DIFF_TIME									= 1514,

		VIDEO_REQUEST								= 1520,
		VIDEO_ANSWER								= 1521,

		VIDEO_START_VIDEO							= 1522,
		VIDEO_FIN_VIDEO								= 1523,

		DAILY_QUEST_WINDOW_OPENED					= 1530,

		SOCIAL_CONNECT								= 1524,
		SOCIAL_INVITE								= 1525,

		DAILY_BONUS3_SHOW							= 1556,
		DAILY_BONUS3_CLOSE							= 1557,

		SOCIAL_INVITE_BUTTON						= 1526,

		STORE_TIERS_LOADED							= 1540,
		STORE_BUY_BUTTON_CLICKED					= 1541,
		
		DAILY_BONUS_AUTOSPIN						= 1542,
		DAILY_BONUS_SPIN							= 1543,
		DAILY_BONUS_CLOSE							= 1544,
		DAILY_BONUS_COLLECT							= 1545,

		NOVICE_ANSWER								= 1546,
		ERROR_MESSAGE								= 1547,
		APPLICATION_LAUNCHED						= 1563,
		APPLICATION_LOADED							= 1548,

		TABLE_JOINED								= 1549,
		POKER_TUTORIAL_FINISHED						= 1550,
		RATE_ME										= 1551,

		INSTALLED_APPS								= 1552,

		FRIEND_ONLINE_NOTIFICATION					= 1553,

		FRIEND_START_PLAYING_NOTIFICATION			= 1554,

		CONNECTION_TYPE								= 1555,
		
		SUPPORT_PROBLEM_SOLVED_ANSWERED				= 1558,
		SUPPORT_PROBLEM_SOLVED_SHOWEN				= 1559,

		ROULETTE_BETS								= 1560,

		STATIC_BANNER_WATCHED						= 1561,

		MINIBUTTONS_WEIGHTS							= 1562,

		REMOTE_PUSH									= 1570,
		REMOTE_PUSH_STATE							= 1571,

		STORE_FREE_CHIPS_CONTENT_SHOWN				= 1590,
		STORE_OFFERWALL_CLICKED						= 1591,

		ENABLE_PUSH_NOTIFICATIONS_CLOSE_CLICKED		= 1531,
		ENABLE_PUSH_NOTIFICATIONS_OK_CLICKED		= 1532,
		ENABLE_PUSH_NOTIFICATIONS_DIALOG_SHOWN		= 1533,

		SOCIAL_LOGIN_REWARD_CLOSE_CLICKED			= 1534,
		SOCIAL_LOGIN_REWARD_LOGIN_CLICKED			= 1535,
		SOCIAL_LOGIN_REWARD_DIALOG_EXISTS_SHOWN		= 1536,
		SOCIAL_LOGIN_REWARD_DIALOG_EXISTS_KEEP_CLICKED = 1537,
		SOCIAL_LOGIN_REWARD_DIALOG_EIXSTS_SWITCH_CLICKED = 1538,

		GAME_PAUSED = 1572,
		GAME_UNPAUSED = 1573,
	};

	#endregion

	#region EventData

	/// <summary>
	/// One event before serialization. Event2JSON maps each property to a JSON key except
	/// SecretKey, which only feeds the signature hash in PushEvent and is never written out.
	/// </summary>
	private class EventData {
		public string ID {get; set;}
		public string PPID {get; set;}
		public string Signature {get; set;}
		public string SecretKey {get; set;}
		public string UID {get; set;}
		public long ClientTimeStamp {get; set;}
		public long ServerTimeStamp {get; set;}
		public string Version {get; set;}
		public EventID EventID {get; set;}
		public string OptionUID {get; set;}
		public string SessionID {get; set;}
		public string DefaultSessionID {get; set;}
		public string BundleID {get; set;}
		public Dictionary<string, object> Params {get; set;}
	}

	#endregion

	/// <summary>
	/// Once the queue holds more than this many entries, CacheEvents drops the oldest 250. For
	/// example, 501 queued entries leave 251.
	/// </summary>
	private const int MAX_CACHED_EVETNS_NUM = 500;
	/// <summary>
	/// Batch compares twice a batch's character count against this limit, so one batch holds at
	/// most 262,144 characters, newlines included.
	/// </summary>
	private const int MAX_EVENT_SIZE = 512 * 1024;
	/// <summary>
	/// Seconds between automatic queue sends in Update, counted from m_LastUpdateTime.
	/// </summary>
	private const float SEND_RATE = 30.0f;
	/// <summary>
	/// Seconds CheckReachability waits between reachability polls.
	/// </summary>
	private const float CHECK_REACHABILITY_RATE = 30.0f;

	[SerializeField]
	private bool						m_Logging						= false;	
	/// <summary>
	/// Time.time of the last send attempt. Both Update and FlushEventQueue reset it, so the
	/// periodic timer restarts after a forced flush.
	/// </summary>
	private float						m_LastUpdateTime				= 0;
	/// <summary>
	/// Index of the next host to try. It persists across Log runs, so successive attempts rotate
	/// through RemoteConfig.StatisticUrls.
	/// </summary>
	private int							m_HostIndex						= 0;
	/// <summary>
	/// Set when a flush is requested while a send is in progress; Update serves it once
	/// m_SendingLogs clears.
	/// </summary>
	private bool						m_FlushEventsRequest			= false;
	/// <summary>
	/// Set by ClearCache when a send completes. Update then rewrites the cache file and clears
	/// m_SendingLogs; that Update branch is the only place m_SendingLogs is reset.
	/// </summary>
	private bool						m_CacheEventsRequest			= false;
	/// <summary>
	/// True from the moment UpdateEventQueue starts a Log coroutine until Update handles
	/// m_CacheEventsRequest; while true, no second send starts.
	/// </summary>
	private bool						m_SendingLogs					= false;
	
	/// <summary>
	/// Filled lazily by the DeviceIDs property and shared by all instances.
	/// </summary>
	private static Dictionary<string, object> m_DeviceIDs;

	/// <summary>
	/// Together with m_ApplicationLoaded, ensures the launch and load events are each pushed at
	/// most once per process, even if the component is recreated.
	/// </summary>
	private static bool m_ApplicationLaunched = false;
	private static bool m_ApplicationLoaded = false;
	#region NGUI events settings

	[SerializeField]
	private bool						m_Sending						= true;
	/// <summary>
	/// Pending serialized events, oldest first. Each string is one JSON event and becomes one
	/// newline-terminated line inside a batch.
	/// </summary>
	private List<string>				m_EventMessageList				= new List<string>();
	/// <summary>
	/// Lock object guarding the queue copy, the removals and the cache writes.
	/// </summary>
	private System.Object				m_MessagesBlock					= new System.Object();
	/// <summary>
	/// Millisecond timestamp taken in Awake and sent as client_sid, so events from one process run
	/// can be grouped even before ClientSessionID is set.
	/// </summary>
	private string						m_DefaultSessionID				= string.Empty;
	private string						m_ClientSessionID				= string.Empty;

	private Coroutine					m_ReachabilityCoroutine			= null;
	/// <summary>
	/// Last reachability value that was logged; each poll compares against it to detect a change.
	/// </summary>
	private NetworkReachability			m_Reachability					= NetworkReachability.NotReachable;

	#endregion

	#region Properties

	public bool Logging { 
		get { return m_Logging; } 
		set { m_Logging = value; } 
	}
	
	/// <summary>
	/// Events pushed while this is false are lost; they are never queued later.
	/// </summary>
	public bool Sending { 
		get { return m_Sending; } 
		set { m_Sending = value; } 
	}

	/// <summary>
	/// Sent as session_id in every event built after it is set. Events already queued keep the
	/// value they were built with.
	/// </summary>
	public string ClientSessionID { 
		get { return m_ClientSessionID; } 
		set { m_ClientSessionID = value; } 
	}

	/// <summary>
	/// Splits the device id list for Account.instance.Magic at commas, then each item at ':' into
	/// key and value. For example, "a:1,b:2" gives {a:"1", b:"2"}. If the list call throws, the
	/// field stays null and the next access retries. If an item without ':' or a repeated key
	/// throws inside the loop, the entries added before it remain, and the map is not rebuilt.
	/// </summary>
	private static Dictionary<string, object> DeviceIDs {
		get {
			if (m_DeviceIDs == null) {
				try {
					string mac = HWUtils.getUDIDList(Account.instance.Magic);
					string[] devs = mac.Split(new char[] { ',' });
					m_DeviceIDs = new Dictionary<string, object>();
					for (int i = 0; i < devs.Length; i++) {
						string[] macDev = devs[i].Split(new char[] { ':' });
						m_DeviceIDs.Add(macDev[0], macDev[1]);
					}
				} catch (Exception e) {
					Print.LogError(string.Format("[StatisticManager] Unable to get device id's. Exception: {0}", e.Message));
				}
			}

			return m_DeviceIDs;
		}
	}

	#endregion 

	#region Unity events...

	/// <summary>
	/// Order matters here: instance is set before anything can call the static API, and
	/// RestoreCache reloads the previous run's events into the queue before new ones are appended.
	/// </summary>
	void Awake() {
		instance = this;
		m_DefaultSessionID = ((ulong)Utility.GetUnixMilliTimeStamp()).ToString();
		RestoreCache();
	}

	/// <summary>
	/// The condition means "interval elapsed" or "flush requested and no send running". If
	/// UpdateEventQueue then returns early (offline or still sending), the timer and any flush
	/// request are reset anyway, so the next try waits another SEND_RATE seconds.
	/// </summary>
	private void Update() {
		float deltaTime = UnityEngine.Time.time - m_LastUpdateTime;
		if(deltaTime > SEND_RATE || m_FlushEventsRequest && !m_SendingLogs) {
			UpdateEventQueue();
			m_FlushEventsRequest = false;
			m_LastUpdateTime = UnityEngine.Time.time;
		}

		// ClearCache runs from the coroutine's success callback, so the file rewrite and the
		// release of m_SendingLogs happen here instead. A new send can start from the following
		// frame.
		if(m_CacheEventsRequest) {
			m_CacheEventsRequest = false;
			CacheEvents();

			if(m_SendingLogs) {
				m_SendingLogs = false;
			}
		}
	}

	/// <summary>
	/// Writes the queue to disk when the component is disabled, so unsent events are reloaded by
	/// RestoreCache next time.
	/// </summary>
	void OnDisable() {
		CacheEvents();
	}

	void OnDestroy() {
		instance = null;
	}

	#endregion

	#region Private

	/// <summary>
	/// Maps reachability to "local", "mobile" or "none". The result is pushed together with the
	/// server ID GameClient reports, or an empty string when there is no GameClient instance.
	/// </summary>
	private void LogConnectionType(NetworkReachability _Reachability) {
		var connectedServerID = string.Empty;
		if (GameClient.instance != null) {
			connectedServerID = GameClient.instance.ConnectedServerID;
		}
		string connectionType = "none";
		switch (_Reachability) {
		case NetworkReachability.ReachableViaLocalAreaNetwork:
			connectionType = "local";
			break;
		case NetworkReachability.ReachableViaCarrierDataNetwork:
			connectionType = "mobile";
			break;
		default:
			break;
		}

		var param = new Dictionary<string, object> { { "connection_type", connectionType }, {"connected_server_id", connectedServerID } };
		PushEvent(EventID.CONNECTION_TYPE, param);
	}

	/// <summary>
	/// Logs the current reachability once at start, then polls every CHECK_REACHABILITY_RATE
	/// seconds and logs only changes. It loops until LogConnectionStop stops it.
	/// </summary>
	private IEnumerator CheckReachability() {
		LogConnectionType(m_Reachability = Application.internetReachability);
		while (true) {
			yield return new WaitForSeconds(CHECK_REACHABILITY_RATE);
			var tmp = Application.internetReachability;
			if (tmp != m_Reachability) {
				LogConnectionType(m_Reachability = tmp);
			}
		}
	}

	// Statistic related methods

	private void PushEvent(EventID _EventID, Dictionary<string, object> _Parameters) {
		// The UID falls back to Account.LastUID when no account info is loaded. The signature is
		// the MD5 of UID, the local Unix timestamp, the numeric event id and the configured secret
		// concatenated; for example, UID "42", timestamp 1000 and event 1501 hash "4210001501"
		// followed by the secret. The signed timestamp is local, whereas the event's time fields
		// come from GameClient. Any exception, such as a null GameClient.instance, drops the event
		// and is reported only when logging is on.
		try {
			string UID = (Account.instance.Info == null) ? Account.LastUID.ToString() : Account.instance.Info.ID.ToString();
			ulong timeStamp = Utility.GetUnixTimeStamp();
			string signature = Utility.GetMD5Hash(UID + timeStamp.ToString() + ((int)_EventID).ToString() + AppConfig.STATISTIC_SECRET_ID);
	
			EventData eventObject = new EventData()	{
				ID = Guid.NewGuid().ToString(),
				PPID = AppConfig.STATISTIC_PPID,
				Signature = signature,
				SecretKey = AppConfig.STATISTIC_SECRET_ID,
				UID = UID,
				ClientTimeStamp = GameClient.instance.ClientTime,
				ServerTimeStamp = GameClient.instance.ServerTime,
				Version = HWUtils.getBundleVersion(),
				EventID = _EventID, 
				OptionUID = SystemInfo.deviceModel.ToString(),
				SessionID = m_ClientSessionID,
				DefaultSessionID = m_DefaultSessionID,
				BundleID = HWUtils.getBundleIdentifier(),
				Params = _Parameters
			};
			
			// Send all event info
			string message = Event2JSON(eventObject);
			
			if(m_Logging) {
				Print.Log(string.Format("[StatisticManager] Trying to push event {0}", message));
			}

			if(m_Sending) {
				// Every queued event synchronously rewrites the whole cache file, so the file
				// matches the queue after each push.
				m_EventMessageList.Add(message);
				CacheEvents();
			}
		} catch(Exception e) {
            if (m_Logging)
            {
                Print.LogError("[StatisticManager] PushEvent exception, e: " + e.Message);
                Print.LogException(e);
            }
		}	
	}

	/// <summary>
	/// Forces an early send. It does nothing if a deferred flush is already pending. During a send
	/// it sets the flag that Update serves later; otherwise it sends now and restarts the periodic
	/// timer.
	/// </summary>
	private void FlushEventQueue() {
		if(m_FlushEventsRequest) {
			return;
		}

		if(m_SendingLogs) {
			if(m_Logging) {
				Print.Log("[StatisticManager] Flush event queue delayed until log send complete");
			}
			m_FlushEventsRequest = true;
		} else {
			if(m_Logging) {
				Print.Log("[StatisticManager] Flush event queue");
			}
			UpdateEventQueue();
			m_LastUpdateTime = Time.time;
		}
	}

	/// <summary>
	/// Runs one send cycle, returning without effect when offline, when a send is already running,
	/// or when the queue is empty. It copies the queue under the lock, so events pushed while the
	/// coroutine runs stay queued, and on completion removes only the copied messages through
	/// ClearCache.
	/// </summary>
	private void UpdateEventQueue() {
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			if(m_Logging) {
				Print.Log("[StatisticManager] Couldn't send statistic coz internet is not reachable");
			}

			return;
		}
		
		if(m_SendingLogs) {
			if(m_Logging) {
				Print.Log("[StatisticManager] Couldn't send statistic coz other logs have being sended");
			}

			return;
		}

		if(m_EventMessageList.Count == 0) {
			return;
		}

		if(m_Logging) {
			Print.Log("[StatisticManager] Update statistic queue");
		}

		m_SendingLogs = true;

		List<string> logs = null;
		lock(m_MessagesBlock) {
			logs = new List<string>(m_EventMessageList);
		}

		// The fail callback is null here. A batch that every host rejects matters only because Log
		// takes its messages out of the copied list before success runs.
		StartCoroutine(Log(logs, delegate() {
			ClearCache(logs);
		}, null));
	}

	/// <summary>
	/// Expects the format CacheEvents writes, {"messages":[{"message":"..."}]}, and appends each
	/// message to the queue. A missing file yields an empty list. Any parse error is logged and
	/// keeps the entries restored before it.
	/// </summary>
	private void RestoreCache() {
		try {
			IDictionary eventsTable = MiniJSON.Deserialize(ReadDataFromFS()) as IDictionary;
	
			// Parse all events
			IList logArray = eventsTable["messages"] as IList;			
			foreach(IDictionary log in logArray) {
				m_EventMessageList.Add(log["message"] as string);
				if(m_Logging) {
					Print.Log("[StatisticManager] Restored event from cache: " + log["message"]);
				}
			}
		} catch(Exception) {
			Print.LogError("[StatisticManager] Problems with StatisticsManager cache. Ignore.");
		}
	}
	
	/// <summary>
	/// Removes from the live queue the entries equal to sent messages, iterating over a copy so the
	/// live list can change safely. It then only requests a cache rewrite, which Update performs.
	/// </summary>
	private void ClearCache(List<string> _List) {
		lock(m_MessagesBlock) {
			List<string> newList = new List<string>(m_EventMessageList);
			foreach(string log in newList) {
				foreach(string toRemove in _List) {
					if(log.Equals(toRemove)) {
						m_EventMessageList.Remove(log);
					}
				}
			}
			
			m_CacheEventsRequest = true;
		}
	}

	/// <summary>
	/// Empties the queue and immediately writes an empty cache; the lag test uses it to start and
	/// end from a clean state.
	/// </summary>
	private void ClearCache() {
		lock(m_MessagesBlock) {
			m_EventMessageList.Clear();
		}
		CacheEvents();
	}

	/// <summary>
	/// Trims, serializes and writes the queue while holding the lock, so no removal can interleave
	/// with the write. Whenever more than 500 entries are queued, the oldest 250 are dropped. An
	/// empty queue writes the literal empty form. If CacheDataInFS throws, the empty form is
	/// written instead.
	/// </summary>
	private void CacheEvents() {
		lock(m_MessagesBlock) {
			ArrayList logArray = new ArrayList();				

			if (m_EventMessageList.Count > MAX_CACHED_EVETNS_NUM)
			{
				m_EventMessageList.RemoveRange(0, 250);
			}

			foreach(string log in m_EventMessageList) {
				Dictionary<string, string> mes = new Dictionary<string, string>();
				mes["message"] = log;
				logArray.Add(mes);
			}
			
			Hashtable eventsTable = new Hashtable();
			eventsTable["messages"] = logArray;
			
			string cacheData = m_EventMessageList.Count > 0 ? MiniJSON.Serialize(eventsTable) : "{\"messages\":[]}";

			try {
				CacheDataInFS(cacheData);
			} catch(Exception) {
				if (m_Logging)
				{
					Print.LogError("[StatisticManager] Couldn't cache statistic events: "+cacheData);
				}
				CacheDataInFS("{\"messages\":[]}");
			}
		}
	}

	/// <summary>
	/// Produces one JSON object. "time" holds the server timestamp, "client_time" the client one,
	/// and the params dictionary is nested as an object.
	/// </summary>
	private string Event2JSON(EventData _Event) {
		Dictionary<string, object> data = new Dictionary<string, object>();
		data["id"] = _Event.ID;
		data["ppid"] = _Event.PPID;
		data["sig"] = _Event.Signature;
		data["uid"] = _Event.UID;
		data["time"] = _Event.ServerTimeStamp;
		data["client_time"] = _Event.ClientTimeStamp;
		data["event_type"] = (int)_Event.EventID;
		data["version"] = _Event.Version;
		data["optional_uid"] = _Event.OptionUID;
		data["session_id"] = _Event.SessionID;
		data["client_sid"] = _Event.DefaultSessionID;
		data["bundle_id"] = _Event.BundleID;
		data["params"] = _Event.Params;

		return MiniJSON.Serialize(data);
	}

	/// <summary>
	/// Packs messages into newline-terminated groups. Before appending a message, it closes the
	/// current group if twice the resulting length (buffer plus message plus newline) exceeds
	/// MAX_EVENT_SIZE. For example, with 200,000 characters buffered, a 70,000-character message
	/// gives 270,001 × 2 &gt; 524,288, so the message starts a new group. The last group is always
	/// added, so an empty input gives one empty string.
	/// </summary>
	private List<string> Batch(List<string> _Messages) {
		List<string> results = new List<string>();

		StringBuilder buffer = new StringBuilder();
		foreach (string m in _Messages) {
			if ((buffer.Length + m.Length + 1)*2 > MAX_EVENT_SIZE) {
				// buffer exceeds max allowed size, start new bundle
				results.Add(buffer.ToString());
				buffer.Length = 0;
			}
			buffer.Append(m);
			buffer.Append('\n');
		}

		results.Add(buffer.ToString());

		return results;
	}

	/// <summary>
	/// Sends each batch as a UTF-8 POST, trying hosts in round-robin order from m_HostIndex until
	/// one accepts it. With three hosts and m_HostIndex 4, the order is 1, 2, 0, leaving the index
	/// at 1. With no hosts configured it reports success at once, so ClearCache discards every
	/// copied message.
	/// </summary>
	private IEnumerator Log(List<string> _Messages, System.Action _Success, System.Action _Fail) {
		var compiledMessages = Batch(_Messages);
		
		string[] statisticHosts = RemoteConfig.StatisticUrls;
		if (statisticHosts.Length == 0) {
			if (_Success != null) { _Success(); }
			yield break;
		}

		HttpManager.Request request;

		foreach (var message in compiledMessages) {
			for (int index = 0; index < statisticHosts.Length; index++) {
				m_HostIndex %= statisticHosts.Length;
				string host = statisticHosts[m_HostIndex++];	
				
				if(m_Logging) {
					Print.Log(string.Format("[StatisticManager] Log event. Host: '{0}' Message: '{1}'", host, message));
				}

				request = null;
				// Yielding waits for the request to finish; the callback stores the finished
				// request so its result can be checked below.
				yield return HttpManager.POSTCoroutine(
					"statistics",
					string.Format("{0}/logs?project=unity-casino&type={1}&status={2}", host, "client", "prod"),
					Encoding.UTF8.GetBytes(message),
					new Dictionary<string, string>() { {"Content-Type", "plain/text"} },
					(HttpManager.Request _Request) => { request = _Request; },
					true,
					true
				);

				if(request.isSuccess) {
					if(m_Logging) {
						Print.Log(string.Format("[StatisticManager] Log event success. Host: '{0}' Message: '{1}'", host, message));
					}

					break;
				} else {
					if(m_Logging) {
						Print.Log(string.Format("[StatisticManager] Log event failed. Error: '{0}' Host: '{1}' Message: '{2}'", request.error, host, message));
					}

					if (index == statisticHosts.Length - 1) {
						// No host accepted this batch, so its messages stay queued for a later send.
						foreach (string m in message.Split('\n')) {
							_Messages.Remove(m);
						}
					}

					// This runs once for each rejecting host, not once per batch.
					if (_Fail != null) { 
						_Fail(); 
					}
				}
			}
		}
		
		// Success runs after all batches; messages of a batch that every host rejected were taken
		// out of _Messages above, so ClearCache keeps them in the queue and the cache.
		if (_Success != null) {
			_Success();
		}
	}

	#endregion

	#region Testability

	/// <summary>
	/// Manual check: serializes a hand-built event through TestEvent, then pushes a real
	/// BUTTON_PRESSED event and starts a send at once.
	/// </summary>
	public void StartTest() {
		Print.LogError("[StatisticManager] Statistic manager test start");
		
		Print.Log("[StatisticManager] Test1");
		EventData eventObject = new EventData() {
			PPID = AppConfig.STATISTIC_PPID,
			Signature = string.Empty,
			SecretKey = AppConfig.STATISTIC_SECRET_ID,
			UID = Account.instance == null ? string.Empty : Account.instance.ID.ToString(),
			EventID = EventID.UNKNOWN,
			OptionUID = string.Empty,
			SessionID = m_ClientSessionID,
			DefaultSessionID = m_DefaultSessionID,
			Params = new Dictionary<string, object> {
				{ "paramKey1", "value1" },
				{ "paramKey2", "value2" }
			}
		};
		
		TestEvent(eventObject);
		
		Print.Log("[StatisticManager] Test2");
		Print.Log("[StatisticManager] PushEvents");
		PushEvent(EventID.BUTTON_PRESSED, new Dictionary<string, object> { {"button", "XXX"} });
		Print.Log("[StatisticManager] Update queue");
		UpdateEventQueue();
	}

	/// <summary>
	/// Only serializes the event and logs it alongside fixed host, port and category values;
	/// nothing goes over the network.
	/// </summary>
	private void TestEvent(EventData _Event) {
		string json = Event2JSON(_Event);
		Print.LogWarning(string.Format("[StatisticManager] test1, Event2JSON: {0}", json));
		
		Print.LogWarning("[StatisticManager] Try to send data to the remote host");

		string host = "statslog.stats.example";
		int port = 1234;
		string category = "client_logs";
		
		Print.Log(string.Format("[StatisticManager] host: {0}, port: {1}, category: {2}", host, port, category));
	}

	/// <summary>
	/// Times pushing _EventNum events against starting the send, wiping the queue and cache before
	/// and after. UpdateEventQueue only starts a coroutine, so sendDataTime covers only the work
	/// done before the coroutine first yields.
	/// </summary>
	private void TestLag(int _EventNum) {
		Print.LogWarning(string.Format("[StatisticManager] LagTest, num: {0}", _EventNum));
	
		ClearCache();

		float startTime = Time.realtimeSinceStartup;
		
		for(int n = 0;  n < _EventNum; ++n) {
			PushEvent(EventID.UNKNOWN, new Dictionary<string, object> { { "paramKey1" + n, "value1" }, {"paramKey2" + n, "value2" } });
		}
		
		float pushTime = Time.realtimeSinceStartup - startTime;

		UpdateEventQueue();

		float totalTime = Time.realtimeSinceStartup - startTime;

		float sendDataTime = totalTime - pushTime;

		Print.LogWarning(string.Format("[StatisticManager] Lag test results - num: {0}, pushTime: {1}, sendDataTime: {2}, totalTime: {3}", _EventNum, pushTime, sendDataTime, totalTime));

		ClearCache();
	}

	#endregion

	#region Data persistance

	/// <summary>
	/// The cache is a single statistic.dat file under the persistent data path.
	/// </summary>
	private string DataPath() {
		return HWPath.Combine(HWPath.PersistentDataPath, "statistic.dat");
	}

	/// <summary>
	/// FileMode.Create replaces any existing file, so each call writes the full queue anew. Write
	/// errors are caught here and logged only when logging is on.
	/// </summary>
	private void CacheDataInFS(string _Data) {
		try {
			FileStream stream = new FileStream(DataPath(), FileMode.Create);
			StreamWriter file = new StreamWriter(stream);
			file.WriteLine(_Data);
			file.Dispose();
			stream.Dispose();
		} catch(Exception e) {
			if(m_Logging) {
				Print.LogError("[StatisticManager] CacheDataInFS exception: " + e.Message);
			}
		}
	}
	
	/// <summary>
	/// Returns the empty cache form when the file is missing or cannot be read, so RestoreCache
	/// gets parseable input in those cases.
	/// </summary>
	private string ReadDataFromFS() {
		string result = "{\"messages\":[]}";
		
		try {
			if(!File.Exists(DataPath())) {
				return result;
			}

			FileStream stream = new FileStream(DataPath(), FileMode.Open);
			StreamReader file = new StreamReader(stream);
			result = file.ReadToEnd();
			file.Dispose();
			stream.Dispose();
		} catch(Exception e) {
			if(m_Logging) {
				Print.LogError("StatisticManager ReadDataFromFS exception: " + e.Message);
			}
		}
		
		return result;
	}

	#endregion

	#region API

	/// <summary>
	/// Requests the server time and pushes it minus the local Unix millisecond time; for example,
	/// 1,000,250 against 1,000,000 gives 250. The event is pushed only when the reply arrives.
	/// </summary>
	public static void LogTimeDiff() {
		GameClient.instance.Send(new Network.Packets.GetTime(
			delegate(long _ServerTime) {
				instance.PushEvent(EventID.DIFF_TIME, new Dictionary<string, object>{{ "time_diff", _ServerTime - Utility.GetUnixMilliTimeStamp() }});
			},
			null,
			null
			)
		);
	}

	/// <summary>
	/// Keeps at most one reachability watcher; calls made while it runs have no effect.
	/// </summary>
	public static void LogConnectionStart() {
		if (instance.m_ReachabilityCoroutine == null) {
			instance.m_ReachabilityCoroutine = instance.StartCoroutine(instance.CheckReachability());
		}
	}

	/// <summary>
	/// Stops the watcher if one exists and clears the handle so LogConnectionStart can start a new
	/// one.
	/// </summary>
	public static void LogConnectionStop() {
		if (instance.m_ReachabilityCoroutine != null) {
			instance.StopCoroutine(instance.m_ReachabilityCoroutine);
		}
		instance.m_ReachabilityCoroutine = null;
	}

	public static void LogDialogEnableNotificationsShown() {
		instance.PushEvent(EventID.ENABLE_PUSH_NOTIFICATIONS_DIALOG_SHOWN, new Dictionary<string, object>());
	}

	public static void LogDialogEnableNotificationsCloseClicked(bool _DontShow) {
		// The checkbox state is sent as 1 or 0.
		instance.PushEvent(EventID.ENABLE_PUSH_NOTIFICATIONS_CLOSE_CLICKED, new Dictionary<string, object> { 
			{ "dont_show", _DontShow ? 1 : 0 }
		});
	}

	public static void LogSocialLoginRewardDialogExistsShown() {
		instance.PushEvent(EventID.SOCIAL_LOGIN_REWARD_DIALOG_EXISTS_SHOWN, new Dictionary<string, object>());
	}

	public static void LogSocialLoginRewardDialogExistsKeepClicked() {
		instance.PushEvent(EventID.SOCIAL_LOGIN_REWARD_DIALOG_EXISTS_KEEP_CLICKED, new Dictionary<string, object>());
	}

	public static void LogSocialLoginRewardDialogExistsSwitchClicked() {
		instance.PushEvent(EventID.SOCIAL_LOGIN_REWARD_DIALOG_EIXSTS_SWITCH_CLICKED, new Dictionary<string, object>());
	}

	public static void LogSocialLoginRewardCloseClicked() {
		instance.PushEvent(EventID.SOCIAL_LOGIN_REWARD_CLOSE_CLICKED, new Dictionary<string, object>());
	}

	public static void LogSocialLoginRewardLoginClicked() {
		instance.PushEvent(EventID.SOCIAL_LOGIN_REWARD_LOGIN_CLICKED, new Dictionary<string, object>());
	}

	public static void LogDialogEnableNotificationsOkClicked() {
		instance.PushEvent(EventID.ENABLE_PUSH_NOTIFICATIONS_OK_CLICKED, new Dictionary<string, object>());
	}

	/// <summary>
	/// A null cell is logged as an empty array of cell types.
	/// </summary>
	public static void LogRuletteBets(long _Amount, Cell _FromCell, Cell _ToCell) {
		instance.PushEvent(EventID.ROULETTE_BETS, new Dictionary<string, object>{
			{ "amount", _Amount }, 
			{ "from_cells", _FromCell == null ? new CellType[]{} : _FromCell.Types.ToArray() }, 
			{ "target_cells", _ToCell == null ? new CellType[]{} : _ToCell.Types.ToArray() }});
	}

	public static void LogStaticBannerWatched(string _Reason, string _PlaceId, string _Name, double _ChipsBonus, string _WatchingTime, string _Description) {
		instance.PushEvent(EventID.STATIC_BANNER_WATCHED, new Dictionary<string, object>{
			{ "reason", _Reason }, 
			{ "place_id", _PlaceId },
			{ "name", _Name },
			{ "chips_bonus", _ChipsBonus },
			{ "watching_time", _WatchingTime },
			{ "desciption", _Description }});
	}

	/// <summary>
	/// Strips spaces and parentheses from the vector text, so "(12.0, 34.5)" becomes "12.0,34.5".
	/// The name passed on is the part after the first dot, so "Panel.Play" logs as "Play". An id
	/// with no dot, or starting with a dot, is used whole. The full id is kept under hash_button.
	/// </summary>
	public static void LogButtonPressed(string _ButtonID, Vector2 _Crd) {
		string sCrd = _Crd
			.ToString()
			.Replace(" ", string.Empty)
			.Replace("(", string.Empty)
			.Replace(")", string.Empty);

		Dictionary<string, object> _Params = new Dictionary<string, object> {
			{"hash_button", _ButtonID},
			{"crd", sCrd}
		};

		LogUIButtonClick(_ButtonID.IndexOf('.') > 0 ? _ButtonID.Remove(0, _ButtonID.IndexOf('.') + 1) : _ButtonID, _Params);
	}

	public static void LogTakeScreenshot() {
		instance.PushEvent(EventID.TAKE_SCREENSHOT, new Dictionary<string, object>());
	}
	
	public static void LogAdvertizeBannerClicked(string _Url) {
		instance.PushEvent(EventID.ADVERTIZE_BANNER_CLICKED, new Dictionary<string, object> { { "link", _Url } });
	}
	
	public static void LogRouletteTutorialFinished() {
		instance.PushEvent(EventID.ROULETTE_TUTORIAL_FINISHED, new Dictionary<string, object>());
	}
	
	/// <summary>
	/// Limit and amount are sent as strings from double.ToString, so their format follows the
	/// current culture.
	/// </summary>
	public static void LogMinBetError(string _CellID, double _CellLimit, double _Amount) {
		instance.PushEvent(EventID.MIN_BET_ERROR, new Dictionary<string, object> { { "cell_id", _CellID }, { "limit", _CellLimit.ToString() }, { "amount", _Amount.ToString() } });
	}
	
	public static void LogMaxBetError(string _CellID, double _CellLimit, double _Amount) {
		instance.PushEvent(EventID.MAX_BET_ERROR, new Dictionary<string, object> { { "cell_id", _CellID }, { "limit", _CellLimit.ToString() }, { "amount", _Amount.ToString() } });
	}
	
	/// <summary>
	/// The chip type is sent as its enum name.
	/// </summary>
	public static void LogMakeBetWithChip(string _CellID, double _Amount, ChipType _Type) {
		instance.PushEvent(EventID.MAKE_BET_WITH_CHIP, new Dictionary<string, object> { { "cell_id", _CellID }, { "amount", _Amount.ToString() }, { "chip_type", _Type.ToString() } });
	}
	
	public static void LogMakeBetWithAnonce(string _AnonceID, double _Amount, ChipType _Type) {
		instance.PushEvent(EventID.MAKE_BET_WITH_ANONCE, new Dictionary<string, object> { { "anonce_ID", _AnonceID }, { "amount", _Amount.ToString() }, { "chip_type", _Type.ToString() } });
	}
	
	public static void LogGiftShop() {
		instance.PushEvent(EventID.GOTO_GIFT_SHOP, new Dictionary<string, object>());	
	}
	
	public static void LogChipsStore() {
		instance.PushEvent(EventID.GOTO_CHIPS_STORE, new Dictionary<string, object>());	
	}

	/// <summary>
	/// Sends device, account and display identifiers in one event, with the OS version URL-escaped.
	/// </summary>
	public static void LogDiffData() {
		instance.PushEvent(
			EventID.DIFF_DATA, 
			new Dictionary<string, object> { 
				{ "mac_adress", HWUtils.getMacAddr() }, 
				{ "open_udid", HWUtils.getOpenUDID() },
				{ "vendor_id", HWUtils.getVendorID() },
				{ "adsid", HWUtils.getAdsID() },
				{ "magic", Account.instance.Magic },
				{ "tapjoyid", AppConfig.TAPJOY_APP_ID },
				{ "bundle_id", HWUtils.getBundleIdentifier() },
				{ "version", HWUtils.getBundleVersion() },
				{ "user_id", Account.instance == null ? string.Empty : Account.instance.ID.ToString() },
				{ "lang", HWUtils.getLanguageCode() },
				{ "region", HWUtils.getCountryCode() },
				{ "layout", AppConfig.IS_HD ? "hd" : "sd" },
				{ "device_type", SystemInfo.deviceModel },
				{ "device_category", HWUtils.getDeviceCategory() },
				{ "screen_width", Screen.width },
				{ "screen_height", Screen.height },
				{ "diagonal", HWUtils.getDeviceDiagonal() },
				{ "os_version", WWW.EscapeURL(HWUtils.getOSVersion()) },
			}
		);
	}
	
	/// <summary>
	/// Maps a provider status to an event. VIDEO_ANSWER carries type "1" on success and "0" on
	/// failure. A status not listed here pushes nothing, although the parameters are still built.
	/// device_ids comes from DeviceIDs and is null when it could not be read.
	/// </summary>
	public static void LogVideoOfferEvent(VideoProvider.Status _EventId, string _ProviderID) {
		EventID? eventIDToPush = null;
		string resultType = string.Empty;
		switch (_EventId) {
			case VideoProvider.Status.VIDEO_REQUESTED:
                eventIDToPush = EventID.VIDEO_REQUEST;
                break;
			case VideoProvider.Status.VIDEO_REQUEST_SUCCESS:
                eventIDToPush = EventID.VIDEO_ANSWER;
                resultType = "1";
                break;
			case VideoProvider.Status.VIDEO_REQUEST_FAIL:
                eventIDToPush = EventID.VIDEO_ANSWER;
                resultType = "0";
                break;
			case VideoProvider.Status.VIDEO_PLAY_START:
                eventIDToPush = EventID.VIDEO_START_VIDEO;
                break;
			case VideoProvider.Status.VIDEO_PLAY_FINISH:
                eventIDToPush = EventID.VIDEO_FIN_VIDEO;
                break;
		}
		
		Dictionary<string, object> eventParams = new Dictionary<string, object>{{ "bundle_id", HWUtils.getBundleIdentifier() },
												{ "os_version", WWW.EscapeURL(HWUtils.getOSVersion()) },
                                                {"version", HWUtils.getBundleVersion() },
												{ "provider_id", _ProviderID },
												{ "device_ids", DeviceIDs }};
		if (resultType != string.Empty) {
			eventParams["type"] = resultType;
		}
		
		if (eventIDToPush != null) {
			instance.PushEvent(eventIDToPush.Value, eventParams);
		}
	}

	public static void LogConnectSocial(bool _Success, string _SocialNetwork) {
		Dictionary<string, object> args = new Dictionary<string, object> {
			{ "social_network", _SocialNetwork },
			{ "type", _Success ? "1" : "0" }
		};
		
		instance.PushEvent(EventID.SOCIAL_CONNECT, args);
	}
	
	/// <summary>
	/// The friend's name and picture URL are sent only as MD5 hashes.
	/// </summary>
	public static void LogInviteSocialFriend(string _SocialNetwork, SocialFriend _Friend) {
		Dictionary<string, object> args = new Dictionary<string, object> {
			{ "social_network", _SocialNetwork },
			{ "name_hash", MD5Utility.MD5.GetMD5String(_Friend.Name) },
			{ "picture_url_hash", MD5Utility.MD5.GetMD5String(_Friend.PictureUrl) }
		};
	
		instance.PushEvent(EventID.SOCIAL_INVITE, args);
	}

	/// <summary>
	/// Same parameters as LogInviteSocialFriend, under the invite button event.
	/// </summary>
	public static void LogSocialInviteButton(string _SocialNetwork, SocialFriend _Friend) {
		Dictionary<string, object> args = new Dictionary<string, object> {
			{ "social_network", _SocialNetwork },
			{ "name_hash", MD5Utility.MD5.GetMD5String(_Friend.Name) },
			{ "picture_url_hash", MD5Utility.MD5.GetMD5String(_Friend.PictureUrl) }
		};
		
		instance.PushEvent(EventID.SOCIAL_INVITE_BUTTON, args);
	}

	/// <summary>
	/// Skips null or empty lists. The type comes from the first tier only, formatted with "d" as
	/// the enum's numeric value. Each tier becomes a dictionary in which most keys appear only when
	/// the field is non-empty or positive. The price goes under priceInCoins or itemPrice depending
	/// on BuyForCoins, and amount and badge type are always present.
	/// </summary>
	public static void LogTiersLoaded(List<PaymentManager.StoreTier> _ItemsList)
	{
		if (_ItemsList == null || _ItemsList.Count == 0)
		{
			return;
		}

		Dictionary<string, object> eventParams = new Dictionary<string, object>
		{
			{ "type", _ItemsList[0].Type.ToString("d").ToLowerInvariant() }, 
			{ "items", _ItemsList.Select(tier => {
                Dictionary<string, object> itemParams = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(tier.Title))
                {
                    itemParams.Add("itemName", tier.Title);
                }
                if (!string.IsNullOrEmpty(tier.ItemID))
                {
                    itemParams.Add("itemId", tier.ItemID);
                }
                if (!string.IsNullOrEmpty(tier.CustomItemDesc))
                {
                    itemParams.Add("customItemTitle", tier.CustomItemDesc);
                }
                if (!string.IsNullOrEmpty(tier.Title))
                {
                    itemParams.Add("waresid", tier.WaresID);
                }
                if (!string.IsNullOrEmpty(tier.Title))
                {
                    itemParams.Add("playphoneID", tier.PlayphoneID);
                }
                if (tier.BonusMax > 0)
                {
                    itemParams.Add("maxMultiplier", tier.BonusMax);
                }
                if (tier.BonusCur > 0)
                {
                    itemParams.Add("bonusMultiplier", tier.BonusCur);
                }
                if ( tier.SaleLeftTime > 0 )
                {
                    itemParams.Add("saleLeftTime", tier.SaleLeftTime);
                }
                if (tier.BuyForCoins)
                {
                    itemParams.Add("priceInCoins", tier.Cost);
                }
                else
                {
                    itemParams.Add("itemPrice", tier.Cost);
                }
                itemParams.Add("itemAmount", tier.Amount);
                itemParams.Add("badgeTypeId", tier.BadgeTypeID);
                return itemParams;
            }).ToList() }
		};

		instance.PushEvent(EventID.STORE_TIERS_LOADED, eventParams);
	}
	
	public static void LogBuyButtonClicked(string TierId)
	{
		instance.PushEvent(EventID.STORE_BUY_BUTTON_CLICKED, new Dictionary<string, object>
		                   {{"tier", TierId}});
	}
	
	/// <summary>
	/// Maps true to "no", false to "yes", and a missing value to "close".
	/// </summary>
	public static void LogNoviceAnswer(bool? _IsNovice) {
		instance.PushEvent(EventID.NOVICE_ANSWER, new Dictionary<string, object> {
			{ "answer", _IsNovice.HasValue ? (_IsNovice == true ? "no" : "yes") : "close" }
		});
	}

	public static void LogErrorMessage(string _ErrorKey) {
		var param = new Dictionary<string, object> {
			{ "error_key", _ErrorKey }
		};
		
		instance.PushEvent(EventID.ERROR_MESSAGE, param);
	}

	/// <summary>
	/// Pushes once per process with the milliseconds since startup, so 2.3456 s gives 2345. It then
	/// flushes at once instead of waiting for the periodic send.
	/// </summary>
	public static void LogApplicationLaunched() {
		if (m_ApplicationLaunched) {
			return;
		}

		instance.PushEvent(EventID.APPLICATION_LAUNCHED, new Dictionary<string, object> {
			{ "launching_time", Mathf.FloorToInt(Time.realtimeSinceStartup * 1000) },
		});

		instance.FlushEventQueue();
		m_ApplicationLaunched = true;

	}

	/// <summary>
	/// Like the launch event but without a flush, so it waits for the next periodic send.
	/// </summary>
	public static void LogApplicationLoaded(string _Context) {
		if (m_ApplicationLoaded) {
			return;
		}

		instance.PushEvent(EventID.APPLICATION_LOADED, new Dictionary<string, object> {
			{ "loading_time", Mathf.FloorToInt(Time.realtimeSinceStartup * 1000) },
			{ "context", _Context }
		});

		m_ApplicationLoaded = true;
	}
	
	public static void LogQuestWindowsOpened() {
		instance.PushEvent(EventID.DAILY_QUEST_WINDOW_OPENED, new Dictionary<string, object> {});
	}
	
	/// <summary>
	/// A spectator is logged as "watcher", a seated player as "join".
	/// </summary>
	public static void LogTableJoined(bool _IsSpectator) {
		instance.PushEvent(EventID.TABLE_JOINED, new Dictionary<string, object> { {"status", _IsSpectator ? "watcher" : "join"} });
	}

	public static void LogPokerTutorialFinished(int _Step) {
		instance.PushEvent(EventID.POKER_TUTORIAL_FINISHED, new Dictionary<string, object> { {"step", _Step} });
	}

	/// <summary>
	/// The game id is cast through uint to int before sending.
	/// </summary>
	public static void LogFriendStartedPlayingNotification(ulong _UserID, GameID _GameID) {
		instance.PushEvent(EventID.FRIEND_START_PLAYING_NOTIFICATION, new Dictionary<string, object> {
			{"user_id", _UserID},
			{"game_id", (int)(uint)_GameID}
		});
	}
	
	public static void LogFriendsOnlineNotification(ulong _UserID, GameID _GameID) {
		instance.PushEvent(EventID.FRIEND_ONLINE_NOTIFICATION, new Dictionary<string, object> {
			{"user_id", _UserID},
			{"game_id", (int)(uint)_GameID}
		});
	}

	/// <summary>
	/// Buttons named in RemoteConfig.LogPressButtonDisabled are not logged. button_id and layout
	/// are added first, so an extra parameter with either key is dropped with a warning instead of
	/// replacing them.
	/// </summary>
	public static void LogUIButtonClick(string _ButtonName, Dictionary<string, object> _Params = null) {
		if (RemoteConfig.LogPressButtonDisabled.Contains(_ButtonName)) {
			return;
		}

		var result = new Dictionary<string, object> {
			{ "button_id", _ButtonName },
			{ "layout", AppConfig.IS_HD ? "hd" : "sd" }
		};
		
		if (_Params != null) {
			foreach (var elem in _Params) {
				if (!result.ContainsKey(elem.Key)) {
					result.Add(elem.Key, elem.Value);
				} else {
					Print.LogWarning(string.Format("[StatisticManager] Invalid params in BUTTON_PRESSED event. Param name {0} already exist.", elem.Key));
				}
			}
		}

		instance.PushEvent(EventID.BUTTON_PRESSED, result);
	}

	/// <summary>
	/// Wraps the user and game ids as parameters of a plain button click, casting the game id
	/// through uint to int.
	/// </summary>
	public static void LogUIButtonClick(string _ButtonName, ulong _UserID, GameID _GameID) {
		Dictionary<string, object> _Params = new Dictionary<string, object> { {"user_id", _UserID}, {"game_id", (int)(uint)_GameID} };
		LogUIButtonClick(_ButtonName, _Params);
	}

	/// <summary>
	/// The place is "player" whenever a table is given; otherwise it is "account", "friend" or
	/// "stranger" from the player's flags. A null player gives user_id ulong.MaxValue. Extra pairs
	/// overwrite keys of the same name, then the event goes out as a button click named "profile_"
	/// plus _Value.
	/// </summary>
	public static void LogUIProfileEvent(PlayerInfo _Player, Table _Table, string _Value, params KeyValuePair<string, object>[] _Params) {
		string place;
		if (_Table.IsNotNULL())
			place = "player";
		else if (_Player.IsAccount)
			place = "account";
		else if (_Player.IsFriend)
			place = "friend";
		else
			place = "stranger";

		var Params = new Dictionary<string, object> { { "place", place }, { "user_id", _Player != null ? _Player.ID : ulong.MaxValue } };
		foreach (var param in _Params)
			Params[param.Key] = param.Value;
		LogUIButtonClick(string.Format("profile_{0}", _Value), Params);
	}
	
	/// <summary>
	/// Adds the foldout and top-item-click flags as extra parameters of the profile event.
	/// </summary>
	public static void LogUIProfilePageOpen(PlayerInfo _Player, Table _Table, string _Name, bool _Foldout = false, bool _TopItemClick = false) {
		LogUIProfileEvent(_Player, _Table, _Name, new KeyValuePair<string, object>("foldout", _Foldout), new KeyValuePair<string, object>("top_item_click", _TopItemClick));
	}
	
	public static void LogCollectionState(PlayerInfo _Player, double _TimeLeft, ulong _CollectionID, double _Reward) {
		instance.PushEvent(EventID.COLLECTION_STATE, new Dictionary<string, object> {
			{ "time_left", _TimeLeft },
			{ "collection_id", _CollectionID },
			{ "reward", _Reward },
		});
	}

	/// <summary>
	/// Logged as a button click, so RemoteConfig.LogPressButtonDisabled can suppress it.
	/// </summary>
	public static void LogTournamentListOpen(string _From) {
		LogUIButtonClick("tournament_list_open", new Dictionary<string, object> { { "from", _From } });
	}

	public static void LogTournamentBuyinOpen(string _From) {
		LogUIButtonClick("tournament_buyin_open", new Dictionary<string, object> { { "from", _From } });
	}
	
	/// <summary>
	/// Nests the weights under button_weights in a button click event.
	/// </summary>
	public static void LogUIMinibuttonClick(string _ButtonName, Dictionary<string, int> _Weights) {
		var _Params = new Dictionary<string, object> { { "button_weights", _Weights } };
		LogUIButtonClick(_ButtonName, _Params);
	}
	
	public static void LogUIMinibuttonWeights(Dictionary<string, int> _Weights) {
		instance.PushEvent(EventID.MINIBUTTONS_WEIGHTS, new Dictionary<string, object> { { "button_weights", _Weights } });
	}

	/// <summary>
	/// Days are keyed by position as "0", "1" and so on, each with type, quantity and level as
	/// strings. A null claimed prize gives an empty collect object. next_time is in seconds, so 1 h
	/// 30 min gives 5400.
	/// </summary>
	public static void LogDailyBonus3Show(bool _AutoOpen, MarathonPrize[] _Days, MarathonPrize _Claimed, TimeSpan _NextTime) {
		var days = new Dictionary<string, Dictionary<string, string>>();
		int index = 0;
		foreach (var day in _Days) {
			var item = new Dictionary<string, string> {
				{"type", day.Type},
				{"value", day.Quantity.ToString()},
				{"day", day.Level.ToString()}
			};
			days.Add(index.ToString(), item);
			index++;
		}

		var claimed = new Dictionary<string, string>();
		if (_Claimed != null) {
			claimed["type"] = _Claimed.Type;
			claimed["value"] = _Claimed.Quantity.ToString();
			claimed["day"] = _Claimed.Level.ToString();
		}

		var parameters = new Dictionary<string, object> {
			{ "auto_open", _AutoOpen ? 1 : 0 },
			{ "days", days },
			{ "collect", claimed },
			{ "next_time", _NextTime.TotalSeconds },
		};
		instance.PushEvent(EventID.DAILY_BONUS3_SHOW, parameters);
	}

	/// <summary>
	/// Sent as the integer value of the close type.
	/// </summary>
	public static void LogDailyBonus3Hide(UIMarathon.CloseType _CloseType) {
		var parameters = new Dictionary<string, object> {
			{ "type", (int)_CloseType },
		};
		instance.PushEvent(EventID.DAILY_BONUS3_CLOSE, parameters);
	}

	public static void LogRateMe(int _Type) {
		instance.PushEvent(EventID.RATE_ME, new Dictionary<string, object>{{"type", _Type}});
	}
	
	public static void LogSupportProblemSolvedAnswered(bool _YES) {
		// The answer is sent as "1" or "0".
		instance.PushEvent(EventID.SUPPORT_PROBLEM_SOLVED_ANSWERED, new Dictionary<string, object>{{"answer", _YES?"1":"0"}});
	}
	
	public static void LogSupportProblemSolvedShowen() {
		instance.PushEvent(EventID.SUPPORT_PROBLEM_SOLVED_SHOWEN, new Dictionary<string, object>());
	}

	/// <summary>
	/// Keeps only installed app ids that, once lowercased, contain an entry of the fixed list
	/// below. It sorts them and hashes the comma-joined result. The event is pushed, and the hash
	/// stored in player prefs, only when the hash differs from the stored one, so an unchanged set
	/// logs nothing on later calls.
	/// </summary>
	public static void LogInstalledApps() {
		Func<string, bool> validator = (s) => {
			string[] registeredBundles = new string[] { 
			"com.fennorel.blackjack",
			"com.fennorel.roulettist",
			"air.com.playtika.slotomania", 
			"com.pacificinteractive.HouseOfFun",
			"com.productmadness.hovmobile",
			"com.williamsinteractive.jackpotparty",
			"com.ddi",
			"com.zynga.wizardofoz",
			"air.com.buffalo_studios.newflashbingo",
			"com.ballytechnologies.quickhitslots",
			"com.zynga.hititrich",
			"com.gsn.android.casino",
			"com.huuuge.casino.slots",
			"com.murka.scatterslots",
			"com.playstudios.myvegas",
			"com.williamsinteractive.goldfish",
			"com.zynga.wonka",
			"com.playstudios.mykonami",
			"com.playstudios.popslots",
			"com.facebook.katana",
			"com.instagram.android",
			"com.snapchat.android",
			"com.twitter.android",
			"com.viber.voip",
			"com.whatsapp",
			"com.hulu.plus",
			"com.netflix.mediaclient",
			"com.hbo.hbonow",
			"com.pandora.android",
			"com.spotify.music",
			"com.ubercab",
			"com.badoo.mobile",
			"com.tinder",
			"com.nianticlabs.pokemongo",
			"com.epicwaronline.ms",
			"com.machinezone.gow",
			"com.supercell.clashroyale",
			"air.ru.crazypanda.wpc",
			"com.pyrsoftware.pokerstars.net",
			"com.playtika.wsop.gp",
			"com.boyaa.androidmarketru",
			"com.zynga.livepoker",
			"com.socialquantum.pokerjet",
			"com.zynga.livepokerclassic",
			"com.doubleugames.DoubleUCasino",
			"com.selfawaregames.acecasino",
			"com.playtika.caesarscasino",
			"com.sharkparty.slots",
			"com.slots.best.android",
			"com.cervomedia.spw",
			"com.supercell.boombeach", 
			"com.supercell.clashofclans",
			"com.ru.cjjd.sea", 
			"poker",
			"casino",
			"slots",
			"roulette",
			"blackjack" };

			foreach (string item in registeredBundles) {
				if (s.ToLowerInvariant().Contains(item)) {
					return true;
				}
			}

			return false;
		};
		// The installed applications arrive as one comma-separated string.
		List<string> apps = HWUtils.getInstalledApplications().Split(new char[] { ',' }).Where(validator).ToList();

		apps.Sort();
		string hash = Utility.GetMD5Hash(string.Join(",", apps.ToArray()));

		if(PlayerPrefsController.GetString("INSTALLED_APPS_HASH", string.Empty) != hash) {
			instance.PushEvent(EventID.INSTALLED_APPS, new Dictionary<string, object> { { "apps", apps } });
			PlayerPrefsController.SetString("INSTALLED_APPS_HASH", hash);
		}
	}

	public static void LogStoreFreeChipsContentShown() {
		instance.PushEvent(EventID.STORE_FREE_CHIPS_CONTENT_SHOWN, new Dictionary<string, object>{});
	}

	public static void LogStoreOfferwallClicked(string _AdvertiseID) {
		instance.PushEvent(EventID.STORE_OFFERWALL_CLICKED, new Dictionary<string, object>{{"advertise_id", _AdvertiseID}});
	}

	public static void LogRemotePush(string _PushID) {
		instance.PushEvent(EventID.REMOTE_PUSH, new Dictionary<string, object>{{"push_id", _PushID}});
	}

	/// <summary>
	/// The three settings are sent as booleans.
	/// </summary>
	public static void LogRemotePushState(bool _PushState, bool _SoundState, bool _BadgeState) {
		instance.PushEvent(EventID.REMOTE_PUSH_STATE, new Dictionary<string, object>{
			{"push_state", _PushState}, {"sound_state", _SoundState}, {"badge_state", _BadgeState}});
	}

	public static void LogGamePaused() {
		instance.PushEvent(EventID.GAME_PAUSED, new Dictionary<string, object>{});
	}

	public static void LogGameUnpaused() {
		instance.PushEvent(EventID.GAME_UNPAUSED, new Dictionary<string, object>{});
	}
	#endregion
}
