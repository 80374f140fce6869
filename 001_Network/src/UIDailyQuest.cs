using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One row of the daily quests list: the quest's icon, its title, a progress bar with
/// "progress/goal", the reward, and on the right a button. A quest done and not claimed shows
/// "claim", which sends CLAIMQUESTREWARD -q{ID} and, on success, marks the quest claimed in
/// DailyQuestManager (whose OnUpdateQuest then updates the counters); a quest not done shows
/// "go", which closes the list so the player can play; a claimed quest shows a check mark.
/// </summary>
public class UIDailyQuest : UINode
{
	#region Constants
	private const float PADDING = 12f;
	private const float BUTTON_WIDTH = 180f;
	private const float BUTTON_HEIGHT = 56f;
	private const float REWARD_WIDTH = 170f;
	private const float PROGRESS_HEIGHT = 22f;
	#endregion

	#region Fields
	private QuestInfo m_Quest;
	private Action m_Close;
	private UINode m_ActionNode;
	private UIProgressBar m_Progress;
	private UIText m_ProgressText;
	private bool m_Claiming;
	#endregion

	#region Static
	/// <summary>
	/// Creates the row of _Quest; _Close closes the quests list.
	/// </summary>
	public static UIDailyQuest Create(UINode _Group, string _ID, Rect _Rect, QuestInfo _Quest, Action _Close)
	{
		UIDailyQuest result = UITools.CreateObject<UIDailyQuest>(_Group, _ID);
		result.Create(_Rect, _Quest, _Close);
		return result;
	}
	#endregion

	#region Properties
	/// <summary>The quest shown.</summary>
	public QuestInfo Quest { get { return m_Quest; } }
	#endregion

	#region Public
	public void Create(Rect _Rect, QuestInfo _Quest, Action _Close)
	{
		base.Create(_Rect);

		m_Quest = _Quest;
		m_Close = _Close;

		float height = _Rect.height;
		float iconSize = height - 2f * PADDING;
		Rect iconRect = new Rect(PADDING, PADDING, iconSize, iconSize);
		UIStyle iconStyle = AtlasManager.instance != null ? AtlasManager.instance.PrefetchQuestIcon(m_Quest.TypeID) : UIStyle.none;
		UIImage.Create(this, "icon", iconRect, iconStyle);

		float textLeft = iconRect.xMax + PADDING;
		float textRight = _Rect.width - PADDING - BUTTON_WIDTH - PADDING - REWARD_WIDTH - PADDING;
		float textWidth = Mathf.Max(0f, textRight - textLeft);

		UIText.Create(this, "title", new Rect(textLeft, PADDING, textWidth, 0.5f * height - PADDING), m_Quest.Title, UIRender.GetStyle("achievements_name_text"), false);

		Rect progressRect = new Rect(textLeft, 0.5f * height + 0.5f * (0.5f * height - PADDING - PROGRESS_HEIGHT), textWidth, PROGRESS_HEIGHT);
		m_Progress = UIProgressBar.Create(this, "progress", progressRect, ProgressPart, UIRender.GetStyle("dialog_quests_progress"), UIRender.GetStyle("dialog_quests_progress_bg"));
		m_ProgressText = UIText.Create(this, "progress_text", progressRect, ProgressString, UIRender.GetStyle("achievements_progress_text"), false);

		Rect rewardRect = new Rect(textRight + PADDING, PADDING, REWARD_WIDTH, height - 2f * PADDING);
		UINode reward = UINode.Create(this, "reward", rewardRect);
		float rewardIcon = Mathf.Min(40f, rewardRect.height);
		UIImage.Create(reward, "reward_icon", new Rect(0f, 0.5f * (rewardRect.height - rewardIcon), rewardIcon, rewardIcon), UIRender.GetStyle("dialog_quests_reward_chips"));
		UIText.Create(
			reward,
			"reward_text",
			new Rect(rewardIcon + 6f, 0f, rewardRect.width - rewardIcon - 6f, rewardRect.height),
			Language.Get("DAILY_QUESTS_DIALOG_REWARD") + " " + Utility.ToDisplayCurrencyString(m_Quest.Reward, true),
			UIRender.GetStyle("dialog_quests_reward_text"),
			false);

		m_ActionNode = UINode.Create(this, "action", new Rect(_Rect.width - PADDING - BUTTON_WIDTH, 0.5f * (height - BUTTON_HEIGHT), BUTTON_WIDTH, BUTTON_HEIGHT));
		UpdateAction();
	}

	/// <summary>
	/// Claims the reward of the quest (nothing unless it is done and not claimed).
	/// </summary>
	public void Claim()
	{
		if (m_Claiming || !m_Quest.Done || m_Quest.Claimed)
		{
			return;
		}

		m_Claiming = true;
		UpdateAction();
		ulong questID = m_Quest.ID;
		GameClient.instance.Send(new Network.Packets.ClaimQuestReward(
			questID,
			delegate()
			{
				m_Claiming = false;
				MarkClaimed(questID);
				if (this.IsNotNULL())
				{
					m_Quest.Claimed = true;
					UpdateAction();
				}
			},
			delegate(string _Error)
			{
				m_Claiming = false;
				Print.LogError("Claim quest reward error: " + _Error);
				if (this.IsNotNULL())
				{
					UpdateAction();
				}
			}));
	}
	#endregion

	#region Private
	private float ProgressPart
	{
		get { return m_Quest.Goal > 0 ? Mathf.Clamp01((float)m_Quest.Progress / m_Quest.Goal) : 1f; }
	}

	private string ProgressString
	{
		get
		{
			long progress = Math.Min(m_Quest.Progress, m_Quest.Goal);
			return Language.Format("DAILY_QUESTS_DIALOG_PROGRESS_SHORT", progress, m_Quest.Goal);
		}
	}

	/// <summary>
	/// Builds the right-hand control for the quest's state.
	/// </summary>
	private void UpdateAction()
	{
		m_ActionNode.RemoveAllNodes();
		Rect area = new Rect(0f, 0f, m_ActionNode.RectInLCS.width, m_ActionNode.RectInLCS.height);

		if (m_Quest.Claimed)
		{
			float size = Mathf.Min(area.width, area.height);
			UIImage.Create(m_ActionNode, "claimed", new Rect(0.5f * (area.width - size), 0f, size, size), UIRender.GetStyle("achievements_claim_text"));
		}
		else if (m_Quest.Done)
		{
			UIButton button = UIButton.Create(
				m_ActionNode,
				"claim_button",
				area,
				Language.Get("DAILY_QUESTS_DIALOG_BUTTON_CLAIM_REWARD").ToUpperInvariant(),
				UIRender.GetStyle("button_green"),
				Claim);
			button.Condition = !m_Claiming;
		}
		else
		{
			UIButton.Create(
				m_ActionNode,
				"jump_button",
				area,
				Language.Get("DAILY_QUESTS_DIALOG_BUTTON_JUMP").ToUpperInvariant(),
				UIRender.GetStyle("button_positive"),
				Jump);
		}

		if (m_Progress.IsNotNULL())
		{
			m_Progress.Progress = ProgressPart;
		}
		if (m_ProgressText.IsNotNULL())
		{
			m_ProgressText.Text = ProgressString;
		}
	}

	/// <summary>
	/// A quest not done yet: close the list, so the player goes and plays.
	/// </summary>
	private void Jump()
	{
		if (m_Close != null)
		{
			m_Close();
		}
	}

	/// <summary>
	/// Gives DailyQuestManager the list with this quest claimed, so that its OnUpdateQuest tells
	/// the counters and buttons.
	/// </summary>
	private static void MarkClaimed(ulong _QuestID)
	{
		QuestInfo[] quests = DailyQuestManager.Quests;
		List<QuestInfo> updated = new List<QuestInfo>(quests.Length);
		foreach (QuestInfo quest in quests)
		{
			if (quest.ID == _QuestID && !quest.Claimed)
			{
				QuestInfo copy = new QuestInfo();
				copy.ID = quest.ID;
				copy.TypeID = quest.TypeID;
				copy.Title = quest.Title;
				copy.Progress = quest.Progress;
				copy.Goal = quest.Goal;
				copy.Reward = quest.Reward;
				copy.Claimed = true;
				updated.Add(copy);
			}
			else
			{
				updated.Add(quest);
			}
		}
		DailyQuestManager.Init(updated.ToArray());
	}
	#endregion
}
