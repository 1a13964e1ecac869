/*
 * Keeps the configured trailer item groups and picks one for a level, first by the group name on
 * the level profile, then by matching the level against each group's LevelsRange text. Awake
 * publishes the instance through the static main, and Exists checks that instance together with a
 * non-empty list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TrailerGroupsAssistant : MonoBehaviour
{
    public static TrailerGroupsAssistant main;

    public List<TrailerGroupItemInfo> TrailerGroupInfoList;

    public int percentOnField = 50;

    void Awake()
    {
        main = this;
    }

    public void InitGroups()
    {
        if (TrailerGroupInfoList == null)
        {
            TrailerGroupInfoList = new List<TrailerGroupItemInfo>();
        }
    }

    /// <summary>
    /// Returns the first group in list order whose range matches; otherwise it logs an error and
    /// returns null.
    /// </summary>
    public TrailerGroupItemInfo GetSubChipGroupByLevel(int path, int levelNumber)
    {
        foreach (var group in TrailerGroupInfoList)
        {
            if (!string.IsNullOrEmpty(group.LevelsRange) && HasLevel(path, levelNumber, group.LevelsRange))
            {
                return group;
            }
        }

        Debug.LogErrorFormat("Нет группы подфишек для уровня в настройках бери панели for path {0} levelID {1}", path, levelNumber);

        return null;
    }

    public TrailerGroupItemInfo GetGroupByName(string inputName)
    {
        return TrailerGroupInfoList.Find(x => x.Name == inputName);
    }

    public static bool Exists
    {
        get
        {
            return main != null && main.TrailerGroupInfoList != null && main.TrailerGroupInfoList.Count != 0;
        }
    }

    /// <summary>
    /// An exact name match wins; the range search runs only when no group has that name, and it may
    /// still return null.
    /// </summary>
    public TrailerGroupItemInfo GetGroupForLevelProfile(LevelProfile levelProfile)
    {
        TrailerGroupItemInfo group = GetGroupByName(levelProfile.SubChipGroupName);
        if (group == null)
        {
            group = GetSubChipGroupByLevel(levelProfile.path, levelProfile.levelNumber);
        }

        return group;
    }

    /// <summary>
    /// Commas separate entries, '-' separates the two bounds, and '.' splits a bound into path and
    /// level, with path 0 when there is no dot. A level matches when it equals a bound or lies
    /// strictly between both bounds, using the path of the bound just read. For "1.5-1.10", path 1
    /// and level 7 match at the second bound, since 5 &lt; 7 &lt; 10. Empty or non-numeric parts
    /// make int.Parse throw a FormatException.
    /// </summary>
    bool HasLevel(int path, int levelNumber, string levelsRange)
    {
        levelsRange.Replace(" ", string.Empty);

        string[] levelsInfo = levelsRange.Split(',');

        foreach (string levelInfo in levelsInfo)
        {

            string[] range = levelInfo.Split('-');

            int levelMin = 0, levelMax = 0;
            int counter = 0;
            foreach (string bound in range)
            {
                string[] pathAndLevel = bound.Split('.');
                int levelPath = 0;
                int levelID = 0;

                if (pathAndLevel.Length == 2)
                {
                    levelPath = int.Parse(pathAndLevel[0]);
                    levelID = int.Parse(pathAndLevel[1]);
                }
                else
                if (pathAndLevel.Length == 1)
                {
                    levelPath = 0;
                    levelID = int.Parse(pathAndLevel[0]);
                }
                
                if (counter == 0)
                {
                    levelMin = levelID;
                }
                else
                {
                    levelMax = levelID;
                }
                bool isInRange = (levelNumber == levelID || (levelNumber > levelMin && levelNumber < levelMax));

                if (path == levelPath && isInRange)
                {
                    return true;
                }

                if (range.Length == 1)
                {
                    continue;
                }

                counter++;
            }
        }
        return false;
    }
}
