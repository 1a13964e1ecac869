/*
 * Checks the level statistics the game posts to a local analytics server. WithServer starts
 * AnalyticsServer on a temp file, runs the play given and stops the server even on failure, then
 * parses the file as the server's saved state. Start and Play bring the game to a level's field,
 * and Lose or the FourLines drag ends it. The tests then read the user's entry under levels/Levels
 * in that JSON.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class AnalyticsTests
{
    // Levels 2 and 3 share one field with one move; the drag of (2,2) to (3,2) meets level 2's goal.
    const string FourLines = "drag 2 2 3 2";

    /// <summary>
    /// prefs is spliced in right after the opening brace, so a caller's fields must end with ", ".
    /// The saved current level is 2, levels up to 3 are open, the Mill is at State 3 and there are
    /// 3 lives.
    /// </summary>
    static GameRun Start(string prefs = "")
    {
        return GameRun.WithPrefs("{" + prefs + "\"Profile_UserID\": \"\", \"Profile_CurrentLevel\": \"{\\\"0\\\":2}\", \"Profile_OpenLevel\": \"{\\\"0\\\":3}\", " +
            "\"Profile_BuildingsInfo\": \"{\\\"1\\\":{\\\"Mill\\\":{\\\"State\\\":3}}}\", \"Profile_Inventory\": \"[{},{\\\"life\\\":3}]\"}");
    }

    static string Play(GameRun run, int level)
    {
        // Level n sits at touch x = (n − 1) * 2 on row 0, for example level 2 at (2,0) and level 5
        // at (8,0).
        return run.Do("wait 3", "touch " + (level - 1) * 2 + " 0", "wait 2", "click Game/UI/LevelSelectedPopUp/Play", "wait 1");
    }

    // Out of moves before the first swap; Back loses the level.
    static string Lose(GameRun run)
    {
        // With moves at 0 the NoMoreMoves page opens on the next frame, before the player swaps
        // anything.
        SessionAssistant.main.movesCount = 0;
        return run.Do("wait 1", "click Game/UI/NoMoreMoves/Back", "wait 2");
    }

    static JObject WithServer(Action<string> play)
    {
        // A fresh file name per call keeps one test's server state from leaking into another.
        string file = Path.Combine(Path.GetTempPath(), "analytics-test-" + Guid.NewGuid().ToString("N") + ".json");
        AnalyticsServer.Start(AnalyticsServer.Host, file);
        try
        {
            play(file);
        }
        finally
        {
            AnalyticsServer.Stop();
        }
        return JObject.Parse(File.ReadAllText(file));
    }

    [Fact]
    public void AWonLevelsStatisticsArePostedUnderTheUserNameTheServerIssued()
    {
        GameRun run = Start();
        string output = null;
        JObject server = WithServer(file =>
        {
            Play(run, 2);
            // Running out of moves and buying ExtraMoves is what the saved ExtraMovesUsed of 1
            // records.
            SessionAssistant.main.movesCount = 0;
            run.Do("wait 1", "click Game/UI/NoMoreMoves/Moves/ExtraMoves", "wait 3");
            output = run.Do(FourLines) + run.WaitUntil(SessionAssistant.main.LevelIsOver) + run.Do("wait 4", "prefs ServerUserName");
        });
        Assert.Contains("Level 2 won", output);
        // No ServerUserName is in the prefs at start, so the user1 saved afterwards came from the
        // server's reply.
        Assert.Contains("ServerUserName = user1", output);
        Assert.Contains("Analytics: level statistics sent", output);
        JToken level = server["users"]["user1"]["levels"]["Levels"]["1-0-2-0"];
        Assert.Equal(1, (int)level["WinCount"]);
        Assert.Equal(1, (int)level["ExtraMovesUsed"]);
        Assert.Equal(2, (int)level["MovesMade"]);
        Assert.Equal(0, (int)level["ShuffleCount"]);
        Assert.Equal("Color", (string)level["FieldTargets"][0]);
        Assert.True((int)level["ResourcesAllFirstWin"]["inventory"]["score"] > 0);
    }

    [Fact]
    public void ALossThenAWinOnTheNextStartAreMergedIntoTheLevelsCountsAndSentUnderTheKeptName()
    {
        GameRun run = Start("\"ServerUserName\": \"user7\", ");
        JObject server = WithServer(file =>
        {
            // The server file is seeded with user7 so the name kept in prefs is already known to
            // it.
            File.WriteAllText(file, "{\"users\": {\"user7\": {}}}");
            Play(run, 2);
            Assert.Contains("Level 2 lost", Lose(run));
            // Quitting and making a new GameRun on the same prefs file acts as a restart, so the
            // loss must survive in saved data to be merged with the win.
            run.Quit();
            run = new GameRun(run.PrefsFile);
            Play(run, 2);
            Assert.Contains("Level 2 won", run.Do(FourLines) + run.WaitUntil(SessionAssistant.main.LevelIsOver) + run.Do("wait 4"));
        });
        // Only one user exists, so the second post reused user7 instead of registering a new name.
        Assert.Single((JObject)server["users"]);
        JToken level = server["users"]["user7"]["levels"]["Levels"]["1-0-2-0"];
        Assert.Equal(1, (int)level["LosingCount"]);
        Assert.Equal(1, (int)level["WinCount"]);
        Assert.Equal(1, (int)level["WinAttempt"]);
    }

    [Fact]
    public void ABoosterUsedAndAShuffleAreCountedInTheLevelsStatistics()
    {
        GameRun run = GameRun.WithPrefs("{\"Profile_UserID\": \"\", \"Profile_CurrentLevel\": \"{\\\"0\\\":5}\", \"Profile_OpenLevel\": \"{\\\"0\\\":5}\", " +
            "\"Profile_BuildingsInfo\": \"{\\\"1\\\":{\\\"Mill\\\":{\\\"State\\\":3}}}\", \"Profile_Inventory\": \"[{},{\\\"life\\\":3,\\\"rocket\\\":1}]\"}");
        JObject server = WithServer(file =>
        {
            // Level 5's field has no move at start and is shuffled at once, which ShuffleCount
            // must record.
            Assert.Contains("No moves: the field is shuffled", Play(run, 5)); // level 5 starts with no move
            Assert.Contains("Booster used: rocket", run.Do("click Game/UI/Field/Boosters/rocket", "wait 0.5", "touch 2 2", "wait 1"));
            FieldObjectTests.Settle(run);
            SessionAssistant.main.countOfEachTargetCount[0] = 0; // the red goal met
            run.WaitUntil(SessionAssistant.main.LevelIsOver);
            run.Do("wait 4");
        });
        JToken level = server["users"]["user1"]["levels"]["Levels"]["1-0-5-0"];
        Assert.Equal(1, (int)level["BonusesUsedFirstWin"]["inventory"]["rocket"]);
        Assert.Equal(1, (int)level["BonusesUsedAll"]["inventory"]["rocket"]);
        Assert.True((int)level["ShuffleCount"] >= 1);
    }

    [Fact]
    public void WithTheServerDownThePostFailsAndPlayGoesOn()
    {
        GameRun run = Start();
        Play(run, 2);
        // With no server running, the post fails, no user name is saved, and the level still saves
        // as passed (Stage 1) and play returns to the level list.
        string output = run.Do(FourLines) + run.WaitUntil(SessionAssistant.main.LevelIsOver) + run.Do("wait 4", "prefs ServerUserName", "prefs Profile_LevelsInfo");
        Assert.Contains("WWW:SendLevelInfo error", output);
        Assert.Contains("no key: ServerUserName", output);
        Assert.Contains("\"2\":{\"Stage\":1}", output);
        Assert.Equal("LevelList", UIAssistant.main.GetCurrentPage());

        // Even with a kept name, a lost level's post fails without stopping the return to the
        // level list.
        run = Start("\"ServerUserName\": \"user1\", ");
        Play(run, 2);
        output = Lose(run);
        Assert.Contains("Level 2 lost", output);
        Assert.Contains("WWW:SendLevelInfo error", output);
        Assert.Contains("LevelList", run.Do("tree Game/UI"));
    }
}
