/*
 * The game's analytics: counts what the player spends in each world, and collects the statistics
 * of each level played, which it merges into the counts kept for that level and posts to the
 * analytics server (AnalyticsNetwork) when the level ends.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

public class AnalyticsAssistant : MonoBehaviour
{
    public static AnalyticsAssistant main;

    /// <summary>
    /// Resources spent by world, then by item id.
    /// </summary>
    public Dictionary<int, Dictionary<string, int>> worldResourcesSpent = new Dictionary<int, Dictionary<string, int>>();

    void Awake()
    {
        main = this;
    }

    public void SetWorldResourcesSpent(string itemId, int count)
    {
        int world = ProfileAssistant.main.local_profile.CurrentMap;
        if (!worldResourcesSpent.ContainsKey(world))
            worldResourcesSpent[world] = new Dictionary<string, int>();
        Dictionary<string, int> spent = worldResourcesSpent[world];
        spent[itemId] = (spent.ContainsKey(itemId) ? spent[itemId] : 0) + count;
    }

    /// <summary>
    /// The counts of each level played (ServerLevelData by level id), as the analytics server
    /// has them; kept in PlayerPrefs.
    /// </summary>
    public class LevelContainer
    {
        public Dictionary<string, ServerLevelData> Levels = new Dictionary<string, ServerLevelData>();

        public List<ServerLevelData> GetFullLevelDataList()
        {
            return Levels.Values.OrderBy(x => x.World).ThenBy(x => x.Path).ThenBy(x => x.Number).ThenBy(x => x.Stage).ToList();
        }

        /// <summary>
        /// The counts of the level the statistics are of; a level not played before starts them.
        /// </summary>
        public ServerLevelData GetLevelData(AnalyticsLevelInfo info)
        {
            string id = string.Format("{0}-{1}-{2}-{3}", info.World, info.Path, info.Number, info.Stage);
            ServerLevelData data;
            if (!Levels.TryGetValue(id, out data))
                Levels[id] = data = info.CreateServerData();
            return data;
        }
    }

    /// <summary>
    /// What each world counts: the resources spent, and the resources left after the first win of
    /// every tenth level (by "world-level").
    /// </summary>
    public class WorldContainer
    {
        public Dictionary<int, Dictionary<string, int>> ResourcesSpent = new Dictionary<int, Dictionary<string, int>>();
        public Dictionary<string, InventoryContainer> ResourcesLeftAfter10sLevel = new Dictionary<string, InventoryContainer>();
    }

    public LevelContainer levels;
    public WorldContainer worlds = new WorldContainer();
    AnalyticsLevelInfo mLevelInfo;
    LevelProfile mLevelProfile;
    float mLevelStartTime;
    int mMovesCount;
    float mTimeLeft;

    /// <summary>
    /// The statistics of the level being played; null between levels.
    /// </summary>
    public AnalyticsLevelInfo LevelInfo
    {
        get { return mLevelInfo; }
    }

    void Start()
    {
        levels = JsonConvert.DeserializeObject<LevelContainer>(PlayerPrefs.GetString("AnalyticsLevels")) ?? new LevelContainer();
    }

    /// <summary>
    /// A session that starts begins its level's statistics; the no-more-moves popup's extra moves
    /// or seconds count as used.
    /// </summary>
    void Update()
    {
        SessionAssistant session = SessionAssistant.main;
        if (!session || !session.isPlaying || LevelProfile.main == null)
            return;
        if (mLevelProfile != LevelProfile.main)
            BeginLevel(LevelProfile.main);
        if (session.movesCount > mMovesCount)
            mLevelInfo.SetExtraMovesUsed();
        if (session.timeLeft > mTimeLeft)
            mLevelInfo.SetExtraTimeUsed();
        mMovesCount = session.movesCount;
        mTimeLeft = session.timeLeft;
    }

    void BeginLevel(LevelProfile level)
    {
        UserProfile profile = ProfileAssistant.main.local_profile;
        mLevelProfile = level;
        mLevelStartTime = Time.time;
        mMovesCount = SessionAssistant.main.movesCount;
        mTimeLeft = SessionAssistant.main.timeLeft;
        mLevelInfo = new AnalyticsLevelInfo { World = level.world, Path = level.path, Number = level.levelNumber, Stage = level.stageNumber };
        mLevelInfo.SetLimitationMoves(level.realLimitation == Limitation.Moves ? level.moveCount : 0);
        mLevelInfo.SetLimitationTime(level.realLimitation == Limitation.Time ? level.duration : 0);
        mLevelInfo.SetRelaxMode(profile.RelaxMode ? 1 : 0);
        mLevelInfo.SetLevelTutShow(profile.LevelTutorialShowing ? 1 : 0);
    }

    /// <summary>
    /// The level has ended: its statistics join the level's counts, which are kept and posted
    /// with the worlds' counts to the analytics server.
    /// </summary>
    public void SendLevelInfo()
    {
        if (mLevelInfo == null || mLevelProfile != LevelProfile.main)
            return;
        mLevelInfo.SetSpendTime(Mathf.RoundToInt(Time.time - mLevelStartTime));
        mLevelInfo.LevelComplete();
        mLevelInfo.MergeWithServerData(levels.GetLevelData(mLevelInfo));
        mLevelInfo = null;
        mLevelProfile = null;
        worlds.ResourcesSpent = worldResourcesSpent;
        string levelsJson = JsonConvert.SerializeObject(levels);
        PlayerPrefs.SetString("AnalyticsLevels", levelsJson);
        AnalyticsNetwork.SendLevelInfo(levelsJson, JsonConvert.SerializeObject(worlds),
            response => Debug.Log("Analytics: level statistics sent"), null);
    }

    /// <summary>
    /// The profile's resources left after the first win of a tenth level of the current world.
    /// </summary>
    public void SetWResourceLeftAfter10sLevel(int levelNumber)
    {
        UserProfile profile = ProfileAssistant.main.local_profile;
        InventoryContainer left = new InventoryContainer();
        foreach (string item in new[] { "seed", "wood", "gem", "mana" })
            left[item] = profile[item];
        worlds.ResourcesLeftAfter10sLevel[profile.CurrentMap + "-" + levelNumber] = left;
    }

    /// <summary>
    /// The bandit's counts in each world: spins, awards by kind, losses and paid spins.
    /// </summary>
    public Dictionary<int, Dictionary<string, int>> worldBandit = new Dictionary<int, Dictionary<string, int>>();

    public void SetWBanditPlays()
    {
        AddWBandit("Plays");
    }

    public void SetWBanditAwards(string award)
    {
        AddWBandit("Award " + award);
    }

    public void SetWBanditLosses()
    {
        AddWBandit("Losses");
    }

    public void SetWBanditPurchases()
    {
        AddWBandit("Purchases");
    }

    void AddWBandit(string key)
    {
        int world = ProfileAssistant.main.local_profile.CurrentMap;
        if (!worldBandit.ContainsKey(world))
            worldBandit[world] = new Dictionary<string, int>();
        worldBandit[world][key] = (worldBandit[world].ContainsKey(key) ? worldBandit[world][key] : 0) + 1;
    }
}
