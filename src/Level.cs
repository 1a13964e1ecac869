/*
 * A level of a world: its stages' data (one LevelProfile a stage). The levels of the loaded world
 * register in Level.all by id when they wake.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Level : MonoBehaviour
{
    public static Dictionary<int, Level> all = new Dictionary<int, Level>();

    public List<LevelProfile> stages = new List<LevelProfile>();
    /// <summary>
    /// What passing the level gives on the map; null for none.
    /// </summary>
    public RewardPrefabInfo RewardPrefab;

    public LevelProfile FirstStageProfile
    {
        get
        {
            return stages[0];
        }
    }

    void Awake()
    {
        all[FirstStageProfile.level] = this;
    }

    /// <summary>
    /// Puts a building's reward on this level: passing the level gives it.
    /// </summary>
    public void SetRewardPrefab(string buildingName, GameObject prefab)
    {
        RewardPrefab = new RewardPrefabInfo { Name = buildingName, Prefab = prefab };
    }

    /// <summary>
    /// The id of a level: its number on the main road (path 0), or path * 1000 + number on a branch.
    /// </summary>
    public static int GetLevelId(int path, int levelNumber)
    {
        return path == 0 ? levelNumber : path * 1000 + levelNumber;
    }

    /// <summary>
    /// The current world's levels by path: key 0 the main road, key N the branch that starts at
    /// main level N.
    /// </summary>
    public static Dictionary<int, List<LevelProfile>> GetCurrentWorldLevels()
    {
        int world = ProfileAssistant.main.local_profile.CurrentMap;
        return all.Values.Select(x => x.FirstStageProfile).Where(x => x.world == world)
            .GroupBy(x => x.path).ToDictionary(x => x.Key, x => x.OrderBy(p => p.levelNumber).ToList());
    }

    /// <summary>
    /// The level being played is limited by the mode the player chose: nothing in relax mode,
    /// else moves or time.
    /// </summary>
    public static void DefineRealLimitation()
    {
        if (ProfileAssistant.main.local_profile.RelaxMode)
            LevelProfile.main.realLimitation = Limitation.None;
        else
            LevelProfile.main.realLimitation = GameVariant.main.DominantGameplayMode == GameplayMode.Time ? Limitation.Time : Limitation.Moves;
    }

    /// <summary>
    /// Makes the next unplayed stage of the level LevelProfile.main and, with showPopup, opens the
    /// level's popup; false when the level is not loaded.
    /// </summary>
    public static bool LoadLevel(int level, bool showPopup = true)
    {
        Level loaded;
        if (!all.TryGetValue(level, out loaded))
        {
            Debug.LogError("No level " + level);
            return false;
        }
        int stage = Mathf.Min(ProfileAssistant.main.local_profile.levels[level].Stage, loaded.stages.Count - 1);
        LevelProfile.main = loaded.stages[stage].GetClone();
        DefineRealLimitation();
        DebugHelper.LogFormat(DebugName.LevelMap, "Load level {0}, stage {1}", level, LevelProfile.main.stageNumber);
        if (showPopup)
            UIAssistant.main.ShowPage("LevelSelectedPopUp", false, true);
        return true;
    }

    /// <summary>
    /// Puts a booster on this level as its reward: the session gives quantity of it, with its icon,
    /// on the level's first win (the level's record at stage 0).
    /// </summary>
    public void SetRewardBoosterPrefab(string boosterId, Sprite icon, int stage, int quantity)
    {
        SessionAssistant.main.BoosterRewards[FirstStageProfile.level] = new RewardBoosterPrefabInfo { BoosterID = boosterId, IconSprite = icon, Quantity = quantity };
    }
}
