using System;
using UnityEngine;

/// <summary>
/// Keeps the number of players online: while any counter view listens (UIOnlineCounter) and the
/// client is connected, it asks the server with GETONLINECOUNT once a minute and raises
/// UpdatePlayersCount with the new number.
/// </summary>
public class OnlinePlayersCounter : MonoBehaviour
{
	#region Constants
	/// <summary>
	/// Seconds between two GETONLINECOUNT requests.
	/// </summary>
	public const float UPDATE_PERIOD = 60f;

	/// <summary>
	/// Seconds before a request that got no reply may be sent again.
	/// </summary>
	private const float REQUEST_TIMEOUT = 30f;
	#endregion

	#region Fields
	private static OnlinePlayersCounter m_Instance;

	private int m_PlayersCount;
	private float m_LastRequestTime = -UPDATE_PERIOD;
	private bool m_RequestPending;
	private bool m_WasConnected;
	#endregion

	#region Properties
	/// <summary>
	/// The counter; made on first use on its own object that survives scene loads.
	/// </summary>
	public static OnlinePlayersCounter instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = FindObjectOfType<OnlinePlayersCounter>();
				if (m_Instance == null)
				{
					GameObject go = new GameObject("OnlinePlayersCounter");
					DontDestroyOnLoad(go);
					m_Instance = go.AddComponent<OnlinePlayersCounter>();
				}
			}
			return m_Instance;
		}
	}

	/// <summary>
	/// Raised with the new count whenever the server reports one.
	/// </summary>
	public event Action<int> UpdatePlayersCount;

	/// <summary>
	/// The last count the server reported (0 before the first reply).
	/// </summary>
	public int PlayersCount
	{
		get { return m_PlayersCount; }
	}
	#endregion

	#region Unity
	private void Awake()
	{
		if (m_Instance != null && m_Instance != this)
		{
			Destroy(this);
			return;
		}
		m_Instance = this;
	}

	private void OnDestroy()
	{
		if (m_Instance == this)
		{
			m_Instance = null;
		}
	}

	private void Update()
	{
		bool connected = GameClient.instance != null && GameClient.instance.IsConnected;

		// A new connection asks at once.
		if (connected && !m_WasConnected)
		{
			m_LastRequestTime = -UPDATE_PERIOD;
			m_RequestPending = false;
		}
		m_WasConnected = connected;

		if (!connected || UpdatePlayersCount == null)
		{
			return;
		}

		float period = m_RequestPending ? REQUEST_TIMEOUT : UPDATE_PERIOD;
		if (Time.realtimeSinceStartup - m_LastRequestTime >= period)
		{
			Refresh();
		}
	}
	#endregion

	#region Public
	/// <summary>
	/// Asks the server for the count now; the reply raises UpdatePlayersCount.
	/// </summary>
	public void Refresh()
	{
		if (GameClient.instance == null || !GameClient.instance.IsConnected)
		{
			return;
		}

		m_LastRequestTime = Time.realtimeSinceStartup;
		m_RequestPending = true;
		GameClient.instance.Send(new Network.Packets.OnlineCount(delegate(int _Count)
		{
			m_RequestPending = false;
			SetPlayersCount(_Count);
		}));
	}

	/// <summary>
	/// Stores a count and tells the listeners.
	/// </summary>
	public void SetPlayersCount(int _Count)
	{
		m_PlayersCount = Mathf.Max(0, _Count);
		if (UpdatePlayersCount != null)
		{
			UpdatePlayersCount(m_PlayersCount);
		}
	}
	#endregion
}
