/*
 * Tests of the collections album, its tab badges and its chest sets. Most of them start from
 * StartWithBuildings, which puts world 1 at level 5 with levels 1 to 4 passed and writes the given
 * buildings and inventory into the prefs JSON. They then drive the game through GameRun.Do and
 * check the text it returns. Count and the regular expressions read that text: Count tallies exact
 * component lines, and the patterns check the order of titles and states in a hierarchy dump, with
 * \r removed so that \n matches whatever the line endings are. One test quits a run and starts a
 * second GameRun on the first one's PrefsFile to check what was saved.
 */
using System.Text.RegularExpressions;
using Xunit;

public class CollectionTests
{
    const string Album = "Game/UI/Collections";
    const string Card = "CollectionCard(Clone)";
    const string Chests = "Game/UI/CollectionChest";
    /// <summary>
    /// A set clone under the chests' Sets; in the claim test it is the Old tree set, the one listed
    /// first with a Claim button.
    /// </summary>
    const string FirstSet = Chests + "/Sets/CollectionSet(Clone)";

    /// <summary>
    /// World 1 with the buildings in the states given (the Village set is the Mill and the Bridge,
    /// the Forest set the OldTree and the AirStation).
    /// </summary>
    static GameRun StartWithBuildings(string buildings, string inventory = "[]")
    {
        // The buildings and inventory are given with plain quotes and escaped here, because they
        // sit inside prefs values that are JSON strings; "Mill":{"State":3} ends up inside world
        // 1's object as {\"Mill\":{\"State\":3}}.
        return GameRun.WithPrefs("{\"Profile_UserID\": \"\", \"Profile_OpenLevel\": \"{\\\"0\\\":5}\", \"Profile_CurrentLevel\": \"{\\\"0\\\":5}\", " +
            "\"Profile_LevelsInfo\": \"{\\\"1\\\":{\\\"Stage\\\":1},\\\"2\\\":{\\\"Stage\\\":1},\\\"3\\\":{\\\"Stage\\\":1},\\\"4\\\":{\\\"Stage\\\":1}}\", " +
            "\"Profile_BuildingsInfo\": \"{\\\"1\\\":{" + buildings.Replace("\"", "\\\"") + "}}\", \"Profile_Inventory\": \"" + inventory.Replace("\"", "\\\"") + "\"}");
    }

    static int Count(string text, string part)
    {
        // Escaping the part makes brackets, parentheses and dots match literally, so a line such
        // as "Locked [Button, ButtonSound]" is counted as plain text; matches do not overlap.
        return Regex.Matches(text, Regex.Escape(part)).Count;
    }

    [Fact]
    public void TheAlbumMakesACardPerCollectableAndANewlyOpenedCardUnlocksOnce()
    {
        GameRun run = StartWithBuildings("\"Mill\":{\"State\":3}");
        string opened = run.Do("wait 3", "click Game/UI/LevelListUI/Collections", "click " + Album + "/Tabs/BuildingsTab", "wait 2",
            "tree " + Album + "/Buildings", "tree " + Album + "/Obstacles", "tree " + Album + "/Characters", "prefs Profile_Collections");
        // One UNLOCK, because only the Mill is newly opened; four cards across the three pages,
        // three of them locked.
        Assert.Equal(1, Count(opened, "UNLOCK"));
        Assert.Equal(4, Count(opened, Card + " [Animation, Button, CollectionOnPageItem]"));
        // (?s) lets the dot cross lines; the pattern allows no Locked between the Mill and Bridge
        // titles and needs one after Bridge, so the Mill's card is open and the Bridge's is
        // locked.
        Assert.Matches("(?s)\"Mill\"((?!Locked).)*\"Bridge\".*Locked", opened);
        Assert.Equal(3, Count(opened, "Locked [Button, ButtonSound]"));
        // The first opening saves the Mill's card at State 1 and the Bridge and AirStation cards
        // at 0.
        Assert.Contains("Profile_Collections = {\"Mill\":{\"State\":1},\"Bridge\":{\"State\":0},\"AirStation\":{\"State\":0}}", opened);

        // Reopening after Back must not play the unlock again; only the Buildings page is dumped
        // now, which holds two of the three locked cards counted before.
        string again = run.Do("click " + Album + "/Back", "wait 1", "click Game/UI/LevelListUI/Collections", "click " + Album + "/Tabs/BuildingsTab", "wait 2", "tree " + Album + "/Buildings");
        Assert.DoesNotContain("UNLOCK", again);
        Assert.Equal(2, Count(again, "Locked [Button, ButtonSound]"));
    }

    [Fact]
    public void OpeningATabClearsItsBadge()
    {
        GameRun run = StartWithBuildings("\"Mill\":{\"State\":3}");
        // ActivateCounter sent to the Obstacles tab raises its badge to 1 before the album is
        // opened.
        string raised = run.Do("wait 3", "send " + Album + "/Tabs/ObstaclesTab ActivateCounter", "click Game/UI/LevelListUI/Collections",
            "tree " + Album + "/Tabs/ObstaclesTab");
        Assert.Contains("Badge [TextMeshProUGUI] \"1\"", raised);

        // Clicking the tab turns its toggle on, removes the badge and saves the
        // CollectionsObstaclesPanel counter as -1.
        string cleared = run.Do("click " + Album + "/Tabs/ObstaclesTab", "tree " + Album + "/Tabs/ObstaclesTab", "prefs WorldNotificationCounters");
        Assert.Contains("ObstaclesTab [Toggle, ToggleSound, WorldNotificationCounter, WorldNotificationCounterChanger] on", cleared);
        Assert.DoesNotContain("Badge", cleared);
        Assert.Contains("\"CollectionsObstaclesPanel\":{\"value\":-1}", cleared);
    }

    [Fact]
    public void AWorldWithoutObstaclesDisablesTheirTab()
    {
        // World 2 is current, with world 1 at State 3 and world 2 at State 1, and no buildings or
        // levels are saved.
        GameRun run = GameRun.WithPrefs("{\"Profile_UserID\": \"\", \"Profile_CurrentMap\": 2, \"Profile_Worlds\": \"{\\\"1\\\":{\\\"State\\\":3},\\\"2\\\":{\\\"State\\\":1}}\"}");
        // Clicking the Obstacles tab leaves it off and its page without cards; GameObject.Find
        // then checks that the toggle itself is not interactable.
        string album = run.Do("wait 3", "click Game/UI/LevelListUI/Collections", "click " + Album + "/Tabs/ObstaclesTab", "tree " + Album);
        Assert.Contains("ObstaclesTab [Toggle, ToggleSound, WorldNotificationCounter, WorldNotificationCounterChanger] off", album);
        Assert.DoesNotContain(Card, run.Do("tree " + Album + "/Obstacles"));
        Assert.False(UnityEngine.GameObject.Find("ObstaclesTab").GetComponent<UnityEngine.UI.Toggle>().interactable);
    }

    [Fact]
    public void AnUnlockedCardOpensItsPopupAndALockedOneItsHint()
    {
        GameRun run = StartWithBuildings("\"Mill\":{\"State\":3}");
        // Clicking the first card on the Buildings page, the Mill's, opens the item popup with its
        // title and description.
        string popup = run.Do("wait 3", "click Game/UI/LevelListUI/Collections", "click " + Album + "/Tabs/BuildingsTab", "wait 2",
            "click " + Album + "/Buildings/Cards/" + Card, "wait 0.5", "tree Game/UI/win_CollectionItem");
        Assert.Contains("Title [TextMeshProUGUI] \"Mill\"", popup);
        Assert.Contains("Description [TextMeshProUGUI] \"The mill grinds the valley's grain\"", popup);

        // After Back, clicking the Locked part of the obstacle card shows a hint cloud; map
        // interaction is off while it shows and back on three seconds later.
        string hint = run.Do("click Game/UI/win_CollectionItem/Back", "wait 1.5", "click " + Album + "/Obstacles/Cards/" + Card + "/Locked", "wait 0.5", "tree Game/DialogCloudSmallRight");
        Assert.Contains("Text [TextMeshProUGUI] \"Open it on the map to add it to the album\"", hint);
        Assert.False(ZXInteraction.IsEnabled);
        run.Do("wait 3");
        Assert.True(ZXInteraction.IsEnabled);
    }

    [Fact]
    public void ClaimingACompletedSetPaysItsRewardsOnceAndIsKeptAfterASecondStart()
    {
        // Mill, OldTree and AirStation are opened, but not the Bridge, with 10 seed to start;
        // going by the summary above, the Forest set is whole and the Village set lacks the
        // Bridge.
        GameRun first = StartWithBuildings("\"Mill\":{\"State\":3},\"OldTree\":{\"State\":6},\"AirStation\":{\"State\":3}", "[{},{\"seed\":10}]");
        string sets = first.Do("wait 3", "click Game/UI/LevelListUI/Collections", "click " + Album + "/Chests", "wait 2.5", "tree " + Chests + "/Sets").Replace("\r", "");
        Assert.Equal(2, Count(sets, "CollectionSet(Clone) [CollectionChestGroup]"));
        // Two sets: the Old tree set first, opened, with Claim on the next line at four spaces,
        // then the Bridge set, closed.
        Assert.Matches("(?s)Old tree.*ChestOpened\n    Claim.*Bridge.*ChestClosed\n", sets);

        string claimed = first.Do("click " + FirstSet + "/Claim", "wait 1", "tree Game/UI/win_MixAwardCollection", "prefs Profile_Inventory",
            "prefs Profile_CollectionsChestGroup", "prefs WorldNotificationCounters");
        // Claiming shows the mixed award with 150 seed and 2 lives, and pays it: 10 + 150 = 160
        // seed.
        Assert.Contains("seed\n        Icon [Image] <seed>\n        Count [TextMeshProUGUI] \"150\"", claimed.Replace("\r", ""));
        Assert.Contains("life\n        Icon [Image] <life>\n        Count [TextMeshProUGUI] \"2\"", claimed.Replace("\r", ""));
        Assert.Contains("Profile_Inventory = [{},{\"seed\":160,\"life\":2}]", claimed);
        // The Forest group is saved at State 2 and the chest counter is cleared to -1.
        Assert.Contains("Profile_CollectionsChestGroup = {\"Village\":{\"State\":0},\"Forest\":{\"State\":2}}", claimed);
        Assert.Contains("\"CollectionsChest\":{\"value\":-1}", claimed);
        first.Quit();

        // A new run on the prefs file the first run saved when it quit: the Old tree set now comes
        // after Bridge as ChestCompleted, there is no Claim, and the inventory is still 160 seed
        // and 2 lives, so the reward is not paid twice.
        GameRun second = new GameRun(first.PrefsFile);
        string kept = second.Do("wait 3", "click Game/UI/LevelListUI/Collections", "click " + Album + "/Chests", "wait 2.5", "tree " + Chests + "/Sets", "prefs Profile_Inventory").Replace("\r", "");
        Assert.Matches("(?s)Bridge.*ChestClosed\n.*Old tree.*ChestCompleted\n", kept);
        Assert.DoesNotContain("Claim", kept);
        Assert.Contains("Profile_Inventory = [{},{\"seed\":160,\"life\":2}]", kept);
    }

    [Fact]
    public void AHelpedCharactersCardUnlocksInTheCharactersTab()
    {
        // WorldTwo from AltarTests starts world 2 with 250 coins; touching (1, -3) opens the altar
        // trading popup, and its Buy is pressed before the Characters page is dumped.
        GameRun run = AltarTests.WorldTwo("2,2,2,6", 250);
        string album = run.Do("wait 2", "touch 1 -3", "wait 3", "click Game/UI/AltarTrading/CharactersConverted/Buy", "wait 5",
            "click Game/UI/LevelListUI/Collections", "wait 2", "tree " + Album + "/Characters/Cards").Replace("\r", "");
        Assert.Equal(3, Count(album, Card));
        // Each pattern ties a title to the next three lines: the Trader's card ends with
        // DebugPointsParent and has no Locked cover, while the Fairy's ends with Locked.
        Assert.Matches("Trader\"\n[^\n]*Image\n[^\n]*PopupImage\\(Clone\\)\n[^\n]*DebugPointsParent", album);
        Assert.Matches("Fairy\"\n[^\n]*Image\n[^\n]*PopupImage\\(Clone\\)\n[^\n]*Locked", album);
    }

    [Fact]
    public void BuyingACollectionBuildingRaisesTheCollectionBadges()
    {
        // Level 1 is passed and there are 150 seed and no buildings, so the Collections button
        // starts without a badge.
        GameRun run = GameRun.WithPrefs("{\"Profile_UserID\": \"\", \"Profile_LevelsInfo\": \"{\\\"1\\\":{\\\"Stage\\\":1}}\", \"Profile_Inventory\": \"[{},{\\\"seed\\\":150}]\"}");
        Assert.DoesNotContain("Badge", run.Do("wait 3", "tree Game/UI/LevelListUI/Collections"));

        // Buying the Mill raises the Collections badge to 1, and the buildings page and chest
        // counters to 1 each.
        string bought = run.Do("touch 3 -2", "wait 1", "click Game/UI/BuyBuilding/BuyBuildings/Buy", "wait 6", "tree Game/UI/LevelListUI/Collections", "prefs WorldNotificationCounters");
        Assert.Contains("Badge [TextMeshProUGUI] \"1\"", bought);
        Assert.Contains("\"CollectionsBuildingsPanel\":{\"value\":1}", bought);
        Assert.Contains("\"CollectionsChest\":{\"value\":1}", bought);
    }

    [Fact]
    public void OfCardsSharingANameTheOpenedOneIsShown()
    {
        // Only the Bridge is open; after the tutorial cut scene is discarded, the Bridge's
        // collection attribute is given the Mill's key, so two map buildings share one card key.
        GameRun run = StartWithBuildings("\"Bridge\":{\"State\":3}");
        run.Do("wait 3", "send Game/MapCutScene DiscardTutorial", "wait 1");
        LevelMap.main.mapBuildings.Find(x => x.name == "Bridge").GetBuildingAttributes(CollectionsPageController.CollectionKey).buildKey = "Mill";
        // The card must show the opened Bridge, and only one card on the page is locked.
        string opened = run.Do("click Game/UI/LevelListUI/Collections", "click " + Album + "/Tabs/BuildingsTab", "wait 2", "tree " + Album + "/Buildings");
        Assert.Contains("Title [TextMeshProUGUI] \"Bridge\"", opened);
        Assert.Equal(1, Count(opened, "Locked [Button, ButtonSound]"));
    }

    [Fact]
    public void SettingTheDefaultAttributesAddsNoSecondChestBadgeChanger()
    {
        GameRun run = new GameRun();
        run.Do("wait 2");
        // Adds TestDefBuildingValues to the map and runs its default attribute setup over the
        // buildings that are already loaded.
        LevelMap.main.gameObject.AddComponent<TestDefBuildingValues>().SetDefaultBuildingAttributesForMap();
        UnityEngine.GameObject mill = LevelMap.main.mapBuildings.Find(x => x.name == "Mill").gameObject;
        // Assert.Single with a predicate fails if the Mill has no changer, or more than one, for
        // CollectionsChest.
        Assert.Single(mill.GetComponents<WorldNotificationCounterChanger>(), x => x.CounterName == NotificationCounterNames.CollectionsChest);
    }
}
