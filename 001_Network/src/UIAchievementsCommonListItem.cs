/*
 * Header row for achievements not tied to one game; it only supplies localized title and
 * description texts to the base row layout.
 */
using UnityEngine;

public class UIAchievementsCommonListItem : UIAchievementListItem
{
    public static UIAchievementsCommonListItem Create(UINode _Group, string _ID, Rect _Rect)
    {
        UIAchievementsCommonListItem result = UITools.CreateObject<UIAchievementsCommonListItem>(_Group,_ID);

        result.Create(_Rect);

        return result;
    }

    protected override string Title
    {
        get { return Language.Get("ACHIEVEMENTS_COMMON_TITLE"); }
    }

    protected override string Description
    {
        get { return Language.Get("ACHIEVEMENTS_COMMON_DESCRIPTION"); }
    }
}
