/*
 * Plays world progression scenarios end to end. Each test seeds a GameRun with prefs JSON whose
 * profile fields are strings of nested JSON, then drives map touches, clicks and waits, and checks
 * prefs lines and UI tree dumps. Some steps reach into live singletons (ProfileAssistant.main,
 * LevelMap.main, SessionAssistant.main) to move a date or force a win, so they come after the run
 * has started. Two seeded profiles are shared as constants, and the second builds on the first.
 */
using System;
using UnityEngine;
using Xunit;

public class WorldTests
{
    /// <summary>
    /// World 1 with every level passed, its buildings but the air station done, level 5 current and
    /// the coins for the air station.
    /// </summary>
    const string WorldOneToFinish = "{\"Profile_UserID\": \"\", \"Profile_CurrentLevel\": \"{\\\"0\\\":5}\", \"Profile_OpenLevel\": \"{\\\"0\\\":5}\", " +
        "\"Profile_LevelsInfo\": \"{\\\"1\\\":{\\\"Stage\\\":1},\\\"2\\\":{\\\"Stage\\\":1},\\\"3\\\":{\\\"Stage\\\":1},\\\"4\\\":{\\\"Stage\\\":1},\\\"5\\\":{\\\"Stage\\\":1}," +
        "\\\"3001\\\":{\\\"Stage\\\":1},\\\"3002\\\":{\\\"Stage\\\":1},\\\"3003\\\":{\\\"Stage\\\":1}}\", \"Profile_Inventory\": \"[{},{\\\"seed\\\":250,\\\"life\\\":3}]\", " +
        "\"Profile_BuildingsInfo\": \"{\\\"1\\\":{\\\"Mill\\\":{\\\"State\\\":3},\\\"Bridge\\\":{\\\"State\\\":3},\\\"OldTree\\\":{\\\"State\\\":6},\\\"Woodsman\\\":{\\\"State\\\":6}}}\"}";

    /// <summary>
    /// WorldOneToFinish, with world 2's levels passed too, its characters helped but the trader and
    /// the coins for the trade.
    /// </summary>
    const string BothWorldsToFinish = "{\"Profile_UserID\": \"\", \"Profile_CurrentLevel\": \"{\\\"0\\\":5}\", \"Profile_OpenLevel\": \"{\\\"0\\\":5}\", " +
        "\"Profile_LevelsInfo\": \"{\\\"1\\\":{\\\"Stage\\\":1},\\\"2\\\":{\\\"Stage\\\":1},\\\"3\\\":{\\\"Stage\\\":1},\\\"4\\\":{\\\"Stage\\\":1},\\\"5\\\":{\\\"Stage\\\":1}," +
        "\\\"3001\\\":{\\\"Stage\\\":1},\\\"3002\\\":{\\\"Stage\\\":1},\\\"3003\\\":{\\\"Stage\\\":1},\\\"6\\\":{\\\"Stage\\\":1},\\\"7\\\":{\\\"Stage\\\":1},\\\"8\\\":{\\\"Stage\\\":1}}\", " +
        "\"Profile_Inventory\": \"[{},{\\\"seed\\\":350,\\\"life\\\":3}]\", \"Profile_BuildingsInfo\": \"{\\\"1\\\":{\\\"Mill\\\":{\\\"State\\\":3},\\\"Bridge\\\":{\\\"State\\\":3}," +
        "\\\"OldTree\\\":{\\\"State\\\":6},\\\"Woodsman\\\":{\\\"State\\\":6}},\\\"2\\\":{\\\"Trader\\\":{\\\"State\\\":2},\\\"Fairy\\\":{\\\"State\\\":6},\\\"Hermit\\\":{\\\"State\\\":6},\\\"Portal\\\":{\\\"State\\\":2}}}\"}";

    [Fact]
    public void TheAirStationFinishesWorldOneAndWorldTwosFirstLevelPlays()
    {
        GameRun run = GameRun.WithPrefs(WorldOneToFinish);
        // The prefs are printed before Award_AirStation is closed, so they show the state right
        // after the purchase.
        string bought = run.Do("wait 4", "touch 9 2", "wait 1", "click Game/UI/BuyBuilding/BuyBuildings/Buy", "wait 4", "prefs Profile_OpenLevel",
            "prefs Profile_CurrentLevel", "prefs Profile_GameCompleted", "click Game/UI/Award_AirStation/Back", "wait 1", "tree Game/UI/GameFinish");
        // Finishing world 1 moves both OpenLevel and CurrentLevel from 5 to 6 and sets
        // GameCompleted.
        Assert.Contains("Profile_OpenLevel = {\"0\":6}", bought);
        Assert.Contains("Profile_CurrentLevel = {\"0\":6}", bought);
        Assert.Contains("Profile_GameCompleted = 1", bought);
        Assert.Contains("Claim [Button", bought);

        // From GameFinish the player picks Map2, touches a level and plays it; the output must
        // name level 6.
        string played = run.Do("click Game/UI/GameFinish/Claim", "wait 2", "click Game/UI/SelectMap/Maps/Map2", "wait 3",
            "touch 0 0", "wait 2", "click Game/UI/LevelSelectedPopUp/Play", "wait 1");
        Assert.Contains("Level 6 starts", played);
    }

    [Fact]
    public void AfterWorldOneHelpingWorldTwosLastCharacterFinishesItAndTheStoneComesHome()
    {
        GameRun run = GameRun.WithPrefs(BothWorldsToFinish);
        // Repeats the world 1 finish from the first test, ending on Map2.
        run.Do("wait 4", "touch 9 2", "wait 1", "click Game/UI/BuyBuilding/BuyBuildings/Buy", "wait 4", "click Game/UI/Award_AirStation/Back", "wait 1",
            "click Game/UI/GameFinish/Claim", "wait 2", "click Game/UI/SelectMap/Maps/Map2", "wait 4");
        // The altar purchase completes world 2, and GameFinish then shows a count of 1000.
        string finished = run.Do("touch 1 -3", "wait 3", "click Game/UI/AltarTrading/CharactersConverted/Buy", "wait 5", "tree Game/UI/GameFinish");
        Assert.Contains("Count [TextMeshProUGUI] \"1000\"", finished);

        // After Claim and a 7 second wait, neither dump may hold a "not active" line: Stone1 and
        // the dialog cloud must both be active.
        string flown = run.Do("click Game/UI/GameFinish/Claim", "wait 7", "tree Game/UI/LevelList/Map2(Clone)/Portal/Stone1", "tree Game/DialogCloudSmallRight");
        Assert.Contains("Text [TextMeshProUGUI] \"A stone has come home\"", flown);
        Assert.DoesNotContain("not active", flown);
    }

    [Fact]
    public void WhenTheFreeTripIsOverTheWorldIsLockedAndTheNextTripCostsVouchers()
    {
        // FirstTraveling set to 1 with three vouchers, so FreeTravel can open Map2 without paying.
        GameRun run = GameRun.WithPrefs("{\"Profile_UserID\": \"\", \"Profile_FirstTraveling\": 1, \"Profile_Inventory\": \"[{},{\\\"voucher\\\":3}]\"}");
        run.Do("wait 2", "click Game/UI/LevelListUI/Worlds", "click Game/UI/SelectMap/Maps/Map2", "click Game/UI/UseVouchers/FreeTravel", "wait 3");
        // Moving world 2's OpenDate one second into the past lets the test reach the expired state
        // without waiting in real time.
        ProfileAssistant.main.local_profile.worlds[2].OpenDate = DateTime.Now.AddSeconds(-1);

        string over = run.Do("click Game/UI/LevelListUI/Play", "wait 1", "tree Game/UI/SelectMap/Maps/Map2", "click Game/UI/SelectMap/Maps/Map2", "tree Game/UI/UseVouchers");
        // With carriage returns removed, the match checks that Locked is the line directly under
        // the Map2 card.
        Assert.Contains("Map2 [Button, ButtonSound, SelectMapCard]\n  Locked\n", over.Replace("\r", ""));
        Assert.Contains("PayVouchers [Button", over);

        // Paying makes map 2 current and spends one voucher, leaving 3 - 1 = 2.
        string paid = run.Do("click Game/UI/UseVouchers/PayVouchers", "wait 3", "prefs Profile_CurrentMap", "prefs Profile_Inventory", "prefs Profile_Worlds");
        Assert.Contains("Profile_CurrentMap = 2", paid);
        Assert.Contains("\"2\":{\"State\":2,", paid);
        Assert.Contains("Profile_Inventory = [{},{\"voucher\":2}]", paid);
    }

    [Fact]
    public void ANewProfileTakesTheCameraTourThenSeesTheFirstLevelTutorialOnce()
    {
        // A profile with an empty WorldFirstVisits dict takes the first-visit path.
        GameRun run = GameRun.WithPrefs("{\"Profile_WorldFirstVisits\": \"{}\"}");
        run.Do("wait 2.3");
        // Partway through the tour the camera sits at x > 1 and map interaction is off.
        Assert.True(LevelMap.main.mapCamera.transform.position.x > 1f);
        Assert.False(ZXInteraction.IsEnabled);

        string shown = run.Do("wait 4", "tree Game/UI/MapTutorial/TutorialWindow", "prefs Profile_WorldFirstVisits");
        Assert.Contains("Text [TextMeshProUGUI] \"Your journey starts here: play the first level\"", shown);
        Assert.Contains("Profile_WorldFirstVisits = {\"1\":1}", shown);
        // When the tutorial shows, the camera is back at the origin and world 1 is stored as
        // visited.
        Assert.Equal(Vector2.zero, (Vector2)LevelMap.main.mapCamera.transform.position);
        run.Do("click Game/UI/MapTutorial/Continue", "wait 1");
        run.Quit();

        GameRun second = new GameRun(run.PrefsFile);
        // World 1 is already recorded in the saved prefs, so after 6 seconds the tutorial window
        // is still inactive.
        Assert.Contains("not active: Game/UI/MapTutorial/TutorialWindow", second.Do("wait 6", "tree Game/UI/MapTutorial/TutorialWindow"));
    }

    [Fact]
    public void BackFromAPageOpenedAfterTheVouchersFlightLandsOnTheHud()
    {
        GameRun run = GameRun.WithPrefs("{\"Profile_UserID\": \"\", \"Profile_LevelsInfo\": \"{\\\"1\\\":{\\\"Stage\\\":1}}\", \"Profile_Inventory\": \"[{},{\\\"seed\\\":150}]\"}");
        // With 150 seed, the purchase leads into the vouchers flight; after 8 seconds the
        // inventory holds 2 vouchers.
        string flown = run.Do("wait 3", "touch 3 -2", "wait 1", "click Game/UI/BuyBuilding/BuyBuildings/Buy", "wait 8", "prefs Profile_Inventory");
        Assert.Contains("\"voucher\":2", flown);

        // Going Back from Settings must end on the HUD: the Settings button is present and
        // LevelListUIVouchers stays inactive.
        string back = run.Do("click Game/UI/LevelListUI/Settings", "click Game/UI/Settings/Back", "wait 1", "tree Game/UI/LevelListUI/Settings", "tree Game/UI/LevelListUIVouchers");
        Assert.Contains("Settings [Button", back);
        Assert.Contains("not active: Game/UI/LevelListUIVouchers", back);
    }

    [Fact]
    public void TravellingBetweenWorldsThrowsNothing()
    {
        // Two worlds are seeded in Profile_Worlds, with level 7 both current and open, for a Map2,
        // Map1, Map2 round trip.
        GameRun run = GameRun.WithPrefs("{\"Profile_UserID\": \"\", \"Profile_Worlds\": \"{\\\"1\\\":{\\\"State\\\":1},\\\"2\\\":{\\\"State\\\":1}}\", " +
            "\"Profile_CurrentLevel\": \"{\\\"0\\\":7}\", \"Profile_OpenLevel\": \"{\\\"0\\\":7}\"}");
        string travelled = run.Do("wait 2", "click Game/UI/LevelListUI/Worlds", "click Game/UI/SelectMap/Maps/Map2", "wait 3", "click Game/UI/LevelListUI/Worlds",
            "click Game/UI/SelectMap/Maps/Map1", "wait 3", "click Game/UI/LevelListUI/Worlds", "click Game/UI/SelectMap/Maps/Map2", "wait 3", "tree Game/UI/LevelList");
        // The dump must hold no Exception text and must show Map2(Clone) loaded under LevelList.
        Assert.DoesNotContain("Exception", travelled);
        Assert.Contains("Map2(Clone) [LevelMap", travelled);
    }

    [Fact]
    public void TheDailyBadgeShowsWhenTheCountdownEnds()
    {
        // The pref stores DateTime.ToBinary of one day ahead, so the countdown is running and the
        // badge is hidden.
        GameRun run = GameRun.WithPrefs("{\"Profile_UserID\": \"\", \"Profile_DailyRaward\": \"" + DateTime.Now.AddDays(1).ToBinary() + "\"}");
        Assert.Contains("not active: Game/UI/LevelListUI/DailyBonusTime/Badge", run.Do("wait 1", "tree Game/UI/LevelListUI/DailyBonusTime/Badge"));

        // A target one second ahead makes the countdown end while the test is running.
        ProfileAssistant.main.local_profile.daily_raward = DateTime.Now.AddSeconds(1);
        TMPro.TextMeshProUGUI time = EngineHost.Find("Game/UI/LevelListUI/DailyBonusTime").GetComponent<TMPro.TextMeshProUGUI>();
        run.Do("click Game/UI/LevelListUI/Settings", "wait 0.5");
        // Clearing the label makes any write to it during the next wait visible.
        time.text = "";
        run.Do("wait 0.5");
        Assert.Equal("", time.text); // hidden, the countdown stops
        run.Do("click Game/UI/Settings/Back", "wait 0.2");
        // Real time passes here, so DateTime.Now moves beyond the one-second target set above.
        System.Threading.Thread.Sleep(1200);
        Assert.Contains("Badge [TextMeshProUGUI] \"1\"", run.Do("wait 0.2", "tree Game/UI/LevelListUI/DailyBonusTime"));
    }

    [Fact]
    public void WinningWorldTwosLastLevelFinishesItAfterTheWinsWindows()
    {
        GameRun run = AltarTests.WorldTwo("6,6,6,2", 0, allPassed: true, sevenPassed: false);
        // The touch opens a level popup, Play starts the level, and YouWinHack then forces the
        // win.
        run.Do("wait 2", "touch 2 0", "wait 2", "click Game/UI/LevelSelectedPopUp/Play", "wait 1");
        SessionAssistant.main.YouWinHack();
        // GameFinish must stay closed while WinAward is up, and opens only after OK.
        Assert.Contains("not active: Game/UI/GameFinish", run.Do("wait 3", "tree Game/UI/GameFinish"));
        Assert.Contains("Claim [Button", run.Do("click Game/UI/WinAward/OK", "wait 6", "tree Game/UI/GameFinish"));
        // After Claim, the Map2 card in SelectMap shows Done.
        Assert.Contains("Done", run.Do("click Game/UI/GameFinish/Claim", "wait 1", "tree Game/UI/SelectMap/Maps/Map2"));
    }
}
