/*
 * Header row naming one game: title and description are formatted from localized templates with
 * the game's title, and the title is upper-cased.
 */
using UnityEngine;

public class UIAchievementsGameInfoListItem : UIAchievementListItem
{
    private GameInfo m_GameInfo;

    public static UIAchievementsGameInfoListItem Create(UINode _Group, string _ID, Rect _Rect, GameInfo _GameInfo)
    {
        UIAchievementsGameInfoListItem result = UITools.CreateObject<UIAchievementsGameInfoListItem>(_Group,_ID);

        result.Create(_Rect,_GameInfo);

        return result;
    }

    protected override string Title
    {
        get { return Utility.StringFormat(Language.Get("ACHIEVEMENTS_ALL_TITLE"),m_GameInfo.Title).ToUpperInvariant(); }
    }

    protected override string Description
    {
        get { return Utility.StringFormat(Language.Get("ACHIEVEMENTS_ALL_DESCRIPTION"),m_GameInfo.Title); }
    }

    private void Create(Rect _Rect, GameInfo _GameInfo)
    {
        // Set before base Create, which reads Title and Description while it builds its texts.
        m_GameInfo = _GameInfo;

        base.Create(_Rect);
    }
}
