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
    /// <summary>
    /// The tutorial the loading page names while this level loads.
    /// </summary>
    public string loadingTutorialName;

    [NonSerialized]
    public Limitation realLimitation;
    /// <summary>
    /// The altar the level was started from, when LevelType is Altar.
    /// </summary>
    [NonSerialized]
    public string AltarBuildingName;

    [NonSerialized]
    public Vector3 LevelButtonPosition;
    [NonSerialized]
    public LevelMapType LevelType;

    public LevelProfile GetClone()
    {
        return (LevelProfile)MemberwiseClone();
    }
}
