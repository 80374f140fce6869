/*
 * Builds achievement groups and achievements from XML elements. Group parsing reads the group's
 * ACHIEVEMENT children first and keeps the group only if at least one achievement came out of
 * them. Both ParseAll methods log and skip any element that throws, so one bad element leaves the
 * rest intact; null input gives an empty array.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

/// <summary>
/// Класс, описывающий группу достижений
/// </summary>
public class AchievementGroup
{
    public ulong ID;                        // Идентификатор группы
    public string Name;                     // Название группы
    public string Description;              // Описание группы
    public GameID GID;                      // Идентификатор игры
    public bool Visible;                    // Отображать группу на сайте
    public AchievementDescr[] Items;        // Список достижений

    /// <summary>
    /// Throws on a null element and returns null when no achievement in the group could be parsed.
    /// A missing GID becomes uint.MaxValue, and a missing VISIBLE counts as 1, meaning visible.
    /// </summary>
    public static AchievementGroup Parse(XElement _Group)
    {
        if (_Group == null)
            throw new Exception("Error in XML-response format: Group not found");

        ulong id = _Group.GetULongAttr("ID");
        // The group ID is passed down so each achievement records its group.
        var items = AchievementDescr.ParseAll(id, _Group.SelectElements("ACHIEVEMENT", null));

        if (items != null && items.Length > 0)
            return new AchievementGroup {
                ID = id,
                GID = (GameID)(uint)_Group.GetULongAttr("GID", uint.MaxValue),
                Name = _Group.GetStrAttr("NAME", string.Empty),
                Description = _Group.GetStrAttr("DESCRIPTION", string.Empty),
                Visible = _Group.GetIntAttr("VISIBLE", 1) == 1,
                Items = items,
            };
        return null;
    }

    public static AchievementGroup[] ParseAll(IEnumerable<XElement> _Groups)
    {
        List<AchievementGroup> result = new List<AchievementGroup>();
        if (_Groups != null)
            foreach (var group in _Groups)
                try {
                    AchievementGroup nf = Parse(group);
                    // Groups without achievements come back as null and are dropped here.
                    if (nf != null)
                        result.Add(nf);
                } catch (Exception e) {
                    Print.LogError("Error parsing achievement groups " + e.Message);
                }
        return result.ToArray();
    }
}

/// <summary>
/// Класс, описывающий достижение
/// </summary>
public class AchievementDescr
{
    public ulong ID;                        // Идентификатор достижения
    public ulong GroupID;                   // Идентификатор группы
    public string Icon;                     // Иконка достижения
    public string Name;                     // Название
    public string Description;              // Описание
    public int Rank;                        // Уровень (0, 1, 2, 3)
    public ulong RequiredProgress;          // Требуемый прогресс
    public double Reward;                   // Награда

    /// <summary>
    /// Cтрока, описывающая награду за достижение по уровню
    /// </summary>
    public string RewardString
    {
        // Reward formatted as a display currency string.
        get { return Utility.ToDisplayCurrencyString(Reward, true, false, false, true); }
    }

    /// <summary>
    /// Throws on a null element; missing optional attributes become empty strings or zero. ICONID
    /// fills Icon and DESIREDLEVEL fills RequiredProgress.
    /// </summary>
    public static AchievementDescr Parse(ulong _GroupID, XElement _Descriptor)
    {
        if (_Descriptor == null)
            throw new Exception("Error in XML-response format: Descriptor not found");

        return new AchievementDescr {
            GroupID = _GroupID,
            ID = _Descriptor.GetULongAttr("ID"),
            Icon = _Descriptor.GetStrAttr("ICONID", string.Empty),
            Name = _Descriptor.GetStrAttr("NAME", string.Empty),
            Description = _Descriptor.GetStrAttr("DESCRIPTION", string.Empty),
            Rank = _Descriptor.GetIntAttr("RANK", 0),
            Reward = _Descriptor.GetDoubleAttr("REWARD", 0d),
            RequiredProgress = _Descriptor.GetULongAttr("DESIREDLEVEL", 0ul),
        };
    }

    public static AchievementDescr[] ParseAll(ulong _GroupID, IEnumerable<XElement> _Descriptors)
    {
        List<AchievementDescr> result = new List<AchievementDescr>();
        if (_Descriptors != null) {
            foreach (var descriptor in _Descriptors)
                try {
                    // An achievement that throws is logged and left out, and the others in the
                    // group are still returned.
                    result.Add(Parse(_GroupID, descriptor));
                } catch (Exception e) {
                    Print.LogError("Error parsing achievement in group " + e.Message);
                }
        }
        return result.ToArray();
    }
}
