/*
 * Tests of field objects in levels 4 and 5: blocks, portals, the no-move shuffle, generators and
 * their target selector. Play loads a profile with levels open up to 5 and three lives, touches
 * the level's node on the map and presses Play. Each test then drives the field with drags and
 * waits, or calls SessionAssistant, Slot and the generator components directly. Settle and
 * SwapAnyMove set the pace: a move is chosen only once the field is calm, and its results are read
 * once it is calm again. The log text returned by Do is searched for messages such as Block
 * Destroy or Teleport.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class FieldObjectTests
{
    // Level 4: level 1's field with a block of two levels at (1,0), a branch at (3,0) and a
    // teleport from (0,0) to (5,5); the drag of (2,2) to (3,2) makes lines beside both, and the
    // line down column 5 empties (5,5). Level 5: no move at start, a generator at (0,0) and a block
    // that destroys itself after two swaps at (5,0).
    const string FourLines = "drag 2 2 3 2";

    /// <summary>
    /// Overload for tests that do not need the start-up log.
    /// </summary>
    static GameRun Play(int level)
    {
        string log;
        return Play(level, out log);
    }

    static GameRun Play(int level, out string log)
    {
        GameRun run = GameRun.WithPrefs("{\"Profile_UserID\": \"\", \"Profile_CurrentLevel\": \"{\\\"0\\\":" + level + "}\", \"Profile_OpenLevel\": \"{\\\"0\\\":5}\", " +
            "\"Profile_BuildingsInfo\": \"{\\\"1\\\":{\\\"Mill\\\":{\\\"State\\\":3}}}\", \"Profile_Inventory\": \"[{},{\\\"life\\\":3}]\"}");
        // Level nodes are touched two units apart along x, so level 4 is at (6, 0) and level 5 at
        // (8, 0); the log returned covers the level's start, where the no-move notice appears.
        log = run.Do("wait 3", "touch " + (level - 1) * 2 + " 0", "wait 2", "click Game/UI/LevelSelectedPopUp/Play", "wait 1");
        return run;
    }

    // A drag counts only once the field has settled; cascades may take a while, and the line that
    // chips have just fallen into is taken a frame later, so the field must stay settled a while.
    internal static bool Settle(GameRun run)
    {
        // calm counts consecutive calm checks and resets on any busy one: calm, calm, busy, then
        // three calm checks returns true at the sixth check. After 60 checks, with a 0.2 s wait
        // after each failed one, it gives up after about 12 s and returns false.
        for (int i = 0, calm = 0; i < 60; i++)
        {
            calm = SessionAssistant.main.CanIWait() ? calm + 1 : 0;
            if (calm == 3)
                return true;
            run.Do("wait 0.2");
        }
        return false;
    }

    static string SwapAnyMove(GameRun run)
    {
        Settle(run);
        // First throws if no move is found whose two slots are both free of blocks.
        SessionAssistant.Move move = SessionAssistant.main.FindMoves().First(m => !Slot.GetSlot(m.from).block && !Slot.GetSlot(m.to).block);
        string log = run.Do("drag " + move.from.x + " " + move.from.y + " " + move.to.x + " " + move.to.y, "wait 3");
        for (int i = 0; i < 20 && !SessionAssistant.main.CanIWait(); i++) // the swap's watchers act once it settles
            log += run.Do("wait 0.5");
        // The extra half second also follows a loop that stopped after 20 tries without the field
        // settling.
        return log + run.Do("wait 0.5");
    }

    [Fact]
    public void AMatchBesideABlockStepsItDownAndDestroysTheBranchFreeingItsSlot()
    {
        GameRun run = Play(4);
        // The branch at (3, 0) has no DebugDestroying child until debug mode is on for one 0.1 s
        // wait, and turning it off again leaves the child in place.
        Transform branch = Slot.GetSlot(new int2(3, 0)).block.transform;
        Assert.Null(branch.Find("DebugDestroying"));
        ProfileAssistant.main.DebugMode = true;
        run.Do("wait 0.1");
        ProfileAssistant.main.DebugMode = false;
        Assert.NotNull(branch.Find("DebugDestroying"));

        // The lines are taken before any refill: each block beside them is hit once.
        string log = run.Do(FourLines, "wait 0.3");
        // The two-level block at (1, 0) goes down to level 1 and is not hidden, while the branch
        // at (3, 0) hides and, within three more seconds, is destroyed, leaving its slot without a
        // block.
        Assert.Equal(1, Slot.GetSlot(new int2(1, 0)).block.Level);
        Assert.DoesNotContain("Block Hide, slot (1, 0)", log);
        Assert.Contains("Block Hide, slot (3, 0)", log);
        Assert.Contains("Block Destroy, slot (3, 0)", log + run.Do("wait 3"));
        Assert.False(Slot.GetSlot(new int2(3, 0)).block);
    }

    [Fact]
    public void AChipAtRestOnTheEntryMovesToTheEmptiedExitWithThePortals()
    {
        GameRun run = Play(4);
        Assert.Contains("TeleportIn [Animation, TeleportSubObject]", run.Do("tree Game/Slots/Slot_0_0"));
        string log = run.Do(FourLines, "wait 0.5");
        // Once the column-5 line empties (5, 5), the chip resting on (0, 0) teleports there; (5,
        // 5) then holds a chip and has no generator, so the chip came through the portal.
        Assert.Contains("Teleport (0, 0) -> (5, 5)", log);
        Assert.NotNull(Slot.GetSlot(new int2(5, 5)).chip);
        Assert.False(Slot.GetSlot(new int2(5, 5)).generator);
    }

    [Fact]
    public void AFieldWithNoMoveShowsTheNoticeAndShuffles()
    {
        string log;
        GameRun run = Play(5, out log);
        // Level 5 starts with no move, so the start-up log already holds the notice.
        Assert.Contains("No moves: the field is shuffled", log);
        run.Do("wait 2");
        // After the shuffle there are moves, no match has been counted, and 34 simple chips are on
        // the field.
        Assert.NotEmpty(SessionAssistant.main.FindMoves());
        Assert.Equal(0, SessionAssistant.main.matchCount);
        Assert.Equal(34, Slot.all.Values.Count(x => x.chip && x.chip.chipType == "SimpleChip"));
    }

    [Fact]
    public void TheGeneratorPutsItsObjectWhenNoneIsLeftAndTheSelfDestructorsGoAfterTheirSwaps()
    {
        GameRun run = Play(5);
        run.Do("wait 2");
        SwapAnyMove(run);
        // After the first swap, one self-destructing chip is on the field and the block at (5, 0)
        // still stands.
        Assert.Single(Slot.all.Values, x => x.chip && x.chip.chipType == "SelfDestructChip");
        Assert.NotNull(Slot.GetSlot(new int2(5, 0)).block);

        string log = SwapAnyMove(run);
        Assert.Contains("Block Destroy, slot (5, 0)", log);
        Assert.False(Slot.GetSlot(new int2(5, 0)).block);
        // The chip went after its two swaps, and none being left, the generator put a new one.
        Assert.Single(Slot.all.Values, x => x.chip && x.chip.chipType == "SelfDestructChip");
        // The field must also settle after the new chip is generated.
        Assert.True(Settle(run));
    }

    [Fact]
    public void TheGeneratorsSelectorTakesAFreeChipOfTheGoalColourAndFreezesIt()
    {
        GameRun run = Play(5);
        run.Do("wait 2");
        Slot source = Slot.GetSlot(new int2(0, 0));
        // The selector of the generator block at (0, 0) is asked for slots for SelfDestructChip
        // content and must return one free simple chip with id 0, in a frozen slot without a
        // block.
        var slots = source.block.GetComponent<TargetSelectorBase>().FindSlots(source, "SelfDestructChip");
        Slot chosen = Assert.Single(slots);
        Assert.Equal("SimpleChip", chosen.chip.chipType);
        Assert.Equal(0, chosen.chip.id);
        Assert.True(chosen.Freezed);
        Assert.Null(chosen.block);
    }

    [Fact]
    public void TheGeneratorsSelectorTakesNoMoreThanItsCountFromEntriesOfOnePriority()
    {
        GameRun run = Play(5);
        run.Do("wait 2");
        Slot source = Slot.GetSlot(new int2(0, 0));
        TargetSelectorBase selector = source.block.GetComponent<TargetSelectorBase>();
        // An extra include entry of priority 2 by Scores must still yield a single slot.
        selector.SearchSettings.IncludeDataList.Add(new TargetPriorityData { Priority = 2, PriorityType = TargetPriorityTypes.Scores });
        Assert.Single(selector.FindSlots(source, "SelfDestructChip"));
    }

    [Fact]
    public void AGeneratorWhoseContentIsMissingGeneratesNothingAndStillFinishes()
    {
        GameRun run = Play(5);
        run.Do("wait 2");
        ObjectGenerator generator = Slot.GetSlot(new int2(0, 0)).block.GetComponent<ObjectGenerator>();
        // With a content name that matches no chip, Generate must still raise
        // FinishGenerationEvent, which the listener records.
        generator.ContentForGeneration = "NoSuchChip";
        bool finished = false;
        generator.FinishGenerationEvent.AddListener(() => finished = true);
        generator.Generate();
        Assert.True(finished);
    }

    [Fact]
    public void TheInSlotGeneratorFiresItsLadybirdsAfterItsThirdSwapAndIsHit()
    {
        GameRun run = Play(5);
        run.Do("wait 2");
        SwapAnyMove(run);
        SwapAnyMove(run);
        // After two swaps, one LaunchGenerator chip is on the field.
        Assert.Single(Slot.all.Values, x => x.chip && x.chip.chipType == "LaunchGenerator");

        // The third swap fires it: the log shows two ladybirds generated, two launch coroutines
        // and a hit on the field object; then the LaunchGenerator is gone and the field settles.
        string log = SwapAnyMove(run) + run.Do("wait 2");
        Assert.Contains("Generate count 2, Name Ladybird", log);
        Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(log, "LaunchCoroutine3 created").Count);
        Assert.Contains("GenerateAndLaunchArcRoutine mFieldObject.Hit", log);
        Assert.DoesNotContain(Slot.all.Values, x => x.chip && x.chip.chipType == "LaunchGenerator");
        Assert.True(Settle(run));
    }
}
