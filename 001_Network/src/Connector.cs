/*
 * Keeps the game client connected and logged in for the app's lifetime. On each connection it
 * sends a login token. On a failed connection, a disconnect or a failed login it forces a
 * disconnect and schedules a reconnect after a fixed delay. Event handlers subscribed in Start
 * share m_Blocked (overlay shown), m_Attempts (consecutive failures) and m_ConnectAfterDisconnet,
 * which limits each failure cycle to one handling. A successful login feeds the response into the
 * game's managers, lifts the overlay and resends queued requests.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("Scripts/Common/Connector")]
public class Connector : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the latest instance, and DontDestroyOnLoad keeps it across scene loads.
    /// </summary>
    public static Connector instance;

    public const int RECONNECT_TIMEOUT_AFTER_DISCONNECT = 2;
    /// <summary>
    /// Seconds the Reconnect coroutine waits before calling Connect.
    /// </summary>
    public const int RECONNECT_TIMEOUT_REPEAT = 2;
    /// <summary>
    /// With 1, the first two consecutive failures retry silently and the third shows
    /// UIDialogDisconnected.
    /// </summary>
    public const int RECONNECT_ATTEMPTS = 1;
    /// <summary>
    /// Seconds in the background after which HWUtils_UpdateFromBackground drops an open connection.
    /// </summary>
    public const int DISCONNECT_BACKGROUND_TIMEOUT = 30;

    private const float FORCE_RELOGIN_TIMEOUT = 1800.0f;

    /// <summary>
    /// True while the connection-lost overlay is shown; set on disconnect and cleared after a
    /// successful login.
    /// </summary>
    private bool m_Blocked;

    /// <summary>
    /// Cleared by the first failure handled in a cycle and restored only when Reconnect connects,
    /// so further failure events during the delay are ignored.
    /// </summary>
    private bool m_ConnectAfterDisconnet = true;

    private int m_Attempts;
    /// <summary>
    /// Realtime of the latest OnApplicationPause call, whether pausing or resuming.
    /// </summary>
    private float m_PauseTime;

    /// <summary>
    /// Running Reconnect coroutine or null, so at most one reconnect is pending.
    /// </summary>
    private Coroutine m_Invoke;

    private void Awake()
    {
        instance = this;
        DontDestroyOnLoad(this);
    }

    public bool Blocked
    {
        get { return m_Blocked; }
    }

    private void Start()
    {
        EventSink.ConnectionSuccess += EventSink_ConnectionSuccess;
        EventSink.ConnectionFailed += EventSink_ConnectionFailed;
        EventSink.DisconnectedFromServer += EventSink_DisconnectedFromServer;
        EventSink.Reconnect += EventSink_Reconnect;
    }

    private void OnDisable()
    {
        Print.Log("Connector destroy " + GetInstanceID());

        EventSink.ConnectionSuccess -= EventSink_ConnectionSuccess;
        EventSink.ConnectionFailed -= EventSink_ConnectionFailed;
        EventSink.DisconnectedFromServer -= EventSink_DisconnectedFromServer;
        EventSink.Reconnect -= EventSink_Reconnect;

        // Removes the overlay so it does not outlive this component while blocked.
        if (m_Blocked)
            UIProcessing.DestroyInstance();
    }

    private void Update()
    {
    }

    private void OnDestroy()
    {
    }

    private void OnApplicationPause(bool _Pause)
    {
        m_PauseTime = Time.realtimeSinceStartup;
    }

    private void HWUtils_UpdateFromBackground()
    {
        // Unity's overloaded == is true for a destroyed component, so handlers still reachable
        // through the static events return early.
        if (this == null)
            return;

        if (GameClient.instance == null)
            return;

        // Example: paused at 100 s and checked at 135 s gives 35 > 30, so a connected client is
        // disconnected.
        if (Time.realtimeSinceStartup - m_PauseTime > DISCONNECT_BACKGROUND_TIMEOUT && GameClient.instance.IsConnected)
            DisconnectWithFireEvent();
    }

    private void EventSink_ConnectionSuccess()
    {
        if (this == null)
            return;

        Print.Log("Connector: EventSink_ConnectionSuccess");

        // Every new connection logs in with the stored token, and the three callbacks route the
        // outcome.
        GameClient.instance.Send(
            new Network.Packets.LoginToken(
                  Account.instance.AuthToken,
                  OnLoginSuccess,
                  OnLoginFailed,
                  OnLoginCancelled
            )
        );
    }

    private void EventSink_Reconnect(ReconnectEventArgs _Args)
    {
        if (this == null)
            return;

        GameClient.instance.ChangeServer(_Args.ServerID, true, false);
    }

    private void EventSink_ConnectionFailed()
    {
        if (this == null)
            return;

        Print.LogError("Connector: EventSink_ConnectionFailed");

        CantConnectOrLogin();
    }

    private void EventSink_DisconnectedFromServer()
    {
        if (this == null)
            return;

        Print.LogError("Connector: EventSink_DisconnectedFromServer");

        // Only the first disconnect of a blocked period shows the overlay and announces the lost
        // connection.
        if (!m_Blocked)
        {
            Print.Log("Connection state = FALSE");
            UIProcessing.Instantiate(Language.Get("GENERAL_CONNECT_TO_SERVER"));
            EventSink.InvokeConnectionState(new ConnectionStateEventArgs(false));
        }

        m_Blocked = true;

        CantConnectOrLogin();
    }

    private void OnLoginSuccess(Network.Packets.Login.ResponseArgs _Response)
    {
        if (this == null)
            return;

        // A server error moves the client to the response's server and skips everything below,
        // including the attempt reset.
        if (_Response.Value == (int)Network.Packets.Login.ResponseErrors.SERVER_ERROR)
        {
            GameClient.instance.ChangeServer(_Response.ServerID, false, true);
            return;
        }

        // Success ends the failure streak, so the next failure counts from zero.
        m_Attempts = 0;

        Account.instance.SetAuthData(_Response.AuthToken, Account.instance.LoginType);
        DailyQuestManager.Init(_Response.Quests);
        ShopManager.instance.Init(_Response.ShopGroups, _Response.SellCoeff);
        CollectionManager.instance.Init(_Response.Collections);
        AchievementManager.instance.Init(_Response.AchievementGroups);
        CupManager.instance.Init(_Response.Cups, _Response.Pedestals);
        TournamentManager.instance.Init(_Response.SitnGoTournamentDeskTypes, _Response.ShootoutTournamentDeskTypes, _Response.WeeklyTournaments);
        Account.instance.Info.LotteryTicketsNum = _Response.Player.LotteryTicketsNum;
        Account.instance.MaxLotteryWin = _Response.MaxLotteryWin;
        Account.instance.ABTest = _Response.ABTest;

        // Recovery after a disconnect also lifts the overlay and announces the restored connection
        // with the response's tables.
        if (m_Blocked)
        {
            Print.Log("Connection state = TRUE");

            UIProcessing.DestroyInstance();

            GameClient.instance.ResendRequests();
            EventSink.InvokeConnectionState(new ConnectionStateEventArgs(true, _Response.Tables));
        }
        else
        {
            GameClient.instance.ResendRequests();
        }

        m_Blocked = false;

        EventManager.instance.GetUserEvents();

        // Metrics
        MetricsManager.instance.Send(
            MetricsEventType.LOGIN,
            new System.Collections.Generic.Dictionary<string, string>() {
                    { "uid", Account.LastUID.ToString() }
            }
        );
    }

    private void OnLoginFailed(string _Error)
    {
        if (this == null)
            return;

        Print.Log("[Connector] Login failed");

        CantConnectOrLogin();

        MetricsManager.instance.Send(MetricsEventType.LOGIN_ERROR);
    }

    private void OnLoginCancelled()
    {
        if (this == null)
            return;

        Print.Log("[Connector] Login cancelled");

        CantConnectOrLogin();
    }

    private void CantConnectOrLogin()
    {
        if (!m_ConnectAfterDisconnet)
            return;

        m_ConnectAfterDisconnet = false;
        GameClient.instance.Disconnect(false, false); // Force disconnect
        GameClient.instance.ClearRequests(false); // Force clear not response requests

        CancelInvoke("Disconnect");

        // Post-increment: at counts 0 and 1 it retries. At 2 it resets the count and the dialog
        // offers a retry with server resolution or quitting.
        if (m_Attempts++ > RECONNECT_ATTEMPTS)
        {
            m_Attempts = 0;
            UIDialogDisconnected.Instantiate(() => {
                TryDisconnectAfterRepeat(true);
            },
            () => {
                GameManager.ApplicationQuit();
            });
        }
        else
        {
            TryDisconnectAfterRepeat(false);
        }
    }

    private void TryDisconnectAfterRepeat(bool _ResolveServer)
    {
        Print.LogWarning("Invoke for reconnect");

        // If a reconnect is already waiting, it is kept and this request, including its
        // _ResolveServer, is dropped.
        if (m_Invoke == null)
            m_Invoke = StartCoroutine(Reconnect(_ResolveServer));
    }

    private IEnumerator Reconnect(bool _ResolveServer)
    {
        yield return new WaitForSeconds(RECONNECT_TIMEOUT_REPEAT);
        Print.LogWarning("Connector: Reconnect");
        // Reopens the failure gate just before connecting, so this attempt's failure is handled
        // again.
        m_ConnectAfterDisconnet = true;
        GameClient.instance.Connect(_ResolveServer);
        m_Invoke = null;
    }

    private void DisconnectWithFireEvent()
    {
        if (TableManager.instance == null)
            return;

        if (GameClient.instance == null)
            return;

        // Skipped while a table view is shown, so players at a table stay connected.
        if (GameClient.instance.IsConnected && !TableManager.instance.HasTableView())
            GameClient.instance.DisconnectWithFireEvent(true, false);
    }
}
