using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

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

	#region Blink
	/// <summary>
	/// Seconds the icon takes to fade fully in or out in BlinkButton.
	/// </summary>
	private const float BLINK_FADE_TIME = 0.25f;

	/// <summary>
	/// The quest buttons' blink, run as a coroutine: the icon fades in, stays lit _OnSec, fades out
	/// and stays dark _OffSec, again and again (0.25/0.25 a fast blink for a quest to claim, 0/3.5
	/// a short flash every few seconds). With both 0 (the quest claimed) it fades out once and
	/// stops. It ends when the icon is destroyed.
	/// </summary>
	public static IEnumerator BlinkButton(UINode _Icon, float _OnSec, float _OffSec)
	{
		if (_Icon == null)
			yield break;
		bool once = _OnSec <= 0f && _OffSec <= 0f;
		if (!once)
			_Icon.gameObject.SetActive(true);
		while (_Icon != null)
		{
			if (!once)
			{
				while (_Icon != null && _Icon.Alpha < 1f)
				{
					_Icon.Alpha = Mathf.Min(1f, _Icon.Alpha + Time.deltaTime / BLINK_FADE_TIME);
					yield return null;
				}
				if (_OnSec > 0f)
					yield return new WaitForSeconds(_OnSec);
			}
			while (_Icon != null && _Icon.Alpha > 0f)
			{
				_Icon.Alpha = Mathf.Max(0f, _Icon.Alpha - Time.deltaTime / BLINK_FADE_TIME);
				yield return null;
			}
			if (once)
				yield break;
			if (_OffSec > 0f)
				yield return new WaitForSeconds(_OffSec);
		}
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
