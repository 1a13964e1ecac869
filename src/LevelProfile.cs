/*
 * The data of one stage of a level. LevelProfile.main is the stage being played.
 */
using System;
using System.Collections.Generic;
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

    /// <summary>
    /// The field: its size, and its slots as rows from the top, a character a slot ('.' none,
    /// '0' a random chip, '1' to '6' a chip of that colour id). With no rows every slot is there
    /// with a random chip. The top slot of each column generates new chips.
    /// </summary>
    public int width = 6;
    public int height = 6;
    public string[] layout = new string[0];
    /// <summary>
    /// The limits: moves, or seconds.
    /// </summary>
    public int moveCount = 20;
    public int duration = 60;
    /// <summary>
    /// The colours of the level's chips and their shares.
    /// </summary>
    public List<ContentColorItem> colorItems = new List<ContentColorItem>();
    /// <summary>
    /// The special objects the generators make now and then.
    /// </summary>
    public List<FieldObjectPortionInfo> objectsPortions = new List<FieldObjectPortionInfo>();
    /// <summary>
    /// The goals, and for the colour goal how many chips of each colour (by chip id).
    /// </summary>
    public List<FieldTarget> targets = new List<FieldTarget>();
    public int[] targetColorCount = new int[0];
    public int targetSugarDropsCount;
    public int targetSugarMaxOnField;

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

    /// <summary>
    /// The field's objects (blocks, branches, generators ...: a prefab by name, its slot and level)
    /// and its teleports (an entry slot and its exits).
    /// </summary>
    public List<SlotObjectInfo> objects = new List<SlotObjectInfo>();
    public List<TeleportInfo> teleports = new List<TeleportInfo>();

    [Serializable]
    public class SlotObjectInfo
    {
        public string type;
        public int x;
        public int y;
        public int level = 1;
    }

    [Serializable]
    public class TeleportInfo
    {
        public int x;
        public int y;
        public List<int2> targets = new List<int2>();
    }

    /// <summary>
    /// The special chips the field starts with, each "x y kind" (kind: a prefab name such as
    /// Paint, Plasma, Ladybird, ReduceLimitChip, TimeBomb, SugarChip).
    /// </summary>
    public string[] powerups = new string[0];

    /// <summary>
    /// The field's dressing: the background (by ItemID in BackgroundPrefabs), the character icon
    /// (an item), the quest's sugar chip; and the trailer group whose items the field's objects
    /// carry.
    /// </summary>
    public string backgroundName;
    public string CharacterIcon;
    public string questName;
    public string SubChipGroupName;

    /// <summary>
    /// The share of the slots that carry a trailer, in percent: none on a level without a trailer group.
    /// </summary>
    public int GetTrailersPercentOnField()
    {
        return string.IsNullOrEmpty(SubChipGroupName) || !TrailerGroupsAssistant.Exists ? 0 : TrailerGroupsAssistant.main.percentOnField;
    }

    /// <summary>
    /// The level's tutorial: the cut-scene's actions, played at the session's start.
    /// </summary>
    public List<ScenarioAction> scenario = new List<ScenarioAction>();

    /// <summary>
    /// The jam the field starts with, each "x y type" (type: "Jam A", the player's, or "Jam B").
    /// </summary>
    public string[] jams = new string[0];
    /// <summary>
    /// The score the score goal asks for.
    /// </summary>
    public int targetScore;
}
