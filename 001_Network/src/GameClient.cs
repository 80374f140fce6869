/*
 * Keeps one client connection to the game server, plus a small HTTP/1.0 client used to find that
 * server. Connect either opens a Network.NetState to an endpoint that is already known or first
 * asks a lookup service for a host and port. The answer comes back through callbacks that set
 * m_ServerResolved and m_WaitForReconnect. Update reads those flags on the next frame to connect
 * or retry, sends a GetTime ping while the link is idle, and runs finished requests and buffered
 * server events. Requests stay in m_Requests from Send until they are answered, resent, cancelled
 * or timed out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Класс, отвечающий за обращение к серверу
/// </summary>
[AddComponentMenu("Scripts/Network/GameClient")]
public class GameClient : MonoBehaviour
{
    #region Private constants
    /// <summary>
    /// Seconds to wait for a lookup reply before ResolveServerTimeout marks the attempt failed.
    /// </summary>
    private const float RESOLVE_SERVER_TIMEOUT = 5.0f;
    /// <summary>
    /// Lookup attempts per round before falling back. It also sizes the cm-host suffix range: 4
    /// gives suffixes 1 to 3.
    /// </summary>
    private const int RESOLVING_TRY_NUM = 4;
    /// <summary>
    /// Seconds a sent request may wait for its answer, measured on m_NetState.Time, before
    /// CheckPackagesTimeout cancels it.
    /// </summary>
    private const float PACKET_TIMEOUT = 30.0f;
    /// <summary>
    /// Seconds after Connect before NotifyFailedConnection fires, unless Update sees the state
    /// Running first and cancels it.
    /// </summary>
    private const float CONNECTION_TIMEOUT = 15.0f;
    private const string CONNECTION_SECRET = "CONNECTION_SECRET_PLACEHOLDER";
    /// <summary>
    /// Idle time since the last send after which Update sends a GetTime packet to keep the link
    /// alive and measure ping.
    /// </summary>
    private const double TIMEOUT_SEND_GETTIME = (double)7; //7 секунд
    /// <summary>
    /// Silence since the last receive after which Update drops the connection, checked only while
    /// no ping is due.
    /// </summary>
    private const double TIMEOUT_RECV_DISCONNECT = (double)15; //15 секунд
    #endregion

    #region Public classes
    /// <summary>
    /// Класс клиента
    /// </summary>
    public static GameClient instance;
    #endregion
    
    #region Private fields
    /// <summary>
    /// Live connection, or null when disconnected; every path that drops the connection disposes it
    /// and sets it back to null.
    /// </summary>
    private Network.NetState m_NetState;
    /// <summary>
    /// Outstanding requests keyed by packet ID; Send adds them and ProcessNetState, ResendRequests,
    /// ClearRequests and CheckPackagesTimeout take them out.
    /// </summary>
    private Dictionary<Int32, Network.Packet> m_Requests = new Dictionary<Int32, Network.Packet>();

    private bool m_ServerResolved = false;
    /// <summary>
    /// Host suffixes already tried in the current round, so GetCMUrl does not pick the same cm host
    /// twice in a row.
    /// </summary>
    private List<Int32> m_CMResolveFailMap = new List<Int32>();
    /// <summary>
    /// Generation counter for lookups. Each lookup captures its value, and Disconnect or a timeout
    /// raises it so late replies are ignored.
    /// </summary>
    private int m_CMResolveID          = 0;
    /// <summary>
    /// Lookup attempts in the current round; GetCMUrl increments it and the success callbacks reset
    /// it.
    /// </summary>
    private int m_ResolveAttemptCounter = 0;
    
    private DnsEndPoint m_EndPoint = new DnsEndPoint("203.0.113.10", 2043);
    
    /// <summary>
    /// Set by the lookup callbacks and the timeout, and read and cleared by Update, which then
    /// connects or retries.
    /// </summary>
    private bool m_WaitForReconnect = false;

    /// <summary>
    /// Server ID sent in the lookup query; empty asks the lookup service for its default server.
    /// </summary>
    private string m_ServerID = String.Empty;
    private string m_LastConnectedServerID = String.Empty;

    /// <summary>
    /// Server time minus local time in ms. For example, a server stamp of 1000500 against a local
    /// 1000000 gives 500.
    /// </summary>
    private long   m_ClientServerTimeDiff = 0;
    private Integral m_PingTime = new Integral(2);
    #endregion

    #region Private fields
    /// <summary>
    /// Event parsers asked in order by ProcessEvent; the first one that returns an action handles
    /// the packet.
    /// </summary>
    private Network.NetEvent[] m_Events = new Network.NetEvent[]
    {
        new Network.EventNotify(),
        new Network.EventServer()
    };
    /// <summary>
    /// Actions parsed from server events, queued by ProcessEvent and run by ProcessNetState under
    /// the same lock.
    /// </summary>
    private Queue<Action> m_EventBuffer = new Queue<Action>();
    /// <summary>
    /// Preset endpoint that, when set, replaces the HTTP lookup; m_CleanServerInfo makes it apply
    /// only once.
    /// </summary>
    private DnsEndPoint m_LaunchServerInfo;
    private bool m_CleanServerInfo;
    #endregion

    #region Public properties
    public DnsEndPoint EndPoint
    {
        get { return m_EndPoint; }
    }
    
    public bool IsConnected
    {
        get
        {
            // Counts only Running as connected; Connecting, Disconnect and CantConnect all count
            // as not connected.
            return m_NetState != null && m_NetState.State == Network.NetState.Status.Running;
        }
    }
    public float PingTime { get { return m_PingTime.Average; } }
    public string ConnectedServerID { get; set; }
    /// <summary>
    /// Синхронизированное с сервером текущее время в миллисекундах
    /// </summary>
    public Int64 ServerTime 
    { 
        // Local Unix ms shifted by the offset learned from the last GetTime reply; before any
        // reply the offset is 0.
        get { return Utility.GetUnixMilliTimeStamp() + m_ClientServerTimeDiff; } 
    }

    public Int64 ClientTime
    {
        get { return Utility.GetUnixMilliTimeStamp(); }
    }

    private string ServerRequestCommandHttp
    {
        get
        {
            var command = String.Empty;
            // An APP_ID not listed leaves the command empty, so the path starts with "/?server=".
            switch (AppConfig.APP_ID)
            {
                case GameID.POKER:
                    command = "Poker";
                    break;
                case GameID.ROULETTE:
                    command = "Roulette";
                    break;
                case GameID.BLACKJACK:
                    command = "Blackjack";
                    break;
                case GameID.CASINO:
                    command = "Casino";
                    break;
            }
            // Builds, for example, "/Poker?server=ID&rand=N&json=1&". The trailing '&' lets
            // callers append Utility.GetRequestParams(). The random number makes each query URL
            // different.
            return string.Format("/{0}?server={1}&rand={2}&json=1&", command, m_ServerID, Utility.LongRandom(0, Int64.MaxValue, new System.Random()));
        }
    }
    #endregion

    #region Unity methods
    void Awake()
    {
        // The last instance to wake up becomes the static instance that other code uses.
        instance = this;
    }

    private void OnApplicationQuit()
    {
        Print.Log("[GameClient] Application quit");
        // Both flags false, so no Quit packet is sent; the connection is only disposed.
        Disconnect(false, false);
    }

    void Update()
    {
        // Lookup succeeded: reset the attempt count and open the connection this frame.
        if (m_ServerResolved && m_WaitForReconnect)
        {
            Print.Log(string.Format("m_resolved: {0}, waitForReconnect: {1}", m_ServerResolved, m_WaitForReconnect));
            Print.Log("GameClient connect 2");
            m_ResolveAttemptCounter = 0;
            Connect(false);
            m_WaitForReconnect = false;
        }
        // Lookup failed or timed out. Retry until RESOLVING_TRY_NUM attempts have been made. After
        // that, if a specific server was asked for, drop that ID and start again with the default.
        // Only with no ID does the failure get reported.
        if (!m_ServerResolved && m_WaitForReconnect)
        {
            Print.Log(string.Format("m_resolved: {0}, waitForReconnect: {1}", m_ServerResolved, m_WaitForReconnect));
            m_WaitForReconnect = false;
            if (m_ResolveAttemptCounter < RESOLVING_TRY_NUM)
                ResolveServerHostHttp();
            else
            {
                m_ResolveAttemptCounter = 0;
                if (!string.IsNullOrEmpty(m_ServerID))
                {
                    m_ServerID = string.Empty;
                    m_LastConnectedServerID = string.Empty;
                    ResolveServerHostHttp();
                }
                else
                    NotifyFailedConnection();
            }
        }
        if (m_NetState == null)
            return;
        
        if (m_NetState.State == Network.NetState.Status.Running)
        {
            // A pending failure timer means this is the first Running frame since Connect, so
            // report success once and cancel the timer.
            if (IsInvoking("NotifyFailedConnection"))
                NotifySuccessConnection();

            // State is checked again before each step because a handler run earlier this frame may
            // have disconnected.
            if(m_NetState != null && m_NetState.State == Network.NetState.Status.Running)
                ProcessNetState();

            if (m_NetState != null && m_NetState.State == Network.NetState.Status.Running)
            {
                DateTime tmp = DateTime.Now;
                // LastSendedTime and LastReceivedTime are compared as DateTime ticks against
                // DateTime.Now.
                TimeSpan tmpSendTime = new TimeSpan(tmp.Ticks - m_NetState.LastSendedTime);
                TimeSpan tmpRecvTime = new TimeSpan(DateTime.Now.Ticks - m_NetState.LastReceivedTime);
                // A ping is due after 7 s without sending. Its reply records the round-trip in
                // m_PingTime and resets the clock offset. The receive timeout is checked only when
                // no ping is due.
                if (tmpSendTime.TotalSeconds > TIMEOUT_SEND_GETTIME)
                {
                    float startPingTime = Time.realtimeSinceStartup;
                    Send(new Network.Packets.GetTime((_ServerTime) =>
                    {
                        m_PingTime.Add(Time.realtimeSinceStartup - startPingTime);
                        m_ClientServerTimeDiff = _ServerTime - Utility.GetUnixMilliTimeStamp();
                    }));
                }
                else if (tmpRecvTime.TotalSeconds > TIMEOUT_RECV_DISCONNECT)
                {
                    DisconnectWithFireEvent(false, false);
                }
            }
        }
        else
        {
            bool needFireEvent = false;
            // A closed connection still gets one ProcessNetState pass so answers and events that
            // already arrived are handled before teardown.
            if (m_NetState.State == Network.NetState.Status.Disconnect)
            {
                Print.Log("[GameClient] NetState disconnect status");
                ProcessNetState();
                needFireEvent = true;
                EventSink.InvokeDisconnectedFromServer();
            }
            else if (m_NetState.State == Network.NetState.Status.CantConnect)
            {
                Print.Log("[GameClient] NetState cant connect status");
                needFireEvent = true;
                EventSink.InvokeConnectionFailed();
            }

            // Any state other than Running or Connecting is torn down. The disconnect event fires
            // here only if neither branch above already raised an event.
            if (m_NetState != null && m_NetState.State != Network.NetState.Status.Connecting)
            {
                Print.Log("[GameClient] free all connections");
                Disconnect(false, false);
                if (!needFireEvent)
                    EventSink.InvokeDisconnectedFromServer();
            }
        }
        // Runs every frame that m_NetState exists, in any state, so stale requests are cancelled
        // even while not Running.
        CheckPackagesTimeout();
    }
    
    void OnDestroy()
    {
        if (m_NetState != null)
            m_NetState.Dispose();
    }
    #endregion

    #region Public methods
    public void DisconnectWithFireEvent(bool _Quit, bool _Temporary)
    {
        Disconnect(_Quit, _Temporary);
        EventSink.InvokeDisconnectedFromServer();
    }

    /// <summary>
    /// With _CheckPreviousConnection, asking for the server last resolved is refused and reported
    /// as a failed connection. Otherwise the lookup flag is cleared so the next Connect queries for
    /// the new ID. With _ResendPackets the server is sent a temporary Quit and pending requests are
    /// kept; without it they are cancelled.
    /// </summary>
    public void ChangeServer(string _ServerID, bool _ResendPackets, bool _CheckPreviousConnection)
    {
        Print.Log(string.Format("ChangeServer, ID: {0}, ResendPackets: {1}", _ServerID, _ResendPackets));

        if (_CheckPreviousConnection && _ServerID == m_LastConnectedServerID)
        {
            Print.LogError(string.Format("You're connected to {0} server already!", _ServerID));
            NotifyFailedConnection();
            return;
        }
        
        m_ServerID = _ServerID;
        m_ServerResolved = false;
        if (_ResendPackets)
            instance.DisconnectWithFireEvent(false, true);
        else
        {
			Disconnect(false);
            ClearRequests();
        }
    }

	public void Connect(bool _ResolveServerForced)
    {
        Print.Log(string.Format("Connect, forced resolve: {0}", _ResolveServerForced));

		//пере-резолвить домен необходимо только при подключении (по умолчанию), 
		//т.к. далее адрес сервера может измениться
		if (_ResolveServerForced)
			m_ServerResolved = false;
		
		// Any existing connection and pending timers are dropped first, so there is never more
		// than one NetState.
		Disconnect(false);
		if (!m_ServerResolved)
        {
			ResolveServerHostHttp();
        }
        else
        {
		    m_NetState = new Network.NetState(m_EndPoint, CONNECTION_SECRET);
            // Becomes a failure if Update does not see the state Running within CONNECTION_TIMEOUT
            // seconds.
            Invoke("NotifyFailedConnection", CONNECTION_TIMEOUT);
        }
    }

    public void Disconnect(bool _Quit, bool _Temporary = false)
	{
        Print.Log("[GameClient] Disconnect, quit: " + _Quit);
        
        if (m_NetState != null)
        {
            // A Quit packet goes out only for a real quit or a temporary leave; a plain disconnect
            // just closes.
            if (_Quit || _Temporary)
            {
                m_NetState.Send(new Network.Packets.Quit(_Temporary));
            }
            m_NetState.Dispose();
        }
        m_NetState = null;

        CancelInvoke("NotifyFailedConnection");
        CancelInvoke("ResolveServerTimeout");

		m_WaitForReconnect = false;
        // Makes any lookup callback still in flight see an old ID and do nothing.
        m_CMResolveID++;
    }
    
    /// <summary>
    /// Отправляет пакет
    /// </summary>
    /// <param name="_packet"></param>
    /// <returns>Идентификатор пакета</returns>
    public Int32 Send(Network.Packet _packet)
    {
        // Requests are registered before the state check, so a request sent while offline still
        // waits in m_Requests to be resent, cancelled or timed out.
        if (_packet.IsRequest)
            m_Requests[_packet.ID] = _packet;
        if (m_NetState != null && m_NetState.State == Network.NetState.Status.Running)
        {
            // OnSendPacket runs only when NetState.Send reports success.
            if(m_NetState.Send(_packet))
                _packet.OnSendPacket();
        }
        else
        {
            string stateDebug = "m_NetState == null";
            if (m_NetState != null)
                stateDebug = "m_NetState.State == " + m_NetState.State;
            Print.LogError("Send fail: " + stateDebug + "Packet: " + _packet.Data);
        }
        return _packet.ID;
    }
    
    /// <summary>
    /// Разослать повторно все запросы требующие ответа или вызвать OnSuccess, если запрос уже получил ответ
    /// </summary>
    public void ResendRequests()
    {
        lock (m_Requests)
        {
            // Works on a copy and clears the original, because Send puts still-unanswered requests
            // back into m_Requests during the loop. Already answered ones run their handler;
            // packets not marked Resend are cancelled.
            var requests = new Dictionary<Int32, Network.Packet>(m_Requests);
            m_Requests.Clear();
            foreach (var request in requests.Values)
            {
                if (request.Resend)
                {
                    if (request.Resolved)
                        request.ResponseHandler();
                    else
                        this.Send(request);
                }
                else
                    request.InvokeCancel();
            }
        }
    }
    
    /// <summary>
    /// Удалить запросы требующие ответа
    /// </summary>
    public void ClearRequests(bool _IncludeResended = true)
    {
        // Iterates a copy so entries can be removed from m_Requests inside the loop. With
        // _IncludeResended false, packets marked Resend are kept.
        var tmpRequests = new Dictionary<Int32, Network.Packet>(m_Requests);
        foreach (var request in tmpRequests.Values)
        {
            if (!_IncludeResended && request.Resend)
                continue;
            m_Requests.Remove(request.ID);
            request.InvokeCancel();
        }
    }

    public void SetLaunchServerInfo(DnsEndPoint _LaunchServerInfo, bool _CleanServerInfo)
    {
        m_LaunchServerInfo = _LaunchServerInfo;
        m_CleanServerInfo = _CleanServerInfo;
    }
    #endregion

    #region Private methods
    private void NotifySuccessConnection()
    {
        CancelInvoke("NotifyFailedConnection");
        EventSink.InvokeConnectionSuccess();
    }
    
    private void NotifyFailedConnection()
    {
        Print.Log("[GameClient] Failed connection");
        
        CancelInvoke("NotifyFailedConnection");
        Disconnect(false, false);
        EventSink.InvokeConnectionFailed();
    }

    private void ProcessNetState()
    {
        // Nothing runs while a level is loading; pending answers and events wait for a later
        // frame.
        if (Application.isLoadingLevel)
            return;
        
        lock(m_Requests)
        {
            var indices = m_Requests.Keys.ToList();
            foreach (var requestId in indices)
            {
                Network.Packet request;
                // Answered requests are removed before their handler runs, so a handler may send
                // new requests. The loop stops if the handler starts a level load.
                if (m_Requests.TryGetValue(requestId, out request) && request.Resolved)
                {
                    m_Requests.Remove(requestId);
                    request.ResponseHandler();
                    if (Application.isLoadingLevel)
                        return;
                }
            }
        }

        lock (m_EventBuffer)
        {
            // Each event runs inside its own try, so one failing handler does not stop the rest. A
            // level load started by a handler leaves the rest of the queue for a later frame.
            while (m_EventBuffer.Count > 0)
            {
                var e = m_EventBuffer.Dequeue();
                if (e != null)
                {
                    try
                    {
                        e();
                    }
                    catch (Exception ex)
                    {
                        Print.LogError("Error on event invokation: " + ex);
                    }
                }

                if (Application.isLoadingLevel)
                    return;
            }
        }
    }

    /// <summary>
    /// Only parses the event. The resulting action is queued and runs in ProcessNetState. Returns
    /// false when no parser recognises the packet.
    /// </summary>
    public bool ProcessEvent(XContainer _Packet, long _Tick)
    {
        foreach (var _event in m_Events)
        {
            System.Action eventCall = _event.ParseEvent(_Tick, _Packet);
            if (eventCall != null)
            {
                lock (m_EventBuffer)
                    m_EventBuffer.Enqueue(eventCall);
                return true;
            }
        }
        return false;
    }

    public bool ProcessPacket(XContainer _Packet)
    {
        // An answer is a /R/R element whose ID matches an outstanding request. The handler runs
        // later in ProcessNetState; here the request is only parsed and flagged Resolved.
        // int.Parse throws on a non-numeric ID.
        XElement response = _Packet.SelectSingleElement("/R/R");
        if (response != null)
        {
            XAttribute id = response.Attribute("ID");
            if (id != null)
            {
                int idValue = int.Parse(id.Value);
                Network.Packet request;
                if (m_Requests.TryGetValue(idValue, out request))
                {
                    request.ResponseParser(_Packet);
                    request.Resolved = true;
                    return true;
                }
            }
        }
        return false;
    }
    
    private void OnResolveServerSuccess(string _Response)
    {
        try
        {
            Print.Log(string.Format("CM request: {0}", ServerRequestCommandHttp));
            Print.Log(string.Format("CM response: {0}", _Response));
            // Expects a JSON object with "host" and "port", plus an optional "config". Any missing
            // field or wrong type throws and goes to the failure branch below.
            var json = MiniJSON.Deserialize(_Response) as Dictionary<string, System.Object>;
            if (json == null)
            {
                throw new Exception("Object reference not set to an instance of an object");
            }

            string host = null;
            if (json.ContainsKey("host"))
            {
                host = json["host"] as string;
            }
            else
            {
                throw new Exception("Cant find host key");
            }

            int port = -1;
            if (json.ContainsKey("port"))
            {
                // MiniJSON returns whole numbers as long, hence the double cast; a non-integer
                // port fails the cast and counts as a failed lookup.
                port = (int)(long)json["port"];
            }
            else
            {
                throw new Exception("Cant find port key");
            }

            m_EndPoint = new DnsEndPoint(host, port);

            try
            {
                // The optional proxy URL is read inside its own try, so a bad config section never
                // fails the lookup.
                if (json.ContainsKey("config") && json["config"] is System.Collections.IDictionary)
                {
                    System.Collections.IDictionary cfg = json["config"] as System.Collections.IDictionary;
                    if (cfg.Contains("rc_proxy_url") && cfg["rc_proxy_url"] is string)
                    {
                        string paymentUrl = cfg["rc_proxy_url"] as string;
                        if (!string.IsNullOrEmpty(paymentUrl))
                        {
                            Print.Log("Obtaied default proxy url");
                            AppConfig.DEFAULT_PROXY_URL = paymentUrl;
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }

            Print.Log("Obtained server adress: " + m_EndPoint);

            MetricsManager.instance.SendOnMainThread(MetricsEventType.CM_RECEIVED, new Dictionary<string, string>()
            {
                {"url", m_EndPoint.Host},
            });

            // Marks the endpoint as ready; Update connects on the next frame. The current ID
            // becomes the one ChangeServer compares against.
            m_ServerResolved = true;
            m_WaitForReconnect = true;
            m_ResolveAttemptCounter = 0;
            m_LastConnectedServerID = m_ServerID;
            m_CMResolveFailMap.Clear();
        }
        catch(Exception e)
        {
            Print.LogError("Obtain server host response error: " + e.Message);

            MetricsManager.instance.SendOnMainThread(MetricsEventType.CM_ERROR);

            m_ServerResolved = false;
            // Failure also sets m_WaitForReconnect so Update schedules another attempt.
            m_WaitForReconnect = true;
        }
        Print.Log("End server host resolve");
    }

    private void OnResolveServerFailed(string _Error)
    {
        Print.Log("Obtain server host error: " + _Error);

        // Unlike the success path, this sends the metric with Send rather than SendOnMainThread.
        MetricsManager.instance.Send(MetricsEventType.CM_ERROR);
        m_ServerResolved = false;
        m_WaitForReconnect = true;
    }

    private void OnLaunchServerResolve(DnsEndPoint _ServerInfo)
    {
        try
        {
            Print.Log(string.Format("OnLaunchServerResolve: {0}", _ServerInfo));

            // Uses the preset endpoint as if a lookup had answered, so no HTTP request is made and
            // m_ResolveAttemptCounter is not incremented.
            m_EndPoint = _ServerInfo;

            MetricsManager.instance.SendOnMainThread(MetricsEventType.CM_RECEIVED, new Dictionary<string, string>()
            {
                {"url", m_EndPoint.Host},
            });

            m_ServerResolved = true;
            m_WaitForReconnect = true;
            m_ResolveAttemptCounter = 0;
            m_LastConnectedServerID = m_ServerID;
            m_CMResolveFailMap.Clear();
        }
        catch(Exception e)
        {
            Print.LogError("Obtain server host response error: " + e.Message);

            MetricsManager.instance.SendOnMainThread(MetricsEventType.CM_ERROR);

            m_ServerResolved = false;
            m_WaitForReconnect = true;
        }
        Print.Log("End server host resolve");
    }

    /// <summary>
    /// Resolve server host using HTTP
    /// </summary>
    private void ResolveServerHostHttp()
    {
        // A preset endpoint takes priority over the lookup. With m_CleanServerInfo it is used only
        // once, and later attempts fall back to the HTTP lookup.
        if (m_LaunchServerInfo != null)
        {
            var launchServerInfo = m_LaunchServerInfo;

            if (m_CleanServerInfo)
                m_LaunchServerInfo = null;

            OnLaunchServerResolve(launchServerInfo);
        }
        else
        {
            ResolveServer();
        }
    }
    
    private void ResolveServer()
    {
        // The timeout is armed before the request; each callback cancels it, and a callback
        // arriving after it fires is dropped by the ID check.
        Invoke("ResolveServerTimeout", RESOLVE_SERVER_TIMEOUT);
        string request = GetCMUrl();
        
        // This lookup's generation; replies count only while m_CMResolveID still equals it.
        var resolveID = ++m_CMResolveID;
        IPAddress IP;
        // An IP-literal address is queried through the raw HttpClient on port 20011; a host name
        // goes through HttpManager over https.
        if (IPAddress.TryParse(request, out IP))
        {
            HttpClient.GET("resolve CM", request, 20011,
                ServerRequestCommandHttp + Utility.GetRequestParams(), (www) => {
                if (resolveID != m_CMResolveID)
                    return;
                CancelInvoke("ResolveServerTimeout");
                // Counts as success only with no error and a non-empty body; everything else goes
                // to OnResolveServerFailed.
                if (string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text))
                    OnResolveServerSuccess(www.text);
                else
                    OnResolveServerFailed(www.error);
            });
        }
        else
        {
            HttpManager.GET("resolve CM", string.Format("https://{0}{1}{2}", request, ServerRequestCommandHttp, Utility.GetRequestParams()), (www) =>
            {
                if (resolveID != m_CMResolveID)
                    return;
                CancelInvoke("ResolveServerTimeout");
                if (string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text))
                    OnResolveServerSuccess(www.text);
                else
                    OnResolveServerFailed(www.error);
            });
        }

        MetricsManager.instance.Send(MetricsEventType.CM_REQUEST, new Dictionary<string, string>
        {
            {"url", request},
        });
    }
    
    /// <summary>
    /// Raises the generation so a late reply is ignored, and hands the retry decision to Update.
    /// </summary>
    private void ResolveServerTimeout()
    {
        CancelInvoke("ResolveServerTimeout");
        m_CMResolveID++;
        
        m_ServerResolved = false;
        m_WaitForReconnect = true;
    }
    
    private string GetCMUrl()
    {
        // Clears the fail list when three suffixes have been tried (RESOLVING_TRY_NUM - 1), so the
        // probe below always finds a free suffix.
        if (m_CMResolveFailMap.Count >= RESOLVING_TRY_NUM - 1)
        {
            m_CMResolveFailMap.Clear();
        }

        m_ResolveAttemptCounter++;
        // The first attempt of a round, or every attempt when ServerAltForce is set, uses the
        // configured alternate address or CM4_SERVER_HOST if either is set.
        if (m_ResolveAttemptCounter == 1 || RemoteConfig.ServerAltForce)
        {
            if (!string.IsNullOrEmpty(RemoteConfig.ServerAltAddress))
                return RemoteConfig.ServerAltAddress;

            if (!string.IsNullOrEmpty(AppConfig.CM4_SERVER_HOST))
                return AppConfig.CM4_SERVER_HOST;
        }

        // Random.Range with int arguments excludes the upper bound, so the pick is 1 to 3.
        // Already-tried suffixes are skipped by cycling 1, 2, 3, 1. For example, a pick of 3 with
        // 3 already tried moves to (3 % 3) + 1 = 1.
        int currentUrlSufix = Random.Range(1, RESOLVING_TRY_NUM);
        while (m_CMResolveFailMap.Contains(currentUrlSufix))
            currentUrlSufix = (currentUrlSufix % (RESOLVING_TRY_NUM - 1)) + 1;
        m_CMResolveFailMap.Add(currentUrlSufix);
        
		return string.Format("cm{0}.{1}", currentUrlSufix, AppConfig.AUTOMATION_DOMAIN_NAME);
    }

    private void CheckPackagesTimeout()
    {
        if (m_NetState == null)
            return;
        
        lock (m_Requests)
        {
            var indices = m_Requests.Keys.ToList();
            foreach (var requestId in indices)
            {
                Network.Packet request;
                // A negative SendTime skips the request. Otherwise it is cancelled once more than
                // PACKET_TIMEOUT seconds have passed on m_NetState.Time since it was sent.
                if (m_Requests.TryGetValue(requestId, out request)
                    && request.SendTime >= 0
                    && m_NetState.Time - request.SendTime > PACKET_TIMEOUT)
                {
                    m_Requests.Remove(requestId);
                    request.InvokeCancel();
                }
            }
        }
    }
    #endregion
}
/// <summary>
/// Sends one HTTP/1.0 GET over a raw TcpClient and reads until the peer sends nothing more. It then
/// parses the status line and headers and calls the callback through ThreadDispatcher. An empty
/// error string means success.
/// </summary>
public class HttpClient
{
    /// <summary>
    /// Each receive fills this 512-byte buffer, and the bytes are appended to m_Received until the
    /// stream ends.
    /// </summary>
    private byte[] m_Buffer = new byte[512];
    private List<byte> m_Received = new List<byte>();
    private TcpClient m_Tcp;
    private string m_Text;
    private string m_Error;
    /// <summary>
    /// Header names are matched case-insensitively, so ValidateResponse finds its marker header
    /// whatever its casing.
    /// </summary>
    private Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    private Action<HttpClient> m_Finished;
    private string m_LogName;
    private string m_Request;

    public string text
    {
        get { return m_Text; }
    }

    public string error
    {
        get { return m_Error; }
    }

    public Dictionary<string, string> responseHeaders
    {
        get { return m_ResponseHeaders; }
    }

    public static void GET(string _LogName, string _Host, int _Port, string _Request, Action<HttpClient> _Finished)
    {
            if (Print.Enabled)
                Print.Log(string.Format("[HttpClient] Begin request for {0}: {1}", _LogName, _Request));

            var www = new HttpClient();
            try
            {
                // The TcpClient constructor connects synchronously and throws on failure. The
                // catch then sets an error and calls _Finished directly on this thread instead of
                // through ThreadDispatcher.
                www.Connect(_Host, _Port);
                www.Request(_LogName, _Request, _Finished);
            }
            catch (Exception e)
            {
                www.m_Error = "[HttpClient] Exception: '" + e.Message;
                if (Print.Enabled)
                    Print.LogError(www.error);
                if (_Finished != null)
                    _Finished.Invoke(www);
            }
    }

    private void Connect(string _Host, int _Port)
    {
        m_Tcp = new TcpClient(_Host, _Port);
    }

    private void Request(string _LogName, string _Request, Action<HttpClient> _Finished)
    {
        m_Request = _Request;
        m_LogName = _LogName;
        m_Finished = _Finished;
        m_Text = string.Empty;
        m_Error = string.Empty;
        m_ResponseHeaders.Clear();
        m_Received.Clear();

        // Sends only the request line, with no other headers; HTTP/1.0 lets the server close the
        // connection to mark the end of the body.
        string requestHeader = string.Format("GET {0} HTTP/1.0\r\n\r\n", _Request);
        byte[] requestData = Encoding.UTF8.GetBytes(requestHeader);
        // The send has no callback; only the receive chain drives completion.
        m_Tcp.Client.BeginSend(requestData, 0, requestData.Length, SocketFlags.None, null, m_Tcp.Client);
        m_Tcp.Client.BeginReceive(m_Buffer, 0, m_Buffer.Length, SocketFlags.None, OnReceive, m_Tcp.Client);
    }

    private void OnReceive(IAsyncResult _Result)
    {
        var count = 0;
        Socket socket = null;
        try
        {
            socket = (Socket)_Result.AsyncState;
            count = socket != null ? socket.EndReceive(_Result) : 0;
        }
        catch (Exception e)
        {
            Print.LogError("[HttpClient] Exception: " + e.Message);
        }

        // A positive count means more data may follow, so another receive is posted and this call
        // returns. A zero count or an exception ends the request.
        if (count > 0)
        {
            m_Received.AddRange(m_Buffer.Take(count));
            try
            {
                socket.BeginReceive(m_Buffer, 0, m_Buffer.Length, SocketFlags.None, OnReceive, socket);
                return;
            }
            catch (Exception e)
            {
                Print.LogError("[HttpClient] Exception: " + e.Message);
            }
        }

        // The bytes are decoded once at the end, so multi-byte UTF-8 characters split across
        // 512-byte reads still decode correctly.
        if (m_Received.Count > 0)
        {
            string response = Encoding.UTF8.GetString(m_Received.ToArray());
            ParseResponse(response);
            // Run after parsing; it may replace a status error or a missing marker header with its
            // own error message.
            ValidateResponse();
        }
        else
        {
            m_Error = "[HttpClient] Empty response.";
        }

        if (m_Tcp != null)
        {
            m_Tcp.Close();
        }

        if (Print.Enabled)
        {
            if (string.IsNullOrEmpty(m_Error))
                Print.Log(string.Format("[HttpClient] Finish request for {0}: {1}, url: {2}", m_LogName, m_Text, m_Request));
            else
                Print.LogError(string.Format("[HttpClient] Finish request for {0} with ERROR: {1}, url: {2}", m_LogName, m_Error, m_Request));
        }

        // Runs the callback even on error; the caller reads error and text to tell the cases
        // apart.
        if (m_Finished != null)
            ThreadDispatcher.BeginInvoke(m_Finished, this);
    }

    private void ParseResponse(string _Value)
    {
        if (string.IsNullOrEmpty(_Value))
        {
            m_Error = "[HttpClient] Empty response";
            return;
        }

        // The first blank line separates the headers from the body. Only the segment right after
        // it becomes m_Text.
        var parts = _Value.Split(new string[] { "\r\n\r\n" }, StringSplitOptions.None);
        if (parts.Length > 0)
        {
            var lines = parts[0].Split(new string[] { "\r\n" }, StringSplitOptions.None);
            if (lines.Length > 0)
            {
                // Splitting into at most three parts keeps a reason phrase with spaces whole.
                // "HTTP/1.0 200 OK" passes; any other code, or a reason other than exactly "OK",
                // sets an error.
                var line = lines[0].Split(new char[] { ' ' }, 3);
                var protocol = line[0];
                var errorCode = line.Length > 1 ? line[1] : string.Empty;
                var errorMessage = line.Length > 2 ? line[2] : string.Empty;
                if (errorCode != "200" || errorMessage != "OK")
                {
                    m_Error = string.Format("[HttpClient] Protocol: '{0}' ErrorCode: '{1}' ErrorMessage: '{2}'", protocol, errorCode, errorMessage);
                }
            }
            if (lines.Length > 1)
            {
                for (int i = 1; i < lines.Length; i++)
                {
                    // Header lines without a ':' are skipped; a repeated header name keeps the
                    // last value.
                    var line = lines[i].Split(new char[] { ':' });
                    if (line.Length > 1)
                        m_ResponseHeaders[line[0]] = line[1].Trim();
                }
            }
        }

        if (parts.Length > 1)
        {
            m_Text = parts[1];
        }
    }

    private void ValidateResponse()
    {
        // Passes only with no earlier error and the expected value in the marker header, compared
        // ignoring case. Otherwise the error becomes the generic invalid-headers message,
        // replacing any status error.
        if (string.IsNullOrEmpty(m_Error) && m_ResponseHeaders.ContainsKey("P-Magic-Token")
        && m_ResponseHeaders["P-Magic-Token"].Equals("i-am-here", StringComparison.OrdinalIgnoreCase))
            return;
        m_Error = "[HttpClient] Invalid response headers.";
    }
}
