/*
 * Draws one row of the all-achievements list: for each filled slot of an AchievementsLine it
 * places a clickable icon with a caption beneath. Slots with ID 0, an unknown description or an
 * unknown group are skipped, but they keep their column because the cell width divides by the full
 * slot count. Clicking an icon opens the reward dialog for an account player's achieved, unclaimed
 * entry, and the group dialog otherwise.
 */
using UnityEngine;

public class UIAchievementGroupListItem : UIObjectsListItem
{
    private const float TEXT_HEIGHT = 64;

    private UIAllAchievements.AchievementsLine m_Line;
    private PlayerInfo m_Player;

    public static UIAchievementGroupListItem Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, UIAllAchievements.AchievementsLine _Line, Achievement[] _Achievements)
    {
        UIAchievementGroupListItem result = UITools.CreateObject<UIAchievementGroupListItem>(_Group,_ID);

        result.Create(_Rect,_Player,_Line,_Achievements);

        return result;
    }

    private string RewardText
    {
        get { return Language.Get("WITHDRAW_TICKETS").ToUpperInvariant(); }
    }

    private UIStyle RewardStyle
    {
        get { return UIRender.GetStyle("achievements_claim_text"); }
    }

    private UIStyle TitleEnabledStyle
    {
        get { return UIRender.GetStyle("achievements_name_text"); }
    }

    private UIStyle TitleDisabledStyle
    {
        get { return UIRender.GetStyle("achievements_name_text_disabled"); }
    }

   public void Create(Rect _Rect, PlayerInfo _Player, UIAllAchievements.AchievementsLine _Line, Achievement[] _Achievements)
    {
        base.Create(_Rect);

        OptimizeStrategy = UIOptimizeStrategy.Parallel;

        m_Player = _Player;
        m_Line = _Line;

        // i holds the slot count and index walks it; empty slots of a partly filled line carry ID
        // 0.
        for (int i = m_Line.Achievements.Length, index = 0; index < i; index++)
        {
            UIAllAchievements.AchievementInfo achievement = m_Line.Achievements[index];

            if (achievement.ID == 0)
            {
                continue;
            }

            AchievementDescr descr = AchievementManager.instance.GetAchievementDescr(achievement.ID);

            if (descr == null)
            {
                continue;
            }

            AchievementGroup group = AchievementManager.instance.GetAchievementGroup(descr.GroupID);

            if (group == null)
            {
                continue;
            }

            float iconCellWidth = RectInLCS.width / i;
            float iconCellHeight = RectInLCS.height;
            float iconSize = 128;
            Rect iconCellRect = new Rect(iconCellWidth * index,(RectInLCS.height - iconSize - TEXT_HEIGHT) * 0.5f,iconCellWidth,iconCellHeight);
            Rect iconRect = new Rect(iconCellRect.x + (iconCellRect.width - iconSize) * 0.5f,iconCellRect.y,iconSize,iconSize);
			
            // The delegate captures this iteration's achievement, descr and group, so each icon
            // opens its own dialog.
            UINode icon = UIAchievementIcon.Create(this,"icon",iconRect,descr,delegate {

                if (m_Player.IsAccount && achievement.Achieved && !achievement.Claimed)
                {
                    UIDialogAchievementReward.Instantiate(descr);
                }
                else
                {
                    UIDialogAchievementGroup.Instantiate(m_Player, group, _Achievements);
                }
            });

            if (!achievement.Achieved)
            {
                UIStyle shadowStyle = UIRender.GetStyle("achievement_disable_shadow");
                // IgnoreEvents lets clicks pass through the overlay to the icon underneath.
                UIImage.Create(icon,"shadow",shadowStyle.AddPaddingToRect(icon.RectInLCS,UIStyleStateType.Normal),shadowStyle).IgnoreEvents = true;
            }

            // Same test as the click handler: claimable entries show the claim text, and others
            // show the group name, styled by whether they are achieved.
            bool canClaim = m_Player.IsAccount && achievement.Achieved && !achievement.Claimed;
            UIText.Create(this,"claim_reward",new Rect(iconCellRect.x,iconRect.yMax,iconCellRect.width,TEXT_HEIGHT),canClaim ? RewardText : group.Name.ToUpperInvariant(),canClaim ? RewardStyle : achievement.Achieved ? TitleEnabledStyle : TitleDisabledStyle);
        }
    }
}
