/*
 * Runs the client's login flows: guest, name and password, stored auth token, and social login.
 * Each flow builds a factory that sends one login packet and hands it to LoginConnect.
 * LoginConnect keeps one shared static deferred for the current attempt. WaitForConnect waits for
 * the connection event and then calls WaitForLogin, which runs the factory. A dropped connection
 * opens a retry dialog, and a server redirect starts the connect-and-login cycle again. On success
 * the account records the login.
 */
using Promises;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//-----------------------
public class LoginManager : MonoBehaviour
{

	public string WebToken
	{
		get;
		set;
	}

	public static LoginManager Instance
	{
		get
		{
			if (m_Instance == null)
			{
				// The object is made the first time Instance is read.
				m_Instance = Utility.CreateObject<LoginManager>(null, "LoginManager");
            }
			return m_Instance;
		}
	}

	void Start()
	{
		StartCoroutine(CheckSocialManager());
	}

	/// <summary>
	/// Polls once per frame until SocialManager.Instance exists, then resolves the static
	/// m_SocialReady that SocialLogin chains on.
	/// </summary>
	IEnumerator CheckSocialManager()
	{
		while (SocialManager.Instance == null)
		{
			yield return new WaitForEndOfFrame();
		}

		Print.Log("LoginManager got social manager ready");
		m_SocialReady.Success();
	}

	public enum LoginWorkflow
	{
		Manual			= 0,
		OnlyAuto		= 1,
		Auto			= 2,
	}
	/// <summary>
	/// Returns only Auto or Manual, depending on Account.AutoLogin; it never returns OnlyAuto.
	/// </summary>
	public LoginWorkflow Workflow
	{
		get
		{
			return Account.AutoLogin ? LoginWorkflow.Auto : LoginWorkflow.Manual;
		}
	}

	/// <summary>
	/// Static, so the ready state is shared by every LoginManager instance.
	/// </summary>
	static private Deferred m_SocialReady = new Deferred();

	private Deferred<WebPlatform> m_GetWebPlatform;

	public Promise<Network.Packets.Login.ResponseArgs> SocialLogin()
	{
		var socialLoginPromise = m_SocialReady.Then<Network.Packets.Login.ResponseArgs>(() =>	SocialManager.Instance.GameLogin());

		return socialLoginPromise;
	}

	public Promise<Network.Packets.Login.ResponseArgs> GuestLogin()
	{
        // Clears any stored auth token before a guest login.
        Account.instance.SetAuthData(string.Empty, AccountType.Guest);

        Promise<Network.Packets.Login.ResponseArgs> loginToServerPromise = LoginConnect(() =>
        {
            var sendLoginPacket = new Deferred<Network.Packets.Login.ResponseArgs>();

            // Success, Fail and Cancel of the packet are routed into the deferred that the factory
            // returns.
            GameClient.instance.Send(new Network.Packets.LoginGuest(Utility.GetGuestUserName(),
                sendLoginPacket.Success,
                sendLoginPacket.Fail,
                sendLoginPacket.Cancel));

            return sendLoginPacket;
        });

		return loginToServerPromise;
	}

	public Promise<Network.Packets.Login.ResponseArgs> PokerLogin(string _Login, string _Password)
	{
        // Clears the stored token and sets the Roulette account type before logging in with name
        // and password.
        Account.instance.SetAuthData(string.Empty, AccountType.Roulette);

        Promise<Network.Packets.Login.ResponseArgs> loginToServerPromise = LoginConnect(() =>
        {
            var sendLoginPacket = new Deferred<Network.Packets.Login.ResponseArgs>();

            GameClient.instance.Send(new Network.Packets.Login(_Login, _Password,
                sendLoginPacket.Success,
                sendLoginPacket.Fail,
                sendLoginPacket.Cancel));

            return sendLoginPacket;
        });

		((Promise)loginToServerPromise).OnSuccess(() =>
		{
			Account.instance.Login = _Login;
		});

		return loginToServerPromise;
	}

	public Promise<Network.Packets.Login.ResponseArgs> AutoLogin()
	{
		Print.Log("LoginManager.AutoLogin");

		// A stored non-empty token is preferred; with no token the client falls back to a guest
		// login.
		if (!string.IsNullOrEmpty(Account.instance.AuthToken))
		{
			Print.Log("LoginManager uses AuthToken");
			return AuthTokenLogin();
		}
		else
		{
            Print.Log("LoginManager uses guest login");
            return GuestLogin();
        }
	}

	private Promise<Network.Packets.Login.ResponseArgs> AuthTokenLogin()
	{
	    var loginPromise = LoginConnect(() =>
        {
            Print.Log("LoginManager.AuthTokenLogin");

            var sendLoginPacket = new Deferred<Network.Packets.Login.ResponseArgs>();

            Action connect = () =>
            {
                GameClient.instance.Send(new Network.Packets.LoginToken(Account.instance.AuthToken,
                    sendLoginPacket.Success,
                    sendLoginPacket.Fail,
                    sendLoginPacket.Cancel));
            };

            // For Viber accounts the token is checked first, and only a valid token is sent; a
            // failed or cancelled check fails or cancels the login attempt with the same value.
            if (Account.instance.LoginType == AccountType.Viber)
            {
                var vsm = SocialManager.Instance as ViberSocialManager;

                if (vsm != null)
                {
                    var checkToken = vsm.CheckTokenValidity();

                    checkToken.OnFail(s => sendLoginPacket.Fail(s));
                    checkToken.OnCancel(s => sendLoginPacket.Cancel(s));

                    checkToken.OnSuccess(connect);
                }
                else
                {
                    sendLoginPacket.Fail("ViberSocialManager is null");
                }
            }
            else
            {
                connect();
            }
            // A failed token login clears the token but keeps the login type, so the next
            // AutoLogin goes the guest route.
            sendLoginPacket.OnFail(() => Account.instance.SetAuthData(string.Empty, Account.instance.LoginType));
            sendLoginPacket.OnSuccess(() => Print.Log("Auth token login success"));
            sendLoginPacket.OnFail(() => Print.Log("Auth token login failed"));
            sendLoginPacket.OnCancel(() => Print.Log("Auth token login cancelled"));

            return sendLoginPacket;
		});

        ((Promise)loginPromise).OnSuccess(() => Print.Log("AuthTokenLogin success!"));

        return loginPromise;

	}

	static Deferred<Network.Packets.Login.ResponseArgs> m_GameLoginCommon = null;

	// Connects and sends the login packet; on a server redirect
	// the connection and the login are repeated.
	public static Promise<Network.Packets.Login.ResponseArgs> LoginConnect(
        Func<Deferred<Network.Packets.Login.ResponseArgs>> _SendLoginPacket)
	{
        // Only one login runs at a time: a pending earlier attempt is cancelled, and its OnCancel
        // handlers cancel its own connect wait and packet.
        if (m_GameLoginCommon != null && !m_GameLoginCommon.IsResolved)
            m_GameLoginCommon.Cancel();

		m_GameLoginCommon = new Deferred<Network.Packets.Login.ResponseArgs>();

		// The connection event handlers are attached before Connect is called, so a quick
		// ConnectionSuccess is not missed.
		WaitForConnect(_SendLoginPacket);

		//connect to server
		GameClient.instance.Connect(true);
	
		// On failure the client disconnects, drops pending requests, reports LOGIN_ERROR with the
		// error text (empty if null), and turns auto-login off.
		Action<string> onError = (string _Error) =>
		{
            GameClient.instance.Disconnect(false, false);
            GameClient.instance.ClearRequests(true);

			MetricsManager.instance.Send(MetricsEventType.LOGIN_ERROR, new Dictionary<string, string>
				{
					{ "text", _Error ?? string.Empty }
				});
			Account.AutoLogin = false;
		};
		m_GameLoginCommon.OnFail(onError);

		m_GameLoginCommon.OnSuccess(() => Print.Log ("gameLoginCommon success!"));

        Network.Packets.Login.ResponseArgs args = null;
        // The OnSuccess registered before Then stores the response in args, which the Then body
        // uses to apply the login and bump the login counter before passing the same response on.
        return m_GameLoginCommon
			  .OnSuccess(a => args = a)
			  .Then<Network.Packets.Login.ResponseArgs>(() =>
            {
                Account.instance.DoLogin(args);
                Account.instance.IncreaseLoginCounter();
                var r = new Deferred<Network.Packets.Login.ResponseArgs>();
                r.Success(args);
                return r;
            });
	}

	/// <summary>
	/// Sends the login packet on a live connection and watches for a disconnect until that packet
	/// resolves.
	/// </summary>
	static void WaitForLogin(Func<Deferred<Network.Packets.Login.ResponseArgs>> _SendLoginPacket)
	{
		Print.Log("LoginManager.WaitForLogin");

		var gameClientLoginAttempt = _SendLoginPacket();
		// Set on a disconnect or a cancel of the whole login, so a later fail or cancel of the
		// packet does not also fail the shared deferred or open a second dialog.
		var isDisconnected = false;
		m_GameLoginCommon.OnCancel(() => { isDisconnected = true; gameClientLoginAttempt.Cancel(); });
        
		DisconnectedFromServerEventHandler dcHandler = null;
		dcHandler = () =>
		{
			isDisconnected = true;
            GameClient.instance.ClearRequests(false);

            ShowErrorRetryDialog(() =>
            {
                // Retry removes this handler before connecting again, because the new cycle
                // attaches its own.
                EventSink.DisconnectedFromServer -= dcHandler;
                WaitForConnect(_SendLoginPacket);
                GameClient.instance.Connect(true);
            });
		};
		EventSink.DisconnectedFromServer += dcHandler;

		gameClientLoginAttempt.OnResolved(() => EventSink.DisconnectedFromServer -= dcHandler);

		gameClientLoginAttempt.OnSuccess((Network.Packets.Login.ResponseArgs _Response) =>
		{
            // On a redirect, the connect wait is set up again before switching to the given
            // server, so the same packet factory runs there.
            if (_Response.Value == Network.Packets.LoginResult.Redirect)
            {
                WaitForConnect(_SendLoginPacket);
                GameClient.instance.ChangeServer(_Response.ServerID, false, true);
            }
            else
            {
                m_GameLoginCommon.Success(_Response);
                Account.instance.SetAuthData(_Response.AuthToken, Account.instance.LoginType);
            }
		});

		gameClientLoginAttempt.OnFail(s => { if (!isDisconnected) m_GameLoginCommon.Fail(s); });
		// A packet cancelled while still connected is handled like a dropped connection:
		// disconnect, then show the retry dialog.
		gameClientLoginAttempt.OnCancel(s => { if (!isDisconnected)
            {
                GameClient.instance.Disconnect(false, false);
                dcHandler();
            } });
	}

	static void WaitForConnect(Func<Deferred<Network.Packets.Login.ResponseArgs>> _SendLoginPacket)
	{
		Print.Log("LoginManager.WaitForConnect");

		// wait for connect
		var connectToServer = new Deferred<string>();

		// Cancelling the whole login also cancels this wait, which detaches the event handlers
		// below.
		m_GameLoginCommon.OnCancel(() => connectToServer.Cancel());

		int connectionAttempts = 0;
		var failHandler = new ConnectionFailedEventHandler(() =>
		{
			// Retry connecting after error dialog displayed
			if (++connectionAttempts >= 1)
            {
                ShowErrorRetryDialog(() => 
                {
                    connectionAttempts = 0;
                    GameClient.instance.Connect(true);
                });
			}
			else
			{
				GameClient.instance.Connect(true);
			}
		});

		// A disconnect before the connection is confirmed counts as a failed connection.
		var dcHandler = new DisconnectedFromServerEventHandler(() => failHandler());

		EventSink.ConnectionSuccess += connectToServer.Success;
		EventSink.ConnectionFailed += failHandler;
		EventSink.DisconnectedFromServer += dcHandler;

		// All three handlers are detached once the wait resolves in any way, so one attempt's
		// handlers do not fire for a later one.
		connectToServer.OnResolved(() =>
		{
			EventSink.ConnectionSuccess -= connectToServer.Success;
			EventSink.ConnectionFailed -= failHandler;
			EventSink.DisconnectedFromServer -= dcHandler;
		});
		connectToServer.OnSuccess(() => MetricsManager.instance.Send(MetricsEventType.CONNECTED, new Dictionary<string, string>
			{
				{ "desired_uid", Account.LastUID.ToString() }
			}));
		// Login is sent only after a confirmed connection.
		connectToServer.OnSuccess(() => WaitForLogin(_SendLoginPacket));
	}

	static void ShowErrorRetryDialog(Action _Retry)
	{
		// The dialog offers Retry, which runs the given action, or quitting the application.
		UIDialogDisconnected.Instantiate(_Retry, GameManager.ApplicationQuit);
	}

	private static LoginManager m_Instance;
}
