/*
 * The data of one stage of a level. LevelProfile.main is the stage being played.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelProfile
{
    public static LevelProfile main;

    /// <summary>
    /// The level's id (Level.GetLevelId of its path and number).
    /// </summary>
    public int level;
    public int world;
    public int path;
    public int levelNumber;
    public int stageNumber;

    [NonSerialized]
    public Vector3 LevelButtonPosition;
    [NonSerialized]
    public LevelMapType LevelType;

    public LevelProfile GetClone()
    {
        return (LevelProfile)MemberwiseClone();
    }
}
