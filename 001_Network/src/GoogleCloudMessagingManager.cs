using System;
using System.Collections.Generic;

/// <summary>
/// The device's push service (Google Cloud Messaging on Android), as RemoteNotificationManager
/// uses it: Register gives the device's registration token (RegisterSuccess / RegisterFail), the
/// pushes that arrived wait in a buffer that GetNotificaions reads and ClearNotifications empties,
/// and GetNotificationSettings says whether the user allows notifications. This build's push
/// service is a plain stand-in: it registers with a token made on the device and delivers nothing
/// by itself; Deliver puts a push (its JSON payload) into the buffer, as the service would.
/// </summary>
public class GoogleCloudMessagingManager
{
	#region Constants

	private const string TOKEN_PREFIX = "standin-gcm-";

	#endregion

	#region Fields

	private static GoogleCloudMessagingManager m_Instance;

	private readonly object m_Lock = new object();
	private readonly List<string> m_Received = new List<string>();
	private string m_SenderID;
	private string m_RegistrationID;
	private bool m_NotificationsEnabled = true;

	#endregion

	#region Events

	/// <summary>Registration succeeded, with the registration token.</summary>
	public event Action<string> RegisterSuccess;

	/// <summary>Registration failed, with the reason.</summary>
	public event Action<string> RegisterFail;

	#endregion

	#region Properties

	public static GoogleCloudMessagingManager Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new GoogleCloudMessagingManager();
			}
			return m_Instance;
		}
	}

	/// <summary>The token of the last registration; null before one.</summary>
	public string RegistrationID
	{
		get { return m_RegistrationID; }
	}

	/// <summary>Whether the user allows this app's notifications (the system setting).</summary>
	public bool NotificationsEnabled
	{
		get { return m_NotificationsEnabled; }
		set { m_NotificationsEnabled = value; }
	}

	#endregion

	#region Public methods

	/// <summary>
	/// Registers the device for pushes from _SenderID (the project number); the answer comes as
	/// RegisterSuccess with the token, or RegisterFail.
	/// </summary>
	public void Register(string _SenderID)
	{
		if (string.IsNullOrEmpty(_SenderID))
		{
			RaiseFail("SENDER_ID_MISSING");
			return;
		}

		// The same sender keeps the device's token; a new sender gets a new one.
		if (m_RegistrationID == null || m_SenderID != _SenderID)
		{
			m_SenderID = _SenderID;
			m_RegistrationID = TOKEN_PREFIX + Guid.NewGuid().ToString("N");
		}

		Action<string> handler = RegisterSuccess;
		if (handler != null)
		{
			handler(m_RegistrationID);
		}
	}

	/// <summary>
	/// The JSON payloads of the pushes received since the last ClearNotifications, oldest first.
	/// _Offline: asked at start or resume (pushes the user opened from the tray) rather than while
	/// running; the stand-in keeps one buffer for both.
	/// </summary>
	public string[] GetNotificaions(bool _Offline)
	{
		lock (m_Lock)
		{
			return m_Received.ToArray();
		}
	}

	/// <summary>Empties the buffer of received pushes.</summary>
	public void ClearNotifications()
	{
		lock (m_Lock)
		{
			m_Received.Clear();
		}
	}

	/// <summary>Whether the user allows notifications of this app.</summary>
	public bool GetNotificationSettings()
	{
		return m_NotificationsEnabled;
	}

	/// <summary>
	/// A push arrives: its JSON payload (e.g. {"url":"..","push_id":"..","ignore_online":"0"}) waits
	/// for the next GetNotificaions. Only a registered device receives pushes.
	/// </summary>
	public bool Deliver(string _PayloadJson)
	{
		if (m_RegistrationID == null || string.IsNullOrEmpty(_PayloadJson))
		{
			return false;
		}

		lock (m_Lock)
		{
			m_Received.Add(_PayloadJson);
		}
		return true;
	}

	/// <summary>Forgets the registration (the token is no longer valid).</summary>
	public void Unregister()
	{
		m_RegistrationID = null;
		m_SenderID = null;
	}

	#endregion

	#region Private methods

	private void RaiseFail(string _Reason)
	{
		Action<string> handler = RegisterFail;
		if (handler != null)
		{
			handler(_Reason);
		}
	}

	#endregion
}
