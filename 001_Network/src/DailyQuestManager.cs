using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The daily quests of the login reply (QUESTS/QUEST, parsed into QuestInfo). Each login and
/// reconnect sends them anew; every quest whose progress or claim changed since the last list
/// raises OnUpdateQuest, which the quest buttons blink on.
/// </summary>
public static class DailyQuestManager
{
	#region Properties
	/// <summary>
	/// Raised for each quest that changed (done, claimed, progressed).
	/// </summary>
	public static event Action<QuestUpdatedEventArgs> OnUpdateQuest;

	/// <summary>
	/// The quests of the day; empty before login.
	/// </summary>
	public static QuestInfo[] Quests
	{
		get { return m_Quests; }
	}

	/// <summary>
	/// Quests are shown when the remote config allows them and the server sent some.
	/// </summary>
	public static bool QuestsSupported
	{
		get { return RemoteConfig.DailyQuestsAvaliable && m_Quests.Length > 0; }
	}
	#endregion

	#region Fields
	private static QuestInfo[] m_Quests = new QuestInfo[0];
	#endregion

	#region Public methods
	public static void Init(QuestInfo[] _Quests)
	{
		QuestInfo[] previous = m_Quests;
		m_Quests = _Quests != null ? _Quests.Where(_Quest => _Quest != null).ToArray() : new QuestInfo[0];

		// The first list of a session (or of another day) has nothing to compare with.
		List<QuestInfo> changed = new List<QuestInfo>();
		foreach (QuestInfo quest in m_Quests)
		{
			QuestInfo old = previous.FirstOrDefault(_Old => _Old.ID == quest.ID);
			if (old != null && (old.Progress != quest.Progress || old.Claimed != quest.Claimed || old.Done != quest.Done))
				changed.Add(quest);
		}
		foreach (QuestInfo quest in changed)
			RaiseUpdate(quest);
	}

	/// <summary>
	/// The quests done and not yet claimed.
	/// </summary>
	public static int GetUnclaimedQuests()
	{
		return m_Quests.Count(_Quest => _Quest.Done && !_Quest.Claimed);
	}

	public static int GetQuestsCount()
	{
		return m_Quests.Length;
	}

	/// <summary>
	/// The quests whose goal is not reached yet.
	/// </summary>
	public static int GetIncompleteQuests()
	{
		return m_Quests.Count(_Quest => !_Quest.Done);
	}
	#endregion

	#region Private methods
	private static void RaiseUpdate(QuestInfo _Quest)
	{
		if (OnUpdateQuest != null)
			OnUpdateQuest(new QuestUpdatedEventArgs(_Quest));
	}
	#endregion
}
