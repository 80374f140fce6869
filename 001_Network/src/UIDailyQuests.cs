/*
 * Builds the daily quests dialog: a title, a quest counter at the title's right, a vertically
 * scrolling list with one row per quest, a help line and a close button. The quest array is read
 * once when the dialog is created, so the rows are not rebuilt later. While alive, the node
 * subscribes to DailyQuestManager.OnUpdateQuest and, when a quest changes, only rewrites the
 * done/total counter.
 */
using UnityEngine;
using System.Linq;

public class UIDailyQuests : UINode
{
	private const float TITLE_HEIGHT = 40f;
	private const float TITLE_BOTTOM_MARGIN = 15f;

	private const float HELP_HEIGHT = 50f;
	private const float HELP_OFFSET = 10f;

	private const float RIGHT_BLOCK_WIDTH = 250f;

	private const float ROW_HEIGHT = 104f;

	private UIText m_QuestCounter;

	public static UIDailyQuests Create(UINode _Parent, string _ID, Rect _Rect, System.Action _Close) 
	{
		UIDailyQuests node = UITools.CreateObject<UIDailyQuests>(_Parent, _ID);
		node.Create(_Rect, _Close);
		return node;
	}

	protected override void DoAwake()
	{
		base.DoAwake();
		// Paired with the removal in DoDestroy so the static event stops calling this node once it
		// is destroyed.
		DailyQuestManager.OnUpdateQuest += OnQuestUpdated;
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		DailyQuestManager.OnUpdateQuest -= OnQuestUpdated;
	}

	private void Create(Rect _Rect, System.Action _Close) 
	{
		Create(_Rect);
		
		QuestInfo[] quests = DailyQuestManager.Quests;

		UIUtils.CreateDialogWindow(this, "window", RectInLCS);

		UINode content = UINode.Create(this, "content", new RectOffset(15, 15, 15, 15).Remove(RectInLCS));

		UIText.Create(content, "title",  new Rect(0f,
												0f,
												content.Rect.width,
												TITLE_HEIGHT),
						Language.Get("DAILY_QUESTS_TITLE"),
						UIRender.GetStyle("dialog_title")
						);

		// The list sits 55 below the top and stops 40 above the bottom; with a content height of
		// 500 it is 405 high.
		Rect listRect = new Rect(0.0f, TITLE_HEIGHT + TITLE_BOTTOM_MARGIN, content.Rect.width, content.Rect.height - (TITLE_HEIGHT + TITLE_BOTTOM_MARGIN) - (HELP_HEIGHT - HELP_OFFSET));

		UIUtils.CreateInnerFrame(content, listRect, (_viewRect) =>
		{
			UIDraggable draggable = UIDraggable.Create(
				content, "list", _viewRect, new Vector2(0.0f, 1.0f), false);

			// The scrolling content holds exactly one row per quest, so 5 quests make it 520 high.
			draggable.Movable.RectInLCS = new Rect(0.0f, 0.0f, _viewRect.width, ROW_HEIGHT * quests.Length);
			draggable.EnableAttribute(UIAttributeClipping.ID, true);
			
			UIScrollView.Create(content, "scroll_view",
							new RectOffset(0, 0, 5, 5).Remove(_viewRect),
							draggable,
							new Vector2(-5,0), 
							UIScrollView.Oreintation.Vertical);

			for (int i = 0; i < quests.Length; ++i)
			{
				Rect rowRect = new Rect(0, i * ROW_HEIGHT, _viewRect.width, ROW_HEIGHT);
				// Odd rows get a white overlay at 12.5% opacity, which stripes the list.
				if (i % 2 == 1)
				{
					var background = UIImage.Create(
						draggable.Movable, "odd_background",
						rowRect,
						UIRender.GetStyle("blank_image"));
					background.Color = new Color(1f, 1f, 1f, .125f);
				}

				UIDailyQuest.Create(draggable.Movable, "element_" + i, rowRect, quests[i], _Close);
			}
		});

		// The help line starts 40 above the content bottom and, being 50 high, extends 10 past it.
		UIUtils.CreateHelp(content, new Rect(0, content.Rect.height - HELP_HEIGHT + HELP_OFFSET, content.Rect.width, HELP_HEIGHT), Language.Get("DAILY_QUESTS_DIALOG_HELP"));
		
		m_QuestCounter = UIText.Create(content, "quest_counter",
														new Rect(content.Rect.width - RIGHT_BLOCK_WIDTH,
																				0f, 
																				RIGHT_BLOCK_WIDTH,																			
																				TITLE_HEIGHT),
																Utility.StringFormat(Language.Get("DAILY_QUESTS_DIALOG_QUEST_COUNTER"),
																	quests.Count(q => q.Done), quests.Length),
																UIRender.GetStyle("dialog_quests_counter_text"));

		UIUtils.CreateDialogFrameButtonClose(this, RectInLCS, UIRender.GetStyle("dialog_button_close"), _Close);

		StatisticManager.LogQuestWindowsOpened();
	}

	private void OnQuestUpdated(QuestUpdatedEventArgs _args)
	{
		// Skips the update if the counter text is not set when the event arrives.
		if (m_QuestCounter.IsNotNULL())
		{
			// Here the done count is derived as total minus incomplete from the manager, not from
			// the array read at creation.
			m_QuestCounter.Text = Language.Format("DAILY_QUESTS_DIALOG_QUEST_COUNTER",
				DailyQuestManager.GetQuestsCount() - DailyQuestManager.GetIncompleteQuests(), DailyQuestManager.GetQuestsCount());
		}
	}
}
