/*
 * What a building is to one of the game's systems (ForWhom_Id, e.g. a collection): its key there
 * and its kind.
 */
using System;

[Serializable]
public class BuildingAttributes
{
    public string ForWhom_Id;
    public string buildKey;
    public BuildingType buildType;

    public BuildingAttributes(string forWhomId, string buildKey, BuildingType buildType)
    {
        ForWhom_Id = forWhomId;
        this.buildKey = buildKey;
        this.buildType = buildType;
    }
}
