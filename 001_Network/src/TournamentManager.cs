using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The poker tournaments of the login reply: the sit-and-go buy-in levels, the shootout rounds
/// (round n is ShootoutTournamentDeskTypes[n - 1]) and the weekly tournaments (previous, current,
/// next, told apart by their times). Finished weekly tournaments (EventSink.WeeklyTournamentFinished)
/// count as unread until the tournaments screen is opened (Read).
/// </summary>
public class TournamentManager : MonoBehaviour
{
	#region Properties
	public static TournamentManager instance { get; private set; }

	public SitNGoTournamentDeskType[] SitNGoTournamentDeskTypes
	{
		get { return m_SitNGoTournamentDeskTypes; }
	}

	public ShootoutTournamentDeskType[] ShootoutTournamentDeskTypes
	{
		get { return m_ShootoutTournamentDeskTypes; }
	}

	/// <summary>
	/// The weekly tournament running now, or null.
	/// </summary>
	public WeeklyTournamentInfo CurrentWeeklyTournament
	{
		get { return m_WeeklyTournaments.FirstOrDefault(_Tournament => _Tournament.IsActive); }
	}

	/// <summary>
	/// The last finished weekly tournament (the highest ID: the server numbers them in order), or
	/// null.
	/// </summary>
	public WeeklyTournamentInfo PreviousWeeklyTournament
	{
		get
		{
			return m_WeeklyTournaments.Where(_Tournament => _Tournament.IsPrevious)
				.OrderBy(_Tournament => _Tournament.ID)
				.LastOrDefault();
		}
	}

	/// <summary>
	/// The first weekly tournament still to start, or null.
	/// </summary>
	public WeeklyTournamentInfo NextWeeklyTournament
	{
		get
		{
			return m_WeeklyTournaments.Where(_Tournament => _Tournament.TimeToStart > TimeSpan.Zero)
				.OrderBy(_Tournament => _Tournament.TimeToStart)
				.FirstOrDefault();
		}
	}
	#endregion

	#region Fields
	private SitNGoTournamentDeskType[] m_SitNGoTournamentDeskTypes = new SitNGoTournamentDeskType[0];
	private ShootoutTournamentDeskType[] m_ShootoutTournamentDeskTypes = new ShootoutTournamentDeskType[0];
	private List<WeeklyTournamentInfo> m_WeeklyTournaments = new List<WeeklyTournamentInfo>();
	private int m_UnreadCount;
	#endregion

	static TournamentManager()
	{
		PluginUtility.CreateSinglton<TournamentManager>();
	}

	#region Unity
	private void Awake()
	{
		instance = this;
	}

	private void OnEnable()
	{
		EventSink.WeeklyTournamentFinished += EventSink_WeeklyTournamentFinished;
	}

	private void OnDisable()
	{
		EventSink.WeeklyTournamentFinished -= EventSink_WeeklyTournamentFinished;
	}
	#endregion

	#region Public methods
	/// <summary>
	/// Takes the tournaments of a login reply (each login and reconnect sends them).
	/// </summary>
	public void Init(SitNGoTournamentDeskType[] _SitNGo, ShootoutTournamentDeskType[] _Shootout, WeeklyTournamentInfo[] _Weekly)
	{
		m_SitNGoTournamentDeskTypes = _SitNGo ?? new SitNGoTournamentDeskType[0];
		m_ShootoutTournamentDeskTypes = _Shootout ?? new ShootoutTournamentDeskType[0];
		m_WeeklyTournaments = _Weekly != null ? _Weekly.Where(_Tournament => _Tournament != null).ToList() : new List<WeeklyTournamentInfo>();
	}

	/// <summary>
	/// At logout: forgets the tournaments and the unread count of the player.
	/// </summary>
	public void Unitialize()
	{
		m_SitNGoTournamentDeskTypes = new SitNGoTournamentDeskType[0];
		m_ShootoutTournamentDeskTypes = new ShootoutTournamentDeskType[0];
		m_WeeklyTournaments.Clear();
		m_UnreadCount = 0;
	}

	/// <summary>
	/// The finished weekly tournaments not seen yet.
	/// </summary>
	public int GetUnreadCount()
	{
		return m_UnreadCount;
	}

	/// <summary>
	/// The tournaments screen was opened: the finished tournaments count as seen, and their events
	/// leave the events log.
	/// </summary>
	public void Read()
	{
		m_UnreadCount = 0;

		EventManager.instance.ReadAndRemoveEvents<WeeklyTournamentFinishedEventArgs>(ServerEventType.Tournaments, false,
			_Args =>
			{
				return true;
			});
	}
	#endregion

	#region Private methods
	private void EventSink_WeeklyTournamentFinished(WeeklyTournamentFinishedEventArgs _Args)
	{
		if (this == null)
			return;
		m_UnreadCount++;
	}
	#endregion
}
