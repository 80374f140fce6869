/*
 * Routes Google Cloud Messaging notifications and events queued through AddEvent to URL and
 * table-invite handlers once the account is logged in and the game client is connected. Every
 * event passes through ProcessNotification. That method parks the event in an offline list outside
 * an online pass, drops online-received events flagged to ignore, and defers events until a
 * connection exists; otherwise it logs the push id and opens the target. Update runs an online
 * pass each frame that drains both lists. Resuming from pause cancels tracked local notifications
 * and runs an offline pass that moves pending GCM notifications into the offline list. A
 * successful GCM registration stores the id in player prefs and flags the account, so the next
 * Update sends the token to the server.
 */
using UnityEngine;
using System.Collections;
using System;
using Prime31;
using System.Collections.Generic;
using System.Linq;
using Network.Packets;

public class RemoteNotificationManager : MonoBehaviour
{
    /// <summary>
    /// An event with fromOnline set and ignoreOnline left at its default of true is discarded by
    /// ProcessNotification instead of being acted on.
    /// </summary>
    public class EventDescr
    {
        public bool           fromOnline;
        public IDictionary    eventData;
        public bool           ignoreOnline = true;
    };

    private const string APP_VERSION = "APP_VERSION";
    private const string GCM_REGISTRATIONID = "GCM_REGISTRATION_ID";
    private const string LOCAL_NOTIFICATIONS_KEY = "LOCAL_NOTIFICATIONS_KEY";

    /// <summary>
    /// Assigned in Awake, and the static methods dereference it, so they need Awake to have run
    /// first.
    /// </summary>
    private static RemoteNotificationManager instance = null;

    static RemoteNotificationManager()
    {
        PluginUtility.CreateSinglton<RemoteNotificationManager>();
    }
                       
    private static string RegistrationId {
        get { return PlayerPrefsController.GetString(GCM_REGISTRATIONID, null); }
        set { PlayerPrefsController.SetString(GCM_REGISTRATIONID, value); }
    }

    /// <summary>
    /// Events gathered outside an online pass; they wait here until Update's next online pass.
    /// </summary>
    private List<EventDescr>                    m_Offline = new List<EventDescr>();
    /// <summary>
    /// Events that reached an online pass while not logged in or not connected.
    /// </summary>
    private List<EventDescr>                    m_Deffered = new List<EventDescr>();
    /// <summary>
    /// Ids of local notifications, persisted in player prefs as a comma-separated list.
    /// </summary>
    private List<int>                           m_ScheduledNotification;
    /// <summary>
    /// Last notification setting seen by CheckPushSettings; it stays null until the first check.
    /// </summary>
    private Nullable<bool>                      m_PushSettings = null;

    public static bool IsSupport
    {
        get { return true; }
    }

    void Awake()
    {
        instance = this;

        GoogleCloudMessagingManager.Instance.RegisterSuccess += RegistrationSucceeded;
        GoogleCloudMessagingManager.Instance.RegisterFail += RegistrationFailed;

        string notificationsText = PlayerPrefsController.GetString(LOCAL_NOTIFICATIONS_KEY, string.Empty);
        Print.Log("[PP] " + notificationsText);
        if (string.IsNullOrEmpty(notificationsText))
        {
            m_ScheduledNotification = new List<int>();
        }
        else
        {
            // A stored "3,17" becomes [3, 17]; any entry that is not an integer makes int.Parse
            // throw.
            m_ScheduledNotification = new List<int>(notificationsText.Split(',').Select(x => int.Parse(x)));
        }

        ClearNotifications();
    }

    void OnApplicationQuit()
    {
        GoogleCloudMessagingManager.Instance.RegisterSuccess -= RegistrationSucceeded;
        GoogleCloudMessagingManager.Instance.RegisterFail -= RegistrationFailed;
    }

	// Update is called once per frame
	void Update ()
    {
        if (Account.instance.PushTokenType == PushTokenType.Request)
        {
            // The state moves to Exist before sending, so one request sends the token once.
            Account.instance.PushTokenType = PushTokenType.Exist;
            GameClient.instance.Send(new SetPushToken(RegistrationId, AppConfig.REMOTE_TYPE_ID, null, Print.LogError));
        }

        ProcessNotifications(true);
	}

    void OnApplicationPause(bool _Pause)
    {
        if (!_Pause)
        {
            ClearNotifications();
            CheckPushSettings();
        }
    }

    public static bool PushNotificaitonsEnabled()
    {
        Print.Log("GCM RegistrationId: " + RegistrationId);
        // The result depends only on whether a sender id is configured; the stored registration id
        // is only logged.
        return AppConfig.GCM_SENDER_ID != null;
    }

    public static void StartRemoteNotifications()
    {
        Print.Log("GCM RegistrationId: " + RegistrationId);
        if (AppConfig.GCM_SENDER_ID != null)
        {
            // Registers again when no id is stored or the stored app version differs; the default
            // "0" makes a first run register.
            if (String.IsNullOrEmpty(RegistrationId) || AppConfig.VERSION != PlayerPrefsController.GetString(APP_VERSION, "0"))
            {
                RegistrationId = null;
                GoogleCloudMessagingManager.Instance.Register(AppConfig.GCM_SENDER_ID);
                PlayerPrefsController.SetString(APP_VERSION, AppConfig.VERSION);
            }
            else
            {
                // With a valid stored id, no new registration is made; the coroutine only flags
                // the account so Update resends the existing token.
                instance.StartCoroutine("RegisterDeviceToken");
            }
        }
    }

    public static void StopRemoteNotifications()
    {
        instance.StopCoroutine("RegisterDeviceToken");
        // Resetting to Unknown keeps Update from sending a token.
        Account.instance.PushTokenType = PushTokenType.Unknown;
    }


    public static void AddEvent( EventDescr _Event )
    {
        // The event is not handled now; the next online pass in Update processes it.
        instance.m_Offline.Add( _Event );
    }

    IEnumerator RegisterDeviceToken()
    {
        // Only sets the flag; the network send happens in Update.
        Account.instance.PushTokenType = PushTokenType.Request;

        yield break;
    }


    void SaveNotifications()
    {
        PlayerPrefsController.SetString(LOCAL_NOTIFICATIONS_KEY, String.Join(",", m_ScheduledNotification.Select(x => x.ToString()).ToArray()));
    }

    void CancelAllLocalNotifications()
    {
        foreach(int id in m_ScheduledNotification)
        {
            HWUtils.CancelNotification(id);
        }
        // Clearing and saving keeps the persisted list in step, so a restart does not cancel the
        // same ids again.
        m_ScheduledNotification.Clear();
        SaveNotifications();
    }

    void NotificationRecieved(Dictionary<string, object> _Parameters)
    {
        Prime31.Utils.logObject(_Parameters);
        if(_Parameters != null)
        {
            // Treated as received online, so unless ignore_online is "0" the event is discarded. A
            // non-numeric ignore_online throws here, because this call is not inside a try.
            ProcessNotification(true, new EventDescr() { eventData = _Parameters, fromOnline = true, ignoreOnline = IsIgnoreOnline(_Parameters)});
        }
    }

    void RegistrationSucceeded(string _RegistrationId)
    {
        RegistrationId = _RegistrationId;
        Print.Log("GCM registered. Registration id: " + _RegistrationId);

        instance.StartCoroutine("RegisterDeviceToken");

        CheckPushSettings();
    }

    void RegistrationFailed(string _RegistrationFailed)
    {
        Print.LogError("GCM registraion failed: " + _RegistrationFailed);

        CheckPushSettings();
    }

    void ClearNotifications()
    {
        CancelAllLocalNotifications();
        ProcessNotifications(false);
    }

    void ProcessLocalNotifications(bool _Online)
    {
    }

    void ProcessRemoteNotifications(bool _Online)
    {
        // The argument passed is the inverse of the pass type.
        string[] events = GoogleCloudMessagingManager.Instance.GetNotificaions(!_Online);
        foreach (string notificationString in events)
        {
            try
            {
                IDictionary notification = MiniJSON.Deserialize(notificationString) as IDictionary;
                if (notification != null)
                {
                    Prime31.Utils.logObject(notification);
                    ProcessNotification(_Online, new EventDescr() { eventData = notification, fromOnline = _Online, ignoreOnline = IsIgnoreOnline(notification) });
                }
            }
            catch(Exception)
            {

            }
        }
        // Clearing runs after the loop, so a notification that failed to parse is skipped and
        // still removed.
        GoogleCloudMessagingManager.Instance.ClearNotifications();
    }

    void ProcessNotifications(bool _Online)
    {
        ProcessLocalNotifications(_Online);
        ProcessRemoteNotifications(_Online);

        if (_Online && m_Offline.Count > 0 )
        {
            // The list is swapped out before iterating, so events added while processing go to the
            // fresh list and wait for a later pass.
            List<EventDescr> events = m_Offline;
            m_Offline = new List<EventDescr>();
            foreach (EventDescr _event in events)
            {
                ProcessNotification( _Online, _event );
            }
        }

        if (_Online && m_Deffered.Count > 0 && IsConnected())
        {
            // Swapping matters here because ProcessNotification re-adds an event to m_Deffered if
            // the connection drops mid-loop.
            List<EventDescr> events = m_Deffered;
            m_Deffered = new List<EventDescr>();
            foreach (EventDescr _event in events)
            {
                ProcessNotification(_Online, _event);
            }
        }
    }

    void ProcessNotification( bool _Online, EventDescr _event )
    {
        try
        {
            // Order of checks: offline passes queue the event, ignored online events stop here,
            // and disconnected ones are deferred. Only then are statistics and handlers run.
            if (!_Online )
            {
                m_Offline.Add(_event);
                return;
            }

            if (_event.fromOnline && _event.ignoreOnline)
            {
                return;
            }

            if (!IsConnected())
            {
                m_Deffered.Add(_event);
                return;
            }

            if (_event.eventData.Contains("push_id"))
            {
                StatisticManager.LogRemotePush(_event.eventData["push_id"] as string);
            }

            ProccessNotification_URL( _Online, _event );
            // Both handlers run, so an event carrying url, desk_id and server_id opens two
            // targets.
            ProccessNotification_TableInvite( _Online, _event );
        }
        catch(Exception x)
        {
            Print.LogException(x);
        }
    }

    void ProccessNotification_URL(bool _Online, EventDescr _event)
    {
        if (!_event.eventData.Contains("url"))
        {
            return;
        }

        UrlProcessor.Open(_event.eventData["url"] as string, true, null);
    }

    void ProccessNotification_TableInvite(bool _Online, EventDescr _event)
    {
        if (!_event.eventData.Contains("desk_id") || !_event.eventData.Contains("server_id"))
        {
            return;
        }

        UrlProcessor.Open(string.Format("pil://cmd/playnow?desk_id={0}&server_id={1}",
            _event.eventData["desk_id"] as string,
            _event.eventData["server_id"] as string), true, null);
    }

    bool IsIgnoreOnline( IDictionary _event )
    {
        // A missing key means ignore. "0" gives false, "1" gives true, and non-numeric text
        // throws.
        if (!_event.Contains("ignore_online"))
            return true;

        return UInt64.Parse(_event["ignore_online"] as string) != 0;
    }

    bool IsConnected()
    {
        // Account.instance is null-checked but GameClient.instance is not.
        return Account.instance != null && Account.instance.Status == AccountStatus.Logged && GameClient.instance.IsConnected;
    }

    void CheckPushSettings()
    {
        bool currentState = GoogleCloudMessagingManager.Instance.GetNotificationSettings();
        // Statistics are logged only on the first check or when the setting changes, for example
        // from true to false.
        if (!m_PushSettings.HasValue || (currentState != m_PushSettings.Value))
        {
            m_PushSettings = currentState;
        }
        else
        {
            return;
        }
        
        StatisticManager.LogRemotePushState(currentState, currentState, currentState);
    }
}
