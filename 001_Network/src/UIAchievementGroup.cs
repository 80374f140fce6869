/*
 * Builds the detail panel for one achievement group: a title, a tinted background and frame, a row
 * of rank icons, a close button, and reward, description and progress captions. The static Create
 * makes the node through UITools, and the private Create then lays everything out top to bottom in
 * fixed coordinates. The captions start at y 278 and 288, just below the frame that holds the icon
 * row. When the group is flagged as another game's content, a game flag and a second button that
 * opens that game are added, and the close button shifts right to make room. The background tint
 * follows the VIP suffix and is recomputed whenever a force-suffix attribute is attached.
 */
using System;
using UnityEngine;

public class UIAchievementGroup : UINode
{
    /// <summary>
    /// Height of the title strip; the frame and background start right below it, at y 72 and 76.
    /// </summary>
    public const int TITLE_HEIGHT = 72;

    private UIImage m_Background;
    private PlayerInfo m_Player;
    private AchievementGroup m_Group;
    private Action m_Close;
    private GameInfo m_GameInfo;

    public static UIAchievementGroup Create(UINode _Parent, string _ID, Rect _Rect, PlayerInfo _Player, AchievementGroup _Group, Achievement[] _Achievements, Action _Close)
    {
        UIAchievementGroup result = UITools.CreateObject<UIAchievementGroup>(_Parent, _ID);

        result.Create(_Rect, _Player, _Group, _Achievements, _Close);

        return result;
    }

    private void Create(Rect _Rect, PlayerInfo _Player, AchievementGroup _Group, Achievement[] _Achievements, Action _Close)
    {
        base.Create(_Rect);

        m_Player = _Player;
        m_Group = _Group;
        m_Close = _Close;
        // Looked up before the flag and the game button are built, because both read this info's
        // title, icon and ID.
        m_GameInfo = Account.instance.GetInfoByGameID(m_Group.GID);

        UIText.Create(this,"title",new Rect(0,0,RectInLCS.width,TITLE_HEIGHT),m_Group.Name.ToUpperInvariant(),UIRender.GetStyle("achievements_dialog_title"));

        // Kept in a field so UpdateBackgroundColor can retint it later; it is created before the
        // first tint call so the check there finds it.
        m_Background = UIImage.Create(this,"background",new Rect(12,76,RectInLCS.width - 24,196),UIRender.GetStyle("white_pattern"));

        UpdateBackgroundColor();

        UIImage.Create(this,"frame",new Rect(8,72,RectInLCS.width - 16,202),UIRender.GetStyle("menu_inner_frame"));

        bool otherGameContent = AchievementManager.instance.IsOtherGameContent(m_Group.GID);

        if (otherGameContent)
        {
            CreateGameFlag();
            CreateGameButton();
        }

        // The 252-wide button is centered, then moved 150 right when the game button exists; that
        // button moves 150 left, leaving a 48-unit gap between them, both 4 units above the bottom
        // edge.
        UIButton.Create(this,"button_close",new Rect((RectInLCS.width - 252f) * 0.5f + (otherGameContent ? 150 : 0),RectInLCS.height - 54f - 4,252f,54f),true,true,AppConfig.IS_HD,Language.Get("DIALOG_CHIPS_CLOSE").ToUpperInvariant(),null,ExtensionButtonType.ToStyle(UIContentButton.ButtonType.Positive),m_Close);

        Achievement curAchievement;
        Achievement maxAchievement;

        // Builds the icon row and reports two achievements through out parameters, which pick the
        // captions below.
        CreateAchievements(_Group,_Achievements,out curAchievement,out maxAchievement);

        Rect descriptionRect = new Rect(0,288,RectInLCS.width,72);

        // Account players get a reward line when maxAchievement is set, and the description box
        // moves down to make room: RectOffset top 30 turns y 288, height 72 into y 318, height 42.
        if (m_Player.IsAccount && maxAchievement != null)
        {
            UIText.Create(this,"reward",new Rect(0,278,RectInLCS.width,40),Language.Format("NOTIFICATION_QUEST_CHIPS_REWARD",maxAchievement.Description.RewardString).ToUpperInvariant(),UIRender.GetStyle("achievements_reward_text"));

            descriptionRect = new RectOffset(0,0,30,0).Remove(descriptionRect);
        }

        // A null maxAchievement shows the completed caption in the same slot with the same shift;
        // the two branches exclude each other, so the shift is applied at most once.
        if (maxAchievement == null)
        {
            UIText.Create(this,"reward",new Rect(0,278,RectInLCS.width,40),Language.Get("ACHIEVEMENTS_COMPLETED").ToUpperInvariant(),UIRender.GetStyle("achievements_reward_text"));

            descriptionRect = new RectOffset(0,0,30,0).Remove(descriptionRect);
        }

        UIText.Create(this,"description",descriptionRect,m_Group.Description,UIRender.GetStyle("achievements_description_text"));

        if (maxAchievement != null || curAchievement != null)
        {
            // Progress prefers maxAchievement and falls back to curAchievement, drawn right under
            // the description box.
            Achievement achievement = maxAchievement != null ? maxAchievement : curAchievement;

            UIText.Create(this,"progress",new Rect(0,descriptionRect.yMax,RectInLCS.width,36),Language.Format("DAILY_QUESTS_DIALOG_PROGRESS_SHORT",Utility.ToDisplayCurrencyString(achievement.Progress,false,false,true,false),Utility.ToDisplayCurrencyString(achievement.Description.RequiredProgress,false,false,true,false)),UIRender.GetStyle("achievements_progress_text"));
        }
    }

    private void UpdateBackgroundColor()
    {
        // Skips the tint while m_Background does not exist.
        if (ExtensionUINode.IsNotNULL(m_Background))
        {
            // The VIP suffix selects the red tone, otherwise purple.
            m_Background.Color = ExtensionUINode.HasVipSuffix(this) ? new Color32(97,23,30,255) : new Color32(70,34,99,255);
        }
    }

    /// <summary>
    /// Places icons left to right; _MaxAchievement ends as the last achieved entry in iteration
    /// order, and _CurAchievement as the unachieved entry that gets a progress bar.
    /// </summary>
    private void CreateAchievements(AchievementGroup _Group, Achievement[] _Achievements, out Achievement _MaxAchievement, out Achievement _CurAchievement)
    {
        _CurAchievement = null;
        _MaxAchievement = null;

        // Each icon is 100 wide with a 26 gap and the trailing gap dropped: 3 items give 3*126-26
        // = 352, centered horizontally.
        float containerWidth = m_Group.Items.Length * 126 - 26;

        UINode iconContainer = UINode.Create(this,"icon_container",new Rect((RectInLCS.width - containerWidth) * 0.5f,123,containerWidth,100));

        iconContainer.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        Achievement[] achievements = Achievement.GetAchievements(_Group,_Achievements);

        for (int i = 0; i < achievements.Length; i++)
        {
            Achievement achievement = achievements[i];

            // Skipped entries still use up their index, because icon x is 126 * i, so they leave
            // an empty gap in the row.
            if (achievement == null)
            {
                continue;
            }

            AchievementDescr descr = achievement.Description;

            if (achievement.Description == null)
            {
                continue;
            }

            UINode icon = UIAchievementIcon.Create(iconContainer,"icon",new Rect(126 * i,0,100,100),descr,null);

            // Unachieved icons get a dimming overlay sized by the shadow style's padding.
            if (!achievement.Achieved)
            {
                UIStyle shadowStyle = UIRender.GetStyle("achievement_disable_shadow");
                UIImage.Create(icon,"shadow",shadowStyle.AddPaddingToRect(icon.RectInLCS,UIStyleStateType.Normal),shadowStyle);

                // The bar goes on an unachieved rank 1, or on the rank right after the latest
                // achieved one seen so far: with ranks 1 and 2 achieved, rank 3 gets the bar and
                // rank 4 does not.
                if (descr.Rank == 1 || (_MaxAchievement != null && descr.Rank == _MaxAchievement.Description.Rank + 1))
                {
                    _CurAchievement = achievement;

                    // Progress over required, for example 30 of 120 gives 0.25 of the 82-wide bar.
                    UIProgressBar.Create(icon,"progress",new Rect(9,82,82,6),achievement.Progress / (float)descr.RequiredProgress,6);
                }
            }
            else
            {
                _MaxAchievement = achievement;
            }
        }
    }

    private void CreateGameFlag()
    {
        UIStyle flagStyle = UIRender.GetStyle("achievements_flag_game");

        // Starts 14 left of and 2 above the panel so the flag overhangs the edge; its height comes
        // from the style's sprite.
        Rect flagRect = new Rect(-14,-2,205,flagStyle.SpriteSize.height);

        UILabel.Create(this,"flag",flagRect,m_GameInfo.Title.ToUpperInvariant(),flagStyle);

        // A square icon fitted inside the flag's vertical padding, 14 in from the flag's left.
        UIWebImage.Create(this,"game_icon",new Rect(flagRect.x + 14,flagRect.y + flagStyle.Padding.top,flagRect.height - flagStyle.Padding.vertical,flagRect.height - flagStyle.Padding.vertical),AtlasManager.instance.PrefetchGameIcon(m_GameInfo.IconID));
    }

    private void CreateGameButton()
    {
        // Mirrors the close button at 150 left of center; clicking it opens the other game with
        // the achievements location.
        UIButton.Create(this,"button_game",new Rect((RectInLCS.width - 252f) * 0.5f - 150,RectInLCS.height - 54f - 4,252f,54f),true,true,AppConfig.IS_HD,Utility.StringFormat(Language.Get("PLAY_IN"),m_GameInfo.Title).ToUpperInvariant(),null,ExtensionButtonType.ToStyle(UIContentButton.ButtonType.Neutral),delegate { ExternalApp.Open(m_GameInfo.ID,ExternalApp.Location.ACHIEVEMENTS); });
    }

    public override void AttachAttribute(int _TypeID, UIAttribute _Attribute)
    {
        base.AttachAttribute(_TypeID, _Attribute);

        // A forced suffix can change the VIP state, so the tint is recomputed.
        if (_Attribute is UIAttributeForceSuffix)
        {
            UpdateBackgroundColor();
        }
    }
}
