/*
 * Checks world 2's field HUD: the duel panel, the level's background and character icon, the
 * trailer task panel and its flyers, the hive's bees, the score goal cell and the sugar drops
 * cell. PlayWorldTwo writes a profile with map 2 current and levels up to 8 open, then starts
 * level 6 or 7 from the map. Tests then drag, call FieldObjectTests.Settle until the field rests,
 * and check either the tree dump or the live components and statics.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelHud2Tests
{
    /// <summary>
    /// World 2's level 6 (a duel, its background and character icon; at x 0) or 7 (trailers and
    /// the hive; at x 2) started with three lives.
    /// </summary>
    static GameRun PlayWorldTwo(int level)
    {
        // Unlike the world-1 helpers, this profile sets Profile_CurrentMap and Profile_Worlds and
        // opens levels up to 8. The escaped quotes again nest JSON strings inside JSON.
        GameRun run = GameRun.WithPrefs("{\"Profile_UserID\": \"\", \"Profile_CurrentMap\": 2, \"Profile_Worlds\": \"{\\\"1\\\":{\\\"State\\\":3},\\\"2\\\":{\\\"State\\\":1}}\", " +
            "\"Profile_CurrentLevel\": \"{\\\"0\\\":" + level + "}\", \"Profile_OpenLevel\": \"{\\\"0\\\":8}\", \"Profile_Inventory\": \"[{},{\\\"life\\\":3}]\"}");
        // Level 6 is at x 0 and level 7 at x 2, so (level - 6) * 2 gives the touch point.
        run.Do("wait 3", "touch " + (level - 6) * 2 + " 0", "wait 2", "click Game/UI/LevelSelectedPopUp/Play", "wait 1");
        return run;
    }

    [Fact]
    public void TheDuelBarFollowsTheJamSharesAndTheWinShowsTheEndPose()
    {
        GameRun run = PlayWorldTwo(6);
        DuelTargetPanel duel = Object.FindObjectOfType<DuelTargetPanel>();
        // The bar starts at two thirds, compared to three decimals. The swap then drops jamBcount
        // to 0 and fills the bar.
        Assert.Equal(2f / 3, duel.progressBar.fillAmount, 3);
        Assert.Contains("AiHead [Image] <AiNeutral>", run.Do("tree Game/UI/Field/DuelTargetPanel"));
        run.Do("drag 2 2 3 2", "wait 0.4");
        Assert.Equal(0, DuelTargetPanel.jamBcount);
        Assert.Equal(1f, duel.progressBar.fillAmount);
        // The end pose is the sad sprite, with the head mirrored by an x scale of -1.
        Assert.Equal("AiSad", duel.aiHead.sprite.name);
        Assert.Equal(new Vector3(-1, 1, 1), duel.aiHead.transform.localScale);
    }

    [Fact]
    public void TheLevelsBackgroundAndCharacterIconShow()
    {
        GameRun run = PlayWorldTwo(6);
        string field = run.Do("tree Game/UI/Field").Replace("\r", "");
        // With carriage returns stripped, the indents show the forest background and the fox as
        // children, and no LevelIcon at the two-space depth.
        Assert.Contains("Background [FieldBackground]\n    ForestBackground", field);
        Assert.Contains("CharacterIcon\n      Fox", field);
        Assert.DoesNotContain("  LevelIcon\n", field);
        // Level 6's task panel lists no trailer items.
        Assert.DoesNotContain("Items", run.Do("tree Game/UI/Field/TrailerResources"));
    }

    [Fact]
    public void AHitTrailerSendsItsItemsToTheTaskPanelWhichShowsOnlyTheLevelsGroup()
    {
        GameRun run = PlayWorldTwo(7);
        string panel = run.Do("tree Game/UI/Field/TrailerResources");
        // Only the level's group shows: wood is listed and gem is not.
        Assert.Contains("MaterialTargetItem_wood", panel);
        Assert.DoesNotContain("MaterialTargetItem_gem", panel);
        // Every slot with a chip and no block carries a Trailer under its chip's TrailerAnchor.
        Assert.All(Slot.all.Values.Where(x => x.chip && !x.block), x => Assert.NotNull(x.chip.logic.TrailerAnchor.GetComponentInChildren<Trailer>()));
        // Two tenths of a second after the swap, the hit trailers' items are in flight as pooled
        // Flyer objects.
        string flying = run.Do("drag 2 2 3 2", "wait 0.2", "tree Game");
        Assert.Contains("Flyer [FieldObjectUIFlyer, PoolObject]", flying);
        FieldObjectTests.Settle(run);
        // Once the field settles and three more seconds pass, every flyer has landed and gone.
        Assert.DoesNotContain("Flyer [FieldObjectUIFlyer, PoolObject]", run.Do("wait 3", "tree Game"));
    }

    [Fact]
    public void EverySecondMoveTheHivesBeesPopOutAndFlyToTheMovesCounter()
    {
        GameRun run = PlayWorldTwo(7);
        run.Do("drag 2 2 3 2", "wait 3");
        FieldObjectTests.Settle(run);
        // After the first move, no bee is out.
        Assert.DoesNotContain("Bee", run.Do("tree Game"));
        // FindMoves lists swaps that make a line on the current field; the first one is dragged as
        // the second move.
        SessionAssistant.Move move = SessionAssistant.main.FindMoves().First();
        run.Do("drag " + move.from.x + " " + move.from.y + " " + move.to.x + " " + move.to.y, "wait 3");
        FieldObjectTests.Settle(run); // the bees come out once the falling lines are over
        run.Do("wait 2");
        GameObject[] bees = Object.FindObjectsOfType<Transform>().Where(x => x.name == "Bee").Select(x => x.gameObject).ToArray();
        // Exactly two bees exist, and both end on the Moves counter's position.
        Assert.Equal(2, bees.Length);
        Assert.All(bees, x => Assert.Equal(GameObject.Find("Moves").transform.position, x.transform.position));
        // mPlaying is private, so reflection reads the clip that each bee's FieldObjectAnimation
        // is playing.
        System.Reflection.FieldInfo playing = typeof(FieldObjectAnimation).GetField("mPlaying", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        Assert.All(bees, x => Assert.Equal("PopOut", playing.GetValue(x.GetComponent<FieldObjectAnimation>()))); // each bee pops out
    }

    [Fact]
    public void TheScoreCellCountsDownAndTicksWhenTheScoreIsReached()
    {
        GameRun run = PlayWorldTwo(7);
        // The score cell counts down from the 1000 points still to reach.
        Assert.Contains("Count [TextMeshProUGUI, DinaLabel, SUTargetScoreIndicator] \"1000\"", run.Do("tree Game/UI/Field/Targets"));
        run.Do("drag 2 2 3 2");
        FieldObjectTests.Settle(run);
        string left = run.Do("tree Game/UI/Field/Targets");
        if (SessionAssistant.main.score < 1000) // a long run of falling lines may reach it at once
            Assert.Contains("SUTargetScoreIndicator] \"" + (1000 - SessionAssistant.main.score) + "\"", left);
        // The loop plays up to ten more found moves, each after settling, until the score reaches
        // 1000. The loop itself never fails; the Done check below does.
        for (int i = 0; i < 10 && SessionAssistant.main.score < 1000; i++)
        {
            FieldObjectTests.Settle(run); // a drag counts only on a settled field
            SessionAssistant.Move move = SessionAssistant.main.FindMoves().First();
            run.Do("drag " + move.from.x + " " + move.from.y + " " + move.to.x + " " + move.to.y, "wait 3");
        }
        string done = run.Do("tree Game/UI/Field/Targets/ScoreTarget(Clone)").Replace("\r", "");
        // Once the score is reached, the indicator shows a Done child in place of the count label.
        Assert.Contains("Indicator [TargetScoreIndicator]\n    Done", done);
        Assert.DoesNotContain("DinaLabel", done);
    }

    [Fact]
    public void TheSugarDropsCellCountsTheDropsStillToComeAndIsMadeOnceAPlay()
    {
        SugarChip.live_count = 0;
        // This profile opens the branch keyed 3 and makes its level 2 current. The touch at (4, 4)
        // picks that level, which LevelHudTests sees start as level 3002.
        GameRun run = GameRun.WithPrefs("{\"Profile_UserID\": \"\", \"Profile_OpenLevel\": \"{\\\"0\\\":3,\\\"3\\\":3}\", \"Profile_CurrentLevel\": \"{\\\"0\\\":3,\\\"3\\\":2}\", " +
            "\"Profile_BuildingsInfo\": \"{\\\"1\\\":{\\\"Mill\\\":{\\\"State\\\":3}}}\", \"Profile_Inventory\": \"[{},{\\\"life\\\":3}]\"}");
        run.Do("wait 3", "touch 4 4", "wait 2", "click Game/UI/LevelSelectedPopUp/Play", "wait 1");
        Assert.Contains("Count [TextMeshProUGUI, DinaLabel] \"1\"", run.Do("tree Game/UI/Field/Targets/SugarDropTarget(Clone)"));
        // One drop is still to come. The drag of (3,1) to (3,0) brings it down, and the count
        // reads 0.
        Assert.Contains("Count [TextMeshProUGUI, DinaLabel] \"0\"", run.Do("drag 3 1 3 0", "wait 0.4", "tree Game/UI/Field/Targets/SugarDropTarget(Clone)"));
        run.WaitUntil(SessionAssistant.main.LevelIsOver);
        // After the win, the award is closed and the same level is played again. The Targets dump
        // must then hold exactly one SugarDropTarget line, so the cell is not built twice.
        string again = run.Do("wait 4", "click Game/UI/WinAward/OK", "wait 3", "touch 4 4", "wait 2", "click Game/UI/LevelSelectedPopUp/Play", "wait 1", "tree Game/UI/Field/Targets");
        Assert.Single(again.Split('\n'), x => x.Contains("SugarDropTarget"));
    }
}
