/*
 * Shows itself only if the level's trailer group contains ResourceName.
 */
using UnityEngine;

public class TrailerResourceMask : ResourceMaskBase
{
    public string ResourceName;

    public override bool Refresh()
    {
        TrailerGroupItemInfo group = TrailerGroupsAssistant.main.GetGroupForLevelProfile(LevelProfile.main);
        // A level with no trailer group counts as not containing it.
        bool isContains = group != null && group.Exists(ResourceName);
        gameObject.SetActive(isContains);
        return isContains;
    }
}
