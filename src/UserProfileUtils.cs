/*
 * Saves a UserProfile into Unity PlayerPrefs one key at a time and rebuilds a profile from those
 * keys, with ProfileKeys supplying every key name. Simple values are stored as ints or strings,
 * DateTimes as their ToBinary value written as text, and collections as JSON from either Json.NET
 * or the objects' own ToJson/FromJson. WriteProfileOnDevice writes the main block plus element
 * states and flushes once. Gifts and collections have their own writers that take
 * RealLocalProfile, while ReadProfileFromDevice reads every group back. Several steps read or
 * change the shared globals ProfileAssistant.main, ProjectParameters.main and GameVariant.main.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Berry.Utils;

public class UserProfileUtils
{
    public static void WriteLocalProfileOnDevice()
    {
        WriteProfileOnDevice(ProfileAssistant.main.local_profile);
    }

    public static void WriteProfileOnDevice(UserProfile profile)
    {
        // While a temporary profile is in use nothing is written, so the stored keys keep the last
        // real profile's data.
        if (ProfileAssistant.main.TempProfileUsed)
        {
            return;
        }

        PlayerPrefs.SetString(ProfileKeys.UserID, profile.userID);
        PlayerPrefs.SetString(ProfileKeys.CurrentLevel, profile.CurrentLevelIndexer.ToJson());
        PlayerPrefs.SetString(ProfileKeys.OpenLevel, profile.LastOpenLevelIndexer.ToJson());
        PlayerPrefs.SetInt(ProfileKeys.CurrentMap, profile.CurrentMap);
        PlayerPrefs.SetInt(ProfileKeys.StartPage, (int)profile.StartPage);
        PlayerPrefs.SetInt(ProfileKeys.LifeLimit, profile.LifeLimit);

        // lastSave is stamped on the passed profile itself before it is stored, so the caller's
        // object carries the save time that GetLastVersion later compares.
        profile.lastSave = DateTime.UtcNow;
        // PlayerPrefs has no 64-bit setter, so DateTime.ToBinary, which packs ticks and Kind into
        // a long, is stored as decimal text and read back with long.Parse and DateTime.FromBinary.
        PlayerPrefs.SetString(ProfileKeys.LastSave, profile.lastSave.Value.ToBinary().ToString());
        PlayerPrefs.SetString(ProfileKeys.NextLifeTime, profile.next_life_time.ToBinary().ToString());
        PlayerPrefs.SetString(ProfileKeys.DailyRaward, profile.daily_raward.ToBinary().ToString());

        PlayerPrefs.SetString(ProfileKeys.FacebookID, profile.facebookID);
        PlayerPrefs.SetInt(ProfileKeys.FirstTraveling, Convert.ToInt32(profile.FirstTraveling));

        PlayerPrefs.SetInt(ProfileKeys.AdsLifeUsed, Convert.ToInt32(profile.AdsLifeUsed));
        PlayerPrefs.SetInt(ProfileKeys.AdsStartLevelLoseCount, profile.AdsStartLevelLoseCount);

        PlayerPrefs.SetInt(ProfileKeys.GameCompleted, Convert.ToInt32(profile.GameCompleted));

        PlayerPrefs.SetInt(ProfileKeys.SystemCursor, Convert.ToInt32(profile.SystemCursor));

        PlayerPrefs.SetInt(ProfileKeys.AllowLocalNotifications, Convert.ToInt32(profile.AllowLocalNotifications));

        // When the key has never been written, the project default wins over the profile's value,
        // so the first save stores RelaxModeTurnOnByDefault and later saves store the profile's
        // own flag.
        bool relaxMode = PlayerPrefs.HasKey(ProfileKeys.RelaxMode) ? profile.RelaxMode : ProjectParameters.main.RelaxModeTurnOnByDefault;
        PlayerPrefs.SetInt(ProfileKeys.RelaxMode, Convert.ToInt32(relaxMode));
        // This value comes from the global GameVariant.main rather than the profile;
        // ReadProfileFromDevice writes it back into the same global.
        PlayerPrefs.SetInt(ProfileKeys.DominantGameplay, (int)GameVariant.main.DominantGameplayMode);
        PlayerPrefs.SetInt(ProfileKeys.ChangeGameModePopupShowed, Convert.ToInt32(profile.ChangeGameplayModePopupShowed));
        PlayerPrefs.SetInt(ProfileKeys.LevelTutorShowing, Convert.ToInt32(profile.LevelTutorialShowing));

        // mapTutorRunDict, score, inventory and bandit go through Json.NET, while the other
        // collections use their own ToJson; each must be read with the matching deserializer.
        string mapTutorRunDictStr = JsonConvert.SerializeObject(profile.mapTutorRunDict);
        PlayerPrefs.SetString(ProfileKeys.MapTutorRunDict, mapTutorRunDictStr);
        
        var scoreJson = JsonConvert.SerializeObject(profile.score);
        PlayerPrefs.SetString(ProfileKeys.Score, scoreJson);

        var json = JsonConvert.SerializeObject(profile.inventory);
        PlayerPrefs.SetString(ProfileKeys.Inventory, json);

        json = profile.helpRunDict.ToJson();
        PlayerPrefs.SetString(ProfileKeys.HelpRunDict, json);

        json = profile.levels.ToJson();
        PlayerPrefs.SetString(ProfileKeys.LevelsInfo, json);

        json = profile.buildings.ToJson();
        PlayerPrefs.SetString(ProfileKeys.BuildingsInfo, json);


        json = JsonConvert.SerializeObject(profile.bandit);
        PlayerPrefs.SetString(ProfileKeys.BanditInfo, json);


        json = profile.inventoryItemsActivator.ToJson();
        PlayerPrefs.SetString(ProfileKeys.SuBoosterActivator, json);

        json = profile.worlds.ToJson();
        PlayerPrefs.SetString(ProfileKeys.Worlds, json);

        json = profile.worldFirstVisits.ToJson();
        PlayerPrefs.SetString(ProfileKeys.WorldFirstVisits, json);


        // Element states are taken from RealLocalProfile, not from the profile parameter, and
        // written with save false so the single Save below flushes everything together.
        WriteElementStates(false);

        PlayerPrefs.Save();
    }

    public static UserProfile ReadProfileFromDevice()
    {
        // Any field without a stored key keeps whatever the UserProfile constructor sets.
        UserProfile profile = new UserProfile();

        // Any exception, such as long.Parse failing on malformed date text, is logged and the
        // profile is returned with only the fields read so far; the later steps, including element
        // states, collections and gifts, are skipped.
        try
        {
            // GetString returns an empty string for a missing key and GetInt returns 0 or the
            // given default, which is how a fresh install reads.
            profile.userID = PlayerPrefs.GetString(ProfileKeys.UserID);
            profile.CurrentLevelIndexer.FromJson(PlayerPrefs.GetString(ProfileKeys.CurrentLevel));
            profile.LastOpenLevelIndexer.FromJson(PlayerPrefs.GetString(ProfileKeys.OpenLevel));
            profile.StartPage = (PagesEnum)PlayerPrefs.GetInt(ProfileKeys.StartPage);
            profile.CurrentMap = PlayerPrefs.GetInt(ProfileKeys.CurrentMap);
            var lifeLimit = PlayerPrefs.GetInt(ProfileKeys.LifeLimit);
            var defaultLimit = 0;
            profile.LifeLimit = lifeLimit == 0 ? defaultLimit : lifeLimit;

            string tmps = PlayerPrefs.GetString(ProfileKeys.LastSave);
            if (tmps.Length > 0)
            {
                profile.lastSave = DateTime.FromBinary(long.Parse(tmps));
            }

            tmps = PlayerPrefs.GetString(ProfileKeys.NextLifeTime);
            if (tmps.Length > 0)
            {
                profile.next_life_time = DateTime.FromBinary(long.Parse(tmps));
            }

            tmps = PlayerPrefs.GetString(ProfileKeys.DailyRaward);
            if (tmps.Length > 0)
            {
                profile.daily_raward = DateTime.FromBinary(long.Parse(tmps));
            }
            else
            {
                // With no stored value, the daily reward time falls back to 1 January 1971 at the
                // configured hour, a date long past.
                profile.daily_raward = new DateTime(1971, 1, 1, ProjectParameters.main.dailyreward_hour, 0, 0);
            }

            profile.facebookID = PlayerPrefs.GetString(ProfileKeys.FacebookID);
            profile.FirstTraveling = Convert.ToBoolean(PlayerPrefs.GetInt(ProfileKeys.FirstTraveling, 0));
            profile.AdsLifeUsed = Convert.ToBoolean(PlayerPrefs.GetInt(ProfileKeys.AdsLifeUsed, 0));
            profile.AdsStartLevelLoseCount = PlayerPrefs.GetInt(ProfileKeys.AdsStartLevelLoseCount, 0);
            profile.SystemCursor = Convert.ToBoolean(PlayerPrefs.GetInt(ProfileKeys.SystemCursor, 0));
            profile.GameCompleted = Convert.ToBoolean(PlayerPrefs.GetInt(ProfileKeys.GameCompleted, 0));
            // AllowLocalNotifications and LevelTutorialShowing default to 1, which is true, on a
            // device with no stored keys, while most other flags default to false.
            profile.AllowLocalNotifications = Convert.ToBoolean(PlayerPrefs.GetInt(ProfileKeys.AllowLocalNotifications, 1));
            int relaxModeDefaultValue = ProjectParameters.main.RelaxModeTurnOnByDefault ? 1 : 0;
            // Mirrors the write side: with no stored key, the project's relax-mode default is
            // used.
            profile.RelaxMode = Convert.ToBoolean(PlayerPrefs.GetInt(ProfileKeys.RelaxMode, relaxModeDefaultValue));
            profile.ChangeGameplayModePopupShowed = Convert.ToBoolean(PlayerPrefs.GetInt(ProfileKeys.ChangeGameModePopupShowed, 0));
            profile.LevelTutorialShowing = Convert.ToBoolean(PlayerPrefs.GetInt(ProfileKeys.LevelTutorShowing, 1));


            // Reading has a global side effect: GameVariant.main's mode is overwritten only when
            // the key exists, and otherwise keeps its current value.
            bool dominantGameplayKeyExists = PlayerPrefs.HasKey(ProfileKeys.DominantGameplay);
            if (dominantGameplayKeyExists)
            {
                GameVariant.main.DominantGameplayMode = (GameplayMode)PlayerPrefs.GetInt(ProfileKeys.DominantGameplay, 0);
            }

            var mapTutorRunDictStr = PlayerPrefs.GetString(ProfileKeys.MapTutorRunDict);

            if (!string.IsNullOrEmpty(mapTutorRunDictStr))
            {
                profile.mapTutorRunDict = JsonConvert.DeserializeObject<Dictionary<string, int>>(mapTutorRunDictStr);
            }

            var scoreJson = PlayerPrefs.GetString(ProfileKeys.Score);
            if (!string.IsNullOrEmpty(scoreJson))
            {
                profile.score = JsonConvert.DeserializeObject<Dictionary<int, int>>(scoreJson);
            }

            var json = PlayerPrefs.GetString(ProfileKeys.Inventory);
            // Unlike the other blocks, the inventory string is passed on even when it is empty,
            // leaving InventoryFromJson to deal with a missing key.
            profile.InventoryFromJson(json);

            json = PlayerPrefs.GetString(ProfileKeys.BuildingsInfo);
            if (!string.IsNullOrEmpty(json))
            {
                profile.buildings.FromJson(json);
            }

            json = PlayerPrefs.GetString(ProfileKeys.LevelsInfo);
            if (!string.IsNullOrEmpty(json))
            {
                profile.levels.FromJson(json);
            }


            json = PlayerPrefs.GetString(ProfileKeys.BanditInfo);
            if (!string.IsNullOrEmpty(json))
            {
                profile.bandit = JsonConvert.DeserializeObject<BanditInfo>(json);
            }

            json = PlayerPrefs.GetString(ProfileKeys.SuBoosterActivator);
            if (!string.IsNullOrEmpty(json))
            {
                profile.inventoryItemsActivator.FromJson(json);
            }


            json = PlayerPrefs.GetString(ProfileKeys.Worlds);
            if (!string.IsNullOrEmpty(json))
            {
                profile.worlds.FromJson(json);
            }

            json = PlayerPrefs.GetString(ProfileKeys.HelpRunDict);
            if (!string.IsNullOrEmpty(json))
            {
                profile.helpRunDict.FromJson(json);
            }

            json = PlayerPrefs.GetString(ProfileKeys.WorldFirstVisits);
            if (!string.IsNullOrEmpty(json))
            {
                profile.worldFirstVisits.FromJson(json);
            }

            // These three groups are read here, but WriteProfileOnDevice writes only element
            // states; collections and gifts are stored by their own writers.
            ReadElementStates(profile);
            ReadProfileCollectionsFromDevice(profile);
            ReadProfileGiftFromDevice(profile);
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
        }

        return profile;
    }

    /// <summary>
    /// Passing save as false lets a caller batch this with other writes and flush once, as
    /// WriteProfileOnDevice does.
    /// </summary>
    public static void WriteElementStates(bool save = true)
    {
        UserProfile profile = ProfileAssistant.main.RealLocalProfile;
        PlayerPrefs.SetInt(ProfileKeys.StoreResourceNotifCounter, Convert.ToInt32(profile.StoreResourceShown));

        var notJson = profile.NotificationCounters.ToJson();
        PlayerPrefs.SetString(ProfileKeys.NotificationCounters, notJson);
        var wNotJson = profile.WorldNotificationCounters.ToJson();
        PlayerPrefs.SetString(ProfileKeys.WorldNotificationCounters, wNotJson);

        if (save)
        {
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// A missing or empty key leaves the profile's counters as the constructor set them.
    /// </summary>
    private static void ReadElementStates(UserProfile profile)
    {
        profile.StoreResourceShown = Convert.ToBoolean(PlayerPrefs.GetInt(ProfileKeys.StoreResourceNotifCounter, 0));
        var notJson = PlayerPrefs.GetString(ProfileKeys.NotificationCounters);
        if (!string.IsNullOrEmpty(notJson))
        {
            profile.NotificationCounters.FromJson(notJson);
        }
        notJson = PlayerPrefs.GetString(ProfileKeys.WorldNotificationCounters);
        if (!string.IsNullOrEmpty(notJson))
        {
            profile.WorldNotificationCounters.FromJson(notJson);
        }
    }

    public static void WriteProfileGiftsOnDevice(bool save = true)
    {
        var profile = ProfileAssistant.main.RealLocalProfile;
        string transmittedGiftJson = profile.TransmittedGifts.ToJson();
        PlayerPrefs.SetString(ProfileKeys.TransmittedGift, transmittedGiftJson);

        // When RecievedDailyBonus is null the key is left untouched, so a value stored earlier
        // remains and is read back on the next load.
        if (profile.RecievedDailyBonus != null)
        {
            var recievedDailyBonusJson = JsonConvert.SerializeObject(profile.RecievedDailyBonus);
            PlayerPrefs.SetString(ProfileKeys.RecievedDailyBonus, recievedDailyBonusJson);
        }

        if (save)
        {
            PlayerPrefs.Save();
        }
    }

    public static void ReadProfileGiftFromDevice(UserProfile profile)
    {
        var data = PlayerPrefs.GetString(ProfileKeys.TransmittedGift);
        if (!string.IsNullOrEmpty(data))
        {
            profile.TransmittedGifts.FromJson(data);
        }
        data = PlayerPrefs.GetString(ProfileKeys.RecievedDailyBonus);
        if (!string.IsNullOrEmpty(data))
        {
            profile.RecievedDailyBonus = JsonConvert.DeserializeObject<RecievedDailyBonusProfileData>(data);
        }
    }

    /// <summary>
    /// Each of the three collection structures is stored under its own key as its own ToJson
    /// output; ReadProfileCollectionsFromDevice skips any key that is empty.
    /// </summary>
    public static void WriteProfileCollectionsOnDevice(bool save = true)
    {
        var profile = ProfileAssistant.main.RealLocalProfile;
        string cData = profile.collections.ToJson();
        PlayerPrefs.SetString(ProfileKeys.Collections, cData);
        cData = profile.collectionsChest.ToJson();
        PlayerPrefs.SetString(ProfileKeys.CollectionChest, cData);
        cData = profile.collectionChestGroups.ToJson();
        PlayerPrefs.SetString(ProfileKeys.CollectionChestGroups, cData);
        if (save)
        {
            PlayerPrefs.Save();
        }
    }

    public static void ReadProfileCollectionsFromDevice(UserProfile profile)
    {
        var data = PlayerPrefs.GetString(ProfileKeys.Collections);
        if (!string.IsNullOrEmpty(data))
        {
            profile.collections.FromJson(data);
        }

        data = PlayerPrefs.GetString(ProfileKeys.CollectionChest);
        if (!string.IsNullOrEmpty(data))
        {
            profile.collectionsChest.FromJson(data);
        }

        data = PlayerPrefs.GetString(ProfileKeys.CollectionChestGroups);
        if (!string.IsNullOrEmpty(data))
        {
            profile.collectionChestGroups.FromJson(data);
        }
    }

    public static IEnumerator WriteProfileInDB(UserProfile profile)
    {
        yield break;
    }

    public static IEnumerator ReadProfileFromDB(Action<UserProfile> result)
    {
        yield break;
    }

    public static UserProfile GetLastVersion(UserProfile a, UserProfile b)
    {
        // lastSave is a nullable DateTime, and a lifted >= yields false when either side is null,
        // so b is returned. If a is null and b is set the result is b, and if both are null it is
        // also b. Equal times return a.
        return a.lastSave >= b.lastSave ? a : b;
    }

    /// <summary>
    /// target is changed in place and also returned. An explicit string cast throws if the
    /// looked-up value is a non-string object, while a null value passes through as null.
    /// </summary>
    public static UserProfile UpdateProfileByFBData(UserProfile target, Dictionary<string, object> data)
    {
        target.name       = (string)Utils.GetDataValueForKey(data, "first_name");
        target.facebookID = (string)Utils.GetDataValueForKey(data, "id");
        return target;
    }

    public static IEnumerator RemoveProfileFromDB()
    {
        yield break;
    }
}
