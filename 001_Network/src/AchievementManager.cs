using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The achievements the server describes at login (ACHIEVEMENTS/GROUP/ACHIEVEMENT, parsed into
/// AchievementGroup and AchievementDescr), and the players' progress on them, fetched with
/// GETACHIEVEMENTS -p{player}. Changes of the account's achievements (EventSink.AchievementGot) and
/// claimed rewards (CLAIMACHIEVEMENTREWARD -a{id}) raise OnAchievementsUpdate.
/// </summary>
public class AchievementManager : MonoBehaviour
{
	#region Properties
	public static AchievementManager instance { get; private set; }

	/// <summary>
	/// Raised when the account's achievements or the descriptions change.
	/// </summary>
	public event Action OnAchievementsUpdate;

	/// <summary>
	/// The groups in the server's order; empty until the first login.
	/// </summary>
	public IEnumerable<AchievementGroup> Groups
	{
		get { return m_Groups; }
	}
	#endregion

	#region Fields
	private List<AchievementGroup> m_Groups = new List<AchievementGroup>();
	private Dictionary<ulong, AchievementGroup> m_GroupsByID = new Dictionary<ulong, AchievementGroup>();
	private Dictionary<ulong, AchievementDescr> m_Descriptions = new Dictionary<ulong, AchievementDescr>();
	#endregion

	static AchievementManager()
	{
		PluginUtility.CreateSinglton<AchievementManager>();
	}

	#region Unity
	private void Awake()
	{
		instance = this;
	}

	private void OnEnable()
	{
		EventSink.AchievementGot += EventSink_AchievementGot;
	}

	private void OnDisable()
	{
		EventSink.AchievementGot -= EventSink_AchievementGot;
	}
	#endregion

	#region Public methods
	/// <summary>
	/// Replaces the descriptions with those of the login reply.
	/// </summary>
	public void Init(AchievementGroup[] _Groups)
	{
		m_Groups = _Groups != null ? _Groups.Where(_Group => _Group != null).ToList() : new List<AchievementGroup>();
		m_GroupsByID.Clear();
		m_Descriptions.Clear();
		foreach (AchievementGroup group in m_Groups)
		{
			m_GroupsByID[group.ID] = group;
			if (group.Items == null)
				continue;
			foreach (AchievementDescr descr in group.Items)
			{
				if (descr != null)
					m_Descriptions[descr.ID] = descr;
			}
		}
		RaiseUpdate();
	}

	public AchievementGroup GetAchievementGroup(ulong _GroupID)
	{
		AchievementGroup group;
		m_GroupsByID.TryGetValue(_GroupID, out group);
		return group;
	}

	public AchievementDescr GetAchievementDescr(ulong _AchievementID)
	{
		AchievementDescr descr;
		m_Descriptions.TryGetValue(_AchievementID, out descr);
		return descr;
	}

	/// <summary>
	/// True for the achievements of a game this app does not hold (they are earned in its own app,
	/// which ExternalApp opens).
	/// </summary>
	public bool IsOtherGameContent(GameID _GameID)
	{
		return !AppConfig.GAMES_ID.Contains(_GameID);
	}

	/// <summary>
	/// The games the achievement groups belong to: this app's games first, in the app's order, then
	/// the others by the priority of the login GAMES list, highest first.
	/// </summary>
	public List<GameID> GetSortedGameIDs()
	{
		List<GameID> appGames = AppConfig.GAMES_ID;
		List<GameID> games = m_Groups.Select(_Group => _Group.GID).Distinct().ToList();
		return games
			.OrderBy(_ID => appGames.Contains(_ID) ? appGames.IndexOf(_ID) : int.MaxValue)
			.ThenByDescending(_ID => GamePriority(_ID))
			.ThenBy(_ID => (uint)_ID)
			.ToList();
	}

	/// <summary>
	/// Asks the server to pay the reward of an achieved one; on success the account's balance
	/// comes with the server's own balance update, and listeners are told.
	/// </summary>
	public void ClaimReward(ulong _AchievementID)
	{
		GameClient.instance.Send(new Network.Packets.ClaimAchievementReward(_AchievementID,
			() =>
			{
				if (this == null)
					return;
				RaiseUpdate();
			},
			(string _Error) =>
			{
				Print.LogError(string.Format("Claim achievement {0} reward failed: {1}", _AchievementID, _Error));
			}));
	}

	/// <summary>
	/// The achievements of a player (GETACHIEVEMENTS -p{id}).
	/// </summary>
	public static void RequestAchievements(ulong _PlayerID, Action<Achievement[]> _Success, Action<string> _Failed)
	{
		GameClient.instance.Send(new Network.Packets.GetAchievements(_PlayerID,
			(Achievement[] _Achievements) =>
			{
				if (_Success != null)
					_Success(_Achievements ?? new Achievement[0]);
			},
			_Failed));
	}

	/// <summary>
	/// The best achievements of a player for a row per game: per game, the best of each group, the
	/// _Count best of those (Achievement.IsTopThan; _Unclaimed puts unclaimed ones first, as for the
	/// account's own profile). A failed request answers with none, so the row is still laid out.
	/// </summary>
	public static void RequestAchievements(ulong _PlayerID, int _Count, bool _Unclaimed, Action<Achievement[]> _Success)
	{
		RequestAchievements(_PlayerID,
			(Achievement[] _Achievements) =>
			{
				if (_Success != null)
					_Success(instance != null ? instance.SelectTop(_Achievements, _Count, _Unclaimed) : _Achievements);
			},
			(string _Error) =>
			{
				Print.LogError(string.Format("Request achievements of {0} failed: {1}", _PlayerID, _Error));
				if (_Success != null)
					_Success(new Achievement[0]);
			});
	}
	#endregion

	#region Private methods
	private Achievement[] SelectTop(Achievement[] _Achievements, int _Count, bool _Unclaimed)
	{
		Dictionary<ulong, Achievement> bestOfGroup = new Dictionary<ulong, Achievement>();
		foreach (Achievement achievement in _Achievements)
		{
			AchievementDescr descr = achievement != null ? GetAchievementDescr(achievement.ID) : null;
			if (descr == null || !m_GroupsByID.ContainsKey(descr.GroupID))
				continue;
			Achievement best;
			bestOfGroup[descr.GroupID] = bestOfGroup.TryGetValue(descr.GroupID, out best)
				? Achievement.GetBestAchievement(achievement, best, _Unclaimed)
				: achievement;
		}
		List<Achievement> result = new List<Achievement>();
		foreach (IGrouping<GameID, KeyValuePair<ulong, Achievement>> game in bestOfGroup.GroupBy(_Pair => m_GroupsByID[_Pair.Key].GID))
		{
			List<Achievement> list = game.Select(_Pair => _Pair.Value).ToList();
			list.Sort((_A, _B) => _A.IsTopThan(_B, _Unclaimed) ? -1 : (_B.IsTopThan(_A, _Unclaimed) ? 1 : 0));
			result.AddRange(_Count > 0 ? list.Take(_Count) : list);
		}
		return result.ToArray();
	}

	private long GamePriority(GameID _ID)
	{
		GameInfo info = Account.instance != null ? Account.instance.GetInfoByGameID(_ID) : null;
		return info != null ? info.Priority : long.MinValue;
	}

	private void EventSink_AchievementGot(AchievementGotEventArgs _Args)
	{
		if (this == null)
			return;
		RaiseUpdate();
	}

	private void RaiseUpdate()
	{
		if (OnAchievementsUpdate != null)
			OnAchievementsUpdate();
	}
	#endregion
}
