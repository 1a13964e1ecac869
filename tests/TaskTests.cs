/*
 * Checks the map's task list by starting the game from profile JSON and reading the SavedTasks
 * pref, which stores each task as an Id and a State. States move as the tests show. A task whose
 * condition holds is at 1 at start and is counted on the TasksButton. Opening the list moves it to
 * 2, and meeting its goal moves it to 3, after which its object under Game/Tasks is gone. Tasks 1
 * and 9 instead drop back to 0 once their condition ends. GameRun.WithPrefs builds the profile,
 * and the prefs command reads a pref back into the log.
 */
using Xunit;

public class TaskTests
{
    const string Cells = "Game/UI/TaskList/Cells";

    /// <summary>
    /// Levels 1 and 2 are passed at stage 1, 120 seeds are held, and the chest's building state is
    /// 1, which makes task 3 new at start.
    /// </summary>
    const string GiftReady = "{\"Profile_UserID\": \"\", \"Profile_LevelsInfo\": \"{\\\"1\\\":{\\\"Stage\\\":1},\\\"2\\\":{\\\"Stage\\\":1}}\", " +
        "\"Profile_CurrentLevel\": \"{\\\"0\\\":3}\", \"Profile_OpenLevel\": \"{\\\"0\\\":3}\", \"Profile_Inventory\": \"[{},{\\\"seed\\\":120,\\\"life\\\":2}]\", " +
        "\"Profile_BuildingsInfo\": \"{\\\"1\\\":{\\\"Mill\\\":{\\\"State\\\":3},\\\"Chest\\\":{\\\"State\\\":1}}}\"}";

    [Fact]
    public void AtStartTheTasksWhoseConditionIsMetBecomeNewAreSavedAndCounted()
    {
        // No prefs are given, so the run starts on the default profile that the first tests' lists
        // describe.
        GameRun run = new GameRun();
        string started = run.Do("wait 3", "prefs SavedTasks", "tree Game/UI/LevelListUI/TasksButton", "tree Game/Tasks");
        // The whole saved list is compared: tasks 1 and 2 are new, and tasks 3, 4, 7 and 8 are
        // saved at 0, while tasks 5, 6 and 9 do not appear in a default save.
        Assert.Contains("SavedTasks = [{\"Id\":1,\"State\":1},{\"Id\":2,\"State\":1},{\"Id\":3,\"State\":0},{\"Id\":4,\"State\":0},{\"Id\":7,\"State\":0},{\"Id\":8,\"State\":0}]", started);
        // The badge count equals the number of tasks saved at state 1, here the two of tasks 1 and
        // 2.
        Assert.Contains("Count [TextMeshProUGUI] \"2\"", started);
        // Each task that shows has an object under Game/Tasks whose component names its logic
        // type.
        Assert.Contains("TaskCurrentLevel(Clone) [TaskLogicCurrentLevel]", started);
    }

    [Fact]
    public void OpeningTheListShowsTheNewTasksAndClearsTheBadge()
    {
        GameRun run = new GameRun();
        // Opening the list reads the cells, the button and the saved states in one Do, all after
        // the one-second wait.
        string list = run.Do("wait 3", "click Game/UI/LevelListUI/TasksButton", "wait 1", "tree " + Cells, "tree Game/UI/LevelListUI/TasksButton", "prefs SavedTasks");
        Assert.Contains("Title [TextMeshProUGUI] \"Pass level 1\"", list);
        Assert.Contains("Title [TextMeshProUGUI] \"Get three stars on levels 1-2\"", list);
        // The badge goes away once no task is left at state 1.
        Assert.DoesNotContain("Badge", list);
        Assert.Contains("{\"Id\":1,\"State\":2},{\"Id\":2,\"State\":2}", list);
    }

    [Fact]
    public void ClickingATaskHighlightsItsTargetAndASecondClickHidesIt()
    {
        GameRun run = new GameRun();
        // Clicking a cell spawns a TaskEffect object at the scene root, so it is read by that name
        // and not under the list.
        string shown = run.Do("wait 3", "click Game/UI/LevelListUI/TasksButton", "wait 1", "click " + Cells + "/TaskCell(Clone)", "wait 2", "tree TaskEffect(Clone)");
        Assert.Contains("TaskAsistant: ShowTaskEffect", shown);
        Assert.Contains("TaskEffect(Clone) [TaskEffect, SpriteAlpha, Animation]", shown);

        // A second click on the same cell hides both the task's target and its effect.
        string hidden = run.Do("click " + Cells + "/TaskCell(Clone)", "wait 1");
        Assert.Contains("TaskLogicBase: Hide", hidden);
        Assert.Contains("TaskAsistant: HideTaskEffect", hidden);
    }

    [Fact]
    public void ATapOnThePanelsEmptyAreaHidesItAndReachesTheMap()
    {
        GameRun run = new GameRun();
        // The empty area closes the panel and passes the tap on, so the map's level 1 loads at
        // stage 0.
        string tapped = run.Do("wait 3", "click Game/UI/LevelListUI/TasksButton", "wait 1", "click Game/UI/TaskList/EmptyArea", "wait 2", "tree Game/UI/TaskList");
        Assert.Contains("Load level 1, stage 0", tapped);
        Assert.Contains("not active: Game/UI/TaskList", tapped);
    }

    [Fact]
    public void ClaimingTheGiftChestFinishesItsTask()
    {
        GameRun run = GameRun.WithPrefs(GiftReady);
        Assert.Contains("{\"Id\":3,\"State\":1}", run.Do("wait 3", "prefs SavedTasks"));

        // The chest opens from its map position at 1 2; claiming it takes task 3 from 1 to 3 and
        // removes the TaskCharacter object.
        string claimed = run.Do("touch 1 2", "wait 2", "click Game/UI/win_Getting_Bonus/Claim", "wait 2", "prefs SavedTasks", "tree Game/Tasks");
        Assert.Contains("{\"Id\":3,\"State\":3}", claimed);
        Assert.DoesNotContain("TaskCharacter(Clone)", claimed);
    }

    [Fact]
    public void ASecondStartKeepsTheSavedStates()
    {
        GameRun run = new GameRun();
        run.Do("wait 3", "click Game/UI/LevelListUI/TasksButton", "wait 1");
        run.Quit();
        // A second run from the same prefs file starts with tasks 1 and 2 still at 2, so there is
        // no badge, as there is no task at state 1.
        string again = new GameRun(run.PrefsFile).Do("wait 3", "prefs SavedTasks", "tree Game/UI/LevelListUI/TasksButton");
        Assert.Contains("{\"Id\":1,\"State\":2},{\"Id\":2,\"State\":2}", again);
        Assert.DoesNotContain("Badge", again);
    }

    [Fact]
    public void ThreeStarsOnTheTasksLevelsFinishIt()
    {
        // Both levels are at stage 3 and task 2 is saved at 1, so the check at start finishes it
        // before any input.
        GameRun run = GameRun.WithPrefs("{\"Profile_UserID\": \"\", \"Profile_LevelsInfo\": \"{\\\"1\\\":{\\\"Stage\\\":3},\\\"2\\\":{\\\"Stage\\\":3}}\", " +
            "\"Profile_CurrentLevel\": \"{\\\"0\\\":3}\", \"Profile_OpenLevel\": \"{\\\"0\\\":3}\", \"SavedTasks\": \"[{\\\"Id\\\":2,\\\"State\\\":1}]\"}");
        string done = run.Do("wait 3", "prefs SavedTasks", "tree Game/Tasks");
        Assert.Contains("{\"Id\":2,\"State\":3}", done);
        Assert.DoesNotContain("TaskLevelsCoins(Clone)", done);
    }

    [Fact]
    public void ABuildingThatCanBeBoughtIsANewTaskAndBuyingItFinishesIt()
    {
        // With level 1 passed and 150 seeds, task 4 is new at start.
        GameRun run = GameRun.WithPrefs("{\"Profile_UserID\": \"\", \"Profile_LevelsInfo\": \"{\\\"1\\\":{\\\"Stage\\\":1}}\", \"Profile_Inventory\": \"[{},{\\\"seed\\\":150}]\"}");
        Assert.Contains("{\"Id\":4,\"State\":1}", run.Do("wait 3", "prefs SavedTasks"));

        // The building at 3 -2 is bought through its popup; after the six-second wait, task 4 is
        // at 3 and its object is gone.
        string bought = run.Do("touch 3 -2", "wait 1", "click Game/UI/BuyBuilding/BuyBuildings/Buy", "wait 6", "prefs SavedTasks", "tree Game/Tasks");
        Assert.Contains("{\"Id\":4,\"State\":3}", bought);
        Assert.DoesNotContain("TaskBuilding(Clone)", bought);
    }

    [Fact]
    public void WhenTheLastCharacterIsHelpedTheResidentsTaskIsDone()
    {
        GameRun run = AltarTests.WorldTwo("2,5,5,5", 250);
        string traded = run.Do("wait 2", "click Game/UI/LevelListUI/Worlds", "click Game/UI/SelectMap/Maps/Map2", "wait 2", "prefs SavedTasks", "touch 1 -3", "wait 3",
            "click Game/UI/AltarTrading/CharactersConverted/Buy", "wait 5", "prefs SavedTasks");
        Assert.Contains("{\"Id\":5,\"State\":1}", traded);
        Assert.Contains("{\"Id\":5,\"State\":3}", traded);
    }

    [Fact]
    public void AMineThatCanBeBoughtIsANewTaskAndOnceBoughtAndUpgradedItCountsForTheWorld()
    {
        GameRun run = GameRun.WithPrefs("{\"Profile_UserID\": \"\", \"Profile_LevelsInfo\": \"{\\\"1\\\":{\\\"Stage\\\":1}}\", \"Profile_Inventory\": \"[{},{\\\"seed\\\":150}]\", " +
            "\"Profile_BuildingsInfo\": \"{\\\"1\\\":{\\\"Mill\\\":{\\\"State\\\":3}}}\"}");
        // Task 8 shows once map 1 is chosen from the worlds list.
        Assert.Contains("{\"Id\":8,\"State\":1}", run.Do("wait 3", "click Game/UI/LevelListUI/Worlds", "click Game/UI/SelectMap/Maps/Map1", "wait 2", "prefs SavedTasks"));

        // One purchase at 5 3 finishes task 8, starts the world's all-mines achievement, and saves
        // the Sawmill as Purchased.
        string bought = run.Do("touch 5 3", "wait 1", "click Game/UI/BuyBuilding/BuyBuildings/Buy", "wait 3", "prefs SavedTasks", "prefs SavedAchiev", "prefs Profile_BuildingsInfo");
        Assert.Contains("{\"Id\":8,\"State\":3}", bought);
        Assert.Contains("{\"Id\":\"WorldSecondary_SecBuildAllMines__1\",\"CurrState\":1,", bought);
        Assert.Contains("\"Sawmill\":{\"State\":" + (int)BuildingState.Purchased, bought);

        // Touching the same mine again opens its upgrade popup, and upgrading moves the second
        // achievement to state 1.
        string upgraded = run.Do("touch 5 3", "wait 1", "click Game/UI/UpgradeMine/Upgrade", "wait 1", "prefs SavedAchiev");
        Assert.Contains("{\"Id\":\"WorldSecondary_SecModernAllMines__1\",\"CurrState\":1,", upgraded);
    }

    [Fact]
    public void WinningTheLevelThatCarriesTheBuildingsItemFinishesTheItemsTaskAndPassesTheCurrentLevelsTask()
    {
        GameRun run = GameRun.WithPrefs("{\"Profile_UserID\": \"\", \"Profile_LevelsInfo\": \"{\\\"1\\\":{\\\"Stage\\\":1},\\\"2\\\":{\\\"Stage\\\":1}}\", " +
            "\"Profile_CurrentLevel\": \"{\\\"0\\\":3}\", \"Profile_OpenLevel\": \"{\\\"0\\\":3}\", \"Profile_BuildingsInfo\": \"{\\\"1\\\":{\\\"Mill\\\":{\\\"State\\\":3}}}\"}");
        // No SavedTasks are given, and with the mill state given, tasks 7 and 8 are new at start
        // as well.
        Assert.Contains("[{\"Id\":1,\"State\":1},{\"Id\":2,\"State\":1},{\"Id\":3,\"State\":0},{\"Id\":4,\"State\":0},{\"Id\":7,\"State\":1},{\"Id\":8,\"State\":1}]", run.Do("wait 3", "prefs SavedTasks"));

        // Level 3, the current level, opens at 4 0 by the two-units-apart layout, and YouWinHack
        // wins it. Task 1 then falls back to 0 as the current level moves on, and task 7 finishes.
        string won = run.Do("touch 4 0", "wait 2", "send Game YouWinHack", "wait 0.5", "click Game/UI/WinAward/OK", "wait 6", "prefs SavedTasks");
        Assert.Contains("{\"Id\":1,\"State\":0}", won);
        Assert.Contains("{\"Id\":7,\"State\":3}", won);
    }

    [Fact]
    public void TradingWithTheTraderFinishesTheAltarsTask()
    {
        GameRun run = GameRun.WithPrefs("{\"Profile_UserID\": \"\", \"Profile_CurrentMap\": 2, \"Profile_Worlds\": \"{\\\"1\\\":{\\\"State\\\":3},\\\"2\\\":{\\\"State\\\":1}}\", " +
            "\"Profile_CurrentLevel\": \"{\\\"0\\\":8}\", \"Profile_OpenLevel\": \"{\\\"0\\\":8}\", \"Profile_LevelsInfo\": \"{\\\"6\\\":{\\\"Stage\\\":1},\\\"7\\\":{\\\"Stage\\\":1}}\", " +
            "\"Profile_Inventory\": \"[{},{\\\"seed\\\":250}]\", \"Profile_BuildingsInfo\": \"{\\\"2\\\":{\\\"Trader\\\":{\\\"State\\\":2}}}\", \"SavedTasks\": \"[{\\\"Id\\\":6,\\\"State\\\":1}]\"}");
        // The trader's popup opens at 1 -3 on map 2, and its Buy finishes task 6 and removes the
        // altar task's object.
        string traded = run.Do("wait 3", "touch 1 -3", "wait 3", "click Game/UI/AltarTrading/CharactersConverted/Buy", "wait 5", "prefs SavedTasks", "tree Game/Tasks");
        Assert.Contains("{\"Id\":6,\"State\":3}", traded);
        Assert.DoesNotContain("TaskAltar", traded);
    }

    [Fact]
    public void TheChestsTaskIsNewWhileAChestWaitsAndGoesOnceItIsOpened()
    {
        GameRun run = AltarTests.WorldTwo("2,2,5,6", 250);
        Assert.Contains("{\"Id\":9,\"State\":1}", run.Do("wait 3", "prefs SavedTasks"));

        string opened = run.Do("touch 5 -3", "wait 3", "click Game/UI/AltarChest/CharactersChest/Buy", "wait 1", "click Game/UI/AltarChest/CharactersChest/OK", "wait 3", "prefs SavedTasks");
        // Opening the waiting chest sends task 9 back to 0, not to 3.
        Assert.Contains("{\"Id\":9,\"State\":0}", opened);
    }
}
