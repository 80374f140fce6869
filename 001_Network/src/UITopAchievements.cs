/*
 * Builds a profile panel that shows a player's top achievements grouped by game. Create works out
 * how many items fit across the panel, requests that many achievements, and lays out the panel in
 * the asynchronous callback. It adds one block per sorted game ID and stacks each block below the
 * previous one. A block is a title row from CreateGameInfo, one line of achievement items padded
 * with "empty" placeholders, and an optional separator. When every block is placed, the node's
 * height is set to cover them, and the optional loaded callback receives the final rect.
 */
using UnityEngine;
using System.Collections.Generic;

public class UITopAchievements : UINode
{
    /// <summary>
    /// Upper limit on the number of items per game line, and so on the number of achievements
    /// requested.
    /// </summary>
    const int MAX_COUNT = 5;
    const float OFFSET_Y = 18;
    const float SEPARATOR_HEIGHT = 2;
    const float DISTANCE_BETWEEN_GAMES_Y = 38;

	private bool       m_BigIcons;
    private PlayerInfo m_Player;
    private int        m_RowsCount = 0;

    private Achievement[] m_Achievements;
	
	static public UITopAchievements Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, System.Action<Rect> _Loaded, bool _BigIcons)
	{
        UITopAchievements lNode = UITools.CreateObject<UITopAchievements>(_Group, _ID);
        lNode.Create(_Rect, _Player, _Loaded, _BigIcons);
		return lNode;
	}
	
	/// <summary>
	/// Item geometry derived from the icon size: small icons give a 100x100 icon, a 130x31 text
	/// area and a 130x131 item; big icons give 128x128, 158x31 and 158x159.
	/// </summary>
	private UISize IconSize { get { return m_BigIcons ? new UISize(128, 128) : new UISize(100, 100); } }
	private UISize ItemSize { get { return new UISize(TextSize.width, IconSize.height + TextSize.height); } }
	private UISize TextSize { get { return new UISize(IconSize.width + 30, 31); } }
	
    private void Create(Rect _Rect, PlayerInfo _Player, System.Action<Rect> _Loaded, bool _BigIcons)
    {
        base.Create(_Rect);
        OptimizeStrategy = UIOptimizeStrategy.Parallel;

        m_BigIcons = _BigIcons;
        m_Player = _Player;
        // Items per line is how many whole item widths fit, capped at MAX_COUNT; e.g. width 700
        // with small icons gives floor(700 / 130) = 5, and width 400 gives 3.
        m_RowsCount = Mathf.Clamp(Mathf.FloorToInt(RectInLCS.width / ItemSize.width), 0, MAX_COUNT);
        AchievementManager.RequestAchievements(m_Player.ID, m_RowsCount, m_Player.IsAccount, (_Achievements) =>
        {
            // The request is asynchronous, so the node may already be destroyed when the answer
            // arrives; nothing is built in that case.
            if(this.IsNULL())
                return;

            m_Achievements = _Achievements;
            // Big icons inset the content 7 from the left and 9 from the top.
            Rect lContentRect = new RectOffset(m_BigIcons ? 7 : 0, 0, m_BigIcons ? 9 : 0, 0).Remove(RectInLCS);

            List<GameID> lGameIDs = AchievementManager.instance.GetSortedGameIDs();
            int lGamesCount = lGameIDs.Count;
            int lGameID = 0;
            foreach(GameID i in lGameIDs)
            {
                // Each call returns its block's rect with the height filled in, and moving y to
                // yMax starts the next block directly below it. Only blocks before the last one
                // get a separator.
                lContentRect = CreateAchievements(this, lContentRect, i, lGameID < lGamesCount - 1);
                lContentRect.y = lContentRect.yMax;
                lGameID++;
            }
            // After the loop, lContentRect.y is the bottom of the last block, including its
            // OFFSET_Y gap, and it becomes the node's height. With no game IDs it stays at the
            // content's starting y.
            RectInLCS = new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width, lContentRect.y);
            if(_Loaded != null)
                _Loaded(RectInLCS);
        });
    }
	
	/// <summary>
	/// Lays out one game block starting at _Rect.y and returns _Rect with its height grown to cover
	/// the title, the items, OFFSET_Y and any separator.
	/// </summary>
	private Rect CreateAchievements(UINode _Group, Rect _Rect, GameID _GameID, bool _CreateSeparator)
	{
		Rect lRect = CreateGameInfo(_Group, _Rect, _GameID);
        int lCount = 0;
        // Items start 6 units below the title text returned by CreateGameInfo.
        float lStartY = lRect.yMax + 6;
        // Spacing spreads the leftover width across the gaps between columns; e.g. width 700, 5
        // items of 130 gives floor(50 / 4) = 12. With one column the divisor is kept at one.
        float lSpace = Mathf.Floor((_Rect.width - m_RowsCount * ItemSize.width) / Mathf.Max(m_RowsCount - 1, 1));
        // Reset so that the block height at the end is taken from the last item placed, not from
        // the title.
        lRect = new Rect();

        Achievement[] lAchievements = Achievement.GetTopAchievements(m_Player, _GameID, m_Achievements);
        for(int i = 0; i < lAchievements.Length; i++)
        {
            Achievement achievement = lAchievements[i];
            // Achievements without a description are skipped and do not take up a slot.
            if(achievement.Description == null)
                continue;

            AchievementGroup group = AchievementManager.instance.GetAchievementGroup(achievement.Description.GroupID);
            // The loop stops once lCount reaches m_RowsCount, so the row index is always 0 and all
            // items sit on one line. E.g. with small icons and a spacing of 12, the third item
            // (lCount 2) is at _Rect.x + 142 * 2 = _Rect.x + 284.
            lRect = new Rect(_Rect.x + (ItemSize.width + lSpace) * (lCount % m_RowsCount), lStartY + (ItemSize.height + DISTANCE_BETWEEN_GAMES_Y) * Mathf.FloorToInt(lCount / m_RowsCount), ItemSize.width, ItemSize.height);
            UINode item = UINode.Create(_Group, "item", lRect);

            UIAchievementIcon.Create(item, "icon", new Rect((ItemSize.width - IconSize.width) / 2, 0, IconSize.width, IconSize.height),
                achievement.Description,
                () =>
                {
                    // A click on the player's own achieved but unclaimed achievement opens the
                    // reward dialog; any other click opens the group dialog. The lambda captures
                    // the loop-local achievement, so each icon keeps its own.
                    if(m_Player.IsAccount && achievement.Achieved && !achievement.Claimed)
                        UIDialogAchievementReward.Instantiate(achievement.Description);
                    else
                        UIDialogAchievementGroup.Instantiate(m_Player, group, m_Achievements);
                });
			
			bool playerHaveUnclaimedTickets =   (m_Player.IsAccount && achievement.Achieved && !achievement.Claimed);
			
			string lTextLabel = playerHaveUnclaimedTickets ? Language.Get("WITHDRAW_TICKETS").ToUpperInvariant() : group.Name;
            UIText.Create(item, "claim_reward", new Rect(0, item.RectInLCS.yMax - TextSize.height, TextSize.width, TextSize.height),
                lTextLabel.ToUpperInvariant(),
				playerHaveUnclaimedTickets ? UIRender.GetStyle("achievements_claim_text_small") : UIRender.GetStyle("achievements_name_text_small"));

            lCount++;

            if(lCount == m_RowsCount)
                break;
        }

        // Fills the remaining slots with placeholders so the line always has m_RowsCount items;
        // e.g. 2 shown achievements with 5 slots adds 3 empty items.
        for(int i = lCount; i < m_RowsCount; i++)
        {
            lRect = new Rect(_Rect.x + (ItemSize.width + lSpace) * (i % m_RowsCount), lStartY + (ItemSize.height + DISTANCE_BETWEEN_GAMES_Y) * Mathf.FloorToInt(i / m_RowsCount), ItemSize.width, ItemSize.height);
            UINode item = UINode.Create(_Group, "item", lRect);
            UIImage.Create(item, "empty_icon", new Rect((ItemSize.width - IconSize.width) / 2, 0, IconSize.width, IconSize.height), UIRender.GetStyle("profile_empty_achievements"));
            UIText.Create(item, "title", new Rect(0, item.RectInLCS.yMax - TextSize.height, TextSize.width, TextSize.height),
                Language.Get("EMPTY").ToUpperInvariant(),
                UIRender.GetStyle("achievements_name_text_small"));
        }

        // Block height runs from the block top to the bottom of the last item or placeholder.
        _Rect.height = lRect.yMax - _Rect.y;

        //separator
        _Rect.height += OFFSET_Y;
        if(_CreateSeparator)
        {
            // The separator is drawn below the OFFSET_Y gap and inset 15 from each side.
            UIImage.Create(_Group, "achievement_separator", new Rect(_Rect.xMin + 15, _Rect.yMax, _Rect.width - 30, SEPARATOR_HEIGHT), UIRender.GetStyle("achievement_divider"));
            _Rect.height += SEPARATOR_HEIGHT;
        }

        return _Rect;
    }
	
	/// <summary>
	/// Creates the game's title row and returns the title text rect, which CreateAchievements uses
	/// to place the items beneath it.
	/// </summary>
	private Rect CreateGameInfo(UINode _Group, Rect _Rect, GameID _GameID)
    {
        GameInfo lGameInfo = Account.instance.GetInfoByGameID(_GameID);
		float lHeight = 54;
		
		// A game ID with no GameInfo gets the generic localized title.
		string lTitle = lGameInfo != null ? lGameInfo.Title : Language.Get("ACHIEVEMENTS_COMMON_TITLE_SHORT");
		UIStyle lStyle = UIRender.GetStyle("achievements_game_title");
		// The title is measured so that the optional play button can cover it exactly, plus 40
		// units.
		float lWidth = lStyle.CalcScreenWidth(lTitle);
        UIText lText = UIText.Create(_Group, "game_title", new Rect(_Rect.xMin + 15, _Rect.y, lWidth, lHeight),
            lTitle, lStyle);

        // For other-game content, an invisible button over the title opens that game in an
        // external app.
        if(AchievementManager.instance.IsOtherGameContent(_GameID))
            UIButton.Create(_Group, "play_button", new Rect(lText.Rect.xMin, _Rect.y, lText.Rect.width + 40, lHeight),
                null, UIStyle.none, () => { ExternalApp.Open(_GameID, ExternalApp.Location.WINDOW_ACHIEVEMENTS); });

        // "Show more" is anchored 210 units in from the right edge and is 200 units wide, so it
        // keeps a 10-unit right margin.
        UIButton.Create(_Group, "button_more", new Rect(_Rect.xMax - 210, _Rect.y, 200, lHeight),
            Language.Get("ACHIEVEMENTS_BUTTON_SHOW_MORE").ToUpperInvariant(), UIRender.GetStyle("achievements_show_more_button"),
            () => {
                StatisticManager.LogUIButtonClick("show_all_achievements");
                UIDialogAllAchievements.Instantiate(m_Player, _GameID);
            });

		return lText.Rect;
    }
}
