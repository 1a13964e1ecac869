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
    /// <summary>
    /// What the session has collected on the field and not given to the profile yet: coins (seed)
    /// and resources (wood, mana, gem).
    /// </summary>
    public InventoryContainer buildingInventory = new InventoryContainer();
    /// <summary>
    /// The reward the won level carried on the map (a building's item); null for none.
    /// </summary>
    public RewardPrefabInfo collectedReward;
    /// <summary>
    /// The booster the won level gave; null for none.
    /// </summary>
    public RewardBoosterPrefabInfo collectedBoosterReward;
    /// <summary>
    /// What each level's field holds for the session to collect, by level id. The field is not
    /// built: the cheat win collects it.
    /// </summary>
    public Dictionary<int, InventoryContainer> FieldItems = new Dictionary<int, InventoryContainer>();
    /// <summary>
    /// The booster a level gives when it is first won, by level id.
    /// </summary>
    public Dictionary<int, RewardBoosterPrefabInfo> BoosterRewards = new Dictionary<int, RewardBoosterPrefabInfo>();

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
        InventoryContainer fieldItems;
        if (FieldItems.TryGetValue(LevelProfile.main.level, out fieldItems))
            foreach (KeyValuePair<string, int> item in fieldItems.inventory)
                buildingInventory[item.Key] += item.Value;
        Win();
    }

    /// <summary>
    /// Saves the stage won and, when the level was the current one of its path and the next one
    /// is open, makes the next one current. The session takes the reward the level carried on the
    /// map, and on a first win the booster it gives (into the profile); the map then shows them:
    /// the reward window, and the booster's after the reward has flown.
    /// </summary>
    void Win()
    {
        LevelProfile level = LevelProfile.main;
        UserProfile profile = ProfileAssistant.main.local_profile;
        LevelInfo info = profile.levels[level.level];
        bool firstWin = info.Stage == 0;
        Level wonLevel;
        collectedReward = null;
        if (Level.all.TryGetValue(level.level, out wonLevel))
        {
            collectedReward = wonLevel.RewardPrefab;
            wonLevel.RewardPrefab = null;
        }
        RewardBoosterPrefabInfo booster;
        collectedBoosterReward = firstWin && BoosterRewards.TryGetValue(level.level, out booster) ? booster : null;
        if (collectedBoosterReward != null)
            profile[collectedBoosterReward.BoosterID] += collectedBoosterReward.Quantity;
        info.Stage = Mathf.Max(info.Stage, level.stageNumber);
        if (profile.CurrentLevelIndexer[level.path] == level.levelNumber && level.levelNumber < profile.LastOpenLevelIndexer[level.path])
            profile.CurrentLevelIndexer[level.path] = level.levelNumber + 1;
        ProfileAssistant.main.SaveUserInventory();
        DebugHelper.LogFormat(DebugName.SessionAssistant, "Level {0} won, stage {1}", level.level, info.Stage);

        MapEventAssistant.main.AddEvent(MapEventNames.RewardLevelCommonWindow, ShowRewardWindow, autoLaunch: false);
        if (collectedBoosterReward != null)
            MapEventAssistant.main.AddEvent(MapEventNames.RewardLevelBoosterWindow, ShowBoosterWindow, 5, autoLaunch: false);
        // The field is not built, so the map never left: the events start as on the map's return.
        if (LevelMap.main && LevelMap.main.isActiveAndEnabled && MapEventAssistant.main.CurrentEvent == MapEventNames.None)
            MapEventAssistant.main.NextEvent();
    }

    void ShowRewardWindow()
    {
        string page = GameVariant.main.AlchemistWinAward ? "AlchemistWinAward" : "WinAward";
        UIAssistant.main.ShowPage(page);
        UIAssistant.main.GetCPanelByName(page).GetComponent<WinAwardPopup>().UpdateContent();
    }

    void ShowBoosterWindow()
    {
        UIAssistant.main.ShowPage("WinAwardBooster");
        UIAssistant.main.GetCPanelByName("WinAwardBooster").GetComponent<WinAwardBoosterPopup>().UpdateContent();
    }

    /// <summary>
    /// Gives what the session collected to the profile; the session starts collecting anew.
    /// </summary>
    public void GiveCollectedItems()
    {
        foreach (KeyValuePair<string, int> item in buildingInventory.inventory)
            ProfileAssistant.main.local_profile[item.Key] += item.Value;
        buildingInventory = new InventoryContainer();
        ProfileAssistant.main.SaveUserInventory();
        ItemCounter.RefreshAll();
    }
}
