/*
 * Holds serializable hint-helper settings: a named set of weighted include entries with ignore
 * names, plus global ignore records. GetMaxPriorites keeps every eligible entry tied at the
 * highest priority below a cap. Goal-type entries are eligible only while the session reports them
 * as goals.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public class TargetPriorityObject
{
    public string Name;
    public int TargetCount;
    public List<TargetPriorityData> IncludeDataList = new List<TargetPriorityData>();
    public List<string> IgnoreList = new List<string>();

    public void Sort()
    {
        // Orders entries by descending Priority.
        IncludeDataList.Sort((a, b) => { return b.Priority.CompareTo(a.Priority); });
    }

    private void Sort(ref List<TargetPriorityData> list)
    {
        list.Sort((a, b) => { return a.Priority.CompareTo(b.Priority); });
    }

    /// <summary>
    /// Works in one pass with no sorting needed, because a higher eligible priority clears the
    /// result. For priorities 3, 5, 5, 9 and lessThan 9 it returns both 5s. Empty or all-ineligible
    /// input gives an empty list.
    /// </summary>
    public List<TargetPriorityData> GetMaxPriorites(int lessThan)
    {
        List<TargetPriorityData> Result = new List<TargetPriorityData>();
        int MaxPriorityPrevious = int.MinValue;
        foreach (TargetPriorityData item in IncludeDataList)
        {
            bool isLevelTarget = item.IsTarget && SessionAssistant.main.IsItTarget(item.TargetType);
            if (item.Priority > MaxPriorityPrevious && item.Priority < lessThan)
            {
                if (!item.IsTarget || isLevelTarget)
                {
                    Result.Clear();
                    MaxPriorityPrevious = item.Priority;
                }
            }
            // Checked after the update above, so the entry that raised the maximum is also added.
            if (item.Priority == MaxPriorityPrevious)
            {
                if (!item.IsTarget || isLevelTarget)
                {
                    Result.Add(item);
                }
            }
        }
        return Result;
    }

    public static List<TargetPriorityTypes> SearchTypesWithParam = new List<TargetPriorityTypes>() { TargetPriorityTypes.Block, TargetPriorityTypes.Bonus, TargetPriorityTypes.RandomChip, TargetPriorityTypes.Trailer };
}

[Serializable]
public class TargetPriorityData
{
    public int Priority;
    public bool IsTarget;
    public TargetPriorityTypes PriorityType;
    public FieldTarget TargetType;
    public string TargetSubtype;
    public int Potential;
    public bool ContainTrailer;
}

[System.Serializable]
public class TargetGlobalIgnore
{
    public string ObjectName;
    public TargetIgnoreType IgnoreType;
    public List<string> ByWhomList = new List<string>();
}
