/*
 * Plays levels through GameRun's player commands and checks the field, its swaps, its move and
 * time limits, its goals and its end pages. Each test starts from Play, which writes a profile as
 * PlayerPrefs JSON, boots a fresh run, touches the level's map point and presses Play. The test
 * then sends drags, waits and tree or prefs queries through Do, and reads the printed log or the
 * game's statics such as SessionAssistant.main and Slot.all. GameRun's fixed seed keeps the
 * outcomes of the drags at (2,2)-(3,2) and (0,5)-(1,5) the same on every run.
 */
using System.Linq;
using Xunit;

public class FieldTests
{
    // Levels 1 to 3 share one field; the drag of (2,2) to (3,2) makes four lines (green and red,
    // across and down), the drag of (0,5) to (1,5) none.
    const string FourLines = "drag 2 2 3 2";
    const string NoLine = "drag 0 5 1 5";

    /// <summary>
    /// The game started with levels up to open, the Mill built and three lives, and the level's
    /// Play pressed.
    /// </summary>
    static GameRun Play(int level, int open = 3, string prefs = "")
    {
        // The prefs are one JSON object whose values are themselves JSON strings, hence the
        // escaped quotes. The caller's prefs are spliced in first, so they must end with a comma
        // and a space. For level 2 with open left at 3, this gives Profile_CurrentLevel {"0":2}
        // and Profile_OpenLevel {"0":3}.
        GameRun run = GameRun.WithPrefs("{" + prefs + "\"Profile_UserID\": \"\", \"Profile_CurrentLevel\": \"{\\\"0\\\":" + level + "}\", \"Profile_OpenLevel\": \"{\\\"0\\\":" + open +
            "}\", \"Profile_BuildingsInfo\": \"{\\\"1\\\":{\\\"Mill\\\":{\\\"State\\\":3}}}\", \"Profile_Inventory\": \"[{},{\\\"life\\\":3}]\"}");
        // Map points sit two units apart along x, starting from level 1 at 0, so level 3 is
        // touched at (4, 0). The waits let the map load and the popup open before Play is clicked,
        // and let the field build before the caller acts.
        run.Do("wait 3", "touch " + (level - 1) * 2 + " 0", "wait 2", "click Game/UI/LevelSelectedPopUp/Play", "wait 1");
        return run;
    }

    [Fact]
    public void PlayOpensTheFieldBuiltFromTheLevelWithItsMovesAndGoal()
    {
        GameRun run = Play(1);
        string field = run.Do("tree Game/Slots");
        // The tree prints one line per object with its component list, so 36 slot lines are the
        // field's cells. Six of them also carry SlotGenerator.
        Assert.Equal(36, field.Split('\n').Count(x => x.Contains("[Slot, SlotGravity")));
        Assert.Equal(6, field.Split('\n').Count(x => x.Contains("[Slot, SlotGravity, SlotGenerator]")));
        // Replace strips carriage returns so that the newline and the four-space indent, which
        // mark the chip as the slot's child, match on any platform.
        Assert.Contains("Slot_2_2 [Slot, SlotGravity]\n    SimpleChipRed [Chip, SimpleChip", field.Replace("\r", ""));
        Assert.Equal("Field", UIAssistant.main.GetCurrentPage());
        Assert.Equal(20, SessionAssistant.main.movesCount);
    }

    [Fact]
    public void ARandomFieldHasNoLineReadyMade()
    {
        // Level 4 needs five levels open. A match count of zero after the wait shows that no line
        // cleared before any move, and 36 slots holding a chip show that none was left empty.
        GameRun run = Play(4, 5);
        run.Do("wait 2");
        Assert.Equal(0, SessionAssistant.main.matchCount);
        Assert.Equal(36, Slot.all.Values.Count(x => x.chip));
    }

    [Fact]
    public void ASwapThatMakesLinesDestroysThemRefillsAndCostsAMoveOneThatMakesNoneSwapsBack()
    {
        GameRun run = Play(1);
        // The no-line drag runs first, on the untouched field, so (0,5) must hold its blue chip
        // again and the move count must still be 20.
        string back = run.Do(NoLine, "wait 1", "tree Game/Slots/Slot_0_5");
        Assert.Contains("SimpleChipBlue", back);
        Assert.Equal(20, SessionAssistant.main.movesCount);

        // A counted swap prints its cells and the moves left: 20 becomes 19.
        Assert.Contains("Swap (2, 2)-(3, 2): 19 moves left", run.Do(FourLines, "wait 3"));
        // Falling chips may make more lines. Up to ten half-second waits, five seconds of game
        // time, run until CanIWait reports a settled field.
        for (int step = 0; step < 10 && !SessionAssistant.main.CanIWait(); step++)
            run.Do("wait 0.5");
        // Falling lines can only add to the swap's four, so the checks are bounds. Green's count
        // drops from 20 to at most 15, which means five or more were counted off.
        Assert.True(SessionAssistant.main.matchCount >= 4);
        Assert.True(SessionAssistant.main.countOfEachTargetCount[1] <= 15);
        // Every slot holds a chip standing at the slot's own position, so nothing is still
        // falling.
        Assert.Equal(36, Slot.all.Values.Count(x => x.chip && x.chip.transform.position == x.transform.position));
        Assert.True(SessionAssistant.main.CanIWait());
    }

    [Fact]
    public void FourLinesFromOneSwapShowThePraiseAndRaiseTheScoreMultiplier()
    {
        GameRun run = Play(1);
        // Random falling greens may meet the goal before the field settles, and a met goal shows no praise.
        SessionAssistant.main.countOfEachTargetCount = SessionAssistant.main.countOfEachTargetCount.Select(x => x > 0 ? 1000 : x).ToArray();
        string praise = run.Do(FourLines);
        for (int step = 0; step < 40 && !praise.Contains("Text ["); step++) // falling lines may go on a while before the praise
            praise = run.Do("wait 0.25", "tree Game/UI/Field/ComboFeedback");
        // The text component's printed content must be one of the two praises.
        Assert.Matches("Text \\[TextMeshProUGUI\\] \"(Great|Excellent)!\"", praise);
        // 4 lines of 3 at 20 points, times 1, 1, 2 and 3 for the combo, times 1 for the first stage.
        Assert.True(SessionAssistant.main.score >= 420);
    }

    [Fact]
    public void TheLimitCounterShowsTheMovesLeftAndTheSecondsCountDown()
    {
        GameRun run = Play(1);
        // The MovesLimit counter reads the level's 20 moves, and reads 19 half a second after the
        // counted swap.
        Assert.Contains("Count [TextMeshProUGUI, DinaLabel] \"20\"", run.Do("tree Game/UI/Field/MovesLimit"));
        Assert.Contains("Count [TextMeshProUGUI, DinaLabel] \"19\"", run.Do(FourLines, "wait 0.5", "tree Game/UI/Field/MovesLimit"));

        // With DominantGameplay 1, level 3 runs on Limitation.Time, as the time-mode test checks.
        // Its counter starts at 4 and reads 2 two seconds later, while MovesLimit prints no Count.
        run = Play(3, prefs: "\"DominantGameplay\": 1, ");
        Assert.Contains("Count [TextMeshProUGUI, DinaLabel] \"4\"", run.Do("tree Game/UI/Field/TimeLimit"));
        Assert.Contains("Count [TextMeshProUGUI, DinaLabel] \"2\"", run.Do("wait 2", "tree Game/UI/Field/TimeLimit"));
        Assert.DoesNotContain("Count", run.Do("tree Game/UI/Field/MovesLimit"));
    }

    [Fact]
    public void MeetingTheGoalWinsSavesTheStageOpensTheNextLevelAndShowsTheMap()
    {
        GameRun run = Play(2);
        // Do and WaitUntil each return only their own log, so joining them keeps everything
        // printed from the swap to the prefs dump. WaitUntil allows up to 15 s of falling lines
        // before the level is over.
        string won = run.Do(FourLines) + run.WaitUntil(SessionAssistant.main.LevelIsOver) + run.Do("wait 1", "prefs Profile_LevelsInfo", "prefs Profile_CurrentLevel");
        Assert.Contains("Level 2 won, stage 1", won);
        // Profile_LevelsInfo records level 2 at stage 1, and Profile_CurrentLevel has moved on to
        // 3.
        Assert.Contains("\"2\":{\"Stage\":1}", won);
        Assert.Contains("Profile_CurrentLevel = {\"0\":3}", won);
        // Leaving the field empties the slot registry.
        Assert.Empty(Slot.all);
        Assert.Contains("LevelList", run.Do("tree Game/UI"));
    }

    [Fact]
    public void OutOfMovesExtraMovesResumeAndClosingLosesALife()
    {
        GameRun run = Play(3);
        run.Do(FourLines);
        // A single swap is enough to bring up the NoMoreMoves page on level 3.
        run.WaitUntil(() => UIAssistant.main.GetCurrentPage() == "NoMoreMoves");
        string offer = run.Do("tree Game/UI/NoMoreMoves");
        Assert.Contains("Out of moves", offer);
        Assert.Contains("ExtraMoves [Button", offer); // only the offer of the level's limit
        Assert.DoesNotContain("ExtraTime", offer);
        Assert.False(SessionAssistant.main.isPlaying);

        // ExtraMoves resumes play, and the log reports 5 moves left.
        Assert.Contains("Level 3 goes on: 5 moves left", run.Do("click Game/UI/NoMoreMoves/Moves/ExtraMoves", "wait 3"));
        Assert.True(SessionAssistant.main.isPlaying);
        Assert.Equal("Field", UIAssistant.main.GetCurrentPage());

        // Zeroing movesCount brings the out-of-moves page back without another swap. Back on that
        // page loses the level and takes one of the three lives.
        SessionAssistant.main.movesCount = 0;
        string lost = run.Do("wait 1", "click Game/UI/NoMoreMoves/Back", "wait 1", "prefs Profile_Inventory");
        Assert.Contains("Level 3 lost", lost);
        // The inventory now holds 2 lives, and the map's LevelList page is current.
        Assert.Contains("{\"life\":2}", lost);
        Assert.Equal("LevelList", UIAssistant.main.GetCurrentPage());
    }

    [Fact]
    public void InTimeModeTheClockRunsOutAndExtraTimeResumesInRelaxModeNothingRunsOut()
    {
        GameRun run = Play(3, prefs: "\"DominantGameplay\": 1, ");
        Assert.Equal(Limitation.Time, LevelProfile.main.realLimitation);
        // Six seconds run the 4-second clock out. The offer then holds only ExtraTime, which
        // resumes with 15 seconds.
        string offer = run.Do("wait 6", "tree Game/UI/NoMoreMoves");
        Assert.Contains("ExtraTime [Button", offer);
        Assert.DoesNotContain("ExtraMoves", offer);
        Assert.Contains("Level 3 goes on: 15 seconds left", run.Do("click Game/UI/NoMoreMoves/Time/ExtraTime", "wait 3"));
        Assert.Equal("Field", UIAssistant.main.GetCurrentPage());

        // In relax mode the swap's log shows no limit, and after eight seconds the level is still
        // playing on the field.
        run = Play(3, prefs: "\"Profile_RelaxMode\": 1, ");
        Assert.Contains("Swap (2, 2)-(3, 2): no limit left", run.Do(FourLines, "wait 8"));
        Assert.Equal("Field", UIAssistant.main.GetCurrentPage());
        Assert.True(SessionAssistant.main.isPlaying);
    }

    [Fact]
    public void TheMouseOverAChipPlaysItsHoverAnimation()
    {
        GameRun run = Play(1);
        // A touch without a drag over the yellow chip at (1,1) plays both of its hover clips
        // within a second.
        string hover = run.Do("touch 1 1", "wait 1");
        Assert.Contains("SimpleChipYellow plays MouseOver1", hover);
        Assert.Contains("SimpleChipYellow plays MouseOver2", hover);
    }
}
