/*
 * Checks the level map, the map event queue, the notification badges, game completion and world
 * travel. Each test drives a GameRun with script commands and reads back tree output, saved prefs
 * and live singletons such as MapEventAssistant.main and ProfileAssistant.main. Several tests call
 * game code directly, such as AddEvent, OpenLevelHelper or CheckGameCompletion, then let the run
 * advance with wait so queued events and animations finish. Tree text is compared with \r removed
 * so the multi-line expectations hold on either line ending.
 */
using System.Linq;
using System.Collections.Generic;
using Xunit;

public class MapTests
{
    /// <summary>
    /// Path prefix of the first world's map instance; TrimEnd drops the trailing slash when the map
    /// itself is listed.
    /// </summary>
    const string Map = "Game/UI/LevelList/Map1(Clone)/";

    [Fact]
    public void MapShowsLevelStatesFromTheProfile()
    {
        // Level 3 is current and level 4 open; level 1 is saved at Stage 3 and level 2 at Stage 1.
        GameRun run = GameRun.WithPrefs("{\"Profile_UserID\": \"\", \"Profile_CurrentLevel\": \"{\\\"0\\\":3}\", \"Profile_OpenLevel\": \"{\\\"0\\\":4}\", " +
            "\"Profile_LevelsInfo\": \"{\\\"1\\\":{\\\"Stage\\\":3},\\\"2\\\":{\\\"Stage\\\":1}}\"}");
        string map = run.Do("wait 2", "tree " + Map.TrimEnd('/'));

        // Stage 3 gives the fully passed look with all three stars. The regex pins the exact child
        // layout and indentation under Level1.
        Assert.Matches(@"Level1 \[[^\n]*\n    BG\n    Background\n      PassedFull\n      Number \[TextMesh\] ""1""\n      Stars \[ScoreStarFromMemory\]\n        Star1\n        Star2\n        Star3\n", map.Replace("\r", ""));
        // Stage 1 gives the passed look with one star, plus the markers for the stages still to
        // play, Stage2 and Stage3.
        Assert.Contains("      Passed\n      Number [TextMesh] \"2\"\n      Stars [ScoreStarFromMemory]\n        Star1\n      Stages\n        Stage2\n        Stage3\n", map.Replace("\r", ""));
        Assert.Contains("      Unlocked\n      Number [TextMesh] \"3\"", map.Replace("\r", ""));
        Assert.Contains("      Locked\n      Number [TextMesh] \"4\"", map.Replace("\r", ""));
        // Level 5 lies beyond the open level, so it keeps only its BG child and is directly
        // followed by Level3-1.
        Assert.Contains("  Level5 [BoxCollider2D, LevelButton, Animation]\n    BG\n  Level3-1", map.Replace("\r", ""));
    }

    [Fact]
    public void ClickingAnOpenLevelLoadsItAndAClosedOneDoesNot()
    {
        GameRun run = new GameRun();
        // On a fresh profile the touch at 2 0 hits level 2, which is not open, so nothing loads
        // and LevelProfile.main stays null. The touch at 0 0 loads level 1.
        Assert.DoesNotContain("Load level", run.Do("wait 2", "touch 2 0", "wait 1"));
        Assert.Null(LevelProfile.main);

        Assert.Contains("[LevelMap] Load level 1, stage 0", run.Do("touch 0 0", "wait 1"));
        Assert.Equal(1, LevelProfile.main.level);
    }

    [Fact]
    public void ThePlayButtonLoadsTheCurrentLevel()
    {
        GameRun run = GameRun.WithPrefs("{\"Profile_UserID\": \"\", \"Profile_CurrentLevel\": \"{\\\"0\\\":2}\", \"Profile_OpenLevel\": \"{\\\"0\\\":3}\"}");
        Assert.Contains("[LevelMap] Load level 2, stage 0", run.Do("wait 2", "click Game/UI/LevelListUI/Play", "wait 1"));
    }

    [Fact]
    public void OpeningLevelsUnlocksTheButtonsAndMovesTheCurrentLevel()
    {
        GameRun run = new GameRun();
        run.Do("wait 2");
        // OpenLevelsInRealProfile writes the opening into the saved profile at once. The queued
        // OpenLevels event then plays it on the map.
        OpenLevelHelper helper = LevelMap.main.gameObject.AddComponent<OpenLevelHelper>();
        helper.OpenLevelsInRealProfile(3);
        MapEventAssistant.main.AddEvent(MapEventNames.OpenLevels, () => helper.OpenLevels(3));
        string map = run.Do("wait 4", "tree " + Map.TrimEnd('/'), "prefs Profile_OpenLevel", "prefs Profile_CurrentLevel").Replace("\r", "");

        // After opening, level 2 is unlocked and level 3 still locked. The prefs must read exactly
        // the values below. Input must be back on and the temporary profile released once the
        // event ends.
        Assert.Contains("      Unlocked\n      Number [TextMesh] \"2\"", map);
        Assert.Contains("      Locked\n      Number [TextMesh] \"3\"", map);
        Assert.Contains("Profile_OpenLevel = {\"0\":3,\"3\":3}", map);
        Assert.Contains("Profile_CurrentLevel = {\"0\":2}", map);
        Assert.True(ZXInteraction.IsEnabled);
        Assert.False(ProfileAssistant.main.TempProfileUsed);
    }

    [Fact]
    public void MapEventsRunOneAtATimeWithInputBlockedUntilIdle()
    {
        GameRun run = new GameRun();
        List<string> ran = new List<string>();
        // The temporary profile is switched on first, so the end of the test can see it released
        // when the queue goes idle.
        ProfileAssistant.main.CopyProfileToTemp();
        ProfileAssistant.main.TempProfileUsed = true;

        // An auto-launched event runs as soon as it is added. An event added with autoLaunch false
        // only waits in the queue, and input stays blocked meanwhile.
        MapEventAssistant.main.AddEvent(MapEventNames.ShowCurrentLevel, () => ran.Add("show"), priority: 1);
        MapEventAssistant.main.AddEvent(MapEventNames.OpenLevels, () => ran.Add("open"), autoLaunch: false);
        Assert.Equal(new[] { "show" }, ran);
        Assert.False(ZXInteraction.IsEnabled);

        // Removing the running event starts the next queued one, here OpenLevels, and input stays
        // blocked.
        MapEventAssistant.main.RemoveEvent(MapEventNames.ShowCurrentLevel);
        Assert.Equal(new[] { "show", "open" }, ran);
        Assert.False(ZXInteraction.IsEnabled);

        // The delay is queued at priority 5; removing OpenLevels makes it the current event. After
        // 1.1 seconds it ends, the queue is empty, input returns and the temporary profile is
        // released.
        MapEventAssistant.main.AddDelay(1f, priority: 5);
        MapEventAssistant.main.RemoveEvent(MapEventNames.OpenLevels);
        Assert.Equal(MapEventNames.Delay, MapEventAssistant.main.CurrentEvent);
        run.Do("wait 1.1");

        Assert.Equal(MapEventNames.None, MapEventAssistant.main.CurrentEvent);
        Assert.True(ZXInteraction.IsEnabled);
        Assert.False(ProfileAssistant.main.TempProfileUsed);
    }

    [Fact]
    public void BadgesShowTheSavedCountersAndClearOnPress()
    {
        GameRun first = new GameRun();
        string shown = first.Do("send Game/UI/LevelListUI/Achievements ActivateCounter", "send Game/UI/LevelListUI/Collections ActivateCounter",
            "send Game/UI/LevelListUI/Achievements UpdateCounter", "send Game/UI/LevelListUI/Collections UpdateCounter", "tree Game/UI/LevelListUI/Achievements", "tree Game/UI/LevelListUI/Collections");
        // Split yields one more piece than there are matches, so Length - 1 counts the badges
        // showing "1": one each for Achievements and Collections.
        Assert.Equal(2, shown.Split("Badge [TextMeshProUGUI] \"1\"").Length - 1);
        first.Quit();

        GameRun second = new GameRun(first.PrefsFile);
        // The badges survive a restart on the same prefs file. Pressing each button clears its
        // badge and saves -1 for its counters.
        Assert.Equal(2, second.Do("tree Game/UI/LevelListUI/Achievements", "tree Game/UI/LevelListUI/Collections").Split("Badge [TextMeshProUGUI] \"1\"").Length - 1);
        string cleared = second.Do("click Game/UI/LevelListUI/Achievements", "click Game/UI/LevelListUI/Collections", "tree Game/UI/LevelListUI/Achievements", "tree Game/UI/LevelListUI/Collections", "prefs NotificationCounters");
        Assert.DoesNotContain("Badge", cleared);
        Assert.Contains("\"AchievementsCommon\":-1,\"AchievementsMap\":-1", cleared);
    }

    /// <summary>
    /// Levels 1 to 5 and 3001 to 3003 saved as passed, with the listed buildings in their states:
    /// the state CheckGameCompletion reacts to in the test below.
    /// </summary>
    const string AllWorldOneLevelsPassed = "{\"Profile_UserID\": \"\", \"Profile_LevelsInfo\": \"{\\\"1\\\":{\\\"Stage\\\":1},\\\"2\\\":{\\\"Stage\\\":1}," +
        "\\\"3\\\":{\\\"Stage\\\":1},\\\"4\\\":{\\\"Stage\\\":1},\\\"5\\\":{\\\"Stage\\\":1},\\\"3001\\\":{\\\"Stage\\\":1},\\\"3002\\\":{\\\"Stage\\\":1},\\\"3003\\\":{\\\"Stage\\\":1}}\", " +
        "\"Profile_BuildingsInfo\": \"{\\\"1\\\":{\\\"Mill\\\":{\\\"State\\\":3},\\\"Bridge\\\":{\\\"State\\\":3},\\\"OldTree\\\":{\\\"State\\\":6},\\\"Woodsman\\\":{\\\"State\\\":6},\\\"AirStation\\\":{\\\"State\\\":3}}}\"}";

    [Fact]
    public void FinishingTheGameClaimsTheAwardsAndOpensTheNextWorld()
    {
        GameRun run = GameRun.WithPrefs(AllWorldOneLevelsPassed);
        run.Do("wait 2");
        GameFinishChecker.CheckGameCompletion();
        // The finish window offers 500. Claiming marks Map1 done, unlocks Map2 and adds the 500 to
        // the coin counter.
        Assert.Contains("Count [TextMeshProUGUI] \"500\"", run.Do("wait 0.2", "tree Game/UI/GameFinish"));

        string worlds = run.Do("click Game/UI/GameFinish/Claim", "wait 0.5", "tree Game/UI/SelectMap/Maps", "tree Game/UI/LevelListUI/Coins").Replace("\r", "");
        Assert.Contains("Map1 [Button, ButtonSound, SelectMapCard]\n    Done\n", worlds);
        Assert.Contains("Map2 [Button, ButtonSound, SelectMapCard]\n    Unlocked\n", worlds);
        Assert.Contains("Coins [TextMeshProUGUI, ItemCounter, CounterIncrementer, FlyerTarget] \"500\"", worlds);
    }

    [Fact]
    public void TravelGoesOnlyToOpenWorlds()
    {
        GameRun run = new GameRun();
        // Map2 is not open on a fresh profile, so picking it leaves Profile_CurrentMap at 1.
        string locked = run.Do("wait 2", "click Game/UI/LevelListUI/Worlds", "click Game/UI/SelectMap/Maps/Map2", "wait 3", "prefs Profile_CurrentMap");
        Assert.Contains("Profile_CurrentMap = 1", locked);

        // Unlocking world 2 in the live profile is enough for the next pick to load Map2 and save
        // 2 as the current map.
        ProfileAssistant.main.local_profile.worlds[2].State = MapCardState.Unlocked;
        string travelled = run.Do("click Game/UI/SelectMap/Back", "click Game/UI/LevelListUI/Worlds", "click Game/UI/SelectMap/Maps/Map2", "wait 3", "tree Game/UI/LevelList", "prefs Profile_CurrentMap");
        Assert.Contains("Map2(Clone) [LevelMap", travelled);
        Assert.Contains("Profile_CurrentMap = 2", travelled);
    }

    [Fact]
    public void TheWorldListGreysLockedWorldsAndATemporaryWorldCountsDown()
    {
        // The temporary world's open time is two hours five minutes from now. The two-second wait
        // passes before the timer is read, so it must show "2h 4m".
        string openUntil = System.DateTime.Now.AddHours(2).AddMinutes(5).ToString("yyyy-MM-ddTHH:mm:ss");
        GameRun run = GameRun.WithPrefs("{\"Profile_UserID\": \"\", \"Profile_CurrentMap\": 2, \"Profile_Worlds\": \"{\\\"1\\\":{\\\"State\\\":3}," +
            "\\\"2\\\":{\\\"State\\\":2,\\\"OpenDate\\\":\\\"" + openUntil + "\\\"},\\\"3\\\":{\\\"State\\\":0}}\"}");
        string list = run.Do("wait 2", "tree Game/UI/LevelListUI/WorldsDropDown/Timer", "click Game/UI/LevelListUI/WorldsDropDown", "tree Game/UI/LevelListUI/WorldsDropDown");

        Assert.Contains("Time [TextMeshProUGUI] \"2h 4m\"", list);
        Assert.Contains("Caption [TextMeshProUGUI] \"Snow Hills\"", list);
        Assert.Contains("ItemLabel [TextMeshProUGUI] \"Green Valley\"", list);
        // Each dropdown item's toggle is interactable for the temporary world 2 and greyed out for
        // world 3.
        WorldsDropDownItem[] items = UnityEngine.Object.FindObjectsOfType<WorldsDropDownItem>();
        Assert.True(items.Single(x => x.id == 2).GetComponent<UnityEngine.UI.Toggle>().interactable);
        Assert.False(items.Single(x => x.id == 3).GetComponent<UnityEngine.UI.Toggle>().interactable);
    }

    [Fact]
    public void TravellingToALockedWorldIsFreeTheFirstTimeThenCostsVouchers()
    {
        // The free first trip is still available and three vouchers are held. Taking it must hide
        // the pay button, clear the flag, leave the vouchers at 3, and start a timer that reads
        // 59m 59s after the wait.
        GameRun run = GameRun.WithPrefs("{\"Profile_UserID\": \"\", \"Profile_FirstTraveling\": 1, \"Profile_Inventory\": \"[{},{\\\"voucher\\\":3}]\"}");
        string free = run.Do("wait 2", "click Game/UI/LevelListUI/Worlds", "click Game/UI/SelectMap/Maps/Map2", "tree Game/UI/UseVouchers",
            "click Game/UI/UseVouchers/FreeTravel", "wait 3", "prefs Profile_CurrentMap", "prefs Profile_FirstTraveling", "prefs Profile_Inventory",
            "tree Game/UI/LevelListUI/WorldsDropDown/Timer");
        Assert.DoesNotContain("PayVouchers [Button", free);
        Assert.Contains("Profile_CurrentMap = 2", free);
        Assert.Contains("Profile_FirstTraveling = 0", free);
        Assert.Contains("Profile_Inventory = [{},{\"voucher\":3}]", free);
        Assert.Contains("Time [TextMeshProUGUI] \"59m 59s\"", free);

        // World 2 is locked again and the player goes back to Map1. Returning to Map2 now costs
        // vouchers, and the count drops from 3 to 2.
        ProfileAssistant.main.local_profile.worlds[2].State = MapCardState.Locked;
        string paid = run.Do("click Game/UI/LevelListUI/Worlds", "click Game/UI/SelectMap/Maps/Map1", "wait 3", "click Game/UI/LevelListUI/Worlds",
            "click Game/UI/SelectMap/Maps/Map2", "click Game/UI/UseVouchers/PayVouchers", "wait 3", "prefs Profile_CurrentMap", "prefs Profile_Inventory");
        Assert.Contains("Profile_CurrentMap = 2", paid);
        Assert.Contains("Profile_Inventory = [{},{\"voucher\":2}]", paid);
    }

    [Fact]
    public void RemovingTheRunningEventTakesItAndNotAQueuedOneOfTheSameOrAnotherName()
    {
        new GameRun().Do("wait 2");
        MapEventAssistant events = MapEventAssistant.main;
        List<string> ran = new List<string>();
        // GoToBuilding waits unlaunched while DailyBonusWindow runs at once ("bonus").
        // RemovePendingEvents must take only the bonus and keep the queued event.
        events.AddEvent(MapEventNames.GoToBuilding, () => ran.Add("queued"), priority: 5, autoLaunch: false, blockInteraction: false);
        events.AddEvent(MapEventNames.DailyBonusWindow, () => ran.Add("bonus"), blockInteraction: false);
        events.RemovePendingEvents(MapEventNames.DailyBonusWindow);
        Assert.False(events.EventExists(MapEventNames.DailyBonusWindow));
        Assert.True(events.EventExists(MapEventNames.GoToBuilding));

        // Clear drops the queued GoToBuilding without running it. Of two Delay events, RemoveEvent
        // must take the running one, which lets the queued one start, giving bonus, running,
        // queued.
        events.Clear();
        events.AddEvent(MapEventNames.Delay, () => ran.Add("queued"), priority: 5, autoLaunch: false, blockInteraction: false);
        events.AddEvent(MapEventNames.Delay, () => ran.Add("running"), blockInteraction: false);
        events.RemoveEvent(MapEventNames.Delay);
        Assert.Equal(new[] { "bonus", "running", "queued" }, ran);
    }

    [Fact]
    public void ItemsGivenWithNoLevelToOpenAreSaved()
    {
        GameRun run = new GameRun();
        run.Do("wait 2");
        // Opening one level with two vouchers attached must still save the vouchers to
        // Profile_Inventory.
        LevelMap.main.gameObject.AddComponent<OpenLevelHelper>().OpenLevelsInRealProfile(1, new InventoryItemInfo { ItemID = "voucher", Count = 2 });
        Assert.Contains("\"voucher\":2", run.Do("prefs Profile_Inventory"));
    }

    [Fact]
    public void SettingThePreviousMapRefreshesTheLastOpenWorldsCard()
    {
        GameRun run = new GameRun();
        run.Do("wait 2", "click Game/UI/LevelListUI/Worlds");
        ProfileAssistant.main.local_profile.worlds[2].State = MapCardState.Unlocked;
        // With world 2 unlocked behind the open world list, SetPreviousCurrentMap must redraw
        // Map2's card as Unlocked.
        SelectMap.main.SetPreviousCurrentMap();
        Assert.Contains("  Unlocked", run.Do("tree Game/UI/SelectMap/Maps/Map2"));
    }

    [Fact]
    public void APressInsideTheOpenWorldListKeepsItAndOneOutsideClosesIt()
    {
        GameRun run = new GameRun();
        // The touch at 0 768 lands inside the open list and keeps it; the touch at 0 0 lands
        // outside and closes it.
        Assert.Contains("Dropdown List", run.Do("wait 2", "click Game/UI/LevelListUI/WorldsDropDown", "touch 0 768", "tree Game/UI/LevelListUI/WorldsDropDown"));
        Assert.DoesNotContain("Dropdown List", run.Do("touch 0 0", "tree Game/UI/LevelListUI/WorldsDropDown"));
    }
}
