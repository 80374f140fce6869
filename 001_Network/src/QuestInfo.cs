using System;
using System.Collections.Generic;
using System.Xml.Linq;

/// <summary>
/// A daily quest (login QUESTS/QUEST):
/// <code>&lt;QUEST ID="1" TYPE="1" TITLE="Play 10 hands" PROGRESS="3" GOAL="10" REWARD="500" CLAIMED="0"/&gt;</code>
/// TYPE picks the quest icon (AtlasManager.PrefetchQuestIcon), PROGRESS counts towards GOAL, REWARD
/// is in chips, and CLAIMED is set once CLAIMQUESTREWARD -q{ID} has paid it.
/// </summary>
public class QuestInfo
{
	public ulong ID;
	public int TypeID;
	public string Title = string.Empty;
	public long Progress;
	public long Goal;
	public double Reward;
	public bool Claimed;

	public QuestInfo()
	{
	}

	/// <summary>
	/// A null element is a malformed response and throws. A missing GOAL is 1.
	/// </summary>
	public QuestInfo(XElement _Quest)
	{
		if (_Quest == null)
		{
			throw new Exception("Error in XML-response format: Node QUEST not found");
		}
		ID = _Quest.GetULongAttr("ID", 0);
		TypeID = _Quest.GetIntAttr("TYPE", 0);
		Title = _Quest.GetStrAttr("TITLE", string.Empty);
		Progress = _Quest.GetLongAttr("PROGRESS", 0);
		Goal = _Quest.GetLongAttr("GOAL", 1);
		Reward = _Quest.GetDoubleAttr("REWARD", 0);
		Claimed = _Quest.GetBoolAttr("CLAIMED", false);
	}

	/// <summary>
	/// The goal is reached; a claimed quest stays done.
	/// </summary>
	public bool Done
	{
		get { return Claimed || Progress >= Goal; }
	}

	/// <summary>
	/// A null input gives an empty array.
	/// </summary>
	public static QuestInfo[] ParseAll(IEnumerable<XElement> _Quests)
	{
		List<QuestInfo> quests = new List<QuestInfo>();
		if (_Quests != null)
		{
			foreach (XElement quest in _Quests)
			{
				quests.Add(new QuestInfo(quest));
			}
		}
		return quests.ToArray();
	}
}
