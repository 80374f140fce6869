/*
 * Shows the achievement groups of one game as a list: a header row, then rows of up to four
 * groups. Create builds hidden content and loader nodes inside an inner frame, seeds the list with
 * only the game ID and requests the player's achievements; the loader shows until the request
 * returns. On success m_AchievementGroups is rebuilt from the manager's groups and the list
 * re-queries. FindAchievements hands back the whole collection, and CreateAchievement turns each
 * entry into a header or a row item. While the view is enabled, manager update events rerun the
 * request for account players.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIAllAchievements : UINode
{
    /// <summary>
    /// One slot's snapshot; a default value has ID 0, which the row item treats as an empty slot.
    /// </summary>
    public struct AchievementInfo
    {
        public ulong ID;
        public bool Claimed;
        public bool Achieved;
    }

    public struct AchievementsLine
    {
        public AchievementInfo[] Achievements;

        /// <summary>
        /// Seeds with the length and folds in each slot as hash*17 + slot hash, so lines with equal
        /// content hash equally.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = Achievements.Length;

            for (int i = 0; i < Achievements.Length; i++)
            {
                hash = hash * 17 + Achievements[i].GetHashCode();
            }

            return hash;
        }

        /// <summary>
        /// Compares slot by slot with the struct's default equality, so lines match only when every
        /// ID, Claimed and Achieved value matches in order.
        /// </summary>
        public override bool Equals(object obj)
        {
            AchievementsLine other = (AchievementsLine)obj;

            if (other.Achievements.Length != Achievements.Length)
            {
                return false;
            }

            for (int i = 0; i < other.Achievements.Length; i++)
            {
                if (!other.Achievements[i].Equals(Achievements[i]))
                {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Slots per row; the last row is padded with empty slots.
    /// </summary>
    private const int ROW_COUNT = 4;

    private PlayerInfo m_Player;
    private GameID m_GameID;

    private UINode m_Content;
    private UINode m_Loader;
    private UIObjectsList m_ObjectList;

    private Achievement[] m_Achievements;
    /// <summary>
    /// A mixed list: the GameID header first, then AchievementsLine entries, which
    /// CreateAchievement tells apart by type.
    /// </summary>
    private List<object> m_AchievementGroups = new List<object>();

    public static UIAllAchievements Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, GameID _GameID)
    {
        UIAllAchievements result = UITools.CreateObject<UIAllAchievements>(_Group, _ID);

        result.Create(_Rect, _Player, _GameID);

        return result;
    }

    protected override void DoEnable()
    {
        base.DoEnable();

        // Subscribed only while enabled and removed in DoDisable, so a disabled view does not
        // refetch.
        AchievementManager.instance.OnAchievementsUpdate += OnAchievementsUpdate;
    }

    protected override void DoDisable()
    {
        base.DoDisable();

        AchievementManager.instance.OnAchievementsUpdate -= OnAchievementsUpdate;
    }

    private void Create(Rect _Rect, PlayerInfo _Player, GameID _GameID)
    {
        base.Create(_Rect);

        m_Player = _Player;
        m_GameID = _GameID;

        // Everything is built inside the callback, which receives the frame's inner rect.
        UIUtils.CreateInnerFrame(this, RectInLCS, delegate(Rect _FrameRect) {
            m_Content = Create(this, "content", _FrameRect);
            m_Loader = UILoader.Create(this, "loader", _FrameRect);
            // Both start hidden; UpdateAchievements shows the loader right away.
            m_Content.gameObject.SetActive(false);
            m_Loader.gameObject.SetActive(false);

            m_AchievementGroups.Clear();
            m_AchievementGroups.Add(_GameID);

            m_ObjectList = UIObjectsList.Create(m_Content, "list", m_Content.RectInLCS, FindAchievements, CreateAchievement);
            m_ObjectList.EnableAttribute(UIAttributeClipping.ID, true);
            // This first query lists only the header, until the achievements arrive.
            m_ObjectList.SearchAgainUsingLastQuery();

            UpdateAchievements();
        });
    }

    private void FindAchievements(string _Query, int _QueryID, bool _Reset, UIObjectsList.ResponseDelegate _Response)
    {
        // The list can call back after this node is gone; in that case no response is sent.
        if (ExtensionUINode.IsNULL(this))
        {
            return;
        }

        // The query text is ignored, so every query returns the full collection.
        ArrayList achievements = new ArrayList();

        achievements.AddRange(m_AchievementGroups.ToArray());

        if (_Response != null)
        {
            _Response(achievements, _QueryID, _Reset);
        }
    }

    private UIObjectsListItem CreateAchievement(UINode _Group, string _Background, object _Item, int _Index)
    {
        if (_Item is GameID)
        {
            GameID gameID = (GameID)_Item;

            Rect itemRect = new Rect(0,0,m_ObjectList.RectInLCS.width,110);

            // GameID.INVALID gets the generic header, and any other ID a header naming that game.
            if (gameID != GameID.INVALID)
            {
                return UIAchievementsGameInfoListItem.Create(_Group,"game_info",itemRect,Account.instance.GetInfoByGameID((GameID)_Item));
            }
                
            return UIAchievementsCommonListItem.Create(_Group, "game_Info", itemRect);
        }

        if (_Item is AchievementsLine)
        {
            // Each row is 204 high and receives the whole achievements array for the group dialog.
            return UIAchievementGroupListItem.Create(_Group,"achievement",new Rect(0,0,m_ObjectList.RectInLCS.width,204),m_Player,(AchievementsLine)_Item,m_Achievements);
        }

        return null;
    }

    private void UpdateAchievements()
    {
        // Content is hidden while loading, so the loader is not shown over an old list.
        m_Content.gameObject.SetActive(false);
        m_Loader.gameObject.SetActive(true);

        AchievementManager.RequestAchievements(m_Player.ID, (Achievement[] _Achievements) => {

            // The response can arrive after this view is destroyed.
            if (ExtensionUINode.IsNULL(this))
            {
                return;
            }

            m_Achievements = _Achievements;

            CreateAchievements();

            if (ExtensionUINode.IsNotNULL(m_Content))
            {
                m_Content.gameObject.SetActive(true);
            }

            if (ExtensionUINode.IsNotNULL(m_Loader))
            {
                m_Loader.gameObject.SetActive(false);
            }

            if (ExtensionUINode.IsNotNULL(m_ObjectList))
            {
                // Re-queries so the list picks up the rebuilt collection.
                m_ObjectList.SearchAgainUsingLastQuery();
            }
        
        }, (string _Message) => {

            // On failure the loader hides but the content stays hidden, which leaves an empty
            // frame.
            Print.LogError(string.Format("Update achievements failed. Message: '{0}'", _Message));

            if (ExtensionUINode.IsNotNULL(m_Loader))
            {
                m_Loader.gameObject.SetActive(false);
            }
        });
    }

    private void CreateAchievements()
    {
        // The header is re-added first; if the manager has no groups, only the header remains.
        m_AchievementGroups.Clear();
        m_AchievementGroups.Add(m_GameID);

        IEnumerable<AchievementGroup> groups = AchievementManager.instance.Groups;

        if (groups == null)
        {
            return;
        }

        int itemIndex = 0;

        List<AchievementsLine> lines = new List<AchievementsLine>();

        foreach (AchievementGroup group in groups)
        {
            if (group.GID != m_GameID)
            {
                continue;
            }

            Achievement achievement = null;

            // Accounts first pick the lowest-rank achieved but unclaimed entry, so that a
            // claimable reward is shown; failing that, the highest achieved entry, and failing
            // that, the group's first item.
            if (m_Player.IsAccount)
            {
                achievement = GetMinRankAchievement(group.ID,m_Achievements);
            }

            if (achievement == null)
            {
                achievement = GetMaxRankAchievement(group.ID,m_Achievements);
            }

            if (achievement == null)
            {
                achievement = Achievement.GetAchievement(group.Items[0].ID,m_Achievements);
            }

            // Groups that are not visible appear only once their chosen achievement is achieved.
            if (!group.Visible && (achievement == null || !achievement.Achieved))
            {
                continue;
            }

            if (achievement != null)
            {
                // start new line every ROW_COUNT achievement groups
                if (lines.Count == 0 || itemIndex >= lines[lines.Count - 1].Achievements.Length)
                {
                    itemIndex = 0;
                    lines.Add(new AchievementsLine() { Achievements = new AchievementInfo[ROW_COUNT] });
                }

                lines[lines.Count - 1].Achievements[itemIndex++] = new AchievementInfo() {ID = achievement.ID, Claimed = achievement.Claimed, Achieved = achievement.Achieved};
            }
        }

        foreach (AchievementsLine line in lines)
        {
            m_AchievementGroups.Add(line);
        }
    }

    private void OnAchievementsUpdate()
    {
        // Non-account players never refetch on updates.
        if (ExtensionUINode.IsNULL(this) || !m_Player.IsAccount)
        {
            return;
        }
            
        UpdateAchievements();
    }

    /// <summary>
    /// Returns null when no entry of the group is achieved and unclaimed; on equal ranks the first
    /// one found is kept.
    /// </summary>
    private Achievement GetMinRankAchievement(ulong _GroupID, Achievement[] _Achievements)
    {
        Achievement minRankAchievement = null;

        foreach (Achievement achievement in _Achievements)
        {
            AchievementDescr descr = achievement.Description;

            if (descr == null)
            {
                continue;
            }

            if (descr.GroupID != _GroupID || !achievement.Achieved || achievement.Claimed)
            {
                continue;
            }

            if (minRankAchievement == null || descr.Rank < minRankAchievement.Description.Rank)
            {
                minRankAchievement = achievement;
            }
        }

        return minRankAchievement;
    }

    /// <summary>
    /// Same scan without the Claimed filter, keeping the highest rank.
    /// </summary>
    private Achievement GetMaxRankAchievement(ulong _GroupID, Achievement[] _Achievements)
    {
        Achievement maxRankAchievement = null;

        foreach (Achievement achievement in _Achievements)
        {
            AchievementDescr descr = achievement.Description;

            if (descr == null)
            {
                continue;
            }

            if (descr.GroupID != _GroupID || !achievement.Achieved)
            {
                continue;
            }

            if (maxRankAchievement == null || descr.Rank > maxRankAchievement.Description.Rank)
            {
                maxRankAchievement = achievement;
            }
        }

        return maxRankAchievement;
    }
}
