/*
 * The session of the level being played (LevelProfile.main).
 */
using System.Collections.Generic;
using UnityEngine;

public class SessionAssistant : MonoBehaviour
{
    public static SessionAssistant main;

    /// <summary>
    /// The root of the game's UI.
    /// </summary>
    public GameObject BaseUI;
    /// <summary>
    /// The camera that shows the field.
    /// </summary>
    public Camera FieldCamera;
    /// <summary>
    /// The map objects whose change the level just played has caused; they wait to be shown on the
    /// map before they change again.
    /// </summary>
    public List<string> ObjectsToCheck = new List<string>();
    /// <summary>
    /// The score of the level being played.
    /// </summary>
    public int score;

    void Awake()
    {
        main = this;
    }

    /// <summary>
    /// Forgets the level being played.
    /// </summary>
    public static void Reset()
    {
        LevelProfile.main = null;
    }

    /// <summary>
    /// Forgets what the last level left for the map to show.
    /// </summary>
    public void ResetTempGameParams()
    {
        ObjectsToCheck.Clear();
    }

    /// <summary>
    /// The cheat: the level being played is won at once.
    /// </summary>
    public void YouWinHack()
    {
        Win();
    }

    /// <summary>
    /// Saves the stage won and, when the level was the current one of its path and the next one
    /// is open, makes the next one current.
    /// </summary>
    void Win()
    {
        LevelProfile level = LevelProfile.main;
        UserProfile profile = ProfileAssistant.main.local_profile;
        LevelInfo info = profile.levels[level.level];
        info.Stage = Mathf.Max(info.Stage, level.stageNumber);
        if (profile.CurrentLevelIndexer[level.path] == level.levelNumber && level.levelNumber < profile.LastOpenLevelIndexer[level.path])
            profile.CurrentLevelIndexer[level.path] = level.levelNumber + 1;
        ProfileAssistant.main.SaveUserInventory();
        DebugHelper.LogFormat(DebugName.SessionAssistant, "Level {0} won, stage {1}", level.level, info.Stage);
    }
}
