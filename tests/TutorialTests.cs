/*
 * Checks the tutorials that MapCutScene plays on the map. A window appears under
 * Game/UI/MapTutorial, a fog mask marks the target, the camera moves to it, and map touches do
 * nothing until the tutorial ends. Tests either start from crafted prefs through StartWith, so
 * that a building asks for its tutorial on start, or send TryShowFirstLevelTutorial and
 * TryShowTutorial as messages. They then end the tutorial with Continue, a click on the target or
 * DiscardTutorial. Shown tutorials are saved in Profile_MapTutorRunDict, which keeps them from
 * showing again.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class TutorialTests
{
    const string Map = "Game/UI/LevelList/Map1(Clone)";
    const string Tutorial = "Game/UI/MapTutorial";
    const string MillText = "Text [TextMeshProUGUI] \"The mill is ready: tap it to build it\"";
    const string FirstLevelText = "Text [TextMeshProUGUI] \"Your journey starts here: play the first level\"";

    static GameRun StartWith(string prefs)
    {
        // A temporary file holds the prefs JSON that the run starts from.
        string file = Path.GetTempFileName();
        File.WriteAllText(file, prefs);
        return new GameRun(file);
    }

    /// <summary>
    /// Level 1 passed and the coins: the mill becomes buyable on the start, and with enough coins it
    /// calls its tutorial. millState 2 starts the mill buyable already, so too few coins call nothing.
    /// </summary>
    static string LevelOnePassed(int coins, int millState = 0)
    {
        // Level 1 is passed at stage 1, and the coins go into the seed field. LevelOnePassed(150)
        // lets the mill call its tutorial at start, while (50, CanPurchase) leaves it buyable with
        // too few coins, so nothing is called.
        return "{\"Profile_UserID\": \"\", \"Profile_LevelsInfo\": \"{\\\"1\\\":{\\\"Stage\\\":1}}\", \"Profile_Inventory\": \"[{},{\\\"seed\\\":" + coins + "}]\", " +
            "\"Profile_BuildingsInfo\": \"{\\\"1\\\":{\\\"Mill\\\":{\\\"State\\\":" + millState + "}}}\"}";
    }

    [Fact]
    public void ABuildingTutorialShowsOnceAndEndsOnAClickOnTheBuilding()
    {
        GameRun run = StartWith(LevelOnePassed(150));
        string shown = run.Do("wait 3", "tree " + Tutorial, "tree Game/MapCutScene/FogMask", "prefs Profile_MapTutorRunDict");
        Assert.Contains(MillText, shown);
        Assert.Contains("FogAlphaQuad(Clone) [FogOfWarAlphaPositioner]", shown);
        // The saved key joins the tutorial's name to the parameter string that the last test reads
        // back, CanPurchaseAfter1Mill0.
        Assert.Contains("\"Tut_BuildingClick2BuyCanPurchaseAfter1Mill0\":1", shown);
        // The camera centres on the mill at 3 -2, the same point touched below to end the
        // tutorial.
        Assert.Equal(new Vector2(3f, -2f), (Vector2)LevelMap.main.mapCamera.transform.position);
        // While the tutorial plays, a touch on level 1 at 0 0 loads nothing.
        Assert.DoesNotContain("Load level", run.Do("touch 0 0", "wait 0.5"));

        // Touching the mill ends the tutorial, removes the black cut-scene sprite and opens the
        // mill's BuyBuilding popup.
        string ended = run.Do("touch 3 -2", "wait 1", "tree " + Tutorial, "tree Game/MapCutScene", "tree Game/UI/BuyBuilding");
        Assert.DoesNotContain("TutorialWindow", ended);
        Assert.DoesNotContain("black [SpriteRenderer]", ended);
        Assert.Contains("TitleText [TextMeshProUGUI] \"Mill\"", ended);
        run.Quit();

        // A new run from the saved prefs shows no tutorial, because its key is already in the run
        // dictionary.
        Assert.DoesNotContain("TutorialWindow", new GameRun(run.PrefsFile).Do("wait 3", "tree " + Tutorial));
    }

    [Fact]
    public void ContinueEndsATutorialThatWaitsForAnyClick()
    {
        GameRun run = new GameRun();
        string shown = run.Do("wait 2", "send " + Map + " TryShowFirstLevelTutorial", "wait 2", "tree " + Tutorial);
        Assert.Contains(FirstLevelText, shown);
        Assert.Contains("Continue [Button", shown);
        Assert.DoesNotContain("Load level", run.Do("touch 0 0", "wait 0.5"));

        // Continue closes the window, and after that the same touch on level 1 does load it.
        Assert.DoesNotContain("TutorialWindow", run.Do("click " + Tutorial + "/Continue", "wait 1", "tree " + Tutorial));
        Assert.Contains("Load level 1", run.Do("touch 0 0", "wait 1"));
    }

    [Fact]
    public void ATutorialAskedForWhileAnotherPlaysWaitsForItsEnd()
    {
        GameRun run = StartWith(LevelOnePassed(50, (int)BuildingState.CanPurchase));
        // The mill's tutorial is asked for while the first-level one still plays, and the tree
        // read afterwards still shows the first one.
        string first = run.Do("wait 2", "send " + Map + " TryShowFirstLevelTutorial", "wait 2", "send " + Map + "/Mill TryShowTutorial", "wait 2", "tree " + Tutorial);
        Assert.Contains(FirstLevelText, first);

        // Continue ends the first tutorial; the queued mill tutorial then shows, and the camera
        // moves to the mill.
        string second = run.Do("click " + Tutorial + "/Continue", "wait 2", "tree " + Tutorial);
        Assert.Contains(MillText, second);
        Assert.Equal(new Vector2(3f, -2f), (Vector2)LevelMap.main.mapCamera.transform.position);
    }

    [Fact]
    public void AShownTutorialOrOneWhoseConditionsDoNotHoldIsSkipped()
    {
        GameRun run = new GameRun();
        run.Do("wait 2", "send " + Map + " TryShowFirstLevelTutorial", "wait 2", "click " + Tutorial + "/Continue", "wait 1");
        // A second request for the same tutorial in the same run shows nothing.
        Assert.DoesNotContain("TutorialWindow", run.Do("send " + Map + " TryShowFirstLevelTutorial", "wait 2", "tree " + Tutorial));

        // On the default profile the mill's conditions do not hold, so nothing shows and no Mill
        // key is saved.
        Assert.DoesNotContain("TutorialWindow", run.Do("send " + Map + "/Mill TryShowTutorial", "wait 2", "tree " + Tutorial));
        Assert.DoesNotContain("Mill", run.Do("prefs Profile_MapTutorRunDict"));
    }

    [Fact]
    public void SkippingATutorialEndsItAndRestoresInputAndTheCamera()
    {
        GameRun run = StartWith(LevelOnePassed(150));
        Assert.Contains(MillText, run.Do("wait 3", "tree " + Tutorial));

        string skipped = run.Do("send Game/MapCutScene DiscardTutorial", "wait 1", "tree " + Tutorial, "tree Game/MapCutScene", "tree Game/UI/LevelListUI");
        Assert.DoesNotContain("TutorialWindow", skipped);
        Assert.DoesNotContain("black [SpriteRenderer]", skipped);
        Assert.Contains("LevelListUI [CPanel", skipped);
        // Discarding has to clear the playing flag and turn map input and camera control back on;
        // the touch at 0 0 then loads level 1.
        Assert.False(MapCutScene.isPlaying);
        Assert.True(ZXInteraction.IsEnabled);
        Assert.True(ZXInteraction.ControlCameraEnabled);
        Assert.Contains("Load level 1", run.Do("touch 0 0", "wait 1"));
    }

    [Fact]
    public void ASkippedBuildingTutorialLetsTheMapEventsGoOn()
    {
        GameRun run = StartWith(LevelOnePassed(150));
        string bought = run.Do("wait 3", "send Game/MapCutScene DiscardTutorial", "wait 1", "touch 3 -2", "wait 1", "click Game/UI/BuyBuilding/BuyBuildings/Buy", "wait 5");
        // The mill is bought after the skip, and the map still moves on to its next event.
        Assert.Contains("NextEvent <<< OpenLevels >>>", bought);
    }

    [Fact]
    public void ATutorialOfAMapLoadedAgainTargetsTheNewMap()
    {
        GameRun run = StartWith("{\"Profile_UserID\": \"\", \"Profile_Worlds\": \"{\\\"1\\\":{\\\"State\\\":1},\\\"2\\\":{\\\"State\\\":1}}\"}");
        // Switching to map 2 and back loads map 1 again, so the tutorial must find the targets of
        // the new map instance.
        run.Do("wait 2", "click Game/UI/LevelListUI/Worlds", "click Game/UI/SelectMap/Maps/Map2", "wait 3",
            "click Game/UI/LevelListUI/Worlds", "click Game/UI/SelectMap/Maps/Map1", "wait 3");
        string shown = run.Do("send " + Map + " TryShowFirstLevelTutorial", "wait 2", "tree Game/MapCutScene/FogMask");
        Assert.Contains("FogAlphaQuad(Clone) [FogOfWarAlphaPositioner]", shown);
        // The fog follows the Level1 button of the map as loaded now.
        Assert.Equal(LevelMap.main.levelButtons.Find(x => x.name == "Level1").transform, MapCutScene.main.GetComponentInChildren<FogOfWarAlphaPositioner>().dungeonCharacter);
    }

    [Fact]
    public void ABuildingsTutorialKeepsItsIdWhenEnabledAgain()
    {
        // The run is started only to set up LevelMap.main.
        new GameRun().Do("wait 2");
        CallMapTutorial mill = LevelMap.main.mapBuildings.Find(x => x.name == "Mill").GetComponent<CallMapTutorial>();
        // Calling PostInit again stands for the building being enabled again; the parameter string
        // must stay the same so that the saved key still matches.
        mill.PostInit();
        Assert.Equal("CanPurchaseAfter1Mill0", mill.GetParamsInOneString(mill.tutorialArray[0]));
    }
}
