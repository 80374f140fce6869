/*
 * Holds one player's state for an achievement, plus static helpers that parse, look up and rank
 * arrays of these entries. ParseAll builds the arrays from XML. GetAchievement and GetAchievements
 * pick entries by ID. GetTopAchievements keeps one entry per group of a game, choosing between
 * entries through GetBestAchievement and IsTopThan. Description and the group lookups both read
 * from AchievementManager.instance.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;

public class Achievement
{
    public ulong ID;
    public bool Achieved;
    public bool Claimed;
    public ulong Progress;
    
    public Achievement()
    {
    }
    
    public Achievement(ulong _ID, bool _Achieved, bool _Claimed)
    {
        ID = _ID;
        Achieved = _Achieved;
        Claimed = _Claimed;
    }
    
    /// <summary>
    /// Throws on a null node. ID is read with no default, LEVEL becomes Progress, and ACHIEVED
    /// counts only when it equals 1.
    /// </summary>
    public Achievement(XElement _Achievement)
    {
        if (_Achievement == null)
        {
            throw new System.Exception("Error in XML-response format: Achievement not found");
        }

        ID = _Achievement.GetULongAttr("ID");
        Progress = _Achievement.GetULongAttr("LEVEL", 0);
        Achieved = _Achievement.GetIntAttr("ACHIEVED", 0) == 1;
        Claimed = _Achievement.GetBoolAttr("CLAIMED", false);
    }

    
    public AchievementDescr Description
    {
        get
        {
            return AchievementManager.instance.GetAchievementDescr(ID);
        }
    }

    /// <summary>
    /// A node whose parse throws is logged and dropped, so the result can be shorter than the
    /// input.
    /// </summary>
    public static Achievement[] ParseAll(IEnumerable <XElement> _Achives)
    {
        if (_Achives == null || !_Achives.Any())
        {
            return new Achievement[0];
        }
        
        var list = new List<Achievement>();
        foreach (var node in _Achives)
        {
            try
            {
                list.Add(new Achievement(node));
            }
            catch (Exception e)
            {
                Print.LogError("Error parsing player achievement " + e.Message);
            }
        }
        
        return list.ToArray();
    }
    
    /// <summary>
    /// Linear search by ID. With no match it returns a new entry that is not achieved and not
    /// claimed, rather than null.
    /// </summary>
    public static Achievement GetAchievement(ulong _AchievementID, Achievement[] _Achievements)
    {
        foreach (var achievement in _Achievements)
        {
            if (achievement.ID == _AchievementID)
            {
                return achievement;
            }
        }
        return new Achievement(_AchievementID, false, false);
    }

    public static Achievement[] GetAchievements(AchievementGroup _Group, Achievement[] _Achievements)
    {
        var list = new List<Achievement>();

        foreach (var achievement in _Group.Items)
        {
            if (achievement == null)
            {
                continue;
            }

            Achievement plAchievement = GetAchievement(achievement.ID, _Achievements);

            if (plAchievement == null)
            {
                continue;
            }

            list.Add(plAchievement);
        }

        return list.ToArray();
    }

    /// <summary>
    /// Skips entries that have no descriptor or no group, and entries whose group belongs to
    /// another game. The player's IsAccount flag is passed as the _Unclaimed switch.
    /// </summary>
    public static Achievement[] GetTopAchievements(PlayerInfo _Player, GameID _GameID, Achievement[] _Achievements)
    {
        Dictionary<ulong, Achievement> groupAchDict = new Dictionary<ulong, Achievement>();
        
        foreach (Achievement ach in _Achievements)
        {
            if (ach == null || ach.Description == null)
            {
                continue;
            }

            AchievementGroup group = AchievementManager.instance.GetAchievementGroup(ach.Description.GroupID);
            if (group == null || group.GID != _GameID)
            {
                continue;
            }

            if (groupAchDict.ContainsKey(group.ID))
            {
                groupAchDict[group.ID] = GetBestAchievement(ach, groupAchDict[group.ID], _Player.IsAccount);
            }
            else
            {
                groupAchDict[group.ID] = ach;
            }
        }
        return groupAchDict.Values.ToArray();
    }

    /// <summary>
    /// Ties go to _B, because IsTopThan returns false for equal ranks. In GetTopAchievements, _B is
    /// the entry stored first, so it is kept.
    /// </summary>
    public static Achievement GetBestAchievement(Achievement _A, Achievement _B, bool _Unclaimed)
    {
        return _A.IsTopThan(_B, _Unclaimed) ? _A : _B;
    }

    /// <summary>
    /// Achieved beats not achieved. With _Unclaimed set, unclaimed beats claimed, and two unclaimed
    /// entries prefer the lower rank. Otherwise the higher rank wins. Example: two entries both
    /// achieved and claimed, with ranks 3 and 5, give the rank 5 entry.
    /// </summary>
    public bool IsTopThan(Achievement _Achievement, bool _Unclaimed)
    {
        if (_Achievement == null)
        {
            return true;
        }

        //from not achieved to achieved
        if (Achieved ^ _Achievement.Achieved)
        {
            return Achieved && !_Achievement.Achieved;
        }

        //from unclaimed to claimed
        if (_Unclaimed && Claimed ^ _Achievement.Claimed)
        {
            return !Claimed && _Achievement.Claimed;
        }

        //same status, compare by rank
        if (_Unclaimed && !Claimed && !_Achievement.Claimed)
        {
            return Description.Rank < _Achievement.Description.Rank;
        }
        else
        {
            return Description.Rank > _Achievement.Description.Rank;
        }
    }
    
}
