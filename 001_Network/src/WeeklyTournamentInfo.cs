using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

/// <summary>
/// A weekly tournament: points won at sit-and-go tables over a week rank the players, and the
/// ranks win chips, gold, shop items or cups. The login reply lists the previous, current and next
/// ones (WEEKLY_TNS/WEEKLY_TN):
/// <code>
/// &lt;WEEKLY_TN ID="5" TITLE="Weekly tournament" CUP="1" TIME_TO_START="-86400" TIME_TO_FINISH="518400"&gt;
///   &lt;RANKS&gt;&lt;RANK .../&gt;...&lt;/RANKS&gt;   (WeeklyTournamentRank)
/// &lt;/WEEKLY_TN&gt;
/// </code>
/// TIME_TO_START and TIME_TO_FINISH are seconds from the reply (negative: in the past), kept as
/// local times so that the timers count down; CUP is the login CUPS id shown for it. The rating
/// itself is fetched with SEEWEEKLYTN (GetRatingAsync).
/// </summary>
public class WeeklyTournamentInfo
{
	/// <summary>
	/// How long a finished tournament still counts as just finished.
	/// </summary>
	private static readonly TimeSpan RECENT_TIME = TimeSpan.FromDays(1);

	public int ID;
	public string Title = string.Empty;
	public int CupID;
	public WeeklyTournamentRank[] Ranks = new WeeklyTournamentRank[0];
	/// <summary>
	/// How long before its start (in milliseconds) an upcoming tournament is announced by the lobby's
	/// banner: the START_SHOW_BANNER_TIME attribute, 0 (only once started) when absent.
	/// </summary>
	public long StartShowBannerTimeMs;

	private DateTime m_StartTime;
	private DateTime m_FinishTime;
	/// <summary>
	/// The last rating received, null until GetRatingAsync has been answered.
	/// </summary>
	private WeeklyTournamentPlace[] m_Top;
	private bool m_Requesting;
	private List<Action> m_Waiting = new List<Action>();

	public WeeklyTournamentInfo()
	{
	}

	/// <summary>
	/// A null element is a malformed response and throws.
	/// </summary>
	public WeeklyTournamentInfo(XElement _Tournament)
	{
		if (_Tournament == null)
		{
			throw new Exception("Error in XML-response format: Node WEEKLY_TN not found");
		}
		DateTime now = DateTime.Now;
		ID = _Tournament.GetIntAttr("ID", 0);
		Title = _Tournament.GetStrAttr("TITLE", string.Empty);
		CupID = _Tournament.GetIntAttr("CUP", 0);
		m_StartTime = now.AddSeconds(_Tournament.GetDoubleAttr("TIME_TO_START", 0));
		m_FinishTime = now.AddSeconds(_Tournament.GetDoubleAttr("TIME_TO_FINISH", 0));
		Ranks = ParseRanks(_Tournament.SelectElements("RANKS/RANK"));
		StartShowBannerTimeMs = _Tournament.GetLongAttr("START_SHOW_BANNER_TIME", 0L);
	}

	/// <summary>
	/// The picture of the tournament's cup (the login CUPS entry CupID), none when it has no cup.
	/// </summary>
	public UIStyle GetCupIcon()
	{
		CupInfo cup = CupManager.instance != null ? CupManager.instance.GetCupInfo(CupID) : null;
		return cup != null ? AtlasManager.instance.PrefetchCupIcon(cup) : UIStyle.none;
	}

	#region Time

	public bool IsActive
	{
		get { DateTime now = DateTime.Now; return now >= m_StartTime && now < m_FinishTime; }
	}

	public bool IsPrevious
	{
		get { return DateTime.Now >= m_FinishTime; }
	}

	public bool FinishedRecently
	{
		get { return IsPrevious && DateTime.Now - m_FinishTime < RECENT_TIME; }
	}

	/// <summary>
	/// Zero once started, never negative.
	/// </summary>
	public TimeSpan TimeToStart
	{
		get { return Max(m_StartTime - DateTime.Now); }
	}

	/// <summary>
	/// Zero once finished, never negative.
	/// </summary>
	public TimeSpan TimeToFinish
	{
		get { return Max(m_FinishTime - DateTime.Now); }
	}

	#endregion

	#region Rating

	/// <summary>
	/// The rank whose place range holds _Place, or null.
	/// </summary>
	public WeeklyTournamentRank GetRankByPlace(int _Place)
	{
		return Ranks.FirstOrDefault(_Rank => _Rank.Contains(_Place));
	}

	/// <summary>
	/// The player's own place in the last rating received, or null.
	/// </summary>
	public WeeklyTournamentPlace MyPlaceOverall
	{
		get { return m_Top == null ? null : m_Top.FirstOrDefault(_Place => _Place.Player != null && _Place.Player.IsAccount); }
	}

	public WeeklyTournamentRank MyRankOverall
	{
		get
		{
			WeeklyTournamentPlace place = MyPlaceOverall;
			return place == null ? null : GetRankByPlace(place.PlaceNumber);
		}
	}

	/// <summary>
	/// Hands _Callback the rating, from the last reply unless _Reload or none was received yet, in
	/// which case SEEWEEKLYTN is sent (one request at a time; callers arriving meanwhile are
	/// answered with it). _FriendsOnly keeps the places of friends and of the player. A failed
	/// request answers with an empty array. The ranks of the reply replace Ranks when it has some.
	/// </summary>
	public void GetRatingAsync(bool _FriendsOnly, Action<WeeklyTournamentPlace[]> _Callback, bool _Reload = false)
	{
		Action answer = () =>
		{
			if (_Callback != null)
				_Callback(Select(m_Top ?? new WeeklyTournamentPlace[0], _FriendsOnly));
		};

		if (m_Top != null && !_Reload)
		{
			answer();
			return;
		}

		m_Waiting.Add(answer);
		if (m_Requesting)
			return;

		m_Requesting = true;
		GameClient.instance.Send(new Network.Packets.SeeWeeklyTournament(
			(_Top, _Ranks) =>
			{
				m_Top = _Top ?? new WeeklyTournamentPlace[0];
				if (_Ranks != null && _Ranks.Length > 0)
					Ranks = _Ranks;
				AnswerWaiting();
			},
			_Error =>
			{
				Print.LogError("Couldn't get weekly tournament rating: " + _Error);
				AnswerWaiting();
			}));
	}

	private void AnswerWaiting()
	{
		m_Requesting = false;
		List<Action> waiting = m_Waiting;
		m_Waiting = new List<Action>();
		foreach (Action answer in waiting)
			answer();
	}

	private static WeeklyTournamentPlace[] Select(WeeklyTournamentPlace[] _Top, bool _FriendsOnly)
	{
		if (!_FriendsOnly)
			return _Top;
		return _Top.Where(_Place => _Place.Player != null && (_Place.Player.IsAccount || _Place.Player.IsFriend)).ToArray();
	}

	#endregion

	#region static

	/// <summary>
	/// A null input gives an empty array.
	/// </summary>
	public static WeeklyTournamentInfo[] ParseAll(IEnumerable<XElement> _Tournaments)
	{
		List<WeeklyTournamentInfo> tournaments = new List<WeeklyTournamentInfo>();
		if (_Tournaments != null)
		{
			foreach (XElement tournament in _Tournaments)
			{
				tournaments.Add(new WeeklyTournamentInfo(tournament));
			}
		}
		return tournaments.ToArray();
	}

	private static WeeklyTournamentRank[] ParseRanks(IEnumerable<XElement> _Ranks)
	{
		List<WeeklyTournamentRank> ranks = new List<WeeklyTournamentRank>();
		if (_Ranks != null)
		{
			foreach (XElement rank in _Ranks)
			{
				ranks.Add(new WeeklyTournamentRank(rank));
			}
		}
		return ranks.ToArray();
	}

	private static TimeSpan Max(TimeSpan _Span)
	{
		return _Span > TimeSpan.Zero ? _Span : TimeSpan.Zero;
	}

	#endregion
}
