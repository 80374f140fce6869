using System;

/// <summary>
/// A daily quest changed (done, claimed). Raised on the client by DailyQuestManager.OnUpdateQuest.
/// </summary>
public class QuestUpdatedEventArgs : EventArgs
{
	public QuestUpdatedEventArgs(QuestInfo _Quest)
	{
		this.Quest = _Quest;
	}

	public QuestInfo Quest { get; private set; }
}
