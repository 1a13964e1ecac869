/*
 * Holds one player's saved progress and converts it to and from a flat JSON record that maps key
 * names to strings, where most values are themselves JSON text. ToJSON writes each field under a
 * key name from ProfileKeys, FromJSON reads the same keys back into a new profile, and Save passes
 * the profile to the device writer. The string indexer reads and writes inventory counts, picking
 * one dictionary per map, or the shared slot for global items. GetClone gives a copy whose level
 * indexers, listed containers and inventory are replaced by new objects, so editing the copy
 * leaves those parts of the source unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Yurowm.GameCore;

public class UserProfile : User {
    //life
    public DateTime next_life_time;
    /// <summary>
    /// FromJSON sets this from its stored binary form, or to a fixed early date at the configured
    /// daily reward hour when the stored value is empty.
    /// </summary>
    public DateTime daily_raward;

    public string userID = string.Empty;
    /// <summary>
    /// Filled from the running device when the profile is built; FromJSON then replaces it with the
    /// stored value.
    /// </summary>
    public string hardwareID = SystemInfo.deviceUniqueIdentifier;

    /// <summary>
    /// Starts as DateTime.MinValue, not null; ToJSON resets it to the current UTC time on every
    /// call.
    /// </summary>
    public DateTime? lastSave = default(DateTime);

    public SimpleItemContainer<string, int> helpRunDict = new SimpleItemContainer<string, int>();

    /// <summary>
    /// Maps a tutorial name to its show count; GetMapTutorShows adds a zero entry for unknown
    /// names, so reading also grows this dictionary.
    /// </summary>
    public Dictionary<string, int> mapTutorRunDict = new Dictionary<string, int>();
    public GlobalItemContainer<int, MapCardData> worlds = new GlobalItemContainer<int, MapCardData>();
    public GlobalItemContainer<string, CollectionItemData> collections = new GlobalItemContainer<string, CollectionItemData>();
    public GlobalItemContainer<string, CollectionItemData> collectionsChest = new GlobalItemContainer<string, CollectionItemData>();
    public GlobalItemContainer<string, CollectionChestGroupData> collectionChestGroups = new GlobalItemContainer<string, CollectionChestGroupData>();
    public GlobalItemContainer<string, TransmittedGiftProfileData> TransmittedGifts = new GlobalItemContainer<string, TransmittedGiftProfileData>();
    public GlobalItemContainer<int, LevelInfo> levels = new GlobalItemContainer<int, LevelInfo>();
    public WorldItemContainer<string, BuildingInfo> buildings = new WorldItemContainer<string, BuildingInfo>();
   

    public int currentMap = 1;
	public PagesEnum StartPage;

	public LevelIndexer CurrentLevelIndexer = new LevelIndexer();
	public LevelIndexer LastOpenLevelIndexer = new LevelIndexer();

    /// <summary>
    /// The list index is the map number, and index 1 also holds global items; the indexer never
    /// reads or writes index 0.
    /// </summary>
    public List<Dictionary<string, int>> inventory = new List<Dictionary<string, int>>();

    public SimpleItemContainer<int, int> worldFirstVisits = new SimpleItemContainer<int, int>();

    public int LifeLimit;

    public InventoryItemActivator inventoryItemsActivator = new InventoryItemActivator();
    public RecievedDailyBonusProfileData RecievedDailyBonus;

    public BanditInfo bandit = new BanditInfo();
    public SimpleItemContainer<NotificationCounterNames, int> NotificationCounters = new SimpleItemContainer<NotificationCounterNames, int>();

    public WorldItemContainer<NotificationCounterNames, IntClonable> WorldNotificationCounters = new WorldItemContainer<NotificationCounterNames, IntClonable>();


    public bool FirstTraveling = false;    
    public bool AdsLifeUsed = false;
    public int AdsStartLevelLoseCount = 0;
    public bool StoreResourceShown = false;
    public bool GameCompleted = false;
    public bool SystemCursor = false;
    public bool RelaxMode = false;
    public bool ChangeGameplayModePopupShowed = false;

    public bool LevelTutorialShowing = true;

    public bool AllowLocalNotifications = true;

    /// <summary>
    /// Checks equality of identity, not ordering: both userID and hardwareID must match, and a null
    /// argument throws.
    /// </summary>
    public bool CompareTo(UserProfile another)
    {
        return this.userID == another.userID && this.hardwareID == another.hardwareID;
    }

    public override string ToString()
    {
        string s = string.Empty;
        s += "Name: " + name + ", ";
        s += "Facebook ID: " + facebookID + ", ";
        s += "Score count: " + score.Count + ", ";
        s += "Last save: " + lastSave.ToString() + ", ";
        s += "Next life time: " + next_life_time.ToShortDateString() + ", ";
        s += "Daily reward: " + daily_raward.ToShortDateString() + ", ";
        return s;
    }

    /// <summary>
    /// Reads and writes slot 0 of CurrentLevelIndexer, so changing this changes the indexer that
    /// ToJSON saves.
    /// </summary>
    public int current_level
    {
        get
        {
            return CurrentLevelIndexer[0];
        }
        set
        {
            CurrentLevelIndexer[0] = value;
        }
    }
    public int last_open_level
    {
        get
        {
            return LastOpenLevelIndexer[0];
        }
        set
        {
            LastOpenLevelIndexer[0] = value;
        }
    }

    /// <summary>
    /// Computes the id from slot 0 on each read; nothing is cached.
    /// </summary>
    public int CurrentLevelId
    {
        get
        {
            return Level.GetLevelId(0, CurrentLevelIndexer[0]);
        }
    }

    public int CurrentMap
    {
        get
        {
            // Clamps on read only, so a stored 0 or a negative value reads as 1 while the raw
            // field keeps it, and ToJSON saves the clamped value.
            return Math.Max(1, currentMap);
        }
        set
        {
            currentMap = value;
        }
    }

    public int CompleteLevelCount()
    {
        // Counts level records whose Stage is above zero; an empty levels container gives 0.
        return levels.container.Values.Count(x => x.Stage > 0);
    }

    public bool AllLevelsComplete()
    {
        // True when no record is at Stage.Idle, which includes the case of an empty levels
        // container.
        return levels.container.Values.Count(x => x.Stage == Stage.Idle) == 0;
    }

    public void Save()
    {
        UserProfileUtils.WriteProfileOnDevice(this);
    }

    // проверка на пустой профиль - начали новый и не проходили уровни
    public bool IsEmpty()
    {
        // Uses the same test as CompleteLevelCount, so the profile is empty exactly when that
        // count is 0.
        int levelsPassed = levels.container.Values.Count(x => x.Stage > 0);

        return levelsPassed <= 0;
    }

    // самый главный метод профиля - доступ к инвентарю
    public int this[string index]
    {
        // Returns 0, never throws, when the slot for the item's map does not exist yet or the key
        // is absent.
        get
        {
            BerryStoreAssistant.ItemInfo item = BerryStoreAssistant.main.GetItemByID(index);
            // Items marked global share slot 1 with map 1; an id unknown to the store is treated
            // as a per-map item.
            int i = item != null && item.isGlobal ? 1 : CurrentMap;

            if (i >= inventory.Count || !inventory[i].ContainsKey(index)) {
                return 0;
            }
            else
                return inventory[i][index];
        }
        set
        {
            BerryStoreAssistant.ItemInfo item = BerryStoreAssistant.main.GetItemByID(index);
            int i = item != null && item.isGlobal ? 1 : CurrentMap;

            // Grows the list up to index i. Example: Count 2 and i 4 gives j = 2, 1, 0, three new
            // dictionaries, so Count becomes 5 and inventory[4] exists.
            if (i >= inventory.Count) {
                for (int j = i - inventory.Count; j >= 0; j--)
                    inventory.Add(new Dictionary<string, int>());
            }

            // Adds the key on the first write and overwrites it on later ones, so no duplicate-key
            // error can occur.
            if (!inventory[i].ContainsKey(index))
                inventory[i].Add(index, value);
            else
                inventory[i][index] = value;
        }
    }

    public string InventoryToJson()
    {
        // Gives the same text ToJSON stores under the inventory key, so InventoryFromJson accepts
        // it.
        return JsonConvert.SerializeObject(inventory);
    }
    public void InventoryFromJson(string json)
    {
        // Null, empty, malformed or null-valued JSON leaves the current inventory unchanged, and
        // parse errors are swallowed without logging.
        if (!string.IsNullOrEmpty(json)) {
            try {
                List<Dictionary<string, int>> itemInventory = JsonConvert.DeserializeObject<List<Dictionary<string, int>>>(json);
                if (itemInventory != null) inventory = itemInventory;
            } catch (Exception) {}
        }
    }

    /// <summary>
    /// The add-then-assign leaves the stored value equal to shows whether or not the key existed.
    /// </summary>
    public void SetMapTutShows(string tutName, int shows) {
        if (!mapTutorRunDict.ContainsKey(tutName)) {
            mapTutorRunDict.Add(tutName, 0);
        }
        mapTutorRunDict[tutName] = shows;
    }

    public int GetMapTutorShows(string tutName) {

        if (!mapTutorRunDict.ContainsKey(tutName)) {
            mapTutorRunDict.Add(tutName, 0);
        }
        return mapTutorRunDict[tutName];
    }

    /// <summary>
    /// MemberwiseClone copies only references, so every reference field not replaced below, such as
    /// helpRunDict, mapTutorRunDict, score, bandit, worldFirstVisits and the notification counters,
    /// stays shared with the source.
    /// </summary>
    public UserProfile GetClone()
    {
        UserProfile result = (UserProfile)MemberwiseClone();
        result.CurrentLevelIndexer = CurrentLevelIndexer.GetClone();
        result.LastOpenLevelIndexer = LastOpenLevelIndexer.GetClone();
        result.worlds = (GlobalItemContainer<int, MapCardData>)worlds.Clone();
        result.collections = (GlobalItemContainer<string, CollectionItemData>)collections.Clone();
        result.collectionsChest = (GlobalItemContainer<string, CollectionItemData>)collectionsChest.Clone();
        result.collectionChestGroups = (GlobalItemContainer<string, CollectionChestGroupData>)collectionChestGroups.Clone();
        result.TransmittedGifts = (GlobalItemContainer<string, TransmittedGiftProfileData>)TransmittedGifts.Clone();


        // The null check is needed because the daily bonus record can be absent, and calling Clone
        // on it would throw.
        if (result.RecievedDailyBonus != null) {
            result.RecievedDailyBonus = (RecievedDailyBonusProfileData)RecievedDailyBonus.Clone();
        }

        result.levels = (GlobalItemContainer<int, LevelInfo>)levels.Clone();
        result.buildings = (WorldItemContainer<string, BuildingInfo>)buildings.Clone();
        // Builds a new dictionary for each map; the int counts are value types, so the copy's
        // inventory is fully independent.
        result.inventory = inventory.Select(x => x.ToDictionary(entry => entry.Key, entry => entry.Value)).ToList();
        return result;
    }

    /// <summary>
    /// Reads keys in a fixed order inside one try block; the first failure logs the exception and
    /// skips every later key, and the profile filled so far is still returned with defaults for the
    /// rest.
    /// </summary>
    public static UserProfile FromJSON(string json)
    {
        UserProfile result = new UserProfile();
        try {
            // The outer record maps key names to strings; nested structures were saved as JSON
            // text inside those strings and are parsed again below.
            Dictionary<string, string> decod = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
            
            //easy fields
            result.userID = decod.Get(ProfileKeys.UserID);
            result.hardwareID = decod.Get(ProfileKeys.Device);
            result.name = decod.Get(ProfileKeys.Name);
            result.CurrentLevelIndexer.FromJson(decod.Get(ProfileKeys.CurrentLevel));
            result.LastOpenLevelIndexer.FromJson(decod.Get(ProfileKeys.OpenLevel));
            // int.Parse throws on empty or non-numeric text, which stops the load at this point;
            // the setter stores the value unclamped.
            result.CurrentMap = int.Parse(decod.Get(ProfileKeys.CurrentMap));
            int limit = int.Parse(decod.Get(ProfileKeys.LifeLimit));
            int defaultLimit = 0;
            result.LifeLimit = (limit == 0) ? defaultLimit : limit;

            // update time control fields (Last - save) should be presented!
            string ls = decod.Get(ProfileKeys.LastSave);
            // Dates are stored as the text of DateTime.ToBinary, which keeps the DateTime kind; an
            // empty string leaves the default value in place.
            if (ls.Length > 0)
                result.lastSave = (DateTime.FromBinary(long.Parse(ls)));

            string slt = decod.Get(ProfileKeys.NextLifeTime);
            if (slt.Length > 0)
                result.next_life_time = DateTime.FromBinary(long.Parse(slt));

            
            string sdr = decod.Get(ProfileKeys.DailyRaward);
            // With no stored value, the daily reward time falls back to a fixed early date at
            // ProjectParameters.main.dailyreward_hour.
            if (sdr.Length > 0)
                result.daily_raward = DateTime.FromBinary(long.Parse(sdr));
            else
                result.daily_raward = new DateTime(1971, 1, 1, ProjectParameters.main.dailyreward_hour, 0, 0);
                    
           
            result.facebookID = decod.Get(ProfileKeys.FacebookID);
            // Convert.ToBoolean accepts the True or False text that ToJSON writes.
            result.FirstTraveling = Convert.ToBoolean( decod.Get(ProfileKeys.FirstTraveling) );

            // map tutors is Json & Dictionary<>
            string mtuds = decod.Get(ProfileKeys.MapTutorRunDict);
            if (!string.IsNullOrEmpty(mtuds))
            {
                result.mapTutorRunDict = JsonConvert.DeserializeObject<Dictionary<string, int>>(mtuds);
            }

            string scl = decod.Get(ProfileKeys.Score);
            if (!string.IsNullOrEmpty(scl))
                result.score = JsonConvert.DeserializeObject<Dictionary<int, int>>(scl);


            // map inventory is Json & List of Dictionaries
            string invS = decod.Get(ProfileKeys.Inventory);
            // Goes through InventoryFromJson, so bad inventory text keeps the empty default and
            // does not end the load.
            result.InventoryFromJson(invS);

            // other else is containers {
            string ss = decod.Get(ProfileKeys.BuildingsInfo);
            // Each container is filled only when its key has text, so records saved without a
            // section keep that container's default.
            if (!string.IsNullOrEmpty(ss)) result.buildings.FromJson(ss);
            ss = decod.Get(ProfileKeys.LevelsInfo);
            if (!string.IsNullOrEmpty(ss)) result.levels.FromJson(ss);
            ss = decod.Get(ProfileKeys.BanditInfo);
            if (!string.IsNullOrEmpty(ss)) result.bandit = JsonConvert.DeserializeObject < BanditInfo > (ss);
            ss = decod.Get(ProfileKeys.SuBoosterActivator);
            if (!string.IsNullOrEmpty(ss)) result.inventoryItemsActivator.FromJson(ss);
            ss = decod.Get(ProfileKeys.Worlds);
            if (!string.IsNullOrEmpty(ss)) result.worlds.FromJson(ss);
            ss = decod.Get(ProfileKeys.Collections);
            if (!string.IsNullOrEmpty(ss)) result.collections.FromJson(ss);
            ss = decod.Get(ProfileKeys.CollectionChest);
            if (!string.IsNullOrEmpty(ss)) result.collectionsChest.FromJson(ss);
            ss = decod.Get(ProfileKeys.CollectionChestGroups);
            if (!string.IsNullOrEmpty(ss)) result.collectionChestGroups.FromJson(ss);
            ss = decod.Get(ProfileKeys.HelpRunDict);
            if (!string.IsNullOrEmpty(ss)) result.helpRunDict.FromJson(ss);
            ss = decod.Get(ProfileKeys.TransmittedGift);
            if (!string.IsNullOrEmpty(ss)) result.TransmittedGifts.FromJson(ss);
            ss = decod.Get(ProfileKeys.RecievedDailyBonus);
            // ToJSON writes a missing daily bonus as the JSON literal null, and deserializing it
            // here gives null back.
            if (!string.IsNullOrEmpty(ss)) result.RecievedDailyBonus = JsonConvert.DeserializeObject<RecievedDailyBonusProfileData>(ss);
            ss = decod.Get(ProfileKeys.WorldFirstVisits);
            if (!string.IsNullOrEmpty(ss)) result.worldFirstVisits.FromJson(ss);
            // }
        }
        catch (Exception e) {
            Debug.LogError(e);
        }

        return result;
    }

    /// <summary>
    /// Each field is written under the same ProfileKeys name that FromJSON reads. Dictionary.Add
    /// throws if two keys have equal text, so every key name used here must stay distinct.
    /// </summary>
    public string ToJSON()
    {
        Dictionary<string, string> code = new Dictionary<string, string>();

        code.Add(ProfileKeys.UserID, userID);
        code.Add(ProfileKeys.Device, hardwareID);
        code.Add(ProfileKeys.Name, name);
        code.Add(ProfileKeys.CurrentLevel, CurrentLevelIndexer.ToJson()); 
        code.Add(ProfileKeys.OpenLevel, LastOpenLevelIndexer.ToJson()); 
        code.Add(ProfileKeys.CurrentMap, CurrentMap.ToString());
        code.Add(ProfileKeys.LifeLimit, LifeLimit.ToString());

        // Saving has a side effect: lastSave is set to the current UTC time before it is written.
        lastSave = DateTime.UtcNow;
        code.Add(ProfileKeys.LastSave, lastSave.Value.ToBinary().ToString());
        code.Add(ProfileKeys.NextLifeTime, next_life_time.ToBinary().ToString());
        code.Add(ProfileKeys.DailyRaward, daily_raward.ToBinary().ToString());
        code.Add(ProfileKeys.FacebookID, facebookID);
        code.Add(ProfileKeys.FirstTraveling, FirstTraveling.ToString());

        string tuts = JsonConvert.SerializeObject(mapTutorRunDict);
        code.Add(ProfileKeys.MapTutorRunDict, tuts);

        string scoreJSON = JsonConvert.SerializeObject(score);
        code.Add(ProfileKeys.Score, scoreJSON);

        string inventoryJSON = JsonConvert.SerializeObject(inventory);
        code.Add(ProfileKeys.Inventory, inventoryJSON);

        // containers
        string cob = helpRunDict.ToJson();
        code.Add(ProfileKeys.HelpRunDict, cob);
        cob = levels.ToJson();
        code.Add(ProfileKeys.LevelsInfo, cob);
        cob = buildings.ToJson();
        code.Add(ProfileKeys.BuildingsInfo, cob);
        // The bandit and daily bonus records are serialized directly with JsonConvert, while the
        // other containers produce their own JSON through ToJson.
        cob = JsonConvert.SerializeObject(bandit);
        code.Add(ProfileKeys.BanditInfo, cob);
        cob = inventoryItemsActivator.ToJson();
        code.Add(ProfileKeys.SuBoosterActivator, cob);
        cob = worlds.ToJson();
        code.Add(ProfileKeys.Worlds, cob);
        cob = collections.ToJson();
        code.Add(ProfileKeys.Collections, cob);
        cob = collectionsChest.ToJson();
        code.Add(ProfileKeys.CollectionChest, cob);
        cob = collectionChestGroups.ToJson();
        code.Add(ProfileKeys.CollectionChestGroups, cob);
        cob = TransmittedGifts.ToJson();
        code.Add(ProfileKeys.TransmittedGift, cob);

        cob = JsonConvert.SerializeObject(RecievedDailyBonus);
        code.Add(ProfileKeys.RecievedDailyBonus, cob);
        cob = worldFirstVisits.ToJson();
        code.Add(ProfileKeys.WorldFirstVisits, cob);

        // The result is one JSON object of string values, the form FromJSON expects.
        return JsonConvert.SerializeObject(code);
    }

    public string GetJsonScores()
    {
        return Newtonsoft.Json.JsonConvert.SerializeObject(score);
    }
}

public class FriendUser : User
{
    public string userID;
    public bool fake = false;
}

/// <summary>
/// Key names for the stored record; renaming one makes earlier saved profiles lose that field on
/// load.
/// </summary>
public static class ProfileKeys
{
    public static string StoreResourceNotifCounter = "StoreResourceNotifCounter";
    public static string NotificationCounters = "NotificationCounters";
    public static string WorldNotificationCounters = "WorldNotificationCounters";

    public static string UserID = "Profile_UserID";
    public static string Name = "Profile_Name";
    public static string CurrentLevel = "Profile_CurrentLevel";
    public static string OpenLevel     = "Profile_OpenLevel";
    public static string CurrentMap = "Profile_CurrentMap";
    public static string StartPage = "Profile_StartPage";
    public static string LifeLimit = "Profile_LifeLimit";
    public static string LastSave = "Profile_LastSave";
    public static string NextLifeTime = "Profile_NextLifeTime";
    public static string DailyRaward = "Profile_DailyRaward";
    public static string FacebookID = "Profile_FacebookID";
    public static string FirstTraveling = "Profile_FirstTraveling";
    public static string MapTutorRunDict = "Profile_MapTutorRunDict";
    public static string Score = "Profile_Score";
    public static string Inventory = "Profile_Inventory";
    public static string HelpRunDict = "Profile_HelpRunDict";
    public static string LevelsInfo = "Profile_LevelsInfo";
    public static string BuildingsInfo = "Profile_BuildingsInfo";
    public static string BanditInfo = "Profile_BanditInfo";
    public static string SuBoosterActivator = "Profile_SuBoosterActivator";
    public static string Worlds = "Profile_Worlds";
    public static string Collections = "Profile_Collections";
    public static string CollectionChest = "Profile_CollectionsChest";
    public static string CollectionChestGroups = "Profile_CollectionsChestGroup";
    public static string WorldFirstVisits = "Profile_WorldFirstVisits";
    public static string Device = "device";

    public static string GameCompleted = "Profile_GameCompleted";
    public static string AdsLifeUsed = "Profile_AdsLifeUsed";
    public static string AdsStartLevelLoseCount = "Profile_AdsStartLevelUsed";
    public static string SystemCursor = "Profile_SystemCursor";
    public static string RelaxMode = "Profile_RelaxMode";
    public static string DominantGameplay = "DominantGameplay";
    public static string LevelTutorShowing = "Profile_LevelTutorShowing";
    public static string ChangeGameModePopupShowed = "ChangeGameModePopupShowed";
	public static string RecievedDailyBonus = "Profile_RecievedDailyBonus";
    public static string TransmittedGift = "Profile_TransmittedGift";
    public static string AllowLocalNotifications = "Profile_AllowLocalNotifications";
}
