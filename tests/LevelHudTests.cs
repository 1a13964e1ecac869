/*
 * Checks the level-1 HUD: which limit counter shows, the camera's field area, the colour goal
 * counts and bar, the goal cells and their flyers, and the trailer task panel. PlayLevelOne writes
 * a level-1 profile, runs an optional action after the run has booted but before the map is
 * touched, then presses Play. Tests read the tree dump, the printed log and SessionAssistant's
 * goal counts.
 */
using Xunit;

public class LevelHudTests
{
    /// <summary>
    /// Level 1 (moves, a colour goal) started with the Mill built and three lives.
    /// </summary>
    static GameRun PlayLevelOne(System.Action beforePlay = null)
    {
        // The profile has level 1 current, levels up to 3 open, a Mill entry and three lives; the
        // nested JSON strings need the escaped quotes.
        GameRun run = GameRun.WithPrefs("{\"Profile_UserID\": \"\", \"Profile_CurrentLevel\": \"{\\\"0\\\":1}\", \"Profile_OpenLevel\": \"{\\\"0\\\":3}\", " +
            "\"Profile_BuildingsInfo\": \"{\\\"1\\\":{\\\"Mill\\\":{\\\"State\\\":3}}}\", \"Profile_Inventory\": \"[{},{\\\"life\\\":3}]\"}");
        // The action runs after the constructor has booted the game and reset its statics, so its
        // changes to the assistants last into the level's start.
        beforePlay?.Invoke();
        // Level 1 sits at map point (0, 0).
        run.Do("wait 3", "touch 0 0", "wait 2", "click Game/UI/LevelSelectedPopUp/Play", "wait 1");
        return run;
    }

    [Fact]
    public void OnlyTheLevelsLimitShowsAndTheCameraFitsTheFieldArea()
    {
        GameRun run = PlayLevelOne();
        string hud = run.Do("tree Game/UI/Field").Replace("\r", "");
        // Only the limit that shows prints its component with an indented Icon child; the other
        // two limits are checked for the same pattern.
        Assert.Contains("MovesLimit [LimitationMask]\n    Icon", hud);
        Assert.DoesNotContain("TimeLimit [LimitationMask]\n    Icon", hud);
        Assert.DoesNotContain("RelaxLimit [LimitationMask]\n    Icon", hud);
        // The camera's field area is 1080 by 1080 for this field.
        Assert.Equal(new UnityEngine.Vector2(1080, 1080), FieldArea.size);
    }

    [Fact]
    public void ColoursNotAskedForHaveNoCount()
    {
        PlayLevelOne();
        // A colour not asked for holds -1000000 rather than 0, while green, at index 1, needs 20.
        Assert.Equal(-1000000, SessionAssistant.main.countOfEachTargetCount[0]);
        Assert.Equal(20, SessionAssistant.main.countOfEachTargetCount[1]);
    }

    [Fact]
    public void TheColourBarShowsOnlyTheGoalColourAndALineLowersIt()
    {
        GameRun run = PlayLevelOne();
        string before = run.Do("tree Game/UI/Field/ColorTargetBar").Replace("\r", "");
        Assert.Contains("Green\n    Count [TextMeshProUGUI] \"20\"", before);
        Assert.DoesNotContain("Red", before);
        run.Do("drag 2 2 3 2", "wait 2");
        FieldObjectTests.Settle(run);
        string after = run.Do("tree Game/UI/Field/ColorTargetBar").Replace("\r", "");
        // The bar's label must match the live count, whatever number the falling lines left it at,
        // and that count must be below 20.
        Assert.Contains("Green\n    Count [TextMeshProUGUI] \"" + SessionAssistant.main.countOfEachTargetCount[1] + "\"", after);
        Assert.True(SessionAssistant.main.countOfEachTargetCount[1] < 20);
    }

    [Fact]
    public void ALevelWithNoColourGoalAfterALostColourLevelSoundsNoGoalDone()
    {
        // The profile opens branch 3 with its level 2 current, next to level 3 of the main line.
        GameRun run = GameRun.WithPrefs("{\"Profile_UserID\": \"\", \"Profile_OpenLevel\": \"{\\\"0\\\":3,\\\"3\\\":3}\", \"Profile_CurrentLevel\": \"{\\\"0\\\":3,\\\"3\\\":2}\", " +
            "\"Profile_BuildingsInfo\": \"{\\\"1\\\":{\\\"Mill\\\":{\\\"State\\\":3}}}\", \"Profile_Inventory\": \"[{},{\\\"life\\\":3}]\"}");
        run.Do("wait 3", "touch 4 0", "wait 2", "click Game/UI/LevelSelectedPopUp/Play", "wait 1");
        // Zeroing the moves ends level 3, so its NoMoreMoves page appears.
        SessionAssistant.main.movesCount = 0;
        // Level 3 (red) lost; the branch's level 2 (at 4, 4) has only the sugar drops' goal.
        string log = run.Do("wait 1", "click Game/UI/NoMoreMoves/Back", "wait 3", "touch 4 4", "wait 2", "click Game/UI/LevelSelectedPopUp/Play", "wait 1");
        // The branch level starts as 3002. It must neither play the colour-goal sound nor build a
        // colour cell.
        Assert.Contains("Level 3002 starts", log);
        Assert.DoesNotContain("Target Color Complete Sound", log);
        Assert.DoesNotContain("TargetColorMask", run.Do("tree Game/UI/Field/Targets"));
    }

    [Fact]
    public void LevelOneBuildsOneGoalCellWithItsCount()
    {
        GameRun run = PlayLevelOne();
        string targets = run.Do("tree Game/UI/Field/Targets").Replace("\r", "");
        // There is one Green cell whose TargetColorMask child counts 20, with no red cell and no
        // sugar cell.
        Assert.Contains("Green\n    GreenTarget [TargetColorMask, CounterIncrementer]\n      Count [TextMeshProUGUI] \"20\"", targets);
        Assert.DoesNotContain("Red\n    Cell", targets);
        Assert.DoesNotContain("SugarDropTarget", targets);
    }

    [Fact]
    public void CollectedPiecesFlyToTheirGoalCellWhichCountsWhenTheyLand()
    {
        GameRun run = PlayLevelOne();
        string landed = run.Do("drag 2 2 3 2", "wait 3");
        FieldObjectTests.Settle(run); // falling lines may go on and send more pieces
        landed += run.Do("wait 1.5", "tree Game/UI/Field/Targets/Green");
        // Each landed piece prints TargetHandle, and the green cell then shows the live count.
        Assert.Contains("TargetHandle", landed);
        Assert.Contains("Count [TextMeshProUGUI] \"" + SessionAssistant.main.countOfEachTargetCount[1] + "\"", landed);
        Assert.DoesNotContain("TargetFlyer", run.Do("tree Game"));
    }

    [Fact]
    public void AFlyerSentOnToAGivenCellLandsThere()
    {
        GameRun run = PlayLevelOne();
        // A flyer is taken from the pool and sent straight to GreenTarget's transform, with no
        // line made.
        PoolManager.main.GetObject("TargetFlyer").GetComponent<FieldObjectUIFlyer>().GoOn(UnityEngine.GameObject.Find("GreenTarget").transform);
        // Two seconds later it has landed and printed its TargetHandle line, and no TargetFlyer is
        // left.
        Assert.Contains("2 FlyerObjUIFlyer TargetHandle", run.Do("wait 2"));
        Assert.DoesNotContain("TargetFlyer", run.Do("tree Game"));
    }

    [Fact]
    public void ATrailerGroupWithNoRangeIsPassedByAndALevelOfNoGroupShowsNoTaskPanel()
    {
        // A group named only, ahead of level 1's ("None", by its range); then no group for level 1 at all.
        foreach (bool noGroup in new[] { false, true })
        {
            GameRun run = PlayLevelOne(() =>
            {
                // The list is changed between the boot and the map touch, so the level reads the
                // changed list.
                TrailerGroupsAssistant.main.TrailerGroupInfoList.Insert(0, new TrailerGroupItemInfo("Named"));
                if (noGroup)
                    TrailerGroupsAssistant.main.TrailerGroupInfoList.RemoveAll(x => x.Name == "None");
            });
            // Level 1 still starts, and in both rounds the task panel lists no items.
            Assert.Equal(1, LevelProfile.main.level);
            Assert.DoesNotContain("Items", run.Do("tree Game/UI/Field/TrailerResources"));
        }
    }
}
